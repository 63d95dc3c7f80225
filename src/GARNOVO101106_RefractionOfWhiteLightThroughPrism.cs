/*
 * Runs a prism refraction scene. On Start it finds the camera anchors, reads the torch's drag
 * bounds from the two marker transforms and hides the ray labels. It then builds a simulation tab
 * of controls and subscribes to UI parameter changes and pointer drags. Dragging the torch body
 * moves it inside a rectangle, and dragging the rotate handle tilts it about Z within set limits.
 * The light and normals controls are rebroadcast as static events, and the view toggle locks the
 * camera into a zoomed orthographic shot. UpdateLabelObjects places labels on whatever points the
 * green line renderer holds when it is called.
 */
using UnityEngine;
using TMPro;
using PelmeLix;
using Random = UnityEngine.Random;


public class GARNOVO101106_RefractionOfWhiteLightThroughPrism : MonoBehaviour
{
    [Header("3D elements")]
    public Transform tr_cameraSetup;
    public LineRenderer lr_green;
    public Transform tr_torchDragObject;
    public Transform tr_torchRotateObject;
    public Transform tr_torchMaxPos;
    public Transform tr_torchMinPos;
    public Transform tr_labelObjects;
    public Vector3 minTorchEuler;
    public Vector3 maxTorchEuler;
    /// <summary>
    /// Filled by CreateUI; OnParameterChange reads toggle states from it, so it is valid only after
    /// Start has run.
    /// </summary>
    PelmeLix.ParameterData parameterData;
    Transform tr_cameraTarget;
    Transform tr_cameraLocation;
    Transform tr_cameraLocationForZoomIn;
    Transform tr_incidentRay;
    Transform tr_refractedRay;
    Transform tr_emergentRay;
    Transform tr_tirRay;
    RaycastHit raycastHit;
    float torchMinPosX;
    float torchMaxPosX;
    float torchMinPosY;
    float torchMaxPosY;
    /// <summary>
    /// World point of the previous rotate-drag sample. Only its Y change from one sample to the
    /// next drives the tilt.
    /// </summary>
    Vector3 prevRotatePos;
    /// <summary>
    /// Gap between the torch and the pointer's world point at drag start, so the torch keeps its
    /// grip point instead of snapping to the pointer.
    /// </summary>
    Vector3 torchPosOffset;
    /// <summary>
    /// Screen-space position captured at drag start; only its z (depth) is reused on later drag
    /// frames.
    /// </summary>
    Vector3 torchScreenPos;
    /// <summary>
    /// The light button carries no state of its own, so this flag holds it; it starts false.
    /// </summary>
    bool isTorchOn;
    bool isTipsShown;
    readonly string str_simulation = "simulation";
    readonly string str_showNormal = "showNormals";
    readonly string str_light = "light";
    readonly string str_view = "view";
    readonly string[] turnOnOff = {"turnOn", "turnOff"};

    //EventManager
    public static event EventManager.eventHandlerWithOneArg<bool> OnLight;
    public static event EventManager.eventHandlerWithOneArg<bool> OnShowNormals;

    /// <summary>
    /// SetInitialParameters must run first, because it resolves the label children that
    /// SetLabelObjectsToFalse hides.
    /// </summary>
    void Start()
    {
        SetInitialParameters();
        CreateUI();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        // Button attached to the torch body, so it follows the torch as it is dragged.
        UIManager.AddWorldSpaceButton(str_simulation, str_light, tr_torchDragObject, new Vector3(0.04f, 0.15f), null, turnOnOff);
        UIManager.AddToggle(str_simulation, str_showNormal, false);
        UIManager.AddToggle(str_simulation, str_view, false);
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        tr_cameraLocation = tr_cameraSetup.Find("CameraLocation");
        tr_cameraTarget = tr_cameraSetup.Find("CameraTarget");
        tr_cameraLocationForZoomIn = tr_cameraSetup.Find("CameraLocationForZoomIn");
        torchMinPosX = tr_torchMinPos.position.x;
        torchMinPosY = tr_torchMinPos.position.y;
        torchMaxPosX = tr_torchMaxPos.position.x;
        torchMaxPosY = tr_torchMaxPos.position.y;
        GetLabelObjects();
        SetLabelObjectsToFalse();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        InputManager.OnPrimaryInputDragStarted += OnTorchDragStart;
        InputManager.OnPrimaryInputDrag += OnTorchDrag;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        InputManager.OnPrimaryInputDragStarted -= OnTorchDragStart;
        InputManager.OnPrimaryInputDrag -= OnTorchDrag;
    }

    void OnParameterChange(string _parameterName)
    {
        if (_parameterName == str_showNormal)
        {
            OnShowNormalsToggleChange(parameterData.toggle[str_showNormal].isOn);
        }
        else if (_parameterName == str_light)
        {
            // Each press flips the flag and passes on the new value, so the first press reports
            // true.
            OnLightToggleChange(isTorchOn = !isTorchOn);
        }
        else if (_parameterName == str_view)
        {
            OnViewToggleChange(parameterData.toggle[str_view].isOn);
        }
    }

    void OnTorchDragStart(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
        {
            return;
        }

        // Matches by name, so any pressed object sharing the torch's name also starts a drag.
        if (_pointerData.pressingObject.name == tr_torchDragObject.name)
        {
            Vector3 mousePosition = _pointerData.screenPosition;
            torchScreenPos = CameraManager.mainCamera.WorldToScreenPoint(
                tr_torchDragObject.position
            );
            // Using the torch's own depth makes ScreenToWorldPoint return a point on the
            // screen-parallel plane through the torch.
            mousePosition.z = torchScreenPos.z;
            torchPosOffset = tr_torchDragObject.position - CameraManager.mainCamera.ScreenToWorldPoint(
                mousePosition
            );
        }
        else if (_pointerData.pressingObject.name == tr_torchRotateObject.name)
        {
            Vector3 mousePosition = _pointerData.screenPosition;
            // Uses the straight-line camera-to-handle distance as the depth for the rotate drag.
            mousePosition.z = Vector3.Distance(
                CameraManager.tr_mainCamera.position,
                tr_torchRotateObject.position
            );
            prevRotatePos = CameraManager.mainCamera.ScreenToWorldPoint(
                mousePosition
            );
        }
    }

    void OnTorchDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
        {
            return;
        }

        if (_pointerData.pressingObject.name == tr_torchDragObject.name)
        {
            Vector3 mousePosition = _pointerData.screenPosition;
            mousePosition.z = torchScreenPos.z;
            Vector3 targetPos = CameraManager.mainCamera.ScreenToWorldPoint(
                mousePosition
            ) + torchPosOffset;
            // Keeps the torch inside the rectangle between the min and max marker positions, as
            // read on Start. Z is then pinned so the torch stays in its plane.
            targetPos.x = Mathf.Clamp(targetPos.x, torchMinPosX, torchMaxPosX);
            targetPos.y = Mathf.Clamp(targetPos.y, torchMinPosY, torchMaxPosY);
            targetPos.z = tr_torchDragObject.position.z;
            tr_torchDragObject.position = targetPos;
        }
        else if (_pointerData.pressingObject.name == tr_torchRotateObject.name)
        {
            Vector3 mousePosition = _pointerData.screenPosition;
            mousePosition.z = Vector3.Distance(
                CameraManager.tr_mainCamera.position,
                tr_torchRotateObject.position
            );
            Vector3 newPos = CameraManager.mainCamera.ScreenToWorldPoint(
                mousePosition
            );
            // Example: the pointer rises 0.01 world units, so zOffset is 0.01 and the torch's Z
            // angle drops by 2 degrees.
            float zOffset = newPos.y - prevRotatePos.y;
            tr_torchDragObject.localEulerAngles -= new Vector3(0f, 0f, zOffset * 200f);
            // localEulerAngles reads back in the 0–360 range, so the limits are compared against
            // that value. For example, a tilt of -5 reads back as 355.
            tr_torchDragObject.localEulerAngles = new Vector3(
                tr_torchDragObject.localEulerAngles.x,
                tr_torchDragObject.localEulerAngles.y,
                Mathf.Clamp(tr_torchDragObject.localEulerAngles.z, minTorchEuler.z, maxTorchEuler.z)
            );
            // Store this sample so the next frame's delta is measured from here, not from the drag
            // start.
            prevRotatePos = newPos;
        }
    }

    void OnShowNormalsToggleChange(bool _isOn)
    {
        EventManager.EventTrigger(OnShowNormals, _isOn);
    }

    void OnLightToggleChange(bool _isOn)
    {
        EventManager.EventTrigger(OnLight, _isOn);

        //time 0 - 0.5:Show Tip No 1 
        //time 0.5 - 1:Show Tip No 2
        //at time 1:Show Tip No 3
        UIManager.ShowTip(1);
        // Tips are scheduled by method name, so renaming ShowTip2 or ShowTip3 stops them. Each
        // press queues another pair, and earlier invokes are not cancelled.
        Invoke("ShowTip2", 0.5f);
        Invoke("ShowTip3", 1f);
    }

    void ShowTip2()
    {
        UIManager.ShowTip(2);
    }

    void ShowTip3()
    {
        UIManager.ShowTip(3);
    }

    void OnViewToggleChange(bool _isOn)
    {
        // While the zoomed view is on, every manual and automatic camera control is off, so the
        // fixed shot cannot drift.
        CameraManager.isAutoRotationNeeded = !_isOn;
        CameraManager.isManualRotationNeeded = !_isOn;
        CameraManager.isPanRequired = !_isOn;
        CameraManager.isZoomRequired = !_isOn;

        if (_isOn)
        {
            UIManager.DisableViewCube();
            // Moves to the close-up location while keeping the same target; turning the toggle off
            // returns to the normal location and perspective.
            CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomIn, tr_cameraTarget, 0.25f, false);
            CameraManager.ChangeProjectionTo(CameraManager.Projection.Orthographic, 0.5f, 0.25f);
        }
        else
        {
            UIManager.EnableViewCube();
            CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.25f, false);
            CameraManager.ChangeProjectionTo(CameraManager.Projection.Perspective, 0.5f, 0.25f);
        }
    }

    void GetLabelObjects()
    {
        // Relies on a fixed child order: 0 incident, 1 refracted, 2 emergent, 3 total internal
        // reflection.
        tr_incidentRay = tr_labelObjects.GetChild(0);
        tr_refractedRay = tr_labelObjects.GetChild(1);
        tr_emergentRay = tr_labelObjects.GetChild(2);
        tr_tirRay = tr_labelObjects.GetChild(3);
    }

    public void UpdateLabelObjects()
    {
        // Hide everything first so that labels for segments the ray no longer has stay hidden.
        SetLabelObjectsToFalse();

        // With fewer than 3 points, no label is shown at all.
        if(lr_green.positionCount < 3)
        {
            return;
        }

        tr_incidentRay.gameObject.SetActive(true);
        // Sits at the midpoint of the first segment, raised slightly on Y.
        tr_incidentRay.position = Vector3.Lerp(lr_green.GetPosition(0), lr_green.GetPosition(1), 0.5f);
        tr_incidentRay.position += new Vector3(0f, 0.01f, 0f);

        // The refracted and emergent labels need at least 4 points.
        if(lr_green.positionCount < 4)
        {
            return;
        }

        tr_refractedRay.gameObject.SetActive(true);
        tr_refractedRay.position = Vector3.Lerp(lr_green.GetPosition(1), lr_green.GetPosition(2), 0.5f);
        tr_refractedRay.position += new Vector3(0f, 0.01f, 0f);
        
        tr_emergentRay.gameObject.SetActive(true);
        // Placed 3% of the way along the last segment, near its start. Example: a segment from x=0
        // to x=1 puts the label at x=0.03.
        tr_emergentRay.position = Vector3.Lerp(
            lr_green.GetPosition(lr_green.positionCount - 2), 
            lr_green.GetPosition(lr_green.positionCount - 1),
            0.03f
        );
        tr_emergentRay.position += new Vector3(0f, 0.03f, 0f);

        // Five or more points mean an extra internal segment; its label goes on the segment
        // between points 2 and 3.
        if(lr_green.positionCount < 5)
        {
            return;
        }

        tr_tirRay.gameObject.SetActive(true);
        tr_tirRay.position = Vector3.Lerp(lr_green.GetPosition(2), lr_green.GetPosition(3), 0.5f);
        // Shifted down and left rather than up, unlike the other labels.
        tr_tirRay.position -= new Vector3(0.01f, 0.01f, 0f);
    }

    void SetLabelObjectsToFalse()
    {
        tr_incidentRay.gameObject.SetActive(false);
        tr_refractedRay.gameObject.SetActive(false);
        tr_emergentRay.gameObject.SetActive(false);
        tr_tirRay.gameObject.SetActive(false);
    }
}
