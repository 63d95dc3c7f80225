/*
 * Drives a heater, steam, turbine and bulb demo. A heat slider and a world-space on/off button are
 * registered with PelmeLix.UIManager, and its OnParametersChange event routes each change back
 * into this component. Heat is turned into a 0–1 fraction between minHeat and maxHeat, and that
 * fraction sets the steam particles, hiss volume, coil colour, turbine volume and bulb brightness;
 * the turbine's target speed comes from heat/20. Switching on or off schedules the steam after 1 s
 * and the turbine after 1.8 s through Invoke. TurbineRotateCoroutine is started and stopped by
 * name everywhere, so a new run always replaces the old one while it ramps speed, volume and
 * brightness.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO101401_ThermoElectric : MonoBehaviour {
    public Transform    turbineBlades;
    public MeshRenderer mr_coil;

    public Material mat_coil;
    /// <summary>
    /// TurbineRotateCoroutine resets this to 0 and uses it as its lerp progress, so any value set
    /// in the Inspector is overwritten once the turbine starts.
    /// </summary>
    public float    turbineRotationSpeed = 0.01f;

    public List<Sprite>     sprites_heat;
    [Header ("World space buttons")]
    [SerializeField] private Transform tr_cookerBody;
    [SerializeField] private Vector3   vec_switchOnOffHeaterButtonOffset;

    [Header ("Particle System")]
    public ParticleSystem ps_steam;
    public float          minStartLifetime;
    public float          maxStartLifetime;
    public float          minStartSpeed;
    public float          maxStartSpeed;
    public float          minRateOverTime;
    public float          maxRateOverTime;

    [Header ("Bulb")]
    public LensFlare           lf_bulb;
    private BulbIntensityControl scr_bicBulb;
    public float               minLensFlareBrightness;
    public float               maxLensFlareBrightness;

    [Header ("Cooker")]
    public Color col_defaultCookerBase;
    public Color col_minCookerBase;
    public Color col_maxCookerBase;

    public AudioSource as_hiss;
    public AudioSource as_turbine;

    /// <summary>
    /// These module structs wrap ps_steam, so setting their properties in SetSteamStrengthAndSound
    /// changes the particle system itself; SetInitialParameters fills them.
    /// </summary>
    ParticleSystem.MainModule     psMain_steam;
    ParticleSystem.EmissionModule psEmission_steam;

    string              str_simulation = "simulation";
    string              str_heat       = "heat";
    string              key_unit       = "degCelcius";
    [Header ("HeatIronOrCopper Slider")]
    public int     minHeat      = 27;
    public int     maxHeat      = 100;
    public int     defaultHeat  = 40;
    List<string>     str_sliderHeat = new List<string> { "low", "medium", "high" };
    string[]         str_heaterSwitchButtonTexts = new string[] { "switchOnHeater", "switchOffHeater" };
    string           str_switch     = "switch";

    PelmeLix.ParameterData parameterData;

    /// <summary>
    /// TurbineRotateCoroutine applies this speed each frame, and StartTurbineWithDelay compares it
    /// with 0 to tell whether the blades are still turning.
    /// </summary>
    private float currentTurbineSpeed;
    private bool isHeaterOn;
    private float heatSliderValue;

    /// <summary>
    /// Only OnSwitchChange reads this, to stagger the steam Invoke (1 s) and the turbine Invoke
    /// (1.8 s).
    /// </summary>
    private float delay;
    private int checkpointCount;

    private float steamSoundVolume;
    private float minSteamSoundVolume;
    private float maxSteamSoundVolume;

    private float turbineSoundVolume;
    private float minTurbineSoundVolume;
    private float maxTurbineSoundVolume;

    /// <summary>
    /// The UI is created before subscribing, so parameterData is assigned before any change event
    /// can read from it.
    /// </summary>
    void Start(){
        CreateUI();
        SubscribeForEvents();
        SetInitialParameters();
    }

    private void CreateUI () {
        PelmeLix.UIManager.AddTab (str_simulation);
        PelmeLix.UIManager.AddSlider (str_simulation, str_heat, key_unit, minHeat, maxHeat, defaultHeat, 0, sprites_heat, str_sliderHeat);
        PelmeLix.UIManager.AddWorldSpaceButton (str_simulation, str_switch, tr_cookerBody, vec_switchOnOffHeaterButtonOffset, null, str_heaterSwitchButtonTexts);
        parameterData = PelmeLix.UIManager.GetParameterData ();
    }

    private void SubscribeForEvents () {
        PelmeLix.UIManager.OnParametersChange += new PelmeLix.EventManager.eventHandlerWithOneArg<string> (OnParameterChange);        
    }

    /// <summary>
    /// The particle modules and the bulb script are cached before SetSteamStrengthAndSound and
    /// SetBulbIntensity use them. With the heater off, turbine volume and bulb brightness both come
    /// out 0, while the steam settings still follow defaultHeat.
    /// </summary>
    private void SetInitialParameters () {
        scr_bicBulb = lf_bulb.GetComponent<BulbIntensityControl>();

        currentTurbineSpeed = 0f;
        delay = 1f;
        heatSliderValue = defaultHeat;
        isHeaterOn = false;
        minSteamSoundVolume = 0.2f;
        maxSteamSoundVolume = 1f;
        minTurbineSoundVolume = 0.2f;
        maxTurbineSoundVolume = 1f;
        psMain_steam = ps_steam.main;
        psEmission_steam = ps_steam.emission;
        checkpointCount = 0;

        turbineSoundVolume = CalculateSoundVolumeOfTurbine();
        SetSteamStrengthAndSound();
        scr_bicBulb.SetBulbIntensity(CalculateBrightnessOfLensFlare());
        mr_coil.sharedMaterial.color = col_defaultCookerBase;
    }

    /// <summary>
    /// With the heater off the volume is 0. Otherwise it rises from 0.2 to 1 across the heat range;
    /// heat 40 gives t = 13/73 ≈ 0.18 and a volume of about 0.34.
    /// </summary>
    private float CalculateSoundVolumeOfTurbine () {
        if (isHeaterOn == false) return 0f;
        return Mathf.Lerp(minTurbineSoundVolume, maxTurbineSoundVolume, (heatSliderValue - minHeat) / (maxHeat - minHeat));
    }

    private void SetSteamStrengthAndSound () {
        // heatSliderValue is a float, so this division stays floating-point even though the bounds
        // are ints. At defaultHeat 40, _t = (40 − 27) / 73 ≈ 0.18.
        float _t = (heatSliderValue - minHeat) / (maxHeat - minHeat);

        psMain_steam.startSpeed = Mathf.Lerp(minStartSpeed, maxStartSpeed, _t);
        // Lifetime lerps from max to min, so hotter steam moves faster but lives shorter.
        psMain_steam.startLifetime = Mathf.Lerp(maxStartLifetime, minStartLifetime, _t);
        psEmission_steam.rateOverTime = Mathf.Lerp(minRateOverTime, maxRateOverTime, _t);
        
        steamSoundVolume = Mathf.Lerp(minSteamSoundVolume, maxSteamSoundVolume, _t);
        as_hiss.volume = steamSoundVolume;
    }

    private float CalculateBrightnessOfLensFlare () {
        if (isHeaterOn)
            return Mathf.Lerp(minLensFlareBrightness, maxLensFlareBrightness,
                            (heatSliderValue - minHeat) / (maxHeat - minHeat));
        else
            return 0f;
    }

    private void OnDestroy () {
        UnsubscribeEvenets();
        StopAllCoroutines ();
        mat_coil.color = col_defaultCookerBase;
    }

    void UnsubscribeEvenets () {
        PelmeLix.UIManager.OnParametersChange -= new PelmeLix.EventManager.eventHandlerWithOneArg<string>(OnParameterChange);
    }

    /// <summary>
    /// A heat change reads its value from parameterData. A switch event carries no value, so the
    /// current state is toggled.
    /// </summary>
    private void OnParameterChange (string _parameterName) {
        if (_parameterName == str_heat)
            OnHeatChange(parameterData.slider[str_heat].value);
        else if (_parameterName == str_switch)
            OnSwitchChange(!isHeaterOn);
    }

    /// <summary>
    /// The steam follows the new heat whether or not the heater is on; the coil colour and turbine
    /// only react to the on state.
    /// </summary>
    private void OnHeatChange (float _temperatureValue) {
        heatSliderValue = _temperatureValue;
        SetSteamStrengthAndSound();
        StartCoroutine("SetCookerBaseColorCoroutine");
        RotateTurbineIfSwitchedOn();
    }

    /// <summary>
    /// Fades from the current colour to the target in a time proportional to heat: 3 s at maxHeat,
    /// and at heat 40 about (13/73)·3 ≈ 0.53 s.
    /// </summary>
    private IEnumerator SetCookerBaseColorCoroutine () {
        Color _startColor, _endColor;
        _startColor = mr_coil.sharedMaterial.color;
        _endColor = CalulateCookerBaseColor();

        float _t = 0;
        float _requiredTime = (heatSliderValue - minHeat) / (maxHeat - minHeat) * 3f;

        while (_t < 1) {
            _t += Time.deltaTime / _requiredTime;
            mr_coil.material.color = Color.Lerp(_startColor, _endColor, _t);
            yield return true;
        }
    }

    private Color CalulateCookerBaseColor () {
        // When the heater is off, the coil fades back to the default colour whatever the heat.
        if (isHeaterOn == false) return col_defaultCookerBase;
        return Color.Lerp(col_minCookerBase, col_maxCookerBase,
                            (heatSliderValue - minHeat) / (maxHeat - minHeat));
    }

    private void RotateTurbineIfSwitchedOn () {
        if (isHeaterOn) {
            float _endTurbineSpeed = CalculateEndSpeedOfTurbine(heatSliderValue);
            StopCoroutine("TurbineRotateCoroutine");
            StartCoroutine("TurbineRotateCoroutine", _endTurbineSpeed);
        }
    }

    /// <summary>
    /// Heat 40 gives speed 2 and heat 100 gives speed 5. The blades turn speed·60 degrees per
    /// second, so 120°/s at heat 40.
    /// </summary>
    private float CalculateEndSpeedOfTurbine (float _sliderValue) {
        return _sliderValue/20f;
    }

    /// <summary>
    /// Captures the starting speed, volume and brightness, then lerps all three toward their
    /// targets. While the heater is on, progress reaches 1 in 2 s. End volume and brightness are
    /// computed once here, so a run started with the heater off heads to 0 for both.
    /// </summary>
    private IEnumerator TurbineRotateCoroutine (float _endTurbineSpeed) {
        float _tempTurbineSpeed = currentTurbineSpeed;
        float _tempTurbineVolume = turbineSoundVolume;
        float _tempbulbBrightness = scr_bicBulb.brightnessValue;
        
        float _endTurbineVolume = CalculateSoundVolumeOfTurbine();
        float _endBulbBrightness = CalculateBrightnessOfLensFlare();

        turbineRotationSpeed = 0f;

        while  (isHeaterOn) {
            turbineRotationSpeed += Time.deltaTime/2f;
            
            currentTurbineSpeed = Mathf.Lerp(_tempTurbineSpeed, _endTurbineSpeed, turbineRotationSpeed);
            turbineBlades.localEulerAngles += new Vector3(0, 0, -currentTurbineSpeed * Time.deltaTime * 60f);
            turbineSoundVolume = Mathf.Lerp(_tempTurbineVolume, _endTurbineVolume, turbineRotationSpeed);
            scr_bicBulb.SetBulbIntensity(Mathf.Lerp(_tempbulbBrightness, _endBulbBrightness, turbineRotationSpeed));

            as_turbine.volume = turbineSoundVolume;
            
            yield return true;
        }

        // The speed reaches exactly 0 only when the target is 0 and progress hits 1, since
        // Mathf.Lerp clamps. If the heater goes off during a run toward a nonzero target, this
        // loop keeps spinning toward that old target until StopTurbineWhenSwitchedOff restarts the
        // coroutine with target 0.
        while (currentTurbineSpeed != 0f) {
            turbineRotationSpeed += Time.deltaTime/3f;
            
            currentTurbineSpeed = Mathf.Lerp(_tempTurbineSpeed, _endTurbineSpeed, turbineRotationSpeed);
            turbineBlades.localEulerAngles += new Vector3(0, 0, -currentTurbineSpeed * Time.deltaTime * 60f);
            turbineSoundVolume = Mathf.Lerp(_tempTurbineVolume, _endTurbineVolume, turbineRotationSpeed);
            scr_bicBulb.SetBulbIntensity(Mathf.Lerp(_tempbulbBrightness, _endBulbBrightness, turbineRotationSpeed));

            as_turbine.volume = turbineSoundVolume;
            
            yield return true;
        }
        as_turbine.Stop();
    }

    /// <summary>
    /// isHeaterOn is set first because the delayed PlayOrStopSteam and turbine methods read it when
    /// they fire, not when they are scheduled. The coil colour restarts at once.
    /// </summary>
    private void OnSwitchChange (bool _isOn) {
        isHeaterOn = _isOn;

        delay = 1f;
        Invoke ("PlayOrStopSteam", delay);
        delay += 0.8f;
        StartTurbineWithDelay(delay);

        delay = 0f;
        StopCoroutine("SetCookerBaseColorCoroutine");
        StartCoroutine("SetCookerBaseColorCoroutine");
    }

    private void PlayOrStopSteam () {
        if (isHeaterOn) {
            ps_steam.Play();
            StopCoroutine("SlowDownSteamVolume");
            // The fade is stopped first so that one started by an earlier switch-off cannot stop
            // the hiss after the heater is switched back on.
            if (as_hiss.isPlaying == false) {
                as_hiss.volume = steamSoundVolume;
                as_hiss.Play();
            }
        } else {
            ps_steam.Stop();
            StopCoroutine("SlowDownSteamVolume");
            StartCoroutine("SlowDownSteamVolume");
        }
    }

    /// <summary>
    /// Fades the hiss from steamSoundVolume to 0 over 0.5 s, then stops the source.
    /// </summary>
    private IEnumerator SlowDownSteamVolume () {
        float _startVolume, _endVolume;
        _startVolume = steamSoundVolume;
        _endVolume = 0f;

        float _t = 0;
        float _requiredTime = 0.5f;
        while (_t < 1) {
            _t += Time.deltaTime/_requiredTime;
            as_hiss.volume = Mathf.Lerp(_startVolume, _endVolume, _t);
            yield return true;
        }
        as_hiss.Stop();
    }

    /// <summary>
    /// Four cases: off and still spinning schedules a stop; off and still cancels a pending start;
    /// on and still schedules a start; on and spinning cancels a pending stop and schedules a
    /// start.
    /// </summary>
    private void StartTurbineWithDelay (float _delay) {
        if (isHeaterOn == false && currentTurbineSpeed != 0) {
            Invoke ("StopTurbineWhenSwitchedOff", _delay);
        } else if (isHeaterOn == false && currentTurbineSpeed == 0) {
            CancelInvoke ("StartTurbineWhenSwitchedOn");
        } else if (isHeaterOn && currentTurbineSpeed == 0) {
            Invoke ("StartTurbineWhenSwitchedOn", _delay);
        } else if (isHeaterOn) {
            CancelInvoke ("StopTurbineWhenSwitchedOff");
            Invoke ("StartTurbineWhenSwitchedOn", _delay);
        }
    }

    private void StopTurbineWhenSwitchedOff () {
        StopCoroutine("TurbineRotateCoroutine");
        StartCoroutine("TurbineRotateCoroutine", 0);
    }

    /// <summary>
    /// Reads the heat when the Invoke fires, so a slider move during the 1.8 s delay is picked up.
    /// </summary>
    private void StartTurbineWhenSwitchedOn () {
        float _endTurbineSpeed = CalculateEndSpeedOfTurbine(heatSliderValue);
        if (as_turbine.isPlaying == false) {
            as_turbine.volume = turbineSoundVolume;
            as_turbine.Play();
        }

        StopCoroutine("TurbineRotateCoroutine");
        StartCoroutine("TurbineRotateCoroutine", _endTurbineSpeed);
        PelmeLix.UIManager.ShowTip(1);
    }
}
