/*
 * Animates dilute HCl being dropped onto a solid in a test tube. A single button starts AddDilHCl,
 * which fills the dropper from the bottle and moves it over the tube. The dropper then releases
 * two batches of four timed drops with a shake between them. Meanwhile the solid shrinks to
 * nothing, the liquid fades to col_finalSolute, and the label objects swap after the first shake.
 * The button is disabled on its first press and is not re-enabled here.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100207_ReactionOfMetallicOxidesWithAcids : MonoBehaviour {

    //#######################################################

    [Header("Label referenced objects")]
    [SerializeField] private GameObject go_labelForHydratedCopperOxide;
    [SerializeField] private GameObject go_labelForAnhydratedCopper3Chloride;

    //#######################################################

    [Header("Worls space buttons")]
    [SerializeField] private Transform tr_followTargetForAddDilHClButton;
    [SerializeField] private Vector3 vec_buttonOffset;

    //#######################################################

    [Header("Test tube")]
    [SerializeField] private Transform tr_solute;
    [SerializeField] private LiquidVolumeAnimator liquidAnimator_liquidInTestTube;
    [SerializeField] private Animation anim_testTube;
    /// <summary>
    /// The colour fades write through the renderer's sharedMaterial, so OnDestroy restores this
    /// material's _Color and _SColor to col_defaultSolute.
    /// </summary>
    [SerializeField] private Material mat_liquidInTestTube;
    [SerializeField] private Color32 col_defaultSolute;
    [SerializeField] private Color32 col_finalSolute;

    //#######################################################

    [Header("HCl")]
    [SerializeField] private LiquidVolumeAnimator liquidAnimator_liquidInBottle;
    [SerializeField] private LiquidVolumeAnimator liquidAnimator_liquidInDropper;
    [SerializeField] private Animation anim_dropper;
    [SerializeField] private ParticleSystem ps_drop;

    //#######################################################

    ParameterData parameterData;

    string str_reactionOfMetallicOxidesWithAcids = "reactionOfMetallicOxidesWithAcids";
    string str_addDilHCl = "addDilHCl";

    string str_addDilHClFromDropper = "GARNOVO100207_AddDilHClFromDropper";
    string str_shakeTestTube = "GARNOVO100207_ShakeTestTube";

    MeshRenderer mr_liquidInTestTube;

    /// <summary>
    /// Splits the 0.3 the dropper draws and the 0.25 the tube gains into equal steps: 0.0375 and
    /// 0.03125 per drop.
    /// </summary>
    short numberOfDrops = 8;
    string sColor = "_SColor";

    //#######################################################

    void Start() {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }
    void OnDestroy() {
        UnsubscribeEvents();
        mat_liquidInTestTube.color = col_defaultSolute;
        mat_liquidInTestTube.SetColor(sColor, col_defaultSolute);
    }
    void CreateUI() {
        PelmeLix.UIManager.AddTab(str_reactionOfMetallicOxidesWithAcids);
        PelmeLix.UIManager.AddWorldSpaceButton(str_reactionOfMetallicOxidesWithAcids, str_addDilHCl, tr_followTargetForAddDilHClButton, vec_buttonOffset);
        parameterData = PelmeLix.UIManager.GetParameterData();
    }

    void SetInitialParameters() {
        // Cached here because both colour fades in AddDilHCl read and write this renderer.
        mr_liquidInTestTube = liquidAnimator_liquidInTestTube.GetComponent<MeshRenderer>();
        ShowCopperOxideLabelObject();
    }
    void SubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }
    void UnsubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }
    void OnParameterChange(string _parameter) {
        if (_parameter == str_addDilHCl) {
            OnAddDilHCl();
        }
    }
    void OnAddDilHCl() {
        DisableButton(str_addDilHCl);
        StartCoroutine(AddDilHCl());
    }

    void DisableButton(string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    System.Collections.IEnumerator AddDilHCl() {
        float _addDilHClFromDropperAnimationLength = anim_dropper[str_addDilHClFromDropper].length;
        float _shakeTestTubeAnimationLength = anim_testTube[str_shakeTestTube].length;
        // The two drop batches take half of this each, 1.75 s.
        float _timeToPourAllDrops = 3.50f;
        Color32 _tempColorOfTestTubeLiquid = Color32.Lerp(mr_liquidInTestTube.sharedMaterial.color, col_finalSolute, 0.5f);

        // The bottle change is not awaited; only the dropper's 2-second fill is waited for.
        StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_liquidInBottle, -0.1f, 2f));

        yield return StartCoroutine(ChangeLiquidLevelBy(liquidAnimator_liquidInDropper, 0.3f, 2f));

        PlayAnimation(anim_dropper, str_addDilHClFromDropper);
        yield return new WaitForSeconds(_addDilHClFromDropperAnimationLength);
        // In 1.75 s, drops fire at 0, 0.5, 1.0 and 1.5 s and tube steps at 0.2, 0.7, 1.2 and 1.7
        // s: four of each, half of numberOfDrops.
        InvokeRepeating("DecrementDropperLiquidLevelInstantly",0f, 0.5f);
        InvokeRepeating("IncrementTestTubeLiquidLevelInstantly",0.2f, 0.5f);
        // The solid shrinks for 6 s plus one shake, so it keeps shrinking after the second batch.
        StartCoroutine(ChangeTransformScale(tr_solute, new Vector3(0f, 0f, 0f), 6f + _shakeTestTubeAnimationLength));
        yield return new WaitForSeconds(_timeToPourAllDrops / 2);
        CancelInvoke("DecrementDropperLiquidLevelInstantly");
        CancelInvoke("IncrementTestTubeLiquidLevelInstantly");
        // Halves every component of the final colour, alpha included. For example,
        // (200,100,50,255) becomes (100,50,25,127).
        StartCoroutine(ChangeLiquidMaterialColor(mr_liquidInTestTube, new Color32((byte)(col_finalSolute.r / 2), (byte)(col_finalSolute.g / 2), (byte)(col_finalSolute.b / 2), (byte)(col_finalSolute.a / 2)), 1f));
        PlayAnimation(anim_testTube, str_shakeTestTube);
        yield return new WaitForSeconds(_shakeTestTubeAnimationLength);
        ShowCopper3ChlorideLabelObject();
        // The second batch gives the other four drops, bringing the totals to 0.3 out of the
        // dropper and 0.25 into the tube.
        InvokeRepeating("DecrementDropperLiquidLevelInstantly", 0f, 0.5f);
        InvokeRepeating("IncrementTestTubeLiquidLevelInstantly",0.2f, 0.5f);
        yield return new WaitForSeconds(_timeToPourAllDrops / 2);
        CancelInvoke("DecrementDropperLiquidLevelInstantly");
        CancelInvoke("IncrementTestTubeLiquidLevelInstantly");
        StartCoroutine(ChangeLiquidMaterialColor(mr_liquidInTestTube, col_finalSolute, 1f));
        PlayAnimation(anim_testTube, str_shakeTestTube);

        // Nothing waits for this reverse play or for the final shake and fade; the coroutine ends
        // here.
        PlayAnimationInReverse(anim_dropper, str_addDilHClFromDropper);
    }
    System.Collections.IEnumerator ChangeLiquidLevelBy(LiquidVolumeAnimator _liquidAnimator, float _changeBy, float _timeToChange) {
        float _startLevel = _liquidAnimator.level;
        float _endLevel = _startLevel + _changeBy;
        float _normalizedTimeLpase = 0f;

        while (_normalizedTimeLpase < 1) {
            _normalizedTimeLpase += Time.deltaTime / _timeToChange;
            // Mathf.Lerp clamps its factor, so the final frame lands on _endLevel.
            _liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLpase);
            yield return true;
        }
    }
    void PlayAnimation(Animation _anim, string _animName) {
        _anim[_animName].time = 0;
        _anim[_animName].speed = 1;
        _anim.Play(_animName);
    }
    void PlayAnimationInReverse(Animation _anim, string _animName) {
        _anim[_animName].time = _anim[_animName].length;
        _anim[_animName].speed = -1;
        _anim.Play(_animName);
    }
    System.Collections.IEnumerator ChangeLiquidMaterialColor(MeshRenderer _mr, Color32 _finalColor, float _timeToChange) {
        // sharedMaterial is shared by every renderer using that material, so all of them change
        // colour together.
        Color32 _startColor = _mr.sharedMaterial.color;
        float _normalizedTimeLapse = 0f;

        while (_normalizedTimeLapse < 1f) {
            _normalizedTimeLapse += Time.deltaTime / _timeToChange;
            Color32 _tempColor = Color32.Lerp(_startColor, _finalColor, _normalizedTimeLapse);
            _mr.sharedMaterial.SetColor(sColor, _tempColor);
            _mr.sharedMaterial.color = _tempColor;

            yield return true;
        }
    }
    System.Collections.IEnumerator ChangeTransformScale(Transform _tr, Vector3 _finalScale, float _timeToChange) {
        Vector3 _startScale = _tr.localScale;
        float _normalizedTimeLapse = 0f;

        while (_normalizedTimeLapse < 1) {
            _normalizedTimeLapse += Time.deltaTime / _timeToChange;
            _tr.localScale = Vector3.Lerp(_startScale, _finalScale, _normalizedTimeLapse);
            yield return true;
        }
    }
    void DecrementDropperLiquidLevelInstantly() {
        // Each call takes one drop's share from the dropper and replays the drop particles.
        liquidAnimator_liquidInDropper.level -= 0.3f / numberOfDrops;
        ps_drop.Play();
    }
    void IncrementTestTubeLiquidLevelInstantly() {
        // Each call adds one drop's share to the tube.
        liquidAnimator_liquidInTestTube.level += 0.25f / numberOfDrops;
    }
    void ShowCopperOxideLabelObject() {
        // The two labels are always toggled as a pair, so exactly one of them is active.
        go_labelForHydratedCopperOxide.SetActive(true);
        go_labelForAnhydratedCopper3Chloride.SetActive(false);
    }
    void ShowCopper3ChlorideLabelObject() {
        go_labelForHydratedCopperOxide.SetActive(false);
        go_labelForAnhydratedCopper3Chloride.SetActive(true);
    }
}
