/*
 * Runs an interactive lab scene. Acid is dropped from a reagent bottle's dropper onto zinc
 * granules in a test tube, the gas is led through a delivery tube, and the gas is tested with a
 * match. Start gathers scene objects by fixed child indices, builds four world-space buttons on
 * one UI tab, and subscribes to UIManager.OnParametersChange, whose string argument
 * OnParameterChange routes to the pour, test, pop and reset handlers. Each handler disables its
 * own button and starts a timed coroutine that enables a later step's button when it ends. Four
 * bool flags tell the overlapping coroutines which steps have already happened.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PelmeLix;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO100203_AcidsReactWithMetal : MonoBehaviour {

	[SerializeField] private Transform tr_cameraTarget;
	[SerializeField] private Transform tr_cameraLocation;
	/// <summary>
	/// Roots of each apparatus; the Get*References methods read their children by fixed index, so
	/// reordering or inserting children in the scene changes what those lookups return.
	/// </summary>
	[Space (20), SerializeField] private Transform tr_reagentBottleSetup;
	[SerializeField] private Transform tr_testTubeSetup;
	[SerializeField] private Transform tr_deliveryTubeSetup;
	[SerializeField] private Transform tr_matchStickSetup;

	[Header ("Label objects"), SerializeField] private GameObject go_zincGranulesLabel;
	[SerializeField] private GameObject go_zincSulphateLabel;
	[SerializeField] private GameObject go_h2GasLabel;

	/// <summary>
	/// Filled by CreateUI and holds the buttons under the same strings they were created with, so
	/// nothing may enable or disable a button before CreateUI has run.
	/// </summary>
	private ParameterData parameterData;

	private Transform tr_dropper;
	private LiquidVolumeAnimator liquid_dropper;
	private LiquidVolumeAnimator liquid_bottle;
	private Animation anim_pourH2So4;
	private ParticleSystem ps_drop;

	private Transform tr_zincGranules;
	private LiquidVolumeAnimator liquid_testTube;
	private ParticleSystem ps_brisk;
	private ParticleSystem ps_smokeInTestTube;
	private ParticleSystem.MainModule psMain_smokeTestTube;

	private Animation anim_placeDeliveryTube;
	private ParticleSystem ps_smoke;
	private ParticleSystem ps_foam;

	private Transform tr_matchStick;
	private Animation anim_matchStickTest;
	private MeshRenderer mr_matchStickHead;
	private ParticleSystem ps_flameEffect;
	private ParticleSystem ps_fireEmbers;
	private ParticleSystem ps_flames;
	private ParticleSystem ps_smokeEffect;
	private AudioSource as_pop;

	/// <summary>
	/// Shared between coroutines that run at the same time: ReactionFinished reads isTestClicked
	/// and isPopClicked to decide whether to hand over to reset, while PlaceDeliveryTube and Pop
	/// read isReactionFinished and isH2GasGone to pick their branch.
	/// </summary>
	private bool isReactionFinished = false;
	private bool isTestClicked = false;
	private bool isH2GasGone = false;
	private bool isPopClicked = false;

	/// <summary>
	/// The first group are button names and the values OnParameterChange compares against; the
	/// second group are clip names looked up on the Animation components, so they must match those
	/// clips exactly.
	/// </summary>
	private string
		str_simulation = "simulation",
		str_pour = "pour",
		str_test = "test",
		str_pop = "pop",
		str_reset = "reset",

		str_pourH2So4 = "GARNOVO100203_PourH2So4",
		str_placeDeliveryTube = "GARNOVO100203_PlaceDeliveryTube",
		str_matchStickTest = "GARNOVO100203_MatchStickTest",
		str_matchStickReset = "GARNOVO100203_MatchStickReset";

	#region InitialSetup

	/// <summary>
	/// Order matters: objects must be found before buttons are anchored to them, and
	/// SetInitialParameters needs the parameterData that CreateUI fetches.
	/// </summary>
	void Start () {
		GetReferences ();
		CreateUI ();
		SetInitialParameters ();
		SubscribeEvents ();
	}

	private void GetReferences () {
		GetDropperReferences ();
		GetTestTubeReferences ();
		GeDeliveryTubeReferences ();
		GetMatchStickReferences ();

		as_pop = GetComponent<AudioSource> ();
	}

	private void GetDropperReferences () {
		liquid_bottle = tr_reagentBottleSetup.GetChild (0).GetChild (1).GetComponent<LiquidVolumeAnimator> ();

		tr_dropper = tr_reagentBottleSetup.GetChild (0).GetChild (2);
		anim_pourH2So4 = tr_dropper.GetComponent<Animation> ();
		liquid_dropper = tr_dropper.GetChild (2).GetComponent<LiquidVolumeAnimator> ();
		ps_drop = tr_dropper.GetChild (3).GetComponent<ParticleSystem> ();
	}

	private void GetTestTubeReferences () {
		liquid_testTube = tr_testTubeSetup.GetChild (1).GetComponent<LiquidVolumeAnimator> ();
		tr_zincGranules = tr_testTubeSetup.GetChild (2);
		ps_brisk = tr_testTubeSetup.GetChild (3).GetComponent<ParticleSystem> ();
		ps_smokeInTestTube = tr_testTubeSetup.GetChild (4).GetComponent<ParticleSystem> ();
		// MainModule is a struct view onto the particle system; writes through this cached copy
		// still change the system, which PlaceDeliveryTube relies on.
		psMain_smokeTestTube = ps_smokeInTestTube.main;
	}

	private void GeDeliveryTubeReferences () {
		anim_placeDeliveryTube = tr_deliveryTubeSetup.GetComponent<Animation> ();
		ps_smoke = tr_deliveryTubeSetup.GetChild (2).GetComponent<ParticleSystem> ();
		ps_foam = tr_deliveryTubeSetup.GetChild (3).GetComponent<ParticleSystem> ();
	}

	private void GetMatchStickReferences () {
		anim_matchStickTest = tr_matchStickSetup.GetChild (0).GetComponent<Animation> ();
		tr_matchStick = tr_matchStickSetup.GetChild (0).GetChild (1);
		mr_matchStickHead = tr_matchStick.GetChild (0).GetComponent<MeshRenderer> ();
		ps_smokeEffect = tr_matchStick.GetChild (1).GetComponent<ParticleSystem> ();
		ps_flames = tr_matchStick.GetChild (2).GetComponent<ParticleSystem> ();
		ps_flameEffect = tr_matchStick.GetChild (3).GetComponent<ParticleSystem> ();
		ps_fireEmbers = tr_matchStick.GetChild (5).GetComponent<ParticleSystem> ();
	}

	/// <summary>
	/// UIManager.OnParametersChange is reached through the class, so without this the handler of an
	/// instance destroyed by a scene reload would stay subscribed.
	/// </summary>
	private void OnDestroy () {
		UnsubscribeEvents ();
	}

	private void CreateUI () {
		UIManager.AddTab (str_simulation);
		UIManager.AddWorldSpaceButton (str_simulation, str_pour, tr_reagentBottleSetup, new Vector3 (0.0f, 1.2f, 0.0f));
		UIManager.AddWorldSpaceButton (str_simulation, str_test, tr_deliveryTubeSetup, new Vector3 (0.0f, 1.2f, 0.0f));
		UIManager.AddWorldSpaceButton (str_simulation, str_pop, tr_matchStickSetup, new Vector3 (0.3f, 0.2f, 0.0f));
		// The reset button has no anchor transform, only an offset.
		UIManager.AddWorldSpaceButton (str_simulation, str_reset, new Vector3 (3.0f, 0.0f, 0.0f));
		parameterData = UIManager.GetParameterData ();
	}

	private void SetInitialParameters () {
		// Only pour starts enabled; each later button is enabled by the step before it.
		DisableButton (str_test);
		DisableButton (str_pop);
		DisableButton (str_reset);
		go_zincSulphateLabel.SetActive (false);
		go_h2GasLabel.SetActive (false);
	}

	private void DisableButton (string _button) {
		parameterData.worldSpaceButton [_button].Disable ();
	}

	private void SubscribeEvents () {
		UIManager.OnParametersChange += OnParameterChange;
	}

	private void UnsubscribeEvents () {
		UIManager.OnParametersChange -= OnParameterChange;
	}

	#endregion

	/// <summary>
	/// Strings other than these four are ignored.
	/// </summary>
	private void OnParameterChange (string _parameter) {
		if (_parameter == str_pour) {
			OnPour ();
		} else if (_parameter == str_test) {
			OnTest ();
		} else if (_parameter == str_pop) {
			OnPop ();
		} else if (_parameter == str_reset) {
			OnReset ();
		}
	}

	#region Pour

	private void OnPour () {
		DisableButton (str_pour);
		StartCoroutine (PourH2So4 ());
	}

	void EnableButton (string _button) {
		parameterData.worldSpaceButton [_button].Enable ();
	}

	/// <summary>
	/// The bottle loses 0.1 and the dropper gains 0.8 over 0.5 s, then the pour clip runs 1.336 s
	/// and is paused mid-clip while drops fall. DropH2So4 fires at t = 0, 0.2, … until it is
	/// cancelled at 3.15 s, about 16 calls of 0.05 each, which removes roughly the 0.8 just added.
	/// The test-tube fill starts 0.2 s later and stops 0.2 s after the drops, so it also gets about
	/// 16 steps of 0.02, roughly 0.32.
	/// </summary>
	IEnumerator PourH2So4 () {
		Utilities.ChangeLiquidLevel (liquid_bottle, liquid_bottle.level - 0.1f, 0.5f);
		Utilities.ChangeLiquidLevel (liquid_dropper, liquid_dropper.level + 0.8f, 0.5f);

		yield return new WaitForSeconds (0.5f);

		anim_pourH2So4.Play ();
		yield return new WaitForSeconds (1.336f);

		Utilities.PauseAnimation (anim_pourH2So4, str_pourH2So4);
		InvokeRepeating ("DropH2So4", 0.0f, 0.2f);

		yield return new WaitForSeconds (0.2f);

		InvokeRepeating ("IncreaseLevelInTestTube", 0.0f, 0.2f);

		yield return new WaitForSeconds (2.95f);

		CancelInvoke ("DropH2So4");

		yield return new WaitForSeconds (0.2f);
		CancelInvoke ("IncreaseLevelInTestTube");

		// The clip resumes from where it was paused; only then do the reaction and the test button
		// start.
		Utilities.ResumeAnimation (anim_pourH2So4, str_pourH2So4);

		StartReaction ();

		EnableButton (str_test);
	}

	void DropH2So4 () {
		ps_drop.Play ();
		liquid_dropper.level -= 0.05f;
	}

	void IncreaseLevelInTestTube () {
		liquid_testTube.level += 0.02f;
	}

	/// <summary>
	/// Over 5 s the zinc is scaled to zero while bubbles and smoke play in the tube.
	/// </summary>
	private void StartReaction () {
		Utilities.ScaleObject (tr_zincGranules, new Vector3 (0.0f, 0.0f, 0.0f), 5.0f);
		ps_brisk.Play ();
		ps_smokeInTestTube.Play ();
		StartCoroutine ("ReactionFinished");
	}

	/// <summary>
	/// Timeline from reaction start: label swap and tip 1 at 2 s; at 32 s the reaction ends, and if
	/// the tube was never placed, reset replaces test. The delivery-tube smoke and its three child
	/// systems are stopped in stages, then the foam about 10 s later. After a further 10 s, if pop
	/// was never clicked, the gas counts as gone and reset replaces pop.
	/// </summary>
	IEnumerator ReactionFinished () {
		yield return new WaitForSeconds (2.0f);

		go_zincGranulesLabel.SetActive (false);
		go_zincSulphateLabel.SetActive (true);

		UIManager.ShowTip (1);

		yield return new WaitForSeconds (30.0f);

		isReactionFinished = true;

		ps_brisk.Stop ();
		ps_smokeInTestTube.Stop ();

		if (!isTestClicked) {
			DisableButton (str_test);
			EnableButton (str_reset);
		}

		ps_smoke.Stop (false);

		yield return new WaitForSeconds (1.65f);

		ps_smoke.transform.GetChild (0).GetComponent<ParticleSystem> ().Stop (false);

		yield return new WaitForSeconds (1.1f);

		ps_smoke.transform.GetChild (1).GetComponent<ParticleSystem> ().Stop (false);

		go_h2GasLabel.SetActive (false);

		yield return new WaitForSeconds (7.0f);

		ps_smoke.transform.GetChild (2).GetComponent<ParticleSystem> ().Stop (false);

		yield return new WaitForSeconds (0.25f);

		ps_foam.Stop ();

		yield return new WaitForSeconds (10.0f);

		if (!isPopClicked) {
			isH2GasGone = true;
			DisableButton (str_pop);
			EnableButton (str_reset);
		}
	}

	#endregion

	#region Test

	void OnTest () {
		isTestClicked = true;
		DisableButton (str_test);
		StartCoroutine (PlaceDeliveryTube ());

	}

	/// <summary>
	/// The clip length is read first so the wait matches the clip. If the reaction has already
	/// ended by then, no gas flows and the coroutine stops without enabling pop. Otherwise gas
	/// smoke and its label appear, foam starts at 10 s, tip 2 shows at 16.3 s and pop is enabled at
	/// 19.3 s after placement.
	/// </summary>
	IEnumerator PlaceDeliveryTube () {
		float _placeDeliveryTubeLength = Utilities.GetAnimationLength (anim_placeDeliveryTube, str_placeDeliveryTube);

		anim_placeDeliveryTube.Play ();
		yield return new WaitForSeconds (_placeDeliveryTubeLength);

		// Shortens the in-tube smoke to a fixed 2.5 s lifetime once the tube is in place.
		psMain_smokeTestTube.startLifetime = new ParticleSystem.MinMaxCurve (2.5f);

		if (!isReactionFinished) {
			ps_smoke.Play ();
		} else {
			yield break;
		}

		go_h2GasLabel.SetActive (true);

		yield return new WaitForSeconds (10.0f);

		ps_foam.Play ();

		yield return new WaitForSeconds (6.3f);

		UIManager.ShowTip (2);

		yield return new WaitForSeconds (3);

		EnableButton (str_pop);
	}

	#endregion

	#region Pop

	private void OnPop () {
		isPopClicked = true;
		DisableButton (str_pop);
		StartCoroutine (Pop ());
	}

	/// <summary>
	/// After the match clip the head turns black. If isH2GasGone is set, only the flame is put out
	/// 2 s later; otherwise PlayPop runs, tip 3 shows after 1 s, and reset is enabled once the
	/// reset clip has finished.
	/// </summary>
	IEnumerator Pop () {
		float _matchStickTest = Utilities.GetAnimationLength (anim_matchStickTest, str_matchStickTest);

		anim_matchStickTest.Play ();
		yield return new WaitForSeconds (_matchStickTest);
		mr_matchStickHead.material.color = new Color (0.0f, 0.0f, 0.0f, 1.0f);

		if (isH2GasGone) {
			StartCoroutine (StopMatchStickFlame ());
			yield break;
		}

		PlayPop ();

		yield return new WaitForSeconds (1.0f);

		UIManager.ShowTip (3);

		Utilities.PlayAnimation (anim_matchStickTest, str_matchStickReset);

		yield return new WaitForSeconds (Utilities.GetAnimationLength (anim_matchStickTest, str_matchStickReset));

		EnableButton (str_reset);
	}

	IEnumerator StopMatchStickFlame () {
		yield return new WaitForSeconds (2.0f);

		ps_flameEffect.Stop ();

		Utilities.PlayAnimation (anim_matchStickTest, str_matchStickReset);

		EnableButton (str_reset);
	}

	/// <summary>
	/// The burst: smoke and flames play, the steady flame object is hidden, foam and embers stop,
	/// and the pop sound plays from the AudioSource on this object.
	/// </summary>
	void PlayPop () {
		ps_smokeEffect.Play ();
		ps_flames.Play ();
		ps_flameEffect.gameObject.SetActive (false);
		StopParticleSystem (ps_foam);
		ps_fireEmbers.Stop ();
		as_pop.Play ();
	}

	#endregion

	#region Reset

	/// <summary>
	/// Reloading is the whole reset: flags and levels come back from the scene with a new instance,
	/// and this one unsubscribes in OnDestroy.
	/// </summary>
	private void OnReset () {
		Utilities.ReloadScene ();
	}

	/// <summary>
	/// Stop(true) also stops child systems; the GameObject is then switched off and back on.
	/// </summary>
	void StopParticleSystem (ParticleSystem _ps) {
		_ps.Stop (true);
		_ps.gameObject.SetActive (false);
		_ps.gameObject.SetActive (true);
	}

	#endregion

}
