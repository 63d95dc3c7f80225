/*
 * Runs a two-tab Unity chemistry scene in which a dropper adds acid to a solid in a reaction tube,
 * gas builds up, and a lime-water tube can be swung in to test it. Start collects child
 * references, registers the tabs and world-space buttons with UIManager, records the starting
 * material and transform values, and then subscribes to UIManager's tab and parameter events. A
 * button press goes through OnParameterChange to one of two coroutines, PourDilHClInTestTube or
 * TestForCO2. These coordinate through timestamp and flag fields and through delayed Invoke calls.
 * A tab change moves the camera and then calls Reset, which stops this component's invokes and
 * coroutines and puts every object back to its recorded state.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100205_MetalCarbonatesReactWithAcids : MonoBehaviour
{
	#region Private Serialized Variables

	[SerializeField]
	private Transform tr_cameraTarget;
	[SerializeField]
	private Transform tr_cameraLocation;

	[Header ("Label refered objects")]
	[SerializeField]
	private GameObject go_labelRefForSodiumEthanoate;
	[SerializeField]
	private GameObject go_labelRefForCO2Gas;
	[SerializeField]
	private GameObject go_labelRefForLimeWater;
	[SerializeField]
	private GameObject go_labelRefForLimeWaterTurnedMilky;

	[Header ("Dropper")]
	[SerializeField]
	private Transform tr_dilHClReagentBottle;

	[Header ("Reaction test tube")]
	[SerializeField]
	private LiquidVolumeAnimator liquidAnimator_reactionTestTube;
	[SerializeField]
	private Material mat_liquidInReactionTestTube;
	[SerializeField]
	private Transform tr_solute;
	[SerializeField]
	private ParticleSystem ps_smoke;
	[SerializeField]
	private ParticleSystem ps_briskEffervesence;

	[Header ("Cork setup")]
	[SerializeField]
	private ParticleSystem ps_thistleDrop;
	[SerializeField]
	private ParticleSystem ps_smokeInDeliveryTube;
	[SerializeField]
	private ParticleSystem ps_smokeOutOfDeliveryTube;
	[SerializeField]
	private ParticleSystem ps_waterBubbles;

	[Header ("Test tube")]
	[SerializeField]
	private MeshRenderer mr_liquidInTestTube;
	[SerializeField]
	private Material mat_liquidInTestTube;
	[SerializeField]
	private Animation anim_testTube;

	#endregion

	#region Private Non-Serialized Variables

	/// <summary>
	/// Filled in CreateUI. Its worldSpaceButton lookup is indexed by the same string keys passed to
	/// AddWorldSpaceButton, so EnableButton and DisableButton only work with those keys.
	/// </summary>
	private ParameterData parameterData;

	private MeshRenderer mr_liquidInReactionTestTube;
	private Color32 col_initialLiquidInTestTube;
	private Vector3 vec_initialScaleOfSolute;
	private Vector3 vec_finalScaleOfSolute;
	private float initialFadeOfLiquidInReactionTestube;
	private float finalFadeOfLiquidInTestTube;

	private LiquidVolumeAnimator liquidAnimator_bottle;
	private LiquidVolumeAnimator liquidAnimator_dropper;
	private Animation anim_dropper;
	private ParticleSystem ps_dropperDrop;
	private Transform tr_dropper;
	private Vector3 vec_initialPositionOfDropper;

	private Transform tr_testTube;
	private LiquidVolumeAnimator liquidAnimator_testTube;
	private Vector3 vec_initialPositionOfTestTube;
	private Vector3 vec_initialEulerOfTestTube;

	private Color32 col_initialLime;
	private float initialFadeOfLime;
	private float finalFadeOfLime;

	/// <summary>
	/// Tab 1 keys: the tab name, then its add-acid button and its CO2-test button. Tab 2 below
	/// repeats the pattern.
	/// </summary>
	private string str_sodiumCarbonate = "sodiumCarbonate";
	private string str_addDilHClInTab1 = "addDilHClInTab1";
	private string str_testForCO2InTab1 = "testForCO2InTab1";

	private string str_sodiumHydrogenCarbonate = "sodiumHydrogenCarbonate";
	private string str_addDilHClInTab2 = "addDilHClInTab2";
	private string str_testForCO2InTab2 = "testForCO2InTab2";

	/// <summary>
	/// These hold the button keys of whichever tab is active. ResetButtons sets them, so the pour
	/// and test handlers can toggle the right button without checking the tab.
	/// </summary>
	private string str_addEthanoicAcidButton;
	private string str_testForCO2Button;

	/// <summary>
	/// Offsets above the bottle and the lime-water tube at which their buttons are placed.
	/// </summary>
	private Vector3 vec_addButtonOffset = new Vector3 (0f, 1.25f, 0f);
	private Vector3 vec_testButtonOffset = new Vector3 (0f, 0.8f, 0f);

	private Color32 col_finalLiquidInTestTube = new Color32 (255, 255, 255, 255);
	private string str_dropperAnimationName = "AddAcidFromDropper";
	private string str_testForCO2 = "TestForCO2";
	private string sColor = "_SColor";
	private string volumeFade = "_VolumeFade";
	private string surfaceFade = "_SurfaceFade";

	private Color32 col_finalLime = new Color32 (255, 255, 255, 255);

	/// <summary>
	/// Divides the dropper's 0.3 fill into per-tick steps of 0.3/16 = 0.01875. The reaction tube
	/// rises 0.2/16 = 0.0125 per tick. About 16 ticks fit into each 4 s repeating window.
	/// </summary>
	private short numberOfDrops = 16;
	/// <summary>
	/// Set when the test button is enabled. TestForCO2 measures from it to hold bubbling until 5 s
	/// of gas.
	/// </summary>
	private float timeAtWhichGasStartedForming;
	/// <summary>
	/// Starts at 1 so the first ResetButtons call, made from Start, enables tab 1's add button.
	/// </summary>
	private short currentTab = 1;
	private bool isTestTubeHolded;
	private bool isReactionFinished;

	#endregion

	#region Monobehaviour Functions

	/// <summary>
	/// The order matters: SetInitialParameters ends in ResetButtons, which needs the parameterData
	/// that CreateUI fetches.
	/// </summary>
	private void Start ()
	{
		GetReferences ();

		CreateUI ();

		SetInitialParameters ();

		SubscribeEvents ();
	}

	/// <summary>
	/// UIManager's events are reached through the type, so they are static. Unsubscribing stops
	/// them calling into a destroyed object. The color and fade edits go through sharedMaterial, so
	/// the recorded start values are written back onto the material assets here.
	/// </summary>
	private void OnDestroy ()
	{
		UnsubscribeEvents ();

		mat_liquidInTestTube.color = col_initialLime;
		mat_liquidInTestTube.SetColor (sColor, col_initialLime);
		mat_liquidInTestTube.SetFloat (volumeFade, initialFadeOfLime);
		mat_liquidInTestTube.SetFloat (surfaceFade, initialFadeOfLime);

		mat_liquidInReactionTestTube.color = col_initialLiquidInTestTube;
		mat_liquidInReactionTestTube.SetColor (sColor, col_initialLiquidInTestTube);
		mat_liquidInReactionTestTube.SetFloat (volumeFade, initialFadeOfLiquidInReactionTestube);
		mat_liquidInReactionTestTube.SetFloat (surfaceFade, initialFadeOfLiquidInReactionTestube);
	}

	#endregion

	#region Private Functions

	/// <summary>
	/// This depends on child order. The bottle's child 1 is its liquid and child 2 is the dropper.
	/// The dropper's child 2 is its liquid and child 3 is its drop particles. Reordering the
	/// hierarchy breaks these lookups.
	/// </summary>
	private void GetReferences ()
	{
		liquidAnimator_bottle = tr_dilHClReagentBottle.GetChild (1).GetComponent<LiquidVolumeAnimator> ();
		tr_dropper = tr_dilHClReagentBottle.GetChild (2);
		anim_dropper = tr_dropper.GetComponent<Animation> ();
		liquidAnimator_dropper = tr_dropper.GetChild (2).GetComponent<LiquidVolumeAnimator> ();
		ps_dropperDrop = tr_dropper.GetChild (3).GetComponent<ParticleSystem> ();
		mr_liquidInReactionTestTube = liquidAnimator_reactionTestTube.GetComponent<MeshRenderer> ();
		tr_testTube = anim_testTube.transform;
	}

	private void CreateUI ()
	{
		UIManager.AddTab (str_sodiumCarbonate);
		UIManager.AddWorldSpaceButton (str_sodiumCarbonate, str_addDilHClInTab1, tr_dilHClReagentBottle, vec_addButtonOffset);
		UIManager.AddWorldSpaceButton (str_sodiumCarbonate, str_testForCO2InTab1, anim_testTube.transform, vec_testButtonOffset);

		UIManager.AddTab (str_sodiumHydrogenCarbonate);
		UIManager.AddWorldSpaceButton (str_sodiumHydrogenCarbonate, str_addDilHClInTab2, tr_dilHClReagentBottle, vec_addButtonOffset);
		UIManager.AddWorldSpaceButton (str_sodiumHydrogenCarbonate, str_testForCO2InTab2, anim_testTube.transform, vec_testButtonOffset);

		parameterData = UIManager.GetParameterData ();
	}

	/// <summary>
	/// Records baselines before anything is animated. Reset and OnDestroy restore these values. A
	/// zero final scale makes the solute shrink away completely.
	/// </summary>
	private void SetInitialParameters ()
	{
		initialFadeOfLiquidInReactionTestube = mr_liquidInReactionTestTube.sharedMaterial.GetFloat (volumeFade);
		col_initialLiquidInTestTube = mr_liquidInReactionTestTube.sharedMaterial.color;
		vec_initialScaleOfSolute = tr_solute.localScale;
		vec_finalScaleOfSolute = new Vector3 (0f, 0f, 0f);

		vec_initialPositionOfDropper = tr_dropper.localPosition;

		vec_initialPositionOfTestTube = tr_testTube.localPosition;
		vec_initialEulerOfTestTube = tr_testTube.localEulerAngles;
		col_initialLime = mr_liquidInTestTube.sharedMaterial.color;
		initialFadeOfLime = mr_liquidInTestTube.sharedMaterial.GetFloat (volumeFade);

		ResetButtons ();
	}

	private void SubscribeEvents ()
	{
		UIManager.OnTabChange += OnTabChange;
		UIManager.OnParametersChange += OnParameterChange;
	}

	private void UnsubscribeEvents ()
	{
		UIManager.OnTabChange -= OnTabChange;
		UIManager.OnParametersChange -= OnParameterChange;
	}

	#endregion

	#region Common Functions

	/// <summary>
	/// Index 3 leaves everything untouched. Any other index is stored, but only 1 and 2 move the
	/// camera and reset. Storing another index would make ResetButtons enable nothing.
	/// </summary>
	private void OnTabChange (int _prevTab, int _currentTab)
	{
		if (_currentTab == 3)
		{
			return;
		}

		currentTab = ( short )_currentTab;
		if (_currentTab == 1 || _currentTab == 2)
		{
			SwitchTab ();
		}
	}

	/// <summary>
	/// Reset runs 0.1 s after the camera change starts. If tabs change twice quickly, the first
	/// Reset's CancelInvoke drops the second pending Reset, and it uses the latest currentTab.
	/// </summary>
	private void SwitchTab ()
	{
		CameraManager.ChangeCameraWindow (tr_cameraLocation, tr_cameraTarget, 1f, true);

		Invoke ("Reset", 0.1f);
	}

	/// <summary>
	/// Pending invokes and coroutines are stopped first. Otherwise a scheduled StopSmokesAndBubbles
	/// or a running lerp could overwrite the restored state afterwards.
	/// </summary>
	private void Reset ()
	{
		isTestTubeHolded = false;
		isReactionFinished = false;

		CancelInvoke ();
		StopAllCoroutines ();

		StopAllAnimations ();
		StopAllParticleSystems ();
		ResetDropper ();
		ResetTestTube ();
		ResetReactionTestTube ();
		ResetButtons ();
		ResetLabelRefObjects ();
	}

	private void StopAllAnimations ()
	{
		anim_dropper.Stop (str_dropperAnimationName);
		anim_testTube.Stop (str_testForCO2);
	}

	private void StopAllParticleSystems ()
	{
		ps_dropperDrop.Stop ();
		ps_thistleDrop.Stop ();

		// Disable and enable the gameobject the particle system is attatched to, so that it can be played again
		ps_smoke.Stop ();
		ps_smoke.gameObject.SetActive (false);
		ps_smoke.gameObject.SetActive (true);

		ps_briskEffervesence.Stop ();
		ps_briskEffervesence.gameObject.SetActive (false);
		ps_briskEffervesence.gameObject.SetActive (true);

		// Passing true also stops the particle systems on child objects.
		ps_smokeInDeliveryTube.Stop (true);
		ps_smokeInDeliveryTube.gameObject.SetActive (false);
		ps_smokeInDeliveryTube.gameObject.SetActive (true);

		ps_smokeOutOfDeliveryTube.Stop ();
		ps_smokeOutOfDeliveryTube.gameObject.SetActive (false);
		ps_smokeOutOfDeliveryTube.gameObject.SetActive (true);

		ps_waterBubbles.Stop ();
		ps_waterBubbles.gameObject.SetActive (false);
		ps_waterBubbles.gameObject.SetActive (true);
	}

	/// <summary>
	/// The dropper goes back to empty. The bottle is set to a fixed level of 0.6 rather than a
	/// recorded one.
	/// </summary>
	private void ResetDropper ()
	{
		tr_dropper.localPosition = vec_initialPositionOfDropper;
		liquidAnimator_dropper.level = 0f;

		liquidAnimator_bottle.level = 0.6f;
	}

	private void ResetTestTube ()
	{
		isTestTubeHolded = false;
		tr_testTube.localPosition = vec_initialPositionOfTestTube;
		tr_testTube.localEulerAngles = vec_initialEulerOfTestTube;
		mr_liquidInTestTube.sharedMaterial.color = col_initialLime;
		mr_liquidInTestTube.sharedMaterial.SetColor (sColor, col_initialLime);
		mr_liquidInTestTube.sharedMaterial.SetFloat (volumeFade, initialFadeOfLime);
		mr_liquidInTestTube.sharedMaterial.SetFloat (surfaceFade, initialFadeOfLime);
	}

	/// <summary>
	/// The solute is reactivated because ChangeTransformScale deactivates it at the end of the
	/// pour.
	/// </summary>
	private void ResetReactionTestTube ()
	{
		liquidAnimator_reactionTestTube.level = 0f;
		tr_solute.localScale = vec_initialScaleOfSolute;
		tr_solute.gameObject.SetActive (true);
		go_labelRefForSodiumEthanoate.SetActive (false);
		mr_liquidInReactionTestTube.sharedMaterial.color = col_initialLiquidInTestTube;
		mr_liquidInReactionTestTube.sharedMaterial.SetColor (sColor, col_initialLiquidInTestTube);
		mr_liquidInReactionTestTube.sharedMaterial.SetFloat (volumeFade, initialFadeOfLiquidInReactionTestube);
		mr_liquidInReactionTestTube.sharedMaterial.SetFloat (surfaceFade, initialFadeOfLiquidInReactionTestube);
	}

	/// <summary>
	/// Only the add button of the active tab is enabled. Its test button stays off until the pour
	/// finishes. With any other tab index, all buttons stay off and the two key fields keep their
	/// previous values.
	/// </summary>
	private void ResetButtons ()
	{
		DisableAllButtons ();

		if (currentTab == 1)
		{
			EnableButton (str_addDilHClInTab1);
			str_addEthanoicAcidButton = str_addDilHClInTab1;
			str_testForCO2Button = str_testForCO2InTab1;
		}
		else if (currentTab == 2)
		{
			EnableButton (str_addDilHClInTab2);
			str_addEthanoicAcidButton = str_addDilHClInTab2;
			str_testForCO2Button = str_testForCO2InTab2;
		}
	}

	private void ResetLabelRefObjects ()
	{
		go_labelRefForLimeWater.SetActive (true);
		go_labelRefForLimeWaterTurnedMilky.SetActive (false);
		go_labelRefForCO2Gas.SetActive (false);
	}

	private void DisableAllButtons ()
	{
		DisableButton (str_addDilHClInTab1);
		DisableButton (str_testForCO2InTab1);

		DisableButton (str_addDilHClInTab2);
		DisableButton (str_testForCO2InTab2);
	}

	/// <summary>
	/// Either tab's key leads to the same handler. The handlers then act on the active tab's
	/// buttons through the key fields.
	/// </summary>
	private void OnParameterChange (string _parameter)
	{
		if (_parameter == str_addDilHClInTab1 || _parameter == str_addDilHClInTab2)
		{
			OnAddEthanoicAcidInTab ();
		}
		else if (_parameter == str_testForCO2InTab1 || _parameter == str_testForCO2InTab2)
		{
			OnTestForCO2 ();
		}
	}

    private void OnAddEthanoicAcidInTab()
    {
		// Disabled at once so a second press cannot start another pour while this one runs.
		DisableButton (str_addEthanoicAcidButton);
		StartCoroutine (PourDilHClInTestTube ());
	}

	/// <summary>
	/// Timeline with T as the point after the dropper animation, of length L: the dropper fills by
	/// 0.3 in 0.5 s. At T the dropper starts losing drops every 0.25 s. From T+1 the reaction tube
	/// gains a step each tick and changes color and fade over 2 s. Dropper ticks stop at T+4 and
	/// tube ticks at T+5, about 16 each. Then the smoke and effervescence start and the solute
	/// shrinks for 5 s. The gas stage follows, and after that the labels and the test button.
	/// </summary>
	private IEnumerator PourDilHClInTestTube ()
	{
        float _dropperAnimationLength = Utilities.GetAnimationLength(anim_dropper, str_dropperAnimationName);
        StartCoroutine (ChangeLiquidLevelBy (liquidAnimator_bottle, -0.05f, 0.5f));
        yield return StartCoroutine (ChangeLiquidLevelBy (liquidAnimator_dropper, 0.3f, 0.5f));

        Utilities.PlayAnimation(anim_dropper, str_dropperAnimationName, 1f);
        yield return new WaitForSeconds (_dropperAnimationLength);

		// Started by method name, so CancelInvoke with the same names below stops exactly these
		// repeats.
		InvokeRepeating ("ChangeDropperLiquidLevelInstantly", 0f, 0.25f);
		InvokeRepeating ("IncrementReactionTestTubeLiquidLevelInstantly", 1f, 0.25f);

		yield return new WaitForSeconds (1f);
		StartCoroutine (ChangeLiquidMaterialColor (mr_liquidInReactionTestTube, col_finalLiquidInTestTube, 2f));
		StartCoroutine (ChangeLiquidMaterialFade (mr_liquidInReactionTestTube, finalFadeOfLiquidInTestTube, 2f));

		yield return new WaitForSeconds (3f);
        CancelInvoke("ChangeDropperLiquidLevelInstantly");
        Utilities.PlayAnimationInReverse(anim_dropper, str_dropperAnimationName, -1f);

        // Additional 1 sec between the reverse animation of the dropper and stopping the thistle drop effect
		yield return new WaitForSeconds (1f);
		CancelInvoke ("IncrementReactionTestTubeLiquidLevelInstantly");
		ps_smoke.Play ();
		StartCoroutine(ChangeTransformScale(tr_solute, vec_finalScaleOfSolute, 5f, true));
        ps_briskEffervesence.Play();

        yield return new WaitForSeconds(_dropperAnimationLength + 5f);
        ps_smokeInDeliveryTube.Play(true);
		// These delays count from here. Outlet smoke starts at +12.1 s, effervescence stops at +24
		// s, and the remaining effects stop at +30 s.
		Invoke ("PlaySmokeOutOfDeliveryTube", 12.1f);
		Invoke ("StopReaction", 24f);
		Invoke ("StopSmokesAndBubbles", 30f);

		// Wait for the solute to disappear
		yield return new WaitForSeconds (5f);
		go_labelRefForSodiumEthanoate.SetActive (true);
		go_labelRefForCO2Gas.SetActive (true);

		EnableButton (str_testForCO2Button);
		timeAtWhichGasStartedForming = Time.time;
    }

	/// <summary>
	/// Skipped if the lime-water tube already sits at the delivery tube, because TestForCO2 stops
	/// this smoke when it takes the tube.
	/// </summary>
	private void PlaySmokeOutOfDeliveryTube ()
	{
		if (!isTestTubeHolded)
		{
			ps_smokeOutOfDeliveryTube.Play ();
		}
	}

	/// <summary>
	/// Sets the flag so that a CO2 test run after this point skips bubbling and the milky change.
	/// </summary>
	private void StopReaction ()
	{
		isReactionFinished = true;
		ps_briskEffervesence.Stop ();
	}

	private void StopSmokesAndBubbles ()
	{
		ps_smoke.Stop ();
		ps_smokeInDeliveryTube.Stop (true);
		ps_smokeOutOfDeliveryTube.Stop ();
		ps_waterBubbles.Stop ();
	}

	/// <summary>
	/// Moves the level relative to its current value. The normalized time grows by deltaTime over
	/// the duration, and Mathf.Lerp clamps it to 1, so the last frame lands exactly on the end
	/// value. For example, 0.6 minus 0.05 over 0.5 s ends at 0.55.
	/// </summary>
	private IEnumerator ChangeLiquidLevelBy (LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _timeToChange)
	{
		float _startLevel = _liquidAnimator.level;
		float _endLevel = _startLevel + _changeBy;
		float _normalizedTimeLapse = 0f;

		while (_normalizedTimeLapse < 1f)
		{
			_normalizedTimeLapse += Time.deltaTime / _timeToChange;
			_liquidAnimator.level = Mathf.Lerp (_startLevel, _endLevel, _normalizedTimeLapse);

			yield return true;
		}
	}

	/// <summary>
	/// One drop: lowers the dropper by 0.01875 and plays a single drop burst.
	/// </summary>
	private void ChangeDropperLiquidLevelInstantly ()
	{
		liquidAnimator_dropper.level -= 0.3f / ( float )numberOfDrops;
		ps_dropperDrop.Play ();
	}

	private void IncrementReactionTestTubeLiquidLevelInstantly ()
	{
		ps_thistleDrop.Play ();

		liquidAnimator_reactionTestTube.level += (0.2f / numberOfDrops);
	}

	/// <summary>
	/// Same lerp pattern as the liquid level. After the final scale is reached, the object is
	/// deactivated if the flag is set and otherwise left active.
	/// </summary>
	private IEnumerator ChangeTransformScale(Transform _tr, Vector3 _finalScale, float _timeToChange, 
		bool _shouldbeDisabled = false)
	{
		Vector3 _startScale = _tr.localScale;
		float _normalizedTimeLapse = 0f;

		while (_normalizedTimeLapse < 1f)
		{
			_normalizedTimeLapse += Time.deltaTime / _timeToChange;
			_tr.localScale = Vector3.Lerp (_startScale, _finalScale, _normalizedTimeLapse);

			yield return true;
		}

		_tr.gameObject.SetActive (!_shouldbeDisabled);
	}

	private void OnTestForCO2 ()
	{
		DisableButton (str_testForCO2Button);
		// Started by name. It is still a coroutine of this component, so Reset's StopAllCoroutines
		// ends it.
		StartCoroutine ("TestForCO2");
	}

	/// <summary>
	/// Marks the tube as held 0.5 s into its animation. After the full animation, it returns early
	/// if the reaction has ended. Otherwise it pads the wait until gas has run 5 s. For example,
	/// 3.2 s elapsed gives 1.8 s more, and 7 s gives none. Then it bubbles and turns the lime water
	/// over 20 s, swaps the labels, and reverses the animation 5 s later.
	/// </summary>
	private IEnumerator TestForCO2 ()
	{
		float _testTubeAnimationLength = Utilities.GetAnimationLength(anim_testTube, str_testForCO2);  
		Utilities.PlayAnimation(anim_testTube, str_testForCO2, 1f);
		yield return new WaitForSeconds(0.5f);
		isTestTubeHolded = true;
		ps_smokeOutOfDeliveryTube.Stop ();
        yield return new WaitForSeconds(_testTubeAnimationLength - 0.5f);


		// Nothing more happens once the reaction (smoke/bubble formation) is finished
		if (isReactionFinished)
		{
			yield break;
		}

		// Wait till 5s get completed since gas or smoke started formiing
		float _timeToWaitForBubbleFormation = Time.time - timeAtWhichGasStartedForming;
		if (_timeToWaitForBubbleFormation > 5f)
		{
			_timeToWaitForBubbleFormation = 0f;
		}
		else
		{
			_timeToWaitForBubbleFormation = 5f - _timeToWaitForBubbleFormation;
		}
		yield return new WaitForSeconds (_timeToWaitForBubbleFormation);


        ps_waterBubbles.Play ();
		StartCoroutine (ChangeLiquidMaterialColor (mr_liquidInTestTube, col_finalLime, 20f));
		yield return StartCoroutine(ChangeLiquidMaterialFade (mr_liquidInTestTube, finalFadeOfLime, 20f));
		ps_smoke.Stop ();
		ps_smokeInDeliveryTube.Stop (true);
		ps_waterBubbles.Stop ();

		go_labelRefForLimeWater.SetActive (false);
		go_labelRefForLimeWaterTurnedMilky.SetActive (true);

		yield return new WaitForSeconds(5f);
        Utilities.PlayAnimationInReverse(anim_testTube, str_testForCO2, -1f);

    }

	/// <summary>
	/// Writes both _SColor and the main color each frame. Because it edits sharedMaterial, every
	/// renderer using that material changes too.
	/// </summary>
	private IEnumerator ChangeLiquidMaterialColor (MeshRenderer _mr, Color32 _finalColor, float _timeToChange)
	{
		Color32 _startColor = _mr.sharedMaterial.color;
		float _normalizedTimeLapse = 0f;

		while (_normalizedTimeLapse < 1f)
		{
			_normalizedTimeLapse += Time.deltaTime / _timeToChange;
			Color32 _tempColor = Color32.Lerp (_startColor, _finalColor, _normalizedTimeLapse);

			_mr.sharedMaterial.SetColor (sColor, _tempColor);
			_mr.sharedMaterial.color = _tempColor;

			yield return true;
		}
	}

	/// <summary>
	/// Reads its start value from _VolumeFade only, but writes the same value to both fade
	/// properties.
	/// </summary>
	private IEnumerator ChangeLiquidMaterialFade (MeshRenderer _mr, float _finalFade, float _timeToChange)
	{
		float _startFade = _mr.sharedMaterial.GetFloat (volumeFade);
		float _normalizedTimeLapse = 0f;

		while (_normalizedTimeLapse < 1f)
		{
			_normalizedTimeLapse += Time.deltaTime / _timeToChange;
			float _tempFade = Mathf.Lerp (_startFade, _finalFade, _normalizedTimeLapse);

			_mr.sharedMaterial.SetFloat (volumeFade, _tempFade);
			_mr.sharedMaterial.SetFloat (surfaceFade, _tempFade);

			yield return true;
		}
	}

	/// <summary>
	/// The key must be one of the four registered in CreateUI.
	/// </summary>
	private void EnableButton (string _buttonKey)
	{
		parameterData.worldSpaceButton [_buttonKey].Enable ();
	}

	private void DisableButton (string _buttonKey)
	{
		parameterData.worldSpaceButton [_buttonKey].Disable ();
	}

	#endregion
}
