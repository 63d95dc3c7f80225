/*
 * Runs an electrolysis demonstration with a plug key, two collecting test tubes and a match test.
 * The key button plugs the key in, which turns on the current flag in the wire materials, plays
 * bubbles in both tubes and lowers their liquid levels over 12 s. After that the key is pulled and
 * the gas test buttons are enabled. Each gas test lifts and empties one tube, carries it to a test
 * point, lights and applies the match, and plays an effect chosen by the tube's index. It then
 * parks and labels the tube. isGasTested records which tubes are done; once both are, only reset
 * is offered, and reset restores the tubes and the key button.
 */
using System.Collections;
using UnityEngine;
using PelmeLix;

public class GARNOVO100107_ElectrolysisOfWater : MonoBehaviour {

    [SerializeField] private PlugKey scr_plugKey;
    [SerializeField] private Transform tr_matchBox;
    /// <summary>
    /// Index 0 and 1 line up with str_testGas, tr_gasNames and isGasTested. Tube 0 is lowered to
    /// level 0.7 and gets the 5 s test; tube 1 is lowered to 0.6 and gets the 1.2 s test.
    /// </summary>
    [SerializeField] private Transform[] tr_testubes;
    /// <summary>
    /// EnableCurrent sets _IsCurrentFlowing to 1 or 0 on each of these materials.
    /// </summary>
    [SerializeField] private Material[] mat_currentFlow;
    [SerializeField] private Sprite[] spr_keyInOut;
    /// <summary>
    /// Children 0 and 1 of CustomCanvas, one label per tube, shown after that tube is tested.
    /// </summary>
    private Transform[] tr_gasNames;
    private Material mat_matchStickHead;
    private Vector3[] vec3_initTestTubePos;
    /// <summary>
    /// Taken from Setup/GasTestPosition. Tubes are brought here for the match test and parked
    /// beside it afterwards.
    /// </summary>
    private Vector3 vec3_gasTestPos;
    private bool isKeyPluggedIn;
    private bool[] isGasTested;
    private ParameterData parameters;

    private string tabName = "electrolysisOfWater";
    private string str_placeKey = "placeRemoveKey";
    private string str_reset = "reset";
    /// <summary>
    /// Entry i names the test button for tr_testubes[i].
    /// </summary>
    private string[] str_testGas = { "testGas1", "testGas2" };

    private void Start() {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI() {
        UIManager.AddTab(tabName);
        UIManager.AddWorldSpaceButton(tabName, str_placeKey, scr_plugKey.transform.Find("Key"), new Vector3(0, 0.5f, 0), spr_keyInOut);
        UIManager.AddWorldSpaceButton(tabName, str_testGas[0], tr_testubes[0], new Vector3(0.5f, 0, 0));
        UIManager.AddWorldSpaceButton(tabName, str_testGas[1], tr_testubes[1], new Vector3(-0.5f, 0, 0));
        UIManager.AddWorldSpaceButton(tabName, str_reset, transform.Find("Setup/Beaker_250ml"), new Vector3(0, 1, 0));

        parameters = UIManager.GetParameterData();
        // Test and reset start disabled, so the key button is the only usable control until
        // electrolysis ends.
        parameters.worldSpaceButton[str_testGas[0]].Disable();
        parameters.worldSpaceButton[str_testGas[1]].Disable();
        parameters.worldSpaceButton[str_reset].Disable();
    }

    private void SetInitialParameters() {
        isGasTested = new bool[2];
        tr_gasNames = new Transform[2];
        vec3_initTestTubePos = new Vector3[2];

        // The bound is fixed at 2, so tr_testubes needs at least two entries and CustomCanvas at
        // least two children.
        for (int _i = 0; _i < 2; _i++) {
            vec3_initTestTubePos[_i] = tr_testubes[_i].position;
            tr_gasNames[_i] = transform.Find("CustomCanvas").GetChild(_i);
        }

        mat_matchStickHead = tr_matchBox.Find("Stick/MatchStick_Head").GetComponent<MeshRenderer>().material;

        vec3_gasTestPos = transform.Find("Setup/GasTestPosition").position;

        // Makes the wires show no current at start, whatever value the materials held before.
        EnableCurrent(false);
    }

    private void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy() {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter) {
        if (_parameter == str_placeKey)
            PlaceRemoveKey();
        else if (_parameter == str_testGas[0])
            TestGas(0);
        else if (_parameter == str_testGas[1])
            TestGas(1);
        else if (_parameter == str_reset)
            ResetSimulation();
    }

    private void PlaceRemoveKey() {
        // Disabled during the key animation. The remove path turns it back on; the place path
        // leaves it off until ResetSimulation.
        parameters.worldSpaceButton[str_placeKey].Disable();

        if (!isKeyPluggedIn)
            StartCoroutine(PlaceKeyCoroutine());
        else
            StartCoroutine(RemoveKeyCoroutine());
    }

    private IEnumerator PlaceKeyCoroutine() {
        scr_plugKey.PlaceKey();
        yield return new WaitForSeconds(0.3f);
        // The flag changes only after the 0.3 s wait, so it flips once the key animation has had
        // time to play.
        isKeyPluggedIn = true;
        EnableCurrent(true);
        StartEletrolysis();
    }

    private IEnumerator RemoveKeyCoroutine() {
        scr_plugKey.RemoveKey();
        EnableCurrent(false);
        yield return new WaitForSeconds(0.3f);
        isKeyPluggedIn = false;
        parameters.worldSpaceButton[str_placeKey].Enable();
    }

    private void EnableCurrent(bool _enable) {
        var _to = _enable ? 1 : 0;
        for (int _i = 0; _i < mat_currentFlow.Length; _i++) {
            mat_currentFlow[_i].SetFloat("_IsCurrentFlowing", _to);
        }
    }

    private void StartEletrolysis() {
        StartCoroutine(EletrolysisCoroutine());
    }

    private IEnumerator EletrolysisCoroutine() {
        // The 12 passed here, the 12 s level changes and the 12 s wait below are kept equal, so
        // the timer, liquid and bubbles finish together.
        UIManager.ShowTimer(1f, 12);
        tr_testubes[0].Find("Particle System").GetComponent<ParticleSystem>().Play();
        tr_testubes[1].Find("Particle System").GetComponent<ParticleSystem>().Play();
        StartCoroutine(ChangeTestubeLiquidVolume(1, 0.6f, 12f));
        StartCoroutine(ChangeTestubeLiquidVolume(0, 0.7f, 12f));
        yield return new WaitForSeconds(12);
        UIManager.HideTimer();
        scr_plugKey.RemoveKey();
        EnableCurrent(false);
        EnableGasTestButtons();
        tr_testubes[0].Find("Particle System").GetComponent<ParticleSystem>().Stop();
        tr_testubes[1].Find("Particle System").GetComponent<ParticleSystem>().Stop();
    }

    /// <summary>
    /// Lerps the animator's level from its current value to _level over _time seconds; for example,
    /// 0.96 (the reset level) to 0.7 over 12 s falls about 0.022 per second. A target of exactly 0
    /// hides the liquid object afterwards; TestGas uses this to empty a tube in 0.35 s, and
    /// ResetSimulation reactivates the object.
    /// </summary>
    private IEnumerator ChangeTestubeLiquidVolume(int _liquidIndex, float _level, float _time) {

        var _liquidVolume = tr_testubes[_liquidIndex].Find("Liquid").GetComponent<LiquidVolumeAnimator>();
        var _startVolume = _liquidVolume.level;
        var _t = 0f;

        while (_t < 1f) {
            _liquidVolume.level = Mathf.Lerp(_startVolume, _level, _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }

        if (_level == 0)
            _liquidVolume.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called after electrolysis and after each test. With both tubes tested it offers only reset;
    /// otherwise it re-enables only the buttons of untested tubes.
    /// </summary>
    private void EnableGasTestButtons() {

        if (isGasTested[0] && isGasTested[1]) {
            parameters.worldSpaceButton[str_reset].Enable();
            return;
        }

        for (int _i = 0; _i < 2; _i++) {
            if (!isGasTested[_i])
                parameters.worldSpaceButton[str_testGas[_i]].Enable();
        }
    }

    private void TestGas(int _index) {
        // The tube is marked tested before the coroutine starts, so the offsets worked out later
        // already count this tube as done, and only the other tube's flag decides them.
        isGasTested[_index] = true;
        // Both test buttons go off so two tests can't run at once. The EnableGasTestButtons call
        // at the end of the coroutine turns the remaining one back on.
        parameters.worldSpaceButton[str_testGas[0]].Disable();
        parameters.worldSpaceButton[str_testGas[1]].Disable();
        StartCoroutine(TestGasCoroutine(_index));
    }

    private IEnumerator TestGasCoroutine(int _index) {

        // Lift 1 unit straight up over 0.5 s while the liquid drains, then move to the test point
        // over 1 s, light the match at 1.5 s, apply it at 3.5 s and start inverting the tube at 4
        // s.
        var _targetPos = tr_testubes[_index].position;
        _targetPos.y++;
        StartCoroutine(LerpPositionCoroutine(tr_testubes[_index], _targetPos, 0.5f, Ease.In));
        StartCoroutine(ChangeTestubeLiquidVolume(_index, 0, 0.35f));

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(LerpPositionCoroutine(tr_testubes[_index], vec3_gasTestPos, 1f, Ease.In));

        yield return new WaitForSeconds(1f);
        var _emission = tr_matchBox.Find("Stick/FlamesParticleEffect").GetComponent<ParticleSystem>().emission;
        _emission.rateOverTime = 5;
        tr_matchBox.GetComponent<Animation>().Play("GARNOVO100107_LightMatch");

        yield return new WaitForSeconds(2f);
        tr_matchBox.GetComponent<Animation>().Play("GARNOVO100107_MatchTestGas");

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(RotateObject(tr_testubes[_index], new Vector3(-180, 0, 180), 0.5f));

        yield return new WaitForSeconds(0.5f);
        // SelectGasTest starts the tube's effect and returns how long to wait for it: 5 s for
        // index 0 and 1.2 s for index 1. The whole test therefore ends about 10 s or 6.2 s after
        // the press.
        yield return new WaitForSeconds(SelectGasTest(_index));
        tr_matchBox.GetComponent<Animation>().Play("GARNOVO100107_ResetMatch");

        // The label goes on the side away from the other tube: +0.5 if the other tube is still
        // untested, otherwise -0.5. For example, testing tube 0 first gives +0.5, and testing tube
        // 1 afterwards gives -0.5.
        var _offsetX = _index == 0 ? !isGasTested[1] ? 0.5f : -0.5f : !isGasTested[0] ? 0.5f : -0.5f;
        tr_gasNames[_index].gameObject.SetActive(true);
        tr_gasNames[_index].GetComponent<FollowTarget>().SetFollowTarget(tr_testubes[_index], new Vector3(_offsetX, 0.75f, 0));
        _targetPos = vec3_gasTestPos;
        // Parking offset from the test point is +0.5 while the other tube is untested and +0.1
        // once both are done, so the first tested tube sits farther out and the second lands
        // beside the test point.
        _targetPos.x += _index == 0 ? !isGasTested[1] ? 0.5f : 0.1f : !isGasTested[0] ? 0.5f : 0.1f;
        StartCoroutine(LerpPositionCoroutine(tr_testubes[_index], _targetPos, 0.5f, Ease.In));

        yield return new WaitForSeconds(0.5f);
        EnableGasTestButtons();
    }

    private float SelectGasTest(int _gasIndex) {

        if (_gasIndex == 0) {
            StartCoroutine(TestO2Coroutine());
            return 5f;
        }
        else {
            StartCoroutine(TestH2OCoroutine());
            return 1.2f;
        }
    }

    /// <summary>
    /// Eases by t: In uses 1 - cos(t·π/2), Out uses sin(t·π/2), and anything else is linear. At t =
    /// 0.5, In gives about 0.29 and Out about 0.71. The loop stops before t reaches exactly 1, so
    /// the last line snaps to _final.
    /// </summary>
    private IEnumerator LerpPositionCoroutine(Transform _transform, Vector3 _final, float _time, Ease _ease) {

        var _startPos = _transform.position;
        var _t = 0f;

        while (_t < 1f) {
            float _easeT;

            if (_ease == Ease.In)
                _easeT = 1 - Mathf.Cos(_t * Mathf.PI * 0.5f);
            else if (_ease == Ease.Out)
                _easeT = Mathf.Sin(_t * Mathf.PI * 0.5f);
            else
                _easeT = _t;
                
            _transform.position = Vector3.Lerp(_startPos, _final, _easeT);
            _t += Time.deltaTime / _time;
            yield return null;
        }

        _transform.position = _final;
    }

    /// <summary>
    /// Quaternion.Lerp from the current world rotation to the target over _time seconds, then a
    /// snap to the exact target.
    /// </summary>
    private IEnumerator RotateObject(Transform _tr_ToRotate, Vector3 _targetEuler, float _time = 0.5f) {
        var _startRotation = _tr_ToRotate.rotation;
        var _targetRotation = Quaternion.Euler(_targetEuler);
        var _t = 0f;
        while (_t < 1f) {
            _tr_ToRotate.rotation = Quaternion.Lerp(_startRotation, _targetRotation, _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }

        _tr_ToRotate.rotation = _targetRotation;
    }

    /// <summary>
    /// The match head darkens over 3 s while the flame grows to 1.2 scale. The flame then shrinks
    /// to 0.5, its emission fades to 0 over 1 s, smoke plays, and the flame object is switched off.
    /// </summary>
    private IEnumerator TestO2Coroutine() {
        StartCoroutine(ChangeMaterialColorProcess(mat_matchStickHead, Color.black, 3f));
        StartCoroutine(ScaleObjectCoroutine(tr_matchBox.Find("Stick/FlamesParticleEffect"), new Vector3(1.2f, 1.2f, 1.2f), 1f));
        yield return new WaitForSeconds(3);
        StartCoroutine(ScaleObjectCoroutine(tr_matchBox.Find("Stick/FlamesParticleEffect"), new Vector3(0.5f, 0.5f, 0.5f), 1f));
        yield return new WaitForSeconds(1f);
        StartCoroutine(ChangeParticleEmission(tr_matchBox.Find("Stick/FlamesParticleEffect"), 0, 1));
        yield return new WaitForSeconds(0.8f);
        tr_matchBox.Find("Stick/SmokeEffect").GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.3f);
        tr_matchBox.Find("Stick/FlamesParticleEffect").gameObject.SetActive(false);
    }

    /// <summary>
    /// Lerps in Color32 space and sets the target at the end, since the loop exits before t reaches
    /// 1.
    /// </summary>
    private IEnumerator ChangeMaterialColorProcess(Material _matToChange, Color32 _targetColor, float _time) {
        Color32 _startColor = _matToChange.color;
        float _t = 0f;
        while (_t < 1f) {
            _matToChange.color = Color32.Lerp(_startColor, _targetColor, _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }

        _matToChange.color = _targetColor;
    }

    private IEnumerator ScaleObjectCoroutine(Transform _obj, Vector3 _targetScale, float _time) {
        Vector3 _startScale = _obj.localScale;
        float _t = 0f;

        while (_t < 1f) {
            _obj.localScale = Vector3.Lerp(_startScale, _targetScale, _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }

        _obj.localScale = _targetScale;
    }

    /// <summary>
    /// Reads only the constant value of rateOverTime as the start. TestGasCoroutine sets the rate
    /// to 5 beforehand, so this fades from 5 to the target.
    /// </summary>
    private IEnumerator ChangeParticleEmission(Transform _objWithParticleSystem, float _emissionTarget, float _time) {
        var _emission = _objWithParticleSystem.GetComponent<ParticleSystem>().emission;
        float _startEmission = _emission.rateOverTime.constant;
        float _t = 0;
        while (_t < 1f) {
            _emission.rateOverTime = Mathf.Lerp(_startEmission, _emissionTarget, _t);
            _t += Time.deltaTime / _time;
            yield return null;
        }

        _emission.rateOverTime = _emissionTarget;
    }

    private IEnumerator TestH2OCoroutine() {
        mat_matchStickHead.color = Color.black;
        tr_matchBox.Find("Stick/SmokeEffect").GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.2f);
        tr_matchBox.Find("Stick/Flames").gameObject.SetActive(true);
        tr_matchBox.Find("Stick/FlamesParticleEffect").gameObject.SetActive(false);
        tr_matchBox.Find("Stick/SmokeEffect").GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Clears the key and test flags, returns the tubes to their stored positions with liquid at
    /// 0.96 and hides the labels, then re-enables the key button so a new run can start.
    /// </summary>
    private void ResetSimulation() {
        parameters.worldSpaceButton[str_reset].Disable();
        parameters.worldSpaceButton[str_placeKey].Reset();
        isKeyPluggedIn = false;
        isGasTested[0] = isGasTested[1] = false;

        for (int _i = 0; _i < 2; _i++) {
            tr_testubes[_i].position = vec3_initTestTubePos[_i];
            // Sets a local rotation of 0,0,180, replacing the world rotation applied during the
            // gas test.
            tr_testubes[_i].localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
            tr_testubes[_i].Find("Liquid").gameObject.SetActive(true);
            tr_testubes[_i].Find("Liquid").GetComponent<LiquidVolumeAnimator>().level = 0.96f;
            tr_gasNames[_i].gameObject.SetActive(false);
        }

        parameters.worldSpaceButton[str_placeKey].Enable();
    }
}
