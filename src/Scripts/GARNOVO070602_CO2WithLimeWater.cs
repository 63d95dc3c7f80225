/*
 * Runs a carbon dioxide demonstration. A dropper moves acid from a reagent bottle into a reaction
 * test tube holding a solute, and the solute shrinks away under smoke and effervescence. Gas then
 * flows out through a delivery tube, and a second test tube of lime water is brought to it and
 * turns milky. Two world-space buttons under one tab start the steps; each disables itself, and
 * the pouring coroutine enables the test button only once gas has formed. Timing is spread across
 * coroutines, InvokeRepeating ticks and delayed Invoke calls that share two flags and a timestamp.
 * Liquid colour and fade are edited on shared materials, so the start values are captured on Start
 * and written back on destroy.
 */
using PelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO070602_CO2WithLimeWater : MonoBehaviour
{
    #region Public Variables

    [SerializeField]
    Transform tr_cameraTarget;
    [SerializeField]
    Transform tr_cameraLocation;

    [Header("Label refered objects")]
    [SerializeField]
    GameObject go_labelRefForSodiumEthanoate;
    [SerializeField]
    GameObject go_labelRefForCO2Gas;
    [SerializeField]
    GameObject go_labelRefForLimeWater;
    [SerializeField]
    GameObject go_labelRefForLimeWaterTurnedMilky;

    [Header("Dropper")]
    [SerializeField]
    Transform tr_dilHClReagentBottle;

    [Header("Reaction test tube")]
    [SerializeField]
    LiquidVolumeAnimator liquidAnimator_reactionTestTube;
    [SerializeField]
    Material mat_liquidInReactionTestTube;
    [SerializeField]
    Transform tr_solute;
    [SerializeField]
    ParticleSystem ps_smoke;
    [SerializeField]
    ParticleSystem ps_briskEffervesence;

    [Header("Cork setup")]
    [SerializeField]
    ParticleSystem ps_thistleDrop;
    [SerializeField]
    ParticleSystem ps_smokeInDeliveryTube;
    [SerializeField]
    ParticleSystem ps_smokeOutOfDeliveryTube;
    [SerializeField]
    ParticleSystem ps_waterBubbles;

    [Header("Test tube")]
    [SerializeField]
    MeshRenderer mr_liquidInTestTube;
    [SerializeField]
    Material mat_liquidInTestTube;
    [SerializeField]
    Animation anim_testTube;

    #endregion

    #region Private Variables

    ParameterData parameterData;

    string str_simulation = "simulation";

    /// <summary>
    /// Renderer of the reaction tube liquid; its sharedMaterial is what the colour and fade
    /// coroutines change.
    /// </summary>
    MeshRenderer mr_liquidInReactionTestTube;

    Color32 col_finalLiquidInTestTube = new Color32(255, 255, 255, 255);
    Color32 col_initialLiquidInTestTube;
    Vector3 vec_initialScaleOfSolute;
    Vector3 vec_finalScaleOfSolute;
    float initialFadeOfLiquidInReactionTestube;
    float finalFadeOfLiquidInTestTube;

    LiquidVolumeAnimator liquidAnimator_bottle;
    LiquidVolumeAnimator liquidAnimator_dropper;
    Animation anim_dropper;
    string str_dropperAnimationName = "AddAcidFromDropper";
    ParticleSystem ps_dropperDrop;
    /// <summary>
    /// Splits the dropper's 0.3 fill and the reaction tube's 0.2 rise into equal steps. Each 0.25 s
    /// tick takes 0.3 / 16 = 0.01875 off the dropper and adds 0.2 / 16 = 0.0125 to the tube.
    /// </summary>
    short numberOfDrops = 16;

    Transform tr_dropper;
    Vector3 vec_initialPositionOfDropper;

    Transform tr_testTube;
    LiquidVolumeAnimator liquidAnimator_testTube;
    Vector3 vec_initialPositionOfTestTube;
    Vector3 vec_initialEulerOfTestTube;
    string str_testForCO2 = "TestForCO2";

    Color32 col_finalLime = new Color32(255, 255, 255, 255);
    Color32 col_initialLime;
    float initialFadeOfLime;
    float finalFadeOfLime;

    string sColor = "_SColor";
    string volumeFade = "_VolumeFade";
    string surfaceFade = "_SurfaceFade";

    /// <summary>
    /// Hold the button keys that the step handlers actually enable and disable. ResetButtons points
    /// them at the tab keys when currentTab is 1, which it is from the start.
    /// </summary>
    string str_addEthanoicAcidButton;
    string str_testForCO2Button;

    Vector3 vec_addButtonOffset = new Vector3(0f, 1.25f, 0f);
    Vector3 vec_testButtonOffset = new Vector3(0f, 0.8f, 0f);

    string str_addVinegar = "addVinegar";
    string str_testForCO2InTab = "testForCO2";

    /// <summary>
    /// Starts at 1, so the first ResetButtons call enables the add button and sets the key fields.
    /// </summary>
    short currentTab = 1;

    /// <summary>
    /// Set when the test button is enabled; TestForCO2 measures from this time to delay the
    /// bubbles.
    /// </summary>
    float timeAtWhichGasStartedForming;

    /// <summary>
    /// Set by TestForCO2 half a second into the tube animation. After that,
    /// PlaySmokeOutOfDeliveryTube leaves the outlet smoke stopped.
    /// </summary>
    bool isTestTubeHolded;
    /// <summary>
    /// Set by StopReaction 24 s after the delayed calls are scheduled. Once it is true, TestForCO2
    /// ends after its animation without bubbles or a colour change.
    /// </summary>
    bool isReactionFinished;

    string str_equation1 = "equation1";
    string str_equation2 = "equation2";

    #endregion

    #region Unity CallBacks

    // Use this for initialization
    void Start ()
    {
        // Order matters: SetInitialParameters reads the dropper found in GetReferences, and its
        // ResetButtons call needs the parameterData set by CreateUI.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();

        // Puts back the colour and fade captured in SetInitialParameters, because the coroutines
        // write to sharedMaterial and the changed look would otherwise stay on the materials. Both
        // fade properties are restored to the captured volume fade.
        mat_liquidInTestTube.color = col_initialLime;
        mat_liquidInTestTube.SetColor(sColor, col_initialLime);
        mat_liquidInTestTube.SetFloat(volumeFade, initialFadeOfLime);
        mat_liquidInTestTube.SetFloat(surfaceFade, initialFadeOfLime);

        mat_liquidInReactionTestTube.color = col_initialLiquidInTestTube;
        mat_liquidInReactionTestTube.SetColor(sColor, col_initialLiquidInTestTube);
        mat_liquidInReactionTestTube.SetFloat(volumeFade, initialFadeOfLiquidInReactionTestube);
        mat_liquidInReactionTestTube.SetFloat(surfaceFade, initialFadeOfLiquidInReactionTestube);
    }

    #endregion

    #region Class Methods

    private void GetReferences()
    {
        // Relies on fixed child indices. The bottle's second child holds its liquid and its third
        // is the dropper, whose third and fourth children are its liquid and drop particles.
        liquidAnimator_bottle = tr_dilHClReagentBottle.GetChild(1).GetComponent<LiquidVolumeAnimator>();

        tr_dropper = tr_dilHClReagentBottle.GetChild(2);
        anim_dropper = tr_dropper.GetComponent<Animation>();

        liquidAnimator_dropper = tr_dropper.GetChild(2).GetComponent<LiquidVolumeAnimator>();
        ps_dropperDrop = tr_dropper.GetChild(3).GetComponent<ParticleSystem>();

        mr_liquidInReactionTestTube = liquidAnimator_reactionTestTube.GetComponent<MeshRenderer>();

        tr_testTube = anim_testTube.transform;
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);
        UIManager.AddWorldSpaceButton(str_simulation, str_addVinegar, tr_dilHClReagentBottle, vec_addButtonOffset);
        UIManager.AddWorldSpaceButton(str_simulation, str_testForCO2InTab, anim_testTube.transform, vec_testButtonOffset);

        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        // Captured before any coroutine runs, so these are the values that OnDestroy and the
        // material resets restore.
        col_initialLiquidInTestTube = mr_liquidInReactionTestTube.sharedMaterial.color;
        initialFadeOfLiquidInReactionTestube = mr_liquidInReactionTestTube.sharedMaterial.GetFloat(volumeFade);
        
        vec_initialScaleOfSolute = tr_solute.localScale;
        // The solute shrinks to zero scale, and ChangeTransformScale then deactivates it.
        vec_finalScaleOfSolute = new Vector3(0f, 0f, 0f);

        vec_initialPositionOfDropper = tr_dropper.localPosition;

        vec_initialPositionOfTestTube = tr_testTube.localPosition;
        vec_initialEulerOfTestTube = tr_testTube.localEulerAngles;

        col_initialLime = mr_liquidInTestTube.sharedMaterial.color;
        initialFadeOfLime = mr_liquidInTestTube.sharedMaterial.GetFloat(volumeFade);

        ResetButtons();
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnTabChange(int prevTab, int currentTab)
    {
        if(currentTab == 3)
        {
            return;
        }
            
        this.currentTab = (short)currentTab;
        
        if(currentTab == 1 || currentTab == 2)
        {
            SwitchTab();
        }
    }

    void SwitchTab()
    {
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 1f, true);

        Invoke("Reset", 0.1f);
    }

    void Reset()
    {
        isTestTubeHolded = false;
        isReactionFinished = false;
        CancelInvoke();
        StopAllCoroutines();

        StopAllAnimations();
        StopAllParticleSystems();
        ResetDropper();
        ResetTestTube();
        ResetReactionTestTube();
        ResetButtons();
        ResetLabelRefObjects();
    }

    void StopAllAnimations()
    {
        anim_dropper.Stop(str_dropperAnimationName);
        anim_testTube.Stop(str_testForCO2);
    }

    void StopAllParticleSystems()
    {
        ps_dropperDrop.Stop();
        ps_thistleDrop.Stop();

        ps_smoke.Stop();
        ps_smoke.gameObject.SetActive(false);
        ps_smoke.gameObject.SetActive(true);

        ps_briskEffervesence.Stop();
        ps_briskEffervesence.gameObject.SetActive(false);
        ps_briskEffervesence.gameObject.SetActive(true);

        ps_smokeInDeliveryTube.Stop(true);
        ps_smokeInDeliveryTube.gameObject.SetActive(false);
        ps_smokeInDeliveryTube.gameObject.SetActive(true);

        ps_smokeOutOfDeliveryTube.Stop();
        ps_smokeOutOfDeliveryTube.gameObject.SetActive(false);
        ps_smokeOutOfDeliveryTube.gameObject.SetActive(true);

        ps_waterBubbles.Stop();
        ps_waterBubbles.gameObject.SetActive(false);
        ps_waterBubbles.gameObject.SetActive(true);
    }

    void ResetDropper()
    {
        tr_dropper.localPosition = vec_initialPositionOfDropper;
        liquidAnimator_dropper.level = 0f;
        liquidAnimator_bottle.level = 0.6f;
    }

    void ResetTestTube()
    {
        isTestTubeHolded = false;

        tr_testTube.localPosition = vec_initialPositionOfTestTube;
        tr_testTube.localEulerAngles = vec_initialEulerOfTestTube;

        mr_liquidInTestTube.sharedMaterial.color = col_initialLime;
        mr_liquidInTestTube.sharedMaterial.SetColor(sColor, col_initialLime);
        mr_liquidInTestTube.sharedMaterial.SetFloat(volumeFade, initialFadeOfLime);
        mr_liquidInTestTube.sharedMaterial.SetFloat(surfaceFade, initialFadeOfLime);
    }

    void ResetReactionTestTube()
    {
        liquidAnimator_reactionTestTube.level = 0f;
        
        tr_solute.localScale = vec_initialScaleOfSolute;
        tr_solute.gameObject.SetActive(true);

        go_labelRefForSodiumEthanoate.SetActive(false);

        mr_liquidInReactionTestTube.sharedMaterial.color = col_initialLiquidInTestTube;
        mr_liquidInReactionTestTube.sharedMaterial.SetColor(sColor, col_initialLiquidInTestTube);
        mr_liquidInReactionTestTube.sharedMaterial.SetFloat(volumeFade, initialFadeOfLiquidInReactionTestube);
        mr_liquidInReactionTestTube.sharedMaterial.SetFloat(surfaceFade, initialFadeOfLiquidInReactionTestube);
    }

    void ResetButtons()
    {
        DisableAllButtons();

        // Only tab 1 enables a button; any other value leaves both disabled and the key fields
        // unchanged.
        if (currentTab == 1)
        {
            EnableButton(str_addVinegar);

            str_addEthanoicAcidButton = str_addVinegar;
            str_testForCO2Button = str_testForCO2InTab;
        }
    }

    void ResetLabelRefObjects()
    {
        go_labelRefForLimeWater.SetActive(true);
        go_labelRefForLimeWaterTurnedMilky.SetActive(false);
        go_labelRefForCO2Gas.SetActive(false);
    }

    void DisableAllButtons()
    {
        DisableButton(str_testForCO2InTab);
        DisableButton(str_addVinegar);
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_addVinegar)
        {
            OnAddEthanoicAcidInTab();
        }
        else if (_parameter == str_testForCO2InTab)
        {
            OnTestForCO2();
        }
    }

    #region Simulation Tab

    void OnAddEthanoicAcidInTab()
    {
        // Disabled before starting, so a second click cannot overlap the pour.
        DisableButton(str_addEthanoicAcidButton);

        StartCoroutine(PourDilHClInTestTube());
    }

    IEnumerator PourDilHClInTestTube()
    {
        float _dropperAnimationLength = Utilities.GetAnimationLength(anim_dropper, str_dropperAnimationName);

        // The bottle drain runs alongside the dropper fill, but only the fill is awaited; both
        // take 0.5 s. For example, the bottle goes from 0.6 to 0.55 while the dropper goes from 0
        // to 0.3.
        StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_bottle, -0.05f, 0.5f));
        yield return StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_dropper, 0.3f, 0.5f));

        Utilities.PlayAnimation(anim_dropper, str_dropperAnimationName);

        yield return new WaitForSeconds(_dropperAnimationLength);

        // Drops start as soon as the dropper clip ends, and the reaction tube starts filling 1 s
        // later. Each runs for about 4 s (about 16 ticks) before it is cancelled below, which
        // empties the dropper and adds about 0.2 to the tube.
        InvokeRepeating("ChangeDropperLiquidLevelInstantly", 0f, 0.25f);

        InvokeRepeating("IncrementReactionTestTubeLiquidLevelInstantly", 1f, 0.25f);

        yield return new WaitForSeconds(1f);

        // Colour and fade change over 2 s while the tube is still filling.
        StartCoroutine(ChangeLiquidMaterialColor(mr_liquidInReactionTestTube, col_finalLiquidInTestTube, 2f));
        StartCoroutine(ChangeLiquidMaterialFade(mr_liquidInReactionTestTube, finalFadeOfLiquidInTestTube, 2f));

        yield return new WaitForSeconds(3f);

        CancelInvoke("ChangeDropperLiquidLevelInstantly");

        // The dropper clip plays backwards once its drops are cancelled, 4 s after dripping began.
        Utilities.PlayAnimationInReverse(anim_dropper, str_dropperAnimationName, -1);

        yield return new WaitForSeconds(1f);

        CancelInvoke("IncrementReactionTestTubeLiquidLevelInstantly");

        ps_smoke.Play();
        StartCoroutine(ChangeTransformScale(tr_solute, vec_finalScaleOfSolute, 5f, true));
        ps_briskEffervesence.Play();

        parameterData.toast.ChangeToastKey(str_equation1);

        // After the solute starts shrinking, waits the dropper clip length plus 5 s before gas
        // enters the delivery tube.
        yield return new WaitForSeconds(_dropperAnimationLength + 5f);

        ps_smokeInDeliveryTube.Play(true);

        // Delayed calls are timed from here: outlet smoke starts at 12.1 s, effervescence stops
        // and the reaction counts as finished at 24 s, and the remaining smoke and bubbles stop at
        // 30 s. These calls are not tied to this coroutine and fire unless CancelInvoke runs
        // first.
        Invoke("PlaySmokeOutOfDeliveryTube", 12.1f);
        Invoke("StopReaction", 24f);
        Invoke("StopSmokesAndBubbles", 30f);

        yield return new WaitForSeconds(5f);

        go_labelRefForSodiumEthanoate.SetActive(true);
        go_labelRefForCO2Gas.SetActive(true);

        // The test button appears 5 s after gas starts entering the delivery tube, and the time is
        // recorded for TestForCO2.
        EnableButton(str_testForCO2Button);

        timeAtWhichGasStartedForming = Time.time;

        UIManager.ShowTip(1);
    }

    void PlaySmokeOutOfDeliveryTube()
    {
        // Outlet smoke is skipped if the test tube is already held at the outlet.
        if (isTestTubeHolded)
            return;

        ps_smokeOutOfDeliveryTube.Play();
    }

    void StopReaction()
    {
        isReactionFinished = true;

        ps_briskEffervesence.Stop();
    }

    void StopSmokesAndBubbles()
    {
        ps_smoke.Stop();
        ps_smokeInDeliveryTube.Stop(true);
        ps_smokeOutOfDeliveryTube.Stop();
        ps_waterBubbles.Stop();
    }

    IEnumerator ChangeLiquidLevelBy(LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _timeToChange)
    {
        // The end level is relative, so 0.6 with -0.05 ends at 0.55. Progress can pass 1 on the
        // last frame, but Mathf.Lerp clamps, so the level lands exactly on the end value.
        float _startLevel = _liquidAnimator.level;
        float _endLevel = _startLevel + _changeBy;

        float _normalizedTimeLapse = 0f;
        while (_normalizedTimeLapse < 1f)
        {
            _normalizedTimeLapse += Time.deltaTime / _timeToChange;
            _liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLapse);
            yield return true;
        }
    }

    void ChangeDropperLiquidLevelInstantly()
    {
        liquidAnimator_dropper.level -= (0.3f / numberOfDrops);
        ps_dropperDrop.Play();
    }

    void IncrementReactionTestTubeLiquidLevelInstantly()
    {
        ps_thistleDrop.Play();
        liquidAnimator_reactionTestTube.level += (0.2f / numberOfDrops);
    }

    IEnumerator ChangeTransformScale(Transform _tr, Vector3 _finalScale, float _timeToChange, bool _shouldbeDisabled = false)
    {
        Vector3 _startScale = _tr.localScale;

        float _normalizedTimeLapse = 0f;
        while (_normalizedTimeLapse < 1f)
        {
            _normalizedTimeLapse += Time.deltaTime / _timeToChange;
            // Vector3.Lerp clamps progress above 1, so the final frame sets exactly _finalScale.
            _tr.localScale = Vector3.Lerp(_startScale, _finalScale, _normalizedTimeLapse);
            yield return true;
        }

        // With _shouldbeDisabled false, this sets the object active rather than leaving it as it
        // was.
        _tr.gameObject.SetActive(!_shouldbeDisabled);
    }

    void OnTestForCO2()
    {
        DisableButton(str_testForCO2Button);

        // Started by name, so the string must match the coroutine method's name.
        StartCoroutine("TestForCO2");
    }

    IEnumerator TestForCO2()
    {
        float _testTubeAnimationLength = Utilities.GetAnimationLength(anim_testTube, str_testForCO2);
        Utilities.PlayAnimation(anim_testTube, str_testForCO2);

        yield return new WaitForSeconds(0.5f);

        // Half a second into the tube clip, the tube counts as held and the outlet smoke stops.
        isTestTubeHolded = true;
        ps_smokeOutOfDeliveryTube.Stop();

        yield return new WaitForSeconds(_testTubeAnimationLength- 0.5f);

        // If StopReaction has already run, the test ends here with no bubbles, colour change,
        // label swap or reverse animation.
        if(isReactionFinished)
        {
            yield break;
        }

        // Bubbles start no earlier than 5 s after gas began forming. Tested 2 s after, this waits
        // 3 s; tested 7 s after, it waits 0.
        float _timeToWaitForBubbleFormation = Time.time - timeAtWhichGasStartedForming;
        if (_timeToWaitForBubbleFormation > 5f)
        {
            _timeToWaitForBubbleFormation = 0f;
        }
        else
        {
            _timeToWaitForBubbleFormation = 5f - _timeToWaitForBubbleFormation;
        }

        yield return new WaitForSeconds(_timeToWaitForBubbleFormation);

        ps_waterBubbles.Play();

        StartCoroutine(ChangeLiquidMaterialColor(mr_liquidInTestTube, col_finalLime, 20f));

        parameterData.toast.ChangeToastKey(str_equation2);

        // The colour change runs alongside, but only the 20 s fade is awaited before the smoke and
        // bubbles stop and the milky label shows.
        yield return StartCoroutine(ChangeLiquidMaterialFade(mr_liquidInTestTube, finalFadeOfLime, 20f));

        ps_smoke.Stop();
        ps_smokeInDeliveryTube.Stop(true);
        ps_waterBubbles.Stop();

        go_labelRefForLimeWater.SetActive(false);
        go_labelRefForLimeWaterTurnedMilky.SetActive(true);

        yield return new WaitForSeconds(5f);

        // After 5 s more, the test tube clip plays backwards and the second tip is shown.
        Utilities.PlayAnimationInReverse(anim_testTube, str_testForCO2, -1);

        UIManager.ShowTip(2);
    }

    IEnumerator ChangeLiquidMaterialColor(MeshRenderer _mr, Color32 _finalColor, float _timeToChange)
    {
        // Color Change
        Color32 _startColor = (Color32)_mr.sharedMaterial.color;

        float _linearTimeLapse = 0f;
        while (_linearTimeLapse < 1f)
        {
            _linearTimeLapse += Time.deltaTime / _timeToChange;
            Color32 _tempColor = Color32.Lerp(_startColor, _finalColor, _linearTimeLapse);

            // Writes both the _SColor property and the main colour each frame; OnDestroy restores
            // both.
            _mr.sharedMaterial.SetColor(sColor, _tempColor);
            _mr.sharedMaterial.color = _tempColor;
            yield return true;
        }
    }

    IEnumerator ChangeLiquidMaterialFade(MeshRenderer _mr, float _finalFade, float _timeToChange)
    {
        // Fade Change
        float _startFade = _mr.sharedMaterial.GetFloat(volumeFade);

        float _linearTimeLapse = 0f;
        while (_linearTimeLapse < 1f)
        {
            _linearTimeLapse += Time.deltaTime / _timeToChange;
            float _tempFade = Mathf.Lerp(_startFade, _finalFade, _linearTimeLapse);

            _mr.sharedMaterial.SetFloat(volumeFade, _tempFade);
            _mr.sharedMaterial.SetFloat(surfaceFade, _tempFade);
            yield return true;
        }
    }

    void EnableButton(string _buttonKey)
    {
        // Only keys registered in CreateUI are passed here; any other key would fail the
        // dictionary lookup.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    void DisableButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    #endregion

    #endregion
}
