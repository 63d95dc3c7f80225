/*
 * Builds two tabs, uniform and non-uniform motion, each with a move and a reset button. It adds a
 * velocity slider on the first tab and initial velocity and acceleration sliders on the second,
 * and forwards slider values to the shared car. A tab change resets the car and loads that tab's
 * values, with acceleration 0 on the uniform tab. Move locks the tab's inputs, starts the car and
 * shows reset 2 seconds later; reset unlocks them. The parallel key arrays are indexed by the
 * zero-based currentTab.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO090804_UniformAndNonUniformMotion: MonoBehaviour
{
[Header("Car")]

	[SerializeField]
	private GARNOVO090804_Car scr_car;

	private ParameterData parameterData;
	private short currentTab;

	/// <summary>
	/// Parallel arrays indexed by currentTab; entry i belongs to tab i.
	/// </summary>
	private string[] str_tabs =
	{
		"uniformMotion", "nonUniformMotion"
	};

	private string[] str_sliders =
	{
		"velocity", "acceleration"
	};

	private string[] str_moves =
	{
		"moveInTab1", "moveInTab2"
	};

	private string[] str_resets =
	{
		"resetInTab1", "resetInTab2"
	};
	private string str_initialVelocity = "initialVelocity";
	private string str_velocityUnit = "velocityUnit";
	private string str_accelerationUnit = "accelerationUnit";

	private int minVelocity = 5, maxVelocity = 40, defaultVelocity = 10;
	private int minInitialVelocity = 5, maxInitialVelocity = 40, defaultInitialVelocity = 10;
	private int minAcceleration = 1, maxAcceleration = 5, defaultAcceleration = 2;







	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void CreateUI()
	{
		RectTransform _rtMasterCanvas = MasterScript.instance.GetComponent<RectTransform>();
		// Both buttons on both tabs share one spot a quarter of the canvas height above centre,
		// e.g. height 1920 gives 480; ShowUI and OnMove keep only one enabled.
		Vector3 _vecPosition = new Vector3(0f, _rtMasterCanvas.sizeDelta.y / 4f, 0f);

		for(int i = 0, _count = str_tabs.Length; i < _count; i++)
		{
			UIManager.AddTab(str_tabs[i]);
			UIManager.AddWorldSpaceButton(str_tabs[i], str_moves[i], _vecPosition);
			UIManager.AddWorldSpaceButton(str_tabs[i], str_resets[i], _vecPosition);
		}

		UIManager.AddSlider(str_tabs[0], str_sliders[0], str_velocityUnit, minVelocity, maxVelocity, defaultVelocity);
		UIManager.AddSlider(str_tabs[1], str_initialVelocity, str_velocityUnit,
			minInitialVelocity, maxInitialVelocity, defaultInitialVelocity);
		UIManager.AddSlider(str_tabs[1], str_sliders[1], str_accelerationUnit,
			minAcceleration, maxAcceleration, defaultAcceleration, 1);

		parameterData = UIManager.GetParameterData();
	}

	private void SetInitialParameters()
	{
		ShowUI(currentTab);
		// currentTab starts at 0, so tab 0's UI shows and the car gets the velocity slider value;
		// acceleration keeps the car's field default of 0.
		OnVelocityChange();
	}

	private void ShowUI(int _tab)
	{
		HideButton(str_resets[_tab]);

		// 1 - _tab picks the other tab, which works only for 0 and 1.
		HideButton(str_moves[1 - _tab]);
		HideButton(str_resets[1 - _tab]);
		HideSlider(str_sliders[1 - _tab]);

		ShowButton(str_moves[_tab]);
		ShowSlider(str_sliders[_tab]);

		if(_tab == 0)
		{
			HideSlider(str_initialVelocity);
		}
		else
		{
			ShowSlider(str_initialVelocity);
		}
	}

	private void SubscribeEvents()
	{
		UIManager.OnTabChange += OnTabChange;
		UIManager.OnParametersChange += OnParameterChange;
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void UnsubscribeEvents()
	{
		UIManager.OnTabChange -= OnTabChange;
		UIManager.OnParametersChange -= OnParameterChange;
	}

	private void OnTabChange(int _prevTab, int _currentTab)
	{
		// Tab 3 leaves this UI and the car untouched.
		if(_currentTab == 3)
		{
			return;
		}

		currentTab = (short)(_currentTab - 1);
		ShowUI(currentTab);

		float _velocity = 0f;
		float _acceleration = 0f;

		if(_currentTab == 1)
		{
			_velocity = parameterData.slider[str_sliders[0]].value;
			_acceleration = 0f;
		}

		else if(_currentTab == 2)
		{
			_velocity = parameterData.slider[str_initialVelocity].value;
			_acceleration = parameterData.slider[str_sliders[1]].value;
		}

		// Reset on tab 0 pushes only velocity, so the explicit zero acceleration afterwards stops
		// tab 2's acceleration leaking into uniform motion.
		Reset();
		scr_car.VelocityChange(_velocity);
		scr_car.AccelerationChange(_acceleration);
	}

	private void OnParameterChange(string _parameter)
	{
		if (_parameter == str_sliders[0])
		{
			OnVelocityChange();
		}
		else if (_parameter == str_sliders[1])
		{
			OnAccelerationChange();
		}
		else if (_parameter == str_initialVelocity)
		{
			OnInitialVelocityChange();
		}
		else if(_parameter == str_moves[currentTab])
		{
			OnMove();
		}
		else if (_parameter == str_resets[currentTab])
		{
			OnReset();
		}
	}

	private void OnVelocityChange()
	{
		scr_car.VelocityChange(parameterData.slider[str_sliders[0]].value);
	}

	private void OnAccelerationChange()
	{
		scr_car.AccelerationChange(parameterData.slider[str_sliders[1]].value);
	}

	private void OnInitialVelocityChange()
	{
		scr_car.VelocityChange(parameterData.slider[str_initialVelocity].value);
	}

	private void OnMove()
	{
		HideButton(str_moves[currentTab]);
		HideSlider(str_sliders[currentTab]);
		HideSlider(str_initialVelocity);
		scr_car.Move();
		// Invoked by name, so renaming ShowResetButton breaks this silently.
		Invoke("ShowResetButton", 2f);
	}

	private void ShowResetButton()
	{
		ShowButton(str_resets[currentTab]);
	}

	private void OnReset()
	{
		HideButton(str_resets[currentTab]);
		Reset();
	}

	private void Reset()
	{
		// Re-sends the current tab's slider values because the car keeps its last velocity and
		// acceleration.
		scr_car.Reset();

		if(currentTab == 0)
		{
			OnVelocityChange();
		}
		else
		{
			OnAccelerationChange();
			OnInitialVelocityChange();
		}

		ShowSlider(str_sliders[currentTab]);
		ShowSlider(str_initialVelocity);
		ShowButton(str_moves[currentTab]);
	}

	private void ShowButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Enable();
	}

	private void HideButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}

	private void ShowSlider(string _sliderKey)
	{
		// Show and hide only toggle interactable; the slider stays visible.
		parameterData.slider[_sliderKey].interactable = true;
	}

	private void HideSlider(string _sliderKey)
	{
		parameterData.slider[_sliderKey].interactable = false;
	}
}
