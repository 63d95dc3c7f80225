/*
 * Simulates heat moving through the chosen substance. The user picks one of four substances and
 * presses heat; wax pieces then melt and drip over time, or the material chars and burns. Indices
 * 0 and 1 run HeatIronOrCopper with a stopwatch, index 2 runs HeatWoodOrPlastic with dripping, and
 * index 3 runs it without. Each coroutine returned by PelmeLix.Utilities and each cloned drop is
 * recorded in a list, so Reset can cancel and destroy them. Wax transforms are restored from
 * values captured in GetReferences. The substance toggle group is locked while heating, so
 * currentSubstance stays fixed until reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO070402_TransferHeatMetal : MonoBehaviour {

    [Header("Substances")]
    [SerializeField]
    private GameObject[] go_substances;
    [SerializeField]
    private Material mat_plasticWax;

    [Header("Burner")]
    [SerializeField]
    private Transform tr_burner;
    [SerializeField]
    private ParticleSystem ps_burnerFlame;

    [Header("Wax")]
    [SerializeField]
    private Transform[] tr_waxes;

    [Header("Labels")]
    [SerializeField]
    private GameObject go_waxLabel;

    private string str_simulation = "simulation",
        str_chooseASubstance = "chooseASubstance",
        str_heat = "heat",
        str_reset = "reset";

    private List<string> ls_substances = new List<string> {
        "iron",
        "copper",
        "plastic",
        "wood"
    };

    private Vector3 vec_buttonOffset = new Vector3(0.6f, 0.5f, 0f);

    /// <summary>
    /// Seconds per substance, in ls_substances order. For iron and copper this is the pause between
    /// wax sets; for wood it is the burn time.
    /// </summary>
    private float[] waitTimes = { 10f, 5f, 2f, 60f };

    private PelmeLix.ParameterData parameterData;

    private int currentSubstance;

    private Transform tr_blackenedSurface;
    private MeshRenderer mr_blackenedSurface;
    private Color col_initialBlackenedSurface;

    private int numberOfWaxes;
    /// <summary>
    /// Captured once from the first wax set and applied to every set on reset, so all sets must
    /// share the same local layout.
    /// </summary>
    private Vector3 vec_initialPositionOfWax, vec_initialScaleOfWax;
    private Vector3 vec_initialPositionOfWaxDrop, vec_initialScaleOfWaxDrop;

    /// <summary>
    /// Holds the Utilities coroutines so StopCoroutines can cancel each one.
    /// </summary>
    private List<Coroutine>
        ls_coroutines = new List<Coroutine>();

    private List<GameObject>
        ls_instantiatedObjects = new List<GameObject>();

    private ParticleSystem ps_flame;

    private Vector3 vec_zero = new Vector3(0f, 0f, 0f);
    private Vector3 vec_one = new Vector3(1f, 1f, 1f);

	// START, AWAKE & ON DISABLE
	private void Start () {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
	}

    // GET REFERENCES
    private void GetReferences () {
        vec_initialPositionOfWax = tr_waxes[0].GetChild(0).localPosition;
        vec_initialScaleOfWax = tr_waxes[0].GetChild(0).localScale;
        vec_initialPositionOfWaxDrop = tr_waxes[0].GetChild(1).localPosition;
        vec_initialScaleOfWaxDrop = tr_waxes[0].GetChild(1).localScale;

        numberOfWaxes = tr_waxes.Length;
    }

    // CREATE UI
    private void CreateUI () {
        PelmeLix.UIManager.AddTab(str_simulation);
        PelmeLix.UIManager.AddToggleGroup(str_simulation, str_chooseASubstance, ls_substances);

        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_heat, tr_burner, vec_buttonOffset);
        PelmeLix.UIManager.AddWorldSpaceButton(str_simulation, str_reset, tr_burner, vec_buttonOffset);

        parameterData = PelmeLix.UIManager.GetParameterData();
    }

    // SET INITIAL PARAMETERS
    private void SetInitialParameters () {
        // Only substance 0 starts visible, which matches currentSubstance's default of 0.
        for (int i = go_substances.Length, c = 0; c < i; c++) {
            go_substances[c].SetActive(c == 0);
        }

        go_waxLabel.SetActive(true);

        HideButton(str_reset);
    }

    // EVENT SUBSCRIBER METHODS
    private void SubscribeEvents () {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }

    // ON DESTROY
    private void OnDestroy () {
        UnsubscribeEvents();
    }

    // EVENT UNSUBSCRIBER METHODS
    private void UnsubscribeEvents () {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }

    // ON PARAMETER CHANGE
    private void OnParameterChange (string _parameter) {
        if (_parameter == str_chooseASubstance) {
            OnSubstanceChange();
        }

        else if (_parameter == str_heat) {
            OnHeat();
        }

        else if (_parameter == str_reset) {
            OnReset();
        }
    }

    // ON SUBSTANCE CHANGE
    private void OnSubstanceChange () {
        go_substances[currentSubstance].SetActive(false);
        // Hides the old substance before reading the new index, so exactly one substance stays
        // active.
        currentSubstance = parameterData.toggleGroup[str_chooseASubstance].selected;
        go_substances[currentSubstance].SetActive(true);
    }

    // ON HEAT
    private void OnHeat () {
        HideButton(str_heat);
        // Locking the group keeps currentSubstance fixed until Reset, and Reset depends on it.
        DisableToggleGroup();
        
        ps_burnerFlame.Play();

        if (currentSubstance == 0 || currentSubstance == 1) {
            ShowTimer();
            // Started by name, so the method name must match exactly.
            StartCoroutine("HeatIronOrCopper");
        }

        else if (currentSubstance == 2) {
            StartCoroutine("HeatWoodOrPlastic", true);
        }

        else {
            StartCoroutine("HeatWoodOrPlastic", false);
        }
    }

    private void ShowTimer () {
        // Computed as (waitTimes + 4) × numberOfWaxes. For copper with three wax sets, that is (5
        // + 4) × 3 = 27 s.
        float _totalTimeOfExperiment = (waitTimes[currentSubstance] + 4f) * numberOfWaxes;

        PelmeLix.UIManager.ShowStopWatch(_totalTimeOfExperiment / 3600f, _totalTimeOfExperiment);
    }

    private IEnumerator HeatIronOrCopper () {
        yield return new WaitForSeconds(2f);
        ShowButton(str_reset);

        // This full-length wait is reused as the pause between wax sets.
        WaitForSeconds _wfs = new WaitForSeconds(waitTimes[currentSubstance]);

        // Together with the 2 s above, the first melt starts waitTimes seconds after heating
        // begins, for example 10 s for iron.
        yield return new WaitForSeconds(waitTimes[currentSubstance] - 2f);

        for (int i = 0; i < numberOfWaxes; i++) {
            // Each target comes from the block's scale at the moment of the call. A block of scale
            // S goes to S/2, then to S/4 once DropWax 1 has finished two seconds later, then to
            // zero as the last drop falls straight down. Only the first two drops are waited for.
            // The next set starts after a full waitTimes pause, which is skipped after the last
            // set.
            StartCoroutine(MeltDownWax(i, tr_waxes[i].GetChild(0).localScale / 2f));
            yield return StartCoroutine(DropWax(i, 1));
            StartCoroutine(MeltDownWax(i, tr_waxes[i].GetChild(0).localScale / 2f));
            yield return StartCoroutine(DropWax(i, 2));
            StartCoroutine(MeltDownWax(i, vec_zero));
            StartCoroutine(DropWax(i, 3, true));

            go_waxLabel.SetActive(false);

            if (i != numberOfWaxes - 1) {
                yield return _wfs;
            }
        }

        ps_burnerFlame.Stop();
        PelmeLix.UIManager.ShowTip(currentSubstance + 1);
    }

    private IEnumerator MeltDownWax (int _waxIndex, Vector3 _targetScale) {
        Transform _wax = tr_waxes[_waxIndex].GetChild(0);

        // Only records the Utilities coroutine for cancellation and returns after one frame; it
        // does not wait for the scaling to finish.
        ls_coroutines.Add(PelmeLix.Utilities.ScaleObject(_wax, _targetScale, 1f));

        yield return null;
    }

    private IEnumerator DropWax (int _waxInedx, int _childIndex, bool _fallDirectly = false) {
        Transform _waxSetup = tr_waxes[_waxInedx];
        Transform _waxDrop = _waxSetup.GetChild(_childIndex);

        Coroutine _cr;

        // Drops 1 and 2 first slide down to the hanging point over 1 s. Drop 3 skips this and
        // falls at once.
        if (!_fallDirectly) {
            Vector3 _tempPositionOfWaxDrop = new Vector3(0f, -0.0193f, 0f);
            _cr = PelmeLix.Utilities.LerpLocalPosition(_waxDrop, _tempPositionOfWaxDrop, 1f, PelmeLix.Ease.In);
            ls_coroutines.Add(_cr);
            yield return _cr;
        }

        // The drop falls in world space to y 0.01 with up to 0.03 of random offset in x and z. It
        // is then flattened into a puddle 0.04 to 0.09 wide and 0.005 high.
        Vector3 _targetPositionOfWaxDrop = _waxDrop.position;
        _targetPositionOfWaxDrop.y = 0.01f;
        _targetPositionOfWaxDrop.z += Random.Range(-0.03f, 0.03f);
        _targetPositionOfWaxDrop.x += Random.Range(-0.03f, 0.03f);

        _cr = PelmeLix.Utilities.MoveTowards(_waxDrop, _targetPositionOfWaxDrop, 1f, PelmeLix.Ease.In);
        ls_coroutines.Add(_cr);
        yield return _cr;

        float _waxSize = Random.Range(0.04f, 0.09f);
        _waxDrop.localScale = new Vector3(_waxSize, 0.005f, _waxSize);
    }

    private IEnumerator HeatWoodOrPlastic (bool _shouldDrip) {
        yield return new WaitForSeconds(2f);
        ShowButton(str_reset);

        // change alpha of black surface
        float _timeToCatchFire = 8f;
        // The blackened surface is child 1 of the substance, and its renderer sits on that
        // object's child 0. In both branches its alpha rises to 1 over 8 s.
        tr_blackenedSurface = go_substances[currentSubstance].transform.GetChild(1);
        mr_blackenedSurface = tr_blackenedSurface.GetChild(0).GetComponent<MeshRenderer>();
        Coroutine _cr = PelmeLix.Utilities.ChangeMaterialAlpha(mr_blackenedSurface.material, 1f, _timeToCatchFire);
        ls_coroutines.Add(_cr);

        float _timeToBurn = waitTimes[currentSubstance];

        if (_shouldDrip) {
            // For plastic, the flame is child 1 of child 2. Over the same 8 s the substance
            // shrinks to 0.88 in x, while the blackened surface narrows to 0.13 and slides to x
            // 1.62. A drop is spawned every second, starting at 1 s, until the method ends.
            ps_flame = go_substances[currentSubstance].transform.GetChild(2).GetChild(1).GetComponent<ParticleSystem>();
            ps_flame.Play();

            // scale substance and blackened surface
            Coroutine _crScale = PelmeLix.Utilities.ScaleObject(
                go_substances[currentSubstance].transform,
                new Vector3(0.88f, 1f, 1f),
                _timeToCatchFire
            );

            ls_coroutines.Add(_crScale);

            Coroutine _crScaleBlackenedSurface = PelmeLix.Utilities.ScaleObject(
                tr_blackenedSurface,
                new Vector3(0.13f, 1f, 1f),
                _timeToCatchFire
            );
            ls_coroutines.Add(_crScaleBlackenedSurface);

            // move blackened surface to left
            Coroutine _crMoveBlackenedSurface = PelmeLix.Utilities.LerpLocalPosition(
                tr_blackenedSurface,
                new Vector3(1.62f, 0f, 0f),
                _timeToCatchFire,
                PelmeLix.Ease.Linear
            );

            ls_coroutines.Add(_crMoveBlackenedSurface);

            InvokeRepeating("InstantiateWaxDrop", 1f, 1f);

            // _cr and _crScale both last 8 s and start together, so the burner stops when the
            // charring completes and the second wait ends with it.
            yield return _cr;
            ps_burnerFlame.Stop();
            yield return _crScale;
        }

        else {
            // For wood, the flame starts only after 8 s of charring, once the burner is off. Then,
            // over waitTimes[3] (60 s), the blackened surface stretches to 10 in x and the flame
            // moves to x 0.25.
            yield return _cr;
            ps_burnerFlame.Stop();


            ps_flame = go_substances[currentSubstance].transform.GetChild(2).GetComponent<ParticleSystem>();
            ps_flame.Play(true);

            // scale black surface
            Coroutine _crScale = PelmeLix.Utilities.ScaleObject(
                tr_blackenedSurface,
                new Vector3(10f, 1f, 1f),
                _timeToBurn
            );

            ls_coroutines.Add(_crScale);

            // move flame
            Coroutine _crMoveFlame = PelmeLix.Utilities.LerpLocalPosition(
                ps_flame.transform,
                new Vector3(0.25f, 0f, 0f),
                _timeToBurn,
                PelmeLix.Ease.Linear
            );

            ls_coroutines.Add(_crMoveFlame);

            // hide existing wax drops
            for (int i = 0; i < numberOfWaxes; i++) {
                // The three drop children are hidden because in this branch the wax blocks only
                // shrink and never drip.
                for (int a = 0; a < 3; a++) {
                    tr_waxes[i].GetChild(a+1).gameObject.SetActive(false);
                }
            }

            // melt down wax
            float _timetoMeltWax = _timeToBurn / (numberOfWaxes + 3);

            // Blocks melt one after another, each over 60 / (numberOfWaxes + 3) s. With three sets
            // that is 10 s each and 30 s in all, leaving the rest of the 60 s for the charring to
            // finish.
            for (int i = 0; i < numberOfWaxes; i++) {
                Coroutine _crWax = PelmeLix.Utilities.ScaleObject(
                    tr_waxes[i].GetChild(0),
                    vec_zero,
                    _timetoMeltWax
                );

                ls_coroutines.Add(_crWax);

                yield return _crWax;

                go_waxLabel.SetActive(false);
            }

            yield return _crScale;
        }

        // Ends the drip spawning started in the plastic branch. The tip number follows substance
        // order, so plastic shows tip 3 and wood shows tip 4.
        CancelInvoke("InstantiateWaxDrop");
        ps_flame.Stop(true);
        PelmeLix.UIManager.ShowTip(currentSubstance + 1);
    }

    private void InstantiateWaxDrop () {
        // Clones drop 1 of the wax set whose index equals currentSubstance, under the same parent.
        // Each clone is recorded so ResetWax can destroy it.
        Transform _waxDrop = tr_waxes[currentSubstance].GetChild(1);

        Vector3 _positionOfCork = ps_flame.transform.position;
        _positionOfCork.z += Random.Range(-0.03f, 0.03f);
        _positionOfCork.x += Random.Range(-0.03f, 0.03f);

        // x ends up at 0.734 ± 0.1 and decides y: for example, x 0.70 gives 0.12 and x 0.63 gives
        // 0.01.
        _positionOfCork.x = 0.734f + Random.Range(-0.1f, 0.1f);

        if (_positionOfCork.x < -0.45f) {
            _positionOfCork.y = 0.1f;
        }

        else if (_positionOfCork.x > 0.65f) {
            _positionOfCork.y = 0.12f;
        }

        else {
            _positionOfCork.y = 0.01f;
        }

        float _waxSize = Random.Range(0.04f, 0.09f);
        Vector3 _waxScale = new Vector3(_waxSize, 0.005f, _waxSize);

        GameObject _go = Instantiate(_waxDrop.gameObject, _positionOfCork, Quaternion.identity, _waxDrop.parent);
        _go.transform.localScale = _waxScale;
        // Each clone gets mat_plasticWax and is set active, so it shows whatever state the
        // template drop is in.
        _go.GetComponent<MeshRenderer>().material = mat_plasticWax;
        _go.SetActive(true);
        ls_instantiatedObjects.Add(_go);
    }

    // ON RESET
    private void OnReset () {
        HideButton(str_reset);
        Reset();
    }

    private void Reset () {
        // Coroutines are stopped before transforms are restored, so nothing keeps writing to them
        // afterwards. CancelInvoke also ends the repeating drop spawn and any pending call.
        StopCoroutines();
        CancelInvoke();
        StopParticleSystems();
        ResetWax();
        ResetSubstance();
        PelmeLix.UIManager.HideStopWatch();
        EnableToggleGroup();
        ShowButton(str_heat);
    }

    private void StopCoroutines () {
        // StopAllCoroutines covers the coroutines this component started. The coroutines handed
        // back by PelmeLix.Utilities are tracked separately and cancelled one by one.
        StopAllCoroutines();

        for (int i = ls_coroutines.Count, c = 0; c < i; c++) {
            PelmeLix.Utilities.CancelExecution(ls_coroutines[c]);
        }

        ls_coroutines.Clear();
    }

    private void StopParticleSystems () {
        ps_burnerFlame.Stop();

        if (ps_flame != null) {
            ps_flame.Stop(true);
        }
    }

    private void ResetWax () {
        for (int i = 0; i < numberOfWaxes; i++) {
            Transform _wax = tr_waxes[i];
            _wax.GetChild(0).localPosition = vec_initialPositionOfWax;
            _wax.GetChild(0).localScale = vec_initialScaleOfWax;

            for (int a = 0; a < 3; a++) {
                _wax.GetChild(a+1).localPosition = vec_initialPositionOfWaxDrop;
                _wax.GetChild(a+1).localScale = vec_initialScaleOfWaxDrop;
                _wax.GetChild(a+1).gameObject.SetActive(true);
            }
        }

        // Clones from InstantiateWaxDrop are destroyed and the list is emptied, so a second run
        // starts with no drops.
        for (int i = ls_instantiatedObjects.Count, c = 0; c < i; c++) {
            Destroy(ls_instantiatedObjects[c]);
        }

        ls_instantiatedObjects.Clear();
    }

    private void ResetSubstance () {
        go_substances[2].transform.localScale = vec_one;
        go_substances[3].transform.localScale = vec_one;

        // These stay null until a plastic or wood run, so the checks skip them before then.
        // Afterwards they point at the last heated substance.
        if (tr_blackenedSurface != null) {
            tr_blackenedSurface.localScale = vec_one;
            tr_blackenedSurface.localPosition = new Vector3(1.4807f, 0f, 0f);
        }

        if (mr_blackenedSurface != null) {
            // Dark grey with zero alpha, so the charring is invisible again until the next run
            // raises the alpha.
            mr_blackenedSurface.material.color = new Color(0.15f, 0.15f, 0.15f, 0f);
        }

        // Only wood's flame is moved, so only it is put back. This relies on currentSubstance not
        // changing between heating and reset.
        if (currentSubstance == 3) {
            go_substances[currentSubstance].transform.GetChild(2).localPosition = new Vector3(1.64f, 0f, 0f);
        }

        go_waxLabel.SetActive(true);
    }

    // SHOW BUTTON
    private void ShowButton (string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    // HIDE BUTTON
	private void HideButton (string _buttonKey) {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }

    // ENABLE TOGGLE GROUP
    private void EnableToggleGroup () {
        parameterData.toggleGroup[str_chooseASubstance].interactable = true;
    }

    // DISABLE TOGGLE GROUP
    private void DisableToggleGroup () {
        parameterData.toggleGroup[str_chooseASubstance].interactable = false;
    }
}
