/*
 * Runs a colloid scattering experiment in which the user pours a salt, adds acid and controls a
 * torch, light beam, ray diagram and scattering waves from a tab built in CreateUI. Stages are
 * unlocked through StirringStopped, which marks the salt as poured, enables the torch button and
 * beam toggle, and starts two coroutines. One fades the liquid toward the colloid colour while
 * growing particle size; the other steps the screen and beam through a list of colours. Visibility
 * of each effect is recomputed by the Handle methods from shared flags (isTorchOn, isLightBeamOn,
 * isRayOn, isVisualizeScatteringOn, isSaltPoured), which the handlers call after changing a flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PelmeLix;

public class GARNOVO101108_ScatteringOfLightInColloid : MonoBehaviour
{
	#region Parameters
	[Header("In Scene Buttons")]
	[SerializeField] private Transform tr_watchGlass;
	[SerializeField] private Transform tr_reagentBottle;
	//....................................................
	[Header("Screen")]
	[SerializeField] private MeshRenderer mr_screenImage;
	/// <summary>
	/// Colours the screen steps through in order, one transition per adjacent pair, so at least two
	/// entries are needed for any change.
	/// </summary>
	[SerializeField] private Color32[] color_materialOfScreenImage;
	//....................................................
	[Header("Beaker")]
	[SerializeField] private Transform tr_beakerSetup;
	[SerializeField] private Color32 color_colloid;
	/// <summary>
	/// Seconds for the liquid colour and particle size to reach their colloid values; half of it is
	/// also the delay before the screen colours begin. With 0, the division gives infinity and the
	/// fade completes in one frame.
	/// </summary>
	[SerializeField] private float timeToFormColloidalSolution;
	//....................................................
	[Header("Torch")]
	[SerializeField] private Light light_torch;
	//....................................................
	[Header("Particle Systems")]
	[SerializeField] private ParticleSystem ps_pourSalt;
	[SerializeField] private float minColloidalParticlesSize;
	[SerializeField] private float maxColloidalParticlesSize;
	//....................................................
	[Header("Rays")]
	public GameObject go_lightBeam;
	public GameObject[] go_rays;
	public GameObject go_lightWaves;
	#endregion



	#region Variables
	// General References
	private ParameterData parameterData;
	//....................................................
	private string str_tyndallEffect = "tyndallEffect";
	private string str_torch = "torch";
	private string str_pour = "pour";
	private string str_addSulphuricAcid = "addSulphuricAcid";
	private string str_lightBeam = "lightBeam";
	private string[] str_turnOnOff = new string[] {"turnOn", "turnOff"};
	private string str_rayDiagram = "rayDiagram";
	private string str_visualizeScattering = "visualizeScattering";
	private string str_lightWaves = "GARNOVO101108_LightWaves";
	//....................................................
	private Animation anim_handler;
	private MeshRenderer mr_liquidInBeaker;
	private MeshRenderer mr_lightBeam;
	//....................................................
	private ParticleSystem ps_colloidal;
	/// <summary>
	/// MainModule is a struct handle over the particle system, so setting startSize through this
	/// cached copy still changes the live system.
	/// </summary>
	private ParticleSystem.MainModule psMain_colloidal;
	//....................................................
	private Color32 color_water;
	/// <summary>
	/// Current liquid colour and particle size, advanced by the formation coroutine and applied by
	/// SetLiquidcolorParticlesize.
	/// </summary>
	private Color32 color_effectiveLiquidValue;
	private float effectiveColloidalParticlesSizeValue;
	private int shaderId_gradientColor2;
	//..............................
	private GameObject go_labelRefForWater;
	private GameObject go_labelRefForColloid;
	private Vector3[] vec_lightWavesInitialPosition;
	private int lengthOfLightWaves;
	//....................................................
	private bool isTorchOn;
	/// <summary>
	/// Starts on to match the beam toggle's UI default of true.
	/// </summary>
	private bool isLightBeamOn = true;
	private bool isRayOn;
	private bool isVisualizeScatteringOn;
	private bool isSaltPoured;
	#endregion
	
	
	
	#region Public Methods
	#endregion



	#region Private Methods
	// MonoBehavior Funtions
	private void Start ()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}
	
	private void OnDestroy ()
	{
		UnsubscribeEvents();
	}
	//.........................................................................................
	// General
	private void GetReferences ()
	{
		anim_handler = GetComponent<Animation>();
		//.........................................................
		mr_liquidInBeaker = tr_beakerSetup.GetChild(0).GetChild(1).GetComponent<MeshRenderer>();
		ps_colloidal = tr_beakerSetup.GetChild(1).GetComponent<ParticleSystem>();
		psMain_colloidal = ps_colloidal.main;
		mr_lightBeam = go_lightBeam.GetComponent<MeshRenderer>();
		//.........................................................
		go_labelRefForWater = tr_beakerSetup.GetChild(2).gameObject;
		go_labelRefForColloid = tr_beakerSetup.GetChild(3).gameObject;
	}
	private void CreateUI ()
	{
		UIManager.AddTab(str_tyndallEffect);
		//....................................................
		UIManager.AddToggle(str_tyndallEffect, str_visualizeScattering, false);
		UIManager.AddToggle(str_tyndallEffect, str_rayDiagram, false);
		UIManager.AddToggle(str_tyndallEffect, str_lightBeam, true);
		UIManager.AddWorldSpaceButton(str_tyndallEffect, str_torch, light_torch.transform, new Vector3(-0.5f, 1.2f, 0.0f), null, str_turnOnOff);
		UIManager.AddWorldSpaceButton(str_tyndallEffect, str_pour, tr_watchGlass, new Vector3(0.2f, 1.0f, 0.0f), null);
		UIManager.AddWorldSpaceButton(str_tyndallEffect, str_addSulphuricAcid, tr_reagentBottle, new Vector3(0.0f, 1.2f, 0.0f), null);
		//....................................................
		parameterData = UIManager.GetParameterData();
	}
	private void SetInitialParameters ()
	{
		// Cached property id for the beam's second gradient colour, set every frame by the screen
		// colour coroutine.
		shaderId_gradientColor2 = Shader.PropertyToID("_Color2");
		//....................................................
		// Initially disable light, colloidal particles and scattering effect
		parameterData.worldSpaceButton[str_torch].Disable();
		parameterData.worldSpaceButton[str_addSulphuricAcid].Disable();
		parameterData.toggle[str_visualizeScattering].interactable = false;
		parameterData.toggle[str_lightBeam].interactable = false;
		//....................................................
		lengthOfLightWaves = go_lightWaves.transform.childCount;
		vec_lightWavesInitialPosition = new Vector3[lengthOfLightWaves];
		//....................................................
		// Initially color of liquid is same as water (Although at that time it wont be visible as object will be disabled)
		color_water = color_effectiveLiquidValue = mr_liquidInBeaker.material.color;
		//....................................................
		// Initially there is no colloidal particle
		effectiveColloidalParticlesSizeValue = 0;
		psMain_colloidal.startSize = effectiveColloidalParticlesSizeValue;
		//....................................................
		GetLightWavesInitialPositions ();
		// Applies the starting flags: with the torch off, the light, beam, rays and waves are all
		// hidden.
		HandleLight ();
		HandleLightBeam ();
		HandleRays ();
		HandleScatteringWaves ();
		//....................................................
		HandleLabelReferencedGameObjects ();
	}
	
	private void GetLightWavesInitialPositions ()
	{
		for (int i = 0; i < lengthOfLightWaves; i++)
		{
			vec_lightWavesInitialPosition [i] = go_lightWaves.transform.GetChild (i).localPosition;
		}
	}
	private void SubscribeEvents ()
	{
		UIManager.OnParametersChange += OnParameterChange;
	}
	private void UnsubscribeEvents ()
	{
		UIManager.OnParametersChange -= OnParameterChange;
	}
	//.........................................................................................
	// Parameters Callbacks
	private void OnParameterChange (string _paramater)
	{
		if (_paramater == str_torch)
		{
			OnTorchOnOffClick();
		}
		else if (_paramater == str_visualizeScattering)
		{
			OnVisualizeScatteringToggle(parameterData.toggle[str_visualizeScattering].isOn);
		}
		else if (_paramater == str_rayDiagram)
		{
			OnRayToggle(parameterData.toggle[str_rayDiagram].isOn);
		}
		else if (_paramater == str_lightBeam)
		{
			OnLightBeamToggle(parameterData.toggle[str_lightBeam].isOn);
		}
		else if (_paramater == str_pour)
		{
			OnSaltPour();
		}
		else if (_paramater == str_addSulphuricAcid)
		{
			OnAddSulphuricAcid();
		}
	}
	//.........................................................................................
	// Torch on/off Functions
	private void OnTorchOnOffClick ()
	{
		// The torch state lives here, and every visual piece is refreshed from it, including
		// liquid colour and particle size.
		isTorchOn = !isTorchOn;
		HandleLight();
		HandleRays();
		HandleLightBeam();
		HandleScatteringWaves();
		HandleColloidalParticles();
		HandleScreenMeshRenderer();
		SetLiquidcolorParticlesize();
	}
	private void HandleLight ()
	{
		light_torch.enabled = isTorchOn;
	}
	private void HandleLightBeam ()
	{
		go_lightBeam.SetActive(isLightBeamOn && isTorchOn);
	}
	private void HandleRays ()
	{
		bool flag = isRayOn && isTorchOn;
		for (int i = 0, rayCount = go_rays.Length; i < rayCount; i++)
		{
			go_rays [i].SetActive (flag);
		}
	}
	private void HandleScatteringWaves ()
	{
		// Waves run only after the salt is poured, with the torch on and the scattering toggle
		// set, and their positions are reset on every call.
		bool flag = isSaltPoured && isTorchOn && isVisualizeScatteringOn;

		SetLightWavesToInitialPositions ();
		float beginTime = 0;
		if (flag)
		{
			// beginTime is 0, below the 0.7 lower bound, so the first play comes after 0.7 s and
			// then repeats every clip length minus 0.7 s; a 2 s clip replays every 1.3 s.
			InvokeRepeating ("PlayLightWaves", Mathf.Clamp (beginTime, 0.7f, anim_handler [str_lightWaves].length - anim_handler [str_lightWaves].time), anim_handler [str_lightWaves].length - 0.7f);
		}
		else
		{
			StopScatteringWaves ();
		}
	}

	private void SetLightWavesToInitialPositions ()
	{
		for (int i = 0; i < lengthOfLightWaves; i++)
		{
			go_lightWaves.transform.GetChild (i).localPosition = vec_lightWavesInitialPosition [i];
		}
	}
	private void PlayLightWaves ()
	{
		anim_handler.Play (str_lightWaves);
	}
	private void StopScatteringWaves ()
	{
		// Cancels the repeating play, turns off the wave trails and stops the clip.
		CancelInvoke("PlayLightWaves");
		SetScatteringWavesTrailRendererTo (false);
		anim_handler.Stop (str_lightWaves);
	}
	private void SetScatteringWavesTrailRendererTo (bool _isEnableTrailRenderer)
	{
		for (int i = 0; i < lengthOfLightWaves; i++)
		{
			// Each wave child must carry a TrailRenderer for this lookup.
			go_lightWaves.transform.GetChild(i).GetComponent<TrailRenderer>().enabled = _isEnableTrailRenderer;
		}
	}
	//.........................................................................................
	private void HandleColloidalParticles ()
	{
		// The particle object follows the torch: shown and playing when on, hidden and stopped
		// when off.
		ps_colloidal.gameObject.SetActive(isTorchOn);
		//....................................................
		if (isTorchOn)
		{
			ps_colloidal.Play();
		}
		else
		{
			ps_colloidal.Stop();
		}
	}
	private void HandleScreenMeshRenderer ()
	{
		mr_screenImage.enabled = isTorchOn;
	}
	private void SetLiquidcolorParticlesize ()
	{
		// With the torch on, the liquid shows the full current colour and particle size. Off, it
		// shows the halfway blend of water and that colour with the minimum size, so once the fade
		// is complete, torch-off shows a 50% colloid tint.
		if (isTorchOn)
		{
			psMain_colloidal.startSize = effectiveColloidalParticlesSizeValue;
			mr_liquidInBeaker.material.SetColor("_Color", color_effectiveLiquidValue);
			mr_liquidInBeaker.material.SetColor("_SColor", color_effectiveLiquidValue);
		}
		else
		{
			psMain_colloidal.startSize = minColloidalParticlesSize;
			mr_liquidInBeaker.material.SetColor("_Color", Color32.Lerp(color_water, color_effectiveLiquidValue, 0.5f));
			mr_liquidInBeaker.material.SetColor("_SColor", Color32.Lerp(color_water, color_effectiveLiquidValue, 0.5f));
		}
	}
	//.........................................................................................
	// Callbacks
	private void OnRayToggle (bool _isOn)
	{
		isRayOn = _isOn;
		HandleRays();
	}
	private void OnLightBeamToggle (bool _isOn)
	{
		isLightBeamOn = _isOn;
		HandleLightBeam();
	}
	private void OnVisualizeScatteringToggle (bool _isOn)
	{
		isVisualizeScatteringOn = _isOn;
		HandleScatteringWaves();
	}
	
	//.........................................................................................
	// Animation Related
	public void OnSaltPour ()
	{
		// Disabled so the pour animation can be started only once.
		parameterData.worldSpaceButton[str_pour].Disable();
		anim_handler.Play("GARNOVO101108_PourSodiumThioSulfate");
	}
	private void PlayPouringParticleSystem ()
	{
		ps_pourSalt.Play();
	}
	private void StopPouringParticleSystem ()
	{
		ps_pourSalt.Stop();
	}
	//.................................
	private void ShowAddSulphuricAcidButton ()
	{
		parameterData.worldSpaceButton[str_addSulphuricAcid].Enable();
	}
	private void OnAddSulphuricAcid ()
	{
		parameterData.worldSpaceButton[str_addSulphuricAcid].Disable();
		anim_handler.Play("GARNOVO101108_PourSulphuricAcid");
	}
	//.................................
	// Animation Event
	private void StartStirring ()
	{
		// Animation Event
		anim_handler.Play("GARNOVO101108_SpoonStirring");
	}
	private void StirringStopped ()
	{
		// Animation Event
		isSaltPoured = true;
		parameterData.worldSpaceButton[str_torch].Enable();
		parameterData.toggle[str_lightBeam].interactable = true;
		HandleLabelReferencedGameObjects();
		// Start Coroutine to form colloidal particle
		StartCoroutine("CalculateSetLiquidcolorColloidalparticlesize");
		StartCoroutine ("FormImageOnScreenWithLightBeamColorChanging");
	}
	
	
	/// <summary>
	/// Lerps colour and particle size from water to colloid over timeToFormColloidalSolution
	/// seconds; with 10 s, after 5 s the liquid has the halfway colour and the size is midway
	/// between min and max. At the end the scattering toggle becomes usable and the waves are
	/// re-evaluated.
	/// </summary>
	private IEnumerator CalculateSetLiquidcolorColloidalparticlesize ()
	{
		UIManager.ShowTip(1);
		float _normalizedTimeLapse = 0;
		while (_normalizedTimeLapse < 1)
		{
			_normalizedTimeLapse+= Time.deltaTime/timeToFormColloidalSolution;
			color_effectiveLiquidValue = Color32.Lerp(color_water, color_colloid, _normalizedTimeLapse);
			effectiveColloidalParticlesSizeValue = Mathf.Lerp(minColloidalParticlesSize, maxColloidalParticlesSize, _normalizedTimeLapse);
			SetLiquidcolorParticlesize();
			// Yielding a plain value resumes the loop on the next frame.
			yield return true;
		}
		parameterData.toggle[str_visualizeScattering].interactable = true;
		HandleScatteringWaves ();
		UIManager.ShowTip(2);
	}

	private IEnumerator FormImageOnScreenWithLightBeamColorChanging ()
	{
		// Screen colour stepping starts halfway through colloid formation.
		yield return new WaitForSeconds (timeToFormColloidalSolution / 2);
		float _totalTime = 15;  //Total Time taken to traverse all the available colors on screen mesh renderer material from start to end
		int _length = color_materialOfScreenImage.Length;
		Color _emissionColor = new Color (1, 1, 1, 0.3f);
		// Each colour-pair transition takes a third of the 15-second total, 5 s, so four colours
		// (three pairs) fill 15 s, and other list lengths scale the total.
		float _subTotalTime = _totalTime / 3;
		for (int i = 0; i < _length - 1; i++)
		{
			float _nomalizedTimeLapse = 0;
			Color32 _startColor = color_materialOfScreenImage [i];
			Color32 _endColor = color_materialOfScreenImage [i + 1];
			while (_nomalizedTimeLapse < 1)
			{
				_nomalizedTimeLapse += Time.deltaTime / _subTotalTime;
				// The same interpolated colour drives the screen's base colour, its emission at
				// alpha 0.3, and the beam's second gradient colour at alpha 165/255, about 0.65.
				Color _mainColor = Color32.Lerp(_startColor, _endColor, _nomalizedTimeLapse);
				_emissionColor.r = _mainColor.r;
				_emissionColor.g = _mainColor.g;
				_emissionColor.b = _mainColor.b;
				_emissionColor.a = 0.3f;
				mr_screenImage.material.color = _mainColor;
				mr_screenImage.material.SetColor ("_EmissionColor", _emissionColor);
				_mainColor.a = 165 / (float)255;
				mr_lightBeam.material.SetColor(shaderId_gradientColor2, _mainColor);
				yield return true;
			}
			// The last tip fires once the final pair has finished.
			if (i == _length - 2)
			{
				UIManager.ShowTip(3);
			}
		}

	}
	//.........................................................................................
	// Helper Functions
	private void HandleLabelReferencedGameObjects ()
	{
		// Exactly one label anchor is active: water before pouring, colloid after.
		go_labelRefForColloid.SetActive(isSaltPoured);
		go_labelRefForWater.SetActive(!isSaltPoured);
	}
	#endregion
}
