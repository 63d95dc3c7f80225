/*
 * Runs the controls for a torch-and-prism light simulation. Start fetches the torch, marker and
 * label objects, builds one UI tab, and subscribes to UI and input events. Changes to UI
 * parameters are sent on through this class's static events, and the first uses also show tips.
 * Dragging the torch moves it inside a rectangle set by two marker objects, and dragging its
 * rotate handle turns it about z within set limits. UpdateLabelObjects is public and places the
 * ray labels from the points currently in the torch's LineRenderer.
 */
using System.Collections.Generic;
using UnityEngine;

using PelmeLix;

public class GARNOVO101105_MonochromaticLightThroughPrism : MonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Static events, so listeners subscribe on the class and hear from any instance; OnLight
    /// carries the new on/off state, OnShowNormals the toggle state, OnLightChange the slider
    /// position as an int.
    /// </summary>
    public static event EventManager.eventHandlerWithOneArg<bool>    OnLight;
    public static event EventManager.eventHandlerWithOneArg<bool>    OnShowNormals;
    public static event EventManager.eventHandlerWithOneArg<int>     OnLightChange;

    [Header("3D elements")]
    public Transform tr_cameraSetup;

    [SerializeField] private Transform tr_torchSetup;
    [SerializeField] private Transform tr_labelObjects;

    /// <summary>
    /// Only the z components are read, as the lower and upper bounds on the torch's local z
    /// rotation; they are compared with Unity's 0–360 reading of localEulerAngles, so both should
    /// lie in that range.
    /// </summary>
    [SerializeField] private Vector3 minTorchEuler;
    [SerializeField] private Vector3 maxTorchEuler;

    /// <summary>
    /// These strings are the UI parameter names and also the keys that OnParameterChange and the
    /// parameterData lookups use, so each must match across creation and handling.
    /// </summary>
    private string str_simulation = "simulation";
    private string str_showNormal = "showNormals";
    private string str_light = "light";
    private string str_typeOfLight = "typeOfLight";
    private string str_view = "view";

    private string[] turnOnOff = new string[] { "turnOn", "turnOff" };
    /// <summary>
    /// Slider positions 0 to 6 map in order to these seven names, and the same integer is sent
    /// through OnLightChange, so position 0 is violet and 6 is red.
    /// </summary>
    private List<string> typesOfLight = new List<string> { "violet", "indigo", "blue", "green", "yellow", "orange", "red" };

    private ParameterData parameterData;

    private LineRenderer    lr_light;
    private Transform       tr_torchDragObject;
    private Transform       tr_torchRotateObject;
    private Transform       tr_torchMaxPos;
    private Transform       tr_torchMinPos;
    private Transform       tr_cameraTarget;
    private Transform       tr_cameraLocation;
    private Transform       tr_cameraLocationForZoomIn;
    private Transform       tr_incidentRay;
    private Transform       tr_refractedRay;
    private Transform       tr_emergentRay;
    private Transform       tr_tirRay;

    private float   torchMinPosX;
    private float   torchMaxPosX;
    private float   torchMinPosY;
    private float   torchMaxPosY;

    /// <summary>
    /// Drag state carried from OnTorchDragStart into OnTorchDrag: the last rotate-handle world
    /// point, the grab offset, and the torch's screen position whose z gives the drag depth.
    /// </summary>
    private Vector3 prevRotatePos;
    private Vector3 torchPosOffset;
    private Vector3 torchScreenPos;

    private bool isTorchOn;
    private bool isTip12And3Shown;
    private bool isTip4Shown;

    #endregion // VARIABLES


    #region BASE_FUNCTIONS

    /// <summary>
    /// Order matters: SetInitialParameters reads the min/max markers found by GetReferences,
    /// CreateUI anchors the button to the drag object and fills parameterData, and only then are
    /// handlers subscribed, since OnParameterChange reads parameterData.
    /// </summary>
    private void Start()
    {
        GetReferences();
        SetInitialParameters();
        CreateUI();
        SubscribeEvents();
    }
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    #endregion // BASE_FUNCTIONS


    #region CUSTOM_FUNCTIONS

    private void GetReferences()
    {
        // Depends on child order: the drag object is child 0 of the setup, the rotate handle child
        // 0 of that, the LineRenderer on its child 4, and the min and max markers are setup
        // children 1 and 2.
        tr_torchDragObject = tr_torchSetup.GetChild(0);
        tr_torchRotateObject = tr_torchDragObject.GetChild(0);

        lr_light = tr_torchDragObject.GetChild(4).GetComponent<LineRenderer>();

        tr_torchMinPos = tr_torchSetup.GetChild(1);
        tr_torchMaxPos = tr_torchSetup.GetChild(2);
    }
    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        UIManager.AddWorldSpaceButton(str_simulation, str_light, tr_torchDragObject, new Vector3(0.04f, 0.15f, 0f), _displayText: turnOnOff);
        UIManager.AddSlider(str_simulation, str_typeOfLight, string.Empty, 0f, 6f, 0f, 0, _displayTextList: typesOfLight);
        UIManager.AddToggle(str_simulation, str_showNormal, false);
        UIManager.AddToggle(str_simulation, str_view, false);

        // Fetched after every control is added, so the toggle and slider entries for these names
        // exist when the handlers index them.
        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        tr_cameraLocation = tr_cameraSetup.Find("CameraLocation");
        tr_cameraTarget = tr_cameraSetup.Find("CameraTarget");
        tr_cameraLocationForZoomIn = tr_cameraSetup.Find("CameraLocationForZoomIn");

        // Only x and y of the two markers are kept; the torch's z is never changed by dragging.
        torchMinPosX = tr_torchMinPos.position.x;
        torchMinPosY = tr_torchMinPos.position.y;

        torchMaxPosX = tr_torchMaxPos.position.x;
        torchMaxPosY = tr_torchMaxPos.position.y;

        GetLabelObjects();

        SetLabelObjectsToFalse();
    }
    private void GetLabelObjects()
    {
        tr_incidentRay = tr_labelObjects.GetChild(0);
        tr_refractedRay = tr_labelObjects.GetChild(1);
        tr_emergentRay = tr_labelObjects.GetChild(2);
        tr_tirRay = tr_labelObjects.GetChild(3);
    }
    private void SetLabelObjectsToFalse()
    {
        tr_incidentRay.gameObject.SetActive(false);
        tr_refractedRay.gameObject.SetActive(false);
        tr_emergentRay.gameObject.SetActive(false);
        tr_tirRay.gameObject.SetActive(false);
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;

        InputManager.OnPrimaryInputDragStarted += OnTorchDragStart;
        InputManager.OnPrimaryInputDrag += OnTorchDrag;
    }
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;

        InputManager.OnPrimaryInputDragStarted -= OnTorchDragStart;
        InputManager.OnPrimaryInputDrag -= OnTorchDrag;
    }

    private void OnParameterChange(string _parameterName)
    {
        if(_parameterName == str_showNormal)
        {
            OnShowNormalsToggleChange(parameterData.toggle[str_showNormal].isOn);
        }
        else if(_parameterName == str_light)
        {
            // The button holds no state, so the on/off value is flipped here; isTorchOn starts
            // false, so the first click sends true.
            OnTurnOnOffButtonClick(isTorchOn = !isTorchOn);
        }
        else if(_parameterName == str_view)
        {
            OnViewToggleChange(parameterData.toggle[str_view].isOn);
        }
        else if(_parameterName == str_typeOfLight)
        {
            OnTypeOfLightChange();
        }
    }

    private void OnTorchDragStart(PointerData _pointerData)
    {
        // Presses on nothing are ignored; the pressed object is then matched by name, so any
        // object sharing the drag or rotate object's name is handled as the torch.
        if(_pointerData.pressingObject == null)
        {
            return;
        }
        if(_pointerData.pressingObject.name == tr_torchDragObject.name)
        {
            Vector3 mousePos = _pointerData.screenPosition;
            // The offset between torch and pointer, taken at the torch's screen depth, keeps the
            // grab point under the pointer instead of snapping the torch's centre to it.
            torchScreenPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchDragObject.position);
            mousePos.z = torchScreenPos.z;
            torchPosOffset = tr_torchDragObject.position - CameraManager.mainCamera.ScreenToWorldPoint(mousePos);
        }
        else if(_pointerData.pressingObject.name == tr_torchRotateObject.name)
        {
            Vector3 mousePos = _pointerData.screenPosition;
            // Projects the pointer at the rotate handle's distance from the camera; OnTorchDrag
            // compares later points at the same depth to measure vertical movement.
            mousePos.z = Vector3.Distance(CameraManager.tr_mainCamera.position, tr_torchRotateObject.position);
            prevRotatePos = CameraManager.mainCamera.ScreenToWorldPoint(mousePos);
        }
    }
    private void OnTorchDrag(PointerData _pointerData)
    {
        if(_pointerData.pressingObject == null)
        {
            return;
        }
        if(_pointerData.pressingObject.name == tr_torchDragObject.name)
        {
            Vector3 mousePos = _pointerData.screenPosition;
            mousePos.z = torchScreenPos.z;
            // Example: with x bounds -1 to 1, a pointer mapping to x = 1.4 after the offset leaves
            // the torch at x = 1.
            Vector3 targetPos = CameraManager.mainCamera.ScreenToWorldPoint(mousePos) + torchPosOffset;
            targetPos.x = Mathf.Clamp(targetPos.x, torchMinPosX, torchMaxPosX);
            targetPos.y = Mathf.Clamp(targetPos.y, torchMinPosY, torchMaxPosY);
            targetPos.z = tr_torchDragObject.position.z;
            tr_torchDragObject.position = targetPos;
        }
        else if(_pointerData.pressingObject.name == tr_torchRotateObject.name)
        {
            Vector3 mousePos = _pointerData.screenPosition;
            mousePos.z = Vector3.Distance(CameraManager.tr_mainCamera.position, tr_torchRotateObject.position);
            Vector3 currPos = CameraManager.mainCamera.ScreenToWorldPoint(mousePos);
            // Only vertical world movement turns the torch, at 200 degrees per unit: moving up
            // 0.01 units subtracts 2 degrees from z, moving down adds them.
            float deltaZ = currPos.y - prevRotatePos.y;

            tr_torchDragObject.localEulerAngles -= new Vector3(0f, 0f, deltaZ * 200f);
            // Unity reads localEulerAngles back in 0–360, so a step from 1 to -1 returns 359 and
            // is clamped as 359, not -1.
            tr_torchDragObject.localEulerAngles = new Vector3(tr_torchDragObject.localEulerAngles.x,
                                                                tr_torchDragObject.localEulerAngles.y,
                                                                Mathf.Clamp(tr_torchDragObject.localEulerAngles.z,
                                                                            minTorchEuler.z, maxTorchEuler.z));
            // Storing the current point makes each drag step relative to the previous one rather
            // than to the drag start.
            prevRotatePos = currPos;
        }
    }

    private void OnShowNormalsToggleChange(bool _isOn)
    {
        EventManager.EventTrigger(OnShowNormals, _isOn);
    }
    private void OnTurnOnOffButtonClick(bool _isOn)
    {
        EventManager.EventTrigger(OnLight, _isOn);

        // The flag is set only when ShowTip3 runs a second later, so a click within that second
        // schedules tips 1 to 3 again.
        if(!isTip12And3Shown)
        {
            UIManager.ShowTip(1);
            // Invoke finds these methods by name, so renaming ShowTip2 or ShowTip3 stops them
            // being called without a compile error.
            Invoke("ShowTip2", 0.5f);
            Invoke("ShowTip3", 1f);
        }
    }
    private void ShowTip2()
    {
        UIManager.ShowTip(2);
    }
    private void ShowTip3()
    {
        UIManager.ShowTip(3);
        isTip12And3Shown = true;
    }
    private void OnViewToggleChange(bool _isOn)
    {
        // With the view toggle on, every camera control is disabled, the view cube is hidden and
        // the camera eases to the zoom-in location in orthographic projection; off restores all
        // four, perspective and the normal location, both keeping tr_cameraTarget.
        CameraManager.isAutoRotationNeeded = !_isOn;
        CameraManager.isManualRotationNeeded = !_isOn;
        CameraManager.isPanRequired = !_isOn;
        CameraManager.isZoomRequired = !_isOn;

        if(_isOn)
        {
            UIManager.DisableViewCube(true, true);
            CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomIn, tr_cameraTarget, 0.25f);
            CameraManager.ChangeProjectionTo(CameraManager.Projection.Orthographic, 0.5f, 0.25f);
        }
        else
        {
            UIManager.EnableViewCube(true, true);
            CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.25f);
            CameraManager.ChangeProjectionTo(CameraManager.Projection.Perspective, 0.5f, 0.25f);
        }
    }

    private void OnTypeOfLightChange()
    {
        // The slider value is cast to int, which drops any fraction, and sent as the colour index;
        // tip 4 is shown only on the first change.
        EventManager.EventTrigger(OnLightChange, (int)parameterData.slider[str_typeOfLight].value);

        if (!isTip4Shown)
        {
            UIManager.ShowTip(4);
            isTip4Shown = true;
        }
    }

    /// <summary>
    /// Hides all four labels, then shows them by the number of points in lr_light: fewer than 3
    /// shows none, 3 the incident label only, 4 adds refracted and emergent, 5 adds the tir label
    /// too.
    /// </summary>
    public void UpdateLabelObjects()
    {
        SetLabelObjectsToFalse();

        if (lr_light.positionCount < 3)
        {
            return;
        }
        tr_incidentRay.gameObject.SetActive(true);
        // The incident label sits at the midpoint of the first segment, raised 0.01 on y so it
        // sits above the line.
        tr_incidentRay.position = Vector3.Lerp(lr_light.GetPosition(0), lr_light.GetPosition(1), 0.5f);
        tr_incidentRay.position += new Vector3(0f, 0.01f, 0f);

        if (lr_light.positionCount < 4)
        {
            return;
        }
        tr_refractedRay.gameObject.SetActive(true);
        tr_refractedRay.position = Vector3.Lerp(lr_light.GetPosition(1), lr_light.GetPosition(2), 0.5f);
        tr_refractedRay.position += new Vector3(0f, 0.01f, 0f);

        tr_emergentRay.gameObject.SetActive(true);
        // The emergent label sits 3% along the last segment, next to where it starts; with 4
        // points that is the segment from point 2 to 3, with 5 points from 3 to 4.
        tr_emergentRay.position = Vector3.Lerp(lr_light.GetPosition(lr_light.positionCount - 2), lr_light.GetPosition(lr_light.positionCount - 1), 0.03f);
        tr_emergentRay.position += new Vector3(0f, 0.01f, 0f);

        if (lr_light.positionCount < 5)
        {
            return;
        }
        tr_tirRay.gameObject.SetActive(true);
        // With five points the segment from point 2 to 3 is labelled, offset down and left rather
        // than up.
        tr_tirRay.position = Vector3.Lerp(lr_light.GetPosition(2), lr_light.GetPosition(3), 0.5f);
        tr_tirRay.position -= new Vector3(0.01f, 0.01f, 0f);

    }

    #endregion // CUSTOM_FUNCTIONS
}
