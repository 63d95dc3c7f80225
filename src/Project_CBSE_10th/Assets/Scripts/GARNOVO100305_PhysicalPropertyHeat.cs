/*
 * Runs a heat-conduction demo: the selected metal is heated for a time that depends on its index.
 * Then a pin drops under gravity and wax melts and drips. Start builds one tab with heat and next
 * buttons and a metal toggle group, stores the pin's starting pose and subscribes to UIManager.
 * OnParameterChange routes the heat, toggle and next events. Selecting a metal runs Reset, which
 * restores the pin, wax and buttons for a new run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;


public class GARNOVO100305_PhysicalPropertyHeat : MonoBehaviour
{
	#region PUBLIC_VARIABLES




	#endregion

	#region PRIVATE_VARIABLES

	[SerializeField]
	Transform tr_burner;

	[SerializeField]
	Transform tr_pin;

	[SerializeField]
	Transform tr_waxSetup;
	
	[SerializeField]
	Transform[] tr_metals;

	[SerializeField]
	Transform tr_timeTakenDisplay;

	/// <summary>
	/// Pin pose captured in SetInitialParameters so Reset can put the pin back after it has fallen.
	/// </summary>
	Vector3 vec3_initialPinPos;
	Vector3 vec3_initialPinRotat;
	int currentSubstance;

	string tabName = "tabName";
	string str_heat = "heat";
	string str_selectMetal = "toggleGroupName";
	List<string> str_metalNames = new List<string>(new string[]{"iron", "aluminium", "copper", "silver"});
	/// <summary>
	/// Name of the button that advances to the next metal. It is enabled only after a heating run
	/// finishes.
	/// </summary>
	string str_reset = "nextMetal";
    ParameterData parameters;

    #endregion



    #region UNITY_CALLBACKS


    // Use this for initialization
    void Start ()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	#endregion
	
	#region PRIVATE_METHODS

	void CreateUI()
	{
        UIManager.AddTab(tabName);
		UIManager.AddWorldSpaceButton(tabName, str_heat, tr_burner, new Vector3(0.4f, 0.3f, -0.4f), null);
		UIManager.AddToggleGroup(tabName, str_selectMetal, str_metalNames);
		UIManager.AddWorldSpaceButton(tabName, str_reset, tr_burner, new Vector3(0.4f, 0.3f, -0.4f), null);
		parameters = UIManager.GetParameterData();
		parameters.worldSpaceButton[str_reset].Disable();
    }

	void SetInitialParameters()
	{
		vec3_initialPinPos = tr_pin.position;
		vec3_initialPinRotat = tr_pin.eulerAngles;
	}


	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}

	void OnParameterChange(string _parameter)
    {
        if (_parameter == str_heat)
        {
			StartHeating();
		}
		else if(_parameter == str_selectMetal)
		{
			SelectMetal(parameters.toggleGroup[str_selectMetal].selected);
		}
		else if(_parameter == str_reset)
		{
			ShowNextSubstance();
		}
	}

	/// <summary>
	/// Wraps to 0 after the last metal; for example, index 3 of four metals becomes 0. Only the
	/// toggle's selected value is written here.
	/// </summary>
	void ShowNextSubstance()
	{
		if(currentSubstance < tr_metals.Length - 1)
		{
			currentSubstance = currentSubstance + 1;
		}
		else
		{
			currentSubstance = 0;
		}
		parameters.toggleGroup[str_selectMetal].selected = currentSubstance ;
    }
	

	void SelectMetal(int _index)
	{
		// Reset runs before the new metal is shown, so the pin, wax and buttons are back in their
		// start state first.
		Reset();
		currentSubstance = _index;
		for(int i = 0; i < tr_metals.Length; i++)
		{
			tr_metals[i].gameObject.SetActive(false);
		}
		tr_metals[_index].gameObject.SetActive(true);
    }

	void StartHeating()
    {
		parameters.toggleGroup[str_selectMetal].interactable = false;
		parameters.worldSpaceButton[str_heat].Disable();
		// The heat time comes from the toggle's selected value rather than currentSubstance.
		StartCoroutine(HeatCoroutine(parameters.toggleGroup[str_selectMetal].selected));
	}


	IEnumerator HeatCoroutine(int _index)
	{
		tr_burner.GetChild(0).gameObject.SetActive(true);
		float _heatTime = GetHeatTime( _index);
		// The stopwatch receives the heat time divided by 3600 and also in seconds; for example,
		// 12 s gives 12/3600 ≈ 0.0033 and 12.
		UIManager.ShowStopWatch(_heatTime / 3600f, _heatTime);
        yield return new WaitForSeconds(_heatTime);
		// Gravity is turned on only after the full heat time, which makes the pin fall.
		tr_pin.GetComponent<Rigidbody>().useGravity = true;
		tr_waxSetup.GetComponent<Animation>().Play("GARNOVO100305_WaxMelt");
        yield return new WaitForSeconds(1f);
		// Two drops, children 2 and 3 of the wax setup, start one second apart. The burner child
		// turns off 0.8 s after the second drop starts, when that drop's 0.8 s fall ends.
		StartCoroutine(CreateWaxDrop(0.8f, 2));
		yield return new WaitForSeconds(1f);
		StartCoroutine(CreateWaxDrop(0.8f, 3));
        yield return new WaitForSeconds(0.8f);
		tr_burner.GetChild(0).gameObject.SetActive(false);
		parameters.toggleGroup[str_selectMetal].interactable = true;
		parameters.worldSpaceButton[str_reset].Enable();
		UIManager.ShowTip(_index + 1);
	}


	/// <summary>
	/// Index 0 heats longest at 12 s, then 10 s and 6 s; index 3 and any higher index get 4 s.
	/// </summary>
	float GetHeatTime(int _index)
	{
		if(_index == 0)
		{
			return 12f;
		}
		else if(_index == 1)
		{
			return 10f;
		}
		else if(_index == 2)
		{
			return 6f;
		}
		else
		{
			return 4f;
		}
	} 

	IEnumerator CreateWaxDrop(float _time, int _child)
	{
		// Each drop starts at child 1's position and falls to y = 0.01, shifted up to 0.03 in x
		// and z. It then flattens to a random width from 0.04 to 0.09 and a height of 0.005.
		Transform _wax = tr_waxSetup.GetChild(_child);
		_wax.position = tr_waxSetup.GetChild(1).position;
		Vector3 _targetPos = _wax.transform.position;
		_targetPos.y = 0.01f;
		_targetPos.z = _targetPos.z + Random.Range(-0.03f, 0.03f);
		_targetPos.x = _targetPos.x + Random.Range(-0.03f, 0.03f);
		_wax.gameObject.SetActive(true);
		Utilities.MoveTowards(_wax.transform, _targetPos, _time, Ease.In);
        yield return new WaitForSeconds(_time);
		float _waxSize = Random.Range(0.04f, 0.09f);
		_wax.transform.localScale = new Vector3(_waxSize, 0.005f, _waxSize);		
	}

	/// <summary>
	/// Undoes a run: disables next, hides the timer, plays the wax reset clip, turns off pin
	/// gravity, restores the pin pose and re-enables heat.
	/// </summary>
	void Reset()
	{
		parameters.worldSpaceButton[str_reset].Disable();
		UIManager.HideTimer();
		tr_waxSetup.GetComponent<Animation>().Play("GARNOVO100305_WaxReset");
		tr_pin.GetComponent<Rigidbody>().useGravity = false;
		tr_pin.position = vec3_initialPinPos;
        tr_pin.eulerAngles = vec3_initialPinRotat;
		parameters.worldSpaceButton[str_heat].Enable();
    }

    #endregion

    #region EVENT_HANDLERS


  
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
    /// <summary>
    /// Removes the handler from UIManager's static event so it is not invoked on a destroyed
    /// component.
    /// </summary>
    void OnDestroy()
	{
		UnsubscribeEvents();
	}

	#endregion

	#region HELPER_METHODS



	#endregion

	#region PUBLIC_METHODS




	#endregion
}
