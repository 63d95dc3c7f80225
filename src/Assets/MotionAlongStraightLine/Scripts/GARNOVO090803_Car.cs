using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using PelmeLix;

public class GARNOVO090803_Car : MonoBehaviour {
	#region Members

	[HeaderAttribute("Camera")]
	// When car is at dead end, the arrow is very long and junk portion of it is cut off
	// CameraManager will zoom out a little and junk will be visible
	[SerializeField] private Transform tr_cameraLocationZoomOut, tr_cameraTarget;

	[HeaderAttribute("Wheels")]
	// read in editor
	[SerializeField] private Transform[] tr_frontWheels, tr_rearwheels;

	[HeaderAttribute("Movement")]
	[SerializeField] private float speedOfCar;
	[SerializeField] private float speedOfWheels;  // Rotation per unit of distance moved, so if its increased wheel increases rotation speed
	[SerializeField] private float timeToTurn;     // read in editor
	[SerializeField] private float leftDeadEndOfCar, rightDeadEndOfCar;  // read in editor

	[HeaderAttribute("Distance")]
	// Distance arrow is spawned throughout the path it is copied of prefab
	[SerializeField] private GameObject go_distanceArrowPrefab;
	[SerializeField] private Transform tr_distanceCoveredText;       // TM pro text showing distance covered

	[HeaderAttribute("Displacement")]
	[SerializeField] private Transform tr_displacementArrow;
	[SerializeField] private TextMeshPro tmPro_displacement;

	[HeaderAttribute("Script")]
	// distance arrow gets spawned at start and whenever the car changes direction
	[SerializeField] private GARNOVO090803_MotionAlongStraightLine scr_movingAlongStraightLine;         // used to call StopMarking method on reach point marked

	// Variables to manupulate distance arrows
	private Vector3 vec_initialPosition;
	private Vector3 vec_previousPosition;
	private Vector3 vec_currentPosition;
	private Vector3 vec_destinationPoint;
	private float timeToCoverDistance;
	private int numberOfFrontWheels;
	private int numberOfRearWheels;

	// Coroutines
	private Coroutine cr_move;
	private Coroutine cr_turn;

	// camera navigation
	private Vector3 vec_initialCameraLocationPosition;

	// Distance arrow Transforms
	private Transform tr_distanceArrow;                                   // current distance arrow, spawned from prefab
	private Transform tr_distanceArrowTail;
	private Transform tr_distanceArrowHead;
	private Transform tr_distanceArrowText;
	private TextMeshPro tmpro_distanceArrowText;                          // The text of a distance arrow
		
	// Distance variables
	private float distanceCovered;
	private float previousDistance;
	// distance moved since last frame, used to grow the distance arrow and rotate wheels
	private float distanceMovedInPreviousFrame;
	private TextMeshPro tmPro_distanceCovered;
	private Vector3 vec_intialPostionOfDistanceCoveredText;

	// Display strings in both languages

	private string str_distanceCovered;
	private string str_distanceUnit;

	// Displacement arrow transforms
	private Transform tr_displacementArrowTail;
	private Transform tr_displacementArrowHead;
	private Transform tr_displacementArrowText;
	private TextMeshPro tmpro_displacementArrowText;                      // Text of displacement arrow

	// for displacement variable
	private float displacement;
	private string str_displacement;
	#endregion

	#region Initialization 
	// Use this for initialization
	private void Start () {
		GetReferences();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void GetReferences() {
 		tmPro_distanceCovered = tr_distanceCoveredText.GetComponent<TextMeshPro>();

		tr_displacementArrowHead = tr_displacementArrow.GetChild(0);
		tr_displacementArrowTail = tr_displacementArrow.GetChild(1);
		tr_displacementArrowText = tr_displacementArrow.GetChild(2);
		tmpro_displacementArrowText = tr_displacementArrowText.GetComponent<TextMeshPro>();

		numberOfFrontWheels = tr_frontWheels.Length; 
		numberOfRearWheels = tr_rearwheels.Length;

		vec_initialPosition = transform.position;
		vec_previousPosition = vec_initialPosition;
		vec_intialPostionOfDistanceCoveredText = tr_distanceCoveredText.position;
	}

	// activeSelf of disatnce arrow is false because distance arrows are spawned throughout the destination
	private void SetInitialParameters() {
		go_distanceArrowPrefab.SetActive(false);
		tr_displacementArrow.gameObject.SetActive(false);

		vec_initialCameraLocationPosition = tr_cameraLocationZoomOut.position;

		GetWordsFromLanguageManager();
	}

	// words to set are distanceCovered, displacement and distanceUnit
	private void GetWordsFromLanguageManager() {
		string str_currentSceneName = SceneManager.GetActiveScene().name;

		str_distanceCovered = LanguageManager.GetWord("distanceCovered", str_currentSceneName);
		str_displacement = LanguageManager.GetWord("displacement", str_currentSceneName);
		str_distanceUnit = LanguageManager.GetWord("distanceUnit", str_currentSceneName);
	}

	// assign language words given by language manager
	private void SubscribeEvents() {
		LanguageManager.OnLoadLanguage += new EventManager.eventHandler(OnLoadLanguage);
	}

	// unsubscibe the events
	private void OnDestroy() {
		LanguageManager.OnLoadLanguage -= new EventManager.eventHandler(OnLoadLanguage);
	}
	#endregion

	#region Callbacks
	// call back is subcribed the language is switched
	private void OnLoadLanguage() {
		GetWordsFromLanguageManager();
	}
	#endregion

	#region Updates and Movements
	// parameters, wheels, distance arrow and displacement arrow are updated
	// previous position is updated last

	private void Update () {

		UpdateParameters();
		RotateWheels();
		UpdateDistanceArrow();
		UpdateDisplacementArrow();

		// This must run after every update method, so the next frame measures only one frame's
		// movement.
		vec_previousPosition = transform.position;

	}
	private void UpdateParameters() {
		// vec_previous position is updated last at bottom after udpdate parameters

		vec_currentPosition = transform.position;

		// displace is diataace between previous position and current position
		distanceMovedInPreviousFrame = Mathf.Abs(vec_currentPosition.x - vec_previousPosition.x);
		// total distance covered is track by using prev.. and current difference
		distanceCovered += distanceMovedInPreviousFrame;

		// displacement is difference between initial and final position difference
		displacement = vec_currentPosition.x - vec_initialPosition.x;

	}
	// wheels rotates when car is in motion
	private void RotateWheels() {
		// Rotation is driven by the distance moved, not by time, so the wheels stop exactly when
		// the car stops.
		for (int i = 0; i < numberOfFrontWheels; i++) {
			// wheel is rotates in sync with position of car
			tr_frontWheels[i].Rotate(new Vector3(0, 0, -1), speedOfWheels * distanceMovedInPreviousFrame);
		}
		for (int i = 0; i < numberOfRearWheels; i++) {
			// wheel is rotates in sync with position of car
			tr_rearwheels[i].Rotate(new Vector3(0, 0, -1), speedOfWheels * distanceMovedInPreviousFrame);
		}

	}

	// The text position is on top of tail of cyclinder 
	// The tail of an Arrow grows by the distance moved in each frame
	// text shows distance covered since this arrow was spawned
	private void UpdateDistanceArrow() {
		if (tr_distanceArrow != null) {
			float _changeInDist = distanceMovedInPreviousFrame;
			// The tail's x scale grows by this frame's x distance, so its length equals the
			// distance travelled since this arrow spawned.
			tr_distanceArrowTail.localScale = tr_distanceArrowTail.localScale + new Vector3(_changeInDist, 0, 0);
			
			// head position is on end of tail of distance arrow
			tr_distanceArrowHead.localPosition = new Vector3(-tr_distanceArrow.GetChild(1).localScale.x, 0, 0);
			// "00" pads to two digits and rounds. For example, 7.4 gives "07" and 123.6 gives
			// "124".
			tmpro_distanceArrowText.text = (distanceCovered - previousDistance).ToString("00");

			tr_distanceArrowText.position = tr_distanceArrow.GetChild(1).GetChild(0).position + new Vector3(0, 0.12f, 0);
			tr_distanceArrowText.eulerAngles = new Vector3(90, 0, 0);
		}

		// The total distance is cumulative over all legs until Reset. Only x motion counts.
		tmPro_distanceCovered.text = str_distanceCovered + " = " + distanceCovered.ToString("00") + " " + str_distanceUnit;

	}

	// when displacement ie difference between current position - inital position is negative 
	// arrow faces one way, else it is rotated by 180 around z

	// scale of tail will be equal to the difference between current position and initial position it is appleid to only x-scale
	private void UpdateDisplacementArrow() {
		// The arrow direction follows the sign of displacement, and its length uses the absolute
		// value.
		if (transform.position.x < vec_initialPosition.x) { // displacementtext on leftside
			tr_displacementArrow.eulerAngles = new Vector3(90, 0, 0);
		}
		else { // displacementtext on rightside
			tr_displacementArrow.eulerAngles = new Vector3(90, 0, 180);
		}

		// scales the tail by following the formula
		Vector3 _scale = tr_displacementArrow.GetChild(1).localScale;                 
		_scale.x = Mathf.Abs(displacement);
		tr_displacementArrowTail.localScale = _scale;

		// head position is on end of tail of displacement arrow
		tr_displacementArrowHead.localPosition = new Vector3(-tr_displacementArrow.GetChild(1).localScale.x, 0, 0);
		// The sign is kept, so a car left of its start shows, for example, "-05".
		tmpro_displacementArrowText.text = displacement.ToString("00");

		// text is placed above the tail
		tr_displacementArrowText.position = tr_displacementArrow.GetChild(1).GetChild(0).position + new Vector3(0, 0.12f, 0);
		tr_displacementArrowText.eulerAngles = new Vector3(90, 0, 0);

		// displacement label
		tmPro_displacement.text = str_displacement + " = " + displacement.ToString("00") + " " + str_distanceUnit;
	}

	// can be call for dropdown value change also 
	// vec y and z cordinate is given by initial position of the car
	public void Move(Vector3 _destinationPoint) {
		
		// This drops a pending MoveInternal from an earlier call, so only the latest destination
		// is driven to.
		CancelInvoke();

		Utilities.CancelExecution(cr_move);

		// destination point is on top of road
		_destinationPoint.y = vec_initialPosition.y;
		// road is straight along x direction
		_destinationPoint.z = vec_initialPosition.z;

		Vector3 _destinationEuler;

		// if destination is in the left direction car faces 180 degree
		if (_destinationPoint.x < transform.position.x) {
			_destinationEuler = new Vector3(0, 180, 0);
		}
		else {
			_destinationEuler = new Vector3(0, 0, 0);
		}

		// car takes time according to angle to rotate it is in proportion to the angle
		float _timeToTurn = (Mathf.Abs(_destinationEuler.y - transform.eulerAngles.y) / 180) * timeToTurn;
		
		TakeTurn(_destinationEuler, _timeToTurn);

		// Time is computed from the unclamped distance. For example, 30 units at speedOfCar 10
		// gives 3 s.
		float _distance = Mathf.Abs(transform.position.x - _destinationPoint.x);

		timeToCoverDistance = GetTimeToCoverDistance(_distance);

		vec_destinationPoint = _destinationPoint;
		// The destination is kept between the two dead ends.
		vec_destinationPoint.x = Mathf.Clamp(vec_destinationPoint.x, leftDeadEndOfCar, rightDeadEndOfCar);

		// movement should start when rotation completed because back wheel causes for drift
		// so wait for turn to complete
		Invoke("MoveInternal", _timeToTurn + 0.01f);
	}

	// if turning is instant set euler directly to destination euler
	// start a coroutine if turning takes time
	private void TakeTurn(Vector3 _destinationEuler, float _timeToTurn) {
		if (cr_turn != null) {
			StopCoroutine(cr_turn);
		}

		if (_timeToTurn == 0) {
			transform.eulerAngles = _destinationEuler;
		}
		else {
			cr_turn = StartCoroutine(TurnCoroutine(_destinationEuler, _timeToTurn));
		}
	}

	// Coroutine car rotation take some time by lerping it with _timeTurn
	IEnumerator TurnCoroutine(Vector3 _finalEuler, float _timeToTurn) {

		Vector3 _startEuler = transform.eulerAngles;
		float _t = 0;                                          // always initializel zero

		// car rotation is lerped with time to turn
		while (_t < 1) {
			// _timeToTurn is never 0 here because TakeTurn sets the angle directly in that case.
			_t += Time.deltaTime / _timeToTurn;
			transform.eulerAngles = Vector3.Lerp(_startEuler, _finalEuler, _t);
			yield return null;
		}
	}
	// time required to cover distance at car speed
	private float GetTimeToCoverDistance(float _distance) {
		// speedOfCar must be positive. At 0 the result is infinite or NaN.
		return _distance / speedOfCar;
	}

	// Actually interal movement of car is initiated after turning
	// move car according to due position
	// instantiate distance arrow
	// show displacement arrow
	private void MoveInternal() {
		// moveToward navigation ensures lerp with given time
		cr_move = Utilities.MoveTowards(transform, vec_destinationPoint, timeToCoverDistance, Ease.InOut);
		ShowDistanceArrow();
		ShowDisplacementArrow();
	}

	// 90 ,180 ,0 is used when car faces 0, 0, 0
	// 90, 0, 0 otherwise
	private void ShowDistanceArrow() {
		Vector3 _euler;

		// Exact equality holds when the car faces 0,0,0, as set by Reset or a finished turn.
		if (transform.eulerAngles == new Vector3(0, 0, 0)) {
			_euler = new Vector3(90, 180, 0);
		}
		else {
			_euler = new Vector3(90, 0, 0);
		}

		if (tr_distanceArrow == null) {
			tr_distanceArrow = GetNewDistanceArrow(_euler, _addOffset: false);
			SetDistanceArrowObjects();
			// The per-arrow text counts from this point, so each leg shows only its own distance.
			previousDistance = distanceCovered;
		}
		// when direction changes a new distance arrow is spawned behind the previous one
		else if (tr_distanceArrow.rotation != Quaternion.Euler(_euler)) {
			tr_distanceArrow = GetNewDistanceArrow(_euler);
			SetDistanceArrowObjects();
			// The distance-covered label moves back with the arrows, 10 units per leg.
			tr_distanceCoveredText.position = tr_distanceCoveredText.position - new Vector3(0, 0, 10);
			// In a distance covered text only distance covered in path is selected not addition to another  
			previousDistance = distanceCovered;
			MoveCameraBackwards();
		}
	}

	// close parameter are: euler of distance arrow and whether arroow is spawned at the beginning if so it should be at zero position
	private Transform GetNewDistanceArrow(Vector3 _euler, bool _addOffset = true) {
		Transform _tr_distanceArrow = Instantiate(go_distanceArrowPrefab, go_distanceArrowPrefab.transform.parent ).transform;

		Vector3 _spawnPosition = _tr_distanceArrow.position;
		_spawnPosition.x = transform.position.x;

		// new arrow is placed 10 units behind the previous arrow
		if (_addOffset == true) {
			// This needs an existing tr_distanceArrow, so the first arrow must be created with
			// _addOffset false.
			_spawnPosition.z = tr_distanceArrow.position.z - 10;
		}

		_tr_distanceArrow.eulerAngles = _euler;
		_tr_distanceArrow.position = _spawnPosition;

		_tr_distanceArrow.gameObject.SetActive(true);

		// when limit is reached stop further marking
		if (_spawnPosition.z <= -90) {
			scr_movingAlongStraightLine.StopMarking();
		}
		return _tr_distanceArrow;
	}

	private void SetDistanceArrowObjects() {
		tr_distanceArrowHead = tr_distanceArrow.GetChild(0);
		tr_distanceArrowTail = tr_distanceArrow.GetChild(1);
		tr_distanceArrowText = tr_distanceArrow.GetChild(2);

	 	tmpro_distanceArrowText = tr_distanceArrowText.GetComponent<TextMeshPro>();

	}

	// when a new arrow is spawned, the camera location is moved backwards
	private void MoveCameraBackwards() {
		// camera location goes 10 up and 20 back along z
		tr_cameraLocationZoomOut.position = tr_cameraLocationZoomOut.position + new Vector3(0, 10, -20);

	 	// target of camera location remains same after doing translations
		CameraManager.ChangeCameraTarget(tr_cameraLocationZoomOut, tr_cameraTarget, 0.6f, false, false);
	} 

	// used to actvivate displacement arrow
	private void ShowDisplacementArrow() {
		tr_displacementArrow.gameObject.SetActive(true);
	}

	public void Reset() {
		CancelInvoke();

		if (cr_turn != null) {
			StopCoroutine(cr_turn);
		}

		Utilities.CancelExecution(cr_move);

		ResetArrows();
		ResetCar();
		ResetCamera();
	}

	// Destroys all spawned distance arrows
	private void ResetArrows() {
		// reset distance
		Transform _tr_distanceArrowParent = go_distanceArrowPrefab.transform.parent;

		// all the spawned distance arrows are collected
		List<GameObject> _ls_childs = new List<GameObject>();
		int _childsCount = _tr_distanceArrowParent.childCount;

		// Children 0 and 1 of the arrow parent are kept. Only the later, spawned children are
		// destroyed.
		for (int i = 2; i < _childsCount; i++) {
			_ls_childs.Add(_tr_distanceArrowParent.GetChild(i).gameObject);
		}

		// then all are destroyed
		_childsCount = _ls_childs.Count;
		for (int i = 0; i < _childsCount; i++) {
			Destroy(_ls_childs[i]);
		}

		// reset displacement
		tr_displacementArrow.gameObject.SetActive(false);
		tr_distanceCoveredText.position = vec_intialPostionOfDistanceCoveredText;
	}

	private void ResetCar() {
		// previousPosition is reset as well, so the next frame does not count the jump back as
		// distance covered.
		transform.position = vec_previousPosition = vec_initialPosition;
		transform.eulerAngles = new Vector3(0, 0, 0);

		distanceMovedInPreviousFrame = 0;
		previousDistance = 0;
		distanceCovered = 0;
		displacement = 0;
	}

	// reset the location position of a camera
	private void ResetCamera() {
		// prev location of camera is restored
		tr_cameraLocationZoomOut.position = vec_initialCameraLocationPosition;
		CameraManager.ChangeCameraTarget(tr_cameraLocationZoomOut, tr_cameraTarget, 0.2f,
										false, false);
	}
	#endregion
}
