/*
 * Drives a three-step distillation demo in which the user presses mix, then pour, then heat, and
 * each press plays a timed coroutine of animations, particle effects and liquid-level changes.
 * Start fetches scene objects by fixed child indices, registers world-space buttons and a
 * temperature bubble with UIManager, and subscribes OnParameterChange to UIManager's static change
 * event, which routes each button key to one coroutine. Only mix is enabled at first. Each
 * coroutine disables its own button on entry and enables the next one at its end, so the steps run
 * in order and once each.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;
using DG.Tweening;

public class GARNOVO090208_SeparationOfTwoMiscibleLiquidsByDistillation : MonoBehaviour
{
    [SerializeField] Transform tr_cameraTarget;
    [SerializeField] Transform tr_cameraLocationForZoom;

    [Space(20)]
    [SerializeField] Transform tr_acetoneConicalFlask;
    [SerializeField] Transform tr_waterConicalFlask;
    [SerializeField] Transform tr_beaker;

    [SerializeField] Animation anim_placeThermometerAndCork;

    [SerializeField] ParticleSystem ps_bunsenFlame;

    [SerializeField] Transform tr_distillationSetup;
    [SerializeField] ParticleSystem ps_smokeInCondenser;

    /// <summary>
    /// Filled by CreateUI after every control is registered; ShowButton, HideButton and the
    /// temperature calls all index into it, so nothing may touch it before CreateUI runs.
    /// </summary>
    ParameterData parameterData;
    /// <summary>
    /// OnParameterChange compares incoming keys against these strings, so each must equal the key
    /// the control was registered under.
    /// </summary>
    string str_simulation = "simulation";
    string str_mix = "mix";
    string str_pour = "pour";
    string str_heat = "heat";
    string str_temperature = "temperature";

    // out
    Animation anim_pourAcetone;
    LiquidVolumeAnimator liquid_acetone;
    ParticleSystem ps_acetone;
    GameObject go_acetoneLabel;
    /// <summary>
    /// Names the clip that the pause and resume helpers act on for the acetone flask.
    /// </summary>
    string str_pourAcetone = "GARNOVO0902_PourAcetoneOrEthanol";

    // in
    Animation anim_pourWater;
    LiquidVolumeAnimator liquid_water;
    ParticleSystem ps_water;
    GameObject go_waterLabel;
    string str_pourWater = "GARNOVO0902_PourWater";

    Animation anim_pourBeaker;
    LiquidVolumeAnimator liquid_mixture;
    ParticleSystem ps_mixture;
    GameObject go_mixtureInBeakerLabel;
    GameObject go_acetoneInBeakerLabel;
    string str_pourBeaker = "GARNOVO090208_PourBeaker";

    LiquidVolumeAnimator liquid_flask;
    ParticleSystem ps_smokesInFlask;
    GameObject go_mixtureInFlaskLabel;
    GameObject go_waterInFlaskLabel;

    // heating
    Transform tr_mercury;
    /// <summary>
    /// Target of the first heating phase, paired in OnHeat with a mercury scale of 8.95 over the
    /// same 10 s.
    /// </summary>
    float boilingPointOfAcetone = 56.0f; // degrees
    /// <summary>
    /// Target of the second heating phase after the labels switch, paired with a mercury scale of
    /// 11.75 over 14 s.
    /// </summary>
    float simualtionStoppingTemperature = 76.0f; // degrees

    void Start()
    {
        // SetInitialParameters must come after both of these calls: it hides labels found by
        // GetReferences and disables buttons through the parameterData that CreateUI assigns.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Finds components by position in each hierarchy. On the flasks and beaker, child 1 holds the
    /// liquid, child 2 the pour particles and child 3 (and 4 on the beaker) the labels, so
    /// reordering children in the scene breaks these lookups.
    /// </summary>
    void GetReferences()
    {
        // out
        anim_pourAcetone = tr_acetoneConicalFlask.GetComponent<Animation>();
        liquid_acetone = tr_acetoneConicalFlask.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_acetone = tr_acetoneConicalFlask.GetChild(2).GetComponent<ParticleSystem>();
        go_acetoneLabel = tr_acetoneConicalFlask.GetChild(3).gameObject;

        // in
        anim_pourWater = tr_waterConicalFlask.GetComponent<Animation>();
        liquid_water = tr_waterConicalFlask.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_water = tr_waterConicalFlask.GetChild(2).GetComponent<ParticleSystem>();
        go_waterLabel = tr_waterConicalFlask.GetChild(3).gameObject;

        anim_pourBeaker = tr_beaker.GetComponent<Animation>();
        liquid_mixture = tr_beaker.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_mixture = tr_beaker.GetChild(2).GetComponent<ParticleSystem>();
        go_mixtureInBeakerLabel = tr_beaker.GetChild(3).gameObject;
        go_acetoneInBeakerLabel = tr_beaker.GetChild(4).gameObject;

        // In the distillation setup the flask liquid sits one level deeper, under child 0, and
        // children 1 to 3 are the flask smoke and the two flask labels.
        liquid_flask = tr_distillationSetup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_smokesInFlask = tr_distillationSetup.GetChild(1).GetComponent<ParticleSystem>();
        go_mixtureInFlaskLabel = tr_distillationSetup.GetChild(2).gameObject;
        go_waterInFlaskLabel = tr_distillationSetup.GetChild(3).gameObject;

        // The mercury column is the first grandchild of the thermometer-and-cork animation object,
        // so it moves with that object and is stretched during heating.
        tr_mercury = anim_placeThermometerAndCork.transform.GetChild(0).GetChild(0);

    }

    /// <summary>
    /// The change event belongs to the UIManager type, not to this object, so the handler must be
    /// removed here or it would still be called after this object is gone.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        UIManager.AddWorldSpaceButton(str_simulation, str_mix, tr_acetoneConicalFlask, new Vector3(0.5f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_pour, tr_beaker, new Vector3(0.0f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_heat, ps_bunsenFlame.transform, new Vector3(1.0f, 0.0f, 0f));
        UIManager.AddTemperatureBubble(str_simulation, str_temperature, 25f, 100f, 25f, tr_distillationSetup, new Vector3(-1.8f, 0f, 0f), 1.5f);
        // Read after all controls are added, so the returned data holds the three buttons and the
        // temperature bubble under the keys above.
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // Pour and heat are enabled later, each at the end of the coroutine before it.
        HideButton(str_pour);
        HideButton(str_heat);
        go_mixtureInBeakerLabel.SetActive(false);
        go_acetoneInBeakerLabel.SetActive(false);
        go_mixtureInFlaskLabel.SetActive(false);
        go_waterInFlaskLabel.SetActive(false);
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// A key that matches none of the three strings is ignored.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_mix)
            StartCoroutine(OnMix());

        else if (_parameter == str_pour)
            StartCoroutine(OnPour());

        else if (_parameter == str_heat)
            StartCoroutine(OnHeat());
    }

    /// <summary>
    /// Pours acetone, then water, with the same timing. The flask clip plays, particles start at
    /// 0.835 s, the clip is paused for one second while the stream runs, and then it resumes. Each
    /// liquid takes 0.835 + 0.165 + 1 + 1 = 3 s, so pour is enabled about 6 s after the press.
    /// </summary>
    IEnumerator OnMix()
    {
        HideButton(str_mix);

        // out
        anim_pourAcetone.Play();
        yield return new WaitForSeconds(0.835f);     // time taken before the flask is 90% empty
        ps_acetone.Play();
        Utilities.ChangeLiquidLevel(liquid_acetone, 0f, 0.835f);
        yield return new WaitForSeconds(0.165f);     // time remaining for empty
        // The beaker target is 0.25 after acetone and 0.5 after water, so the second pour stacks
        // on the first.
        Utilities.ChangeLiquidLevel(liquid_mixture, 0.25f, 1.0f);
        Utilities.PauseAnimation(anim_pourAcetone, str_pourAcetone);
        yield return new WaitForSeconds(1.0f);  // wait while beaker is filled
        ps_acetone.Stop();
        go_acetoneLabel.SetActive(false);
        Utilities.ResumeAnimation(anim_pourAcetone, str_pourAcetone, 1f);
        yield return new WaitForSeconds(1.0f); // wait while flask reaches 0 volume fill

        // in
        anim_pourWater.Play();
        yield return new WaitForSeconds(0.835f);     // time taken before the flask is 90% empty
        ps_water.Play();
        Utilities.ChangeLiquidLevel(liquid_water, 0f, 0.835f);
        yield return new WaitForSeconds(0.165f);     // time remaining for empty
        Utilities.ChangeLiquidLevel(liquid_mixture, 0.5f, 1.0f);
        Utilities.PauseAnimation(anim_pourWater, str_pourWater);
        yield return new WaitForSeconds(1.0f);  // wait while beaker is filled
        ps_water.Stop();
        go_waterLabel.SetActive(false);
        Utilities.ResumeAnimation(anim_pourWater, str_pourWater, 1f);
        yield return new WaitForSeconds(1.0f); // wait while flask reaches 0 volume fill

        go_mixtureInBeakerLabel.SetActive(true);
        ShowButton(str_pour);
    }

    IEnumerator OnPour()
    {
        HideButton(str_pour);

        anim_pourBeaker.Play();
        yield return new WaitForSeconds(1.503f);     // time taken before the flask is 90% empty
        ps_mixture.Play();
        // The beaker drains to 0 over 2.167 s while the distillation flask rises to 0.3 over 2 s,
        // starting 0.167 s later. Draining to zero here lets IncrementBeakerLiquidLevel later
        // build the collected liquid up from empty.
        Utilities.ChangeLiquidLevel(liquid_mixture, 0f, 2.167f);
        yield return new WaitForSeconds(0.167f);     // time remaining for empty
        Utilities.ChangeLiquidLevel(liquid_flask, 0.3f, 2.0f);
        Utilities.PauseAnimation(anim_pourBeaker, str_pourBeaker);
        yield return new WaitForSeconds(2.0f);  // wait while beaker is filled
        ps_mixture.Stop();
        go_mixtureInBeakerLabel.SetActive(false);
        Utilities.ResumeAnimation(anim_pourBeaker, str_pourBeaker, 1f);
        yield return new WaitForSeconds(1.0f); // wait while flask reaches 0 volume fill

        go_mixtureInFlaskLabel.SetActive(true);
        ShowButton(str_heat);
    }

    /// <summary>
    /// Runs heating as a fixed timeline. The thermometer is placed over 2.167 s, the temperature
    /// rises to 56 over 10 s while the camera zooms, then tip 1 and the flask vapour appear.
    /// Condenser vapour follows 4 s later, and after 9.93 s more the beaker starts filling. After
    /// another 31 s the labels switch and heating continues to 76, and finally the condenser
    /// effects, the filling, the flame and the bubble are stopped.
    /// </summary>
    IEnumerator OnHeat()
    {
        HideButton(str_heat);

        anim_placeThermometerAndCork.Play();
        // wait till the thermometer and cork are placed
        yield return new WaitForSeconds(2.167f);
        ps_bunsenFlame.Play();
        parameterData.temperatureBubble[str_temperature].ChangeTemperature(boilingPointOfAcetone, 10.0f, false);
        Utilities.ScaleObject(tr_mercury, new Vector3(1f, 8.95f, 1f), 10f);
        CameraManager.ChangeCameraTarget(tr_cameraLocationForZoom, tr_cameraTarget, 1.0f, true, false);
        yield return new WaitForSeconds(10.0f);

        UIManager.ShowTip(1);

        ps_smokesInFlask.Play();
        yield return new WaitForSeconds(4.0f);
        ps_smokeInCondenser.Play();
        yield return new WaitForSeconds(9.93f);

        // Called by method name, once at start and then every second until the CancelInvoke below.
        // Between the two calls lie 31 + 4 + 2.3 + 0.9 + 6.5 + 0.23 = 44.93 s, which gives about
        // 45 calls and a beaker level near 45 × 0.0067 ≈ 0.30.
        InvokeRepeating("IncrementBeakerLiquidLevel", 0f, 1.0f);
        // The flask falls from 0.3 to 0.18 over roughly the same 45 s span in which the beaker
        // fills.
        Utilities.ChangeLiquidLevel(liquid_flask, 0.18f, 45f);

        UIManager.ShowTip(2);

        yield return new WaitForSeconds(31.0f);
        go_mixtureInFlaskLabel.SetActive(false);
        go_acetoneInBeakerLabel.SetActive(true);
        go_waterInFlaskLabel.SetActive(true);
        ps_smokesInFlask.Stop();

        // The condenser shutdown below starts 4 s into this 14 s rise, so the two overlap.
        parameterData.temperatureBubble[str_temperature].ChangeTemperature(simualtionStoppingTemperature, 14.0f, false);
        Utilities.ScaleObject(tr_mercury, new Vector3(1f, 11.75f, 1f), 14f);
        yield return new WaitForSeconds(4.0f);

        // stop smoke chain in condenser in 4 batches
        ps_smokeInCondenser.Stop(false); // child particles keep playing
        yield return new WaitForSeconds(2.3f);
        // Children are stopped in index order 0, 1 and 2, at 2.3, 3.2 and 9.7 s after the parent,
        // and the beaker stops filling 0.23 s after the last one.
        ps_smokeInCondenser.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(0.9f);
        ps_smokeInCondenser.transform.GetChild(1).GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(6.5f);
        ps_smokeInCondenser.transform.GetChild(2).GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(0.23f);
        CancelInvoke("IncrementBeakerLiquidLevel");

        // No button is enabled after this point, so the simulation ends here.
        ps_bunsenFlame.Stop();
        parameterData.temperatureBubble[str_temperature].Disable();
    }

    void IncrementBeakerLiquidLevel()
    {
        // Adds a fixed step with no upper limit; the total is bounded only by how long OnHeat lets
        // the invoke run.
        liquid_mixture.level += 0.0067f;
    }

    void ShowButton(string _buttonKey)
    {
        // Both helpers toggle a world-space button by the key it was registered under in CreateUI.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
}
