/*
 * Runs a three-step soap demonstration driven by world-space buttons: pour fills a dropper and
 * drips soap, shake agitates the soft and hard water test tubes and shows foam and scum, and reset
 * restores the scene. Start must resolve child references before the UI and initial state, since
 * SetInitialParameters reads them. OnParameterChange dispatches button keys. Each handler disables
 * its own button, and the coroutine it starts enables the next one, so pour, shake and reset
 * become available in that order. The isSlowDownFoams flag, set and cleared by the result
 * coroutines, lets Update shrink the foam each frame.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class GARNOVO100411_CleaningCapacityOfSoap : MonoBehaviour {

    #region Basic Variables

    [Header("Camera")]
    [SerializeField] private Transform tr_cameraTarget;
    [SerializeField] private Transform tr_cameraLocation;

    [SerializeField] private Transform tr_reagentBottleSetup;
    [SerializeField] private Transform tr_softWaterSetup;
    [SerializeField] private Transform tr_hardWaterSetup;
    PelmeLix.ParameterData parameterData;

    #endregion Basic Variables

    #region Reagent Bottle specific Variables

    Transform tr_dropper;
    LiquidVolumeAnimator liquid_bottle;
    LiquidVolumeAnimator liquid_dropper;
    Animation anim_pourSoap;
    ParticleSystem ps_soapDrop;
    Vector3 vec_initialPositionOfDropper;

    #endregion Reagent Bottle specific Variables

    #region softWater specific Variables

    LiquidVolumeAnimator liquid_softWater;
    MeshRenderer mr_softWater;
    Animation anim_softWaterShakeTestTube;
    Vector3 vec_initialPositionOfHardWaterTestTube;
    Vector3 vec_initialPositionOfSoftWaterFoam;
    ParticleSystem ps_softWaterFoam;
    ParticleSystem.MainModule psMain_softWaterFoam;
    ParticleSystem.MinMaxCurve psMinMax_initialLifeTimeSoftWaterFoam;
    ParticleSystem.MinMaxCurve psMinMax_lifeTimeSoftWaterFoam;
    GameObject go_foamLabel;

    #endregion softWater specific Variables

    #region hardWater specific Variables

    LiquidVolumeAnimator liquid_hardWater;
    MeshRenderer mr_hardWater;
    MeshRenderer mr_hardWaterScum;
    Animation anim_hardWaterShakeTestTube;
    Vector3 vec_initialPositionOfSoftWaterTestTube;
    ParticleSystem ps_hardWaterFoam;
    ParticleSystem.MainModule psMain_hardWaterFoam;
    ParticleSystem.MinMaxCurve psMinMax_initialLifeTimeHardWaterFoam;
    ParticleSystem.MinMaxCurve psMinMax_lifeTimeHardWaterFoam;
    GameObject go_scumLabel;
    bool isSlowDownFoams;

    #endregion hardWater specific Variables

    #region UI Paramters

    string str_cleaningCapacityOfSoap = "cleaningCapacityOfSoap";
    string str_pour = "pour";
    string str_shake =  "shake";
    string str_reset = "reset";

    #endregion UI Paramters

    #region Animations Names

    string str_pourSoap = "GARNOVO100411_PourSoap";
    string str_testTubeRest = "GARNOVO100411_TestTubeRest";
    string str_shakeTestTube = "GARNOVO100411_ShakeTestTube";

    #endregion Animations Names

    #region Shader Property Names

    string surfaceFade = "_SurfaceFade";
    string volumeFade = "_VolumeFade";
    string emissionScalar = "_EmissionScalar";

    #endregion Shader Property Names

    private void Start() {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy() {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Relies on fixed child order. In each setup, child 0's child 1 carries the liquid. For the
    /// water setups, child 1 is the foam and child 2 the label, and for the bottle, child 1 is the
    /// dropper. Reordering the hierarchy breaks these lookups.
    /// </summary>
    private void GetReferences() {
        tr_dropper = tr_reagentBottleSetup.GetChild(1);
        liquid_bottle = tr_reagentBottleSetup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_soapDrop = tr_dropper.Find("DropperDrop").GetComponent<ParticleSystem>();
        liquid_dropper = tr_dropper.Find("DropperLiquid").GetComponent<LiquidVolumeAnimator>();
        anim_pourSoap = tr_dropper.GetComponent<Animation>();

        liquid_softWater = tr_softWaterSetup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
        mr_softWater = liquid_softWater.GetComponent<MeshRenderer>();
        anim_softWaterShakeTestTube = tr_softWaterSetup.GetComponent<Animation>();
        ps_softWaterFoam = tr_softWaterSetup.GetChild(1).GetComponent<ParticleSystem>();
        // MainModule is a handle into the particle system, so later writes through this stored
        // value change the live system.
        psMain_softWaterFoam = ps_softWaterFoam.main;
        go_foamLabel = tr_softWaterSetup.GetChild(2).gameObject;

        liquid_hardWater = tr_hardWaterSetup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
        mr_hardWater = liquid_hardWater.GetComponent<MeshRenderer>();
        mr_hardWaterScum = tr_hardWaterSetup.GetChild(0).GetChild(2).GetComponent<MeshRenderer>();
        anim_hardWaterShakeTestTube = tr_hardWaterSetup.GetComponent<Animation>();
        ps_hardWaterFoam = tr_hardWaterSetup.GetChild(1).GetComponent<ParticleSystem>();
        psMain_hardWaterFoam = ps_hardWaterFoam.main;
        go_scumLabel = tr_hardWaterSetup.GetChild(2).gameObject;
    }

    private void CreateUI() {
        PelmeLix.UIManager.AddTab(str_cleaningCapacityOfSoap);
        PelmeLix.UIManager.AddWorldSpaceButton(str_cleaningCapacityOfSoap, str_pour, tr_reagentBottleSetup, new Vector3(0, 1f));
        // Shake and reset share the same anchor and offset. Only one of them is enabled at a time:
        // shake after pouring, reset after the results.
        PelmeLix.UIManager.AddWorldSpaceButton(str_cleaningCapacityOfSoap, str_shake, tr_softWaterSetup, new Vector3(0.5f, 0.3f));
        PelmeLix.UIManager.AddWorldSpaceButton(str_cleaningCapacityOfSoap, str_reset, tr_softWaterSetup, new Vector3(0.5f, 0.3f));

        parameterData = PelmeLix.UIManager.GetParameterData();
    }

    private void SetInitialParameters() {
        vec_initialPositionOfDropper = tr_dropper.localPosition;
        // Stores rotations, not positions; Reset writes them back as localEulerAngles.
        vec_initialPositionOfSoftWaterTestTube = tr_softWaterSetup.localEulerAngles;
        vec_initialPositionOfSoftWaterFoam = ps_softWaterFoam.transform.position;
        // The starting foam lifetimes are kept because Update shrinks the live values toward zero
        // and later steps restore them.
        psMinMax_initialLifeTimeSoftWaterFoam = psMain_softWaterFoam.startLifetime;
        go_foamLabel.SetActive(false);

        vec_initialPositionOfHardWaterTestTube = tr_hardWaterSetup.localEulerAngles;
        psMinMax_initialLifeTimeHardWaterFoam = psMain_hardWaterFoam.startLifetime;
        go_scumLabel.SetActive(false);

        HideButton(str_shake);
        HideButton(str_reset);
    }

    private void HideButton(string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    private void SubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter) {
        if (_parameter == str_pour) {
            OnPour();
        }
        else if (_parameter == str_shake) {
            OnShake();
        }
        else if (_parameter == str_reset) {
            OnReset();
        }
    }

    private void OnPour() {
        HideButton(str_pour);
        StartCoroutine(PourSoap());
    }

    /// <summary>
    /// The dropper is filled by 0.3 while the bottle drops by 0.05, both over 0.5 s. The pour clip
    /// then pauses twice. In each pause SoapDrop fires at 0, 0.5 and 1.0 s before it is cancelled
    /// at 1.4 s, so normally three drops of 0.05 each; the 0.3 total across both pauses empties the
    /// dropper.
    /// </summary>
    IEnumerator PourSoap() {
        // Not awaited; it runs beside the dropper fill, which takes the same time.
        StartCoroutine(ChangeLiquidLevelBy(liquid_bottle, -0.05f, 0.5f));
        yield return StartCoroutine(ChangeLiquidLevelBy(liquid_dropper, 0.3f, 0.5f));
        anim_pourSoap.Play();
        yield return new WaitForSeconds(0.835f);
        // Pauses the clip so its pose holds while the drops fall.
        PelmeLix.Utilities.PauseAnimation(anim_pourSoap, str_pourSoap);
        InvokeRepeating("SoapDrop", 0, 0.5f);
        yield return new WaitForSeconds(1.4f);
        CancelInvoke("SoapDrop");
        PelmeLix.Utilities.ResumeAnimation(anim_pourSoap, str_pourSoap, 1);
        yield return new WaitForSeconds(0.498f);
        PelmeLix.Utilities.PauseAnimation(anim_pourSoap, str_pourSoap);
        InvokeRepeating("SoapDrop", 0, 0.5f);
        yield return new WaitForSeconds(1.4f);
        CancelInvoke("SoapDrop");
        PelmeLix.Utilities.ResumeAnimation(anim_pourSoap, str_pourSoap, 1);
        yield return new WaitForSeconds(1.328f);
        // Shake becomes available only once the whole pour sequence has finished.
        ShowButton(str_shake);
    }

    /// <summary>
    /// Moves the level from its current value by _changeBy over _timeToChange seconds. The step is
    /// added before lerping, and Mathf.Lerp clamps t to 1, so the last frame lands exactly on the
    /// end level; for example, 0.6 with -0.05 ends at 0.55.
    /// </summary>
    IEnumerator ChangeLiquidLevelBy(LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _timeToChange) {
        float _startLevel = _liquidAnimator.level;
        float _endLevel = _startLevel + _changeBy;

        float _normalizedTimeLapse = 0;
        while (_normalizedTimeLapse < 1) {

            _normalizedTimeLapse += Time.deltaTime / _timeToChange;
            _liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLapse);
            yield return true;

        }
    }

    /// <summary>
    /// Each call removes 0.05 from the dropper level, with no lower bound.
    /// </summary>
    private void SoapDrop() {
        ps_soapDrop.Play();
        liquid_dropper.level -= 0.05f;
    }

    private void ShowButton(string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void OnShake() {
        HideButton(str_shake);
        StartCoroutine(ShakeTestTubesAndShowResult());
    }

    /// <summary>
    /// Both tubes play their default clips together. The results start after 1 s, and the rest clip
    /// plays 3 s later.
    /// </summary>
    IEnumerator ShakeTestTubesAndShowResult() {

        anim_softWaterShakeTestTube.Play();
        anim_hardWaterShakeTestTube.Play();

        yield return new WaitForSeconds(1f);

        StartCoroutine(ShowSoftWaterResult());
        StartCoroutine(ShowHardWaterResult());

        yield return new WaitForSeconds(3f);

        PelmeLix.Utilities.PlayAnimation(anim_softWaterShakeTestTube, str_testTubeRest);
        PelmeLix.Utilities.PlayAnimation(anim_hardWaterShakeTestTube, str_testTubeRest);

        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Emission rises to 2 over 3 s while foam plays with its original lifetime restored, since an
    /// earlier Update may have shrunk it. At 4 s the label shows and foam slows to 0.2. Emission
    /// then falls back to 0.6 over 5 s, reset appears at about 9 s, and at about 11 s the flag
    /// starts Update's foam shrink.
    /// </summary>
    IEnumerator ShowSoftWaterResult() {
        StartCoroutine(ChangeLiquidMaterialColor(mr_softWater, 2, 3));
        psMain_softWaterFoam.startLifetime = psMinMax_initialLifeTimeSoftWaterFoam;
        ps_softWaterFoam.Play();

        yield return new WaitForSeconds(4);

        go_foamLabel.SetActive(true);
        psMain_softWaterFoam.simulationSpeed = 0.2f;
        PelmeLix.UIManager.ShowTip(1);
        yield return StartCoroutine(ChangeLiquidMaterialColor(mr_softWater, 0.6f, 5f));
        ShowButton(str_reset);

        yield return new WaitForSeconds(2);

        isSlowDownFoams = true;
        psMain_softWaterFoam.simulationSpeed = 0.5f;
    }

    /// <summary>
    /// Follows the soft timeline up to 4 s, then fades the scum in and slows the foam. It clears
    /// isSlowDownFoams at about 6 s, before the soft coroutine sets it at about 11 s. Hard water
    /// emission stays at 2 until Reset.
    /// </summary>
    IEnumerator ShowHardWaterResult() {
        StartCoroutine(ChangeLiquidMaterialColor(mr_hardWater, 2, 3));
        psMain_hardWaterFoam.startLifetime = psMinMax_initialLifeTimeHardWaterFoam;
        ps_hardWaterFoam.Play();

        yield return new WaitForSeconds(4);

        go_scumLabel.SetActive(true);
        // Targets opaque white; Reset sets the scum alpha back to 0.
        PelmeLix.Utilities.ChangeMaterialColor(mr_hardWaterScum.material, new Color32(255, 255, 255, 255), 5);
        psMain_hardWaterFoam.simulationSpeed = 0.2f;

        yield return new WaitForSeconds(2);

        isSlowDownFoams = false;
        psMain_hardWaterFoam.simulationSpeed = 0.5f;
        PelmeLix.UIManager.ShowTip(2);
    }

    /// <summary>
    /// Despite the name, animates the material's _EmissionScalar float from its current value to
    /// _finalFade over _timeToChange seconds, with the same clamped last step as
    /// ChangeLiquidLevelBy.
    /// </summary>
    IEnumerator ChangeLiquidMaterialColor(MeshRenderer _mr, float _finalFade, float _timeToChange) {
        float _startFade = _mr.material.GetFloat(emissionScalar);

        float _normalizedTimeLapse = 0;
        while (_normalizedTimeLapse < 1) {
            _normalizedTimeLapse += Time.deltaTime / _timeToChange;
            float _tempFade = Mathf.Lerp(_startFade, _finalFade, _normalizedTimeLapse);
            _mr.material.SetFloat(emissionScalar, _tempFade);
            yield return true;
        }
    }

    #region Reset

    /// <summary>
    /// Stopping coroutines and invokes first halts any result timeline or drip still running, so
    /// none can re-enable a button or change foam after the restore. CancelInvoke must run before
    /// Reset is scheduled, or that call would be cancelled too. Reset is called by name 0.1 s
    /// later.
    /// </summary>
    private void OnReset() {
        HideButton(str_reset);
        StopAllCoroutines();
        CancelInvoke();
        StopAllAnimations();
        StopAllParticleSystems();
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);
        Invoke("Reset", 0.1f);
    }

    private void StopAllAnimations() {
        anim_pourSoap.Stop();
        anim_softWaterShakeTestTube.Stop();
        anim_hardWaterShakeTestTube.Stop();
    }

    private void StopAllParticleSystems() {
        ps_soapDrop.Stop();

        ps_softWaterFoam.Stop();
        // Foam simulation speed stays at 1.5 until the next result slows it to 0.2.
        psMain_softWaterFoam.simulationSpeed = 1.5f;
        psMain_softWaterFoam.startLifetime = psMinMax_initialLifeTimeSoftWaterFoam;
        ps_softWaterFoam.gameObject.SetActive(false);
        ps_softWaterFoam.gameObject.SetActive(true);

        ps_hardWaterFoam.Stop();
        psMain_hardWaterFoam.simulationSpeed = 1.5f;
        psMain_hardWaterFoam.startLifetime = psMinMax_initialLifeTimeHardWaterFoam;
        ps_hardWaterFoam.gameObject.SetActive(false);
        ps_hardWaterFoam.gameObject.SetActive(true);
    }

    /// <summary>
    /// Levels are fixed values, not recorded ones: the bottle is set to 0.6 and the dropper
    /// emptied. Emission 0.6 matches where the soft result fade ends. Scum alpha 0 hides it until
    /// the next result fades it in.
    /// </summary>
    private void Reset() {
        isSlowDownFoams = false;
        go_foamLabel.SetActive(false);
        go_scumLabel.SetActive(false);

        tr_dropper.localPosition = vec_initialPositionOfDropper;
        liquid_bottle.level = 0.6f;
        liquid_dropper.level = 0;

        tr_softWaterSetup.localEulerAngles = vec_initialPositionOfSoftWaterTestTube;
        mr_softWater.material.SetFloat(emissionScalar, 0.6f);
        ps_softWaterFoam.transform.position = vec_initialPositionOfSoftWaterFoam;

        tr_hardWaterSetup.localEulerAngles = vec_initialPositionOfHardWaterTestTube;
        mr_hardWater.material.SetFloat(emissionScalar, 0.6f);
        mr_hardWaterScum.material.color = new Color32(255, 255, 255, 0);

        ShowButton(str_pour);
    }

    #endregion Reset

    /// <summary>
    /// Runs only while the flag is set. Each frame, soft foam sinks 0.008 units per second in world
    /// space, and both foam lifetimes lerp toward 0 by Time.deltaTime * 20. At 60 fps that keeps
    /// about two thirds per frame, so a lifetime of 1 falls below 0.001 in about 17 frames. With a
    /// frame time of 0.05 s or more, the factor reaches 1 and the lifetime hits 0 at once.
    /// </summary>
    private void Update() {
        if (!isSlowDownFoams)
            return;

        ps_softWaterFoam.transform.position -= new Vector3(0, Time.deltaTime * 0.008f, 0);
        psMinMax_lifeTimeSoftWaterFoam = psMain_softWaterFoam.startLifetime;
        psMinMax_lifeTimeSoftWaterFoam.constantMin = Mathf.Lerp(psMinMax_lifeTimeSoftWaterFoam.constantMin, 0, Time.deltaTime * 20);
        psMinMax_lifeTimeSoftWaterFoam.constantMax = Mathf.Lerp(psMinMax_lifeTimeSoftWaterFoam.constantMax, 0, Time.deltaTime * 20);
        psMain_softWaterFoam.startLifetime = psMinMax_lifeTimeSoftWaterFoam;
        // Soft foam stops when either bound is small and also hides its label. Hard foam checks
        // only constantMin and leaves the scum label showing.
        if (psMinMax_lifeTimeSoftWaterFoam.constantMin <= 0.001f || psMinMax_lifeTimeSoftWaterFoam.constantMax <= 0.001f) {
            ps_softWaterFoam.Stop();
            go_foamLabel.SetActive(false);
        }

        psMinMax_lifeTimeHardWaterFoam = psMain_hardWaterFoam.startLifetime;
        psMinMax_lifeTimeHardWaterFoam.constantMin = Mathf.Lerp(psMinMax_lifeTimeHardWaterFoam.constantMin, 0, Time.deltaTime * 20);
        psMinMax_lifeTimeHardWaterFoam.constantMax = Mathf.Lerp(psMinMax_lifeTimeHardWaterFoam.constantMax, 0, Time.deltaTime * 20);
        psMain_hardWaterFoam.startLifetime = psMinMax_lifeTimeHardWaterFoam;
        if (psMinMax_lifeTimeHardWaterFoam.constantMin <= 0.001f) {
            ps_hardWaterFoam.Stop();
        }
    }
}
