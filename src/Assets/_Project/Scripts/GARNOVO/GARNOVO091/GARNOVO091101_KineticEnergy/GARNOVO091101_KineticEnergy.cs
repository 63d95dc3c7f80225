using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using PelmeLix;

/// <summary>
/// Release demo. The slider sets the pan mass, and release slides the trolley while the pan drops.
/// Impulses then push the block, and a marker records how far it travelled for each new mass.
/// </summary>
public class GARNOVO091101_KineticEnergy : MonoBehaviour
{
    [Header("Trolley")]
    [SerializeField] private Transform tr_trolleySetup;
    [Header("Block")]
    [SerializeField] private Transform tr_blockSetup;
    [Header("Pan")]
    [SerializeField] private Transform tr_panSetup;
    [Header("Marker")]
    [SerializeField] private Transform tr_markerPrefab;
    [Header("Thread")]
    [SerializeField] private CatmullRomSpline crs_thread;
    [SerializeField] private Transform[] tr_threadPoints;

    private ParameterData parameterData;

    private Rigidbody rb_trolley;
    private BoxCollider bc_trolley;
    private Vector3 vec_initialPositionOfTrolley;
    private Vector3 vec_endPositionOfTrolley;

    private Rigidbody rb_block;
    private Vector3 vec_initialPositionOfBlock;

    private Vector3 vec_weightScaleFor1N;
    private Vector3 vec_weightScaleFor10N;
    private Transform tr_weight;

    private Vector3 vec_initialPositionOfPan;
    private Vector3 vec_endPositionOfPan;

    private Vector3[] vec_threadPoints;
    private int numberOfInbetweenThreadPoints;

    /// <summary>
    /// The same distance moves the trolley along x and lowers the pan along y, so both ends of the
    /// thread travel equally.
    /// </summary>
    private float trolleyDisplacement = 3.62f;

    private Transform[] tr_wheels = new Transform[2];

    private string str_simulation = "simulation";
    private string str_massOfPan = "massOfPan";
    private string str_massUnit = "kg";
    private float minMass = 0.25f;
    private float maxMass = 1f;
    private float defaultMass = 0.5f;
    private float currentMass;

    private string str_release = "release";
    private string str_restart = "restart";

    private List<float> ls_weightsChosen = new List<float>();
    private int numberOfFlags;

    private float g;

    private Coroutine cr_panMove;

    // Start is called before the first frame update
    void Start()
    {
        GetReferences();

        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    /// <summary>
    /// Connecting with components in the scene and setting up references.
    /// </summary>
    void GetReferences()
    {
        rb_trolley = tr_trolleySetup.GetComponent<Rigidbody>();
        bc_trolley = tr_trolleySetup.GetComponent<BoxCollider>();

        // These child indices depend on the hierarchy order under the trolley. Reordering the
        // children would rotate the wrong transforms.
        tr_wheels[0] = tr_trolleySetup.GetChild(0).GetChild(2);
        tr_wheels[1] = tr_trolleySetup.GetChild(0).GetChild(0);

        rb_block = tr_blockSetup.GetComponent<Rigidbody>();

        tr_weight = tr_panSetup.GetChild(0).GetChild(1);

        GetThreadPoints();
    }

    /// <summary>
    /// Getting references to all the points on thread. Except the points attached with trolley and pan.
    /// </summary>
    void GetThreadPoints()
    {
        // The first and last entries are the thread ends. With exactly two points the array is
        // empty and every thread loop does nothing. Fewer than two gives a negative array size and
        // throws.
        numberOfInbetweenThreadPoints = tr_threadPoints.Length - 2;

        vec_threadPoints = new Vector3[numberOfInbetweenThreadPoints];

        // Going from 1 to numberOfInbetweenThreadPoints, which is inbetween 0 and numberOfInbetweenThreadPoints + 1.
        // Tow ends are attached to the trolly and the pan. Hence they are excluded from thread points.
        for (int a = 1; a < numberOfInbetweenThreadPoints + 1; a++)
        {
            // World positions are captured once, before anything moves, so that ResetThreadPoints
            // can restore the thread's starting shape.
            vec_threadPoints[a - 1] = tr_threadPoints[a].position;
        }
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Creating the parameteter and button for the user input.
    /// </summary>
    void CreateUI()
    {
        UIManager.AddTab(str_simulation);

        UIManager.AddSlider(str_simulation, str_massOfPan, str_massUnit, minMass, maxMass, defaultMass, 2);

        UIManager.AddWorldSpaceButton(str_simulation, str_release, tr_trolleySetup, new Vector3(0f, 3f, 0f));

        UIManager.AddWorldSpaceButton(str_simulation, str_restart, tr_blockSetup, new Vector3(-.5f, 3f, 0f));

        parameterData = UIManager.GetParameterData();
    }


    /// <summary>
    /// Setting references and parameters.
    /// </summary>
    void SetInitialParameters()
    {
        HideButton(str_restart);

        // Read once at start, so later changes to Physics.gravity do not affect the impulses.
        g = Physics.gravity.magnitude;

        vec_weightScaleFor1N = new Vector3(1f, .5f, 1f);
        vec_weightScaleFor10N = new Vector3(1f, 5f, 1f);

        vec_initialPositionOfTrolley = tr_trolleySetup.position;
        vec_initialPositionOfBlock = tr_blockSetup.position;
        vec_initialPositionOfPan = tr_panSetup.position;

        currentMass = defaultMass;

        // Calculating the end position of the trolley and the pan based on their initial position and displacement.
        vec_endPositionOfTrolley = vec_initialPositionOfTrolley;
        vec_endPositionOfTrolley.x += trolleyDisplacement;
        vec_endPositionOfPan = vec_initialPositionOfPan;
        vec_endPositionOfPan.y -= trolleyDisplacement;

        crs_thread.Mark(tr_threadPoints);
        DrawThread();
    }

    void DrawThread()
    {
        crs_thread.DisplayLine();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_massOfPan)
            OnMassChange();
        else if (_parameter == str_release)
            OnRelease();
        else if (_parameter == str_restart)
            OnRestart();
    }

    /// <summary>
    /// Gets called whenever the user changes the mass.
    /// </summary>
    void OnMassChange()
    {
        currentMass = parameterData.slider[str_massOfPan].value;

        // Scaling the weight based on the percentage of mass.
        tr_weight.localScale = Vector3.Lerp(vec_weightScaleFor1N, vec_weightScaleFor10N, GetPercentageOfMass());
    }

    /// <summary>
    /// Getting a percentage of the total selected mass. This is to find out how much weight and force has been added to the pan.
    /// </summary>
    /// <returns>Returns the percentage of mass.</returns>
    float GetPercentageOfMass()
    {
        // Maps the slider range 0.25–1 kg onto 0–1, e.g. 0.5 kg gives 0.25 / 0.75 = 0.333.
        return ((currentMass - minMass) * 1f) / (maxMass - minMass);
    }

    void OnRelease()
    {
        HideButton(str_release);

        parameterData.slider[str_massOfPan].interactable = false;

        StartCoroutine(MoveTrolleyAndPan(AddForceToBlock));
    }

    /// <summary>
    /// Starts linear interpolation between initial and end position for trolley and pan.
    /// </summary>
    /// <param name="_actionToCallAtEnd">Passing in the function to call at the end of liear interpolation.</param>
    IEnumerator MoveTrolleyAndPan(System.Action _actionToCallAtEnd = null)
    {
        float _t = 0f;

        // The more the pan is weighed down, the faster the trolley moves.
        float _timeToMove = Mathf.Lerp(1f, .1f, GetPercentageOfMass());

        while (_t < 1f)
        {
            // _t can pass 1 on the last frame. Vector3.Lerp clamps it, so the trolley and pan stop
            // exactly at their end positions.
            _t += Time.deltaTime / _timeToMove;

            tr_trolleySetup.position = Vector3.Lerp(vec_initialPositionOfTrolley, vec_endPositionOfTrolley, _t);
            tr_panSetup.position = Vector3.Lerp(vec_initialPositionOfPan, vec_endPositionOfPan, _t);

            RotateWheels();

            MoveThreadPoints(_t);

            yield return true;
        }

        // Invoked only after the slide completes, so the block is pushed once the trolley has
        // reached its end position.
        _actionToCallAtEnd?.Invoke();
    }

    /// <summary>
    /// Rotating the wheels of the trolley.
    /// </summary>
    void RotateWheels()
    {
        for (int a = 0; a < 2; a++)
        {
            tr_wheels[a].Rotate(new Vector3(Time.deltaTime * 300f, 0f, 0f));
        }
    }

    /// <summary>
    /// Moves the point on the thread with linear interpolation.
    /// This is performed to mimic the movement of pan when the user releases it.
    /// </summary>
    /// <param name="_t">Percentage time.</param>
    void MoveThreadPoints(float _t)
    {
        for (int a = 1; a < numberOfInbetweenThreadPoints + 1; a++)
        {
            float _multiplier;

            // Moving the first point for ease in showing the thread drop on the table.
            if (a == 1)
                _multiplier = .5f;
            else if (a == 3)
                _multiplier = 2f;
            else if (a == 4)
                _multiplier = 2f;
            else
                _multiplier = 1.5f;

            // Each inner point starts from its captured position and moves toward the trolley
            // end's current y, shifted in x, so the thread lies flat at that height.
            tr_threadPoints[a].position = Vector3.Lerp(vec_threadPoints[a - 1], new Vector3(vec_threadPoints[a - 1].x + _multiplier, tr_threadPoints[0].position.y, vec_threadPoints[a - 1].z), _t);
        }

        DrawThread();
    }

    void AddForceToBlock()
    {
        UIManager.ShowTip(1);

        // The impulse grows linearly with the pan mass, e.g. 0.5 kg × 0.55 × 9.81 ≈ 2.7.
        rb_block.AddForce(new Vector3(currentMass * .55f * g, 0f, 0f), ForceMode.Impulse);

        // Half the collider size is offset right and down from the pivot. An impulse there adds
        // torque to the trolley as well as lift.
        Vector3 _pointOnTrolley = new Vector3(tr_trolleySetup.position.x + (bc_trolley.size.x / 2), tr_trolleySetup.position.y - (bc_trolley.size.y / 2), tr_trolleySetup.position.z);
        rb_trolley.AddForceAtPosition(new Vector3(0f, currentMass * g, 0f), _pointOnTrolley, ForceMode.Impulse);

        // The one-second delay lets the block slide before its position is read for the marker.
        // The string must match the method name.
        Invoke("PlaceMarker", 1f);
    }

    void PlaceMarker()
    {
        // Only the first release at each exact mass value gets a marker. Repeats only show the
        // restart button and the tip.
        if (!ls_weightsChosen.Contains(currentMass))
        {
            AddMassToTheList();

            Transform _markerInstance = Instantiate(tr_markerPrefab.gameObject, Vector3.zero, tr_markerPrefab.rotation, tr_markerPrefab.parent).transform;

            Vector3 _positionForMarker = tr_blockSetup.position;
            _positionForMarker.y = 0f;

            // There may be some graphical inconsistency in their placement if user selects many weights, as they are equally spaced.
            // Hence manually placing them.
            if ((2.92f - (numberOfFlags * .3f)) < 2f)
                numberOfFlags = 0;

            // The random offset of up to 0.3 keeps a marker from landing exactly on one placed
            // earlier at the same slot.
            _positionForMarker.z = 2.92f - (numberOfFlags++ * .3f) - Random.Range(0f, .3f);

            _markerInstance.position = _positionForMarker;

            _markerInstance.GetChild(2).GetComponent<TextMesh>().text = currentMass.ToString("0.00") + " " + LanguageManager.GetWord("kg");
            // The block's x travel in world units is multiplied by 10 and labelled as centimetres.
            _markerInstance.GetChild(3).GetComponent<TextMesh>().text = ((tr_blockSetup.position.x - vec_initialPositionOfBlock.x) * 10f).ToString("0.00") + " " + LanguageManager.GetWord("cm");

            _markerInstance.gameObject.SetActive(true);
        }

        ShowButton(str_restart);

        UIManager.ShowTip(2);
    }

    void AddMassToTheList()
    {
        ls_weightsChosen.Add(currentMass);
    }

    void OnRestart()
    {
        HideButton(str_restart);

        tr_trolleySetup.position = vec_initialPositionOfTrolley;
        tr_trolleySetup.rotation = Quaternion.identity;

        tr_blockSetup.position = vec_initialPositionOfBlock;
        tr_blockSetup.rotation = Quaternion.identity;

        tr_panSetup.position = vec_initialPositionOfPan;

        parameterData.slider[str_massOfPan].interactable = true;

        ResetThreadPoints();

        ShowButton(str_release);
    }

    void ResetThreadPoints()
    {
        for (int a = 1; a < numberOfInbetweenThreadPoints + 1; a++)
        {
            tr_threadPoints[a].position = vec_threadPoints[a - 1];
        }

        DrawThread();
    }

    void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }
    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
}
