/*
 * Simulates pulling a brick across a surface with a spring balance, so that mass, surface and
 * brick covering each change the measured friction. Start reads child transforms, builds one UI
 * tab (mass slider, surface and object toggle groups, reset button), sets the starting scene and
 * only then subscribes to UI and input events, so no handler runs before its references exist. Any
 * parameter change rescales the brick, moves the spring balance between anchor transforms for the
 * smallest and largest brick, and recomputes frictionalForce. Dragging the balance's handle to the
 * left raises its reading toward that force; past a threshold the brick slides left, controls
 * lock, tips appear and reset is enabled until reset restores the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO081203_FactorsAffectingFrictionWithSpringBalance : MonoBehaviour
{
    [Header("Brick")]
    [SerializeField]
    private Transform tr_brickSetup;
    /// <summary>
    /// Only the x component is used, as the leftmost limit the brick setup may be dragged to and as
    /// the exact value that disables further dragging.
    /// </summary>
    [SerializeField]
    private Vector3 vec_endPositionoOfBrickSetup;
    /// <summary>
    /// Start positions for the brick setup, indexed by the surface toggle index.
    /// </summary>
    [SerializeField]
    private Transform[] tr_brickPositionsForSurfaces;

    [Header("Spring balance")]
    [SerializeField]
    private Transform tr_sprinBalance;

    [Header("Surfaces")]
    [SerializeField]
    private GameObject[] go_surfaces;

    [Header("Objects")]
    [SerializeField]
    private GameObject[] go_brickTypes;

    [Header("Signifier")]
    [SerializeField]
    private UISignifiers scr_uiSignifiers;

    private string str_simulation;
    private string str_surface, str_object, str_mass, str_reset;
    private List<string> ls_surfaces;
    private List<string> ls_objects;
    private string str_massUnit;

    /// <summary>
    /// maxMass - minMass (9) is the denominator of every mass interpolation, so the two must stay
    /// different.
    /// </summary>
    private int minMass, maxMass, defaultMass;

    private ParameterData parameterData;

    private BoxCollider bc_draggableObject;
    private Transform tr_brickPivot;
    private Vector3 vec_minScaleOfBrick, vec_maxScaleOfBrick;
    private Transform tr_draggableObject;

    private Vector3 vec_dragStartPositionOfBrickSetup;
    private Vector3 vec_dragStartPosition, vec_dragPosition, vec_previousDragPosition;
    private Vector3 vec_dragOffset;
    private string str_draggableObject;

    private SpringBalance springBalance;
    private Transform tr_ropeKnotSpringBalance;
    private GameObject go_ropeKnotBottomSpringBalance;

    /// <summary>
    /// These four arrays are indexed by currentObject; entries 0 and 2 share one anchor, so only
    /// object 1 gets its own spring balance pose.
    /// </summary>
    private Transform[] tr_springBalancePositionForMinScale;
    private Transform[] tr_springBalanceRestPositionForMinScale;
    private Transform[] tr_springBalancePositionForMaxScale;
    private Transform[] tr_springBalanceRestPositionForMaxScale;

    private float currentMass;
    private int currentSurface;
    private int currentObject;

    /// <summary>
    /// Factors are picked by toggle index: surfaceFactor gives wood 2, glass 1, cloth 3, and
    /// objectFactor gives plain brick 2, polythene 1, jute 3.
    /// </summary>
    private float[] objectFactor;
    private float[] surfaceFactor;
    /// <summary>
    /// Product of the mass factor and both table factors; it is the highest reading the balance can
    /// show and it scales how far the handle must be dragged.
    /// </summary>
    private float frictionalForce;

    /// <summary>
    /// Each flag is set on the first change of its control and never cleared here, so a reset keeps
    /// the tips that were already earned.
    /// </summary>
    private bool isMassChanged, isSurfaceChanged, isObjectChanged;

    /// <summary>
    /// Defaults are set in the constructor, so they are in place before Start and before any
    /// serialized values are used.
    /// </summary>
    public GARNOVO081203_FactorsAffectingFrictionWithSpringBalance()
    {
        str_simulation = "simulation";
        str_surface = "surface";
        str_object = "object";
        str_mass = "mass";
        str_reset = "reset";
        ls_surfaces = new List<string> { "wood", "glass", "cloth" };
        ls_objects = new List<string> { "brick", "brickWithPolythene", "brickWithJute" };
        str_massUnit = "massUnit";

        minMass = 1;
        maxMass = 10;
        defaultMass = 5;

        vec_minScaleOfBrick = new Vector3(0.8f, 0.8f, 0.8f);
        vec_maxScaleOfBrick = new Vector3(1.5f, 1.5f, 1.5f);

        objectFactor = new float[] { 2f, 1f, 3f };
        surfaceFactor = new float[] { 2f, 1f, 3f };
    }

    // Use this for initialization
    void Start ()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Relies on the hierarchy's child order: spring balance child 3 is the draggable handle and
    /// child 2 the rope knot, while brick setup child 0 is the scaled pivot and children 2 to 9 are
    /// the pose anchors; reordering those children breaks every lookup.
    /// </summary>
    private void GetReferences()
    {
        tr_draggableObject = tr_sprinBalance.GetChild(3);

        bc_draggableObject = tr_draggableObject.GetComponent<BoxCollider>();

        str_draggableObject = tr_draggableObject.name;

        tr_brickPivot = tr_brickSetup.GetChild(0);

        springBalance = tr_sprinBalance.GetComponent<SpringBalance>();

        tr_ropeKnotSpringBalance = tr_sprinBalance.GetChild(2);
        go_ropeKnotBottomSpringBalance = tr_ropeKnotSpringBalance.GetChild(0).gameObject;

        tr_springBalancePositionForMinScale = new Transform[3];
        tr_springBalancePositionForMinScale[0] = tr_springBalancePositionForMinScale[2] = tr_brickSetup.GetChild(2);
        tr_springBalancePositionForMinScale[1] = tr_brickSetup.GetChild(3);

        tr_springBalanceRestPositionForMinScale = new Transform[3];
        tr_springBalanceRestPositionForMinScale[0] = tr_springBalanceRestPositionForMinScale[2] = tr_brickSetup.GetChild(4);
        tr_springBalanceRestPositionForMinScale[1] = tr_brickSetup.GetChild(5);

        tr_springBalancePositionForMaxScale = new Transform[3];
        tr_springBalancePositionForMaxScale[0] = tr_springBalancePositionForMaxScale[2] = tr_brickSetup.GetChild(6);
        tr_springBalancePositionForMaxScale[1] = tr_brickSetup.GetChild(7);

        tr_springBalanceRestPositionForMaxScale = new Transform[3];
        tr_springBalanceRestPositionForMaxScale[0] = tr_springBalanceRestPositionForMaxScale[2] = tr_brickSetup.GetChild(8);
        tr_springBalanceRestPositionForMaxScale[1] = tr_brickSetup.GetChild(9);
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);

        UIManager.AddSlider(str_simulation, str_mass, str_massUnit, minMass, maxMass, defaultMass, 1, null, null);
        UIManager.AddToggleGroup(str_simulation, str_surface, ls_surfaces);
        UIManager.AddToggleGroup(str_simulation, str_object, ls_objects);
        UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_brickSetup, new Vector3(0f, 2f, 0f), null, null);

        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        // Reset stays disabled until the brick has actually been pulled.
        parameterData.worldSpaceButton[str_reset].Disable();

        currentMass = defaultMass;

        // Only surface 0 and brick type 0 stay visible, matching currentSurface and currentObject,
        // which start at 0.
        go_surfaces[1].SetActive(false);
        go_surfaces[2].SetActive(false);

        go_brickTypes[1].SetActive(false);
        go_brickTypes[2].SetActive(false);

        go_ropeKnotBottomSpringBalance.SetActive(true);

        // Triples the handle's collider so it is easier to grab; this runs once, from Start.
        bc_draggableObject.size *= 3f;

        ChangeBrickPivotScaleAccordingToMass();
        AdjustSpringBalanceAccrodingToBrick(true);
        CalculateAndSetFrictionForce();
    }

    private void ChangeBrickPivotScaleAccordingToMass()
    {
        // For example mass 5 gives t = 4/9 ≈ 0.44, so the scale is about 0.8 + 0.7 × 0.44 ≈ 1.11
        // on each axis.
        tr_brickPivot.localScale = Vector3.Lerp(vec_minScaleOfBrick, vec_maxScaleOfBrick, (currentMass - minMass) / (maxMass - minMass));
    }

    private void AdjustSpringBalanceAccrodingToBrick(bool _isResting)
    {
        SetSpringBalancePosition(_isResting);

        // The rope knot takes the brick's scale so the rope still meets the resized brick.
        tr_ropeKnotSpringBalance.localScale = tr_brickPivot.localScale;
    }

    /// <summary>
    /// The resting anchors hold the idle pose and the others the pulling pose; both interpolate by
    /// the same mass fraction as the brick scale, so the balance stays attached to the brick at
    /// every size.
    /// </summary>
    private void SetSpringBalancePosition(bool _isResting)
    {
        float _factor = (currentMass - minMass) / (maxMass - minMass);

        if (_isResting)
        {
            tr_sprinBalance.localPosition = Vector3.Lerp(tr_springBalanceRestPositionForMinScale[currentObject].localPosition, tr_springBalanceRestPositionForMaxScale[currentObject].localPosition, _factor);
            tr_sprinBalance.localRotation = Quaternion.Lerp(tr_springBalanceRestPositionForMinScale[currentObject].localRotation, tr_springBalanceRestPositionForMaxScale[currentObject].localRotation, _factor);
        }
        else
        {
            tr_sprinBalance.localPosition = Vector3.Lerp(tr_springBalancePositionForMinScale[currentObject].localPosition, tr_springBalancePositionForMaxScale[currentObject].localPosition, _factor);
            tr_sprinBalance.localRotation = Quaternion.Lerp(tr_springBalancePositionForMinScale[currentObject].localRotation, tr_springBalancePositionForMaxScale[currentObject].localRotation, _factor);
        }
    }

    private void CalculateAndSetFrictionForce()
    {
        // The mass range and the bounds 1 and 3 are passed to Utilities.GetLinearValue to get the
        // mass part of the force.
        float _massFactor = Utilities.GetLinearValue(minMass, maxMass, 1f, 3f, currentMass);

        // With wood (2) and the plain brick (2) the force is four times the mass factor; every
        // table factor is at least 1.
        frictionalForce = _massFactor * surfaceFactor[currentSurface] * objectFactor[currentObject];
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;

        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
        InputManager.OnPrimaryInputDragEnded += OnDragEnd;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;

        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
        InputManager.OnPrimaryInputDragEnded -= OnDragEnd;
    }

    /// <summary>
    /// Dispatches on the parameter key that UIManager reports, using the same strings given when
    /// the controls were created.
    /// </summary>
    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_mass)
        {
            OnMassChange();
        }
        else if (_parameter == str_surface)
        {
            OnSurfaceChange();
        }
        else if (_parameter == str_object)
        {
            OnObjectChange();
        }
        else if (_parameter == str_reset)
        {
            OnReset();
        }
    }

    private void OnMassChange()
    {
        isMassChanged = true;

        currentMass = parameterData.slider[str_mass].value;

        ChangeBrickPivotScaleAccordingToMass();
        AdjustSpringBalanceAccrodingToBrick(true);
        CalculateAndSetFrictionForce();
    }

    private void OnSurfaceChange()
    {
        isSurfaceChanged = true;

        // The old surface is hidden before currentSurface is overwritten; reading the new index
        // first would leave the previous surface visible.
        go_surfaces[currentSurface].SetActive(false);
        currentSurface = parameterData.toggleGroup[str_surface].selected;
        go_surfaces[currentSurface].SetActive(true);

        // The brick setup jumps to the start spot for the new surface, so a partly dragged brick
        // is also put back.
        tr_brickSetup.position = tr_brickPositionsForSurfaces[currentSurface].position;

        CalculateAndSetFrictionForce();
    }

    private void OnObjectChange()
    {
        isObjectChanged = true;

        go_brickTypes[currentObject].SetActive(false);
        currentObject = parameterData.toggleGroup[str_object].selected;
        go_brickTypes[currentObject].SetActive(true);

        // Only object 1 hides the lower rope knot; the other two show it.
        if (currentObject == 1)
        {
            go_ropeKnotBottomSpringBalance.SetActive(false);
        }
        else
        {
            go_ropeKnotBottomSpringBalance.SetActive(true);
        }

        AdjustSpringBalanceAccrodingToBrick(true);
        CalculateAndSetFrictionForce();
    }

    private void OnDragStart(PointerData _pointerData)
    {
        // A drag that did not start on a collider has no pressingObject, so it is ignored.
        if (_pointerData.pressingObject == null)
        {
            return;
        }

        if (_pointerData.pressingObject.name == str_draggableObject)
        {
            // Switches to the pulling pose and records the starting pointer and brick positions
            // that OnForceApplied measures against.
            AdjustSpringBalanceAccrodingToBrick(false);

            vec_dragStartPosition = GetDragPoistion(_pointerData.screenPosition);
            vec_previousDragPosition = vec_dragStartPosition;

            vec_dragStartPositionOfBrickSetup = tr_brickSetup.position;
        }
    }

    private void DisableToggleGroups()
    {
        parameterData.slider[str_mass].interactable = false;
        parameterData.toggleGroup[str_surface].interactable = false;
        parameterData.toggleGroup[str_object].interactable = false;
    }

    private Vector3 GetDragPoistion(Vector3 _screenPos)
    {
        // The depth is taken from the handle, so the pointer maps onto the plane at the handle's
        // distance from the camera.
        _screenPos.z = CameraManager.mainCamera.WorldToScreenPoint(tr_draggableObject.position).z;

        return CameraManager.mainCamera.ScreenToWorldPoint(_screenPos);
    }

    private void OnDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
        {
            return;
        }

        if (_pointerData.pressingObject.name == str_draggableObject)
        {
            vec_dragPosition = GetDragPoistion(_pointerData.screenPosition);

            OnForceApplied();
        }
    }

    private void OnForceApplied()
    {
        // Acts only while the pointer moves further left than on the previous event and is left of
        // the start, so dragging back right never lowers the reading or moves the brick.
        if (vec_dragPosition.x < vec_previousDragPosition.x && vec_dragPosition.x < vec_dragStartPosition.x)
        {
            //Calculate the force applied on brick and apply on spring balance and the brick

            float _dragLength = Mathf.Abs(vec_dragPosition.x - vec_dragStartPosition.x);

            // Threshold is 0.06 × force; with force 4 it is 0.24, and a 0.12 drag gives a reading
            // of Lerp(0, 4, 0.5) = 2. Mathf.Lerp clamps its fraction, so the reading stops at the
            // force.
            float _minimumDistance = GetMinimumDistanceToDrag();

            springBalance.SetWeight(Mathf.Lerp(0f, frictionalForce, _dragLength / _minimumDistance), 0.1f, true);

            if (_dragLength >= _minimumDistance)
            {
                scr_uiSignifiers.Stop();

                Vector3 _brickPos = tr_brickSetup.position;

                // The excess drag is divided by the force, so stronger friction moves the brick
                // less: with force 4, a 0.44 drag leaves 0.2 excess and moves the brick 0.05 left.
                float _distFact = (_dragLength - _minimumDistance) / frictionalForce;

                // Clamping between the end x and the current x means the brick never moves back
                // right and never passes the end.
                _brickPos.x = Mathf.Clamp(vec_dragStartPositionOfBrickSetup.x - _distFact, vec_endPositionoOfBrickSetup.x, _brickPos.x);

                tr_brickSetup.position = _brickPos;

                // These steps run on every qualifying drag event past the threshold, not only the
                // first one.
                OnReachingTableEnd();
                ShowTips();
                DisableToggleGroups();

                parameterData.worldSpaceButton[str_reset].Enable();
            }
        }

        vec_previousDragPosition = vec_dragPosition;
    }

    private float GetMinimumDistanceToDrag()
    {
        return 0.06f * frictionalForce;
    }

    private void OnReachingTableEnd()
    {
        // Exact float equality works here because Mathf.Clamp returns the end x itself once the
        // brick reaches it; the handle then can't be grabbed again until reset.
        if (tr_brickSetup.position.x == vec_endPositionoOfBrickSetup.x)
        {
            bc_draggableObject.enabled = false;
        }
    }

    /// <summary>
    /// Tips come in the order 1, 2, 3 with 0.5 s gaps, and each tip appears only if its control was
    /// changed; a skipped tip adds no delay.
    /// </summary>
    private void ShowTips()
    {
        if (isMassChanged)
        {
            UIManager.ShowTip(1);

            // Invoke finds the method by its string name, so renaming ShowTip2And3 or ShowTip3
            // silently stops these tips.
            Invoke("ShowTip2And3", 0.5f);
        }
        else
        {
            ShowTip2And3();
        }
    }

    private void ShowTip2And3()
    {
        if (isSurfaceChanged)
        {
            UIManager.ShowTip(2);

            if (isObjectChanged)
            {
                Invoke("ShowTip3", 0.5f);
            }
        }
        else if (isObjectChanged)
        {
            ShowTip3();
        }
    }

    private void ShowTip3()
    {
        UIManager.ShowTip(3);
    }

    private void OnDragEnd(PointerData _pointerData)
    {
        // Drag end uses pressedObject, the object the drag began on, rather than pressingObject.
        if (_pointerData.pressedObject == null)
        {
            return;
        }

        if (_pointerData.pressedObject.name == str_draggableObject)
        {
            // Releasing the handle drops the reading to zero and returns the balance to its
            // resting pose, but the brick stays where it was pulled.
            springBalance.SetWeight(0f, 0.1f, true);
            AdjustSpringBalanceAccrodingToBrick(true);
        }
    }

    private void OnReset()
    {
        parameterData.worldSpaceButton[str_reset].Disable();

        // Puts the brick back at the start for the current surface and re-enables the collider
        // that OnReachingTableEnd may have turned off.
        tr_brickSetup.position = tr_brickPositionsForSurfaces[currentSurface].position;

        bc_draggableObject.enabled = true;

        springBalance.SetWeight(0f, 0.1f, true);
        AdjustSpringBalanceAccrodingToBrick(true);

        EnableToggleGroups();
    }

    private void EnableToggleGroups()
    {
        parameterData.slider[str_mass].interactable = true;
        parameterData.toggleGroup[str_surface].interactable = true;
        parameterData.toggleGroup[str_object].interactable = true;
    }
}
