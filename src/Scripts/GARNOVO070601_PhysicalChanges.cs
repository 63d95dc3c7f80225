/*
 * Runs a two-step beaker demonstration driven by world-space buttons. Placing the beaker of ice in
 * sunlight shrinks the ice cubes and raises a water level. Placing it in the freezing mixture then
 * moves a styrofoam box, its cover and a bowl, plays the beaker animation and gives the water a
 * frozen material. Start wires references, registers three buttons under one tab, hides all but
 * the sun button and subscribes to UIManager.OnParametersChange. Each button hides itself, and its
 * coroutine shows the next button only at the end, so the steps can only run in order.
 */
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO070601_PhysicalChanges : MonoBehaviour
{
    #region Public Variables

    [SerializeField]
    Transform tr_beaker;
    [SerializeField]
    Transform[] tr_iceCubesInBeaker;
    [SerializeField]
    LiquidVolumeAnimator liquid_beaker;
    [SerializeField]
    Material mat_freezedWater;
    [SerializeField]
    ParticleSystem ps_sunlight;

    [SerializeField]
    Transform tr_styrofoamBox;

    [Header("Labels")]
    [SerializeField]
    Transform tr_freeingMixtureBowl;
    [SerializeField]
    GameObject go_waterInBeakerLabel;
    [SerializeField]
    GameObject go_frezedWaterInBeaker;
    [SerializeField]
    GameObject go_freezingMixtureLabel;
    [SerializeField]
    GameObject go_iceBoxContainingFreezingMixtureLabel;
    [SerializeField]
    GameObject go_iceBoxLabel;

    #endregion

    #region Private Variables

    /// <summary>
    /// Filled in CreateUI from UIManager. ShowButton and HideButton index its worldSpaceButton map,
    /// so it must be set before any button is shown or hidden.
    /// </summary>
    ParameterData parameterData;

    string str_simulation = "simulation";

    string str_placeInSun = "placeInSun";
    string str_placeInFreezingMixture = "placeInFreezingMixture";
    string str_reset = "reset";

    Animation anim_placeBeaker;

    MeshRenderer mr_liquidBeaker;

    string str_placeBeaker = "GARNOVO070601_PlaceBeaker";
    string str_showBeaker = "GARNOVO070601_ShowBeaker";

    /// <summary>
    /// The second child of tr_styrofoamBox, looked up in GetReferences, so the box needs at least
    /// two children.
    /// </summary>
    Transform tr_styrofoamBoxCover;

    #endregion

    #region Unity CallBacks

    // Use this for initialization
    void Start()
    {
        // Order matters: SetInitialParameters uses the renderer found by GetReferences and the
        // parameterData set by CreateUI.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    #endregion

    #region Class Methods

    private void GetReferences()
    {
        anim_placeBeaker = tr_beaker.GetComponent<Animation>();

        mr_liquidBeaker = liquid_beaker.GetComponent<MeshRenderer>();

        tr_styrofoamBoxCover = tr_styrofoamBox.GetChild(1);
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        // The sun and freezing-mixture buttons share the same offset above the beaker. Only one of
        // them is enabled at a time, so they take the same spot in turn.
        UIManager.AddWorldSpaceButton(str_simulation, str_placeInSun, tr_beaker, new Vector3(0f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_placeInFreezingMixture, tr_beaker, new Vector3(0f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_beaker, new Vector3(-1.3f, 0f, 0f));

        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        HideButton(str_placeInFreezingMixture);
        HideButton(str_reset);

        // The beaker starts with no visible water; MeltIce turns this renderer on when melting
        // begins.
        mr_liquidBeaker.enabled = false;

        go_waterInBeakerLabel.SetActive(false);
        go_frezedWaterInBeaker.SetActive(false);
        go_freezingMixtureLabel.SetActive(false);
        // This is the only label visible at start; TakeFreezingMixture swaps it for go_iceBoxLabel
        // once the bowl leaves the box.
        go_iceBoxContainingFreezingMixtureLabel.SetActive(true);
        go_iceBoxLabel.SetActive(false);
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_placeInSun)
        {
            OnPlaceInSun();
        }
        else if (_parameter == str_placeInFreezingMixture)
        {
            OnPlaceInFreezingMixture();
        }
        else if (_parameter == str_reset)
        {
            // Reset restores the starting state by reloading the whole scene rather than reversing
            // each step.
            Utilities.ReloadScene();
        }
    }

    #region Simulation Tab

    void OnPlaceInSun()
    {
        // Hiding the button first stops a second click from starting another MeltIce while one is
        // running.
        HideButton(str_placeInSun);

        StartCoroutine(MeltIce());
    }

    IEnumerator MeltIce()
    {
        ps_sunlight.Play();

        // The sunlight particles play alone for 2 s before any melting starts.
        yield return new WaitForSeconds(2f);

        float _timeToMelt = 10f;

        int _numberOfIceCubes = tr_iceCubesInBeaker.Length;
        for (int a = 0; a < _numberOfIceCubes; a++)
        {
            // Each cube shrinks to 80% of its current scale over the 10 s, so a scale of 1 ends at
            // 0.8 and the cubes never vanish.
            Utilities.ScaleObject(tr_iceCubesInBeaker[a], tr_iceCubesInBeaker[a].localScale * 0.8f, _timeToMelt);   
        }
        
        mr_liquidBeaker.enabled = true;
        Utilities.ChangeLiquidLevel(liquid_beaker, 0.05f, _timeToMelt);

        UIManager.ShowTip(1);

        // The 10 s is split into two 5 s waits so the water label appears halfway. The sun then
        // stops and the next button shows at the end, 12 s after the click.
        WaitForSeconds _wfs = new WaitForSeconds(_timeToMelt/2);

        yield return _wfs;

        go_waterInBeakerLabel.SetActive(true);

        yield return _wfs;

        ps_sunlight.Stop();

        ShowButton(str_placeInFreezingMixture);
    }

    void OnPlaceInFreezingMixture()
    {
        HideButton(str_placeInFreezingMixture);
        ps_sunlight.Stop();

        StartCoroutine(TakeFreezingMixture());
    }

    IEnumerator TakeFreezingMixture()
    {
        // Saved so the cover can be put back exactly where it started after the bowl is taken out.
        Vector3 _intialBoxCoverPositio = tr_styrofoamBoxCover.localPosition;
        Vector3 _boxCoverUpPosition = new Vector3(0f, 1.46f, -3.05f);

        // The steps are yielded one after another in this order: the cover rises and slides aside,
        // the bowl moves, then the cover comes back and drops to its saved place.
        yield return Utilities.LerpLocalPosition(tr_styrofoamBoxCover, _boxCoverUpPosition, 0.2f, Ease.Linear);
        yield return Utilities.LerpLocalPosition(tr_styrofoamBoxCover, new Vector3(8.6f, 1.46f, -3.05f), 0.5f, Ease.Linear);
        yield return Utilities.MoveTowards(tr_freeingMixtureBowl, new Vector3(0.748f, 1.258f, 0f), 0.5f, Ease.Linear);

        go_iceBoxContainingFreezingMixtureLabel.SetActive(false);
        go_iceBoxLabel.SetActive(true);

        yield return Utilities.LerpLocalPosition(tr_styrofoamBoxCover, _boxCoverUpPosition, 0.5f, Ease.Linear);
        yield return Utilities.LerpLocalPosition(tr_styrofoamBoxCover, _intialBoxCoverPositio, 0.2f, Ease.Linear);

        yield return Utilities.MoveTowards(tr_styrofoamBox, new Vector3(1.674f, 0.640f, 0f), 0.5f, Ease.Linear);
        // The box and bowl reach their final places before the freezing mixture label appears and
        // the beaker is placed.
        yield return Utilities.MoveTowards(tr_freeingMixtureBowl, new Vector3(0.221f, 0.195f, 0f), 0.5f, Ease.Linear);
        
        go_freezingMixtureLabel.SetActive(true);

        StartCoroutine(PlaceBeakerAndFreezeWaterInsideIt());
    }

    IEnumerator PlaceBeakerAndFreezeWaterInsideIt()
    {
        Utilities.PlayAnimation(anim_placeBeaker, str_placeBeaker);

        // Waits for the clip length, so the freezing starts only after the beaker has been set
        // into the mixture.
        yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_placeBeaker, str_placeBeaker));

        yield return Utilities.ChangeLiqudMaterialProperties(mr_liquidBeaker, mat_freezedWater, 10);

        UIManager.ShowTip(2);

        go_waterInBeakerLabel.SetActive(false);
        go_frezedWaterInBeaker.SetActive(true);

        liquid_beaker.enabled = false;

        // The reset button is offered only after this clip's length has passed.
        Utilities.PlayAnimation(anim_placeBeaker, str_showBeaker);

        yield return new WaitForSeconds(Utilities.GetAnimationLength(anim_placeBeaker, str_showBeaker));

        ShowButton(str_reset);
    }

    void ShowButton(string _buttonKey)
    {
        // Only the three keys registered in CreateUI are passed here; any other key would fail the
        // dictionary lookup.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    #endregion

    #endregion
}
