/*
 * Drives the car along +x with s = v0·t + ½·a·t² from its start to the x limit rightDeadEndOfCar.
 * It lays a new distance arrow every timeInterval of simulated time and labels each arrow with its
 * distance and time. VelocityChange and AccelerationChange set the motion and Move starts it.
 * Update then computes the distance each frame, finalises the previous arrow when a new one
 * starts, moves the car and spins its wheels. It then either stretches the live arrow or, on
 * arrival, sums the segments into total distance, time and average velocity texts. Reset destroys
 * spawned arrows, returns the car to its start and clears timers and lists.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PelmeLix;
using UnityEngine.SceneManagement;

public class GARNOVO090804_Car: MonoBehaviour
{
[Header("Wheels")]

	[SerializeField]
	private Transform[] tr_frontWheels;

	[SerializeField]
	private Transform[] tr_rearwheels;

[Header("Movement")]

	[SerializeField]
	private float speedOfWheels;

	[SerializeField]
	private float rightDeadEndOfCar;

[Header("Distance")]

	[SerializeField]
	private GameObject go_distanceArrowPrefab;

	[SerializeField]
	private float timeInterval;

[Header("Average velocity texts")]

	[SerializeField]
	private TextMeshPro tmpro_totalDistanceValue;

	[SerializeField]
	private TextMeshPro tmpro_totalTimeValue;

	[SerializeField]
	private TextMeshPro tmpro_averageVelocityValue;

	/// <summary>
	/// Filled in pairs with ls_timeIntervals, one entry per finished arrow, and summed on arrival.
	/// </summary>
	private List<float> ls_distances = new List<float>();
	private List<float> ls_timeIntervals = new List<float>();
	private Transform tr_carRefPointForArrowHead;
	private Vector3 vec_initialPosition;
	private Vector3 vec_previousPosition;
	private Vector3 vec_currentPosition;
	/// <summary>
	/// -1 before any arrow; the label formulas treat arrow k as starting at time k·timeInterval.
	/// </summary>
	private short indexOfLastArrow = -1;
	private int numberOfFrontWheels;
	private int numberOfRearWheels;
	private bool isDestinationReached;

	private float totalDistanceToBeCovered;
	private float totalDistanceCovered;
	private float distanceCoveredInThisFrame;
	private float totalTimeTaken;

	private string str_distanceUnit;
	private string str_velocityUnit;
	private string str_seconds;
	private string str_s;

	private Transform tr_distanceArrow;
	private Transform tr_distanceArrowHead;
	private Transform tr_distanceArrowTail;
	private Transform tr_distanceArrowText;
	private TextMeshPro tmpro_distanceArrowText;
	private bool shouldDrawNewArrow;
	private GameObject go_averageVelocityText;

	private short currentTab;
	private bool shouldMove;
	private float nextTime;
	private float accelerationOfCar;
	private float initialVelocityOfCar;

	private bool isTab1TipShown;
	private bool isTab2TipShown;




	private void Start()
	{
		GetReferences();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void GetReferences()
	{
		// Arrow heads follow this sixth child, so the car's child order matters.
		tr_carRefPointForArrowHead = transform.GetChild(5);
		numberOfFrontWheels = tr_frontWheels.Length;
		numberOfRearWheels = tr_rearwheels.Length;
		vec_initialPosition = vec_previousPosition = transform.position;
		go_averageVelocityText = tmpro_averageVelocityValue.transform.parent.gameObject;

		// Computed once in Start, e.g. start x -20 and limit 30 give 50 units.
		totalDistanceToBeCovered = rightDeadEndOfCar - vec_initialPosition.x;
	}

	private void SetInitialParameters()
	{
		// The scene prefab is a hidden template; GetNewDistanceArrow clones it under the same
		// parent.
		go_distanceArrowPrefab.SetActive(false);
		go_averageVelocityText.gameObject.SetActive(false);
		GetWordsFromLanguageManager();
	}

	private void GetWordsFromLanguageManager()
	{
		string _scene = SceneManager.GetActiveScene().name;
		str_distanceUnit = LanguageManager.GetWord("distanceUnit", _scene);
		str_velocityUnit = LanguageManager.GetWord("velocityUnit", _scene);
		str_seconds = LanguageManager.GetWord("seconds", _scene);
		str_s = LanguageManager.GetWord("s", _scene);
	}

	private void SubscribeEvents()
	{
		LanguageManager.OnLoadLanguage += OnLoadLanguage;
		UIManager.OnTabChange += OnTabChange;
	}

	private void OnDestroy()
	{
		LanguageManager.OnLoadLanguage -= OnLoadLanguage;
		UIManager.OnTabChange -= OnTabChange;
	}

	private void OnLoadLanguage()
	{
		GetWordsFromLanguageManager();
	}

	private void OnTabChange(int _previousTab, int _currentTab)
	{
		// Tabs arrive 1-based; HandleTips compares against 0 and 1.
		currentTab = (short)(_currentTab - 1);
	}







	private void Update()
	{
		if (shouldMove)
		{
			// Must run first: it sets shouldDrawNewArrow and advances indexOfLastArrow, so the
			// previous arrow is labelled before UpdateDistanceArrow replaces it.
			CalculateParameters();

			if (shouldDrawNewArrow)
			{
				MakeValuesAccurateInPreviousArrow();
			}

			MoveCar();
			RotateWheels();

			if (isDestinationReached)
			{
				OnReachingDestination();
			}
			else
			{
				UpdateDistanceArrow();
			}

			HandleTips();
		}
	}

	private void CalculateParameters()
	{
		float _previousDistance = GetDistance(totalTimeTaken);

		totalTimeTaken += Time.deltaTime;
		totalDistanceCovered = GetDistance(totalTimeTaken);

		// Clamping stops the final frame overshooting, e.g. 51.2 computed against 50 needed
		// becomes 50.
		if (totalDistanceCovered > totalDistanceToBeCovered)
		{
			totalDistanceCovered = totalDistanceToBeCovered;
		}

		distanceCoveredInThisFrame = totalDistanceCovered - _previousDistance;

		vec_currentPosition = vec_initialPosition + new Vector3(totalDistanceCovered, 0f, 0f);

		// Arrival is detected here but this frame still moves the car and then runs
		// OnReachingDestination; with zero velocity and acceleration it never arrives.
		if (vec_currentPosition.x >= rightDeadEndOfCar)
		{
			vec_currentPosition.x = rightDeadEndOfCar;
			shouldMove = false;
			isDestinationReached = true;
		}

		// A new arrow needs elapsed time past nextTime, no arrival and actual movement this frame;
		// with nextTime 0 the first moving frame starts arrow 0.
		shouldDrawNewArrow = totalTimeTaken > nextTime && !isDestinationReached && distanceCoveredInThisFrame > 0f;

		if (shouldDrawNewArrow)
		{
			indexOfLastArrow++;
			nextTime = totalTimeTaken + timeInterval;
		}
	}

	private float GetDistance(float _time)
	{
		// E.g. v0 = 10, a = 2, t = 3 gives 30 + 9 = 39.
		return initialVelocityOfCar * _time + .5f * accelerationOfCar * _time * _time;
	}

	/// <summary>
	/// Skipped for the first arrow. When arrow n starts it records the segment from
	/// (n-1)·timeInterval to n·timeInterval, e.g. interval 1, n = 2, v0 = 10, a = 2: s(2) - s(1) =
	/// 24 - 11 = 13 units in 1 s.
	/// </summary>
	private void MakeValuesAccurateInPreviousArrow()
	{
		if(tr_distanceArrow != null)
		{
			float _previousTime = timeInterval * (indexOfLastArrow - 1);
			float _distance = GetDistance(_previousTime);
			float _currentTime = timeInterval * indexOfLastArrow;
			float _nextDistance = GetDistance(_currentTime);

			float _distanceCovered = _nextDistance - _distance;
			float _timeTaken = _currentTime - _previousTime;

			ls_distances.Add(_distanceCovered);
			ls_timeIntervals.Add(_timeTaken);

			ShowTextOnArrow(_distanceCovered, _timeTaken);
		}
	}

	private void ShowTextOnArrow(float _distanceCovered, float _timeTaken)
	{
		tmpro_distanceArrowText.text = _distanceCovered.ToString("0.0") + " "
			+ str_distanceUnit + "\n" + _timeTaken.ToString("0.0") + " " + str_s;
	}

	private void MoveCar()
	{
		transform.position = vec_currentPosition;
	}

	private void RotateWheels()
	{
		for (int i = 0; i < numberOfFrontWheels; i++)
		{
			// Angle grows with this frame's distance about -z, e.g. speedOfWheels 30 and 0.5 units
			// give 15 degrees.
			tr_frontWheels[i].Rotate(new Vector3(0f, 0f, -1f), speedOfWheels * distanceCoveredInThisFrame);
		}

		for (int i = 0; i < numberOfRearWheels; i++)
		{
			tr_rearwheels[i].Rotate(new Vector3(0f, 0f, -1f), speedOfWheels * distanceCoveredInThisFrame);
		}
	}



	private void OnReachingDestination()
	{
		// The last segment is appended before summing so totals include it; the distances
		// telescope to totalDistanceCovered.
		MakeValuesAccurateInLastArrow();

		float _totalDistance = 0f, _totalTime = 0f;

		for (int i = 0, _count = ls_distances.Count; i < _count; i++)
		{
			_totalDistance += ls_distances[i];
			_totalTime += ls_timeIntervals[i];
		}

		// "00.0" pads to two integer digits, e.g. 7.5 becomes "07.5".
		tmpro_totalDistanceValue.text = _totalDistance.ToString("00.0")
			+ " " + str_distanceUnit;

		tmpro_totalTimeValue.text = _totalTime.ToString("0.0") + " " + str_seconds;

		tmpro_averageVelocityValue.text = (_totalDistance / _totalTime).ToString("0.0") + " "
			+ str_velocityUnit;

		go_averageVelocityText.SetActive(true);
	}

	private void MakeValuesAccurateInLastArrow()
	{
		float _timeOfPreviousArrow = timeInterval * indexOfLastArrow;
		float _distanceCoveredTillTimeOfPreviousArrow = GetDistance(_timeOfPreviousArrow);
		float _timeSpentInLatestArrow = totalTimeTaken - _timeOfPreviousArrow;
		// The last arrow's time is rounded to one decimal, e.g. 0.46 becomes 0.5, while its
		// distance is not.
		_timeSpentInLatestArrow = GetRoundedTo(_timeSpentInLatestArrow, 1);
		float _distanceCoveredInLatestArrow = totalDistanceCovered
			- _distanceCoveredTillTimeOfPreviousArrow;

		ls_distances.Add(_distanceCoveredInLatestArrow);
		ls_timeIntervals.Add(_timeSpentInLatestArrow);

		ShowTextOnArrow(_distanceCoveredInLatestArrow, _timeSpentInLatestArrow);
	}

	/// <summary>
	/// Scales by 10^places, rounds with Mathf.RoundToInt, which sends halves to the even integer,
	/// then scales back, e.g. 4.46 with 1 place gives 44.6, then 45, then 4.5.
	/// </summary>
	private float GetRoundedTo(float _number, int _numberOfDecimalPlaces)
	{
		//Eg. _numberOfDecimalPlaces = 2, then factor = 100
		float _factor = 1f;
		for (int i = 0; i < _numberOfDecimalPlaces; i++)
		{
			_factor *= 10f;
		}
		_number *= _factor;
		_number = Mathf.RoundToInt(_number);
		_number /= _factor;
		return _number;
	}




	private void UpdateDistanceArrow()
	{
		if (shouldDrawNewArrow)
		{
			tr_distanceArrow = GetNewDistanceArrow();
			SetDistanceArrowObjects();

		}

		if (tr_distanceArrow != null)
		{
			// The head tracks the car's reference point while the tail stays at the spawn x; the
			// tail's x scale is the gap, clamped at 0.
			Vector3 _tipPosition = tr_distanceArrowHead.position;
			_tipPosition.x = tr_carRefPointForArrowHead.position.x;
			tr_distanceArrowHead.position = _tipPosition;

			Vector3 _tailPosition = tr_distanceArrowTail.position;
			float _distance = _tipPosition.x - _tailPosition.x;

			if(_distance < 0f)
			{
				_distance = 0f;
			}

			tr_distanceArrowTail.localScale = new Vector3(_distance, 10f, 2f);



			// Live label uses unrounded time elapsed since indexOfLastArrow·timeInterval.
			float _timeOfPreviousArrow = timeInterval * indexOfLastArrow;
			float _distanceCoveredTillTimeOfPreviousArrow = GetDistance(_timeOfPreviousArrow);
			float _timeSpentInLatestArrow = totalTimeTaken - _timeOfPreviousArrow;
			float _distanceCoveredInLatestArrow = totalDistanceCovered
				- _distanceCoveredTillTimeOfPreviousArrow;

			ShowTextOnArrow(_distanceCoveredInLatestArrow, _timeSpentInLatestArrow);

			Vector3 _textPosition = tr_distanceArrowText.position;

			_textPosition.x = (_tipPosition.x + _tailPosition.x) / 2f;
			tr_distanceArrowText.position = _textPosition;

			// Mathf.Round sends halves to even, so the arrow stays hidden until its distance
			// rounds to 1, e.g. 0.5 hidden, 0.6 shown.
			if(Mathf.Round(_distanceCoveredInLatestArrow) > 0f)
			{
				tr_distanceArrow.gameObject.SetActive(true);
			}
			else
			{
				tr_distanceArrow.gameObject.SetActive(false);
			}
		}
	}



	private Transform GetNewDistanceArrow()
	{
		Transform _trNew = Instantiate(go_distanceArrowPrefab, go_distanceArrowPrefab.transform.parent).transform;

		Vector3 _position = _trNew.position;
		// MoveCar has already run this frame, so the arrow begins at the car's new x.
		_position.x = transform.position.x;
		_trNew.position = _position;

		_trNew.gameObject.SetActive(true);

		return _trNew;
	}

	private void SetDistanceArrowObjects()
	{
		// The prefab's children must be ordered head, tail, text.
		tr_distanceArrowHead = tr_distanceArrow.GetChild(0);
		tr_distanceArrowTail = tr_distanceArrow.GetChild(1);
		tr_distanceArrowText = tr_distanceArrow.GetChild(2);

		tmpro_distanceArrowText = tr_distanceArrowText.GetComponent<TextMeshPro>();
	}

	private void HandleTips()
	{
		// After two intervals of simulated time each tab's tip shows once; Reset never clears
		// these flags.
		if (totalTimeTaken >= timeInterval * 2f)
		{
			if (!isTab1TipShown && currentTab == 0)
			{
				isTab1TipShown = true;
				UIManager.ShowTip(1);
			}
			else if (!isTab2TipShown && currentTab == 1)
			{
				isTab2TipShown = true;
				UIManager.ShowTip(1);
			}
		}
	}








	public void VelocityChange(float _velocity)
	{
		initialVelocityOfCar = _velocity;
	}

	public void AccelerationChange(float _acceleration)
	{
		accelerationOfCar = _acceleration;
	}

	/// <summary>
	/// Only starts motion; state from an earlier run stays until Reset.
	/// </summary>
	public void Move()
	{
		shouldMove = true;
	}

	/// <summary>
	/// Velocity and acceleration are left as they were.
	/// </summary>
	public void Reset()
	{
		shouldMove = false;
		shouldDrawNewArrow = false;
		isDestinationReached = false;
		ResetArrows();
		ResetCar();
		ResetParameters();
	}

	private void ResetArrows()
	{
		Transform _tr_parent = go_distanceArrowPrefab.transform.parent;

		List<GameObject> _lsChildrenToDelete = new List<GameObject>();

		// Starting at 1 keeps the template, which must be the parent's first child.
		for (int i = 1, _count = _tr_parent.childCount; i < _count; i++)
		{
			_lsChildrenToDelete.Add(_tr_parent.GetChild(i).gameObject);
		}

		for (int i = 0, _count = _lsChildrenToDelete.Count; i < _count; i++)
		{
			Destroy(_lsChildrenToDelete[i]);
		}

		tr_distanceArrow = null;
	}

	private void ResetCar()
	{
		transform.position = vec_previousPosition = vec_initialPosition;
	}

	private void ResetParameters()
	{
		go_averageVelocityText.SetActive(false);
		distanceCoveredInThisFrame = 0f;
		totalDistanceCovered = 0f;
		totalTimeTaken = 0f;
		nextTime = 0f;
		// -1 with nextTime 0 makes the next run's first moving frame start arrow 0.
		indexOfLastArrow = -1;
		ls_distances.Clear();
		ls_timeIntervals.Clear();
	}
}
