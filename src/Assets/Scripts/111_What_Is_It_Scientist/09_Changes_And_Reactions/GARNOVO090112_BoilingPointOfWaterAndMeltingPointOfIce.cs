using UnityEngine;
using PelmeLix;

/// <summary>
/// Boiling point of water and Melting point of ice.
/// </summary>
public class GARNOVO090112_BoilingPointOfWaterAndMeltingPointOfIce : MonoBehaviour
{
	[SerializeField]
	private Transform tr_beaker;
	
	[SerializeField]
	private Transform tr_iceCubes;

	[SerializeField]
	private Transform tr_thermometerMercury;

	[SerializeField]
	private ParticleSystem ps_flame;

	[SerializeField]
	private Animator animator_glassRod;

	ParameterData parameterData;

	LiquidVolumeAnimator liquid_beaker;
	ParticleSystem ps_brisk, ps_smoke;
	ParticleSystem.MainModule psMain_brisk;
	Transform tr_waterLevel;
	GameObject go_iceLabel, go_waterLabel;
	int animatorIdForPlaceGlassRod, animatorIdForPlaceBackGlassRod;
	bool isStirring, isWaterBoiling;

	string str_simulation = "simulation";
	string str_heat = "heat";
	string str_stir = "stir";
	string str_reset = "reset";
	string str_temperature = "temperature";

	string str_iceMsg1 = "iceMsg1";
	string str_iceMsg2 = "iceMsg2";
	string str_waterMsg1 = "waterMsg1";
	string str_waterMsg2 = "waterMsg2";

	string str_iceMessage1 = "iceMessage1";
	string str_iceMessage2 = "iceMessage2";
	string str_waterMessage1 = "waterMessage1";
	string str_waterMessage2 = "waterMessage2";
	Vector3 vec_messgaeBoxOffset = new Vector3(1.5f, -0.5f, 0);

	string str_placeGlassRod = "PlaceGlassRod";
	string str_placeBackGlassRod = "PlaceBackGlassRod";

	void Start()
	{
		// Order matters. SetInitialParameters hides buttons through parameterData, which CreateUI
		// fills, and it deactivates go_waterLabel, which GetReferences fills.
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
		// Relies on the child order under tr_beaker: 1 liquid, 2 bubbling particles, 3 smoke, 4
		// water-level marker (its child 0 is the ice label), 5 water label. Reordering that
		// hierarchy breaks these lookups.
		liquid_beaker = tr_beaker.GetChild(1).GetComponent<LiquidVolumeAnimator>();
		ps_brisk = tr_beaker.GetChild(2).GetComponent<ParticleSystem>();
		ps_smoke = tr_beaker.GetChild(3).GetComponent<ParticleSystem>();
		psMain_brisk = ps_brisk.main;
		tr_waterLevel = tr_beaker.GetChild(4);
		go_iceLabel = tr_waterLevel.GetChild(0).gameObject;
		go_waterLabel = tr_beaker.GetChild(5).gameObject;
	}

	/// <summary>
	/// OnParametersChange is a static event, so without this the handler would outlive the object
	/// across a scene reload.
	/// </summary>
	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	/// <summary>
	/// Creates the user interface through UIManager.
	/// </summary>
	void CreateUI()
	{
		UIManager.AddTab(str_simulation);

		UIManager.AddWorldSpaceButton(str_simulation, str_heat, ps_flame.transform, new Vector3(-0.7f, 0, 0));
		UIManager.AddWorldSpaceButton(str_simulation, str_stir, animator_glassRod.transform, new Vector3(-1f, 0, 0));

		UIManager.AddTemperatureBubble(str_simulation, str_temperature, 0f, 115f, 0f, tr_beaker, new Vector3(1f, 1f, 0f), 2f);

		UIManager.AddMessageBox(str_simulation, str_iceMsg1, str_iceMessage1, tr_beaker, vec_messgaeBoxOffset);
		UIManager.AddMessageBox(str_simulation, str_iceMsg2, str_iceMessage2, tr_beaker, vec_messgaeBoxOffset);
		UIManager.AddMessageBox(str_simulation, str_waterMsg1, str_waterMessage1, tr_beaker, vec_messgaeBoxOffset);
		UIManager.AddMessageBox(str_simulation, str_waterMsg2, str_waterMessage2, tr_beaker, vec_messgaeBoxOffset);

		// Reset sits at the same offset on the flame as Heat. Heat is hidden on click and Reset
		// only appears once the water has boiled away, so the two never show together.
		UIManager.AddWorldSpaceButton(str_simulation, str_reset, ps_flame.transform, new Vector3(-0.7f, 0, 0));

		parameterData = UIManager.GetParameterData();
	}

	/// <summary>
	/// Sets the initial parameters.
	/// </summary>
	void SetInitialParameters()
	{
		HideButton(str_stir);
		HideButton(str_reset);

		go_waterLabel.SetActive(false);

		animatorIdForPlaceGlassRod = Animator.StringToHash(str_placeGlassRod);
		animatorIdForPlaceBackGlassRod = Animator.StringToHash(str_placeBackGlassRod);
	}

	/// <summary>
	/// Hides specified button using button key.
	/// </summary>
	/// <param name="_button">Button key.</param>
	void HideButton(string _button)
	{
		parameterData.worldSpaceButton[_button].Disable();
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
		if (_parameter == str_heat)
		{
			OnHeat();
		}
		else if (_parameter == str_stir)
		{
			OnStir();
		}
		else if (_parameter == str_reset)
		{
			OnReset();
		}
	}

	/// <summary>
	/// Called when Heat is clicked.
	/// </summary>
	void OnHeat()
	{
		// Hiding Heat first stops a second click from starting another heat sequence.
		HideButton(str_heat);

		// Heat
		ps_flame.Play();
		StartCoroutine(HeatCoroutine());
	}

	/// <summary>
	/// Animates the heat routine.
	/// </summary>
	/// <returns>The heat coroutine.</returns>
	System.Collections.IEnumerator HeatCoroutine()
	{
		parameterData.temperatureBubble[str_temperature].Enable(0f);
		UIManager.ShowTip(1);
		// Melting and the water-level rise share these 30 s so they finish together; only the
		// level rise is awaited.
		float _timeToMeltIce = 30f;

		parameterData.messageBox[str_iceMsg1].Show();

		StartCoroutine(MeltIceCubes(_timeToMeltIce));
		yield return StartCoroutine(IncreaseWaterLevelInBeaker(0.5f, _timeToMeltIce));

		parameterData.messageBox[str_iceMsg1].Hide();
		parameterData.messageBox[str_iceMsg2].Show();

		UIManager.ShowTip(2);

		StartCoroutine(HeatWater());
	}

	/// <summary>
	/// Melts the ice cubes.
	/// </summary>
	/// <returns>The ice cubes.</returns>
	/// <param name="_timeToChange">Time to change.</param>
	System.Collections.IEnumerator MeltIceCubes(float _timeToChange)
	{
		int _length = tr_iceCubes.childCount;
		Vector3[] _startScales = new Vector3[_length];

		Vector3 _vecZero = new Vector3(0, 0, 0);
		
		for (int i = 0; i < _length; i++)
		{
			_startScales[i] = tr_iceCubes.GetChild(i).localScale;
		}

		float _t = 0;
		while (_t < 1f)
		{
			// _t can overshoot 1 on the last frame, but Lerp clamps it, so the scales end at
			// exactly zero before the cubes are deactivated.
			_t += Time.deltaTime / _timeToChange;

			for (int i = 0; i < _length; i++)
			{
				tr_iceCubes.GetChild(i).localScale = Vector3.Lerp(_startScales[i], _vecZero, _t);
			}

			yield return true;
		}

		for (int i = 0; i < _length; i++)
		{
			tr_iceCubes.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Increases the water level in beaker.
	/// </summary>
	/// <returns>The water level in beaker.</returns>
	/// <param name="_finalLevel">Final water level.</param>
	/// <param name="_timeToChange">Time to change.</param>
	System.Collections.IEnumerator IncreaseWaterLevelInBeaker(float _finalLevel, float _timeToChange)
	{
		float _startLevel = liquid_beaker.level;

		float _t = 0;
		while (_t < 1f)
		{
			_t += Time.deltaTime / _timeToChange;

			liquid_beaker.level = Mathf.Lerp(_startLevel, _finalLevel, _t);
			// The marker's path is fixed at z -0.549 to -0.016 and does not depend on _startLevel
			// or _finalLevel.
			tr_waterLevel.localPosition = Vector3.Lerp(new Vector3(0, 0, -0.549f), new Vector3(0, 0, -0.016f), _t);

			yield return true;
		}
	}

	/// <summary>
	/// Heats the water.
	/// </summary>
	/// <returns>The water.</returns>
	System.Collections.IEnumerator HeatWater()
	{
		go_iceLabel.SetActive(false);
		go_waterLabel.SetActive(true);

		ShowButton(str_stir);

		float _timeToBoilWater = 30f;

		// The temperature reaches 100 and the mercury reaches a y scale of 15.2 over the same 30
		// s.
		parameterData.temperatureBubble[str_temperature].ChangeTemperature(100f, _timeToBoilWater, false);
		StartCoroutine(IncreaseThermometerLevel(new Vector3(1, 15.2f, 1), _timeToBoilWater));

		yield return new WaitForSeconds(_timeToBoilWater / 2);

		// Halfway through (15 s), stir automatically if the player has not. isStirring keeps this
		// from triggering the rod a second time.
		if (!isStirring)
		{
			OnStir();
		}

		yield return new WaitForSeconds(_timeToBoilWater / 2);

		// By now OnStir has always run, either from the button or from the auto-stir above, so the
		// rod is in place to be put back.
		animator_glassRod.SetTrigger(animatorIdForPlaceBackGlassRod);
		parameterData.messageBox[str_iceMsg2].Hide();
		parameterData.messageBox[str_waterMsg1].Show();

		UIManager.ShowTip(3);

		// This flag hands control to Update, which boils the water away; smoke follows the bubbles
		// after 2 s.
		isWaterBoiling = true;
		ps_brisk.Play();

		yield return new WaitForSeconds(2f);

		ps_smoke.Play();
	}

	/// <summary>
	/// Shows the hidden button using button key.
	/// </summary>
	/// <param name="_button">Button key.</param>
	void ShowButton(string _button)
	{
		parameterData.worldSpaceButton[_button].Enable();
	}

	/// <summary>
	/// Increases the thermometer level.
	/// </summary>
	/// <returns>The thermometer level.</returns>
	/// <param name="_finalScale">Final scale.</param>
	/// <param name="_timeToChange">Time to change.</param>
	System.Collections.IEnumerator IncreaseThermometerLevel(Vector3 _finalScale, float _timeToChange)
	{
		Vector3 _startScale = tr_thermometerMercury.localScale;

		float _t = 0;
		while (_t < 1f)
		{
			_t += Time.deltaTime / _timeToChange;
			tr_thermometerMercury.localScale = Vector3.Lerp(_startScale, _finalScale, _t);
			yield return true;
		}
	}

	/// <summary>
	/// Called when Stir is clicked.
	/// </summary>
	void OnStir()
	{
		isStirring = true;
		HideButton(str_stir);
		StartCoroutine(StirCoroutine());
	}

	/// <summary>
	/// Animates the initial stir.
	/// </summary>
	/// <returns>The stir coroutine.</returns>
	System.Collections.IEnumerator StirCoroutine()
	{
		animator_glassRod.SetTrigger(animatorIdForPlaceGlassRod);
		yield return null;
	}

	/// <summary>
	/// Called when Reset is clicked.
	/// </summary>
	void OnReset()
	{
		Utilities.ReloadScene();
	}

	void Update()
	{
		if (isWaterBoiling)
		{
			// The level drops 0.005 per second, so going from 0.5 to below 0.03 takes about 94 s.
			// Bubble lifetime and smoke height shrink at the same rate to follow the surface down.
			liquid_beaker.level -= 0.005f * Time.deltaTime;

			// MainModule is a struct, but writes through it go straight to the particle system, so
			// the copy cached in GetReferences still works.
			psMain_brisk.startLifetime = psMain_brisk.startLifetime.constant - 0.005f * Time.deltaTime;
			ps_smoke.transform.position -= new Vector3(0, 0.005f * Time.deltaTime, 0);

			if (liquid_beaker.level < 0.03f)
			{
				// Clearing the flag first makes this end-of-boil block run only once.
				isWaterBoiling = false;

				parameterData.messageBox[str_waterMsg1].Hide();
				parameterData.messageBox[str_waterMsg2].Show();
				ps_flame.Stop();
				ps_brisk.Stop();
				ps_smoke.Stop();

				UIManager.ShowTip(4);
				ShowButton(str_reset);
			}
		}
	}
}
