/*
 * Drives a step-by-step simulation in which two liquids chosen from toggle groups are poured into
 * a beaker, then poured into a funnel where they form two layers, and finally drained so each
 * layer ends in its own vessel. Start collects child components by fixed hierarchy index,
 * registers the UI, applies the initial toggle choices and then listens for UI parameter events.
 * OnParameterChange routes each event key to a handler. Each button handler hides its own button
 * and starts a coroutine that enables the next button only when its timed sequence ends, so mix,
 * pour, separate and reset can only run in that order. Colours and fades are copied from the
 * per-choice materials onto the shader properties of the vessel renderers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GARNOVO090206_SeparationOfTwoImmiscibleLiquids : MonoBehaviour
{

	#region Variables

	[Header("Camera")]
	[SerializeField]
	Transform tr_cameraLocatioZoomIn;
	[SerializeField]
	Transform tr_cameraTargetZoomIn;

	[Header("Solution 1")]
	[SerializeField]
	Transform tr_solution1Setup;
	[SerializeField]
	Material[] mat_solution1;

	[Header("Solution 2")]
	[SerializeField]
	Transform tr_solution2Setup;
	[SerializeField]
	Material[] mat_solution2;

	[Header("Beaker")]
	[SerializeField]
	Transform tr_beakerSetup;

	[Header("Funnel")]
	[SerializeField]
	Transform tr_funnelSetup;

	// GENERAL
	string str_simulation = "simulation";
	string str_solution1 = "solution1";
	string str_solution2 = "solution2";
	string str_reset = "reset";
	/// <summary>
	/// Options for the two toggle groups. The value each group reports as selected is cast to short
	/// and used directly as an index into the matching material and label arrays, so their order
	/// must line up.
	/// </summary>
	List<string> str_solution1Names = new List<string>() { "water", "mercury" };
	List<string> str_solution2Names = new List<string>() { "kerosene", "casterOil" };
	string str_mix = "mix";
	string str_pour = "pour";
	string str_separate = "separate";
    PelmeLix.ParameterData parameterData;

	// SOLUTION 1
	Animation anim_pourSolution1;
	string str_pourSolution1 = "GARNOVO090206_PourSolution1";
	LiquidVolumeAnimator liquid_solution1;
	MeshRenderer mr_solution1;
	ParticleSystem ps_solution1;
	/// <summary>
	/// Indexed by solution1Id. The handlers switch between the two entries with 1 - id, which holds
	/// only while the group has exactly two options.
	/// </summary>
	GameObject[] go_solution1Labels = new GameObject[2];
	short solution1Id;

	// SOLUTION 2
	Animation anim_pourSolution2;
	string str_pourSolution2 = "GARNOVO090206_PourSolution2";
	LiquidVolumeAnimator liquid_solution2;
	MeshRenderer mr_solution2;
	ParticleSystem ps_solution2;
	GameObject[] go_solution2Labels = new GameObject[2];
	short solution2Id;

	// BEAKER
	Animation anim_pourBeaker;
	string str_pourBeaker = "GARNOVO090206_PourBeaker";
	LiquidVolumeAnimator liquid_beaker;
	MeshRenderer mr_beaker;
	ParticleSystem ps_mixture;
	/// <summary>
	/// Indices 0 and 1 follow solution1Id and are shown after separation, and index 2 is shown
	/// while the beaker holds the mixture.
	/// </summary>
	GameObject[] go_beakerLabels = new GameObject[3];

	// FUNNEL
	LiquidVolumeAnimator liquid_funnel;
	MeshRenderer mr_funnel;
	ParticleSystem ps_funnel;
	/// <summary>
	/// Indexed by solution2Id once the funnel's top layer is all that remains.
	/// </summary>
	GameObject[] go_funnelLabesl = new GameObject[2];

	// MATERIAL PROPERTY STRINGS (OPTIMIZATION)
	string str_sColor = "_SColor";
	string str_color = "_Color";
	string str_emissionScalar = "_EmissionScalar";
	string str_volumeFade = "_VolumeFade";
	string str_surfaceFade = "_SurfaceFade";
	string str_sColorTop = "_SColorTop";
	string str_colorTop = "_ColorTop";
	string str_sColorBottom = "_SColorBottom";
	string str_colorBottom = "_ColorBottom";
	string str_surfaceFadeTop = "_SurfaceFadeTop";
	string str_volumeFadeTop = "_VolumeFadeTop";
	string str_surfaceFadeBottom = "_SurfaceFadeBottom";
	string str_volumeFadeBottom = "_VolumeFadeBottom";
	string str_separationLevel = "_SeparationLevel";

    #endregion


    #region Unity Callback

    /// <summary>
    /// Order matters: CreateUI fills parameterData, which SetInitialParameters reads through
    /// HideButton and the solution change handlers, and both of those need the renderers found by
    /// GetReferences first.
    /// </summary>
    private void Start()
    {
		GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

	/// <summary>
	/// Every reference comes from a fixed child index, e.g. the liquid is child 1 of child 0 and
	/// the particle system is child 1, while the funnel uses children 2 to 5; reordering children
	/// in the scene breaks these lookups.
	/// </summary>
	void GetReferences()
	{
		anim_pourSolution1 = tr_solution1Setup.GetComponent<Animation>();
		liquid_solution1 = tr_solution1Setup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
		mr_solution1 = liquid_solution1.GetComponent<MeshRenderer>();
		ps_solution1 = tr_solution1Setup.GetChild(1).GetComponent<ParticleSystem>();
		go_solution1Labels[0] = tr_solution1Setup.GetChild(2).gameObject;
		go_solution1Labels[1] = tr_solution1Setup.GetChild(3).gameObject;

		anim_pourSolution2 = tr_solution2Setup.GetComponent<Animation>();
		liquid_solution2 = tr_solution2Setup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
		mr_solution2 = liquid_solution2.GetComponent<MeshRenderer>();
		ps_solution2 = tr_solution2Setup.GetChild(1).GetComponent<ParticleSystem>();
		go_solution2Labels[0] = tr_solution2Setup.GetChild(2).gameObject;
		go_solution2Labels[1] = tr_solution2Setup.GetChild(3).gameObject;

		anim_pourBeaker = tr_beakerSetup.GetComponent<Animation>();
		liquid_beaker = tr_beakerSetup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
		mr_beaker = liquid_beaker.GetComponent<MeshRenderer>();
		ps_mixture = tr_beakerSetup.GetChild(1).GetComponent<ParticleSystem>();
		go_beakerLabels[0] = tr_beakerSetup.GetChild(2).gameObject;
		go_beakerLabels[1] = tr_beakerSetup.GetChild(3).gameObject;
		go_beakerLabels[2] = tr_beakerSetup.GetChild(4).gameObject;

		liquid_funnel = tr_funnelSetup.GetChild(2).GetChild(1).GetComponent<LiquidVolumeAnimator>();
		mr_funnel = liquid_funnel.GetComponent<MeshRenderer>();
		ps_funnel = tr_funnelSetup.GetChild(3).GetComponent<ParticleSystem>();
		go_funnelLabesl[0] = tr_funnelSetup.GetChild(4).gameObject;
		go_funnelLabesl[1] = tr_funnelSetup.GetChild(5).gameObject;
	}

	/// <summary>
	/// Removes the handler from the UI manager's event so this destroyed instance is no longer
	/// called, e.g. after a scene reload.
	/// </summary>
	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	#endregion


	#region Skill Specific Functions
	/// <summary>
	/// The reset button shares the separate button's anchor and offset; they never show together
	/// because separate is hidden before reset is shown.
	/// </summary>
	void CreateUI()
	{
		PelmeLix.UIManager.AddTab(str_simulation);
		PelmeLix.UIManager.AddToggleGroup(str_simulation, str_solution1, str_solution1Names);
		PelmeLix.UIManager.AddToggleGroup(str_simulation, str_solution2, str_solution2Names);
		PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_mix, tr_solution1Setup, new Vector3(1,1,0));
		PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_pour, tr_beakerSetup, new Vector3(0,1,0));
		PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_separate, tr_funnelSetup, new Vector3(1.75f,1.25f,0));
		PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_funnelSetup, new Vector3(1.75f,1.25f,0));
        parameterData = PelmeLix.UIManager.GetParameterData();
    }

	/// <summary>
	/// Only the mix button and the toggle groups start usable. The beaker renderer stays off until
	/// the first pour so no liquid is drawn in the empty beaker. Calling both change handlers
	/// applies whatever the groups currently select.
	/// </summary>
	void SetInitialParameters()
	{
		HideButton(str_pour);
		HideButton(str_separate);
		HideButton(str_reset);
		go_solution1Labels[1].SetActive(false);
		go_solution2Labels[1].SetActive(false);
		mr_beaker.enabled = false;
		go_beakerLabels[0].SetActive(false);
		go_beakerLabels[1].SetActive(false);
		go_beakerLabels[2].SetActive(false);
		go_funnelLabesl[0].SetActive(false);
		go_funnelLabesl[1].SetActive(false);
		OnSolution1Change();
		OnSolution2Change();
	}

	/// <summary>
	/// Applies the first liquid to its own flask and to the bottom layer of both the beaker and the
	/// funnel, which is where the separation sequence later leaves this liquid.
	/// </summary>
	void OnSolution1Change()
	{
		solution1Id = (short)parameterData.toggleGroup[str_solution1].selected;
		mr_solution1.material.SetColor(str_sColor, mat_solution1[solution1Id].color);
		mr_solution1.material.SetColor(str_color, mat_solution1[solution1Id].color);
		SetLiquidMaterialProperties(mr_solution1, mat_solution1[solution1Id].GetFloat(str_surfaceFade), mat_solution1[solution1Id].GetFloat(str_volumeFade), mat_solution1[solution1Id].GetFloat(str_emissionScalar));

		mr_beaker.material.SetColor(str_sColorBottom, mat_solution1[solution1Id].color);
		mr_beaker.material.SetColor(str_sColorTop, mat_solution1[solution1Id].color);
		// For choice 0 the beaker emission is forced to 0.3 instead of being taken from the
		// material.
		SetBottomLiquidProperties(mr_beaker, mat_solution1[solution1Id].GetFloat(str_surfaceFade), mat_solution1[solution1Id].GetFloat(str_volumeFade), solution1Id == 0? 0.3f: mat_solution1[solution1Id].GetFloat(str_emissionScalar) );

		SetFunnelLiquidProperties(mr_funnel, mat_solution1[solution1Id].GetFloat(str_surfaceFade), mat_solution1[solution1Id].GetFloat(str_volumeFade) );

		// With solution1Id 1 this hides label 0 and shows label 1. An id other than 0 or 1 would
		// index out of range.
		go_solution1Labels[1-solution1Id].SetActive(false);
		go_solution1Labels[solution1Id].SetActive(true);
	}

	void SetLiquidMaterialProperties(MeshRenderer _mr, float _surfaceFade, float _volumeFade, float _emission)
	{
		_mr.material.SetFloat(str_surfaceFade, _surfaceFade);
		_mr.material.SetFloat(str_volumeFade, _volumeFade);
		_mr.material.SetFloat(str_emissionScalar, _emission);
	}

	/// <summary>
	/// -1 is a sentinel meaning leave emission unchanged, so a caller cannot set emission to
	/// exactly -1.
	/// </summary>
	void SetBottomLiquidProperties(MeshRenderer _mr, float _surfaceFade, float _volumeFade, float _emission = -1f)
	{
		_mr.material.SetFloat(str_surfaceFadeBottom, _surfaceFade);
		_mr.material.SetFloat(str_volumeFadeBottom, _volumeFade);
		if( _emission != -1f ) _mr.material.SetFloat(str_emissionScalar, _emission);
	}

	/// <summary>
	/// Same writes as SetBottomLiquidProperties without the emission step.
	/// </summary>
	void SetFunnelLiquidProperties(MeshRenderer _mr, float _surfaceFadeBottom, float _volumeFadeBottom)
	{
		_mr.material.SetFloat(str_surfaceFadeBottom, _surfaceFadeBottom);
		_mr.material.SetFloat(str_volumeFadeBottom, _volumeFadeBottom);
	}

	/// <summary>
	/// Only the flask and its label change here. The second liquid's colour reaches the beaker and
	/// funnel later, inside StartMixing and SeparateMixtureLayers.
	/// </summary>
	void OnSolution2Change()
	{
		solution2Id = (short)parameterData.toggleGroup[str_solution2].selected;
		mr_solution2.material.SetColor(str_sColor, mat_solution2[solution2Id].color);
		mr_solution2.material.SetColor(str_color, mat_solution2[solution2Id].color);
		go_solution2Labels[1-solution2Id].SetActive(false);
		go_solution2Labels[solution2Id].SetActive(true);
	}

	#endregion


	#region Event Callbacks
	void SubscribeEvents()
	{
		PelmeLix.UIManager.OnParametersChange += OnParameterChange;
	}

	void UnsubscribeEvents()
	{
		PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
	}

	/// <summary>
	/// Keys not listed here are ignored.
	/// </summary>
	void OnParameterChange(string _parameter)
	{
		if( _parameter == str_solution1 )
			OnSolution1Change();
		else if( _parameter == str_solution2 ) 
			OnSolution2Change();
		else if( _parameter == str_mix ) 
			OnMix();
		else if( _parameter == str_pour ) 
			OnPour();
		else if( _parameter == str_separate ) 
			OnSeparate();
		else if( _parameter == str_reset ) 
			OnReset();
	}

	#endregion

	#region Mix
	void OnMix()
	{
		HideButton(str_mix);
		// Locks both choices once mixing starts, since later steps keep reading solution1Id and
		// solution2Id.
		DisableToggleGroups();
		StartCoroutine( StartMixing() );
	}

	void DisableToggleGroups()
	{
		parameterData.toggleGroup[str_solution1].interactable = false;
		parameterData.toggleGroup[str_solution2].interactable = false;
	}

	/// <summary>
	/// Each pour starts the flask animation, waits 0.835 s and then 0.165 s (1 s in total), pauses
	/// the animation for the 1 s level change, then resumes it. After the second pour both beaker
	/// layers blend toward one mixture look. A further second later, a 5-second change toward
	/// separated colours is started without being awaited.
	/// </summary>
	IEnumerator StartMixing()
	{
		anim_pourSolution1.Play();
		yield return new WaitForSeconds(0.835f);
		ps_solution1.Play();
		yield return new WaitForSeconds(0.165f);
		PelmeLix.Utilities.PauseAnimation(anim_pourSolution1, str_pourSolution1);
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_solution1, 0, 1);
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_beaker, 0.25f, 1);
		mr_beaker.enabled = true;
		yield return new WaitForSeconds(1);
		ps_solution1.Stop();
		PelmeLix.Utilities.ResumeAnimation(anim_pourSolution1, str_pourSolution1);
		go_solution1Labels[solution1Id].SetActive(false);

		yield return new WaitForSeconds(1);
		// The mixture colour is 25% of the way from the first liquid's colour to the second's,
		// e.g. red (1,0,0) and blue (0,0,1) give (0.75,0,0.25).
		Color _mixtureColor = Color.Lerp( mat_solution1[solution1Id].color, mat_solution2[solution2Id].color, 0.25f );
		// Mean of the current top and bottom surface fades, read before the blend starts so both
		// layers move to the same value.
		float _mixtureFade = mr_beaker.material.GetFloat(str_surfaceFadeTop) + mr_beaker.material.GetFloat(str_surfaceFadeBottom);
		_mixtureFade /= 2;
		anim_pourSolution2.Play();
		yield return new WaitForSeconds(0.835f);
		ps_solution2.Play();
		yield return new WaitForSeconds(0.165f);
		PelmeLix.Utilities.PauseAnimation(anim_pourSolution2, str_pourSolution2);
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_solution2, 0, 1);
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_beaker, 0.5f, 1);
		StartCoroutine( ChangeLiquidSeparationLevel(mr_beaker, 0.3f, 1));
		StartCoroutine( ChangeBeakerLiquidMaterialProperties(_mixtureColor, _mixtureColor, _mixtureFade, _mixtureFade, 1) );
		yield return new WaitForSeconds(1);
		ps_solution2.Stop();
		PelmeLix.Utilities.ResumeAnimation(anim_pourSolution2, str_pourSolution2);
		go_solution2Labels[solution2Id].SetActive(false);
		go_beakerLabels[2].SetActive(true);
		yield return new WaitForSeconds(1);
		ShowButton(str_pour);
		SetFunnelLiquidColor(_mixtureColor);
		// This runs after the pour button is enabled and is not awaited, so pouring can begin
		// while the beaker still moves toward top = second liquid and bottom = first liquid.
		StartCoroutine( ChangeBeakerLiquidMaterialProperties(mat_solution2[solution2Id].color, mat_solution1[solution1Id].color, mat_solution2[solution2Id].GetFloat(str_surfaceFade), mat_solution1[solution1Id].GetFloat(str_surfaceFade), 5 ));
		ShowTip();
	}

	/// <summary>
	/// Moves the separation level linearly from its current value. _t grows by deltaTime / duration
	/// each frame and may pass 1 on the last frame, but Mathf.Lerp clamps it, so the final frame
	/// writes exactly _finalLevel. Yielding true waits one frame.
	/// </summary>
	IEnumerator ChangeLiquidSeparationLevel(MeshRenderer _mr, float _finalLevel, float _timeToChange)
	{
		float _startLevel = _mr.material.GetFloat(str_separationLevel);
		float _t = 0;
		while( _t < 1f )
		{
			_t += Time.deltaTime / _timeToChange;
			_mr.material.SetFloat(str_separationLevel, Mathf.Lerp(_startLevel, _finalLevel, _t) );
			yield return true;
		}
	}

	/// <summary>
	/// Uses the same frame-stepped interpolation for both beaker layers. Each colour is written to
	/// both its _S and plain property, and each fade to both the surface and volume fade, so each
	/// pair stays equal.
	/// </summary>
	IEnumerator ChangeBeakerLiquidMaterialProperties(Color _finalColorTop, Color _finalColorBottom, float _finalFadeTop, float _finalFadeBottom, float _timeToChange)
	{
		Color _startColorTop = mr_beaker.material.GetColor(str_sColorTop);
		Color _startColorBottom = mr_beaker.material.GetColor(str_sColorBottom);
		float _startFadeTop = mr_beaker.material.GetFloat(str_surfaceFadeTop);
		float _startFadeBottom = mr_beaker.material.GetFloat(str_surfaceFadeBottom);

		float _t = 0;
		while( _t < 1f )
		{
			_t += Time.deltaTime / _timeToChange;
			Color _tempColorTop = Color.Lerp( _startColorTop, _finalColorTop, _t );
			Color _tempColorBottom = Color.Lerp( _startColorBottom, _finalColorBottom, _t );
			float _tempFadeTop = Mathf.Lerp(_startFadeTop, _finalFadeTop, _t );
			float _tempFadeBottom = Mathf.Lerp(_startFadeBottom, _finalFadeBottom, _t );
			mr_beaker.material.SetColor(str_sColorTop, _tempColorTop);
			mr_beaker.material.SetColor(str_colorTop, _tempColorTop);
			mr_beaker.material.SetColor(str_sColorBottom, _tempColorBottom);
			mr_beaker.material.SetColor(str_colorBottom, _tempColorBottom);
			mr_beaker.material.SetFloat(str_surfaceFadeTop, _tempFadeTop);
			mr_beaker.material.SetFloat(str_volumeFadeTop, _tempFadeTop);
			mr_beaker.material.SetFloat(str_surfaceFadeBottom, _tempFadeBottom);
			mr_beaker.material.SetFloat(str_volumeFadeBottom, _tempFadeBottom);
			yield return true;
		}
	}

	/// <summary>
	/// With first choice 0 the tip is solution2Id + 1, giving 1 or 2. Otherwise it is solution1Id +
	/// solution2Id + 2, so first choice 1 gives 3 or 4.
	/// </summary>
	void ShowTip()
	{
		if( solution1Id == 0 )
			PelmeLix.UIManager.ShowTip(solution2Id+1);
		else
			PelmeLix.UIManager.ShowTip(solution1Id+1 + solution2Id+1);
	}

	/// <summary>
	/// All four funnel colour properties get one colour, so the funnel starts as a uniform mixture
	/// before SeparateMixtureLayers splits it.
	/// </summary>
	void SetFunnelLiquidColor(Color _color)
	{
		mr_funnel.material.SetColor(str_sColorTop, _color);
		mr_funnel.material.SetColor(str_colorTop, _color);
		mr_funnel.material.SetColor(str_sColorBottom, _color);
		mr_funnel.material.SetColor(str_colorBottom, _color);
	}
	#endregion

	#region Pour
	void OnPour()
	{
		HideButton(str_pour);
		CameraManager.ChangeCameraTarget(tr_cameraLocatioZoomIn, tr_cameraTargetZoomIn, 0.5f, false, true);
		StartCoroutine( PourBeaker() );
	}

	/// <summary>
	/// The 3-second level change moves liquid from beaker to funnel while the pour animation is
	/// paused. The beaker's separation level is then reset to 0 for the later refill. Waiting on
	/// SeparateMixtureLayers means the separate button appears only after the funnel layers have
	/// finished changing colour.
	/// </summary>
	IEnumerator PourBeaker()
	{
		anim_pourBeaker.Play();
		yield return new WaitForSeconds(1);
		ps_mixture.Play();
		yield return new WaitForSeconds(0.34f);
		PelmeLix.Utilities.PauseAnimation(anim_pourBeaker, str_pourBeaker);
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_beaker, 0, 3);
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_funnel, 0.7f, 3);
		yield return new WaitForSeconds(3f);
		ps_mixture.Stop();
		PelmeLix.Utilities.ResumeAnimation(anim_pourBeaker, str_pourBeaker, 1);
		go_beakerLabels[2].SetActive(false);
		mr_beaker.material.SetFloat(str_separationLevel, 0);
		yield return new WaitForSeconds(0.67f);
		yield return StartCoroutine( SeparateMixtureLayers() );
		ShowButton(str_separate);
	}

	/// <summary>
	/// Starts four 5-second colour changes in parallel and waits only on the last one; since they
	/// share one duration, they end together. The top layer takes the second liquid's colour and
	/// the bottom the first's.
	/// </summary>
	IEnumerator SeparateMixtureLayers()
	{
		StartCoroutine( ChangeLiquidMaterialColor(mr_funnel, str_sColorTop, mat_solution2[solution2Id].color, 5 ));
		StartCoroutine( ChangeLiquidMaterialColor(mr_funnel, str_colorTop, mat_solution2[solution2Id].color, 5 ));
		StartCoroutine( ChangeLiquidMaterialColor(mr_funnel, str_sColorBottom, mat_solution1[solution1Id].color, 5 ));
		yield return StartCoroutine( ChangeLiquidMaterialColor(mr_funnel, str_colorBottom, mat_solution1[solution1Id].color, 5 ));
	}

	/// <summary>
	/// Single-property form of the same interpolation, for any colour property named by
	/// _colorString.
	/// </summary>
	IEnumerator ChangeLiquidMaterialColor(MeshRenderer _mr, string _colorString, Color _finalColor, float _timeToChange)
	{
		Color _startColor = _mr.material.GetColor(_colorString);
		float _t = 0;
		while( _t < 1f )
		{
			_t += Time.deltaTime / _timeToChange;
			_mr.material.SetColor(_colorString, Color.Lerp(_startColor, _finalColor, _t));
			yield return true;
		}
	}

	#endregion

	#region Separate
	void OnSeparate()
	{
		HideButton(str_separate);
		StartCoroutine( SeparateMixture() );
	}

	/// <summary>
	/// Drains the funnel's bottom layer. Over 5 s the separation level rises to 1.5 and the funnel
	/// level falls to 0.45, while the beaker refill starts 0.1 s later. The 0.1 s and 4.9 s waits
	/// add up to the 5 s changes before the labels and reset button appear.
	/// </summary>
	IEnumerator SeparateMixture()
	{
		StartCoroutine( ChangeLiquidSeparationLevel(mr_funnel, 1.5f, 5));
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_funnel, 0.45f, 5);
		ps_funnel.Play();
		yield return new WaitForSeconds(0.1f);
		PelmeLix.Utilities.ChangeLiquidLevel(liquid_beaker, 0.25f, 5);
		yield return new WaitForSeconds(4.9f);
		ps_funnel.Stop();
		// Tip 5 for first choice 0 and tip 6 for first choice 1.
		PelmeLix.UIManager.ShowTip(solution1Id+5);
		// The funnel keeps the second liquid and the beaker now holds the first, so each label is
		// picked by the matching id.
		go_funnelLabesl[solution2Id].SetActive(true);
		go_beakerLabels[solution1Id].SetActive(true);
		ShowButton(str_reset);
	}

	/// <summary>
	/// Reloading the scene restores every renderer, material value and button instead of undoing
	/// each step.
	/// </summary>
	void OnReset()
	{
		PelmeLix.Utilities.ReloadScene();
	}
	#endregion

	#region Utilities
	/// <summary>
	/// The key must be one of the buttons registered in CreateUI.
	/// </summary>
	void ShowButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Enable();
	}

	void HideButton(string _buttonKey)
	{
		parameterData.worldSpaceButton[_buttonKey].Disable();
	}
	#endregion
}
