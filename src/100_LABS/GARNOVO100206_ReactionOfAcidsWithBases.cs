/*
 * Runs an acid–base indicator demo in a test tube. Four world-space buttons are enabled one at a
 * time, and each starts a pour coroutine. The coroutine fills a dropper from its bottle, moves it
 * over the tube and drips while the tube level rises, then moves it back and unlocks the next
 * step. Every pour adds its basicity to a running sum, and the sign of that sum picks the label
 * shown and, once phenolphthalein is in, the liquid colour. Clicks arrive through the UI manager's
 * parameter-change event.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100206_ReactionOfAcidsWithBases : MonoBehaviour {

    //#################################################

    [Header("Camera")]
    [SerializeField] private Transform tr_cameraTarget;
    [SerializeField] private Transform tr_cameraLocation;

    /// <summary>
    /// Needs at least three entries: index 0 is shown while the basicity sum is positive, 1 while
    /// it is zero and 2 while it is negative.
    /// </summary>
    [Header("Label reference objects")]
    [SerializeField] private GameObject[] go_labelReferenceObjects;

    //##################################################

    [Header("For world space buttons")]
    [SerializeField] private Transform tr_NaOH;
    [SerializeField] private Vector3 vec_NaOHButtonOffset;

    [SerializeField] private Transform tr_phenolphthalein;
    [SerializeField] private Vector3 vec_phenolphthaleinButtonOffset;

    [SerializeField] private Transform tr_HCl;
    [SerializeField] private Vector3 vec_HClButtonOffset;

    //#####################################################

    [Header("Particle systems")]
    [SerializeField] private ParticleSystem ps_NaOHPour;
    [SerializeField] private ParticleSystem ps_drop;

    //#####################################################

    [Header("Test tube")]
    [SerializeField] private Animation anim_testTube;
    [SerializeField] private LiquidVolumeAnimator liquidAnimator_testTubeLiquid;
    /// <summary>
    /// Once the tube's liquid level reaches this value, ProceedToNextStep offers only the reset
    /// button.
    /// </summary>
    [SerializeField] private float maxTestTubeLiquidLevel;
    [SerializeField] private Color32 color_defaultLiquidInTestTube;
    /// <summary>
    /// Also used as the drop particle colour while phenolphthalein is poured.
    /// </summary>
    [SerializeField] private Color32 color_pink;

    //#####################################################

    [Header("Liquids")]
    [SerializeField] private Liquid liquid_NaOHAtStart;
    [SerializeField] private Liquid liquid_phenolphthalein;
    [SerializeField] private Liquid liquid_HCl;
    /// <summary>
    /// NaOH is configured twice: once for the opening pour and once for the repeated pours after
    /// the four steps.
    /// </summary>
    [SerializeField] private Liquid liquid_NaOHAtEnd;

    //#####################################################

    ParameterData parameterData;
    /// <summary>
    /// MainModule is a struct that forwards to ps_drop, so writing through this cached copy still
    /// changes the particle system.
    /// </summary>
    ParticleSystem.MainModule psMain_drop;

    string str_simulation = "simulation";

    /// <summary>
    /// The order is the step order: the button at index i is the one ProceedToNextStep enables when
    /// currentStep is i, and maxSteps is this length (4).
    /// </summary>
    string[] str_worldSpaceButtons = {
        "addNaOHAtStart",
        "addPhenolphthalein",
        "addHCl",
        "addNaOHAtEnd"
    };

    string str_reset = "reset";

    MeshRenderer mr_testTubeLiquid;

    Vector3 vec_resetButtonOffset;

    /// <summary>
    /// Starts at -1 so that the first ProceedToNextStep raises it to 0. It keeps counting past
    /// maxSteps during the repeated phase.
    /// </summary>
    short currentStep = -1;
    short maxSteps;

    /// <summary>
    /// Running sum of the basicity of every liquid poured so far. Its sign chooses the label and
    /// the colour.
    /// </summary>
    short basic = 0;

    /// <summary>
    /// Until this is set, ChangeColor leaves the tube colour alone.
    /// </summary>
    bool isPhenolphthaleinAdded = false;

    ParticleSystem.MinMaxGradient minMaxGrad_white;
    ParticleSystem.MinMaxGradient minMaxGrad_pink;
    /// <summary>
    /// Set by each button handler before its pour starts and read by PlayDrops.
    /// </summary>
    ParticleSystem.MinMaxGradient minMaxGrad_drop;

    /// <summary>
    /// Lets tip 2 appear only after the first HCl pour.
    /// </summary>
    bool isReactionDoneOnce = false;

    //#####################################################

    [System.Serializable]
    private struct Liquid {
        /// <summary>
        /// Inspector description of one reagent: its bottle, dropper and dropper animation, plus
        /// amounts and timings. Being a struct, it is copied when passed to PourLiquid, but the
        /// copies still refer to the same scene objects.
        /// </summary>
        [SerializeField] public float dropperAnimationTime;
        [SerializeField] public float dropperLiquidLevel;
        [SerializeField] public float testTubeLiquidLevel;
        [SerializeField] public float dropParticleSystemSpeed;
        [SerializeField] public float timeToChangeColor;
        /// <summary>
        /// Added to basic when this liquid starts dripping into the tube.
        /// </summary>
        [SerializeField] public short basicity;
        [SerializeField] private Animation animation;
        [SerializeField] private LiquidVolumeAnimator liquidAnimatorOfDropper;
        [SerializeField] private LiquidVolumeAnimator liquidAnimatorOfBottle;
        [SerializeField] private string dropperFromBottleToTestTube;
        public void IncrementLiquidAnimatorLevelOfDropper() {
            // The level coroutine runs on MasterScript.instance rather than on this component, so
            // StopAllCoroutines in OnDestroy does not stop it.
            MasterScript.instance.StartCoroutine(IncrementLevelInLiquidAnimator(liquidAnimatorOfDropper, dropperLiquidLevel, dropperAnimationTime));
        }
        public void DecrementLiquidAnimatorLevelOfDropper() {
            MasterScript.instance.StartCoroutine(IncrementLevelInLiquidAnimator(liquidAnimatorOfDropper, -dropperLiquidLevel, dropperAnimationTime));
        }
        public void DecrementLiquidAnimatorLevelOfDropper(float _completeInTime) {
            MasterScript.instance.StartCoroutine(IncrementLevelInLiquidAnimator(liquidAnimatorOfDropper, -dropperLiquidLevel, _completeInTime));
        }

        public void DecrementLiquidAnimatorLevelOfBottle() {
            // The bottle drops by a quarter of what the dropper gains. For example, a
            // dropperLiquidLevel of 0.4 lowers the bottle by 0.1.
            MasterScript.instance.StartCoroutine(IncrementLevelInLiquidAnimator(liquidAnimatorOfBottle, -dropperLiquidLevel / 4, dropperAnimationTime));
        }
        public void PlayDropperAnimation() {
            // Speed and time are reset so the clip plays forward from its start even after a
            // reverse play.
            animation[dropperFromBottleToTestTube].speed = 1;
            animation[dropperFromBottleToTestTube].time = 0;
            animation.Play(dropperFromBottleToTestTube);
        }
        public void PlayDroperAnimationInReverse() {
            // Starting at the clip end with speed -1 runs the clip back to its start, returning
            // the dropper to the bottle.
            animation[dropperFromBottleToTestTube].speed = -1;
            animation[dropperFromBottleToTestTube].time = GetDropperAnimationClipLength();
            animation.Play(dropperFromBottleToTestTube);
        }
        public void PlayDropperRubberAnimation() {
        }
        public void StopDropperRubberAnimation() {
        }

        public float GetDropperAnimationClipLength() {
            return animation[dropperFromBottleToTestTube].length;
        }
    }

    //#####################################################

    void Start() {
        // Order matters: the reset offset is computed before CreateUI uses it, and CreateUI
        // fetches parameterData, which the button helpers called from SetInitialParameters need.
        SetInitialReferencesAndValues();

        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }
    void OnDestroy() {
        // Stops only coroutines started on this component.
        StopAllCoroutines();

        // Puts both colour properties of the tube liquid back to the default colour.
        mr_testTubeLiquid.material.SetColor("_Color", color_defaultLiquidInTestTube);
        mr_testTubeLiquid.material.SetColor("_SColor", color_defaultLiquidInTestTube);

        UnsubscribeEvents();
    }
    void SetInitialReferencesAndValues() {
        psMain_drop = ps_drop.main;
        mr_testTubeLiquid = liquidAnimator_testTubeLiquid.GetComponent<MeshRenderer>();
        maxSteps = (short)str_worldSpaceButtons.Length;
        // Uses integer division, so a screen 1080 pixels high gives an upward offset of 270.
        vec_resetButtonOffset = new Vector3(0, Screen.height / 4, 0);

        minMaxGrad_pink = new ParticleSystem.MinMaxGradient(color_pink);
        minMaxGrad_white = new ParticleSystem.MinMaxGradient(Color.white);
    }
    void CreateUI() {
        PelmeLix.UIManager.AddTab(str_simulation);

        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_worldSpaceButtons[0], tr_NaOH, vec_NaOHButtonOffset);
        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_worldSpaceButtons[1], tr_phenolphthalein, vec_phenolphthaleinButtonOffset);
        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_worldSpaceButtons[2], tr_HCl, vec_HClButtonOffset);
        // The closing NaOH button reuses the opening one's transform and offset, so both appear in
        // the same place.
        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_worldSpaceButtons[3], tr_NaOH, vec_NaOHButtonOffset);

        // The reset button has no follow target, only the screen-height offset.
        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_reset, vec_resetButtonOffset);

        parameterData = PelmeLix.UIManager.GetParameterData();
    }
    void SetInitialParameters() {
        currentStep = -1;
        basic = 0;
        isPhenolphthaleinAdded = false;

        mr_testTubeLiquid.material.color = color_defaultLiquidInTestTube;
        // The tube starts empty; IsExperimentOver compares this level against
        // maxTestTubeLiquidLevel.
        liquidAnimator_testTubeLiquid.level = 0;

        // All buttons start disabled so that ProceedToNextStep can enable exactly the first one.
        DisabelAllButtons();
        DisableAllLabelReferenceObjects();

        ProceedToNextStep();
    }
    void SubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }
    void UnsubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }
    /// <summary>
    /// Matches the changed parameter against the button keys and the reset key; any other key is
    /// ignored.
    /// </summary>
    void OnParameterChange(string _parameter) {
        if (_parameter == str_worldSpaceButtons[0]) {
            OnAddNaOHAtStart();
        }
        else
        if (_parameter == str_worldSpaceButtons[1]) {
            OnAddPhenolphthalein();
        }
        else
        if (_parameter == str_worldSpaceButtons[2]) {
            OnAddHCl();
        }
        else if (_parameter == str_worldSpaceButtons[3]) {
            OnAddNaOHAtEnd();
        }
        else if (_parameter == str_reset) {
            OnReset();
        }
    }

    void OnAddNaOHAtStart() {
        // Each handler disables every button so that no second pour can start while one is
        // running; the pour's final ProceedToNextStep re-enables buttons.
        DisabelAllButtons();
        minMaxGrad_drop = minMaxGrad_white;
        StartCoroutine(PourLiquid(liquid_NaOHAtStart));
    }
    void OnAddPhenolphthalein() {
        DisabelAllButtons();
        minMaxGrad_drop = minMaxGrad_pink;
        isPhenolphthaleinAdded = true;
        StartCoroutine(PourLiquid(liquid_phenolphthalein));

        // Shows tip 1 three seconds after the pour starts, while the pour is still running.
        Invoke("ShowTip1", 3f);
    }

    void ShowTip1() {
        PelmeLix.UIManager.ShowTip(1);
    }
    void OnAddHCl() {
        DisabelAllButtons();
        minMaxGrad_drop = minMaxGrad_white;
        StartCoroutine(PourHCL());
    }
    void OnAddNaOHAtEnd() {
        DisabelAllButtons();
        minMaxGrad_drop = minMaxGrad_white;
        StartCoroutine(PourLiquid(liquid_NaOHAtEnd));
    }

    void OnReset() {
        // Reloading the scene destroys this component, and its OnDestroy restores the tube colour.
        PelmeLix.Utilities.ReloadScene();
    }

    //---------------------------------------------

    System.Collections.IEnumerator PourLiquid(Liquid _liquid) {

        // With d as dropperAnimationTime and c as the clip length, the dropper fills for d, moves
        // for c, drips for d while the tube rises by testTubeLiquidLevel, and returns for d. For
        // example, d=2 and c=1.5 give 7.5 s before the next step.
        float _dropperAnimationTime = _liquid.dropperAnimationTime;
        float _testTubeLevel = _liquid.testTubeLiquidLevel;
        float _dropperFromBottleToTestTubeLength = _liquid.GetDropperAnimationClipLength();
        float _timeToChangeColor = _liquid.timeToChangeColor;

        _liquid.PlayDropperRubberAnimation();
        _liquid.IncrementLiquidAnimatorLevelOfDropper();
        _liquid.DecrementLiquidAnimatorLevelOfBottle();

        yield return new WaitForSeconds(_dropperAnimationTime);

        _liquid.StopDropperRubberAnimation();
        _liquid.PlayDropperAnimation();

        yield return new WaitForSeconds(_dropperFromBottleToTestTubeLength);

        _liquid.PlayDropperRubberAnimation();
        _liquid.DecrementLiquidAnimatorLevelOfDropper();
        PlayDrops(_liquid.dropParticleSystemSpeed);

        StartCoroutine(IncrementLevelInTestTubeLiquid(_testTubeLevel, _dropperAnimationTime));

        // The basicity sum, label and colour fade all update as dripping begins; the fade lasts
        // timeToChangeColor.
        basic += _liquid.basicity;
        LabelReferenceObjectsHandling();
        ChangeColor(_timeToChangeColor);

        yield return new WaitForSeconds(_dropperAnimationTime);

        _liquid.StopDropperRubberAnimation();
        StopDrops();
        // The test tube animation plays after the drops stop, while the dropper travels back.
        anim_testTube.Play();
        _liquid.PlayDroperAnimationInReverse();

        yield return new WaitForSeconds(_dropperAnimationTime);

        ProceedToNextStep();
    }

    System.Collections.IEnumerator PourHCL() {

        // Unlike PourLiquid, dripping lasts timeToChangeColor t, and the basicity and colour
        // update come 1 s before dripping ends and fade over t/5. For example, t=5 changes the
        // colour 4 s into dripping, the fade takes 1 s and the drops stop at 5 s.
        float _dropperAnimationTime = liquid_HCl.dropperAnimationTime;
        float _testTubeLevel = liquid_HCl.testTubeLiquidLevel;
        float _dropperFromBottleToTestTubeLength = liquid_HCl.GetDropperAnimationClipLength();
        float _timeToChangeColor = liquid_HCl.timeToChangeColor;

        liquid_HCl.IncrementLiquidAnimatorLevelOfDropper();
        liquid_HCl.DecrementLiquidAnimatorLevelOfBottle();

        yield return new WaitForSeconds(_dropperAnimationTime);

        liquid_HCl.PlayDropperAnimation();

        yield return new WaitForSeconds(_dropperFromBottleToTestTubeLength);

        // The dropper empties over the whole dripping time t instead of dropperAnimationTime.
        liquid_HCl.DecrementLiquidAnimatorLevelOfDropper(_timeToChangeColor);
        PlayDrops(liquid_HCl.dropParticleSystemSpeed);

        StartCoroutine(IncrementLevelInTestTubeLiquid(_testTubeLevel, _timeToChangeColor));

        yield return new WaitForSeconds(_timeToChangeColor - 1f);

        basic += liquid_HCl.basicity;
        LabelReferenceObjectsHandling();
        ChangeColor(_timeToChangeColor / 5);

        yield return new WaitForSeconds(1f);

        StopDrops();
        anim_testTube.Play();
        liquid_HCl.PlayDroperAnimationInReverse();

        yield return new WaitForSeconds(_dropperAnimationTime);

        // Runs before ProceedToNextStep, so the tip appears even if this pour filled the tube.
        if (!isReactionDoneOnce) {
            PelmeLix.UIManager.ShowTip(2);
        }
        isReactionDoneOnce = true;
        ProceedToNextStep();
    }

    static System.Collections.IEnumerator IncrementLevelInLiquidAnimator(LiquidVolumeAnimator _liquidAnimator, float _amountToIncrease, float _completeInTime) {

        // Moves the level linearly from its current value by _amountToIncrease over
        // _completeInTime seconds. Mathf.Lerp clamps its factor, so the last frame lands on the
        // end level.
        float _startLevel = _liquidAnimator.level;
        float _endLevel = _startLevel + _amountToIncrease;
        float _normalizedTimeLapse = 0;

        while (_normalizedTimeLapse < 1) {
            _normalizedTimeLapse += Time.deltaTime / _completeInTime;
            _liquidAnimator.level = Mathf.Lerp(_startLevel, _endLevel, _normalizedTimeLapse);
            yield return true;
        }
    }
    System.Collections.IEnumerator IncrementLevelInTestTubeLiquid(float _amountToIncrease, float _completeInTime) {
        float _startLevel = liquidAnimator_testTubeLiquid.level;
        float _endLevel = _startLevel + _amountToIncrease;
        float _normalizedTimeLapsed = 0f;

        while (_normalizedTimeLapsed < 1) {
            _normalizedTimeLapsed += Time.deltaTime / _completeInTime;
            liquidAnimator_testTubeLiquid.level = _startLevel + (_endLevel - _startLevel) * _normalizedTimeLapsed;
            yield return true;
        }
    }
    void ChangeColor(float _completeInTime) {
        // The tube colour never changes until phenolphthalein has been poured.
        Color32 _startColor = mr_testTubeLiquid.material.color;
        if (!isPhenolphthaleinAdded) {
            return;
        }
        // basic is an integer, so the else branch (basic < 1) covers zero and negative sums; both
        // fade back to the default colour.
        if (basic > 0) {
            if (!IsColorsSame(_startColor, color_pink)) {
                StartCoroutine(ChangeTesTubeLiquidMaterialColor(color_pink, _completeInTime));
            }
        }
        else if (basic < 1) {
            if (!IsColorsSame(_startColor, color_defaultLiquidInTestTube)) {
                StartCoroutine(ChangeTesTubeLiquidMaterialColor(color_defaultLiquidInTestTube, _completeInTime));
            }
        }
    }

    bool IsColorsSame(Color32 _color1, Color32 _color2) {
        if (_color1.r == _color2.r && _color1.g == _color2.g && _color1.b == _color2.b && _color1.a == _color2.a) {
            return true;
        }
        return false;
    }
    System.Collections.IEnumerator ChangeTesTubeLiquidMaterialColor(Color32 _endColor, float _completeInTime) {
        Color32 _startColor = mr_testTubeLiquid.material.color;

        // A tube that already has the target colour starts no fade.
        if (_startColor.r == _endColor.r && _startColor.g == _endColor.g && _startColor.b == _endColor.b && _startColor.a == _endColor.a) {
            yield break;
        }

        // Both shader colour properties are set each frame so they stay in step.
        string _color = "_Color";
        string _sColor = "_SColor";

        float _normalizedTimeLapse = 0;

        while (_normalizedTimeLapse < 1f) {

            _normalizedTimeLapse += Time.deltaTime / _completeInTime;
            // Color32.Lerp clamps its factor, so the fade ends exactly on _endColor.
            Color32 _tempColor = Color32.Lerp(_startColor, _endColor, _normalizedTimeLapse);

            mr_testTubeLiquid.material.SetColor(_color, _tempColor);
            mr_testTubeLiquid.material.SetColor(_sColor, _tempColor);

            yield return true;
        }
    }
    //------------------------------------------------

    void PlayDrops(float _speed) {
        // The colour is set on every play because the drop colour depends on which button started
        // the pour.
        psMain_drop.startColor = minMaxGrad_drop;
        psMain_drop.simulationSpeed = _speed;
        ps_drop.Play();
    }
    void StopDrops() {
        ps_drop.Stop();
    }

    //------------------------------------------------

    void ProceedToNextStep() {
        // The check comes before the step count changes. Once the tube is full, only reset is
        // enabled, since the running pour had disabled every other button.
        if (IsExperimentOver()) {
            EnableButton(str_reset);
            return;
        }

        currentStep++;

        if (currentStep < maxSteps) {
            EnableButton(currentStep);
        }
        else {
            // After the four steps currentStep is 4, so addNaOHAtStart (index 0) and addHCl (index
            // 2) are re-enabled. Every later pour raises currentStep again and lands in this
            // branch.
            EnableButton(0);
            EnableButton(2); // HCl add
            ShowProceedButton();
        }
    }


    bool IsExperimentOver() {
        if (liquidAnimator_testTubeLiquid.level >= maxTestTubeLiquidLevel) {
            return true;
        }
        else {
            return false;
        }
    }

    void DisableButton(int _buttonIndex) {
        // Indexes at or beyond maxSteps are ignored instead of indexing past the key array.
        if (_buttonIndex < maxSteps) {
            parameterData.worldSpaceButton[str_worldSpaceButtons[_buttonIndex]].Disable();
        }
    }
    void DisableButton(string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    void EnableButton(int _buttonIndex) {
        if (_buttonIndex < maxSteps) {
            parameterData.worldSpaceButton[str_worldSpaceButtons[_buttonIndex]].Enable();
        }
    }
    void EnableButton(string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }
    void DisabelAllButtons() {

        // Disables all four step buttons and the reset button.
        foreach (string _buttonKey in str_worldSpaceButtons) {
            var _theButton = parameterData.worldSpaceButton[_buttonKey];
            _theButton.Disable();
        }
        DisableButton(str_reset);
    }

    void LabelReferenceObjectsHandling() {

        // Shows exactly one of the three label objects, chosen by the sign of the basicity sum.
        if (basic > 0) {
            go_labelReferenceObjects[1].SetActive(false);
            go_labelReferenceObjects[2].SetActive(false);
            go_labelReferenceObjects[0].SetActive(true);
        }
        else if (basic == 0) {
            go_labelReferenceObjects[0].SetActive(false);
            go_labelReferenceObjects[2].SetActive(false);
            go_labelReferenceObjects[1].SetActive(true);
        }
        else {
            go_labelReferenceObjects[0].SetActive(false);
            go_labelReferenceObjects[1].SetActive(false);
            go_labelReferenceObjects[2].SetActive(true);
        }
    }
    void DisableAllLabelReferenceObjects() {
        // Hides every label object, which is the state before any pour.
        foreach (GameObject _go in go_labelReferenceObjects) {
            _go.SetActive(false);
        }
    }
    void ShowProceedButton() {
        // Called from every pour that ends in the repeated phase.
        PelmeLix.UIManager.ShowProceedButton(true);
    }
}
