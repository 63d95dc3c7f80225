using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO100215_RemovingWaterOfCrystallisation : MonoBehaviour
{
	[Header("Label referenced objects")]
	[SerializeField]
	private GameObject go_labelForHydratedCuSO4;
	[SerializeField]
	private GameObject go_labelForAnhydratedCuSO4;

	[Header("World space buttons")]
	[SerializeField]
	private Transform tr_followTargetForStartHeatingButton;
	[SerializeField]
	private Transform tr_followTargetForStopButton;
	[SerializeField]
	private Transform tr_followTargetForAddWaterButton;
	[SerializeField]
	private Vector3 vec_buttonOffset;
	[SerializeField]
	private Vector3 vec_buttonOffsetForStopButton;

	[Header("TestTube")]
	[SerializeField]
	private Animation anim_testTube;
	[SerializeField]
	private Material mat_waterDroplet;
	[SerializeField]
	private Color32 col_defaultWaterDroplet;
	[SerializeField]
	private Color32 col_waterDroplet;

	[Header("Solute")]
	[SerializeField]
	private Material mat_solute;
	[SerializeField]
	private Color32 col_hydrated;
	[SerializeField]
	private Color32 col_anhydrated;

	[Header("Burner")]
	[SerializeField]
	private ParticleSystem ps_flame;

	[Header("Bottle and dropper")]
	[SerializeField]
	private LiquidVolumeAnimator liquidAnimator_liquidInBottle;
	[SerializeField]
	private LiquidVolumeAnimator liquidAnimator_liquidInDropper;
	[SerializeField]
	private Animation anim_dropper;
	[SerializeField]
	private ParticleSystem ps_drop;

	private ParameterData parameterData;

	private float placeTestTubAnimationLength;

	private string str_simulation = "simulation";
	private string str_startHeating = "startHeating";
	private string str_stop = "stop";
	private string str_addWater = "addWater";
	private string str_reset = "reset";
	private string str_placetestTube = "GARNOVO100215_PlaceTestTube";
	private string str_shakeTestTube = "GARNOVO100215_ShakeTestTube";
	private string str_addWaterFromDropper = "GARNOVO100215_AddWaterFromDropper";

	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();

		// "Reset" material colors
		mat_solute.color = col_hydrated;
		mat_waterDroplet.color = col_defaultWaterDroplet;
	}

	//Create All UI Elements
	private void CreateUI()
	{
		UIManager.AddTab(str_simulation);

		UIManager.AddWorldSpaceButton(str_simulation, str_startHeating, tr_followTargetForStartHeatingButton, vec_buttonOffset, null, null);
		UIManager.AddWorldSpaceButton(str_simulation, str_addWater, tr_followTargetForAddWaterButton, vec_buttonOffset, null, null);
		UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_followTargetForStartHeatingButton, vec_buttonOffsetForStopButton, null, null); // Reset button offset is matched to the stop button.

		parameterData = UIManager.GetParameterData();
	}

	//Set initial settings
	private void SetInitialParameters()
	{
		DisableButton(str_addWater);
		DisableButton(str_reset);

		// The length is read once and reused as the wait for both the forward and the reverse
		// placement.
		placeTestTubAnimationLength = anim_testTube[str_placetestTube].length;
		ShowHydratedCuSO4LabelObject();
	}

	//Event Subscription
	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}

	//Event UnSubscription
	private void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

	//Button Click
	private void OnParameterChange(string _parameter)
	{
		if(_parameter == str_startHeating)
		{
			OnStartHeating();
		}
		else if(_parameter == str_addWater)
		{
			OnAddWater();
		}
		else if(_parameter == str_reset)
		{
			OnReset();
		}
	}

	//When Start Heating button is clicked
	private void OnStartHeating()
	{
		// The button is disabled before the coroutine starts so a second click cannot launch a
		// second heating sequence.
		DisableButton(str_startHeating);
		StartCoroutine(StartHeating());
	}

	//Sequence of events for heating
	private IEnumerator StartHeating()
	{
		//Start burner effect
		ps_flame.Play();
        anim_testTube.transform.Find("Shadow").gameObject.SetActive(false);
		//Place the test tube on the stand
		PlayAnimation(anim_testTube, str_placetestTube);

		yield return new WaitForSeconds(placeTestTubAnimationLength + 0.5f);

		//Shake the test tube to heat the contents
		anim_testTube.Play(str_shakeTestTube);

		// The droplet fade is not awaited. Both fades last 7 seconds, so waiting on the solute
		// fade also covers the droplet.
		StartCoroutine(ChangeMaterialColor(mat_waterDroplet, col_waterDroplet, 7f));
		yield return StartCoroutine(ChangeMaterialColor(mat_solute, col_anhydrated, 7f));

		ShowAnhydratedCuSO4LabelObject();
		UIManager.ShowTip(1);
		yield return StartCoroutine(StopHeating());
        anim_testTube.transform.Find("Shadow").gameObject.SetActive(true);
		EnableButton(str_addWater);
	}

	//Sequence of events for stop being clicked
	private IEnumerator StopHeating()
	{
		//Stop the burner
		ps_flame.Stop();
		//Bring back the test tube to original location
		PlayAnimationInReverse(anim_testTube, str_placetestTube);

		// This 30-second fade is not awaited. It keeps running after StopHeating returns and after
		// Add Water is enabled.
		StartCoroutine(ChangeMaterialColor(mat_waterDroplet, col_defaultWaterDroplet, 30f));

		yield return new WaitForSeconds(placeTestTubAnimationLength);
	}

	//Plays desired animation
	private void PlayAnimation(Animation _anim, string _animName)
	{
		_anim[_animName].time = 0f;
		_anim[_animName].speed = 1f;
		_anim.Play(_animName);
	}

	//Plays desired animation in reverse
	private void PlayAnimationInReverse(Animation _anim, string _animName)
	{
		// Starting at the clip's end with speed -1 plays the placement backwards to its first
		// frame.
		_anim[_animName].time = _anim[_animName].length;
		_anim[_animName].speed = -1f;
		_anim.Play(_animName);
	}

	//Gradually changes color of the desired material
	private IEnumerator ChangeMaterialColor(Material _mat, Color32 _finalColor, float _timeToChange)
	{
		Color32 _startColor = _mat.color;

		float _normalizedTimeLapse = 0;
		while(_normalizedTimeLapse < 1)
		{
			_normalizedTimeLapse += Time.deltaTime / _timeToChange;

			// Color32.Lerp clamps t, so an overshoot past 1 on the last frame still lands on the
			// final colour.
			_mat.color = Color32.Lerp(_startColor, _finalColor, _normalizedTimeLapse);
			yield return true;
		}
	}

	//When Add Water button is clicked
	private void OnAddWater()
	{
		DisableButton(str_addWater);
		StartCoroutine(AddWater());
	}

	//Sequence of events for adding water
	private IEnumerator AddWater()
	{
		//Bring down the level of liquid in bottle
		StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_liquidInBottle, -0.028f, 0.5f));
		//Fill the dropper with liquid
		yield return StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_liquidInDropper, 0.1f, 0.5f));

		float _addWaterFromDropperAnimationLength = anim_dropper[str_addWaterFromDropper].length;

		//Pour the liquid in desired place
		PlayAnimation(anim_dropper, str_addWaterFromDropper);

		yield return new WaitForSeconds(_addWaterFromDropperAnimationLength);

		// Invoked by name, so renaming the method silently stops the drips. Each call lowers the
		// dropper by 0.05, starting immediately and then once per second. Across the roughly 1.8
		// seconds of the wait plus the colour change it usually fires twice, which removes the 0.1
		// that was drawn in.
		InvokeRepeating("ChangeDropperLiquidLevelInstantly", 0f, 1f);
		yield return new WaitForSeconds(0.8f);

		yield return StartCoroutine(ChangeMaterialColor(mat_solute, col_hydrated, 1f));

		ShowHydratedCuSO4LabelObject();

		// Cancelled before the reverse animation so no drips play while the dropper returns.
		CancelInvoke("ChangeDropperLiquidLevelInstantly");
 		//Stop particles and revert animation
        ps_drop.Stop();
        PlayAnimationInReverse(anim_dropper, str_addWaterFromDropper);

		yield return new WaitForSeconds(_addWaterFromDropperAnimationLength);

		UIManager.ShowTip(2);

		// Each AddWater lowers the bottle by 0.028. The reset button appears only while the level
		// stays above 0.4.
		if(liquidAnimator_liquidInBottle.level > 0.4f)
		{
			EnableButton(str_reset);
		}
	}

	//Gradually changes level of liquid to desired level
	private IEnumerator ChangeLiquidLevelBy(LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _timeToChange)
	{
		float _startLevel = _liquidAnimator.level;
		float _endLevel = _startLevel + _changeBy;

		float _normalizedTimeLpase = 0;
		while(_normalizedTimeLpase < 1)
		{
			_normalizedTimeLpase += Time.deltaTime / _timeToChange;
			// Mathf.Lerp clamps t, so the level ends exactly on start plus the change.
			_liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLpase);

			yield return true;
		}
	}

	//Small change in dropper liquid level
	private void ChangeDropperLiquidLevelInstantly()
	{
		liquidAnimator_liquidInDropper.level -= 0.05f;
		ps_drop.Play();
	}

	//When Reset button is clicked
	private void OnReset()
	{
		// Reset reloads the whole scene. This triggers OnDestroy, which restores the shared
		// material colours.
		Utilities.ReloadScene();
	}

	//All functions dependent on button disabling
	private void DisableButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}


	//All functions dependent on button enabling
	private void EnableButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Enable();
	}

	//All functions that deal with labeling
	private void ShowHydratedCuSO4LabelObject()
	{
		go_labelForHydratedCuSO4.SetActive(true);
		go_labelForAnhydratedCuSO4.SetActive(false);
	}

	private void ShowAnhydratedCuSO4LabelObject()
	{
		go_labelForHydratedCuSO4.SetActive(false);
		go_labelForAnhydratedCuSO4.SetActive(true);
	}
}
