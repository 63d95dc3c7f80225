/*
 * Simulates a pH test on five kinds of water. A toggle group picks the water, and a world-space
 * pour button runs the test. On a new choice, any running sequence is stopped and the camera
 * moves. About 0.1 s later the chosen index is read, the dropper, watch glass, pH arrow and label
 * are reset, and the pour button is enabled again. Pouring disables the button and runs a
 * coroutine timeline: the dropper fills, both animations play, drops fall, and the watch glass
 * liquid blends to the chosen water's final colour. currentSolution indexes the parallel per-water
 * arrays, which follow the order of ls_typesOfWater.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO101603_pHTestOfTheWater : MonoBehaviour
{
	#region PRIVATE_VARIABLES
	[SerializeField]  Transform tr_cameraTarget, tr_cameraLocation;
	[Header("World space buttons")]
	[SerializeField]  Transform tr_followTargetForPourButton;
	[SerializeField]  Vector3 vec_buttonOffset;
	[Header("Dropper")]
	[SerializeField]  Transform tr_reagentBottle;
	[Header("Watch glass")]
	[SerializeField]  Transform tr_watchGlass;
	[Header("pH Indicator")]
	[SerializeField]  Transform tr_pHArrow;
	[SerializeField]  TextMesh tm_pHNumber;
	[Header("Colors")]
	[SerializeField]  Color32[] col_initialWaters;
	[SerializeField]  Color32[] col_waters;
	[Header("Solution labels")]
	[SerializeField]  GameObject[] go_solutionLabels;

	string str_phTest = "phTest";
	string str_typeOfWater = "typeOfWater";
	string str_pour = "pour";

	/// <summary>
	/// The position in this list is the toggle's selected index, which becomes currentSolution.
	/// </summary>
	System.Collections.Generic.List<string> ls_typesOfWater = new System.Collections.Generic.List<string> () 
		{ "pond", "river", "lake", "sea", "tap"};
	
	ParameterData parameterData;

	Transform tr_dropper;
	LiquidVolumeAnimator liquidAnimator_bottle;
	LiquidVolumeAnimator liquidAnimator_dropper;
	Animation anim_dropper;
	ParticleSystem ps_drop;
	Vector3 vec_dropperPosition;
	string str_dropperAnimation = "GARNOVO101603_DropperPour";

	Animation anim_watchGlass;
	MeshRenderer mr_solution;
	ParticleSystem ps_dropImpact;
	Vector3 vec_watchGlassPosition;
	Color32 col_finalWater;
	string str_watchGlassAnimation = "GARNOVO101603_WatchGlassShake";

	string sColor = "_SColor";

	/// <summary>
	/// Arrow z positions and displayed pH values for each water, in toggle order. For example,
	/// index 3 ("sea") puts the arrow at z -0.09 and shows 8.5.
	/// </summary>
	float[] pHArrowPositions = {-0.053f, -0.037f, -0.053f, -0.09f, -0.037f};
	float[] pHNumbers = {7.8f, 7.5f, 7.8f, 8.5f, 7.5f };

	/// <summary>
	/// This starts at 0, so before any selection the first label and first colours are used.
	/// SetInitialParameters also sets col_finalWater from col_waters[0].
	/// </summary>
	short currentSolution;

	Vector3 vec_initialPositionOfPhArrow;
	#endregion PRIVATE_VARIABLES

	#region UNITY_CALLBACKS
	void Start ()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
		// The colour is set on sharedMaterial, which every renderer using that material shares. It
		// is put back to the first starting colour here.
		mr_solution.sharedMaterial.color = col_initialWaters[0];
	}
	#endregion UNITY_CALLBACKS

	#region PRIVATE_FUNCTIONS

	void GetReferences()
	{
        // Parts are found by child index: the bottle's child 1 is its liquid and child 2 is the
        // dropper. The dropper's children 2 and 3 are its liquid and drop particles. Reordering
        // these children breaks the lookups.
        liquidAnimator_bottle = tr_reagentBottle.GetChild (1).GetComponent <LiquidVolumeAnimator> ();
		tr_dropper = tr_reagentBottle.GetChild (2);
		anim_dropper = tr_dropper.GetComponent <Animation> ();
		liquidAnimator_dropper = tr_dropper.GetChild (2).GetComponent <LiquidVolumeAnimator> ();
		ps_drop = tr_dropper.GetChild (3).GetComponent <ParticleSystem> ();
	
		anim_watchGlass = tr_watchGlass.GetComponent <Animation> ();
		mr_solution = tr_watchGlass.GetChild (1).GetComponent <MeshRenderer> ();
		ps_dropImpact = tr_watchGlass.GetChild (2).GetComponent <ParticleSystem> ();
	}

	void CreateUI() 
	{
		UIManager.AddTab (str_phTest);

		UIManager.AddToggleGroup (str_phTest, str_typeOfWater, ls_typesOfWater);

		UIManager.AddWorldSpaceButton (str_phTest, str_pour, tr_followTargetForPourButton, vec_buttonOffset);

		parameterData = UIManager.GetParameterData ();
	}
		
	void SetInitialParameters()
	{
		// These local positions are saved before any animation moves the objects, so ResetDropper
		// and ResetWatchGlass can put them back.
		vec_dropperPosition = tr_dropper.localPosition;
		vec_watchGlassPosition = tr_watchGlass.localPosition;
		col_finalWater = col_waters [0];
		vec_initialPositionOfPhArrow = tr_pHArrow.localPosition;
	}

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}

	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}

	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_typeOfWater)
		{
			BeforeChangingSolution ();
		}

		if (_parameter == str_pour)
		{
			OnPour ();
		}
	}

	/// <summary>
	/// CancelInvoke stops the repeating drip calls and any pending ChangeSolution.
	/// StopAllCoroutines ends Pour and any level or colour blend. The label hidden here belongs to
	/// the previous choice, because currentSolution is updated only later, in ChangeSolution.
	/// </summary>
	void BeforeChangingSolution()
	{
		CancelInvoke ();
		StopAllCoroutines ();
		StopAllParticleSystems ();
		StopAllAnimations ();
		DisableSolutionLabel ();
		CameraManager.ChangeCameraWindow (tr_cameraLocation, tr_cameraTarget, 0.2f, true);

		// ChangeSolution is invoked by name 0.1 s later.
		Invoke ("ChangeSolution", 0.1f);
	}

	void StopAllParticleSystems()
	{
		ps_drop.Stop ();
		ps_dropImpact.Stop ();
	}

	void StopAllAnimations()
	{
		anim_dropper.Stop (str_dropperAnimation);
		anim_watchGlass.Stop (str_watchGlassAnimation);
	}

	void ChangeSolution()
	{
		// The selected toggle index, cast to short, indexes every per-water array from here on.
		currentSolution = (short) parameterData.toggleGroup [str_typeOfWater].selected;
		col_finalWater = col_waters [currentSolution];

		ResetDropper ();
		ResetWatchGlass ();
		SetPhNumber ();
		EnableButton ();
		EnableSolutionLabel ();
	}

	void ResetDropper()
	{
		tr_dropper.localPosition = vec_dropperPosition;
		liquidAnimator_dropper.level = 0f;
	}

	void ResetWatchGlass()
	{
		tr_watchGlass.localPosition = vec_watchGlassPosition;
		// Puts back this water's starting colour, so the next pour blends from it to
		// col_finalWater.
		mr_solution.sharedMaterial.color = col_initialWaters [currentSolution];
	}

	void SetPhNumber()
	{
		// Keeps the arrow's original x and y and replaces only z. For example, index 1 ("river")
		// sets z to -0.037 and shows "7.5". The "0.0" format always prints one decimal place.
		Vector3 _tempVector = vec_initialPositionOfPhArrow;
		_tempVector.z = pHArrowPositions [currentSolution];
		tr_pHArrow.localPosition = _tempVector;
		
		tm_pHNumber.text = (pHNumbers [currentSolution]).ToString ("0.0");
	}

	/// <summary>
	/// The button is enabled again only by ChangeSolution, so each water choice allows one pour.
	/// </summary>
	void OnPour()
	{
		DisbleButton ();
		StartCoroutine (Pour ());
	}

	/// <summary>
	/// The bottle level drops by 0.01 while the dropper rises by 0.1, both over 0.5 s. Only the
	/// dropper coroutine is waited on. After the dropper animation's length, a drop falls right
	/// away and then every 1 s, with an impact 0.15 s after each drop. The drips are cancelled
	/// about 1.8 s later, so two drops fall (0.1 → 0.0 dropper level). Before that, the colour
	/// blend starts 1 s in and runs for 1 s. After one more second, the dropper animation plays in
	/// reverse.
	/// </summary>
	IEnumerator Pour()
	{
		StartCoroutine (ChangeLiquidLevelBy (liquidAnimator_bottle, -0.01f, 0.5f));

		yield return StartCoroutine (ChangeLiquidLevelBy (liquidAnimator_dropper, 0.1f, 0.5f));
		
		// The clip length is read before playback so the wait below matches the dropper animation.
		float _animLength = anim_dropper [str_dropperAnimation].length;

		Utilities.PlayAnimation (anim_dropper, str_dropperAnimation, 1f);

		Utilities.PlayAnimation (anim_watchGlass, str_watchGlassAnimation, 1f);

		yield return new WaitForSeconds (_animLength);

		InvokeRepeating ("ChangeDropperLiquidLevelInstantly", 0f, 1f);
		InvokeRepeating ("ShowDropImpact", 0.15f, 1f);

		yield return new WaitForSeconds (1f);

		StartCoroutine (ChangeMaterialColor(mr_solution, col_finalWater, 1f ));
		yield return new WaitForSeconds (0.8f);

		CancelInvoke ("ChangeDropperLiquidLevelInstantly");
		CancelInvoke ("ShowDropImpact");

		yield return new WaitForSeconds (1f);

		Utilities.PlayAnimationInReverse (anim_dropper, str_dropperAnimation, -1f);
	}

	/// <summary>
	/// The change is relative to the level at the start of the call. Each frame adds deltaTime /
	/// _timeToChange to t. Mathf.Lerp clamps t to 1, so the last frame lands exactly on the end
	/// level even if t overshoots. At 60 fps a 0.5 s change takes about 30 frames.
	/// </summary>
	IEnumerator ChangeLiquidLevelBy(LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _timeToChange)
	{
		float _startLevel = _liquidAnimator.level;
		float _endLevel = _startLevel + _changeBy;
		float _normalizedTimeLapse = 0;

		while(_normalizedTimeLapse < 1f)
		{
			_normalizedTimeLapse += Time.deltaTime / _timeToChange;
			_liquidAnimator.level = Mathf.Lerp (_startLevel, _endLevel, _normalizedTimeLapse);
			// Yielding any ordinary value resumes the coroutine on the next frame.
			yield return true;
		}
	}

	void ChangeDropperLiquidLevelInstantly()
	{
		liquidAnimator_dropper.level -= 0.05f;
		ps_drop.Play ();
	}

	void ShowDropImpact()
	{
		ps_dropImpact.Play ();
	}

	/// <summary>
	/// The start colour is read from the material when the call begins. Color32.Lerp clamps t, so
	/// the final frame sets exactly _finalColor.
	/// </summary>
	IEnumerator ChangeMaterialColor(MeshRenderer _mr, Color32 _finalColor, float _timeToChange)
	{
		Color32 _startColor = _mr.sharedMaterial.color;
		float _normalizedTimeLapse = 0;

		while (_normalizedTimeLapse < 1f)
		{
			_normalizedTimeLapse += Time.deltaTime / _timeToChange;
			Color32 _tempColor = Color32.Lerp (_startColor, _finalColor, _normalizedTimeLapse);
			_mr.sharedMaterial.color = _tempColor;
			yield return true;
		}
	}

	void DisbleButton()
	{
		// The key must match the name given to AddWorldSpaceButton in CreateUI.
		parameterData.worldSpaceButton [str_pour].Disable ();
	}

	void EnableButton()
	{
		parameterData.worldSpaceButton [str_pour].Enable ();
	}

	void DisableSolutionLabel()
	{
		go_solutionLabels [currentSolution].SetActive (false);
	}

	void EnableSolutionLabel()
	{
		go_solutionLabels [currentSolution].SetActive (true);
	}
	#endregion PRIVATE_FUNCTIONS
}
