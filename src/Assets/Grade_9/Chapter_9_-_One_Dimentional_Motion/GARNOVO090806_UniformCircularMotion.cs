/*
 * Swings a stone in a horizontal circle and lets the user release it so it flies off along the
 * tangent. While the stone is held, it is a child of tr_stonePivot at radiusOfCircle on local x,
 * and Update turns the pivot about y. Release swaps the parent relation so the pivot hangs under
 * the stone, makes the rigidbody dynamic and applies a tangential impulse. From then on, Update
 * drags the pivot along behind the stone to mimic the thread. The rotation slider sets the speed,
 * and from it the trail length, release impulse, thread follow rate and arrow size; Reset restores
 * the original hierarchy and pose.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO090806_UniformCircularMotion : MonoBehaviour
{
    // Stone
    [Header("Stone")]
    [SerializeField] private Transform tr_stonePivot;
    /// <summary>
    /// Distance from pivot to stone, used both for the start pose and for how far the thread trails
    /// behind the stone after release.
    /// </summary>
    [SerializeField] private float radiusOfCircle;

    // Arrows
    [Header("Arrows")]
    [SerializeField] private GameObject go_forceArrow;
    [SerializeField] private GameObject go_velocityArrow;

    // Labels
    [Header("Labels")]
    [SerializeField] private GameObject go_stoneLabel;
    [SerializeField] private GameObject go_threadLabel;



    private Vector3 vec_initialPositionOfStonePivot;
    private Transform tr_stone;
    private Rigidbody rb_stone;
    private Vector3 vec_initialPositionOfStone;
    private TrailRenderer trail_Stone;
    private float forceToBeAppliedOnRelease;
    private float speedOfThreadAligningToStoneDirection;
    
    private string str_simulation = "simulation";
    private string str_release = "release";
    private string str_reset = "reset";
    private string str_showForce = "showForce";
    private string str_showVelocity = "showVelocity";
    private string str_speedOfRotation = "speedOfRotation";
    private string str_speedOfRotationUnit = "speedOfRotationUnit";

    private float minSpeed = 0.2f;
    private float maxSpeed = 2f;
    private float defaultSpeed = 0.2f;
    /// <summary>
    /// Degrees per second subtracted from the pivot's y angle each frame.
    /// </summary>
    private float currentSpeed;
    private List<string> ls_speeds = new List<string>() { "low", "medium", "high" };

    private ParameterData parameterData;
    private bool isStoneReleased;




    // Method: Unity methods
    private void Start()
    {
        // Order matters: SetInitialParameters needs both the references and the parameterData that
        // CreateUI fills.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }



    // Method: Input methods
    private void OnSpeedOfRotationChange()
    {
        float[] _range = { 70f, 500f };
        // Utilities.GetLinearValue maps the slider's minSpeed–maxSpeed range onto 70–500, the
        // pivot's angular speed in degrees per second. The other values below are mapped from that
        // same 70–500 range.
        currentSpeed = Utilities.GetLinearValue(minSpeed, maxSpeed, _range[0], _range[1], parameterData.slider[str_speedOfRotation].value);

        // Also update the trail time according to current speed
        trail_Stone.time = Utilities.GetLinearValue(_range[0], _range[1], 8f, 0.8f, currentSpeed);
        // Like the trail time, which falls from 8 to 0.8 across the range, the release impulse
        // rises from 1 to 10, the thread follow rate from 2 to 10 and the arrow scale from 1.5 to
        // 4.
        forceToBeAppliedOnRelease = Utilities.GetLinearValue(_range[0], _range[1], 1f, 10f, currentSpeed);

        speedOfThreadAligningToStoneDirection = Utilities.GetLinearValue(_range[0], _range[1], 2f, 10f, currentSpeed);

        float _vecTemp = Utilities.GetLinearValue(_range[0], _range[1], 1.5f, 4f, currentSpeed);
        Vector3 _arrowScale = new Vector3(_vecTemp, _vecTemp, _vecTemp);
        // Only the first child of each arrow is scaled.
        go_forceArrow.transform.GetChild(0).localScale = _arrowScale;
        go_velocityArrow.transform.GetChild(0).localScale = _arrowScale;
    }

    private void OnRelease()
    {
        HideButton(str_release);
        isStoneReleased = true;
        // The hierarchy changes before the impulse so the rigidbody moves free of the rotating
        // pivot.
        RearrangeStoneHierarchy();
        AddForceToStoneInTangentialDirection();

        go_forceArrow.SetActive(false);
        go_velocityArrow.SetActive(false);
        go_stoneLabel.SetActive(false);
        go_threadLabel.SetActive(false);

        // The reset button appears one second after release.
        Invoke("ShowResetButton", 1f);
    }

    private void RearrangeStoneHierarchy()
    {
        // The stone must leave the pivot first, because the pivot cannot become the child of its
        // own child.
        tr_stone.parent = tr_stonePivot.parent;
        tr_stonePivot.parent = tr_stone;
    }

    private void AddForceToStoneInTangentialDirection()
    {
        Vector3 _tangentialDirection = GetTangentialDirection();
        rb_stone.isKinematic = false;
        // An impulse gives the stone an immediate velocity change rather than a sustained push.
        rb_stone.AddForce(_tangentialDirection * forceToBeAppliedOnRelease, ForceMode.Impulse);
    }

    private Vector3 GetTangentialDirection()
    {
        // The result is perpendicular to both the stone's up axis and the line toward the pivot,
        // so it is tangent to the circle when up is vertical. It is not normalized: its length
        // equals the stone–pivot distance when the two vectors are perpendicular, so the impulse
        // grows with radiusOfCircle.
        return Vector3.Cross(tr_stone.up, tr_stonePivot.position - tr_stone.position);
    }

    private void ShowResetButton()
    {
        ShowButton(str_reset);
    }

    private void OnShowForce()
    {
        go_forceArrow.SetActive(parameterData.toggle[str_showForce].isOn);
    }

    private void OnShowVelocity()
    {
        go_velocityArrow.SetActive(parameterData.toggle[str_showVelocity].isOn);
    }

    private void OnReset()
    {
        HideButton(str_reset);
        Reset();
    }

    private void Reset()
    {
        // Physics is switched off first so it stops driving the stone while it is reparented and
        // moved back.
        rb_stone.isKinematic = true;

        // Reverses RearrangeStoneHierarchy: the pivot takes the stone's parent first, then the
        // stone goes back under the pivot.
        tr_stonePivot.parent = tr_stone.parent;
        tr_stone.parent = tr_stonePivot;
        tr_stonePivot.position = vec_initialPositionOfStonePivot;
        tr_stonePivot.localRotation = Quaternion.identity;

        tr_stone.localPosition = vec_initialPositionOfStone;
        tr_stone.localRotation = Quaternion.identity;
        
        isStoneReleased = false;

        // Clears the trail so no line is drawn from the stone's last flight position back to the
        // start.
        trail_Stone.Clear();

        OnShowForce();
        OnShowVelocity();
        go_stoneLabel.SetActive(true);
        go_threadLabel.SetActive(true);
        // Reapplies the speed-derived values, including trail time and arrow scale.
        OnSpeedOfRotationChange();

        CameraManager.ResetCamera();

        ShowButton(str_release);
    }

    private void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }



    // Method: Utility methods
    private void Update()
    {
        // Before release the pivot spins; after release it only follows the stone.
        if (isStoneReleased)
        {
            AlignThreadAlongDirectionOfMotionOfStone();
        }
        else
        {
            RevolveStone();
        }
    }

    private void AlignThreadAlongDirectionOfMotionOfStone()
    {
        // The target point lies radiusOfCircle behind the stone, opposite its velocity, so the
        // thread trails behind. At zero velocity Vector3.Normalize returns zero and the target is
        // the stone itself.
        Vector3 _toStonePosition = tr_stone.position - Vector3.Normalize(rb_stone.velocity) * radiusOfCircle;
        
        // Lerping by deltaTime × speedOfThreadAligningToStoneDirection closes that fraction of the
        // gap each frame; for example, 0.02 s × 5 closes 10%.
        tr_stonePivot.position = Vector3.Lerp(tr_stonePivot.position, _toStonePosition, Time.deltaTime * speedOfThreadAligningToStoneDirection);
    }

    private void RevolveStone()
    {
        // Subtracting from the y Euler angle spins the pivot and carries the child stone around
        // the circle. For example, at 285 degrees per second a 0.02 s frame turns it 5.7 degrees.
        tr_stonePivot.eulerAngles -= new Vector3(0f, Time.deltaTime * currentSpeed, 0f);
    }

    private void SetInitialParameters()
    {
        HideButton(str_reset);

        // Kinematic while held, so physics does not pull the stone off the circle.
        rb_stone.isKinematic = true;

        go_forceArrow.SetActive(false);
        go_velocityArrow.SetActive(false);

        OnSpeedOfRotationChange();
    }

    private void GetReferences()
    {
        // Captured before any rotation so Reset can restore it.
        vec_initialPositionOfStonePivot = tr_stonePivot.position;
        tr_stone = tr_stonePivot.GetChild(0);
        rb_stone = tr_stone.GetComponent<Rigidbody>();
        // Places the stone at radiusOfCircle on the pivot's local x, overriding its placement in
        // the scene.
        vec_initialPositionOfStone = new Vector3(radiusOfCircle, 0f, 0f);
        tr_stone.localPosition = vec_initialPositionOfStone;
        // The TrailRenderer sits on the stone's first child.
        trail_Stone = tr_stone.GetChild(0).GetComponent<TrailRenderer>();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        // The default of 0.2 equals minSpeed, so the stone starts at the slowest rate.
        UIManager.AddSlider(str_simulation, str_speedOfRotation, str_speedOfRotationUnit, minSpeed, maxSpeed, defaultSpeed, 1, null, ls_speeds);
        UIManager.AddWorldSpaceButton(str_simulation, str_release, new Vector3(0f, -100f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_reset, new Vector3(0f, 0f, 0f));
        UIManager.AddToggle(str_simulation, str_showForce, false);
        UIManager.AddToggle(str_simulation, str_showVelocity, false);

        // Must come after all the Add calls so every control is present.
        parameterData = UIManager.GetParameterData();
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_speedOfRotation)
        {
            OnSpeedOfRotationChange();
        }
        else if (_parameter == str_release)
        {
            OnRelease();
        }
        else if (_parameter == str_showForce)
        {
            OnShowForce();
        }
        else if (_parameter == str_showVelocity)
        {
            OnShowVelocity();
        }
        else if (_parameter == str_reset)
        {
            OnReset();
        }
    }
}
