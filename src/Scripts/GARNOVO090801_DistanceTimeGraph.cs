using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// This scipr is attached to parent game object 'MasterScript'
/// </summary>
public class GARNOVO090801_DistanceTimeGraph : MonoBehaviour
{
    public static event EventManager.eventHandler OnTabSwitch = null;
    public static event EventManager.eventHandler OnVehicleStart = null;

    [SerializeField] private Transform tr_cameraTarget;
    [SerializeField] private Transform tr_cameraLocation;
    [SerializeField] private Transform tr_cameraLocationForZoomOut;
    [SerializeField] private Transform tr_cameraTargetForZoomOut;
    [SpaceAttribute(20)]
    [SerializeField] private Transform tr_spaceShip;

    [Header("Graph")]
    [SerializeField] private RectTransform rt_graphPanel;
    [SerializeField] private GameObject go_dot;
    [SerializeField] private UILineRenderer uiLR_graphLine;

    //Parameter data
    private ParameterData parameterData;
    //Variable for minimum speed
    private int minSpeed = 0;
    //Variable for maximum speed
    private int maxSpeed = 1000;
    //Variable for default speed
    private int defaultSpeed = 500;
    //Speed units
    private string str_speedUnits = "kmph";
    //Current speed
    private int currentSpeed;
    //Toggle value of engine
    private bool isVehicleStarted;
    //Tabs strings
    private string[] str_tabs = new string[] { "uniformSpeed", "nonUniformSpeed" };
    //Speed in Tab Strings
    private string[] str_speedInTabs = new string[] { "speedInTab1", "speedInTab2" };
    //Start-Stop in Tab Strings
    private string[] str_startStopInTabs = new string[] { "startStopinTab1", "startStopinTab2" };
    //ShowGraph in Tab Strings
    private string[] str_showGraphInTabs = new string[] { "showGraphInTab1", "showGraphInTab2" };
    //String array for start and stop text
    private string[] str_startStop = new string[] { "start", "stop" };
    //Waiting time to draw each point value
    private float drawRate = 5.0f;
    //Next time to draw next point value
    private float nextDrawTime = 5.0f;
    //Points location list
    private List<Vector2> ls_grpahPoints = new List<Vector2>();
    //Show position of graph panel
    private Vector2 vec2_showPositionOfGraph = new Vector2(-45, 21);
    //Hide position of graph panel
    private Vector2 vec2_hidePositionOfGraph = new Vector2(300, 21);
    //Current tab
    private short currentTab;
    //Is tab1 tip show?
    private bool isTab1TipShown;
    //Is tab2 tip show?
    private bool isTab2TipShown;
    //Distance traveled?
    private float distance;
    //Time when engin has switched on
    private float startTime;
    //Is update graph
    private bool isDrawGraph;
    //Used for showing or hiding the graph panel
    private Coroutine cr_graphMove;

    //==========================================================================================
    #region UNITY_FUNCTIONS
    private void Start()
    {
        // CreateUI assigns parameterData, which the handlers read, so it runs before subscribing.
        CreateUI();
        SubscribeEvents();
    }
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    #endregion
    //==========================================================================================

    //==========================================================================================
    #region EVENT_LISTENERS  
    /// <summary>
    /// Function to call when tab get swtiched
    /// </summary>
    /// <param name="_prevTab"></param>
    /// <param name="_currentTab"></param>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        //if current tab is 3 (last tab)
        if (_currentTab == 3) return;

        EventManager.EventTrigger(OnTabSwitch);

        // Stops any running speed ramp on this component before the tab resets.
        StopAllCoroutines();

        //Set current tab
        currentTab = (short)(_currentTab - 1);

        //Change camera
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);

        // SwitchTab runs 0.1 s later by name; currentTab is already set when it runs, and renaming
        // the method breaks the call silently.
        Invoke("SwitchTab", 0.1f);
    }
    #endregion
    //==========================================================================================

    //==========================================================================================
    #region PRIVATE_FUNCTIONS
    /// <summary>
    /// This function resets the parameters of all variables and UI widgets
    /// </summary>
    private void SwitchTab()
    {
        //Speed parameter key
        string speedParam = "speedInTab" + (currentTab + 1);
        // Built from currentTab + 1, so it must match the array strings: currentTab 1 gives
        // "showGraphInTab2".
        string showGraphParam = "showGraphInTab" + (currentTab + 1);

        CameraManager.SetCameraFOV(40, 0.01f);
        isDrawGraph = false;
        rt_graphPanel.anchoredPosition = vec2_hidePositionOfGraph;
        EraseGraph();
        isVehicleStarted = false;
        currentSpeed = 0;
        distance = 0;

        parameterData.slider[str_speedInTabs[0]].interactable = true;
        parameterData.slider[speedParam].value = defaultSpeed;
        parameterData.toggle[showGraphParam].isOn = false;
        parameterData.worldSpaceButton[str_startStopInTabs[currentTab]].Reset();
    }

    /// <summary>
    /// Perfomes function on change of parameter on the UI
    /// </summary>
    /// <param name="_parameter"></param>
    private void OnParameterChange(string _parameter)
    {
        //if Engine start/stop get changed
        if (_parameter == str_startStopInTabs[0] || _parameter == str_startStopInTabs[1])
        {
            //Toggle the value of isEngineStarted
            isVehicleStarted = !isVehicleStarted;
            // The flag is flipped instead of read from the button, so each press must raise
            // exactly one event. SwitchTab resets the flag and the button together to keep them in
            // step.
            if (isVehicleStarted)
                OnStartVehicle();
            else
                OnStopVehicle();
        }
        //if speed get changed
        else if (_parameter == str_speedInTabs[0] || _parameter == str_speedInTabs[1])
        {
            OnSpeedChange((int)parameterData.slider[_parameter].value);
        }
        //On show graph toggle value change
        else if (_parameter == str_showGraphInTabs[0] || _parameter == str_showGraphInTabs[1])
        {
            OnShowGraph(parameterData.toggle[_parameter].isOn);
        }
    }

    /// <summary>
    /// Perfomes function when engine start
    /// </summary>
    private void OnStartVehicle()
    {
        // Erasing before StartDrawingGraph leaves the origin as the only point.
        EraseGraph();

        parameterData.slider[str_speedInTabs[0]].interactable = false;

        //hide start stop button
        HideButton(str_startStopInTabs[currentTab]);

        CameraManager.SetCameraFOV(60.0f, 1.0f);

        //start speed change of spaceship
        StartCoroutine(IncreaseSpeedAndCameraFOVOnStart());

        EventManager.EventTrigger(OnVehicleStart);

        StartDrawingGraph();
    }
    private void EraseGraph()
    {
        // The template dot must stay at sibling index 0; every later child is a drawn point and is
        // destroyed. Children are collected first, then destroyed; with only the template present
        // the array is empty.
        int t = go_dot.transform.parent.childCount;
        var allChild = new Transform[t - 1];
        for (int i = 1; i < t; i++)
        {
            allChild[i - 1] = go_dot.transform.parent.GetChild(i);
        }
        for (int i = 0; i < t - 1; i++)
        {
            Destroy(allChild[i].gameObject);
        }

        go_dot.SetActive(false);
        ls_grpahPoints.Clear();
        // ToArray gives the renderer its own copy, so the list can be cleared and reused.
        uiLR_graphLine.Points = ls_grpahPoints.ToArray();
    }

    private void StartDrawingGraph()
    {
        startTime = Time.time;
        // First new point is due drawRate seconds after start; the origin point is the template's
        // own position.
        nextDrawTime = drawRate;
        distance = 0;
        isDrawGraph = true;
        go_dot.SetActive(true);

        ls_grpahPoints.Add(go_dot.transform.localPosition);
        DrawGraphLine();
    }
    /// <summary>
    /// Increase speed of the space ship
    /// </summary>
    /// <returns></returns>
    private IEnumerator IncreaseSpeedAndCameraFOVOnStart()
    {
        float _t = 0.0f;
        // Target speed is read once at the start; later slider moves arrive through OnSpeedChange.
        float _endSpeed = parameterData.slider[str_speedInTabs[currentTab]].value;
        while (_t < 1)
        {
            // Dividing by 0.5 makes _t reach 1 in half a second; Lerp clamps _t, so the last step
            // lands exactly on the target speed. The int cast truncates.
            _t += UnityEngine.Time.deltaTime / 0.5f;
            currentSpeed = (int)Mathf.Lerp(0, _endSpeed, _t);
            // Yielding any non-instruction value waits one frame.
            yield return true;
        }

        //enable start stop button
        ShowButton(str_startStopInTabs[currentTab]);
    }

    /// <summary>
    /// Perfomes function when engine stop
    /// </summary>
    private void OnStopVehicle()
    {
        //hide start stop button
        HideButton(str_startStopInTabs[currentTab]);

        CameraManager.SetCameraFOV(40.0f, 1.0f);

        //Decrease speed
        StartCoroutine(DecreaseSpeedOnStop());
    }

    /// <summary>
    /// Decrease speed of the space ship
    /// </summary>
    /// <returns></returns>
    private IEnumerator DecreaseSpeedOnStop()
    {
        float _t = 0.0f;
        float _startSpeed = currentSpeed;
        while (_t < 1)
        {
            _t += UnityEngine.Time.deltaTime / 0.5f;
            currentSpeed = (int)Mathf.Lerp(_startSpeed, 0, _t);
            yield return true;
        }

        parameterData.slider[str_speedInTabs[0]].interactable = true;

        //enable start stop button
        ShowButton(str_startStopInTabs[currentTab]);
        // The graph keeps sampling through the half-second slowdown and stops only once speed
        // reaches zero.
        isDrawGraph = false;
    }

    /// <summary>
    /// Executes on speed value change
    /// </summary>
    /// <param name="_speed"></param>
    private void OnSpeedChange(int _speed)
    {
        // While stopped the slider only stores a value; the ramp picks it up on start.
        if (!isVehicleStarted)
            return;

        currentSpeed = _speed;
    }
    private void OnShowGraph(bool _isGraphOn)
    {
        // Cancels any panel move still running so two moves never compete for the position.
        Utilities.CancelExecution(cr_graphMove);
        if (_isGraphOn)
        {
            CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomOut, tr_cameraTargetForZoomOut, 0.25f, false, true);
            cr_graphMove = Utilities.LerpAnchoredPosition(rt_graphPanel, vec2_showPositionOfGraph, 0.25f, Ease.Linear);
        }
        else
        {
            CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.25f, false, true);
            cr_graphMove = Utilities.LerpAnchoredPosition(rt_graphPanel, vec2_hidePositionOfGraph, 0.25f, Ease.Linear);
        }
    }

    private void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    #endregion
    //==========================================================================================

    //==========================================================================================
    #region UNITY_UPDATE_FUNCTIONS
    private void Update()
    {
        CalculateDistance();

        //update speed values
        GARNOVO0908_Building.currentSpeed = currentSpeed;
        GARNOVO0908_SpaceShip.currentSpeed = currentSpeed;
        GARNOVO0908_Grid.currentSpeed = currentSpeed;

        //Update graph
        UpdateGraph();
    }
    /// <summary>
    /// Calculates Distance traveled
    /// </summary>
    private void CalculateDistance()
    {
        if (isVehicleStarted == true)
        {
            //1 km/hr = 5/18 m/s
            float speedmps = currentSpeed * (5.0f / 18.0f);
            // 1 km/h = 5/18 m/s: 500 kmph is about 138.9 m/s, so 5 s adds about 694 m.
            distance += Time.deltaTime * speedmps;
        }
    }
    private void UpdateGraph()
    {
        // At most one point is added per frame. The 81 limit stops after the 80 s point, giving 16
        // points beyond the origin.
        if (isDrawGraph == true && nextDrawTime < 81.0f && (Time.time - startTime > nextDrawTime))
        {
            // The template is activated before cloning so the new instance starts active.
            go_dot.SetActive(true);
            GameObject go_instance = Instantiate(go_dot, Vector3.zero, Quaternion.identity, go_dot.transform.parent);
            // x = nextDrawTime * 3.74, so points at 5, 10 … 80 s land at x = 18.7 … 299.2. y =
            // distance / 2900 * 39: 500 kmph for 80 s gives about 11111 m, so y ≈ 149.4.
            go_instance.transform.localPosition = new Vector2((nextDrawTime * (18.7f / drawRate)), ((distance / (2900.0f)) * 39.0f));
            ls_grpahPoints.Add(go_instance.transform.localPosition);
            DrawGraphLine();

            //Show tip on distance vs time reaching 10 but less than 15 in tab 1
            if (currentTab == 0)
            {
                // Points come every 5 s, so the [10, 15) window matches only the 10 s point. Each
                // tip shows once per tab and its flag is never reset.
                if (isTab1TipShown == false && nextDrawTime >= 10.0f && nextDrawTime < 15.0f)
                {
                    isTab1TipShown = true;
                    UIManager.ShowTip(1);
                }
            }
            //Show tip on distance vs time reaching 10 but less than 15 in tab 2
            else
            {
                if (isTab2TipShown == false && nextDrawTime >= 10.0f && nextDrawTime < 15.0f)
                {
                    isTab2TipShown = true;
                    UIManager.ShowTip(1);
                }
            }

            nextDrawTime += drawRate;
        }
    }
    private void DrawGraphLine()
    {
        uiLR_graphLine.Points = ls_grpahPoints.ToArray();
    }
    #endregion
    //==========================================================================================

    //==========================================================================================
    #region UI_CREATION
    private void CreateUI()
    {
        RectTransform rt_canvasRT = MasterScript.instance.GetComponent<RectTransform>();
        for (int i = 0; i < 2; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            UIManager.AddSlider(str_tabs[i], str_speedInTabs[i], str_speedUnits, minSpeed, maxSpeed, defaultSpeed);
            // The button sits a quarter of the canvas width left of centre; MasterScript.instance
            // must exist before Start.
            UIManager.AddWorldSpaceButton(str_tabs[i], str_startStopInTabs[i], new Vector3(-rt_canvasRT.sizeDelta.x / 4, 0, 0), null, str_startStop);
            UIManager.AddToggle(str_tabs[i], str_showGraphInTabs[i], false);
        }
        // Fetched after every widget is added, before events are subscribed.
        parameterData = UIManager.GetParameterData();
        UIManager.EnableViewCube(true, false);
    }
    #endregion
    //==========================================================================================

    //==========================================================================================
    #region SUBSCRIBE_EVENTS  
    /// <summary>
    /// Function to subscribe events
    /// </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }
    /// <summary>
    /// Function to unsubscribe events
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion
    //==========================================================================================
}
