/*
 * Runs the mix, pour, heat sequence of a distillation demo with ethanol and water. UIManager
 * buttons reach OnParameterChange through a static event, which starts one timed coroutine per
 * key. Each coroutine disables its own button on entry and enables the next at its end, so mix,
 * pour and heat can only run in that order. Here pour also plays a clip that places the flask,
 * heating reaches 78.37 and then 95 degrees with three tips, and a repeating invoke fills the
 * beaker while the flask level falls.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;
using DG.Tweening;

public class GARNOVO090209_SeparationMiscibleFractionalDistillation : MonoBehaviour
{
    [SerializeField] Transform tr_cameraTargetForZoom;
    [SerializeField] Transform tr_cameraLocationForZoom;

    [Space(20)]
    [SerializeField] Transform tr_ethanolConicalFlask;
    [SerializeField] Transform tr_waterConicalFlask;
    [SerializeField] Transform tr_beaker;

    /// <summary>
    /// Serves as the anchor for the temperature bubble in CreateUI and is stretched along y in
    /// OnHeat.
    /// </summary>
    [SerializeField] Transform tr_mercury;
    [SerializeField] ParticleSystem ps_bunsenFlame;

    [SerializeField] Transform tr_distillationSetup;
    [SerializeField] ParticleSystem ps_smokeInCondenser;

    /// <summary>
    /// Assigned by CreateUI; every button and temperature call goes through it, so it must not be
    /// used earlier.
    /// </summary>
    ParameterData parameterData;
    string str_simulation = "simulation";
    string str_mix = "mix";
    string str_pour = "pour";
    string str_heat = "heat";
    string str_temperature = "temperature";

    // out
    Animation anim_pourEthanol;
    LiquidVolumeAnimator liquid_ethanol;
    ParticleSystem ps_ethanol;
    GameObject go_ethanolLabel;
    /// <summary>
    /// Names the clip that the pause and resume helpers act on for the ethanol flask.
    /// </summary>
    string str_pourEthanol = "GARNOVO0902_PourAcetoneOrEthanol";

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
    GameObject go_ethanolInBeakerLabel;
    string str_pourBeaker = "GARNOVO090209_PourBeaker";

    Animation anim_placeFlask;
    LiquidVolumeAnimator liquid_flask;
    ParticleSystem ps_smokesInFlask;
    GameObject go_mixtureInFlaskLabel;
    GameObject go_waterInFlaskLabel;
    /// <summary>
    /// Used only to read the flask-placing clip's length, which sets how long OnPour waits.
    /// </summary>
    string str_placeFlask = "GARNOVO090209_PlaceFlask";

    // heating
    float boilingPointOfEthanol = 78.37f; // degrees
    /// <summary>
    /// Second heating target, paired with a mercury scale of 14.5 over 20 s.
    /// </summary>
    float simualtionStoppingTemperature = 95.0f; // degrees

    void Start()
    {
        // SetInitialParameters needs both earlier calls: it hides labels from GetReferences and
        // disables buttons through parameterData from CreateUI.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Finds components by child index. On the flasks and beaker, child 1 is the liquid, child 2
    /// the pour particles and child 3 (and 4 on the beaker) the labels. In the setup, the root
    /// holds the placing animation, the flask liquid sits under child 1, and children 2 to 4 are
    /// the smoke and the two labels.
    /// </summary>
    void GetReferences()
    {
        // out
        anim_pourEthanol = tr_ethanolConicalFlask.GetComponent<Animation>();
        liquid_ethanol = tr_ethanolConicalFlask.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_ethanol = tr_ethanolConicalFlask.GetChild(2).GetComponent<ParticleSystem>();
        go_ethanolLabel = tr_ethanolConicalFlask.GetChild(3).gameObject;

        // in
        anim_pourWater = tr_waterConicalFlask.GetComponent<Animation>();
        liquid_water = tr_waterConicalFlask.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_water = tr_waterConicalFlask.GetChild(2).GetComponent<ParticleSystem>();
        go_waterLabel = tr_waterConicalFlask.GetChild(3).gameObject;

        anim_pourBeaker = tr_beaker.GetComponent<Animation>();
        liquid_mixture = tr_beaker.GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_mixture = tr_beaker.GetChild(2).GetComponent<ParticleSystem>();
        go_mixtureInBeakerLabel = tr_beaker.GetChild(3).gameObject;
        go_ethanolInBeakerLabel = tr_beaker.GetChild(4).gameObject;

        anim_placeFlask = tr_distillationSetup.GetComponent<Animation>();
        liquid_flask = tr_distillationSetup.GetChild(1).GetChild(1).GetComponent<LiquidVolumeAnimator>();
        ps_smokesInFlask = tr_distillationSetup.GetChild(2).GetComponent<ParticleSystem>();
        go_mixtureInFlaskLabel = tr_distillationSetup.GetChild(3).gameObject;
        go_waterInFlaskLabel = tr_distillationSetup.GetChild(4).gameObject;
    }

    void OnDestroy()
    {
        // The event is static on UIManager, so the handler is removed here to stop calls after
        // this object is destroyed.
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        UIManager.AddWorldSpaceButton(str_simulation, str_mix, tr_ethanolConicalFlask, new Vector3(0.5f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_pour, tr_beaker, new Vector3(0.0f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_heat, ps_bunsenFlame.transform, new Vector3(1.0f, 0.0f, 0f));
        // The bubble is placed relative to the mercury column with a small offset.
        UIManager.AddTemperatureBubble(str_simulation, str_temperature, 25f, 100f, 25f, tr_mercury, new Vector3(-0.4f, 0.5f, 0f), 1.5f);
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // Only mix is usable at start; pour and heat are enabled by the step before them.
        HideButton(str_pour);
        HideButton(str_heat);
        go_mixtureInBeakerLabel.SetActive(false);
        go_ethanolInBeakerLabel.SetActive(false);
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
    /// Unmatched keys are ignored, and a repeated press cannot restart a step because its button is
    /// disabled on entry.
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
    /// Ethanol, then water: the clip plays, particles start at 0.835 s, the clip is held for one
    /// second while the stream runs, and then it resumes. That is 3 s per liquid, or about 6 s
    /// before pour is enabled.
    /// </summary>
    IEnumerator OnMix()
    {
        HideButton(str_mix);
        
        // out
        anim_pourEthanol.Play();
        yield return new WaitForSeconds(0.835f);     // time taken before the flask is 90% empty
        ps_ethanol.Play();
        Utilities.ChangeLiquidLevel(liquid_ethanol, 0f, 0.835f);
        yield return new WaitForSeconds(0.165f);     // time remaining for empty
        // The beaker target is 0.25 after ethanol and 0.5 after water, so the second pour stacks
        // on the first.
        Utilities.ChangeLiquidLevel(liquid_mixture, 0.25f, 1.0f);
        Utilities.PauseAnimation(anim_pourEthanol, str_pourEthanol);
        yield return new WaitForSeconds(1.0f);  // wait while beaker is filled
        ps_ethanol.Stop();
        go_ethanolLabel.SetActive(false);
        Utilities.ResumeAnimation(anim_pourEthanol, str_pourEthanol, 1f);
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

    /// <summary>
    /// Times add up to 1.503 + 0.167 + 2 + 1.666 ≈ 5.3 s for the pour itself, followed by the
    /// flask-placing clip.
    /// </summary>
    IEnumerator OnPour()
    {
        HideButton(str_pour);

        anim_pourBeaker.Play();
        yield return new WaitForSeconds(1.503f);     // time taken before the flask is 90% empty
        ps_mixture.Play();
        // The beaker drains to 0 while the flask rises to 0.3. Starting the beaker from zero lets
        // the later per-second increments show only the collected distillate.
        Utilities.ChangeLiquidLevel(liquid_mixture, 0f, 2.167f);
        yield return new WaitForSeconds(0.167f);     // time remaining for empty
        Utilities.ChangeLiquidLevel(liquid_flask, 0.3f, 2.0f);
        Utilities.PauseAnimation(anim_pourBeaker, str_pourBeaker);
        yield return new WaitForSeconds(2.0f);  // wait while beaker is filled
        ps_mixture.Stop();
        go_mixtureInBeakerLabel.SetActive(false);
        Utilities.ResumeAnimation(anim_pourBeaker, str_pourBeaker, 1f);
        yield return new WaitForSeconds(1.666f); // wait while flask reaches 0 volume fill

        anim_placeFlask.Play();
        // Waiting for the clip's own length keeps heat disabled until the flask is in place,
        // whatever that length turns out to be.
        yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_placeFlask, str_placeFlask));

        go_mixtureInFlaskLabel.SetActive(true);
        ShowButton(str_heat);
    }

    /// <summary>
    /// Heating starts with the flame at once, because the thermometer is already in the scene. The
    /// temperature reaches 78.37 over 10 s, then tips 1 to 3 mark the flask vapour, the condenser
    /// vapour 4 s later and the start of collection 9.93 s after that. After 31 s more the labels
    /// switch and the temperature climbs to 95.
    /// </summary>
    IEnumerator OnHeat()
    {
        HideButton(str_heat);

        ps_bunsenFlame.Play();
        parameterData.temperatureBubble[str_temperature].ChangeTemperature(boilingPointOfEthanol, 10.0f, false);
        Utilities.ScaleObject(tr_mercury, new Vector3(1f, 12.18f, 1f), 10f);
        CameraManager.ChangeCameraTarget(tr_cameraLocationForZoom, tr_cameraTargetForZoom, 1.0f, false, true);
        yield return new WaitForSeconds(10.0f);

        UIManager.ShowTip(1);

        ps_smokesInFlask.Play();
        yield return new WaitForSeconds(4.0f);
        UIManager.ShowTip(2);
        ps_smokeInCondenser.Play();

        yield return new WaitForSeconds(9.93f);

        // Called by name every second until the CancelInvoke below, 31 + 4 + 2.3 + 0.9 + 6.5 +
        // 0.23 = 44.93 s later. That gives about 45 calls and a beaker level near 0.30.
        InvokeRepeating("IncrementBeakerLiquidLevel", 0f, 1.0f);
        Utilities.ChangeLiquidLevel(liquid_flask, 0.18f, 45f);

        UIManager.ShowTip(3);

        yield return new WaitForSeconds(31.0f);
        go_mixtureInFlaskLabel.SetActive(false);
        go_ethanolInBeakerLabel.SetActive(true);
        go_waterInFlaskLabel.SetActive(true);

        ps_smokesInFlask.Stop();
        // This phase lasts 20 s, and the condenser shutdown starts 4 s into it, so the two
        // overlap.
        parameterData.temperatureBubble[str_temperature].ChangeTemperature(simualtionStoppingTemperature, 20.0f, false);
        Utilities.ScaleObject(tr_mercury, new Vector3(1f, 14.5f, 1f), 20f);

        yield return new WaitForSeconds(4.0f);

        // stop smoke chain in condenser in 4 batches
        ps_smokeInCondenser.Stop(false); // child particles keep playing
        yield return new WaitForSeconds(2.3f);
        // Children stop in index order 0, 1 and 2, at 2.3, 3.2 and 9.7 s after the parent.
        ps_smokeInCondenser.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(0.9f);
        ps_smokeInCondenser.transform.GetChild(1).GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(6.5f);
        ps_smokeInCondenser.transform.GetChild(2).GetComponent<ParticleSystem>().Stop();
        yield return new WaitForSeconds(0.23f);
        CancelInvoke("IncrementBeakerLiquidLevel");

        // No button is enabled again after this point, so the simulation ends here.
        ps_bunsenFlame.Stop();
        parameterData.temperatureBubble[str_temperature].Disable();
    }

    void IncrementBeakerLiquidLevel()
    {
        // Adds a fixed, uncapped step; the total depends only on how long OnHeat keeps the invoke
        // running.
        liquid_mixture.level += 0.0067f;
    }

    void ShowButton(string _buttonKey)
    {
        // Both helpers look up a world-space button by its CreateUI key.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
}
