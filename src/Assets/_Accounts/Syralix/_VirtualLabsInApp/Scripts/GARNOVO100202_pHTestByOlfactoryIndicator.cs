/*
 * Runs a virtual lab in which the user picks one of three indicators from a toggle group, then
 * presses world-space buttons to drip acid or base onto cloth strips, or to drip an indicator into
 * an acid tube and a base tube. Start registers a UI tab, the toggle group, four buttons and four
 * message boxes with UIManager, then listens for parameter changes and routes each one to a select
 * handler or an add handler. Select handlers stop all running work, move the camera and, 0.1 s
 * later, reset one setup while hiding the other two. Add handlers copy the chosen scene objects
 * into shared working fields and then start a pour coroutine. That coroutine and its
 * InvokeRepeating callbacks read those fields, so the fields must be filled before the coroutine
 * starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;

/// <summary>
/// Every serialized reference below is dereferenced without a null check, so each must be assigned
/// in the Inspector.
/// </summary>
public class GARNOVO100202_pHTestByOlfactoryIndicator : MonoBehaviour
{
    /// <summary>
    /// The camera target and location are passed to CameraManager.ChangeCameraWindow on every
    /// indicator change, with a 0.5 s transition.
    /// </summary>
    [SerializeField] Transform tr_cameraTarget = null;
    [SerializeField] Transform tr_cameraLocation = null;

    [Header("World space buttons and messages")]
    [SerializeField] Transform tr_followTargetForAddHClButton = null;
    [SerializeField] Transform tr_followTargetForAddNaOHButton = null;

    [SerializeField] Transform tr_followTargetForAddColveOilButton = null;
    [SerializeField] Transform tr_followTargetForAddVanillaButton = null;

    [SerializeField] Vector3 vec_buttonOffset = Vector3.zero;
    [SerializeField] Vector3 vec_messageOffestCloth = Vector3.zero;
    /// <summary>
    /// These offsets place the acid and base result boxes next to the tubes taken from the clove
    /// oil setup.
    /// </summary>
    [SerializeField] Vector3 vec_messageOffsetTestTubeHCl = Vector3.zero;
    [SerializeField] Vector3 vec_messageOffsetTestTubeNaOH = Vector3.zero;

    [Header("For Onion cloth strips")]
    [SerializeField] GameObject go_onionClothStripsSetup = null;

    [SerializeField] Transform tr_cloth1 = null;
    [SerializeField] Transform tr_cloth2 = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInHClDropper = null;
    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInHClBottle = null;

    [SerializeField] Animation anim_dropperInHCl = null;
    [SerializeField] ParticleSystem ps_dropInHCl = null;
    [SerializeField] ParticleSystem ps_dropImpactInCloth1 = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInNaOHDropper = null;
    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInNaOHBottle = null;
    [SerializeField] Animation anim_dropperInNaOH = null;
    [SerializeField] ParticleSystem ps_dropInNaOH = null;
    [SerializeField] ParticleSystem ps_dropImpactInCloth2 = null;

    /// <summary>
    /// Each drop impact grows the active cloth by half this vector. Setup resets the cloth to zero
    /// scale, and two impacts per pour take it from (0,0,0) to (0,0.05,0.05).
    /// </summary>
    [SerializeField] Vector3 vec_wetClothScale = new Vector3(0, 0.05f, 0.05f);

    [Header("For Clove oil")]
    [SerializeField] GameObject go_cloveOilSetup = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_HClTestTubeInCloveOil = null;
    [SerializeField] Animation anim_HClTestTubeInCloveOil = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_NaOHTestTubeInCloveOil = null;
    [SerializeField] Animation anim_NaOHTesTubeInCloveOil = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInCloveOilDropper = null;
    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInCloveOilBottle = null;
    [SerializeField] Animation anim_dropperInCloveOil = null;
    [SerializeField] ParticleSystem ps_dropInCloveOil = null;
    [SerializeField] ParticleSystem ps_dropImpactInHClInCloveOil = null;
    [SerializeField] ParticleSystem ps_dropImpactInNaOHInCloveOil = null;

    [Header("For Vanilla essence")]
    [SerializeField] GameObject go_vanillaEssenceSetup = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_HClTestTubeInVanillaEssence = null;
    [SerializeField] Animation anim_HClTestTubeInVanillaEssence = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_NaOHTestTubeInVanillaEssence = null;
    [SerializeField] Animation anim_NaOHTestTubeInVanillaEssence = null;

    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInVanillaEssenceDropper = null;
    [SerializeField] LiquidVolumeAnimator liquidAnimator_liquidInVanillaEssenceBottle = null;
    [SerializeField] Animation anim_dropperInVanillaEssence = null;
    [SerializeField] ParticleSystem ps_dropInVanillaEssence = null;
    [SerializeField] ParticleSystem ps_dropImpactInHClInVanillaEssence = null;
    [SerializeField] ParticleSystem ps_dropImpactInNaOHInVanillaEssence = null;

    /// <summary>
    /// Every dropper is moved back to this local position when its setup is enabled.
    /// </summary>
    [Space(20)]
    [SerializeField] Vector3 vec_initialPositionOfDroppers = new Vector3(0.08f, 0.07f, 0.06f);

    //Variables
    float defaultBottleLevel = 0.6f, defaultTestTubeLevel = 0.2f;

    /// <summary>
    /// These are clip names passed to Utilities to play, reverse, pause or resume animations on the
    /// droppers and tubes.
    /// </summary>
    string
    str_dropperInTestTube = "GARNOVO100202_DropperInTestTube",
    str_dropperInCloth = "GARNOVO100202_DropperInCloth",
    str_testTubeShake = "GARNOVO100202_TestTubeShake";

    //Game UI Variables
    string
    str_phTest = "phTest", str_chooseAIndicator = "chooseAIndicator";
    /// <summary>
    /// The order must match the switch in OnParameterChange, where index 0 selects the cloth
    /// strips, 1 clove oil and 2 vanilla essence.
    /// </summary>
    List<string> str_indicators = new List<string>(){ "onionClothStrips", "cloveOil", "vanillaEssence" };

    string
    str_addHCl = "addHCl", str_addNaOH = "addNaOH", str_addColveOil = "addCloveOil", str_addVanillaEssence = "addVanillaEssence";

    string
    str_acidResultCloth = "acidResultCloth", str_baseResultCloth = "baseResultCloth", str_acidResultTestTube = "acidResultTestTube", str_baseResultTestTube = "baseResultTestTube";

    string
    str_acidResultMessage = "acidResultMessage", str_baseResultMessage = "baseResultMessage";

    //Scripting variables
    ParameterData parameterData;

    /// <summary>
    /// The dropper and tube transforms are the parents of their liquid animators. The tube
    /// transforms come from the clove oil set and serve only as anchors for the message boxes.
    /// </summary>
    Transform
     tr_dropperInHCl, tr_dropperInNaOH, tr_dropperInCloveOil, tr_dropperInVanillaEssence,
     tr_testTubeHCl, tr_testTubeNaOH;

    /// <summary>
    /// Add handlers overwrite these working fields before each pour. The pour coroutines and the
    /// repeating callbacks act on whatever these fields hold at that moment.
    /// </summary>
    LiquidVolumeAnimator
    liquidAnimator_dropper, liquidAnimator_bottle, liquidAnimator_testTube, liquidAnimator_HClTestTube, liquidAnimator_NaOHTestTube;

    Animation
    anim_dropper, anim_testTube, anim_HClTestTube, anim_NaOHTestTube;

    Transform tr_cloth;
    /// <summary>
    /// str_otherButton holds the key of the button to enable when a cloth pour ends. It is empty
    /// after NaOH, so that pour enables nothing.
    /// </summary>
    string str_animationNameOfDropper, str_otherButton, str_result;

    /// <summary>
    /// ps_dropImpact is reassigned mid-pour in the test tube sequence, from the HCl impact to the
    /// NaOH impact.
    /// </summary>
    ParticleSystem ps_drop, ps_dropImpact, ps_dropImpactInHCl, ps_dropImpactInNaOH;

    Vector3 vec_zero = Vector3.zero;

    /// <summary>
    /// The order matters. Message boxes are anchored to the tube transforms, so references must
    /// come before the UI. DisableAllButtons needs the parameterData that CreateUI fills, so the UI
    /// must come before the initial state.
    /// </summary>
    void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Removes the handler added in SubscribeEvents so the event no longer calls into this
    /// destroyed component.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Assumes each dropper's and tube's liquid object is a direct child of the dropper or tube
    /// object itself.
    /// </summary>
    void GetReferences()
    {
        tr_dropperInHCl = liquidAnimator_liquidInHClDropper.transform.parent;
        tr_dropperInNaOH = liquidAnimator_liquidInNaOHDropper.transform.parent;
        tr_dropperInCloveOil = liquidAnimator_liquidInCloveOilDropper.transform.parent;
        tr_dropperInVanillaEssence = liquidAnimator_liquidInVanillaEssenceDropper.transform.parent;
        tr_testTubeHCl = liquidAnimator_HClTestTubeInCloveOil.transform.parent;
        tr_testTubeNaOH = liquidAnimator_NaOHTestTubeInCloveOil.transform.parent;
    }

    /// <summary>
    /// The keys registered here are the same strings later used as dictionary keys in parameterData
    /// and compared in OnParameterChange.
    /// </summary>
    void CreateUI()
    {
        UIManager.AddTab(str_phTest);

        UIManager.AddToggleGroup(str_phTest, str_chooseAIndicator, str_indicators);

        UIManager.AddWorldSpaceButton(str_phTest, str_addHCl, tr_followTargetForAddHClButton, vec_buttonOffset);
        UIManager.AddWorldSpaceButton(str_phTest, str_addNaOH, tr_followTargetForAddNaOHButton, vec_buttonOffset);

        UIManager.AddWorldSpaceButton(str_phTest, str_addColveOil, tr_followTargetForAddColveOilButton, vec_buttonOffset);
        UIManager.AddWorldSpaceButton(str_phTest, str_addVanillaEssence, tr_followTargetForAddVanillaButton, vec_buttonOffset);

        // The cloth message boxes use fixed offsets either side of their cloth, not a serialized
        // field.
        UIManager.AddMessageBox(str_phTest, str_acidResultCloth, str_acidResultMessage, tr_cloth1, new Vector3(-0.75f, 0.5f, 0));
        UIManager.AddMessageBox(str_phTest, str_baseResultCloth, str_baseResultMessage, tr_cloth2, new Vector3(0.75f, 0.5f, 0));

        UIManager.AddMessageBox(str_phTest, str_acidResultTestTube, str_acidResultMessage, tr_testTubeHCl, vec_messageOffsetTestTubeHCl);
        UIManager.AddMessageBox(str_phTest, str_baseResultTestTube, str_baseResultMessage, tr_testTubeNaOH, vec_messageOffsetTestTubeNaOH);

        parameterData = UIManager.GetParameterData();
    }

    /// <summary>
    /// Only the HCl button starts enabled. The NaOH button is enabled by the HCl pour once it
    /// finishes, through str_otherButton.
    /// </summary>
    void SetInitialParameters()
    {
        DisableAllButtons();
        EnableButton(str_addHCl);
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
    /// _parameter is the key of the control that changed; a button press arrives as that button's
    /// own key.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_chooseAIndicator)
        {
            // Any selected index outside 0 to 2 is ignored.
            switch (parameterData.toggleGroup[str_chooseAIndicator].selected)
            {
                case 0:
                    OnOnionClothStripsSelect();
                    break;
                case 1:
                    OnCloveOilSelect();
                    break;
                case 2:
                    OnVanillaEssenceSelect();
                    break;
                default:
                    break;
            }
        }
        else if (_parameter == str_addHCl)
        {
            OnAddHCl();
        }
        else if (_parameter == str_addNaOH)
        {
            OnAddNaOH();
        }
        else if (_parameter == str_addColveOil)
        {
            OnAddCloveOil();
        }
        else if (_parameter == str_addVanillaEssence)
        {
            OnAddVanillaEssence();
        }
    }

    void OnOnionClothStripsSelect()
    {
        OnToggleChange();
        // The method is invoked by name after 0.1 s. A second selection within that window cancels
        // this pending call in OnToggleChange, so only the last choice takes effect.
        Invoke("EnableOnionClothStripsSetup", 0.1f);
    }

    /// <summary>
    /// StopAllCoroutines halts a pour midway, and CancelInvoke stops the repeating level and impact
    /// callbacks. The setup that follows therefore starts with nothing still changing levels or
    /// scales.
    /// </summary>
    void OnToggleChange()
    {
        StopAllCoroutines();
        CancelInvoke();
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f);
    }

    /// <summary>
    /// Restores the cloth experiment to its start: messages hidden, only HCl enabled, both bottles
    /// full, both droppers empty and back in place, and both cloths at zero scale.
    /// </summary>
    void EnableOnionClothStripsSetup()
    {
        HideAllMessages();

        DisableAllButtons();
        EnableButton(str_addHCl);

        go_cloveOilSetup.SetActive(false);
        go_vanillaEssenceSetup.SetActive(false);

        go_onionClothStripsSetup.SetActive(true);

        liquidAnimator_liquidInHClBottle.level = defaultBottleLevel;
        liquidAnimator_liquidInHClDropper.level = 0;

        liquidAnimator_liquidInNaOHBottle.level = defaultBottleLevel;
        liquidAnimator_liquidInNaOHDropper.level = 0;

        tr_dropperInHCl.localPosition = vec_initialPositionOfDroppers;
        tr_dropperInNaOH.localPosition = vec_initialPositionOfDroppers;

        tr_cloth1.localScale = vec_zero;
        tr_cloth2.localScale = vec_zero;
    }

    void OnCloveOilSelect()
    {
        OnToggleChange();
        Invoke("EnableCloveOilSetup", 0.1f);
    }

    /// <summary>
    /// Only the clove oil button is enabled, and both indicator tubes return to
    /// defaultTestTubeLevel, which clears the drops added by an earlier run.
    /// </summary>
    void EnableCloveOilSetup()
    {
        HideAllMessages();

        DisableAllButtons();
        EnableButton(str_addColveOil);

        go_onionClothStripsSetup.SetActive(false);
        go_vanillaEssenceSetup.SetActive(false);

        go_cloveOilSetup.SetActive(true);

        liquidAnimator_liquidInCloveOilBottle.level = defaultBottleLevel;
        liquidAnimator_liquidInCloveOilDropper.level = 0;

        liquidAnimator_HClTestTubeInCloveOil.level = defaultTestTubeLevel;
        liquidAnimator_NaOHTestTubeInCloveOil.level = defaultTestTubeLevel;

        tr_dropperInCloveOil.localPosition = vec_initialPositionOfDroppers;
    }

    void OnVanillaEssenceSelect()
    {
        OnToggleChange();
        Invoke("EnableVanillaEssenceSetup", 0.1f);
    }

    /// <summary>
    /// This mirrors EnableCloveOilSetup for the vanilla objects.
    /// </summary>
    void EnableVanillaEssenceSetup()
    {
        HideAllMessages();

        DisableAllButtons();
        EnableButton(str_addVanillaEssence);

        go_onionClothStripsSetup.SetActive(false);
        go_cloveOilSetup.SetActive(false);

        go_vanillaEssenceSetup.SetActive(true);

        liquidAnimator_liquidInVanillaEssenceBottle.level = defaultBottleLevel;
        liquidAnimator_liquidInVanillaEssenceDropper.level = 0;

        liquidAnimator_HClTestTubeInVanillaEssence.level = defaultTestTubeLevel;
        liquidAnimator_NaOHTestTubeInVanillaEssence.level = defaultTestTubeLevel;

        tr_dropperInVanillaEssence.localPosition = vec_initialPositionOfDroppers;
    }

    /// <summary>
    /// Binds the HCl dropper, bottle, particles and first cloth to the shared fields. It queues
    /// NaOH as the next button and disables this one so it cannot be pressed again until the next
    /// reset.
    /// </summary>
    void OnAddHCl()
    {
        str_result = str_acidResultCloth;

        DisableButton(str_addHCl);
        str_otherButton = str_addNaOH;

        liquidAnimator_dropper = liquidAnimator_liquidInHClDropper;
        liquidAnimator_bottle = liquidAnimator_liquidInHClBottle;
        anim_dropper = anim_dropperInHCl;

        str_animationNameOfDropper = str_dropperInCloth;

        ps_drop = ps_dropInHCl;
        ps_dropImpact = ps_dropImpactInCloth1;

        tr_cloth = tr_cloth1;

        StartCoroutine(PourLiquidInCloth());
    }

    void OnAddNaOH()
    {
        str_result = str_baseResultCloth;

        DisableButton(str_addNaOH);
        // An empty key makes EnableButton skip the call, which ends the cloth sequence with no
        // button enabled.
        str_otherButton = string.Empty;

        liquidAnimator_dropper = liquidAnimator_liquidInNaOHDropper;
        liquidAnimator_bottle = liquidAnimator_liquidInNaOHBottle;
        anim_dropper = anim_dropperInNaOH;

        str_animationNameOfDropper = str_dropperInCloth;

        ps_drop = ps_dropInNaOH;
        ps_dropImpact = ps_dropImpactInCloth2;

        tr_cloth = tr_cloth2;

        StartCoroutine(PourLiquidInCloth());
    }

    /// <summary>
    /// A single press runs the whole two-tube sequence. The coroutine swaps the tube fields between
    /// the HCl phase and the NaOH phase.
    /// </summary>
    void OnAddCloveOil()
    {
        str_result = str_acidResultTestTube;

        DisableButton(str_addColveOil);

        liquidAnimator_dropper = liquidAnimator_liquidInCloveOilDropper;
        liquidAnimator_bottle = liquidAnimator_liquidInCloveOilBottle;
        liquidAnimator_HClTestTube = liquidAnimator_HClTestTubeInCloveOil;
        liquidAnimator_NaOHTestTube = liquidAnimator_NaOHTestTubeInCloveOil;
        anim_dropper = anim_dropperInCloveOil;
        anim_HClTestTube = anim_HClTestTubeInCloveOil;
        anim_NaOHTestTube = anim_NaOHTesTubeInCloveOil;

        str_animationNameOfDropper = str_dropperInTestTube;

        ps_drop = ps_dropInCloveOil;
        ps_dropImpactInHCl = ps_dropImpactInHClInCloveOil;
        ps_dropImpactInNaOH = ps_dropImpactInNaOHInCloveOil;

        StartCoroutine(PourLiquidInTestTube());
    }

    void OnAddVanillaEssence()
    {
        str_result = str_baseResultTestTube;

        DisableButton(str_addVanillaEssence);

        liquidAnimator_dropper = liquidAnimator_liquidInVanillaEssenceDropper;
        liquidAnimator_bottle = liquidAnimator_liquidInVanillaEssenceBottle;
        liquidAnimator_HClTestTube = liquidAnimator_HClTestTubeInVanillaEssence;
        liquidAnimator_NaOHTestTube = liquidAnimator_NaOHTestTubeInVanillaEssence;
        anim_dropper = anim_dropperInVanillaEssence;
        anim_HClTestTube = anim_HClTestTubeInVanillaEssence;
        anim_NaOHTestTube = anim_NaOHTestTubeInVanillaEssence;

        str_animationNameOfDropper = str_dropperInTestTube;


        ps_drop = ps_dropInVanillaEssence;
        ps_dropImpactInHCl = ps_dropImpactInHClInVanillaEssence;
        ps_dropImpactInNaOH = ps_dropImpactInNaOHInVanillaEssence;

        StartCoroutine(PourLiquidInTestTube());
    }

    /// <summary>
    /// Timeline: 0 to 0.5 s the dropper gains 0.1 and the bottle loses 0.028. The dropper animation
    /// starts at 0.5 s and drops begin at 1.5 s. Level decrements fall at about 1.5 and 2.5 s, and
    /// cloth impacts at 1.6 and 2.6 s. Everything stops at 3.0 s, so two decrements of 0.05 return
    /// the dropper to its starting level.
    /// </summary>
    IEnumerator PourLiquidInCloth()
    {
        StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_dropper, 0.1f));
        StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_bottle, -0.028f));

        // This wait equals the 0.5 s duration of ChangeLiquidLevelBy, so the fill ends before the
        // dropper moves.
        yield return new WaitForSeconds(0.5f);

        Utilities.PlayAnimation(anim_dropper, str_animationNameOfDropper);

        yield return new WaitForSeconds(1f);

        ps_drop.Play();
        InvokeRepeating("ChangeDropperLiquidLevelInstantly", 0, 1f);

        yield return new WaitForSeconds(0.1f);

        // The 0.1 s offset makes each cloth impact follow its falling drop.
        InvokeRepeating("ChangeClothWithDropImpacts", 0, 1f);

        yield return new WaitForSeconds(1.4f);

        ps_drop.Stop();
        CancelInvoke("ChangeDropperLiquidLevelInstantly");
        CancelInvoke("ChangeClothWithDropImpacts");

        // Plays the same clip backwards to take the dropper back.
        Utilities.PlayAnimationInReverse(anim_dropper, str_animationNameOfDropper);

        ShowMessage(str_result);
        // The next button is enabled only after the result message is shown.
        EnableButton(str_otherButton);
    }

    /// <summary>
    /// The dropper fills by 0.2, enough for two phases of two 0.05 decrements each. Phase one drips
    /// into the HCl tube from about 1.83 to 3.53 s. The dropper then resumes its clip to reach the
    /// NaOH tube and drips again from about 4.30 to 6.0 s. Each tube gets two impacts of 0.01, for
    /// example 0.2 to 0.22.
    /// </summary>
    IEnumerator PourLiquidInTestTube()
    {
        StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_dropper, 0.2f));
        StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_bottle, -0.028f));

        yield return new WaitForSeconds(0.5f);

        Utilities.PlayAnimation(anim_dropper, str_animationNameOfDropper);

        yield return new WaitForSeconds(1.33f);

        // Pausing holds the dropper over the first tube; the same clip is resumed later to carry
        // it on.
        Utilities.PauseAnimation(anim_dropper, str_animationNameOfDropper);

        ps_drop.Play();
        InvokeRepeating("ChangeDropperLiquidLevelInstantly", 0, 1f);

        yield return new WaitForSeconds(0.3f);

        // Retargeting these shared fields redirects the same repeating callback to the HCl tube.
        liquidAnimator_testTube = liquidAnimator_HClTestTube;
        ps_dropImpact = ps_dropImpactInHCl;
        InvokeRepeating("ChangeTestTubeLiquidLevelInstantlyWithDropImpacts", 0, 1f);

        yield return new WaitForSeconds(1.4f);

        ps_drop.Stop();

        anim_testTube = anim_HClTestTube;
        Utilities.PlayAnimation(anim_testTube, str_testTubeShake);

        CancelInvoke("ChangeDropperLiquidLevelInstantly");
        CancelInvoke("ChangeTestTubeLiquidLevelInstantlyWithDropImpacts");

        // Resuming moves the dropper on toward the NaOH tube; the 0.67 s wait lets it arrive
        // before pausing again.
        Utilities.ResumeAnimation(anim_dropper, str_animationNameOfDropper);

        yield return new WaitForSeconds(0.67f);

        Utilities.PauseAnimation(anim_dropper, str_animationNameOfDropper);

        yield return new WaitForSeconds(0.1f);

        ps_drop.Play();
        InvokeRepeating("ChangeDropperLiquidLevelInstantly", 0, 1f);

        yield return new WaitForSeconds(0.3f);

        // The same callback is pointed at the NaOH tube for the second phase.
        liquidAnimator_testTube = liquidAnimator_NaOHTestTube;
        ps_dropImpact = ps_dropImpactInNaOH;
        InvokeRepeating("ChangeTestTubeLiquidLevelInstantlyWithDropImpacts", 0, 1f);

        yield return new WaitForSeconds(1.4f);

        ps_drop.Stop();

        anim_testTube = anim_NaOHTestTube;
        Utilities.PlayAnimation(anim_testTube, str_testTubeShake);

        CancelInvoke("ChangeDropperLiquidLevelInstantly");
        CancelInvoke("ChangeTestTubeLiquidLevelInstantlyWithDropImpacts");

        Utilities.ResumeAnimation(anim_dropper, str_animationNameOfDropper);

        // Both result messages are shown here by key; str_result is not read.
        ShowMessage(str_acidResultTestTube);
        ShowMessage(str_baseResultTestTube);
    }

    /// <summary>
    /// Changes the level linearly over 0.5 s regardless of frame rate. Mathf.Lerp clamps its
    /// factor, so the final frame lands exactly on the end value even when the step overshoots 1.
    /// For example, a dropper at 0 with _changeBy 0.1 ends at 0.1.
    /// </summary>
    IEnumerator ChangeLiquidLevelBy(LiquidVolumeAnimator _liquidAnimator, float _changeBy)
    {
        float _startLevel = _liquidAnimator.level;
        float _endLevel = _startLevel + _changeBy;
        float _normalizedTimeLapse = 0f;
        while (_normalizedTimeLapse < 1)
        {
            _normalizedTimeLapse += Time.deltaTime / 0.5f;
            _liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLapse);
            // Yielding any value that is not a Unity yield instruction just waits one frame.
            yield return true;
        }
    }

    /// <summary>
    /// Each call drains 0.05 at once; two calls per drip phase empty what ChangeLiquidLevelBy
    /// added.
    /// </summary>
    void ChangeDropperLiquidLevelInstantly()
    {
        liquidAnimator_dropper.level -= 0.05f;
    }

    /// <summary>
    /// The coroutine is both stopped and started by its string name, which lets StopCoroutine match
    /// it. A restart reads the current scale, so an unfinished growth is cut short rather than
    /// stacked.
    /// </summary>
    void ChangeClothWithDropImpacts()
    {
        ps_dropImpact.Play();
        StopCoroutine("ChangeClothCoroutine");
        StartCoroutine("ChangeClothCoroutine");
    }

    /// <summary>
    /// Grows the cloth toward its start scale plus half of vec_wetClothScale over 0.2 s;
    /// Vector3.Lerp clamps, so it ends exactly on that target.
    /// </summary>
    IEnumerator ChangeClothCoroutine()
    {
        float _t = 0;
        Vector3 _startScale = tr_cloth.localScale;
        Vector3 _endScale = _startScale + vec_wetClothScale / 2;

        while (_t < 1)
        {
            _t += Time.deltaTime / 0.2f;
            tr_cloth.localScale = Vector3.Lerp(_startScale, _endScale, _t);
            yield return true;
        }
    }

    /// <summary>
    /// Each call plays the impact particles on the current tube and adds 0.01 to its level.
    /// </summary>
    void ChangeTestTubeLiquidLevelInstantlyWithDropImpacts()
    {
        ps_dropImpact.Play();
        liquidAnimator_testTube.level += 0.01f;
    }

    //helper functions for buttons and messages

    void DisableAllButtons()
    {
        parameterData.worldSpaceButton[str_addHCl].Disable();
        parameterData.worldSpaceButton[str_addNaOH].Disable();

        parameterData.worldSpaceButton[str_addColveOil].Disable();
        parameterData.worldSpaceButton[str_addVanillaEssence].Disable();
    }

    /// <summary>
    /// Null or empty keys are skipped, so callers can pass an unset key without a lookup.
    /// </summary>
    void DisableButton(string _buttonKey)
    {
        if (_buttonKey != null && _buttonKey != string.Empty)
        {
            parameterData.worldSpaceButton[_buttonKey].Disable();
        }
    }

    /// <summary>
    /// The same null and empty guard lets PourLiquidInCloth pass an empty str_otherButton safely.
    /// </summary>
    void EnableButton(string _buttonKey)
    {
        if (_buttonKey != null && _buttonKey != string.Empty)
        {
            parameterData.worldSpaceButton[_buttonKey].Enable();
        }
    }

    /// <summary>
    /// The key must be one of the message boxes registered in CreateUI.
    /// </summary>
    void ShowMessage(string _messageKey)
    {
        parameterData.messageBox[_messageKey].Show();
    }

    void HideMessage(string _messageKey)
    {
        parameterData.messageBox[_messageKey].Hide();
    }

    /// <summary>
    /// Hides all four result boxes, both cloth and both tube, whichever setup is active.
    /// </summary>
    void HideAllMessages()
    {
        parameterData.messageBox[str_acidResultCloth].Hide();
        parameterData.messageBox[str_baseResultCloth].Hide();
        parameterData.messageBox[str_acidResultTestTube].Hide();
        parameterData.messageBox[str_baseResultTestTube].Hide();
    }
}
