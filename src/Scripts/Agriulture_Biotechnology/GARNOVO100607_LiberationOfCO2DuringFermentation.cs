/*
 * Animates yeast being mixed into a flask and the gas it gives off turning lime water milky, in
 * two user-triggered stages. Start creates a tab with pour, test and reset buttons anchored to the
 * flask, builds every tween once and subscribes to UI events. Pour runs OnPour, which tilts the
 * beaker, raises the liquid through FillFlask, shakes the flask twice and then enables test. Test
 * runs OnTest, which lowers the U-tube, starts bubbles and froth, and enables reset when the
 * lime-water tween ends. OnReset, called by the reset button or any tab change, stops coroutines,
 * rewinds tweens, restores the flask, yeast and labels, re-enables pour and disables reset.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class GARNOVO100607_LiberationOfCO2DuringFermentation : MonoBehaviour
{
    [SerializeField]
    PelmeLix.ParameterData parameter;

    [SerializeField]
    public Transform tr_beaker;
    [SerializeField]
    public Transform tr_flask;
    [SerializeField]
    public Transform tr_uTube;

    [SerializeField]
    public GameObject go_caco3Label;
    [SerializeField]
    public GameObject go_limeWaterLabel;
    [SerializeField]
    public GameObject go_yeast;

    /// <summary>
    /// Only its level is driven, by FillFlask and OnReset.
    /// </summary>
    [SerializeField]
    public LiquidVolumeAnimator lva_flask;

    [SerializeField]
    public ParticleSystem ps_pour;
    [SerializeField]
    public ParticleSystem ps_bubbles;
    [SerializeField]
    public ParticleSystem ps_froth;

    [SerializeField]
    public MeshRenderer mr_yeast;
    [SerializeField]
    public MeshRenderer mr_limeWater;

    // tweens

    Tween tw_yeast;
    Tween tw_milky;

    // variables

    string str_tabSim = "simulation";
    string str_buttonPour = "pour";
    string str_buttonTest = "test";
    string str_buttonReset = "reset";

    /// <summary>
    /// Each entry is one stage of that object's motion, created in SetInitialParameters and
    /// replayed by index in the coroutines.
    /// </summary>
    Tween[] tw_beaker = new Tween[2];
    Tween[] tw_uTube = new Tween[3];
    Tween[] tw_flask = new Tween[3];

    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    void CreateUI()
    {
        PelmeLix.UIManager.AddTab(str_tabSim);

        PelmeLix.UIManager.AddWorldSpaceButton(str_tabSim, str_buttonPour, tr_flask, new Vector3(0, 0, 0));
        PelmeLix.UIManager.AddWorldSpaceButton(str_tabSim, str_buttonTest, tr_flask, new Vector3(0, 0, 0));
        // Pour and test share the flask's own offset, while reset is placed 0.3 units away along
        // x.
        PelmeLix.UIManager.AddWorldSpaceButton(str_tabSim, str_buttonReset, tr_flask, new Vector3(-0.3f, 0, 0));

        parameter = PelmeLix.UIManager.GetParameterData();
    }
    void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_buttonReset].Disable();
        // Test stays disabled until OnPour has finished.
        parameter.worldSpaceButton[str_buttonTest].Disable();

        tw_beaker[0] = tr_beaker.DOLocalMove(new Vector3(-0.45f, 1.3f), 1f);
        tw_beaker[1] = tr_beaker.DOLocalRotate(new Vector3(0, 0, -60), 2f);

        tw_flask[0] = tr_flask.DOLocalMoveY(2f, 0.25f);
        tw_flask[1] = tr_flask.DOLocalRotate(new Vector3(0, 0, -10), 0.135f);
        // Ten Yoyo loops of 0.135 s swing the flask toward +10 degrees and back, about 1.35 s in
        // all, which gives the shaking motion.
        tw_flask[2] = tr_flask.DOLocalRotate(new Vector3(0, 0, 10), 0.135f).SetLoops(10, LoopType.Yoyo);

        tw_yeast = mr_yeast.material.DOFade(0, 1f);

        tw_uTube[0] = tr_uTube.DOLocalMove(new Vector3(0f, 1f), 1f);
        tw_uTube[1] = tr_uTube.DOLocalRotate(new Vector3(0f, 0f, 0f), 2f);
        tw_uTube[2] = tr_uTube.DOLocalMove(new Vector3(0f, 0f, 0f), 1f);

        tw_milky = mr_limeWater.material.DOFloat(1.5f, "_EmissionScalar", 15f);
    }
    void SubscribeEvents()
    {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
        PelmeLix.UIManager.OnTabChange += OnTabChange;
    }
    void UnsubscribeEvents()
    {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
    }

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_buttonPour)
        {
            StartCoroutine(OnPour());
        }
        else if (_parameter == str_buttonTest)
        {
            StartCoroutine(OnTest());
        }
        else if (_parameter == str_buttonReset)
        {
            OnReset();
        }
    }
    void OnTabChange(int _prevTab, int _currTab)
    {
        OnReset();
    }

    IEnumerator OnPour()
    {
        parameter.worldSpaceButton[str_buttonPour].Disable();

        tw_beaker[0].Restart();
        tw_beaker[1].Restart();

        // The shadow is hidden while the beaker is lifted and shown again once it has returned.
        ShadowControl(tr_beaker, false);

        // Waits only on the 1 s move, so pouring starts while the 2 s tilt is still running.
        yield return tw_beaker[0].WaitForCompletion();

        ps_pour.Play();
        // Runs alongside, raising the level from 0 to 0.2 over the same 1 s that the pour
        // particles play.
        StartCoroutine(FillFlask(0, 0.2f, 1f));

        yield return new WaitForSeconds(1f);

        ps_pour.Stop();

        tw_beaker[1].SmoothRewind();

        yield return new WaitForSeconds(1f);
        tw_beaker[0].SmoothRewind();

        yield return tw_beaker[0].WaitForRewind();

        ShadowControl(tr_beaker, true);

        tw_flask[0].Restart();

        ShadowControl(tr_flask, false);

        yield return tw_flask[0].WaitForCompletion();

        tw_flask[1].Restart();

        yield return tw_flask[1].WaitForCompletion();

        tw_flask[2].Restart();
        tw_yeast.Restart();

        yield return tw_flask[2].WaitForCompletion();

        // After the 1 s fade the yeast object is hidden, and OnReset shows it again.
        go_yeast.SetActive(false);

        // Partly eases back the tilt, then after 0.4 s tilts and shakes a second time.
        tw_flask[1].SmoothRewind();
        yield return new WaitForSeconds(0.4f);

        tw_flask[1].Restart();

        yield return tw_flask[1].WaitForCompletion();

        tw_flask[2].Restart();

        yield return tw_flask[2].WaitForCompletion();

        // The shake is snapped back instantly, then the tilt and the lift are eased back in
        // reverse order.
        tw_flask[2].Rewind();
        tw_flask[1].SmoothRewind();

        yield return tw_flask[1].WaitForRewind();

        tw_flask[0].SmoothRewind();

        yield return tw_flask[0].WaitForRewind();

        ShadowControl(tr_flask, true);

        parameter.worldSpaceButton[str_buttonTest].Enable();
    }
    /// <summary>
    /// Linear ramp by elapsed time. With 0, 0.2 and 1 s, a frame at _t = 0.5 sets level 0.1. A
    /// _time of 0 or less skips the loop and leaves the level unchanged. OnReset's
    /// StopAllCoroutines can end the ramp early.
    /// </summary>
    IEnumerator FillFlask(float _initialLevel = 0, float _finalLevel = 1f, float _time = 1f)
    {
        float _t = 0f;

        while (_t < _time)
        {
            _t += Time.deltaTime;
            lva_flask.level = _initialLevel + ((_finalLevel - _initialLevel) * (_t / _time));

            yield return null;
        }
    }
    IEnumerator OnTest()
    {
        parameter.worldSpaceButton[str_buttonTest].Disable();

        tw_uTube[0].Restart();
        tw_uTube[1].Restart();

        // Waits on the 2 s rotation, the longer of the two stages just started.
        yield return tw_uTube[1].WaitForCompletion();

        tw_uTube[2].Restart();

        yield return tw_uTube[2].WaitForCompletion();

        PelmeLix.UIManager.ShowStopWatch(4f, 15f);

        ps_froth.gameObject.SetActive(true);
        ps_bubbles.Play();

        tw_milky.Restart();

        // Raises the level from 0.2, where OnPour left it, to 0.27 over 10 s while the froth
        // plays.
        StartCoroutine(FillFlask(0.2f, 0.27f, 10f));
        ps_froth.Play();

        // The labels swap 5 s in, and the 15 s lime-water tween then enables reset 10 s later.
        yield return new WaitForSeconds(5f);

        go_caco3Label.SetActive(true);
        go_limeWaterLabel.SetActive(false);
        
        yield return tw_milky.WaitForCompletion();

        ps_bubbles.Stop();

        parameter.worldSpaceButton[str_buttonReset].Enable();
    }
    void OnReset()
    {
        PelmeLix.UIManager.HideStopWatch();

        // Rewinds every DOTween tween in the scene, including delays.
        DOTween.RewindAll(true); 

        StopAllCoroutines();

        // Set after the coroutines are stopped, so a running FillFlask cannot overwrite it.
        lva_flask.level = 0;

        ps_pour.Stop();
        ps_froth.Stop();
        // The froth object is deactivated because OnTest activates it.
        ps_froth.gameObject.SetActive(false);

        go_yeast.SetActive(true);
        go_caco3Label.SetActive(false);
        go_limeWaterLabel.SetActive(true);

        parameter.worldSpaceButton[str_buttonReset].Disable();
        parameter.worldSpaceButton[str_buttonPour].Enable();
    }
    void ShadowControl(Transform _tr, bool _isShow)
    {
        // Needs a direct child named Shadow, because Transform.Find returns null otherwise and the
        // SetActive call then throws.
        _tr.Find("Shadow").gameObject.SetActive(_isShow);
    }
}
