/*
 * Drives a motor-effect setup: a voltage slider chooses how many of four cells are shown, one
 * toggle reverses all cells, another shows a hand, and a world-space button plugs or removes the
 * key. Apart from the key and cell objects, it changes nothing in the scene directly; it
 * broadcasts state through static events that other components subscribe to. Start must create the
 * UI before SetInitialParameters, because that is where parameterData is fetched. The key button
 * flips isKeyClosed, and the placement or removal callbacks then re-enable the button and raise
 * OnKeyPlugInOut with the current supply voltage.
 */
using System.Collections.Generic;
using UnityEngine;

using PelmeLix;
using DG.Tweening;

public class GARNOVO101308_FlemingsLeftHandRule : MonoBehaviour {
    /// <summary>
    /// These static events are raised through EventManager.EventTrigger, and any listener
    /// subscribed to them is notified.
    /// </summary>
    public static EventManager.eventHandler OnBatteryRotationStart;
    public static EventManager.eventHandler OnBatteryRotationEnd;
    /// <summary>
    /// Carries the key's closed state and the supply voltage in volts.
    /// </summary>
    public static EventManager.eventHandlerWithTwoArg<bool, float> OnKeyPlugInOut;
    public static EventManager.eventHandlerWithOneArg<float> OnVolatgeChange;
    public static EventManager.eventHandlerWithOneArg<bool> OnShowHand;

    PlugKey scr_plugKey;
    Cell[] scr_batteries = new Cell[4];

    [Header("Sprites for world space buttons")]
    [SerializeField] Sprite[] sprites_keyPlugButton = null;
    [SerializeField] Sprite[] sprites_zoomButton = null;

    [Header("Follow targets for world space buttons")]
    [SerializeField] Transform tr_key = null;
    [SerializeField] Transform tr_graphSheet = null;

    [Header("3D")]
    [SerializeField] Transform tr_cameraSetup = null;
    [SerializeField] Transform tr_zoomInPos = null;

    /// <summary>
    /// The supply voltage is 1.5 V per visible cell; it starts at 1.5 V to match one cell.
    /// </summary>
    float supplyVoltageValue = 1.5f;
    /// <summary>
    /// The same number serves as the slider value and as the count of rendered cells, from 1 to 4.
    /// </summary>
    int voltageSelectionId = 1;

    const string str_simulation = "simulation";
    const string str_volatge = "supplyVoltage";
    const string str_v = "v";
    const string str_showHand = "visualizeHand";
    const string str_plugKey = "plugKey";
    const string str_batteryDirectionChange = "reverseBattery";
    const string str_zoom = "zoom";

    /// <summary>
    /// Holds one label per cell count, stepping by 1.5 V.
    /// </summary>
    List<string> str_voltageValues = new List<string>() { "1.5 V", "3 V", "4.5 V", "6 V" };

    ParameterData parameterData;
    bool isKeyClosed = false;
    bool isZoomedIn = false;



    #region Core Unity Functions
    void Start() {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// creates UI
    /// </summary>
    void CreateUI() {
        UIManager.AddTab(str_simulation);

        UIManager.AddSlider(str_simulation, str_volatge, str_v, 1, 4, 1, 0, null, str_voltageValues);
        UIManager.AddToggle(str_simulation, str_batteryDirectionChange, false);
        UIManager.AddToggle(str_simulation, str_showHand, false);
        UIManager.AddWorldSpaceButton(str_simulation, str_plugKey, tr_key, new Vector3(0.5f, 0.6f, 0.0f), sprites_keyPlugButton);

        parameterData = UIManager.GetParameterData();
    }

    /// <summary>
    /// assign intial parameters, call other initial functions
    /// </summary>
    void SetInitialParameters() {
        isZoomedIn = false;
        isKeyClosed = false;
        // The hand toggle stays locked until the key has been placed.
        parameterData.toggle[str_showHand].interactable = false;

        // Each cell is looked up by its child path under this object, and the array slots follow
        // the cell numbering.
        scr_plugKey = transform.Find("ExperimentSetup/PlugKey").GetComponent<PlugKey>();
        scr_batteries[0] = transform.Find("ExperimentSetup/Cell_D_1").GetComponent<Cell>();
        scr_batteries[1] = transform.Find("ExperimentSetup/Cell_D_2").GetComponent<Cell>();
        scr_batteries[2] = transform.Find("ExperimentSetup/Cell_D_3").GetComponent<Cell>();
        scr_batteries[3] = transform.Find("ExperimentSetup/Cell_D_4").GetComponent<Cell>();

        voltageSelectionId = 1;
        EnableBatteriesWRTVoltage();
    }

    /// <summary>
    /// enables battery's according to supply voltage
    /// </summary>
    void EnableBatteriesWRTVoltage() {
        // disable all batteries
        for (int i = 0, count = scr_batteries.Length; i < count; i++) {
            // All four cells are hidden first, and then the first voltageSelectionId cells are
            // shown; for example, 3 shows cells 0 to 2. A value above 4 would index past the
            // array.
            scr_batteries[i].DisableCellRendering();
        }

        // enable the batteries according to voltage selection
        for (int j = 0; j < voltageSelectionId; j++) {
            scr_batteries[j].EnableCellRendering();
        }
    }
    #endregion



    #region Subscribed Events
    /// <summary>
    /// subscribe all the requiered events
    /// </summary>
    void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// unsubscribe all the events
    /// </summary>
    void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// call function accordingly on parameter changes
    /// </summary>
    /// <param name="_parameterChange"></param>
    void OnParameterChange(string _parameterChange) {
        if (_parameterChange == str_volatge) {
            OnVoltageChange();
        }
        else if (_parameterChange == str_showHand) {
            OnShowHandToggleChange(parameterData.toggle[str_showHand].isOn);
        }
        else if (_parameterChange == str_plugKey) {
            OnPlugKeyClick();
        }
        else if (_parameterChange == str_batteryDirectionChange) {
            OnBatteryReverse();
        }
        else if (_parameterChange == str_zoom && !isZoomedIn) {
            OnZoomInClick();
        }
        else if (_parameterChange == str_zoom && isZoomedIn) {
            OnZoomOutClick();
        }
    }

    /// <summary>
    /// call all functions requiered to be performed when voltage changes
    /// </summary>
    void OnVoltageChange() {
        GetSupplyVoltage();
        EnableBatteriesWRTVoltage();

        // The voltage event is raised whether the key is open or closed, but the tip appears only
        // while current flows.
        EventManager.EventTrigger(OnVolatgeChange, supplyVoltageValue);

        if (isKeyClosed) {
            UIManager.ShowTip(3);
        }
    }

    /// <summary>
    /// gets voltage parameter from ui and sets valuse accordingly
    /// </summary>
    void GetSupplyVoltage() {
        // The slider value is truncated to an int; for example, 3 gives 1.5 × 3 = 4.5 V.
        voltageSelectionId = (int)(parameterData.slider[str_volatge].value);
        supplyVoltageValue = 1.5f * voltageSelectionId;
    }

    /// <summary>
    /// call all function required to be performed when toggle switches its value
    /// </summary>
    /// <param name="_isOn"></param>
    void OnShowHandToggleChange(bool _isOn) {
        EventManager.EventTrigger(OnShowHand, _isOn);
    }
    #endregion

    #region Plug Key
    /// <summary>
    /// plugs and removes key
    /// </summary>
    public void OnPlugKeyClick() {
        EEREvent.GARNOVO_MES_101308_4(tr_key);

        // The flag flips before the animation starts, so the callbacks and the event see the new
        // state.
        isKeyClosed = !isKeyClosed;

        parameterData.worldSpaceButton[str_plugKey].Disable();
        // When closing, unlocking the hand toggle and raising the event wait for OnPlugKeyPlaced.
        // When opening, both happen at once while the key is still animating out, and
        // OnPlugKeyRemoved later re-enables the button.
        if (isKeyClosed) {
            scr_plugKey.PlaceKey(OnPlugKeyPlaced);
        }
        else {
            scr_plugKey.RemoveKey(OnPlugKeyRemoved);
            parameterData.toggle[str_showHand].interactable = isKeyClosed;
            EventManager.EventTrigger(OnKeyPlugInOut, isKeyClosed, supplyVoltageValue);
        }
    }

    /// <summary>
    /// performs on plack key completion
    /// </summary>
    void OnPlugKeyPlaced() {
        parameterData.worldSpaceButton[str_plugKey].Enable();
        parameterData.toggle[str_showHand].interactable = isKeyClosed;

        // Invoke looks the method up by name, so this string must match ShowProceedButton.
        Invoke("ShowProceedButton", 3);

        EventManager.EventTrigger(OnKeyPlugInOut, isKeyClosed, supplyVoltageValue);
    }

    void ShowProceedButton() {
        UIManager.ShowProceedButton(true);
    }

    /// <summary>
    /// performs when plug key is removed
    /// </summary>
    void OnPlugKeyRemoved() {
        parameterData.worldSpaceButton[str_plugKey].Enable();

        Invoke("ShowProceedButton", 3);
    }
    #endregion

    #region Battery Rotation
    /// <summary>
    /// calls battery rotation function and perform accordingly
    /// </summary>
    public void OnBatteryReverse() {
        // The toggle stays locked until BatteryRotationEnded runs.
        parameterData.toggle[str_batteryDirectionChange].interactable = false;
        CallBatteryRotateFunctionFromAllBatteryScripts();

        EventManager.EventTrigger(OnBatteryRotationStart);
    }

    /// <summary>
    /// calls rotation functions from each batteries
    /// </summary>
    void CallBatteryRotateFunctionFromAllBatteryScripts() {
        // Only the first cell receives the completion callback, so BatteryRotationEnded fires once
        // per reversal. Hidden cells are rotated as well, so their orientation already matches
        // when the voltage later shows them.
        scr_batteries[0].RotateBattery(BatteryRotationEnded);
        for (int i = 1, count = scr_batteries.Length; i < count; i++) {
            scr_batteries[i].RotateBattery();
        }
    }

    /// <summary>
    /// called on battery rotation ended
    /// </summary>
    void BatteryRotationEnded() {
        parameterData.toggle[str_batteryDirectionChange].interactable = true;

        EventManager.EventTrigger(OnBatteryRotationEnd);
    }
    #endregion

    #region Zoom In and Zoom Out
    void OnZoomInClick() {
        isZoomedIn = true;

        // Zooming in turns off camera rotation and switches to orthographic; zooming out restores
        // both. Child 2 of the camera setup is the zoomed target, while children 1 and 0 are the
        // normal location and target.
        CameraManager.isManualRotationNeeded = false;
        CameraManager.isAutoRotationNeeded = false;
        CameraManager.ChangeCameraTarget(tr_zoomInPos, tr_cameraSetup.GetChild(2), 0.8f, false, true);
        CameraManager.ChangeProjectionTo(CameraManager.Projection.Orthographic, 0.5f, 0.8f);
    }

    void OnZoomOutClick() {
        isZoomedIn = false;

        CameraManager.isManualRotationNeeded = true;
        CameraManager.isAutoRotationNeeded = true;
        CameraManager.ChangeCameraTarget(tr_cameraSetup.GetChild(1), tr_cameraSetup.GetChild(0), 0.8f, false, true);
        CameraManager.ChangeProjectionTo(CameraManager.Projection.Perspective, 0.5f, 0.8f);
    }
    #endregion
}
