/*
 * Drives a two-tab dissolving demo, one tab with an H2SO4 setup and one with an NaOH setup, each
 * with an add button and a temperature bubble. A tab change stops every running coroutine, pending
 * invoke and particle system, moves the camera, and 0.1 s later shows one setup and resets it to
 * its captured start state. Adding H2SO4 fills the dropper from the bottle, plays the dropper
 * animation, then uses repeating invokes to move liquid from dropper to beaker while the bubble
 * climbs to 52 and the proceed button appears at 15 s. Adding NaOH tips the watch glass so the
 * pellets fall under physics, then warms the bubble to 38, glows the beaker liquid, and shrinks
 * the pellets away over 7 s. Pellet transforms, the dropper and watch-glass positions, and the
 * NaOH beaker's shared material are captured at Start and reused by every reset.
 */
using LabAppDev = PelmeLix;
using UnityEngine;
using System.Collections;

public class GARNOVO100210_DissolvingOfAcidAndBaseInWater : MonoBehaviour
{
    #region PRIVATE_SERIALIZED_FIELDS

    [Header("Camera details")]
    [SerializeField] Transform tr_cameraTarget;
    /// <summary>
    /// Both camera transforms are passed to CameraManager on every tab change.
    /// </summary>
    [SerializeField] Transform tr_cameraLocation;

    [Header("World space buttons")]
    [SerializeField] Transform tr_addH2SO4ButtonFollowTarget;
    [SerializeField] Transform tr_addNaOHButtonFollowTarget;
    [SerializeField] Transform tr_temperatureBubbleFollowTargetInH2SO4;
    [SerializeField] Transform tr_temperatureBubbleFollowTargetInNaoH;
    /// <summary>
    /// One offset is shared by both add buttons and one by both temperature bubbles.
    /// </summary>
    [SerializeField] Vector3 vec_addLiquidButtonOffset, vec_temperatureBubbleOffset;

    [Header("H2SO4")]
    [SerializeField] GameObject go_H2SO4Setup;
    [SerializeField] LiquidVolumeAnimator liquidAnimator_dropperInH2SO4;
    [SerializeField] Animation anim_dropperInH2SO4;
    /// <summary>
    /// This clip name is played forward to bring the dropper over the beaker and in reverse to take
    /// it back.
    /// </summary>
    [SerializeField] string str_animationNameInH2SO4;
    [SerializeField] LiquidVolumeAnimator liquidAnimator_beakerInH2SO4, liquidAnimator_bottleInH2SO4;
    [SerializeField] ParticleSystem ps_drop;
    [SerializeField] ParticleSystem ps_waterImpactInH2SO4;
    [SerializeField] ParticleSystem ps_gas;

    [Header("NaOH")]
    [SerializeField] GameObject go_NaOHSetup;
    /// <summary>
    /// Each child is one pellet; their count and local transforms are captured once at Start and
    /// every later loop uses that captured count.
    /// </summary>
    [SerializeField] Transform tr_NaOHPallets;
    [SerializeField] Animation anim_watchGlassInNaOH;
    [SerializeField] string str_animationNameInNaOH;
    [SerializeField] LiquidVolumeAnimator liquidAnimator_beakerInNaOH;
    [SerializeField] ParticleSystem ps_waterRipplesInNaOH;
    [SerializeField] ParticleSystem ps_waterBubbles;
    #endregion


    #region PRIVATE_FIELDS
    LabAppDev.ParameterData parameterData;

    Transform tr_dropperinH2SO4;
    /// <summary>
    /// vec_zero is used to zero local positions and Euler angles on reset.
    /// </summary>
    Vector3 initialPositionOfDropperInH2SO4, vec_zero = new Vector3(0f, 0f, 0f);

    Transform tr_watchGlassInNaOH;
    /// <summary>
    /// All pellets share one start scale, read from the first child; reset and the shrink both
    /// apply it to every pellet.
    /// </summary>
    Vector3 initialPositionOfWatchGlassInNaOH, initialLocalScaleOfNaOHPallets;
    Vector3[] initialPositionsOfNaOHPallets, initialEulersOfNaOHPallets;
    /// <summary>
    /// This is the renderer's sharedMaterial, so emission changes apply to the material itself
    /// rather than a per-object copy; OnDestroy and ResetNaOHTab put the emission back to 0.
    /// </summary>
    Material mat_liquidInBeakerOfNaOH;

    /// <summary>
    /// These strings are the tab names and the keys into parameterData, so each must match what
    /// CreateUI registered.
    /// </summary>
    string str_emissionScalar = "_EmissionScalar", str_H2SO4 = "H2SO4WithWater", str_addH2SO4 = "addH2SO4", str_temperatureInH2SO4 = "temperatureInH2SO4", str_NaOH = "NaOHWithWater", str_addNaOH = "addNaOHPallets", str_temperatureInNaOH = "temperaturInNaOH";

    /// <summary>
    /// Both bubbles start at 25; the H2SO4 bubble climbs to 52 and the NaOH bubble to 38.
    /// </summary>
    float initialTemperature = 25f, maxTemperatureInH2SO4 = 52f, maxTemperatureInNaOH = 38f;
    int lengthOfPallets;
    #endregion

    //-------------------------------------------------------//

    #region MONOBEHAVIOUR_CALLBACKS
    void Start()
    {
        CreateUI();
        SetInitialParameters();
        // Subscribed last, since both handlers index parameterData, which CreateUI fills.
        SubscribeEvents();
    }

    void OnDestroy()
    {
        // Zeroed here because the material is shared, so a glow left on would outlive this scene
        // object.
        mat_liquidInBeakerOfNaOH.SetFloat(str_emissionScalar, 0f);
        UnsubscribeEvents();
    }
    #endregion


    //------------------------------------------------------//

    #region INITILIZATIONS
    void CreateUI()
    {
        //H2SO4 tab
        LabAppDev.UIManager.AddTab(str_H2SO4);
        LabAppDev.UIManager.AddWorldSpaceButton(str_H2SO4, str_addH2SO4, tr_addH2SO4ButtonFollowTarget, vec_addLiquidButtonOffset);
        // Starts at initialTemperature with maxTemperatureInH2SO4 as its upper value and follows
        // its target transform with the shared bubble offset.
        LabAppDev.UIManager.AddTemperatureBubble(str_H2SO4, str_temperatureInH2SO4, initialTemperature, maxTemperatureInH2SO4, initialTemperature, tr_temperatureBubbleFollowTargetInH2SO4, vec_temperatureBubbleOffset, 2f);

        //NaOH tab
        LabAppDev.UIManager.AddTab(str_NaOH);
        LabAppDev.UIManager.AddWorldSpaceButton(str_NaOH, str_addNaOH, tr_addNaOHButtonFollowTarget, vec_addLiquidButtonOffset);
        LabAppDev.UIManager.AddTemperatureBubble(str_NaOH, str_temperatureInNaOH, initialTemperature, maxTemperatureInNaOH, initialTemperature, tr_temperatureBubbleFollowTargetInNaoH, vec_temperatureBubbleOffset, 2f);

        // Fetched after both tabs are registered, so every button and bubble key is present.
        parameterData = LabAppDev.UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        tr_dropperinH2SO4 = anim_dropperInH2SO4.transform;
        initialPositionOfDropperInH2SO4 = tr_dropperinH2SO4.localPosition;

        lengthOfPallets = tr_NaOHPallets.childCount;
        // The watch-glass transform is the first child of the animated object; the animation moves
        // the parent while reset writes this child's local position.
        tr_watchGlassInNaOH = anim_watchGlassInNaOH.transform.GetChild(0);
        initialPositionOfWatchGlassInNaOH = tr_watchGlassInNaOH.transform.localPosition;
        initialLocalScaleOfNaOHPallets = tr_NaOHPallets.GetChild(0).localScale;
        mat_liquidInBeakerOfNaOH = liquidAnimator_beakerInNaOH.GetComponent<MeshRenderer>().sharedMaterial;

        // Needs lengthOfPallets, so it must run after the child count is read.
        GetInitialTransformsOfNaOHPallets();
    }

    void GetInitialTransformsOfNaOHPallets()
    {
        initialPositionsOfNaOHPallets = new Vector3[lengthOfPallets];
        initialEulersOfNaOHPallets = new Vector3[lengthOfPallets];

        for (int _i = 0; _i < lengthOfPallets; _i++)
        {
            initialPositionsOfNaOHPallets[_i] = tr_NaOHPallets.GetChild(_i).localPosition;
            initialEulersOfNaOHPallets[_i] = tr_NaOHPallets.GetChild(_i).localEulerAngles;
        }
    }

    void SubscribeEvents()
    {
        LabAppDev.UIManager.OnTabChange += OnTabChange;
        LabAppDev.UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents()
    {
        LabAppDev.UIManager.OnTabChange -= OnTabChange;
        LabAppDev.UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion

    //-----------------------------------------------------//

    #region EVENTHANDLERS
    void OnTabChange(int _prevTab, int _nextTab)
    {
        // Clearing coroutines and invokes ends any half-run pour, pending tab switch, repeating
        // level changes or proceed-button timer from the tab being left.
        StopAllCoroutines(); CancelInvoke(); StopAllParticleSystems();
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f);

        // Index 1 shows the H2SO4 setup and 2 the NaOH setup; any other index only stops effects
        // and moves the camera.
        if (_nextTab == 1)
        {
            // Invoke finds the method by this string name, so renaming ShowH2SO4Tab requires
            // changing the string too.
            Invoke("ShowH2SO4Tab", 0.1f);
        }

        else if (_nextTab == 2)
        {
            Invoke("ShowNaOHTab", 0.1f);
        }
    }

    void StopAllParticleSystems()
    {
        ps_drop.Stop(); ps_waterImpactInH2SO4.Stop(true); ps_gas.Stop(); ps_waterRipplesInNaOH.Stop(); ps_waterBubbles.Stop();
    }

    void ShowH2SO4Tab()
    {
        go_NaOHSetup.SetActive(false); go_H2SO4Setup.SetActive(true); ResetH2SO4Tab();
    }

    void ShowNaOHTab()
    {
        go_H2SO4Setup.SetActive(false); go_NaOHSetup.SetActive(true); ResetNaOHTab();
    }

    void ResetH2SO4Tab()
    {
        // Each reset disables the other tab's bubble and resets and disables its own.
        parameterData.temperatureBubble[str_temperatureInNaOH].Disable();
        // Beaker 0.1, dropper 0 and bottle 0.6 are the levels a fresh pour starts from.
        liquidAnimator_beakerInH2SO4.level = 0.1f; liquidAnimator_dropperInH2SO4.level = 0f; liquidAnimator_bottleInH2SO4.level = 0.6f;
        tr_dropperinH2SO4.localPosition = initialPositionOfDropperInH2SO4; parameterData.worldSpaceButton[str_addH2SO4].Enable();
        parameterData.temperatureBubble[str_temperatureInH2SO4].temperature = initialTemperature;
        parameterData.temperatureBubble[str_temperatureInH2SO4].Disable();
    }

    void ResetNaOHTab()
    {
        parameterData.temperatureBubble[str_temperatureInH2SO4].Disable();
        liquidAnimator_beakerInNaOH.level = 0.5f;
        mat_liquidInBeakerOfNaOH.SetFloat(str_emissionScalar, 0f);
        tr_watchGlassInNaOH.localPosition = initialPositionOfWatchGlassInNaOH; tr_watchGlassInNaOH.localEulerAngles = vec_zero;
        ResetNaOHPallets();
        parameterData.worldSpaceButton[str_addNaOH].Enable();
        parameterData.temperatureBubble[str_temperatureInNaOH].temperature = initialTemperature;
        parameterData.temperatureBubble[str_temperatureInNaOH].Disable();
    }

    void ResetNaOHPallets()
    {
        for (int _i = 0; _i < lengthOfPallets; _i++)
        {
            // Made kinematic first so physics does not move a pellet while its local position,
            // angles and shared scale are written back; reactivation undoes the deactivation at
            // the end of the shrink.
            tr_NaOHPallets.GetChild(_i).GetComponent<Rigidbody>().isKinematic = true;
            tr_NaOHPallets.GetChild(_i).localPosition = initialPositionsOfNaOHPallets[_i];
            tr_NaOHPallets.GetChild(_i).localEulerAngles = initialEulersOfNaOHPallets[_i];
            tr_NaOHPallets.GetChild(_i).localScale = initialLocalScaleOfNaOHPallets;
            tr_NaOHPallets.GetChild(_i).gameObject.SetActive(true);
        }

        // PourNaOH moves the pellet group to the watch glass's animated parent, so it is put back
        // under the watch glass and zeroed to ride with it again.
        tr_NaOHPallets.parent = tr_watchGlassInNaOH;
        tr_NaOHPallets.localPosition = vec_zero;
        tr_NaOHPallets.localEulerAngles = vec_zero;
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_addH2SO4)
        {
            OnAddH2SO4();
        }

        else if (_parameter == str_addNaOH)
        {
            OnAddNaOH();
        }
    }


    //H2SO4
    void OnAddH2SO4()
    {
        parameterData.worldSpaceButton[str_addH2SO4].Disable();
        StartCoroutine(PourH2SO4());
    }

    //H2SO4
    IEnumerator PourH2SO4()
    {
        // The dropper rises by 0.6 while the bottle drops by 0.1, both over the same 1 s.
        float _dropperLiquidTakingTime = 1f;
        StartCoroutine(ChangeLiquidLevel(liquidAnimator_dropperInH2SO4, 0.6f, _dropperLiquidTakingTime));
        StartCoroutine(ChangeLiquidLevel(liquidAnimator_bottleInH2SO4, -0.1f, _dropperLiquidTakingTime));
        yield return new WaitForSeconds(_dropperLiquidTakingTime);

        LabAppDev.Utilities.PlayAnimation(anim_dropperInH2SO4, str_animationNameInH2SO4);
        float _animDropperLength = LabAppDev.Utilities.GetAnimationLength(anim_dropperInH2SO4, str_animationNameInH2SO4);
        yield return new WaitForSeconds(_animDropperLength);

        // Each second the dropper loses 0.059, starting at once, and the beaker gains 0.005,
        // starting 0.2 s later; with ten ticks each before the cancel, the dropper goes from 0.6
        // to about 0.01 and the beaker from 0.1 to about 0.15.
        ps_drop.Play(); InvokeRepeating("DecrementDropperLiquidLevelInstantly", 0f, 1f); InvokeRepeating("IncrementBeakerLiquidLevelInstantly", 0.2f, 1f);
        float _dropUptoTime = 10f, _maxTemperatureReachTime = 15f;
        parameterData.temperatureBubble[str_temperatureInH2SO4].ChangeTemperature(maxTemperatureInH2SO4, _maxTemperatureReachTime, false);
        // Fires 15 s after the drops start, well after they stop near 9.9 s; a tab change cancels
        // it.
        Invoke("ShowProceedButton", _maxTemperatureReachTime);
        float _gasFormingTime = 2f;
        yield return new WaitForSeconds(_gasFormingTime);  ps_gas.Play();
        // Waits 10 - 2 - 0.1 = 7.9 s, so the cancel at 9.9 s lands just before the repeats due at
        // 10 s and 10.2 s.
        yield return new WaitForSeconds(_dropUptoTime - _gasFormingTime - 0.1f);

        ps_drop.Stop(); ps_waterImpactInH2SO4.Stop(true); ps_gas.Stop();
        CancelInvoke("DecrementDropperLiquidLevelInstantly"); CancelInvoke("IncrementBeakerLiquidLevelInstantly");
        LabAppDev.Utilities.PlayAnimationInReverse(anim_dropperInH2SO4, str_animationNameInH2SO4);
    }

    /// <summary>
    /// Progress advances by deltaTime / _completeInTime each frame, so a 1 s change takes about one
    /// second of frames; Mathf.Lerp clamps its factor, so the final frame lands exactly on the end
    /// level even when progress passes 1.
    /// </summary>
    IEnumerator ChangeLiquidLevel(LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _completeInTime)
    {
        float _startLevel = _liquidAnimator.level, _endLevel = _startLevel + _changeBy; float _normalizedTimeLapsed = 0f;

        while (_normalizedTimeLapsed < 1f)
        {
            _normalizedTimeLapsed += Time.deltaTime / _completeInTime;
            _liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLapsed);
            // Yielding any value waits one frame.
            yield return true;
        }
    }

    void DecrementDropperLiquidLevelInstantly()
    {
        liquidAnimator_dropperInH2SO4.level -= 0.059f;
    }

    void IncrementBeakerLiquidLevelInstantly()
    {
        // The splash is replayed on every tick.
        ps_waterImpactInH2SO4.Play(true); liquidAnimator_beakerInH2SO4.level += 0.005f;
    }

    /// <summary>
    /// Fades from the material's current emission to the target over about 1 s, since progress is
    /// raw deltaTime.
    /// </summary>
    IEnumerator ChangeLiquidEmissionIntensity(LiquidVolumeAnimator _liquidAnimator, float _finalEmissionIntenity)
    {
        float _startEmissionIntensity = mat_liquidInBeakerOfNaOH.GetFloat(str_emissionScalar), _normalizedTimeLapse = 0f;

        while (_normalizedTimeLapse < 1f)
        {
            _normalizedTimeLapse += Time.deltaTime;
            mat_liquidInBeakerOfNaOH.SetFloat(str_emissionScalar, Mathf.Lerp(_startEmissionIntensity, _finalEmissionIntenity, _normalizedTimeLapse));
            yield return true;
        }
    }

    //NaOH
    void OnAddNaOH()
    {
        parameterData.worldSpaceButton[str_addNaOH].Disable();
        StartCoroutine(PourNaOH());
    }

    IEnumerator PourNaOH()
    {
        float _animLength = LabAppDev.Utilities.GetAnimationLength(anim_watchGlassInNaOH, str_animationNameInNaOH);
        // Pellets are made non-kinematic so they fall as the glass tips; the shadow is hidden
        // while the glass is off its rest spot.
        LabAppDev.Utilities.PlayAnimation(anim_watchGlassInNaOH, str_animationNameInNaOH);  MakeNaOHPalletsKinematicToFalse();
        tr_watchGlassInNaOH.Find("Shadow").gameObject.SetActive(false);
        // Waits the full tip animation plus 0.4 s for the pellets to land before starting the
        // effects.
        yield return new WaitForSeconds(_animLength + 0.4f);

        ps_waterBubbles.Play(); yield return new WaitForSeconds(0.3f);
        // The liquid glow rises to 0.2 over about 1 s.
        ps_waterRipplesInNaOH.Play();  StartCoroutine(ChangeLiquidEmissionIntensity(liquidAnimator_beakerInNaOH, 0.2f));
        float _maxTemperatureReachTime = 10f;
        parameterData.temperatureBubble[str_temperatureInNaOH].ChangeTemperature(maxTemperatureInNaOH, _maxTemperatureReachTime, false);
        // Reparenting to the animated object's parent detaches the pellets, so the reverse
        // animation does not carry them back with the glass.
        yield return new WaitForSeconds(0.2f); tr_NaOHPallets.parent = anim_watchGlassInNaOH.transform.parent;
        yield return new WaitForSeconds(0.2f); LabAppDev.Utilities.PlayAnimationInReverse(anim_watchGlassInNaOH, str_animationNameInNaOH);
        yield return new WaitForSeconds(0.3f); tr_watchGlassInNaOH.Find("Shadow").gameObject.SetActive(true);

        // Kinematic again so the pellets stay put while they shrink over 7 s; the glow then fades
        // back to 0.
        MakeNaOHPalletsKinematicToTrue();  StartCoroutine(ScaleDowmNaOHPallets(7f)); yield return new WaitForSeconds(7f);
        StartCoroutine(ChangeLiquidEmissionIntensity(liquidAnimator_beakerInNaOH, 0f));
        ps_waterRipplesInNaOH.Stop();  ps_waterBubbles.Stop();
    }

    void MakeNaOHPalletsKinematicToFalse()
    {
        for (int _i = 0; _i < lengthOfPallets; _i++)
            tr_NaOHPallets.GetChild(_i).GetComponent<Rigidbody>().isKinematic = false;
    }

    void MakeNaOHPalletsKinematicToTrue()
    {
        for (int _i = 0; _i < lengthOfPallets; _i++)
            tr_NaOHPallets.GetChild(_i).GetComponent<Rigidbody>().isKinematic = true;
    }

    /// <summary>
    /// Reads childCount live rather than the captured length; once progress reaches 1, every pellet
    /// is deactivated, and ResetNaOHPallets reactivates them.
    /// </summary>
    IEnumerator ScaleDowmNaOHPallets(float _completeInTime)
    {
        Vector3 _startScale = initialLocalScaleOfNaOHPallets, _endScale = new Vector3(0f, 0f, 0f);
        int _length = tr_NaOHPallets.childCount; float _normalizedTimeLapse = 0f;

        while (_normalizedTimeLapse < 1f)
        {
            _normalizedTimeLapse += Time.deltaTime / _completeInTime;

            for (int _i = 0; _i < _length; _i++)
                tr_NaOHPallets.GetChild(_i).localScale = Vector3.Lerp(_startScale, _endScale, _normalizedTimeLapse);

            yield return true;
        }

        for (int _i = 0; _i < _length; _i++)
            tr_NaOHPallets.GetChild(_i).gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs from the Invoke in PourH2SO4, so a tab change before 15 s cancels it.
    /// </summary>
    void ShowProceedButton()
    {
        LabAppDev.UIManager.ShowProceedButton(true);
    }
    #endregion
}
