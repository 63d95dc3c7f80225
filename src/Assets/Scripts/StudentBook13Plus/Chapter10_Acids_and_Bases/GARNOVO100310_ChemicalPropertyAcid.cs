/*
 * Runs a lab scene in which a chosen metal sample is picked up by tongs, dropped into a beaker,
 * and then shown reacting through a timed sequence of particles, animations, liquid colour and
 * fade changes, and temperature readings. Start builds the UI through UIManager, records the
 * starting transforms, and then subscribes to OnParametersChange. The handler sends toggle changes
 * to SelectMetal, the start button to StartTest, and the next button to ShowNextSubstance.
 * StartTest locks the UI and runs PutMetalIntoBeaker, which hands off to one of four reaction
 * coroutines chosen by index; each reaction unlocks the toggle group and next button when it
 * finishes. SelectMetal calls ResetSetup first, which restores the liquid material, buttons,
 * particles and metal positions that every run shares.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO100310_ChemicalPropertyAcid : MonoBehaviour {

    /// <summary>
    /// The toggle index is used directly as an index into this array, and SelectReaction maps 0 to
    /// 3 onto the magnesium, aluminium, zinc and copper coroutines. The order must therefore match
    /// str_metalNames, and ResetSetup reads tr_metals[3], so at least four entries are needed.
    /// </summary>
    [SerializeField] Transform[] tr_metals;
    [SerializeField] Transform tr_beaker;
    [SerializeField] Transform tr_tongs;

    /// <summary>
    /// Only the first metal's start position is stored, and ResetSetup moves every metal back to
    /// this one point.
    /// </summary>
    private Vector3 vec3_metalsInitialPos;
    private Vector3 vec3_tongsInitPos;
    private Vector3 vec3_tongsInitRotate;

    /// <summary>
    /// Index of the metal currently shown. SelectMetal sets it, and ShowNextSubstance advances it.
    /// </summary>
    private int currentSubstance;
    /// <summary>
    /// These strings are UI keys. OnParameterChange compares against the literal values
    /// "toggleGroupName", "start" and "nextMetal", so changing a value here also means changing the
    /// matching case label.
    /// </summary>
    private string str_tab = "tab1Name";
    private string str_toggleGroupName = "toggleGroupName";
    private List<string> str_metalNames = new List<string>() { "magnesium", "aluminium", "zinc", "copper" };
    private string str_test = "start";
    private string str_nextMetal = "nextMetal";
    private string str_temperatureBubble = "temperatureBubble";

    /// <summary>
    /// Liquid colour that ResetSetup writes back into both colour properties of the beaker liquid
    /// material.
    /// </summary>
    private Color color_liquidColor = new Color(0.137f, 0.192f, 0.235f, 1f);

    /// <summary>
    /// Name-keyed access to the toggle group, buttons and temperature bubble. It is only filled
    /// once CreateUI has run.
    /// </summary>
    private ParameterData parameters;

    // Use this for initialization
    void Start () {
        // The order matters. CreateUI fills parameters, SetInitialParameters records transforms
        // before anything moves, and the handler is subscribed last, so it can't run before both
        // of these exist.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    #region UI
    private void CreateUI() {
        UIManager.AddTab(str_tab);
        UIManager.AddToggleGroup(str_tab, str_toggleGroupName, str_metalNames);
        // The start button is anchored to the tongs and the next button to the beaker. The next
        // button starts disabled and is enabled only when a reaction coroutine ends.
        UIManager.AddWorldSpaceButton(str_tab, str_test, tr_tongs, new Vector3(0.25f, 0.5f, 0f), null, null);
        UIManager.AddWorldSpaceButton(str_tab, str_nextMetal, tr_beaker, new Vector3(0f, 0.7f, 0f), null, null);
        parameters = UIManager.GetParameterData();
        parameters.worldSpaceButton[str_nextMetal].Disable();
        UIManager.AddTemperatureBubble(str_tab, str_temperatureBubble, 0f, 100f, 0f, tr_beaker, new Vector3(-0.3f, 0.7f, 0f), 2f);
    }
    #endregion

    private void SetInitialParameters() {
        // The tongs' position and rotation are captured here so PutMetalIntoBeaker can return them
        // to this pose after each drop.
        vec3_metalsInitialPos = tr_metals[0].position;
        vec3_tongsInitPos = tr_tongs.position;
        vec3_tongsInitRotate = tr_tongs.eulerAngles;
    }

    #region EVENTS
    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    /// <summary>
    /// Receives the name of the UI parameter that changed. Any name not listed is ignored.
    /// </summary>
    private void OnParameterChange(string _parameter) {
        switch (_parameter) {
            case "toggleGroupName":
                SelectMetal(parameters.toggleGroup[str_toggleGroupName].selected);
                break;
            case "start":
                StartTest(parameters.toggleGroup[str_toggleGroupName].selected);
                break;
            case "nextMetal":
                ShowNextSubstance();
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Wraps around, so with four metals index 3 goes back to 0. It only writes the new index into
    /// the toggle group's selected value and does not call SelectMetal itself.
    /// </summary>
    private void ShowNextSubstance() {
        if (currentSubstance < tr_metals.Length - 1)
            currentSubstance += 1;
        else
            currentSubstance = 0;
        parameters.toggleGroup[str_toggleGroupName].selected = currentSubstance;
    }

    /// <summary>
    /// ResetSetup runs before the index changes, so effects from the previous metal are cleared
    /// first. All metals are then hidden and only the chosen one is shown; an index outside the
    /// array throws.
    /// </summary>
    private void SelectMetal(int _index) {
        ResetSetup();
        currentSubstance = _index;
        for (int i = 0; i < tr_metals.Length; i++) {
            tr_metals[i].gameObject.SetActive(false);
        }
        tr_metals[_index].gameObject.SetActive(true);
    }

    /// <summary>
    /// The toggle group stays locked until the reaction coroutine sets it back to interactable. The
    /// start button is re-enabled only through ResetSetup, that is, by selecting a metal again.
    /// </summary>
    private void StartTest(int _index) {
        parameters.worldSpaceButton[str_test].Disable();
        parameters.toggleGroup[str_toggleGroupName].interactable = false;
        tr_metals[_index].Find("LabelTarget").gameObject.SetActive(false);
        StartCoroutine(PutMetalIntoBeaker(_index));
    }

    /// <summary>
    /// Timeline: the grab clip plays for 1.25 s, the tongs carry the metal over 0.7 s to a point
    /// 0.7 above and 0.55 along z from the beaker, the metal is released and dropped onto the
    /// beaker position over 0.25 s, and the tongs then return while the splash plays and the
    /// reaction starts.
    /// </summary>
    private IEnumerator PutMetalIntoBeaker(int _metalIndex) {
        Transform _tr_Metal = tr_metals[_metalIndex];
        tr_tongs.GetComponent<Animation>().Play("GARNOVO100309_TongsGrab");
        yield return new WaitForSeconds(1.25f);
        // Parenting the metal to the tongs makes the tongs' movement carry it along.
        _tr_Metal.parent = tr_tongs;
        Vector3 _tongsTargetPos = tr_beaker.position;
        _tongsTargetPos.y += 0.7f;
        _tongsTargetPos.z += 0.55f;
        Utilities.MoveTowards(tr_tongs, _tongsTargetPos, 0.7f, Ease.In);
        yield return new WaitForSeconds(1f);
        // The metal is reparented to this object before the tongs return, so it stays behind and
        // can be moved on its own.
        _tr_Metal.parent = transform;
        tr_tongs.GetComponent<Animation>().Play("GARNOVO100309_TongsRelease");
        Vector3 _metalTargetPos = tr_beaker.position;
        Utilities.MoveTowards(_tr_Metal, _metalTargetPos, 0.25f, Ease.In);
        yield return new WaitForSeconds(0.25f);
        Utilities.MoveTowards(tr_tongs, vec3_tongsInitPos, 1f, Ease.In);
        Utilities.Rotate(tr_tongs, vec3_tongsInitRotate, 1f);
        tr_beaker.Find("SplashParticle").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("WaterRipples").GetComponent<ParticleSystem>().Play();
        // The reaction runs as its own coroutine; the value returned here is only that reaction's
        // length.
        float _waitTime = SelectReaction(_metalIndex);
        yield return new WaitForSeconds(_waitTime);
    }

    /// <summary>
    /// Maps an index to a reaction and its length in seconds. For example, 2 starts ZincReaction
    /// and returns 16. Any index outside 0 to 3 starts nothing and returns 0.
    /// </summary>
    private float SelectReaction(int _index) {
        float _waitTime = 0;
        switch (_index) {
            case 0:
                StartCoroutine(MagnesiumReaction());
                _waitTime = 15;
                break;
            case 1:
                StartCoroutine(AluminiumReaction());
                _waitTime = 15;
                break;
            case 2:
                StartCoroutine(ZincReaction());
                _waitTime = 16;
                break;
            case 3:
                StartCoroutine(CopperReaction());
                _waitTime = 5;
                break;
            default:
                break;
        }
        return _waitTime;
    }

    /// <summary>
    /// The temperature starts at 25 and heads to 60 over 15. The metal sinks 0.24 below the beaker
    /// origin, and the effects start at 0.75 s. The beaker fizz and the liquid level clip follow 1
    /// s later, everything stops 14 s after that, and then tip 1 is shown and the UI is unlocked.
    /// </summary>
    private IEnumerator MagnesiumReaction() {
        parameters.temperatureBubble[str_temperatureBubble].Enable(25f);
        parameters.temperatureBubble[str_temperatureBubble].ChangeTemperature(60f, 15f, true);
        Vector3 _magnesiumTargetPos = tr_beaker.position;
        _magnesiumTargetPos.y -= 0.24f;
        Utilities.MoveTowards(tr_metals[0], _magnesiumTargetPos, 0.45f, Ease.In);
        yield return new WaitForSeconds(0.75f);
        tr_beaker.Find("BubbleParticle").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Play();
        tr_metals[0].GetComponent<Animation>().Play("GARNOVO100309_MagnesiumReaction");
        tr_metals[0].Find("FizzParticle").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("SmokeEffect").GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(1f);
        tr_beaker.Find("FizzParticle").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("FizzParticle2").GetComponent<ParticleSystem>().Play();
        tr_beaker.GetComponent<Animation>().Play("GARNOVO100310_LiquidLevelMg");
        yield return new WaitForSeconds(14f);
        tr_metals[0].Find("FizzParticle").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("BubbleParticle").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("FizzParticle").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("FizzParticle2").GetComponent<ParticleSystem>().Stop();
        UIManager.ShowTip(1);
        parameters.toggleGroup[str_toggleGroupName].interactable = true;
        parameters.worldSpaceButton[str_nextMetal].Enable();
    }

    /// <summary>
    /// The first temperature call takes the reading from 25 toward 30 over 3.5. At about 3.5 s a
    /// second call retargets it toward 80 over 15. The liquid darkens and fades in two stages: to
    /// 0.3 over 10 s, then to 0.65 over 5 s.
    /// </summary>
    private IEnumerator AluminiumReaction() {
        parameters.temperatureBubble[str_temperatureBubble].Enable(25f);
        parameters.temperatureBubble[str_temperatureBubble].ChangeTemperature(30f, 3.5f, true);
        Vector3 _aluminiumTargetPos = tr_beaker.position;
        _aluminiumTargetPos.y -= 0.24f;
        Utilities.MoveTowards(tr_metals[1], _aluminiumTargetPos, 0.35f, Ease.In);
        yield return new WaitForSeconds(2.5f);
        tr_beaker.Find("BubbleParticle").GetComponent<ParticleSystem>().Play();
        tr_metals[1].Find("FizzParticle").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("SmokeEffect").GetComponent<ParticleSystem>().Play();
        tr_metals[1].GetComponent<Animation>().Play("GARNOVO100310_AluminiumReaction");
        yield return new WaitForSeconds(1f);
        tr_beaker.Find("FizzParticle").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("FizzParticle2").GetComponent<ParticleSystem>().Play();
        tr_beaker.GetComponent<Animation>().Play("GARNOVO100310_LiquidLevelAl");
        // This changes the shared material, so the colour stays until ResetSetup writes the
        // default colour back.
        Utilities.ChangeMaterialColor(tr_beaker.Find("Liquid").GetComponent<MeshRenderer>().sharedMaterial, Color.black, 15f);
        StartCoroutine(ChangeLiquidFade(0.3f, 10));
        parameters.temperatureBubble[str_temperatureBubble].ChangeTemperature(80f, 15f, true);
        yield return new WaitForSeconds(10f);
        StartCoroutine(ChangeLiquidFade(0.65f, 5));
        yield return new WaitForSeconds(5f);
        tr_metals[1].Find("FizzParticle").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("FizzParticle").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("FizzParticle2").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("BubbleParticle").GetComponent<ParticleSystem>().Stop();
        UIManager.ShowTip(2);
        parameters.toggleGroup[str_toggleGroupName].interactable = true;
        parameters.worldSpaceButton[str_nextMetal].Enable();
    }

    /// <summary>
    /// Unlike magnesium and aluminium, the beaker bubble and beaker fizz systems are not used here;
    /// only the metal's fizz, the ripples and the smoke play. The temperature rises from 25 toward
    /// 34 over 15.
    /// </summary>
    private IEnumerator ZincReaction() {
        parameters.temperatureBubble[str_temperatureBubble].Enable(25f);
        parameters.temperatureBubble[str_temperatureBubble].ChangeTemperature(34f, 15f, true);
        Vector3 _zincTargetPos = tr_beaker.position;
        _zincTargetPos.y -= 0.24f;
        Utilities.MoveTowards(tr_metals[2], _zincTargetPos, 0.3f, Ease.In);
        yield return new WaitForSeconds(0.45f);
        tr_metals[2].Find("FizzParticle").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Play();
        tr_beaker.Find("SmokeEffect").GetComponent<ParticleSystem>().Play();
        tr_metals[2].GetComponent<Animation>().Play("GARNOVO100310_ZincReaction");
        yield return new WaitForSeconds(15f);
        tr_metals[2].Find("FizzParticle").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("WaterRipplesLoop").GetComponent<ParticleSystem>().Stop();
        tr_beaker.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();
        UIManager.ShowTip(3);
        parameters.toggleGroup[str_toggleGroupName].interactable = true;
        parameters.worldSpaceButton[str_nextMetal].Enable();
    }

    /// <summary>
    /// Copper has no temperature change and no particles: the sample just sinks, and tip 4 appears
    /// after 5 s.
    /// </summary>
    private IEnumerator CopperReaction() {
        Vector3 _copperTargetPos = tr_beaker.position;
        _copperTargetPos.y -= 0.24f;
        Utilities.MoveTowards(tr_metals[3], _copperTargetPos, 0.25f, Ease.In);
        yield return new WaitForSeconds(5f);
        UIManager.ShowTip(4);
        parameters.toggleGroup[str_toggleGroupName].interactable = true;
        parameters.worldSpaceButton[str_nextMetal].Enable();
    }

    /// <summary>
    /// Reads the start value from _VolumeFade only and writes both fade properties, so surface and
    /// volume end equal. _t grows by deltaTime/_time; with _time 10 at 60 fps that is about 0.00167
    /// per frame, or roughly 600 frames. The final writes land exactly on the target, which the
    /// loop can stop short of.
    /// </summary>
    private IEnumerator ChangeLiquidFade(float _targetFade, float _time = 15f) {
        Material _liquidMaterial = tr_beaker.Find("Liquid").GetComponent<MeshRenderer>().sharedMaterial;
        float _startFade = _liquidMaterial.GetFloat("_VolumeFade");
        float _t = 0f;
        while (_t < 1f) {
            float _fadeAmt = Mathf.Lerp(_startFade, _targetFade, _t);
            _liquidMaterial.SetFloat("_SurfaceFade", _fadeAmt);
            _liquidMaterial.SetFloat("_VolumeFade", _fadeAmt);
            _t += (Time.deltaTime / _time);
            yield return null;
        }
        _liquidMaterial.SetFloat("_SurfaceFade", _targetFade);
        _liquidMaterial.SetFloat("_VolumeFade", _targetFade);
    }

    /// <summary>
    /// Same frame-by-frame lerp pattern as ChangeLiquidFade, applied to the LiquidVolumeAnimator
    /// level, with the exact target set after the loop.
    /// </summary>
    private IEnumerator ChangeLiquidLevel(float _targetLevel, float _time = 15f) {
        LiquidVolumeAnimator _beakerLiquid = tr_beaker.Find("Liquid").GetComponent<LiquidVolumeAnimator>();
        float _startLevel = _beakerLiquid.level;
        float _t = 0f;
        while (_t < 1f) {
            _beakerLiquid.level = Mathf.Lerp(_startLevel, _targetLevel, _t);
            _t += (Time.deltaTime / _time);
            yield return null;
        }
        _beakerLiquid.level = _targetLevel;
    }

    /// <summary>
    /// Restores everything a reaction changes: the bubble is hidden, the liquid colours and both
    /// fades go back to 0.2, the start button is enabled and the next button disabled, smoke is
    /// stopped, and both beaker fizz emission rates are set back to 500. Each metal then plays its
    /// default Animation clip where one exists, returns to the shared start position, and shows its
    /// label again.
    /// </summary>
    private void ResetSetup(bool _showTemperatureBubble = true) {
        parameters.temperatureBubble[str_temperatureBubble].Disable();
        Material _beakerLiquidMat = tr_beaker.Find("Liquid").GetComponent<MeshRenderer>().sharedMaterial;
        _beakerLiquidMat.SetColor("_Colour", color_liquidColor);
        _beakerLiquidMat.SetColor("_SColour", color_liquidColor);
        _beakerLiquidMat.SetFloat("_SurfaceFade", 0.2f);
        _beakerLiquidMat.SetFloat("_VolumeFade", 0.2f);
        parameters.worldSpaceButton[str_test].Enable();
        parameters.worldSpaceButton[str_nextMetal].Disable();
        tr_beaker.Find("SmokeEffect").GetComponent<ParticleSystem>().Stop();
        ParticleSystem.EmissionModule _fizzEmmission = tr_beaker.Find("FizzParticle").GetComponent<ParticleSystem>().emission;
        _fizzEmmission.rateOverTime = 500;
        ParticleSystem.EmissionModule _fizzEmmission2 = tr_beaker.Find("FizzParticle2").GetComponent<ParticleSystem>().emission;
        _fizzEmmission2.rateOverTime = 500;
        for (int i = 0; i < tr_metals.Length; i++) {
            if (tr_metals[i].GetComponent<Animation>() != null)
                tr_metals[i].GetComponent<Animation>().Play();
            tr_metals[i].position = vec3_metalsInitialPos;
            tr_metals[i].Find("LabelTarget").gameObject.SetActive(true);
        }
        // Index 3 is copper in SelectReaction's mapping. Renderer.material gives this renderer its
        // own material instance, so the emission reset affects only this child.
        tr_metals[3].GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
    }

    /// <summary>
    /// OnParametersChange is reached through the UIManager type, so the handler is removed here to
    /// keep it from being called on a destroyed object.
    /// </summary>
    private void OnDestroy() {
        UnsubscribeEvents();
    }

    #region  dispose
    private void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion
}
