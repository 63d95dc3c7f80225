using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using System.Collections;
using PelmeLix;

public class GARNOVO090802_VelocityTimeGraph : MonoBehaviour {
	#region members
	// camera transforms which help in position camera when switching tabs 
	[SerializeField] private Transform tr_cameraTarget, tr_cameraLocation, tr_cameraLocationForZoomOut, tr_cameraTargetForZoomOut;

	[SpaceAttribute(20)][SerializeField] private Transform tr_spaceShip;

	[HeaderAttribute("Warning")]
	// Camera will look at this object only in tab 2 for warning
	// anim_warning animation of ! on body is played in tab 2 when acceration is changed
	// when blast happens blast particle system is played at interval
	[SerializeField] private Animation anim_warning;
	[SerializeField] private ParticleSystem ps_blast;

	// Graph UI which shows graph and its axis
	[HeaderAttribute("Graph")]
	[SerializeField] private RectTransform rt_graphPanel;                // canvas child
	[SerializeField] private GameObject go_dot;                          // A disc which is plotted at some interval 
	[SerializeField] private UILineRenderer uiLR_graphLine;              // a graph which connects all dots

	private ParameterData parameterData;                                        // Data of UI which is recived by SliderManager
	private Transform tr_setup;                                                 // tr_setup needed for its localscale, UI is scaled to match with setup width

	// speed range
	private int minSpeed = 0;
	private int maxSpeed = 1000;
	private int defaultSpeed = 500;

	// acceleration range
	private int minAcceleration = -100;
	private int maxAcceleration = 100;
	private int defaultAcceleration = 0;

	// if we use multiple slider we have to select right one for right tab,if we use multiple slider or button
	// then we have to make array
	// tab names from UI
	private string[] str_tabs = new string[] { "uniformAcceleration", "nonUniformAcceleration" };

	// slider parameter names
	private string[] str_initialSpeedInTabs = new string[] { "initialSpeedInTab1", "initialSpeedInTab2" };
	private string[] str_accelerationInTabs = new string[] { "accelerationInTab1", "accelerationInTab2" };

	// button parameter names
	private string[] str_startStopInTabs = new string[] { "startStopinTab1", "startStopinTab2" };

	// toggle parameter names
	private string[] str_showGraphInTabs = new string[] { "showGraphInTab1", "showGraphInTab2" };

	// units
	private string[] str_startStop = new string[] { "start", "stop" };
	private string str_speedUnits = "kmph";
	private string str_accelerationUnits = "kmph2";

	// parameters which changes during runtime
	private float currentSpeed;
	private float currentAcceleration;

	private bool isVehicleStarted;
	private short currentTab;

	private bool isTab1TipShown;
	private bool isTab2TipShown;

	private bool isAccelerationChangedWhileMoving;

	// Graph variables
	private Vector3 vec_origin;

	// time variables
	private float drawRate = 5;                          // plot dot of graph after every 5 second
	private float nextDrawTime = 5;
	private float startTime;                             // time at which graph is plotted, it is time at which user clicked on start

	// start and stop graph
	private bool isDrawGraph = false;                    // true if user has clicked start on UI vehicle will move  

	// list contains all points of graph
	private List<Vector2> ls_grpahPoints = new List<Vector2>();          

	// Coroutine for showing and hiding graph
	private Coroutine cr_graphMove;

	// Graph panel position in screen it is in parent canvas
	private Vector2 vec2_showPositionOfGraph = new Vector2(-45f, 21f);
	private Vector2 vec2_hidePositionOfGraph = new Vector2(300f, 21f);
	#endregion

	#region Events
	// tab is changed, 2D or 3D
	public static event EventManager.eventHandler OnTabSwitch;

	// when uniform acceleration tab is selected vehicle is started 
	public static event EventManager.eventHandler OnVehicleStart;
	#endregion

	#region Initialization
	// Use this for initialization
	void Start () {
		// UI must be created before anything reads parameterData, because parameterData is only
		// fetched at the end of CreateUI.
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	// get transform references
	private void GetReferences() {
		tr_setup = transform.Find("Setup");
	}

	// deallocations of resources
	private void OnDestroy() {
		UnsubscribeEvents();
	}

	// Adding UI
	private void CreateUI() {
		RectTransform canvasRect = MasterScript.instance.GetComponent<RectTransform>();

		// Two tabs are built with identical controls. Index i selects the matching name from each
		// per-tab array, so all those arrays must stay the same length.
		for (int i = 0; i < 2; i++) {
			UIManager.AddTab(str_tabs[i]);

			// start passing sliders
			UIManager.AddSlider(str_tabs[i], str_initialSpeedInTabs[i],
								str_speedUnits, minSpeed, maxSpeed, defaultSpeed, decimalPlace: 0);
			UIManager.AddSlider(str_tabs[i], str_accelerationInTabs[i],
		                        str_accelerationUnits, minAcceleration, maxAcceleration, defaultAcceleration, decimalPlace: 0);
			
			// The button sits a quarter of the canvas width left of centre. For example, a
			// 1200-wide canvas gives x = -300.
			UIManager.AddWorldSpaceButton(str_tabs[i], str_startStopInTabs[i], new Vector3(-canvasRect.sizeDelta.x/4, 0, 0), null, str_startStop);

			UIManager.AddToggle(str_tabs[i], str_showGraphInTabs[i], false);
		}
		// data recived by SliderManager
		parameterData = UIManager.GetParameterData();

		// For rotating this case, view cube should be rotated
		UIManager.EnableViewCube(true, false);
	}

	// Setting initial parameters
	private void SetInitialParameters() {
		currentAcceleration = defaultAcceleration;
	}

	// Script subscribing to events
	private void SubscribeEvents() {
		UIManager.OnParametersChange += new EventManager.eventHandlerWithOneArg<string>(OnParameterChange);
		UIManager.OnTabChange += new EventManager.eventHandlerWithTwoArg<int, int>(OnTabChange);
		GARNOVO0908_SpaceShip.OnBlast += new EventManager.eventHandler(OnBlast);
	}

	// Script unsubscribing to events
	private void UnsubscribeEvents() {
		UIManager.OnParametersChange -= new EventManager.eventHandlerWithOneArg<string>(OnParameterChange);
		UIManager.OnTabChange -= new EventManager.eventHandlerWithTwoArg<int, int>(OnTabChange);
		GARNOVO0908_SpaceShip.OnBlast -= new EventManager.eventHandler(OnBlast);
	}
	#endregion

	#region Callbacks
	// When tab changed
	// set selected tab as current tab
	// move camera away from UI
	// invoke SwitchTab method
	private void OnTabChange(int _prevTab, int _currentTab) {
		// Tab 3 is ignored, so this component neither resets nor moves the camera for it.
		if (_currentTab == 3)
			return;
		
		EventManager.EventTrigger(OnTabSwitch);
		// This stops any speed ramp coroutine so it cannot write currentSpeed after the reset.
		// Pending Invoke calls are not cancelled by this.
		StopAllCoroutines();
		// UI tabs are numbered from 1, while currentTab indexes the zero-based per-tab arrays.
		currentTab = (short)(_currentTab - 1);
		CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.1f, true);
		// SwitchTab runs after the 0.1 s camera move has had time to finish.
		Invoke("SwitchTab", 0.2f);
	}

	// things which is reset when user change tabs
	private void SwitchTab() {

		tr_spaceShip.gameObject.SetActive(true);

		// get slider names of selected tab
		string str_initialSpeedInTab = "initialSpeedInTab" + (currentTab + 1);
		string str_accelerationInTab = "accelerationInTab" + (currentTab + 1);
		string str_showGraphInTab = "showGraphInTab" + (currentTab + 1);

		// SetCamera closer to character
		CameraManager.SetCameraFOV(40, 0.01f);

		// stop drawing graph
		isDrawGraph = false;
		// This snaps the panel hidden at once, without a lerp, so a half-finished show animation
		// does not linger on the new tab.
		rt_graphPanel.anchoredPosition = vec2_hidePositionOfGraph;

		// delete previous graph if any
		EraseGraph();

		// reset many variable and assign default value to slider
		isVehicleStarted = false;
		currentSpeed = 0;
		currentAcceleration = 0;

		// Make slider interactable for initial speed slider and acceleration slider
		parameterData.slider[str_initialSpeedInTabs[currentTab]].interactable = true;
		parameterData.slider[str_accelerationInTabs[0]].interactable = true;
		// assigning default speed and acceleration
		parameterData.slider[str_initialSpeedInTab].value = defaultSpeed;
		parameterData.slider[str_accelerationInTab].value = defaultAcceleration;

		// Graph visibility toggle
		parameterData.toggle[str_showGraphInTab].isOn = false;

		// Start button is made visible
		parameterData.worldSpaceButton[str_startStopInTabs[currentTab]].Reset();
	}

	// Handles start/stop button, speed and acceleration sliders and graph toggle
	private void OnParameterChange(string _parameter) {
		// Either tab's button flips the same flag, so each press alternates between start and
		// stop.
		if (_parameter == str_startStopInTabs[0] || _parameter == str_startStopInTabs[1]) {
			isVehicleStarted = !isVehicleStarted;

			if (isVehicleStarted)
				OnStartVehicle();
			else
				OnStopVehicle();
		}
		else if (_parameter == str_initialSpeedInTabs[0] || _parameter == str_initialSpeedInTabs[1]) {
			OnSpeedChange((int)parameterData.slider[_parameter].value);		
		}
		else if (_parameter == str_accelerationInTabs[0] || _parameter == str_accelerationInTabs[1]) {
			OnAccelerationChange((int)parameterData.slider[_parameter].value);
		}
		else if (_parameter == str_showGraphInTabs[0] || _parameter == str_showGraphInTabs[1]) {
			OnShowGraph(parameterData.toggle[_parameter].isOn);
		}
	}

	// When Start button is clicked   
	// Navigate Camera
	// make certain UI not interactable
	// invoke event 
	// initiate drawGraph
	private void OnStartVehicle() {

		//always delete graph because pressing start plots first point of graph
		EraseGraph();

		// Make slider not interactable because vehicle has started
		parameterData.slider[str_initialSpeedInTabs[currentTab]].interactable = false;
		parameterData.slider[str_accelerationInTabs[0]].interactable = false;

		// hide start button
		DisableButton(str_startStopInTabs[currentTab]);

		// take sliders value into speed and acceleration 
		currentSpeed = parameterData.slider[str_initialSpeedInTabs[currentTab]].value;
		// Speed and acceleration are read here because the slider handlers ignore changes while
		// the vehicle is stopped.
		currentAcceleration = parameterData.slider[str_accelerationInTabs[currentTab]].value;
		
		// change camera zoom
		CameraManager.SetCameraFOV(60, 1f);

		// The 0.5 s ramp overwrites currentSpeed every frame until it ends. Acceleration from
		// CalculateSpeed therefore only takes effect after the ramp.
		StartCoroutine(IncreaseSpeedOnStart());

		// when vehicle start another event is called for tab 2
		EventManager.EventTrigger(OnVehicleStart);

		// This must come after EraseGraph, so the first dot is the only point in the list.
		StartDrawingGraph();
	}

	// Used to delete grahp
	private void EraseGraph() {
		int numberOfChilds = go_dot.transform.parent.childCount;

		Transform[] tr_childs = new Transform[numberOfChilds];
		// all childs of graph 
		for (int i = 1; i < go_dot.transform.parent.childCount; i++) {
			tr_childs[i] = go_dot.transform.parent.GetChild(i);
		}

		// destroy all childs
		for (int i = 0; i < numberOfChilds; i++) {
			if (tr_childs[i] != null) {
				Destroy(tr_childs[i].gameObject);
			}
		}
		// go_dot.transform.parent.GetChild(0) is first dot initially invisible
		// it act as refrence so first is made invisible 
		go_dot.SetActive(false);

		// clears point list of graph
		ls_grpahPoints.Clear();
		// This pushes an empty array so the line disappears along with the dots.
		uiLR_graphLine.Points = ls_grpahPoints.ToArray();
	}

	// place first dot at zero time with initial speed
	private void StartDrawingGraph() {
		// start time of drawing
		startTime = Time.time;
		nextDrawTime = drawRate;                                                        //next draw time is 5 second

		isDrawGraph = true;
		// The y scale matches UpdateGraph. For example, 500 kmph gives 500/2900*20 ≈ 3.45.
		go_dot.transform.localPosition = new Vector2(0, parameterData.slider[str_initialSpeedInTabs[currentTab]].value/2900 * 20);    //initial position
		go_dot.SetActive(true);                                                         //make dot visible but in preafb it is invisible

		// draw first dot
		ls_grpahPoints.Add(go_dot.transform.localPosition);                             //1 point is added
		DrawGraphLine();
	}

	// Coroutine start vehicle when user clicked on start
	IEnumerator IncreaseSpeedOnStart() {
		float _t = 0;
		float _endSpeed = parameterData.slider[str_initialSpeedInTabs[currentTab]].value;

		while (_t < 1) {
			// Dividing by 0.5 makes the ramp last about half a second. _t can overshoot 1, and
			// Lerp clamps it.
			_t += Time.deltaTime / 0.5f;
			currentSpeed = Mathf.Lerp(0, _endSpeed, _t);
			yield return true;
		}
		
		// once vehicle speed reaches initial speed show stop button
		ShowButton(str_startStopInTabs[currentTab]);
	}

	// stop vehicle when user clicked on stop
	private void OnStopVehicle() {

		// hide stop button
		DisableButton(str_startStopInTabs[currentTab]);

		// zoom camera in
		CameraManager.SetCameraFOV(40, 1f);

		// start decreasing speed
		StartCoroutine(DecreaseSpeedOnStop());
	}

	// Coroutine stop vehicle when user clicked on stop
	IEnumerator DecreaseSpeedOnStop() {

		float _t = 0;
		// The ramp starts from whatever speed acceleration has reached, not from the slider value.
		float _startSpeed = currentSpeed;

		// decrease speed to zero speed
		while (_t < 1) {
			_t += Time.deltaTime / 0.5f;
			currentSpeed = Mathf.Lerp(_startSpeed, 0, _t);
			yield return true;
		}
		// now make parameter sliders interactable
		parameterData.slider[str_initialSpeedInTabs[currentTab]].interactable = true;
		parameterData.slider[str_accelerationInTabs[0]].interactable = true;

		// show start button
		ShowButton(str_startStopInTabs[currentTab]);

		// Drawing stops only after the slowdown, so the falling speed can still be plotted.
		isDrawGraph = false; 
	}

	// Directly change speed while vehicle is running
	private void OnSpeedChange(int _speed) {
		if (!isVehicleStarted)
			return;

		currentSpeed = _speed;
	}

	// Directly change acceleration while vehicle is running
	private void OnAccelerationChange(int _acceleration) {
		if (!isVehicleStarted)
			return;

		currentAcceleration = _acceleration;
		// remember that acceleration was changed while graph is being drawn
		if (isDrawGraph)
			isAccelerationChangedWhileMoving = true;
	}

	// show graph when user click on switch 
	// both graph and camera target moves graph comes from right on screen and camera goes away from it
	private void OnShowGraph(bool _isGraphOn) {

		Utilities.CancelExecution(cr_graphMove);

		if (_isGraphOn) {
			// zoom camera out
			// change position of graph panel from right side of screen to front screen
			CameraManager.ChangeCameraTarget(tr_cameraLocationForZoomOut,tr_cameraTargetForZoomOut, 0.25f, false, true);
			cr_graphMove = Utilities.LerpAnchoredPosition(rt_graphPanel, vec2_showPositionOfGraph, 0.25f, Ease.Linear);
		}
		else {
			// zoom in camera
			CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0.25f, false, true);
			cr_graphMove = Utilities.LerpAnchoredPosition(rt_graphPanel, vec2_hidePositionOfGraph, 0.25f, Ease.Linear);
		}
	}

	// call back when blast is happened in tab2
	// speed decreases to zero
	// invoke after blast 1 second later
	private void OnBlast() {
		// The speed is zeroed first, so the coroutine only ramps 0 to 0. Its purpose is to
		// re-enable the sliders and the button after half a second.
		currentSpeed = 0;
		StartCoroutine("DecreaseSpeedOnStop");
		Invoke("AfterBlast", 1);
	}

	// after happening of blast
	// switches tab
	private void AfterBlast() {
		// Passing the same tab, numbered from 1, reruns the full tab reset without changing tabs.
		OnTabChange(currentTab + 1, currentTab + 1);
	}

	// Used to show button because they are invisible at runtime
	private void ShowButton(string _buttonKey) {
		parameterData.worldSpaceButton[_buttonKey].Enable();
	}

	// Used to hide button because they are invisible at runtime
	private void DisableButton(string _buttonKey) {
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}
	#endregion

	#region Updates
	private void Update() {
		// updates vehicle speed 
		CalculateSpeed();

		// pass speed 
		GARNOVO0908_Building.currentSpeed = currentSpeed;
		// The speed is pushed every frame through static fields, so every reader sees this frame's
		// value.
		GARNOVO0908_SpaceShip.currentSpeed = currentSpeed;
		GARNOVO0908_Grid.currentSpeed = currentSpeed;

		// draw grah points
		UpdateGraph();
	}

	// speed is increased or decreased according to acceleration
	// gives 100 change in speed is 1 second for acceleration of 100
	private void CalculateSpeed() {
		if (isVehicleStarted) {
			// converting speed from kmph to mps
			float _speed = currentSpeed * 5/18;			

			// The rate of change is applied in metres per second. Acceleration 100 held for 1 s
			// adds 100 m/s, which is 360 kmph once converted back.
			_speed += currentAcceleration * Time.deltaTime;

			// cutting negative velocity
			if (_speed <= 0)
				_speed = 0;

			// converting back to kmph
			currentSpeed = _speed * 18 /5 ;
		}
	}

	// when in draw mode we have to use new point of grpah after each draw rate
	// x axis of graph is associated with time, y axis with current speed
	// tips are shown once per tab
	private void UpdateGraph() {

		// Dots are taken at 5, 10, … 80 s, with 81 as the cut-off, giving 16 dots plus the start
		// dot. Checking against startTime means a slow frame plots late instead of skipping a dot.
		if (isDrawGraph && nextDrawTime < 81 && Time.time - startTime > nextDrawTime) {

			// The template must be active so that its clone starts active.
			go_dot.SetActive(true);

			GameObject go_dotClone = Instantiate(go_dot, Vector3.zero, Quaternion.identity, go_dot.transform.parent);
			// The x position is time scaled so that 5 s maps to 18.7 and 80 s maps to 299.2. The y
			// scale matches the first dot.
			go_dotClone.transform.localPosition = new Vector2(nextDrawTime * 18.7f / drawRate, (currentSpeed / 2900) * 20);

			// point is added to the list used to display connected line
			ls_grpahPoints.Add(go_dotClone.transform.localPosition);

			DrawGraphLine();

			if (currentTab == 0) {
				// for tab1 tip should appear after 15 second
				if (!isTab1TipShown && nextDrawTime >= 15 && nextDrawTime < 20) {
					isTab1TipShown = true;
					UIManager.ShowTip(1);
				}
			}
			else {
				// The tab 2 tip fires at the first dot from 15 s onward, and only once
				// acceleration was changed mid-drawing.
				if (!isTab2TipShown && nextDrawTime >= 15 && isAccelerationChangedWhileMoving) {
					isTab2TipShown = true;
					UIManager.ShowTip(1);
				}
			}
			nextDrawTime += drawRate;    // next draw time is 5 seconds
		}
	}

	// draw line through all points
	private void DrawGraphLine() {
		uiLR_graphLine.Points = ls_grpahPoints.ToArray();
	}
	#endregion
}
