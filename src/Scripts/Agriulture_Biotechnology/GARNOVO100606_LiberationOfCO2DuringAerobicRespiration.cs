/*
 * Runs a timed animation of two lime-water tubes turning milky as bubbles pass through them, one
 * fed by a pump and one by exhaled breath. Start creates a tab with two world-space buttons,
 * builds every tween once and subscribes to UI events, and OnDestroy unsubscribes. Pressing blow
 * runs the OnBlow coroutine, which restarts the stored tweens in stages and waits on each stage to
 * complete. Reset, or any tab change, runs OnReset, which stops the coroutine and rewinds all
 * tweens so the sequence can be replayed. Blow is disabled while the sequence runs, and reset is
 * enabled only once the sequence ends.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class GARNOVO100606_LiberationOfCO2DuringAerobicRespiration : MonoBehaviour
{
    /// <summary>
    /// Assigned from the UI manager in CreateUI, and its worldSpaceButton entries are looked up by
    /// the button strings below.
    /// </summary>
    [SerializeField]
    PelmeLix.ParameterData parameter;

    [SerializeField]
    public Transform tr_tubePump;
    [SerializeField]
    public Transform tr_tubeExhale;
    [SerializeField]
    public Transform tr_pump;
    [SerializeField]
    public Transform tr_pumpHandle;

    [SerializeField]
    public GameObject[] go_limeWaterLabel;
    [SerializeField]
    public GameObject[] go_caco3Label;

    [SerializeField]
    public ParticleSystem ps_bubblePump;

    [SerializeField]
    public ParticleSystem ps_bubbleExhale;

    [SerializeField]
    public MeshRenderer mr_waterPump;

    [SerializeField]
    public MeshRenderer mr_waterExhale;

    [SerializeField]
    public MeshRenderer mr_head;

    [SerializeField]
    public MeshRenderer mr_testtubeExhale;

    // tweens

    Tween tw_head;
    Tween tw_testtubeFrost;
    

    // variables

    string str_tabSim = "simulation";
    string str_buttonBlow = "blow";
    string str_buttonReset = "reset";

    /// <summary>
    /// Stages for each moving part, kept in the order OnBlow restarts them, are created once and
    /// replayed with Restart.
    /// </summary>
    Tween[] tw_tubePump = new Tween[3];
    Tween[] tw_pump = new Tween[3];
    Tween[] tw_pumpHandle = new Tween[2];
    Tween[] tw_milkyPump = new Tween[2];
    Tween[] tw_milkyExhale = new Tween[2];
    Tween[] tw_tubeExhale = new Tween[3];

    void Start()
    {
        CreateUI();

        // Must follow CreateUI, because it uses parameter, which CreateUI assigns.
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

        PelmeLix.UIManager.AddWorldSpaceButton(str_tabSim, str_buttonBlow, Vector3.zero);
        PelmeLix.UIManager.AddWorldSpaceButton(str_tabSim, str_buttonReset, Vector3.zero);

        parameter = PelmeLix.UIManager.GetParameterData();

    }
    void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_buttonReset].Disable();

        // Tweens are built once and reused: OnBlow replays them with Restart, and OnReset returns
        // them to their start with DOTween.RewindAll.
        tw_tubePump[0] = tr_tubePump.DOLocalMove(new Vector3(0, 1.6f, 0), 1f);
        tw_tubePump[1] = tr_tubePump.DOLocalRotate(new Vector3(0, 0, 0), 2f);
        tw_tubePump[2] = tr_tubePump.DOLocalMoveY(0.6f, 1f);

        tw_pump[0] = tr_pump.DOLocalMove(new Vector3(0, 2f, 0), 1f);
        tw_pump[1] = tr_pump.DOLocalRotate(new Vector3(180, 90, 90), 2f);
        tw_pump[2] = tr_pump.DOLocalMoveY(1.4f, 1f);

        tw_pumpHandle[0] = tr_pumpHandle.DOLocalMoveX(-0.75f, 2f);
        // The second handle stroke lasts 30 s, the same as the pump water's tween, so both finish
        // together.
        tw_pumpHandle[1] = tr_pumpHandle.DOLocalMoveX(-0.25f, 30f);

        tw_milkyPump[0] = mr_waterPump.material.DOFloat(1.5f, "_EmissionScalar", 30f);

        tw_tubeExhale[0] = tr_tubeExhale.DOLocalMove(new Vector3(0, 1.6f, 0), 1f);
        tw_tubeExhale[1] = tr_tubeExhale.DOLocalRotate(new Vector3(0, 0, 0), 2f);
        tw_tubeExhale[2] = tr_tubeExhale.DOLocalMoveY(0.6f, 1f);

        tw_testtubeFrost = mr_testtubeExhale.material.DOFade(0.25f, 2f);

        tw_head = mr_head.material.DOFade(1f, 1f);

        // The exhale water reaches its end value in 10 s, against 30 s for the pump water, so the
        // breath tube finishes first.
        tw_milkyExhale[0] = mr_waterExhale.material.DOFloat(1.5f, "_EmissionScalar", 10f);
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
        if (_parameter == str_buttonBlow)
        {
            StartCoroutine(OnBlow());
        }
        else if (_parameter == str_buttonReset)
        {
            OnReset();
        }
    }
    void OnTabChange(int _prevTab, int _currTab)
    {
        // Any tab switch abandons a running sequence and restores the start state.
        OnReset();
    }

    IEnumerator OnBlow()
    {
        // Disabled first so a second press cannot start an overlapping OnBlow.
        parameter.worldSpaceButton[str_buttonBlow].Disable();

        tw_tubePump[0].Restart();
        tw_tubePump[1].Restart();

        tw_tubeExhale[0].Restart();
        tw_tubeExhale[1].Restart();

        // Waits on the 2 s rotation instead of the 1 s move, so both have finished.
        yield return tw_tubePump[1].WaitForCompletion();

        tw_tubePump[2].Restart();
        tw_tubeExhale[2].Restart();

        tw_pumpHandle[0].Restart();
        tw_pump[0].Restart();
        tw_pump[1].Restart();
        tw_head.Restart();

        yield return tw_pump[1].WaitForCompletion();

        tw_pump[2].Restart();

        yield return tw_pump[2].WaitForCompletion();

        PelmeLix.UIManager.ShowStopWatch(0.05f/6f, 30f);
        ps_bubblePump.Play();
        ps_bubbleExhale.Play();

        tw_pumpHandle[1].Restart();

        tw_milkyPump[0].Restart();
        tw_milkyExhale[0].Restart();

        // Timeline with t = 0 when bubbling starts: frost and label index 1 at 4 s, exhale bubbles
        // stop and the head fades back at 10 s, label index 0 and the tip at 15 s, and reset is
        // enabled at 30 s when the pump tween ends.
        yield return new WaitForSeconds(4f);

        tw_testtubeFrost.Restart();

        go_caco3Label[1].SetActive(true);
        go_limeWaterLabel[1].SetActive(false);

        yield return tw_milkyExhale[0].WaitForCompletion();

        ps_bubbleExhale.Stop();

        tw_head.SmoothRewind();

        yield return new WaitForSeconds(5f);

        go_caco3Label[0].SetActive(true);
        go_limeWaterLabel[0].SetActive(false);

        PelmeLix.UIManager.ShowTip(1);

        yield return tw_milkyPump[0].WaitForCompletion();

        ps_bubblePump.Stop();

        parameter.worldSpaceButton[str_buttonReset].Enable();
    }
    void OnReset()
    {
        // Stops the coroutine first so a half-run OnBlow cannot restart tweens after they are
        // rewound.
        StopAllCoroutines();

        // Rewinds every DOTween tween in the scene, not only this script's, including delays.
        DOTween.RewindAll(true);

        PelmeLix.UIManager.HideStopWatch();

        go_caco3Label[0].SetActive(false);
        go_limeWaterLabel[0].SetActive(true);

        go_caco3Label[1].SetActive(false);
        go_limeWaterLabel[1].SetActive(true);

        parameter.worldSpaceButton[str_buttonBlow].Enable();
        parameter.worldSpaceButton[str_buttonReset].Disable();

        ps_bubbleExhale.Stop();
        ps_bubblePump.Stop();
    }
}
