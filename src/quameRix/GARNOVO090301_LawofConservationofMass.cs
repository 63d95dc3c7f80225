/*
 * Runs a step-by-step conservation-of-mass demo. World-space buttons for pour, place, weigh, mix,
 * second weigh and reset are enabled one at a time: each coroutine disables its own button and
 * enables the next once its animations finish. DOTween tweens are built once in
 * SetInitialParameters and replayed with Restart and SmoothRewind. The static
 * UIManager.OnParametersChange event routes button and toggle names into OnParameterChange. The
 * toggle picks one of three reagent pairs, which sets the liquid colours, the label children and
 * which precipitate particles play. Start's order matters, because CreateUI must fill parameter
 * before SetInitialParameters reads its buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PelmeLix;

public class GARNOVO090301_LawofConservationofMass : MonoBehaviour
{
    /// <summary>
    /// Set in CreateUI from UIManager. It holds button and toggle-group entries keyed by the names
    /// below, so it must be filled before any other method reads it.
    /// </summary>
    private ParameterData parameter;

    /// <summary>
    /// Each name is used both to create a UI element and to match the string passed to
    /// OnParameterChange, so the two uses must stay identical.
    /// </summary>
    string str_tabSim = "simulation";
    string str_buttonPour = "pour";
    string str_buttonPlace = "place";
    string str_buttonWeigh = "weigh";
    string str_buttonMix = "mix";
    string str_buttonWeigh2 = "weigh2";
    string str_buttonReset = "reset";
    string str_toggleChoose = "choose";
    string str_beforeReaction = "beforeReaction";
    string str_afterReaction = "afterReaction";
    string str_messageBefore = "messageBefore";
    string str_messageAfter = "messageAfter";
    /// <summary>
    /// The option order is the toggle index. Index 0 is the only one using the blue colours and
    /// particles, while indices 1 and 2 both take the colourless/white branch. The index also picks
    /// child i of each label object.
    /// </summary>
    List<string> str_toggleOptions = new List<string>() { "CuSO4&Na2CO3", "BaCl2&Na2SO4", "PbNO32&NaCl" };

    [Header("Transforms")]
    public Transform tr_flask;
    public Transform tr_beaker;
    public Transform tr_testTube;
    public Transform tr_cork;
    public Transform[] tr_tubeLocations;

    [Header("Particle Systems")]
    public ParticleSystem ps_pour;
    public ParticleSystem ps_bluPrecipitate;
    public ParticleSystem ps_whitePrecipitate;

    [Header("Misc")]
    public LiquidVolumeAnimator lva_flask;
    public LiquidVolumeAnimator lva_beaker;
    public MeshRenderer mr_beakerLiquid;
    public MeshRenderer mr_flaskLiquid;
    public Material mat_fluidColorless;
    public Material mat_bluePrecipitate;
    public Material mat_whitePrecipitate;
    public TextMesh text_weightDisplay;
    public GameObject go_labelR1;
    public GameObject go_labelR2;
    public GameObject go_labelRP;

    /// <summary>
    /// Each array is filled in SetInitialParameters and indexed by the coroutines, so its size must
    /// cover every index they use.
    /// </summary>
    Tween[] tw_flask = new Tween[3];
    Tween[] tw_weigh = new Tween[3];
    Tween[] tw_beakerPour = new Tween[3];
    Tween[] tw_testTubePlace = new Tween[3];
    Tween[] tw_testTubeMix = new Tween[2];
    Tween[] tw_liquidMix = new Tween[5];
    Tween[] tw_cork = new Tween[2];

    /// <summary>
    /// CreateUI runs first because SetInitialParameters disables buttons through parameter, which
    /// CreateUI assigns.
    /// </summary>
    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// The event is static, so without this the handler of a destroyed instance would still be
    /// called after the scene reloads.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        UIManager.AddTab(str_tabSim);

        // All six buttons share the same anchor and offset. The step sequence keeps only one of
        // them enabled at a time.
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonPour, tr_flask, Vector3.up * 1.3f);
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonPlace, tr_flask, Vector3.up * 1.3f);
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonWeigh, tr_flask, Vector3.up * 1.3f);
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonMix, tr_flask, Vector3.up * 1.3f);
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonWeigh2, tr_flask, Vector3.up * 1.3f);
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonReset, tr_flask, Vector3.up * 1.3f);

        UIManager.AddToggleGroup(str_tabSim, str_toggleChoose, str_toggleOptions);

        UIManager.AddMessageBox(str_tabSim, str_messageBefore, str_beforeReaction, new Vector3(0, -120, 0));
        UIManager.AddMessageBox(str_tabSim, str_messageAfter, str_afterReaction, new Vector3(0, -120, 0));

        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // The flask starts with the blue colours that option 0 uses, before any toggle change
        // arrives.
        mr_flaskLiquid.material.SetColor("_Color", mat_bluePrecipitate.GetColor("_Color"));
        mr_flaskLiquid.material.SetColor("_SColor", mat_bluePrecipitate.GetColor("_SColor"));

        parameter.worldSpaceButton[str_buttonPlace].Disable();
        parameter.worldSpaceButton[str_buttonWeigh].Disable();
        parameter.worldSpaceButton[str_buttonMix].Disable();
        parameter.worldSpaceButton[str_buttonWeigh2].Disable();
        parameter.worldSpaceButton[str_buttonReset].Disable();

        // Tweens are built here once. The coroutines call Restart to replay them from the
        // beginning and SmoothRewind to play them back toward their start.
        tw_beakerPour[0] = tr_beaker.DOLocalMove(new Vector3(0.4f, 2, 0), 1);
        tw_beakerPour[1] = tr_beaker.DOLocalRotate(new Vector3(0, 180, -80), 2);

        // The target reuses the flask's x and z as they are now, at height 1.5. The next two
        // tweens then move and turn the tube into slot 0.
        tw_testTubePlace[0] = tr_testTube.DOLocalMove(new Vector3(tr_flask.localPosition.x, 1.5f, tr_flask.localPosition.z), 1);
        tw_testTubePlace[1] = tr_testTube.DOLocalMove(tr_tubeLocations[0].localPosition, 1);
        tw_testTubePlace[2] = tr_testTube.DOLocalRotate(tr_tubeLocations[0].localEulerAngles, 1);

        // The cork rises to 1 and then settles at 0.65. OnPlace plays these in that order.
        tw_cork[0] = tr_cork.DOLocalMove(Vector3.up * 1, 1);
        tw_cork[1] = tr_cork.DOLocalMove(Vector3.up * 0.65f, 1);

        tw_flask[0] = tr_flask.DOLocalMoveY(1, 0.25f);
        tw_flask[1] = tr_flask.DOLocalRotate(new Vector3(0, 0, -10), 0.135f);
        // Ten yoyo loops of 0.135 s give about 1.35 s of rocking, starting from the -10° tilt of
        // the tween before it.
        tw_flask[2] = tr_flask.DOLocalRotate(new Vector3(0, 0, 10), 0.135f).SetLoops(10, LoopType.Yoyo);

        tw_testTubeMix[0] = tr_testTube.DOLocalMove(tr_tubeLocations[1].localPosition, 1);
        tw_testTubeMix[1] = tr_testTube.DOLocalRotate(tr_tubeLocations[1].localEulerAngles, 1);

        // Entries 0 and 1 are rebuilt by the toggle handler so they mix toward the chosen colour.
        // Entries 2 to 4 always fade the surface and volume to 0.5 and raise emission to 1.
        tw_liquidMix[0] = mr_flaskLiquid.material.DOColor(mat_bluePrecipitate.GetColor("_Color"), "_Color", 1.5f);
        tw_liquidMix[1] = mr_flaskLiquid.material.DOColor(mat_bluePrecipitate.GetColor("_SColor"), "_SColor", 1.5f);
        tw_liquidMix[2] = mr_flaskLiquid.material.DOFloat(0.5f, "_SurfaceFade", 1.5f);
        tw_liquidMix[3] = mr_flaskLiquid.material.DOFloat(0.5f, "_VolumeFade", 1.5f);
        tw_liquidMix[4] = mr_flaskLiquid.material.DOFloat(1, "_EmissionScalar", 1.5f);

        // The flask moves onto the scale position, then lowers by 0.5 to y 1.215.
        tw_weigh[0] = tr_flask.DOLocalMove(new Vector3(-2.929f, 1.715f, 0.342f), 1);
        tw_weigh[1] = tr_flask.DOLocalMoveY(1.215f, 1);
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
    /// Only one branch runs per name, and names not listed here are ignored.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        if(_parameter == str_buttonPour)
        {
            StartCoroutine(OnPour());
        }

        else if(_parameter == str_buttonPlace)
        {
            StartCoroutine(OnPlace());   
        }

        else if(_parameter == str_buttonWeigh)
        {
            StartCoroutine(OnWeigh()); 
        }

        else if(_parameter == str_buttonMix)
        {
            StartCoroutine(OnMix());
        }

        else if(_parameter == str_buttonWeigh2)
        {
            StartCoroutine(OnWeigh(true));
        }

        else if(_parameter == str_buttonReset)
        {
            // Reload is the only way back to the first step, because no coroutine re-enables the
            // pour button.
            Utilities.ReloadScene();
        }

        else if(_parameter == str_toggleChoose)
        {
            // Option 0 starts both liquids and the pour stream blue and mixes toward blue. Every
            // other index starts them colourless and mixes toward white.
            if(parameter.toggleGroup[str_toggleChoose].selected == 0)
            {
                // These are replaced here so that OnMix's Restart calls play toward the selected
                // reagent's colour.
                tw_liquidMix[0] = mr_flaskLiquid.material.DOColor(mat_bluePrecipitate.GetColor("_Color"), "_Color", 1.5f);
                tw_liquidMix[1] = mr_flaskLiquid.material.DOColor(mat_bluePrecipitate.GetColor("_SColor"), "_SColor", 1.5f);
                
                mr_beakerLiquid.material.SetColor("_Color", mat_bluePrecipitate.GetColor("_Color"));
                mr_beakerLiquid.material.SetColor("_SColor", mat_bluePrecipitate.GetColor("_SColor"));

                mr_flaskLiquid.material.SetColor("_Color", mat_bluePrecipitate.GetColor("_Color"));
                mr_flaskLiquid.material.SetColor("_SColor", mat_bluePrecipitate.GetColor("_SColor"));

                // The stream's colour matches the beaker liquid being poured.
                ps_pour.startColor = mat_bluePrecipitate.GetColor("_Color");
            }

            else
            {
                tw_liquidMix[0] = mr_flaskLiquid.material.DOColor(mat_whitePrecipitate.GetColor("_Color"), "_Color", 1.5f);
                tw_liquidMix[1] = mr_flaskLiquid.material.DOColor(mat_whitePrecipitate.GetColor("_SColor"), "_SColor", 1.5f);

                mr_beakerLiquid.material.SetColor("_Color", mat_fluidColorless.GetColor("_Color"));
                mr_beakerLiquid.material.SetColor("_SColor", mat_fluidColorless.GetColor("_SColor"));

                mr_flaskLiquid.material.SetColor("_Color", mat_fluidColorless.GetColor("_Color"));
                mr_flaskLiquid.material.SetColor("_SColor", mat_fluidColorless.GetColor("_SColor"));

                ps_pour.startColor = mat_fluidColorless.GetColor("_SColor");
            }

            // Exactly one of the first three children of each label is left active: the one whose
            // index equals the selection. Each label therefore needs at least three children.
            for(int i = 0; i < 3; i++)
            {
                go_labelR1.transform.GetChild(i).gameObject.SetActive(parameter.toggleGroup[str_toggleChoose].selected == i);
                go_labelR2.transform.GetChild(i).gameObject.SetActive(parameter.toggleGroup[str_toggleChoose].selected == i);
            }
        }
    }

    /// <summary>
    /// Sets the level by linear interpolation over _time. For example, going from 0 to 0.3 over 1
    /// s, at _t = 0.5 the level is 0.15.
    /// </summary>
    IEnumerator FillFlask(LiquidVolumeAnimator lva_fluid, float _initialLevel = 0, float _finalLevel = 1, float _time = 1)
    {
        float _t = 0;

        while(_t < _time)
        {
            _t += Time.deltaTime;
            lva_fluid.level = _initialLevel + (_finalLevel - _initialLevel) * (_t / _time);
            yield return null;
        }
    }

    /// <summary>
    /// Shows the interpolated weight with two decimals while running. For 0→120 over 0.3 s, _t =
    /// 0.15 shows "60.00 g". It then writes the exact final value, e.g. "120 g".
    /// </summary>
    IEnumerator ChangeWeight(float _initialLevel = 0, float _finalLevel = 1, float _time = 1)
    {
        float _t = 0;

        while(_t < _time)
        {
            _t += Time.deltaTime;
            text_weightDisplay.text = (_initialLevel + (_finalLevel - _initialLevel) * (_t / _time)).ToString("F2") + " g";
            yield return null;
        }

        text_weightDisplay.text = _finalLevel.ToString() + " g";
    }

    IEnumerator OnPour()
    {
        parameter.worldSpaceButton[str_buttonPour].Disable();
        // The toggle is locked once pouring starts, so the colours and labels can't change
        // mid-experiment.
        parameter.toggleGroup[str_toggleChoose].interactable = false;
        tw_beakerPour[0].Restart();
        tw_beakerPour[1].Restart();
        // Waits until the 2 s tilt tween reaches 1.5 s, so the stream starts while the beaker is
        // nearly tipped.
        yield return tw_beakerPour[1].WaitForPosition(1.5f);
        ps_pour.Play();
        // The beaker drains from 0.3 to 0 over 1 s, and the flask starts filling to 0.3 half a
        // second later, so the stream leads the rise.
        StartCoroutine(FillFlask(lva_beaker, 0.3f, 0, 1f));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(FillFlask(lva_flask, 0, 0.3f, 1f));
        yield return new WaitForSeconds(0.5f);
        ps_pour.Stop();
        go_labelR1.SetActive(false);

        StopCoroutine(FillFlask(lva_flask, 0, 1, 1));
        StopCoroutine(FillFlask(lva_beaker, 0, 1, 1));

        // The tilt is undone first. After a 1 s wait, the beaker moves back, and the next button
        // appears only once that move completes.
        tw_beakerPour[1].SmoothRewind();
        yield return new WaitForSeconds(1);
        tw_beakerPour[0].SmoothRewind();

        yield return tw_beakerPour[0].WaitForCompletion();

        parameter.worldSpaceButton[str_buttonPlace].Enable();
    }

    IEnumerator OnPlace()
    {
        parameter.worldSpaceButton[str_buttonPlace].Disable();
        // Parenting the tube to the flask makes it ride along with the flask's later weigh and mix
        // tweens.
        tr_testTube.parent = tr_flask;

        // Each tween waits for the one before: over the flask, down into slot 0, then turned to
        // slot 0's angles.
        tw_testTubePlace[0].Restart();
        yield return tw_testTubePlace[0].WaitForCompletion();
        tw_testTubePlace[1].Restart();
        yield return tw_testTubePlace[1].WaitForCompletion();
        tw_testTubePlace[2].Restart();
        yield return tw_testTubePlace[2].WaitForCompletion();
        go_labelR2.SetActive(false);
        tw_cork[0].Restart();
        yield return tw_cork[0].WaitForCompletion();
        tw_cork[1].Restart();
        yield return tw_cork[1].WaitForCompletion();

        parameter.worldSpaceButton[str_buttonWeigh].Enable();
    }

    IEnumerator OnMix()
    {
        // The flask lifts, tilts and then rocks. The tube moves to slot 1 at the same time, and
        // the precipitate particles for the selection start.
        parameter.worldSpaceButton[str_buttonMix].Disable();

        tw_flask[0].Restart();
        yield return tw_flask[0].WaitForCompletion();
        tw_flask[1].Restart();
        yield return tw_flask[1].WaitForCompletion();
        tw_flask[2].Restart();

        tw_testTubeMix[0].Restart();
        tw_testTubeMix[1].Restart();

        if(parameter.toggleGroup[str_toggleChoose].selected == 0)
        {
            ps_bluPrecipitate.Play();
        }

        else
        {
            ps_whitePrecipitate.Play();
        }

        // The colour and fade tweens wait until the rocking ends, so the liquid changes only after
        // the shake.
        yield return tw_flask[2].WaitForCompletion();
        tw_liquidMix[0].Restart();
        tw_liquidMix[1].Restart();
        tw_liquidMix[2].Restart();
        tw_liquidMix[3].Restart();
        tw_liquidMix[4].Restart();
        go_labelRP.SetActive(true);

        // Rewinds run in reverse order: rocking, then tilt, then lift, each waiting for the
        // previous one.
        tw_flask[2].SmoothRewind();
        yield return tw_flask[2].WaitForRewind();

        if(parameter.toggleGroup[str_toggleChoose].selected == 0)
        {
            // Pausing rather than stopping freezes the precipitate particles in place so they stay
            // visible.
            ps_bluPrecipitate.Pause();
        }

        else
        {
            ps_whitePrecipitate.Pause();
        }

        tw_flask[1].SmoothRewind();
        yield return tw_flask[1].WaitForRewind();
        tw_flask[0].SmoothRewind();
        yield return tw_flask[0].WaitForRewind();

        parameter.worldSpaceButton[str_buttonWeigh2].Enable();
    }

    /// <summary>
    /// Both weighings share this routine, and _isMixed selects the tip and which button comes next.
    /// </summary>
    IEnumerator OnWeigh(bool _isMixed = false)
    {
        // Both weigh buttons are disabled because either one may have started this call.
        parameter.worldSpaceButton[str_buttonWeigh].Disable();
        parameter.worldSpaceButton[str_buttonWeigh2].Disable();

        tw_weigh[0].Restart();
        yield return tw_weigh[0].WaitForCompletion();
        tw_weigh[1].Restart();
        yield return tw_weigh[1].WaitForCompletion();

        // Both weighings show the same 0→120 count, so the readings before and after the reaction
        // match.
        StartCoroutine(ChangeWeight(0, 120, 0.3f));

        if(!_isMixed)
            UIManager.ShowTip(1);
        else
            UIManager.ShowTip(2);

        // The reading is held for 5 s before it counts back to 0 and the flask returns.
        yield return new WaitForSeconds(5);

        StartCoroutine(ChangeWeight(120, 0, 0.3f));

        tw_weigh[1].SmoothRewind();
        yield return tw_weigh[1].WaitForRewind();
        tw_weigh[0].SmoothRewind();
        yield return tw_weigh[0].WaitForRewind();

        if(_isMixed)
        {
            parameter.worldSpaceButton[str_buttonReset].Enable();
        }

        else
        {
            parameter.worldSpaceButton[str_buttonMix].Enable();
        }

    }
}
