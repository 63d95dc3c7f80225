/*
 * Lets the user tap the road to plant a flag at the tapped x and send the car there, while a
 * translucent flag follows the pointer along the road every frame. Start reads the road's name,
 * builds a "simulation" tab with a reset button, hides the flags and button, then subscribes to
 * taps and parameter changes. The first accepted tap schedules the reset button. StopMarking
 * blocks further taps until reset.
 */
using UnityEngine;
using PelmeLix;

public partial class GARNOVO090803_MotionAlongStraightLine: MonoBehaviour
{
[Header("Car")]

	[SerializeField]
	private GARNOVO090803_Car scr_car;

[Header("Road")]

	[SerializeField]
	private GameObject go_road;

	[SerializeField]
	private LayerMask lm_rayCastLayer;


[Header("UI")]

	[SerializeField]
	private Transform tr_moveButtonTarget;

[Header("Flags")]

	[SerializeField]
	private Transform tr_flagTransparent;

	[SerializeField]
	private Transform tr_flag;

	private ParameterData parameterData;
	private string str_road;
	private string str_simulation = "simulation";
	/// <summary>
	/// Button key; OnParameterChange matches incoming names against it, so it must equal the key
	/// given to AddWorldSpaceButton.
	/// </summary>
	private string str_reset = "reset";
	/// <summary>
	/// Gates OnTapRoad; cleared only by StopMarking and set again by OnReset.
	/// </summary>
	private bool isMarkingAvailable = true;
	/// <summary>
	/// Set on the first accepted tap, so only one delayed ShowResetButton is scheduled per run.
	/// </summary>
	private bool isResetButtonShown;
	private bool isMouseDownOnTable;



	private void Start()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void GetReferences()
	{
		str_road = go_road.name;
	}

	private void CreateUI()
	{
		UIManager.AddTab(str_simulation);

		// y = half the screen height minus 175 scaled by the canvas scale factor, e.g. 1080 and
		// scale 1 give 540 - 175 = 365; needs an object named "MasterCanvas" carrying a Canvas.
		UIManager.AddWorldSpaceButton(str_simulation, str_reset,
			new Vector3(0f,
				(Screen.height / 2f) - 175f * GameObject.Find("MasterCanvas").GetComponent<Canvas>().scaleFactor,
				0f
			)
		);

		// HideButton dereferences this, so CreateUI must run before SetInitialParameters.
		parameterData = UIManager.GetParameterData();
	}

	private void SetInitialParameters()
	{
		HideButton(str_reset);
		tr_flag.gameObject.SetActive(false);
		tr_flagTransparent.gameObject.SetActive(false);
		// Child 2 of the translucent flag is shown by Update only while marking is off.
		tr_flagTransparent.GetChild(2).gameObject.SetActive(false);
	}

	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		InputManager.OnTapObject += OnTabObject;
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		InputManager.OnTapObject -= OnTabObject;
	}

	private void OnParameterChange(string _parameter)
	{
		if (_parameter == str_reset)
		{
			OnReset();
		}
	}

	private void OnReset()
	{
		HideButton(str_reset);
		isMarkingAvailable = true;
		isResetButtonShown = false;
		tr_flag.gameObject.SetActive(false);
		scr_car.Reset();
	}






	private void OnTabObject(PointerData _pointerData)
	{
		// The hit is read from InputManager rather than the argument; any exception here, such as
		// a null collider, is swallowed and the tap ignored.
		try
		{
			RaycastHit hit = InputManager.GetWorldPointerData().pointerPressRaycast;

			if (hit.collider.name == str_road)
			{
				OnTapRoad(hit);
			}
		}
		catch
		{
		}
	}

	private void OnTapRoad(RaycastHit _hit)
	{
		if (isMarkingAvailable)
		{
			PlaceFlag(tr_flag, _hit.point);
			scr_car.Move(_hit.point);
			if(!isResetButtonShown)
			{
				isResetButtonShown = true;
				// Invoked by name, so renaming ShowResetButton breaks this silently.
				Invoke("ShowResetButton", 2f);
			}
		}
	}

	private void ShowResetButton()
	{
		ShowButton(str_reset);
	}

	private void ShowButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Enable();
	}

	private void HideButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}


	public void StopMarking()
	{
		isMarkingAvailable = false;
	}




	private void Update()
	{
		if(IsHoveringOverRoad(out Vector3 _point))
		{
			PlaceFlag(tr_flagTransparent, _point);
			// Child 2 is shown while taps are blocked.
			tr_flagTransparent.GetChild(2).gameObject.SetActive(!isMarkingAvailable);
		}
		else
		{
			tr_flagTransparent.gameObject.SetActive(false);
		}
	}


	private void PlaceFlag(Transform _trFlag, Vector3 _point)
	{
		// Only x is copied; y and z stay where the flag already is, so flags slide along x.
		Vector3 _newPosition = _trFlag.position;
		_newPosition.x = _point.x;
		_trFlag.position = _newPosition;
		_trFlag.gameObject.SetActive(true);
	}
}
