using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

/// <summary>
/// Factors affecting evaporation.
/// </summary>
public class GARNOVO090114_FactorsAffectingEvaporation : MonoBehaviour
{
	[SerializeField]
	private Transform tr_testTube = default;

	[SerializeField]
	private Transform tr_watchGlass = default;

	#region Conditions
	[SerializeField]
	private ParticleSystem ps_sunlight = default;

	[SerializeField]
	private GameObject go_lensFlare = default;

	[SerializeField]
	private Transform tr_fanblades = default;

	[SerializeField]
	private ParticleSystem ps_rainEffect = default;
	#endregion

	[SerializeField]
	private Transform tr_reagentBottle = default;

	[SerializeField]
	private Transform tr_dropper = default;

	string str_simualtion = "simulation";

	string str_condition = "condition";
	string str_start = "start";
	string str_reset = "reset";

	List<string> ls_conditions = new List<string>() { "sunny", "underFan", "rainy" };

	string str_temperature = "temperature";

	ParameterData parameterData;
	float fanSpeed;

	LiquidVolumeAnimator liquid_testTube;
	ParticleSystem ps_testTubeVapour;

	LiquidVolumeAnimator liquid_watchGlass;
	ParticleSystem ps_watchGlassVapour;

	LiquidVolumeAnimator liquid_bottle;

	Animation anim_putwater;
	string str_putWater = "GARNOVO090114_PutWater";

	LiquidVolumeAnimator liquid_dropper;
	ParticleSystem ps_drop;

	/// <summary>
	/// 0 is sunny, 1 underFan, 2 rainy, matching ls_conditions. It starts at 0, so the initial
	/// temperature is 27.
	/// </summary>
	short conditionId;
	bool isEvaporationStarted;

	/// <summary>
	/// Every per-condition array is indexed by conditionId and must keep three entries in
	/// ls_conditions order. Seconds are hours scaled by 10/3 (12 h gives 40 s, 3 h gives 10 s), and
	/// the test tube always takes four times as long as the watch glass.
	/// </summary>
	float[] evaporationTimesInHoursForTestTube = { 12, 24, 96 };
	float[] evaporationTimesInSecondsForTestTube = { 40, 80, 320 };

	float[] evaporationTimesInHoursForWatchGlass = { 3, 6, 24 }; // Crossponds to sunny, underFan and rainy
	float[] evaporationTimesInSecondsForWatchGlass = { 10, 20, 80 };

	float[] temperatures = { 27, 26, 23 };

	void Start()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	/// <summary>
	/// Gets references to the objects/components that need to be referenced.
	/// </summary>
	void GetReferences()
	{
		liquid_testTube = tr_testTube.GetChild(1).GetComponent<LiquidVolumeAnimator>();
		ps_testTubeVapour = tr_testTube.GetChild(2).GetComponent<ParticleSystem>();

		liquid_watchGlass = tr_watchGlass.GetChild(1).GetComponent<LiquidVolumeAnimator>();
		ps_watchGlassVapour = tr_watchGlass.GetChild(2).GetComponent<ParticleSystem>();

		liquid_bottle = tr_reagentBottle.GetChild(1).GetComponent<LiquidVolumeAnimator>();

		anim_putwater = tr_dropper.GetComponent<Animation>();
		liquid_dropper = tr_dropper.GetChild(2).GetComponent<LiquidVolumeAnimator>();
		ps_drop = tr_dropper.GetChild(3).GetComponent<ParticleSystem>();
	}

	void OnDestroy()
	{
		// Stops the dropper's repeating invokes and any running coroutines so none of them act on
		// a destroyed scene.
		StopAllCoroutines();
		CancelInvoke();
		UnsubscribeEvents();
	}

	/// <summary>
	/// Creates the user interface through UIManager.
	/// </summary>
	void CreateUI()
	{
		UIManager.AddTab(str_simualtion);

		UIManager.AddToggleGroup(str_simualtion, str_condition, ls_conditions);
		UIManager.AddWorldSpaceButton(str_simualtion, str_start, tr_testTube, new Vector3(0.3f, 0.5f, 0));
		UIManager.AddWorldSpaceButton(str_simualtion, str_reset, tr_testTube, new Vector3(0.3f, 0.5f, 0));
		
		UIManager.AddTemperatureBubble(str_simualtion, str_temperature, 20f, 45f, 27f, new Vector3(-MasterScript.instance.GetComponent<RectTransform>().sizeDelta.x / 3f, 0f, 0f), 2f);

		parameterData = UIManager.GetParameterData();
	}

	/// <summary>
	/// Sets the initial parameters.
	/// </summary>
	void SetInitialParameters()
	{
		HideButton(str_reset);
		// A 0.001 s duration makes the change effectively instant.
		parameterData.temperatureBubble[str_temperature].ChangeTemperature(temperatures[conditionId], 0.001f, false);
	}

	/// <summary>
	/// Registers to the <see cref="UIManager.OnParametersChange"/> event.
	/// </summary>
	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}

	/// <summary>
	/// Unregisters to the <see cref="UIManager.OnParametersChange"/> event.
	/// </summary>
	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

	/// <summary>
	/// Is called when a UI parameter is changed.
	/// </summary>
	/// <param name="_parameter">Key to the parameter that is changed.</param>
	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_condition)
		{
			OnConditionChange();
		}
		else if (_parameter == str_start)
		{
			OnStart();
		}
		else if (_parameter == str_reset)
		{
			OnReset();
		}
	}

	/// <summary>
	/// Called when Condition is changed.
	/// </summary>
	void OnConditionChange()
	{
		// This must run before conditionId is updated, because it switches on the old id to turn
		// that condition off.
		DisableCondition();

		// The selected index goes straight into the three-entry arrays, so it must stay within 0
		// to 2.
		conditionId = (short)parameterData.toggleGroup[str_condition].selected;
		parameterData.temperatureBubble[str_temperature].ChangeTemperature(temperatures[conditionId], 0.001f, false);

		EnableCondition();
	}

	/// <summary>
	/// Disables the current condition.
	/// </summary>
	void DisableCondition()
	{
		switch (conditionId)
		{
			case 0:
				DisableSunnyCondition();
				break;

			case 1:
				DisableUnderFanCondition();
				break;

			case 2:
				DisableRainyCondition();
				break;
		}
	}

	/// <summary>
	/// Disables the sunny condition.
	/// </summary>
	void DisableSunnyCondition()
	{
		ps_sunlight.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		go_lensFlare.SetActive(false);
	}

	/// <summary>
	/// Disables the under fan condition.
	/// </summary>
	void DisableUnderFanCondition()
	{
		// The fan coroutines are started and stopped by name, since StopCoroutine(string) only
		// stops coroutines that were started with the string overload.
		StopCoroutine("StartFan");
		StartCoroutine("StopFan");
	}

	/// <summary>
	/// Stops the fan.
	/// </summary>
	/// <returns>The fan.</returns>
	System.Collections.IEnumerator StopFan()
	{
		float _startSpeed = fanSpeed;

		// Eases from the current speed, so an interrupted spin-up winds down smoothly; adding
		// deltaTime to _t makes it last 1 s.
		float _t = 0;
		while (_t < 1f)
		{
			_t += Time.deltaTime;
			fanSpeed = Mathf.Lerp(_startSpeed, 0f, _t);
			yield return null;
		}
	}

	/// <summary>
	/// Disables the rainy condition.
	/// </summary>
	void DisableRainyCondition()
	{
		ps_rainEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
	}

	/// <summary>
	/// Enables the current condition.
	/// </summary>
	void EnableCondition()
	{
		switch (conditionId)
		{
			case 0:
				EnableSunnyCondition();
				break;

			case 1:
				EnableUnderFanCondition();
				break;

			case 2:
				EnableRainyCondition();
				break;
		}
	}

	/// <summary>
	/// Enables the sunny condition.
	/// </summary>
	void EnableSunnyCondition()
	{
		ps_sunlight.Play();
		go_lensFlare.SetActive(true);
	}

	/// <summary>
	/// Enables the under fan condition.
	/// </summary>
	void EnableUnderFanCondition()
	{
		StopCoroutine("StopFan");
		StartCoroutine("StartFan");
	}

	/// <summary>
	/// Starts the fan.
	/// </summary>
	/// <returns>The fan.</returns>
	System.Collections.IEnumerator StartFan()
	{
		float _startSpeed = fanSpeed;

		float _t = 0;
		while (_t < 1f)
		{
			_t += Time.deltaTime;
			fanSpeed = Mathf.Lerp(_startSpeed, 1f, _t);
			yield return null;
		}
	}

	/// <summary>
	/// Enables the rainy condition.
	/// </summary>
	void EnableRainyCondition()
	{
		ps_rainEffect.Play(true);
	}

	/// <summary>
	/// Called when Start is clicked.
	/// </summary>
	void OnStart()
	{
		HideButton(str_start);
		// Locking the toggle keeps conditionId fixed while the evaporation coroutines read it
		// every frame.
		parameterData.toggleGroup[str_condition].interactable = false;

		// Put water into the test tube and the watch glass...
		StartCoroutine(PutWater());
	}

	System.Collections.IEnumerator PutWater()
	{
		// Only the dropper fill is waited on.
		Utilities.ChangeLiquidLevel(liquid_bottle, 0.55f, 0.5f);

		yield return Utilities.ChangeLiquidLevel(liquid_dropper, 0.3f, 0.5f);

		// The animation is paused after 1 s over the test tube, resumed for 0.668 s to reach the
		// watch glass, then played back in reverse.
		anim_putwater.Play();
		yield return new WaitForSeconds(1f);
		Utilities.PauseAnimation(anim_putwater, str_putWater);

		// Drops fall at 0, 0.5 … 2.0 s and the test tube rises at 0.2 … 2.2 s, so there are five
		// ticks of each within 2.45 s: the dropper loses 0.15 and the tube gains 0.15.
		InvokeRepeating("DecrementLiquidInDropperWithDrop", 0f, 0.5f);
		InvokeRepeating("IncrementLiquidInTestTube", 0.2f, 0.5f);

		yield return new WaitForSeconds(2.45f);

		CancelInvoke("DecrementLiquidInDropperWithDrop");
		CancelInvoke("IncrementLiquidInTestTube");

		Utilities.ResumeAnimation(anim_putwater, str_putWater, 1);

		yield return new WaitForSeconds(0.668f);

		Utilities.PauseAnimation(anim_putwater, str_putWater);

		InvokeRepeating("DecrementLiquidInDropperWithDrop", 0f, 0.5f);
		// Second pass: five more drops empty the dropper (0.3 - 2 × 0.15 = 0) while the watch
		// glass gains 5 × 0.15 = 0.75.
		InvokeRepeating("IncrementLiquidInWatchGlass", 0.2f, 0.5f);

		yield return new WaitForSeconds(2.45f);

		CancelInvoke("DecrementLiquidInDropperWithDrop");
		CancelInvoke("IncrementLiquidInWatchGlass");

		Utilities.PlayAnimationInReverse(anim_putwater, str_putWater, -1);

		yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_putwater, str_putWater));

		ShowButton(str_reset);
		// The stopwatch uses the test tube times, which are the longer of the two.
		UIManager.ShowStopWatch(evaporationTimesInHoursForTestTube[conditionId], evaporationTimesInSecondsForTestTube[conditionId]);
		StartCoroutine("EvaporateWaterInTestTube");
		StartCoroutine("EvaporateWaterInWatchGlass");
	}

	void DecrementLiquidInDropperWithDrop()
	{
		liquid_dropper.level -= 0.03f;
		ps_drop.Play();
	}

	void IncrementLiquidInTestTube()
	{
		liquid_testTube.level += 0.03f;
	}

	void IncrementLiquidInWatchGlass()
	{
		liquid_watchGlass.level += 0.15f;
	}

	#region Evaporate
	/// <summary>
	/// Evaporates the water in the test tube.
	/// </summary>
	/// <returns>The water in test tube.</returns>
	System.Collections.IEnumerator EvaporateWaterInTestTube()
	{
		ps_testTubeVapour.Play();

		float _startLevel = liquid_testTube.level;

		float _t = 0;
		while (_t < 1f)
		{
			_t += Time.deltaTime / evaporationTimesInSecondsForTestTube[conditionId];

			liquid_testTube.level = Mathf.Lerp(_startLevel, 0f, _t);

			yield return null;
		}

		ps_testTubeVapour.Stop();
		// Test tube tips are 4 to 6 and watch glass tips 1 to 3, chosen by condition.
		UIManager.ShowTip(conditionId + 4);
	}

	/// <summary>
	/// Evaporates the water in the watch glass.
	/// </summary>
	/// <returns>The water in watch glass.</returns>
	System.Collections.IEnumerator EvaporateWaterInWatchGlass()
	{
		ps_watchGlassVapour.Play();

		float _startLevel = liquid_watchGlass.level;

		float _t = 0;
		while (_t < 1f)
		{
			_t += Time.deltaTime / evaporationTimesInSecondsForWatchGlass[conditionId];

			liquid_watchGlass.level = Mathf.Lerp(_startLevel, 0f, _t);

			yield return null;
		}

		ps_watchGlassVapour.Stop();
		UIManager.ShowTip(conditionId + 1);
	}
	#endregion

	/// <summary>
	/// Called when Reset is clicked.
	/// </summary>
	void OnReset()
	{
		Utilities.ReloadScene();
	}

	#region Buttons
	/// <summary>
	/// Shows the button using button key.
	/// </summary>
	/// <param name="_buttonKey">Button key.</param>
	void ShowButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Enable();
	}

	/// <summary>
	/// Hides the button using button key.
	/// </summary>
	/// <param name="_buttonKey">Button key.</param>
	void HideButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}
	#endregion

	void Update()
	{
		// The blades keep spinning after leaving the fan condition until StopFan brings fanSpeed
		// to zero; at full speed they turn 1000 degrees per second.
		if (conditionId == 1 || fanSpeed != 0)
		{
			tr_fanblades.Rotate(0, 0, -Time.deltaTime * 1000f * fanSpeed);
		}
	}
}
