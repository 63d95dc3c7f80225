/*
 * Drives a four-tab solar-energy lesson scene. Start builds one tab and one 0-to-1 sunlight slider
 * per tab through PelmeLix.UIManager, caches scene objects by hierarchy path, sets up tab 1 and
 * then subscribes to tab and slider events. A tab change resets shared scene state in ResetValues,
 * runs that tab's SetUp method and moves the camera in the TabChangeProcess coroutine. Each slider
 * change goes to the matching TabNParameters method, which maps the slider value onto particle
 * emission, lights, material colours and the sky colour through the GetLinearValue helpers. Tab 2
 * also simulates a battery with a charge coroutine and a discharge coroutine, and
 * BatteryChargeOrDischarge stops one before starting the other.
 */
using UnityEngine;
using System.Collections.Generic;

public class GARNOVO101402_SolarCell : MonoBehaviour
{
	#region PUBLIC_VARS
	#endregion

	#region PRIVATE_VARS

	//ASSIGN IN INSPECTOR
	[SerializeField] private Material[] mat_solarCellCurrentFlow;
	/// <summary>
	/// Tab3Parameters drives the emission of this shared current-flow material. It is an asset
	/// reference, not a .material instance, so the change reaches every renderer that uses it.
	/// </summary>
	[SerializeField] private Material mat_solarPanelCurrentFlow;

	/// <summary>
	/// UpdateBatteryDisplay expects child 0 to hold the Image fill and child 1 to hold the text
	/// with TextMeshProUGUI and LocalizedText.
	/// </summary>
	private Transform tr_batteryChargeDisplay;
	private Transform tr_road1, tr_road2, tr_road3, tr_roadWithFootpath;

	private StreetLamp streetLamp;
	private Enviornment enviornment;
	private SolarPanel solarPanel;
	private SolarCell solarCell;
	/// <summary>
	/// Slider value below which the scene counts as night: the lamp lights in tab 1, the battery
	/// discharges in tab 2 and the solar cell stops in tab 4. It is also the zero point of the
	/// sunlight ramps in SetSunlightIntensity and Tab4Parameters.
	/// </summary>
	private float nightTimeAmount = 0.25f;

	/// <summary>
	/// Zero-based index of the shown tab. It stays -1 until the first tab event, so the first
	/// OnTabChange is never skipped as a repeat.
	/// </summary>
	private int currentTab = -1;
	/// <summary>
	/// Battery level in the range 0..1. ResetValues refills it to 1 on every tab setup.
	/// </summary>
	private float batteryCharge = 1f;
	private const float batteryDischargeRate = 0.001f;
	/// <summary>
	/// Charge added per 0.1 s step of BatteryCharge. It is recomputed as slider amount times
	/// batteryChargeRate, so moving the slider changes the rate of a charge that is already
	/// running.
	/// </summary>
	private float batteryChargeAmount = 0.1f;
	private const float batteryChargeRate = 0.005f;

	//ASSIGN IN INSPECTOR
	[SerializeField] private List<Sprite> sliderStateIcons;
	[SerializeField] private GARNOVO101402_SolarCellAnimation scr_solarCellAnimation;
	/// <summary>
	/// tabs and sliderNames are paired by index, and that index is the zero-based tab number used
	/// in OnTabChange, OnParameterChange and BatteryDischarge.
	/// </summary>
	private string[] tabs = { "tab1","tab2","tab3","tab4"};
	private string[] sliderNames = { "slider1", "slider2", "slider3","slider4"};
	private List<string> sliderStateNames = new List<string>() { "low", "medium", "high" };
	private PelmeLix.ParameterData parameterData;
	/// <summary>
	/// Starting value for every slider, which is the top of the 0..1 range.
	/// </summary>
	private int defaultSunlight = 1;

	/// <summary>
	/// Handles to the running battery coroutines. Null means not running, and
	/// BatteryChargeOrDischarge checks this so the same coroutine is not started twice.
	/// </summary>
	private System.Collections.IEnumerator batteryChargeProcess = null;
	private System.Collections.IEnumerator batteryDischargeProcess = null;

	#endregion

	#region UNITY_CALLBACKS
	/// <summary>
	/// Order matters. parameterData must exist before any slider value is read, and the scene
	/// lookups must finish before SetUpTab1 uses them. Events are hooked up last.
	/// </summary>
	private void Start()
	{
		CreateUI();
		SetInitialParameters();
		SubscribeToEvents();
	}
	#endregion
	#region PRIVATE_FUNCTIONS
	private void CreateUI()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			PelmeLix.UIManager.AddTab(tabs[i]);
			// Each tab gets one slider with the same index, ranging from 0 to 1 and starting at
			// defaultSunlight.
			PelmeLix.UIManager.AddSlider(tabs[i], sliderNames[i], string.Empty, 0, 1, defaultSunlight, 2, sliderStateIcons, sliderStateNames);
		}
		parameterData = PelmeLix.UIManager.GetParameterData();
	}
	/// <summary>
	/// Looks up scene objects by fixed hierarchy paths under this transform. If a child is renamed
	/// or moved, Find returns null and the chained GetComponent call throws. Reading .material
	/// gives per-renderer material instances, so later colour changes stay on these renderers.
	/// </summary>
	private void SetInitialParameters()
	{
		enviornment = new Enviornment();
		enviornment.camera = Camera.main;
		enviornment.floorMaterial = transform.Find("Setup/Solar Panel Setup/Floor").GetComponent<MeshRenderer>().material;
		enviornment.sunlightParticle = transform.Find("Setup/Solar Panel Setup/Sun/Sunlight").GetComponent<ParticleSystem>();
		enviornment.sunlightChildParticle = transform.Find("Setup/Solar Panel Setup/Sun/Sunlight/Child").GetComponent<ParticleSystem>();

		// StreetLamp, SolarPanel and SolarCell are structs held directly in fields, so these
		// assignments write straight into the fields.
		streetLamp.bulbMaterial = transform.Find("Setup/Solar Panel Setup/Bulb").GetComponent<MeshRenderer>().material;
		streetLamp.poleMaterial = transform.Find("Setup/Solar Panel Setup/Pole").GetComponent<MeshRenderer>().material;
		streetLamp.lampPointLight = transform.Find("Setup/Solar Panel Setup/Bulb/Point light").GetComponent<Light>();
		streetLamp.lensFlare = transform.Find("Setup/Solar Panel Setup/Bulb/Flare").GetComponent<LensFlare>();
		streetLamp.tr_currentFromBattery = transform.Find("Setup/Solar Panel Setup/Pole/CurrentFromBattery");
		streetLamp.tr_currentToBattery = transform.Find("Setup/Solar Panel Setup/Pole/CurrentToBattery");
		streetLamp.currentMaterial = streetLamp.tr_currentToBattery.GetComponent<MeshRenderer>().material;

		solarPanel.mat_solarPanelGlass = transform.Find("Setup/Solar Panel Setup/Solar Panel/Glass").GetComponent<MeshRenderer>().material;
		solarPanel.mat_currentFlow = mat_solarPanelCurrentFlow;
		solarPanel.tr_working = transform.Find("Setup/Solar Panel Setup/Solar Panel/Working");
		solarPanel.ps_sunlight = solarPanel.tr_working.Find("Sunlight").GetComponent<ParticleSystem>();
		solarPanel.lf_bulb = solarPanel.tr_working.Find("Bulb/Flare").GetComponent<LensFlare>();

		solarCell.tr_solarCell = transform.Find("Setup/Solar Cell");
		solarCell.ps_sunlight = solarCell.tr_solarCell.Find("Sunlight").GetComponent<ParticleSystem>();

		tr_batteryChargeDisplay = transform.Find("Setup/CustomCanvas/BatteryDisplay");
		tr_road1 = transform.Find("Setup/Road with Footpath/Road1");
		tr_road2 = transform.Find("Setup/Road with Footpath/Road2");
		tr_road3 = transform.Find("Setup/Road with Footpath/Road3");
		tr_roadWithFootpath = transform.Find("Setup/Road with Footpath");

		SetUpTab1();
		// The first tip appears one second after start. If the tab changes first, OnTabChange
		// cancels it through CancelInvoke.
		Invoke("ShowTip1", 1f);
	}
	void ShowTip1()
    {
		PelmeLix.UIManager.ShowTip(1);
    }
	private void SubscribeToEvents()
	{
		PelmeLix.UIManager.OnParametersChange += OnParameterChange;
		PelmeLix.UIManager.OnTabChange += OnTabChange;
	}
	/// <summary>
	/// UI tab numbers are one-based and are converted here to zero-based indices. A repeat of the
	/// current tab is ignored. Otherwise pending tips are cancelled before the new tab's coroutine
	/// schedules its own.
	/// </summary>
	private void OnTabChange(int _previousTab, int _currentTab)
	{
		if (currentTab == _currentTab - 1)
		{
			return;
		}
		CancelInvoke();
		currentTab = _currentTab - 1;
		StartCoroutine(TabChangeProcess(_currentTab - 1, _previousTab - 1));
	}
	/// <summary>
	/// Returns the scene to a common base state before each tab setup. It stops the battery
	/// coroutines and clears their handles, refills the battery, hides tab-specific objects, turns
	/// off both flares and restores the full horizontal orbit range that tab 4 narrows.
	/// </summary>
	private void ResetValues()
    {
		StopAllCoroutines();
		batteryCharge = 1f;
		batteryChargeProcess = null;
		batteryDischargeProcess = null;

		tr_batteryChargeDisplay.gameObject.SetActive(false);

		streetLamp.tr_currentFromBattery.gameObject.SetActive(false);
		streetLamp.tr_currentToBattery.gameObject.SetActive(false);
		
		solarPanel.tr_working.gameObject.SetActive(false);
		
		enviornment.sunlightParticle.gameObject.SetActive(false);
		
		solarCell.tr_solarCell.gameObject.SetActive(false);
		transform.Find("Setup/Solar Panel Setup").gameObject.SetActive(true);
		streetLamp.lensFlare.brightness = 0f;
		solarPanel.lf_bulb.brightness = 0f;
		CameraManager.orbitAngle.x.minimum = -360;
		CameraManager.orbitAngle.x.maximum = 360;
		tr_roadWithFootpath.gameObject.SetActive(false);
	}
	/// <summary>
	/// Receives zero-based indices. It resets the new tab's slider to defaultSunlight, sets the tab
	/// up, schedules tip 1 after 1.5 s and moves the camera, waiting for the length of each camera
	/// move.
	/// </summary>
	private System.Collections.IEnumerator TabChangeProcess(int _currentTab, int _previousTab)
	{
		// This guard keeps the index within sliderNames.
		if (_currentTab < 4)
		{
			parameterData.slider[sliderNames[_currentTab]].value = defaultSunlight;
		}
		float _waitTime = 0.5f;
		switch (_currentTab)
		{
			case 0:
				SetUpTab1();
				CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, true);
				Invoke("ShowTip1", 1.5f);
				yield return new WaitForSeconds(_waitTime);
				break;
			case 1:
				SetUpTab2();
				CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), 0.5f, true);
				Invoke("ShowTip1", 1.5f);
				yield return new WaitForSeconds(_waitTime);
				break;
			case 2:
				SetUpTab3();
				Invoke("ShowTip1", 1.5f);
				// Coming from tab 4 (index 3), which hides the panel setup, the camera switches
				// with ChangeCameraWindow like the other tabs. From any other tab it uses
				// ChangeCameraTarget over 1 s with a matching 1 s wait.
				if (_previousTab != 3)
				{
					_waitTime = 1f;
					CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation2"), transform.Find("CameraSetup/CameraTarget2"), 1f, false, true);
					yield return new WaitForSeconds(_waitTime);
				}
				else
				{
					CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation2"), transform.Find("CameraSetup/CameraTarget2"), 0.5f, true);
					yield return new WaitForSeconds(_waitTime);
				}
				break;
			case 3:
				SetupTab4();
				Invoke("ShowTip1", 1.5f);
				// Waits 0.01 s, the same duration that SetupTab4 passes to ChangeCameraTarget,
				// before changing the camera window.
				yield return new WaitForSeconds(0.01f);
				CameraManager.ChangeCameraWindow(transform.Find("CameraSetup/CameraLocation3"), transform.Find("CameraSetup/CameraTarget3"), 0.5f, true);
				yield return new WaitForSeconds(_waitTime);
				// Caps the orbit radius for the solar cell view once the camera move time has
				// passed.
				CameraManager.orbitRadius.maximum = 5.7f;
				break;
		}
	}
	private void SetUpTab1()
	{
		ResetValues();
		MakeEnviornmentVisible();
		tr_roadWithFootpath.gameObject.SetActive(true);
		Tab1Parameters(defaultSunlight);
	}
	/// <summary>
	/// Tab 2 shows the sun particles and the battery display on the tab 1 scene, without the road.
	/// </summary>
	private void SetUpTab2()
	{
		ResetValues();
		enviornment.sunlightParticle.gameObject.SetActive(true);
		enviornment.sunlightParticle.Play();
		tr_batteryChargeDisplay.gameObject.SetActive(true);
		MakeEnviornmentVisible();
		Tab2Parameters(defaultSunlight);
	}
	/// <summary>
	/// Sets the three materials that IsolateSolarPanel fades back to Opaque. Their alpha returns to
	/// 1 when the tab's parameter method sets their colours through SetEnviornmentLight.
	/// </summary>
	private void MakeEnviornmentVisible()
	{
		PelmeLix.Utilities.ChangeRenderMode(enviornment.floorMaterial, PelmeLix.BlendMode.Opaque);
		PelmeLix.Utilities.ChangeRenderMode(streetLamp.poleMaterial, PelmeLix.BlendMode.Opaque);
		PelmeLix.Utilities.ChangeRenderMode(solarPanel.mat_solarPanelGlass, PelmeLix.BlendMode.Opaque);
	}
	private void SetUpTab3()
	{
		ResetValues();
		IsolateSolarPanel();
		// The sky sits halfway between the night and day colours, because tab 3 does not use the
		// slider for the sky.
		enviornment.camera.backgroundColor = Color32.Lerp(enviornment.nightTimeColor, enviornment.dayTimeColor, 0.5f);
		solarPanel.tr_working.gameObject.SetActive(true);
		Tab3Parameters(defaultSunlight);
	}
	/// <summary>
	/// Switches the floor, pole and panel glass to Fade mode so that alpha takes effect. It then
	/// passes each material's colour, with alpha 0, to ChangeMaterialColor with 0.5, so the panel's
	/// working parts are left showing on their own.
	/// </summary>
	private void IsolateSolarPanel()
	{
		PelmeLix.Utilities.ChangeRenderMode(enviornment.floorMaterial, PelmeLix.BlendMode.Fade);
		PelmeLix.Utilities.ChangeRenderMode(streetLamp.poleMaterial, PelmeLix.BlendMode.Fade);
		PelmeLix.Utilities.ChangeRenderMode(solarPanel.mat_solarPanelGlass, PelmeLix.BlendMode.Fade);

		Color _tempColor = enviornment.floorMaterial.color;
		_tempColor.a = 0f;
		PelmeLix.Utilities.ChangeMaterialColor(enviornment.floorMaterial, _tempColor, 0.5f);

		_tempColor = streetLamp.bulbMaterial.color;
		_tempColor.a = 0f;
		PelmeLix.Utilities.ChangeMaterialColor(streetLamp.bulbMaterial, _tempColor, 0.5f);

		_tempColor = streetLamp.poleMaterial.color;
		_tempColor.a = 0f;
		PelmeLix.Utilities.ChangeMaterialColor(streetLamp.poleMaterial, _tempColor, 0.5f);

		_tempColor = solarPanel.mat_solarPanelGlass.color;
		_tempColor.a = 0f;
		PelmeLix.Utilities.ChangeMaterialColor(solarPanel.mat_solarPanelGlass, _tempColor, 0.5f);
	}
	private void SetupTab4()
	{
		ResetValues();
		enviornment.camera.backgroundColor = Color32.Lerp(enviornment.nightTimeColor, enviornment.dayTimeColor, 0.5f);
		CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation3"), transform.Find("CameraSetup/CameraTarget3"),0.01f, false, true);
		solarCell.tr_solarCell.gameObject.SetActive(true);
		transform.Find("Setup/Solar Panel Setup").gameObject.SetActive(false);

		// Limits the horizontal orbit to -120..-40. ResetValues widens it back to -360..360.
		CameraManager.orbitAngle.x.minimum = -120;
		CameraManager.orbitAngle.x.maximum = -40;
		Tab4Parameters(defaultSunlight);
	}
	/// <summary>
	/// Routes a slider key to its tab's parameter method. Keys that are not in sliderNames are
	/// ignored.
	/// </summary>
	private void OnParameterChange(string _parameterKey)
	{
		if (_parameterKey == sliderNames[0])
		{
			Tab1Parameters(parameterData.slider[sliderNames[0]].value);
		}
		else if (_parameterKey == sliderNames[1])
		{
			Tab2Parameters(parameterData.slider[sliderNames[1]].value);
			// In tab 2, tip 2 is shown each time the slider moves below nightTimeAmount.
			if (parameterData.slider[sliderNames[1]].value < nightTimeAmount)
            {
				PelmeLix.UIManager.ShowTip(2);
            }
		}
		else if (_parameterKey == sliderNames[2])
		{
			Tab3Parameters(parameterData.slider[sliderNames[2]].value);
		}
		else if (_parameterKey == sliderNames[3])
		{
			Tab4Parameters(parameterData.slider[sliderNames[3]].value);
		}
	}
	/// <summary>
	/// Sun, sky and scene brightness follow the slider. Below nightTimeAmount the lamp switches
	/// full on, and SetEnviornmentLight(1) overrides the dark colours just set, so the scene looks
	/// lit by the lamp. For example, 0.1 gives lamp intensity 4.5 and a white floor.
	/// </summary>
	private void Tab1Parameters(float _amount)
	{
		SetSunlightIntensity(_amount);
		SetEnviornmentLight(_amount);
		SetBackgroundLight(_amount);
		if (_amount < nightTimeAmount)
		{
			SetLampLightIntensity(1f);
			SetEnviornmentLight(1f);
		}
		else
		{
			SetLampLightIntensity(0f);
		}
		// Sets the bulb back to white after the grey-to-white lerp in SetLampLightIntensity, so it
		// ends white in both branches.
		streetLamp.bulbMaterial.color = new Color(1f, 1f, 1f, 1f);
	}
	/// <summary>
	/// In tab 2 the lamp is lit from the battery, not directly: sun and sky follow the slider while
	/// BatteryChargeOrDischarge picks the coroutine.
	/// </summary>
	private void Tab2Parameters(float _amount)
	{
		SetSunlightIntensity(_amount);
		BatteryChargeOrDischarge(_amount);
		SetBackgroundLight(_amount);
	}
	/// <summary>
	/// Maps the slider linearly from 0: emission strength 0..5, sunlight particles 0..25, child
	/// particles 0..10 and flare 0..0.9. For example, 0.4 gives 2, 10, 4 and 0.36.
	/// </summary>
	private void Tab3Parameters(float _amount)
	{
		float _tempValue = GetLinearValue(0f, 5f, _amount);
		solarPanel.mat_currentFlow.SetFloat("_EmissionStrength", _tempValue);
		var _sunlightEmissionModule = solarPanel.ps_sunlight.emission;
		_sunlightEmissionModule.rateOverTime = GetLinearValue(0, 25f, _amount);

		var _childSunlightEmissionModule = solarPanel.ps_sunlight.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
		_childSunlightEmissionModule.rateOverTime = GetLinearValue(0, 10f, _amount);
		solarPanel.lf_bulb.brightness = GetLinearValue(0, 0.9f, _amount);
	}
	/// <summary>
	/// Runs only while the solar cell model is active, which happens only after SetupTab4.
	/// </summary>
	private void Tab4Parameters(float _amount)
	{
		if (!solarCell.tr_solarCell.gameObject.activeSelf)
			return;
		var _sunlightEmissionModule = solarCell.ps_sunlight.emission;
		var _childSunlightEmissionModule = solarCell.ps_sunlight.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
		
		// Above nightTimeAmount, current glow maps 0.25..1 onto 0..3 and animation speed maps onto
		// 0.5..2. For example, 0.625 gives glow 1.5 and speed 1.25. At or below the threshold,
		// everything is zeroed and the cell animation is stopped.
		if (_amount > nightTimeAmount)
		{
			float _tempValue = GetLinearValue(nightTimeAmount, 1f, 0, 3f, _amount);
			mat_solarCellCurrentFlow[0].SetFloat("_EmissionStrength", _tempValue);
			mat_solarCellCurrentFlow[1].SetFloat("_EmissionStrength", _tempValue);
			scr_solarCellAnimation.SetAnimationSpeed(GetLinearValue(nightTimeAmount, 1f, 0.5f, 2f, _amount));
			_sunlightEmissionModule.rateOverTime = GetLinearValue(0, 25f, _amount);
			_childSunlightEmissionModule.rateOverTime = GetLinearValue(0, 10f, _amount);
		}
		else
		{
			mat_solarCellCurrentFlow[0].SetFloat("_EmissionStrength", 0f);
			mat_solarCellCurrentFlow[1].SetFloat("_EmissionStrength", 0f);
			_sunlightEmissionModule.rateOverTime = 0f;
			_childSunlightEmissionModule.rateOverTime = 0f;
			scr_solarCellAnimation.StopAnimation();
		}
	}
	/// <summary>
	/// Night stops any charge and starts the discharge unless it is already running. Day sets the
	/// current-flow speed (7 at 0 to 27 at 1, so 0.5 gives 17) and the charge step, stops any
	/// discharge, and starts a charge with the lamp off unless one is running. Repeated moves on
	/// the same side keep the running coroutine.
	/// </summary>
	private void BatteryChargeOrDischarge(float _amount)
	{
		if (_amount < nightTimeAmount)
		{
			if (batteryChargeProcess != null)
			{
				StopCoroutine(batteryChargeProcess);
				batteryChargeProcess = null;
			}
			if (batteryDischargeProcess == null)
			{
				batteryDischargeProcess = BatteryDischarge();
				StartCoroutine(batteryDischargeProcess);
			}
		}
		else
		{
			streetLamp.currentMaterial.SetFloat("_Speed", GetLinearValue(7f, 27f, _amount));
			// At amount 1 this is 0.005 per 0.1 s step, about 20 s from empty to full.
			batteryChargeAmount = _amount * batteryChargeRate;
			if (batteryDischargeProcess != null)
			{
				StopCoroutine(batteryDischargeProcess);
				batteryDischargeProcess = null;
			}
			if (batteryChargeProcess == null)
			{
				TurnOffLampLight();
				batteryChargeProcess = BatteryCharge();
				StartCoroutine(batteryChargeProcess);
			}
		}
	}
	/// <summary>
	/// Particle rates ramp from 0 at nightTimeAmount up to 30 and 10 at full sun. For example,
	/// 0.625 gives 15 and 5.
	/// </summary>
	private void SetSunlightIntensity(float _amount)
	{
		var _sunlightEmissionModule = enviornment.sunlightParticle.emission;
		_sunlightEmissionModule.rateOverTime = GetLinearValue(nightTimeAmount, 1f, 0f, 30f, _amount);
		_sunlightEmissionModule = enviornment.sunlightChildParticle.emission;
		_sunlightEmissionModule.rateOverTime = GetLinearValue(nightTimeAmount, 1f, 0f, 10f, _amount);
		var _sunlightMain = enviornment.sunlightChildParticle.main;
		Color _tempColor = _sunlightMain.startColor.color;
		_tempColor.a = GetLinearValue(nightTimeAmount, 1f, 0f, 255f, _amount);
		_sunlightMain.startColor = _tempColor;
		// At night the roads use a fixed 0.6 grey. In daylight their grey equals the slider value.
		if (_amount < nightTimeAmount)
		{
			_amount = 0.6f;
			tr_road1.GetComponent<Renderer>().material.color = new Color(_amount, _amount, _amount);
			tr_road2.GetComponent<Renderer>().material.color = new Color(_amount, _amount, _amount);
			tr_road3.GetComponent<Renderer>().material.color = new Color(_amount, _amount, _amount);
		}
		else
		{
			tr_road1.GetComponent<Renderer>().material.color = new Color(_amount, _amount, _amount);
			tr_road2.GetComponent<Renderer>().material.color = new Color(_amount, _amount, _amount);
			tr_road3.GetComponent<Renderer>().material.color = new Color(_amount, _amount, _amount);
		}
	}
	/// <summary>
	/// Maps 0..1 onto point light 0..4.5, flare 0..0.9 and bulb colour from dark grey to white.
	/// BatteryDischarge passes in the charge, so the lamp dims as the battery drains.
	/// </summary>
	private void SetLampLightIntensity(float _amount)
	{
		streetLamp.lampPointLight.intensity = GetLinearValue(0, 4.5f, _amount);
		streetLamp.lensFlare.brightness = GetLinearValue(0, 0.9f, _amount);
		streetLamp.bulbMaterial.color = Color.Lerp(new Color(0.2f, 0.2f, 0.2f, 1f), new Color(1f, 1f, 1f, 1f), _amount);
	}
	private void TurnOffLampLight()
	{
		streetLamp.lampPointLight.intensity = 0f;
		streetLamp.lensFlare.brightness = 0f;
		streetLamp.bulbMaterial.color = new Color(1f, 1f, 1f, 1f);
	}
	/// <summary>
	/// Floor brightness is clamped to at least 0.1 so it never turns fully black, and Color.Lerp
	/// clamps the other two to 0..1. Alpha is always 1, which also undoes the fade from
	/// IsolateSolarPanel.
	/// </summary>
	private void SetEnviornmentLight(float _amount)
	{
		enviornment.floorMaterial.color = Color.Lerp(new Color(0f, 0f, 0f, 1f), Color.white, Mathf.Clamp(_amount, 0.1f, 1f));
		solarPanel.mat_solarPanelGlass.color = Color.Lerp(new Color(0f, 0f, 0f, 1f), Color.white, _amount);
		streetLamp.poleMaterial.color = Color.Lerp(new Color(0f, 0f, 0f, 1f), Color.white, _amount);
	}
	/// <summary>
	/// The sky colour lerps from night to day by the slider value, and then the scene materials
	/// follow.
	/// </summary>
	private void SetBackgroundLight(float _amount)
	{
		enviornment.camera.backgroundColor = Color32.Lerp(enviornment.nightTimeColor, enviornment.dayTimeColor, _amount);
		SetEnviornmentLight(_amount);
	}
	/// <summary>
	/// Paints the floor, panel glass and pole black.
	/// </summary>
	private void OnBatteryEmpty()
	{
		enviornment.floorMaterial.color = Color.black;
		solarPanel.mat_solarPanelGlass.color = Color.black;
		streetLamp.poleMaterial.color = Color.black;
	}
	/// <summary>
	/// Unhooks the static UIManager events so they stop calling into a destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
		PelmeLix.UIManager.OnTabChange -= OnTabChange;
	}
	#endregion

	#region HELPER_FUNCTIONS
	/// <summary>
	/// Shows current flowing to the battery and adds batteryChargeAmount every 0.1 s until the
	/// level reaches 1. The last step can pass 1, for example 0.998 + 0.005 = 1.003, and the label
	/// clamps it to 100 %.
	/// </summary>
	private System.Collections.IEnumerator BatteryCharge()
	{
		streetLamp.tr_currentFromBattery.gameObject.SetActive(false);
		streetLamp.tr_currentToBattery.gameObject.SetActive(true);
		while (batteryCharge < 1f)
		{
			batteryCharge += batteryChargeAmount;
			UpdateBatteryDisplay(batteryCharge, true);
			yield return new WaitForSeconds(0.1f);
		}
		UpdateBatteryDisplay(batteryCharge, true);
	}
	/// <summary>
	/// Drains 0.001 every 0.01 s wait, so a full battery takes 1000 steps, about 10 s or more
	/// because each wait ends on a frame. The lamp tracks the charge. The environment is lit by the
	/// higher of the charge and the current slider value; for example, charge 0.6 with slider 0.1
	/// lights it at 0.6.
	/// </summary>
	private System.Collections.IEnumerator BatteryDischarge()
	{
		streetLamp.tr_currentFromBattery.gameObject.SetActive(true);
		streetLamp.tr_currentToBattery.gameObject.SetActive(false);
		while (batteryCharge > 0f)
		{
			batteryCharge -= batteryDischargeRate;
			SetLampLightIntensity(batteryCharge);
			SetEnviornmentLight(Mathf.Clamp(batteryCharge, parameterData.slider[sliderNames[currentTab]].value, float.MaxValue));
			UpdateBatteryDisplay(batteryCharge, false);
			yield return new WaitForSeconds(0.01f);
		}
		UpdateBatteryDisplay(batteryCharge, false);
		streetLamp.tr_currentFromBattery.gameObject.SetActive(false);
	}
	/// <summary>
	/// Block-style display. With n children, each block covers 1/n of the range, and the first k
	/// are shown, where k is the block whose interval (i/n, (i+1)/n] holds the amount. For example,
	/// 5 children and 0.5 show 3 blocks, and 0 shows none.
	/// </summary>
	private void UpdateBatteryDisplay2(float _amount)
	{
		float _step = 1f / tr_batteryChargeDisplay.childCount;
		int _activeBlocksCount = 0;
		for (int i = 0; i < tr_batteryChargeDisplay.childCount; i++)
		{
			tr_batteryChargeDisplay.GetChild(i).gameObject.SetActive(false);
			if (_amount > i * _step && _amount <= (i + 1) * _step)
			{
				_activeBlocksCount = i + 1;
			}
		}
		for (int i = 0; i < _activeBlocksCount; i++)
		{
			tr_batteryChargeDisplay.GetChild(i).gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Child 0 is the fill: its height is 37 × amount (0.5 gives 18.5). Its tint goes from red
	/// toward white while discharging (g and b are 2 × amount, so 0.25 gives 0.5), or from green
	/// toward white while charging (r and b go from 0 at 0.7 to 1 at 1). Child 1's grey goes from 1
	/// at 0.4 to 0 at 0.6, and its key becomes the rounded percent, clamped to 0..100; 0.734 gives
	/// "73 %".
	/// </summary>
	private void UpdateBatteryDisplay(float _amount,bool _isCharging=true)
	{
		tr_batteryChargeDisplay.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(23, GetLinearValue(0, 37, _amount));
		float _tempColor = GetLinearValue(0.4f, 0.6f, 1, 0, _amount);
		tr_batteryChargeDisplay.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = new Color(_tempColor, _tempColor, _tempColor, 1);
		if (!_isCharging)
		{
			_tempColor = GetLinearValue(0f, 0.5f, 0, 1, _amount);
			tr_batteryChargeDisplay.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(1, _tempColor, _tempColor, 1);
		}
		else
		{
			_tempColor = GetLinearValue(0.7f, 1f, 0, 1, _amount);
			tr_batteryChargeDisplay.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = new Color(_tempColor, 1, _tempColor, 1);
		}
		tr_batteryChargeDisplay.GetChild(1).GetComponent<LocalizedText>().key = System.Convert.ToInt32(Mathf.Clamp(_amount * 100, 0, 100)) + " %";
	}
	
	/// <summary>
	/// Maps 0..1 linearly onto startValue..endValue without clamping. For example, (0, 5, 0.5)
	/// returns 2.5.
	/// </summary>
	private float GetLinearValue(float _startValue, float _endValue, float _LinearPoint)
	{
		float _x1 = 0;
		float _x2 = 1;
		float _m = (_endValue - _startValue) / (_x2 - _x1);
		float _b = _startValue - _m * _x1;
		return _m * _LinearPoint + _b;
	}
	/// <summary>
	/// Maps x1..x2 linearly onto startValue..endValue without clamping, and x1 must differ from x2.
	/// For example, (0.25, 1, 0, 3, 0.625) returns 1.5.
	/// </summary>
	private float GetLinearValue(float _x1,float _x2,float _startValue, float _endValue, float _LinearPoint)
	{
		float _m = (_endValue - _startValue) / (_x2 - _x1);
		float _b = _startValue - _m * _x1;
		return _m * _LinearPoint + _b;
	}
	#endregion

	#region COROUTINES
	#endregion

	#region PRIVATE CLASSES
	/// <summary>
	/// Enviornment is a class created in SetInitialParameters, while the other three holders are
	/// structs stored by value in fields.
	/// </summary>
	private class Enviornment
	{
		public Camera camera;
		public Material floorMaterial;
		public ParticleSystem sunlightParticle;
		public ParticleSystem sunlightChildParticle;
		/// <summary>
		/// These are the sky colours blended by the slider in SetBackgroundLight, and taken at the
		/// midpoint in tabs 3 and 4.
		/// </summary>
		public Color32 dayTimeColor = new Color32(64, 155, 229, 255);
		public Color32 nightTimeColor = new Color32(17, 32, 43, 255);
	}
	private struct StreetLamp
	{
		public LensFlare lensFlare;
		public Material bulbMaterial;
		public Material poleMaterial;
		public Material currentMaterial;
		public Light lampPointLight;
		public Transform tr_currentFromBattery;
		public Transform tr_currentToBattery;
	}
	private struct SolarPanel
	{
		public Material mat_solarPanelGlass;
		public Material mat_currentFlow;
		public LensFlare lf_bulb;
		public Transform tr_working;
		public ParticleSystem ps_sunlight;
	}
	private struct SolarCell
	{
		public Transform tr_solarCell;
		public ParticleSystem ps_sunlight;
	}
	#endregion
}
