using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO081202_ReduceFriction : MonoBehaviour
{

    // Assign from scene itself
    [Header ("Camera")]
    [SerializeField] Transform tr_cameraTarget;
    [SerializeField] Transform tr_cameraLocation;

    [Header ("Drag")]
    [SerializeField] Transform tr_draggableObject;

    [Header ("Spring balance")]
    [SerializeField] Transform tr_springBalance;
    [SerializeField] Transform tr_springBalanceDropPosition;
    [SerializeField] Transform tr_springBalanceLiftPosition;

    [Header ("Box setup")]
    [SerializeField] Transform tr_boxSetup;
    [SerializeField] Transform tr_pulledBox;
    /// <summary>
    /// The box moves toward negative x and stops at this x.
    /// </summary>
    [SerializeField] float boxSetupEndPosition;
    [SerializeField] Vector3[] vec_defaultPulledBoxPositions;

    // UI keys
    string str_simulation = "simulation";
    string str_surface = "chooseTheMethod";
    string str_reset = "reset";

    // List of string for UI
    List<string> str_surfaces = new List<string>
    {
        "regularSurface",
        "applyingOil",
        "withRollers"
    };

    // Game objects variable
    [Header ("Surfaces")]
    [SerializeField] GameObject[] go_surfaces;

    [Header ("Trolley wheels")]
    [SerializeField] Transform[] tr_wheels;

    // Reference of parameters holder
    ParameterData parameterData;

    // Transform components
    Vector3 vec_dragStartPositionOfBoxSetup;
    Vector3 vec_initialBoxSetupPosition;
    BoxCollider bc_draggableObject;
    UISignifiers scr_uisignifier;

    // Variables to store drag locations
    Vector3 vec_dragStartPosition;
    Vector3 vec_dragPosition;
    Vector3 vec_previousDragPosition;

    float frictionalForce;

    string str_draggableObject;

    /// <summary>
    /// Index order matches str_surfaces. The factor is the full spring balance reading and also
    /// slows the box.
    /// </summary>
    float[] surfaceFactor = new float[] { 5f, 2.5f, 1f };
    int currentSurface;
    int numberOfWheels;
    float typeFactor = 10f;
    float shakeBoxYWhenInTrolley = 0.008f;

    SpringBalance scr_springBalance;

    // Called by Unity in the very first frame (only if enabled)
    void Start ()
    {
        GetReferences ();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    // Get references of commponents
    void GetReferences ()
    {
        vec_initialBoxSetupPosition = tr_boxSetup.position;
        bc_draggableObject = tr_draggableObject.GetComponent<BoxCollider> ();
        scr_uisignifier = tr_draggableObject.GetComponent<UISignifiers>();

        str_draggableObject = tr_draggableObject.name;

        numberOfWheels = tr_wheels.Length;

        scr_springBalance = tr_springBalance.GetComponent<SpringBalance> ();
    }

    // Create ui panel
    void CreateUI () {
        UIManager.AddTab(str_simulation);

        UIManager.AddToggleGroup(str_simulation, str_surface, str_surfaces);

        UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_boxSetup, new Vector3(0f, 2f, 0f));

        parameterData = UIManager.GetParameterData ();
    }

    // Set parameters like color, animation to match initial inspector value
    void SetInitialParameters ()
    {
        // Reset stays hidden until the box reaches the table end.
        parameterData.worldSpaceButton[str_reset].Disable();

        // Make sure that draggable area is bigger than 3D model (Just for simulation only)
        bc_draggableObject.size *= 2;

        DisableSurfacesExceptFirst();

        // currentSurface starts at 0, so the force starts at 5.
        CalculateAndSetFrictionForce();
    }

    void DisableSurfacesExceptFirst ()
    {
        for (int i = 1, count = go_surfaces.Length ;i < count ;i++)
            go_surfaces[i].SetActive (false);
    }

    // Calculate frictional force by formula
    void CalculateAndSetFrictionForce ()
    {
        frictionalForce = surfaceFactor [currentSurface];
    }

    void SubscribeEvents ()
    {
        // Called by primary input manager on event of input pointer starting drag
        InputManager.OnPrimaryInputDragStarted += OnDragStart;

        // Called by primary input manager on event of input pointer being dragged
        InputManager.OnPrimaryInputDrag += OnDrag;

        // Called by primary input manager on event of input pointer releasing drag
        InputManager.OnPrimaryInputDragEnded += OnDragEnd;

        // Called when some paramater is changed in ui
        UIManager.OnParametersChange += OnParameterChange;
    }

    // Called by Unity only if gameObject is destroyed
    void OnDestroy ()
    {
        UnsubscribeEvents ();
    }

    // Stop functionality of script
    void UnsubscribeEvents ()
    {
        // Called by primary input manager on event of input pointer starting drag
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;

        // Called by primary input manager on event of input pointer being dragged
        InputManager.OnPrimaryInputDrag -= OnDrag;

        // Called by primary input manager on event of input pointer releasing drag
        InputManager.OnPrimaryInputDragEnded -= OnDragEnd;

        // Called when some paramater is changed in ui
        UIManager.OnParametersChange -= OnParameterChange;
    }

    // Called on drag start
    void OnDragStart (PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
            return;

        // Check if right draggable is pressed
        if (_pointerData.pressingObject.name == str_draggableObject)
        {
            // Save starting posiions for calculations in drag phase
            vec_dragStartPosition = GetDragPoistion(_pointerData.screenPosition);
            // The first drag event then compares against the start point.
            vec_previousDragPosition = vec_dragStartPosition;
            // Box movement is measured from where it stood at drag start, so it does not add up
            // across events.
            vec_dragStartPositionOfBoxSetup = tr_boxSetup.position;

            LiftSpringBalance();
        }
    }

    // Convert mouse pos into world pos
    Vector3 GetDragPoistion(Vector3 _screenPos)
    {
        // Uses the draggable's screen depth so the pointer maps onto the plane at that object's
        // distance.
        _screenPos.z = CameraManager.mainCamera.WorldToScreenPoint(tr_draggableObject.position).z;
        return CameraManager.mainCamera.ScreenToWorldPoint(_screenPos);
    }

    // Replace old the Spring balance with new one to match with drag
    public void LiftSpringBalance()
    {
        tr_springBalance.localPosition = tr_springBalanceLiftPosition.localPosition;
        tr_springBalance.localEulerAngles = tr_springBalanceLiftPosition.localEulerAngles;
    }

    // Called drag is going on draggable
    void OnDrag (PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
            return;

        // Check if right draggable is being dragged
        if (_pointerData.pressingObject.name == str_draggableObject)
        {
            // Save current drag position for calculation
            vec_dragPosition = GetDragPoistion(_pointerData.screenPosition);

            OnForceApplied();
        }
    }

    // Move box setup in drag direction if force is applied
    void OnForceApplied()
    {
        // Can move box only if current drag position is before previous drag position and before starting drag position
        if (vec_dragPosition.x < vec_previousDragPosition.x && vec_dragPosition.x < vec_dragStartPosition.x)
        {
            // Make sure that minimum distance is applied to make box move
            float _dragDistance = Mathf.Abs (vec_dragPosition.x - vec_dragStartPosition.x);

            // The minimum drag is factor × 0.06: 0.3 for the regular surface, 0.15 with oil, 0.06
            // with rollers. The spring reading ramps from 0 up to the factor over that distance.
            // For example, a regular drag of 0.15 reads 2.5.
            float _minDist = GetMinimumDistanceToDrag();

            // Update position on spring balance according to drag
            scr_springBalance.SetWeight(Mathf.Lerp(0, frictionalForce, _dragDistance / _minDist), 0.1f, true);

            if (_dragDistance >= _minDist)
            {
                // Stop showing drag hint once box starts moving
                scr_uisignifier.Stop();

                Vector3 _pos = tr_boxSetup.position;

                // Take back box
                float _move = (_dragDistance - _minDist) / frictionalForce;
                // The extra drag beyond the minimum is divided by the factor. For example, a drag
                // of 0.8 moves the box 0.1 on the regular surface but 0.74 on rollers. The clamp
                // keeps the box between the end position and its current x, so it never moves back
                // during a drag.
                _pos.x = Mathf.Clamp(vec_dragStartPositionOfBoxSetup.x - (_move), boxSetupEndPosition, _pos.x);

                tr_boxSetup.position = _pos;

                // Only the roller surface, index 2, spins the wheels.
                if (currentSurface == 2)
                    RotateWheels (_move);

                UIManager.ShowTip(currentSurface + 1);

                // If box reached table end, disable dragging
                OnReachingTableEnd();
            }
        }
        // Updated on every drag event, so the box moves only while the pointer keeps going toward
        // -x.
        vec_previousDragPosition = vec_dragPosition;
    }

    // Calculate minimum distance to drag by surface factor
    float GetMinimumDistanceToDrag ()
    {
        return frictionalForce * 0.06f;
    }

    // Create rotation delusion for more realism
    void RotateWheels(float _distanceMoved)
    {
        // The sign flips on each call, so the box bobs up and down by 0.008 and returns every
        // second call.
        shakeBoxYWhenInTrolley = -shakeBoxYWhenInTrolley;

        tr_pulledBox.localPosition += new Vector3(0f, shakeBoxYWhenInTrolley, 0f);

        // Each wheel turns 10 degrees per unit moved about its local y axis.
        for (int i = 0; i < numberOfWheels; i++)
            tr_wheels[i].Rotate(new Vector3(0f, 1f, 0f), _distanceMoved * 10f);
    }

    void OnReachingTableEnd ()
    {
        // If box reached threshold distance, disable further drag
        if (tr_boxSetup.position.x <= boxSetupEndPosition + 0.05f)
        {
            // Within 0.05 of the end the collider is disabled so it can no longer be dragged.
            // Reset is then the only way back.
            bc_draggableObject.enabled = false;
            parameterData.worldSpaceButton[str_reset].Enable();
        }
    }

    // Called on drag end
    void OnDragEnd (PointerData _pointerData)
    {
        if (_pointerData.pressedObject == null)
            return;

        if (_pointerData.pressedObject.name == str_draggableObject)
        {
            // Stop showing reading on spring balance
            scr_springBalance.SetWeight(0f, 0.1f, true);
            // The reading is cleared first, then the balance returns to its resting pose.
            DropSpringBalance();
        }
    }

    // Replace old the Spring balance with new one to match with drag release
    public void DropSpringBalance()
    {
        tr_springBalance.localPosition = tr_springBalanceDropPosition.localPosition;
        tr_springBalance.localEulerAngles = tr_springBalanceDropPosition.localEulerAngles;
    }

    // Called by ui manager when any parameter changes
    void OnParameterChange (string _parameter)
    {
        if (_parameter == str_surface)
            OnSufaceChange();
        else if (_parameter == str_reset)
            OnReset();
    }

    void OnSufaceChange()
    {
        //Disable current surface
        go_surfaces [currentSurface].SetActive (false);

        //Enable selected surface
        currentSurface = parameterData.toggleGroup [str_surface].selected;
        go_surfaces [currentSurface].SetActive (true);

        CalculateAndSetFrictionForce ();

        // The box offset must follow the new surface, so vec_defaultPulledBoxPositions needs one
        // entry per surface.
        SetBoxPosition();

        // A surface change always returns the box to its start.
        Reset();
    }

    // Change box position to match with the trolley
    void SetBoxPosition()
    {
        tr_pulledBox.localPosition = vec_defaultPulledBoxPositions[currentSurface];
    }

    void Reset()
    {
        // Bring camera back again
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.5f, false, true);

        // Bring pulled box back again
        tr_boxSetup.position = vec_initialBoxSetupPosition;
        // Re-enables the collider that was disabled at the table end, and brings back the drag
        // hint that was stopped when the box first moved.
        bc_draggableObject.enabled = true;
        scr_uisignifier.Show();
    }

    void OnReset()
    {
        // Hidden again until the table end is reached next time.
        parameterData.worldSpaceButton[str_reset].Disable();
        Reset();
    }
}
