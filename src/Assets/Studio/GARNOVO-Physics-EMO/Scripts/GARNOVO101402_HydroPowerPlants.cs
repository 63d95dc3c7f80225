/*
 * Runs a two-tab hydro power plant demo. The first tab shows the whole plant; the second shows a
 * cross-section, where a world-space button opens or closes the control gate and a 1–3 slider sets
 * the water level. Opening the gate runs a timed coroutine that lifts the gate, starts the
 * scrolling water material and three particle systems in turn, sets isWaterFlowing so Update spins
 * the turbine, and lights the bulb; closing reverses this. Slider changes go through
 * SetWaterFlowRate, which rescales the reservoir, scroll speeds, particle speeds and turbine spin,
 * and the bulb too while water flows. Tab changes stop running coroutines, close the gate and move
 * the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO101402_HydroPowerPlants : MonoBehaviour {
    public Material[] mat_waterFlow;

    /// <summary>
    /// Tab names double as UIManager keys; the slider and the gate button are placed on the second
    /// one.
    /// </summary>
    private string[] key_tabs = { "Hydro Power Plant", "Working" };
    private string key_sliderName = "slider1";
    private string key_controlGateButton = "ControlGates";

    private Transform tr_turbine;
    private Transform tr_controlGate;
    private Transform tr_ReserviourWater;
    private Transform tr_waterParticleSystem;
    private Transform tr_ReserviourWaterCS;
    private LensFlare lf_bulb;

    private Vector3 vec_turbineRotation;
    private float turbineSpinVelocity;
    private bool isWaterFlowing;
    private bool isControlGateOpen;
    /// <summary>
    /// Holds the running bulb coroutine so SetBulbFlareIntensity can stop it before starting
    /// another.
    /// </summary>
    private IEnumerator setBulbFlareCoroutine;
    private PelmeLix.ParameterData parameters;

    private ParticleSystem ps_endWater;
    private ParticleSystem ps_horizontalWater;
    private ParticleSystem ps_inclinedWater;

    private void Start () {
        CreateUI ();
        SetInitialParameters ();
        SubscribeEvents ();
    }

    /// <summary>
    /// Objects are found by child path under this transform, so the scene hierarchy must keep these
    /// names.
    /// </summary>
    private void SetInitialParameters () {
        vec_turbineRotation = new Vector3 (-90f, 0f, -180f);
        tr_turbine = transform.Find ("Turbine");
        tr_controlGate = transform.Find ("ControlGates");
        tr_ReserviourWater = transform.Find ("Land/Water_Reservoir");
        tr_ReserviourWaterCS = transform.Find ("Water_Reservoir_CS");
        lf_bulb = transform.Find ("StreetLight/Bulb/Flare").GetComponent<LensFlare> ();
        tr_waterParticleSystem = transform.Find ("Working Setup/WaterParticleSystem");
        mat_waterFlow[1].SetFloat ("_EmissionStrength", 0f);

        ps_endWater = transform.Find ("Working Setup/WaterParticleSystem/EndWater").GetComponent<ParticleSystem> ();
        ps_horizontalWater = transform.Find ("Working Setup/WaterParticleSystem/HorizontalWater").GetComponent<ParticleSystem> ();
        ps_inclinedWater = transform.Find ("Working Setup/WaterParticleSystem/InclinedWater").GetComponent<ParticleSystem> ();

        // Level 2 matches the slider's default, so the visuals agree with the UI at start.
        SetWaterFlowRate (2f);
        Invoke ("ShowTip1", 1f);
        Invoke ("ShowTip2", 2f);
    }
    private void ShowTip1 () {
        PelmeLix.UIManager.ShowTip (1);
    }
    private void ShowTip2 () {
        PelmeLix.UIManager.ShowTip (2);
    }

    private void SubscribeEvents () {
        PelmeLix.UIManager.OnParametersChange += new PelmeLix.EventManager.eventHandlerWithOneArg<string> (OnParameterChange);
        PelmeLix.UIManager.OnTabChange += new PelmeLix.EventManager.eventHandlerWithTwoArg<int, int> (OnTabChange);
    }

    private void CreateUI () {
        // Add Tabs
        PelmeLix.UIManager.AddTab (key_tabs[0]);
        PelmeLix.UIManager.AddTab (key_tabs[1]);
        // Add Slider
        PelmeLix.UIManager.AddSlider (key_tabs[1], key_sliderName, string.Empty, 1, 3, 2, 1, null, new List<string> { "low", "medium", "high" });
        // Add World Space Buttons
        PelmeLix.UIManager.AddWorldSpaceButton (key_tabs[1], key_controlGateButton, new Vector3 (-170f, 108f, 0f), null, new string[] { "open", "close" });

        parameters = PelmeLix.UIManager.GetParameterData ();
        // The gate button starts disabled and is enabled only at the end of the second tab's setup
        // or of a gate animation.
        parameters.worldSpaceButton[key_controlGateButton].Disable ();
    }

    /// <summary>
    /// The turbine turns only while isWaterFlowing is true. ControlgateOpenCoroutine sets it
    /// partway through opening; the close coroutine and tab changes clear it.
    /// </summary>
    private void Update () {
        if (isWaterFlowing) {
            SpinTurbine ();
        }
    }

    /// <summary>
    /// StopAllCoroutines can cut a gate animation short. If the gate is closed, the flow visuals
    /// and turbine are forced off here; an open gate is closed by SetupTabCoroutine instead. The
    /// button stays disabled until the new tab finishes its setup.
    /// </summary>
    private void OnTabChange (int _prevScene, int _currentScene) {
        StopAllCoroutines ();
        if (!isControlGateOpen) {
            SetWaterFlowMaterialXSpeed (-1f);
            StopWaterParticle (0);
            StopWaterParticle (1);
            StopWaterParticle (2);
            isWaterFlowing = false;
        }
        parameters.worldSpaceButton[key_controlGateButton].Disable ();
        StartCoroutine (SetupTabCoroutine (_currentScene));
    }

    /// <summary>
    /// On tab 1 the camera moves over 1.4 s, ChangeMaterialsAlpha is called with 1, the full
    /// reservoir is shown, and the view cube call follows the move. On tab 2 the camera moves;
    /// after 0.7 s the cross-section replaces the reservoir and the plant alpha goes toward 0;
    /// after a further 1.4 s the gate button is reset and enabled.
    /// </summary>
    private IEnumerator SetupTabCoroutine (int _currentScene) {
        if (_currentScene == 1) {
            if (isControlGateOpen)
                OpenCloseControlgate ();
            SetBulbFlareIntensity (0);
            CameraManager.ChangeCameraTarget (transform.parent.Find ("CameraSetup/CameraLocation"), transform.parent.Find ("CameraSetup/CameraTarget"), 1.4f, false);
            PelmeLix.Utilities.ChangeMaterialsAlpha (this.transform.Find ("Hydro Energy Plant"), 1f, 0.4f);
            SetCameraValues (1);
            tr_ReserviourWater.gameObject.SetActive (true);
            tr_ReserviourWaterCS.gameObject.SetActive (false);

            yield return new WaitForSeconds (1.4f);
            PelmeLix.UIManager.DisableViewCube (false, false);
        } else if (_currentScene == 2) {
            if (isControlGateOpen)
                OpenCloseControlgate ();
            SetBulbFlareIntensity (0);
            PelmeLix.UIManager.DisableViewCube (true, true);
            CameraManager.ChangeCameraTarget (transform.parent.Find ("CameraSetup/CameraLocation2"), transform.parent.Find ("CameraSetup/CameraTarget2"), 1.4f, false);
            yield return new WaitForSeconds (0.7f);
            tr_ReserviourWater.gameObject.SetActive (false);
            tr_ReserviourWaterCS.gameObject.SetActive (true);
            PelmeLix.Utilities.ChangeMaterialsAlpha (this.transform.Find ("Hydro Energy Plant"), 0f, 0.7f);
            SetCameraValues (2);
            yield return new WaitForSeconds (1.4f);
            parameters.worldSpaceButton[key_controlGateButton].Reset();
            parameters.worldSpaceButton[key_controlGateButton].Enable ();
        }
    }

    /// <summary>
    /// Tab 1 allows orbit angle x of −30 to 30, y of 25 to 70 and a radius of 20 to 40; tab 2
    /// allows a narrower x of 80 to 100, y of 5 to 15 and a radius of 5 to 20.
    /// </summary>
    private void SetCameraValues (int _currentTab) {
        if (_currentTab == 1) {
            CameraManager.orbitAngle.x.minimum = -30f;
            CameraManager.orbitAngle.x.maximum = 30f;
            CameraManager.orbitAngle.y.minimum = 25f;
            CameraManager.orbitAngle.y.maximum = 70f;
            CameraManager.orbitRadius.minimum = 20f;
            CameraManager.orbitRadius.maximum = 40f;
        } else if (_currentTab == 2) {
            CameraManager.orbitAngle.x.minimum = 80f;
            CameraManager.orbitAngle.x.maximum = 100f;
            CameraManager.orbitAngle.y.minimum = 5f;
            CameraManager.orbitAngle.y.maximum = 15f;
            CameraManager.orbitRadius.minimum = 5f;
            CameraManager.orbitRadius.maximum = 20f;
        }
    }

    private void OnParameterChange (string _paramName) {
        if (_paramName == key_controlGateButton)
            OpenCloseControlgate ();
        else if (_paramName == key_sliderName)
            SetWaterFlowRate (parameters.slider[key_sliderName].value);
    }

    /// <summary>
    /// The flag flips at once while the animation runs. The button stays disabled until the
    /// coroutine re-enables it, so button presses cannot start overlapping open and close runs.
    /// </summary>
    private void OpenCloseControlgate () {
        parameters.worldSpaceButton[key_controlGateButton].Disable ();

        if (isControlGateOpen == false) {
            isControlGateOpen = true;
            StartCoroutine (ControlgateOpenCoroutine ());
        } else {
            isControlGateOpen = false;
            StartCoroutine (ControlgateCloseCoroutine ());
        }
    }

    /// <summary>
    /// The gate rises 1 unit over 0.3 s, then the material and particle 0 start. After 1.5 s
    /// particle 1 starts, after 0.1 s the turbine spins, and after 0.3 s the bulb flickers on and
    /// particle 2 starts. After 0.8 s the tips are queued and the button re-enabled, about 3 s in
    /// all.
    /// </summary>
    private IEnumerator ControlgateOpenCoroutine () {
        Vector3 _vec_targetPosition = tr_controlGate.position;
        _vec_targetPosition.y += 1f;
        PelmeLix.Utilities.MoveTowards (tr_controlGate, _vec_targetPosition, 0.3f, PelmeLix.Ease.In);
        yield return new WaitForSeconds (0.3f);
        // The slider value is cast to int, so the scroll speed uses whole levels.
        SetWaterFlowMaterialXSpeed ((int)parameters.slider[key_sliderName].value);
        PlayWaterParticle (0);
        yield return new WaitForSeconds (1.5f);
        PlayWaterParticle (1);
        yield return new WaitForSeconds (0.1f);
        isWaterFlowing = true;
        yield return new WaitForSeconds (0.3f);
        SetBulbFlareIntensity (parameters.slider[key_sliderName].value, true);
        PlayWaterParticle (2);
        yield return new WaitForSeconds (0.8f);
        Invoke ("ShowTip1", 1f);
        Invoke ("ShowTip2", 2f);
        parameters.worldSpaceButton[key_controlGateButton].Enable ();
    }

    private void PlayWaterParticle (int _particleIndex) {
        tr_waterParticleSystem.GetChild (_particleIndex).GetComponent<ParticleSystem> ().Play ();
    }

    /// <summary>
    /// The gate lowers over 0.3 s and the flow material stops after 0.15 s. Particle 1 stops 1.5 s
    /// later; 0.4 s after that particle 2, the turbine and the bulb stop; the button returns 0.2 s
    /// later, 2.25 s in total.
    /// </summary>
    private IEnumerator ControlgateCloseCoroutine () {
        Vector3 _target = tr_controlGate.position;
        _target.y -= 1f;
        PelmeLix.Utilities.MoveTowards (tr_controlGate, _target, 0.3f, PelmeLix.Ease.In);
        yield return new WaitForSeconds (0.15f);
        SetWaterFlowMaterialXSpeed (-1f);
        StopWaterParticle (0);
        yield return new WaitForSeconds (1.5f);
        StopWaterParticle (1);
        yield return new WaitForSeconds (0.4f);
        StopWaterParticle (2);
        isWaterFlowing = false;
        SetBulbFlareIntensity (0f);
        yield return new WaitForSeconds (0.2f);
        parameters.worldSpaceButton[key_controlGateButton].Enable ();
    }

    private void StopWaterParticle (int _particleIndex) {
        tr_waterParticleSystem.GetChild (_particleIndex).GetComponent<ParticleSystem> ().Stop ();
    }

    /// <summary>
    /// The reservoir scale, the first material's scroll, the turbine speed and the particle speeds
    /// always update; the second material and the bulb follow the level only while water flows. At
    /// level 2 the end water's start speed is 2 and the other two simulate at speed 1; at level 3
    /// they are 3 and 1.5.
    /// </summary>
    private void SetWaterFlowRate (float _waterLevel) {
        tr_ReserviourWaterCS.localScale = new Vector3 (1f, PelmeLix.Utilities.GetLinearValue (1f, 3f, 0.9f, 1.1f, _waterLevel), 1f);

        float _waterFlowXSpeed = PelmeLix.Utilities.GetLinearValue (1f, 3f, -0.2f, -2f, _waterLevel);
        mat_waterFlow[0].SetFloat ("_ScrollXSpeed", _waterFlowXSpeed);

        if (isWaterFlowing) {
            SetWaterFlowMaterialXSpeed (_waterLevel);
            SetBulbFlareIntensity (_waterLevel);
        } else {
            SetWaterFlowMaterialXSpeed (-1f);
        }

        // Stored even while the gate is closed, so the turbine uses the current level as soon as
        // flow starts.
        turbineSpinVelocity = PelmeLix.Utilities.GetLinearValue (1f, 3f, 1.5f, 6f, _waterLevel);

        ParticleSystem.MainModule _ps_endWater = ps_endWater.main;
        _ps_endWater.startSpeed = _waterLevel;

        ParticleSystem.MainModule _ps_inclinedWater = ps_inclinedWater.main;
        _ps_inclinedWater.simulationSpeed = _waterLevel/2;

        ParticleSystem.MainModule _ps_horizontalWater = ps_horizontalWater.main;
        _ps_horizontalWater.simulationSpeed = _waterLevel/2;
    }

    /// <summary>
    /// −1 marks no flow and gives a slow −0.1 scroll, ignoring the computed value; any other level
    /// uses the computed speed divided by 4.
    /// </summary>
    private void SetWaterFlowMaterialXSpeed (float _waterLevel) {
        float _waterFlowXSpeed1 = PelmeLix.Utilities.GetLinearValue (1f, 3f, -0.4f, -2f, _waterLevel);
        if (_waterLevel == -1) {
            mat_waterFlow[1].SetFloat ("_ScrollXSpeed", -0.1f);
        } else {
            mat_waterFlow[1].SetFloat ("_ScrollXSpeed", _waterFlowXSpeed1/4);
        }
    }

    /// <summary>
    /// Adds turbineSpinVelocity degrees each frame and subtracts 360 once past 360, so the angle
    /// stays bounded; x and z keep their initial −90 and −180.
    /// </summary>
    private void SpinTurbine () {
        vec_turbineRotation.y += turbineSpinVelocity;
        if (vec_turbineRotation.y > 360)
            vec_turbineRotation.y -= 360f;

        tr_turbine.eulerAngles = vec_turbineRotation;
    }

    /// <summary>
    /// Stops the previous bulb coroutine so only the latest request drives the brightness and a
    /// fade and a flicker do not fight.
    /// </summary>
    private void SetBulbFlareIntensity (float _intensity, bool _flicker = false) {
        if (setBulbFlareCoroutine != null)
            StopCoroutine (setBulbFlareCoroutine);

        setBulbFlareCoroutine = SetBulbFlareIntensityCoroutine (_intensity, _flicker);
        StartCoroutine (setBulbFlareCoroutine);
    }

    /// <summary>
    /// A positive level uses GetLinearValue with the output range 0.4 to 1, optionally after two
    /// half-brightness blinks of 0.05 s on and 0.05 s off (0.2 s). Zero or less fades the current
    /// brightness to 0 over 0.5 s and then sets exactly 0.
    /// </summary>
    private IEnumerator SetBulbFlareIntensityCoroutine (float _intensity, bool _flicker) {
        if (_intensity > 0) {
            float _lensFlareIntensity = PelmeLix.Utilities.GetLinearValue (1f, 3f, 0.4f, 1f, _intensity);

            if (_flicker) {
                for (int i = 0; i < 2; i++) {
                    lf_bulb.brightness = _lensFlareIntensity / 2;
                    yield return new WaitForSeconds (0.05f);
                    lf_bulb.brightness = 0;
                    yield return new WaitForSeconds (0.05f);
                }
            }
            lf_bulb.brightness = _lensFlareIntensity;

        } else {
            float _startIntensity = lf_bulb.brightness;
            float _t = 0f;

            while (_t < 1f) {
                lf_bulb.brightness = Mathf.Lerp (_startIntensity, 0f, _t);
                _t += Time.deltaTime / 0.5f;
                yield return null;
            }
            lf_bulb.brightness = 0f;
        }
    }

    private void UnsubscribeEvents () {
        PelmeLix.UIManager.OnParametersChange -= new PelmeLix.EventManager.eventHandlerWithOneArg<string> (OnParameterChange);
        PelmeLix.UIManager.OnTabChange -= new PelmeLix.EventManager.eventHandlerWithTwoArg<int, int> (OnTabChange);
    }

    /// <summary>
    /// Removes both handlers so the UIManager events stop calling into this destroyed component.
    /// </summary>
    private void OnDestroy () {
        UnsubscribeEvents ();
    }
}
