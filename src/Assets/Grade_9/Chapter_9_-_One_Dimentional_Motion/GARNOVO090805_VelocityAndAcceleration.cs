/*
 * Builds two UIManager tabs, velocity and acceleration, each with an initial-velocity slider, an
 * acceleration slider, an arrow toggle and world-space move and reset buttons, and forwards their
 * values to the car script. UIManager.OnParametersChange delivers parameters as string keys.
 * Slider, move and reset keys are matched only against the entry for currentTab, so input from the
 * other tab's controls is ignored. Switching tabs resets the run, and the car calls
 * OnReachingDestination at the end of a run to show that tab's summary panel.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO090805_VelocityAndAcceleration : MonoBehaviour
{
	[SerializeField] private GARNOVO090805_Car scr_car;
	[SerializeField] private GameObject[] go_finalTexts;


	/// <summary>
	/// Index 0 is the velocity tab and index 1 the acceleration tab; every per-tab array follows
	/// this order.
	/// </summary>
	private string[] str_tabs = { "velocity", "acceleration" };
	private string[] str_initialVelocities = { "initialVelocityInTab1", "initialVelocityInTab2" };
	private string[] str_accelerations = { "accelerationInTab1", "accelerationInTab2" };
	/// <summary>
	/// Here the order is crossed: the velocity tab holds showAcceleration and the acceleration tab
	/// holds showVelocity, so each tab toggles the arrow it does not force on.
	/// </summary>
	private string[] str_toggles = { "showAcceleration", "showVelocity" };
	private string[] str_moves = { "moveInTab1", "moveInTab2" };
	private string[] str_resets = { "resetInTab1", "resetInTab2" };
	private string str_velocityUnit = "velocityUnit";
	private string str_accelerationUnit = "accelerationUnit";

	private ParameterData parameterData;
	private short currentTab;
	private float minInitialvelocity = 1f;
	private float maxInitialVelocity = 5f;
	private float defaultInitialvelocity = 2f;
	private float minAcceleration = 1f;
	private float maxAcceleration = 5f;
	private float defaultAcceleration = 2f;




	// Method: Unity methods
	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void CreateUI()
    {
		RectTransform _masterScriptRectTransform = MasterScript.instance.GetComponent<RectTransform>();
		// The move and reset buttons share one position, a quarter of the master canvas height
		// above centre, and only one of them is enabled at a time.
		Vector3 _position = new Vector3(0f, _masterScriptRectTransform.sizeDelta.y / 4f, 0f);

		for (int i = 0; i < 2; i++)
        {
			UIManager.AddTab(str_tabs[i]);
			UIManager.AddSlider(str_tabs[i], str_initialVelocities[i], str_velocityUnit, minInitialvelocity, maxInitialVelocity, defaultInitialvelocity, 1);
			UIManager.AddSlider(str_tabs[i], str_accelerations[i], str_accelerationUnit, minAcceleration, maxAcceleration, defaultAcceleration, 1);
			UIManager.AddToggle(str_tabs[i], str_toggles[i], false);
			UIManager.AddWorldSpaceButton(str_tabs[i], str_moves[i], _position);
			UIManager.AddWorldSpaceButton(str_tabs[i], str_resets[i], _position);
        }

		// Must come after the Add calls so the returned data includes every control.
		parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
		int _length = str_tabs.Length;
        for (int i = 0; i < _length; i++)
        {
			HideButton(str_resets[i]);
			go_finalTexts[i].SetActive(false);
        }

		HideButton(str_moves[1]);

		// Sends the sliders' defaults to the car before any run.
		OnInitialVelocityChange();
		OnAccelerationChange();

		OnAccelerationArrowToggle(false);
		OnVelocityArrowToggle(false);
    }

	private void SubscribeEvents()
    {
		UIManager.OnTabChange += OnTabChange;
		UIManager.OnParametersChange += OnParameterChange;
    }

    // Method: OnDestroy
    private void OnDestroy()
    {
		UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
		UIManager.OnTabChange -= OnTabChange;
		UIManager.OnParametersChange -= OnParameterChange;
    }



    // Method: Input methods
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tabs arrive numbered from 1. Tab 3 is ignored; otherwise tab 1 maps to index 0 and tab 2
        // to index 1.
        if (_currentTab == 3)
			return;

		currentTab = (short)(_currentTab - 1);
		// Any tab switch abandons the current run.
		Reset();
		CameraManager.ResetCamera();
    }

	private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_initialVelocities[currentTab])
		{
			OnInitialVelocityChange();
		}
		else if (_parameter == str_accelerations[currentTab])
		{
			OnAccelerationChange();
		}
		else if (_parameter == str_toggles[0])
		{
			OnAccelerationArrowToggle(parameterData.toggle[_parameter].isOn);
		}
		else if (_parameter == str_toggles[1])
		{
			OnVelocityArrowToggle(parameterData.toggle[_parameter].isOn);
		}
		else if (_parameter == str_moves[currentTab])
		{
			OnMove();
		}
		else if (_parameter == str_resets[currentTab])
		{
			OnReset();
		}
    }

	private void OnInitialVelocityChange()
    {
        scr_car.OnInitialVelocityChange(parameterData.slider[str_initialVelocities[currentTab]].value);
    }

	private void OnAccelerationChange()
    {
        scr_car.OnAccelerationChange(parameterData.slider[str_accelerations[currentTab]].value);
    }

	private void OnAccelerationArrowToggle(bool _isOn)
    {
        scr_car.OnShowAccelerationArrowToggle(_isOn);
    }

	private void OnVelocityArrowToggle(bool _isOn)
    {
        scr_car.OnShowVelocityArrowToggle(_isOn);
    }

	private void OnMove()
	{
		HideButton(str_moves[currentTab]);
		HideSlider(str_initialVelocities[currentTab]);
		HideSlider(str_accelerations[currentTab]);

		// The tab's own arrow is forced on and the other arrow follows its toggle. These calls
		// must precede scr_car.Move, which reads the stored flags.
		if (currentTab == 0)
        {
			OnAccelerationArrowToggle(parameterData.toggle[str_toggles[0]].isOn);
			OnVelocityArrowToggle(true);
        }
		else
        {
			OnAccelerationArrowToggle(true);
			OnVelocityArrowToggle(parameterData.toggle[str_toggles[1]].isOn);
        }

        scr_car.Move();
		// Invoked by method name after 2 seconds, so renaming ShowResetButton breaks this without
		// a compile error.
		Invoke("ShowResetButton", 2f);
    }

	private void ShowResetButton()
    {
        ShowButton(str_resets[currentTab]);
    }

	private void OnReset()
    {
       Reset();
    }

	private void Reset()
    {
		ResetFinalTexts();
        // The slider values are sent again after the car reset because the newly selected tab may
        // hold different values.
        scr_car.Reset();
		HideButton(str_resets[currentTab]);
		ShowSlider(str_initialVelocities[currentTab]);
		ShowSlider(str_accelerations[currentTab]);
		ShowButton(str_moves[currentTab]);

		OnInitialVelocityChange();
		OnAccelerationChange();
	}

	private void ResetFinalTexts()
    {
		int _length = go_finalTexts.Length;
        for (int i = 0; i < _length; i++)
			go_finalTexts[i].SetActive(false);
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
		parameterData.slider[_sliderKey].interactable = true;
    }

	private void HideSlider(string _sliderKey)
    {
		parameterData.slider[_sliderKey].interactable = false;
    }



    // Method: Action methods
    public void OnReachingDestination()
    {
		// currentTab selects the summary panel, so go_finalTexts must be ordered the same way as
		// str_tabs.
		go_finalTexts[currentTab].SetActive(true);
	}
}
