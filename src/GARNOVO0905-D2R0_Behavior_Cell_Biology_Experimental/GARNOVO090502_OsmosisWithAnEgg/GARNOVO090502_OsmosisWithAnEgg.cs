/*
 * Runs a two-step egg osmosis demonstration with DOTween animations and three world-space buttons.
 * Start builds the buttons, builds the tweens once, and subscribes to UI parameter changes. Button
 * presses then start RemoveShell or Immerse as coroutines, or reload the scene for reset.
 * RemoveShell lowers both eggs into the acid beaker and plays the shell-dissolving tweens. Immerse
 * lifts the eggs out, slides the beakers and lowers the eggs into water and salt, where one grows
 * and one shrinks. The buttons keep the order: immerse is enabled only when RemoveShell ends, and
 * reset only when Immerse ends.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using PelmeLix;

public class GARNOVO090502_OsmosisWithAnEgg : MonoBehaviour
{
    #region VARIABLES

    private ParameterData parameter;

    public MeshRenderer mr_eggH2O, mr_eggSalt;
    public MeshRenderer mr_yolkH2O, mr_yolkSalt;

    public Material mat_eggEroded;

    public Transform tr_eggH2OTarget, tr_eggSaltTarget;
    public Transform tr_beakerAcid, tr_beakerH2O, tr_beakerSalt;

    public LiquidVolumeAnimator lva_acid, lva_H2O, lva_salt;

    public ParticleSystem ps_bubblesH2O, ps_bubblesSalt;


    /// <summary>
    /// Tab and button keys are used both to create the UI and to match presses in
    /// OnParameterChange, so they must stay identical.
    /// </summary>
    private string str_tabSim = "simulation";

    private string str_removeShell = "removeShell", str_immerse = "immerse", str_reset = "reset";

    private Tween
        tw_shellH2O,
        tw_shellSalt,
        tw_yolkH2O,
        tw_yolkSalt,
        tw_beakerAcid,
        tw_beakerH2O,
        tw_beakerSalt;

    /// <summary>
    /// Per-egg tween slots by step: 0 lifts, 1 carries to above the target at height 1.5, 2 lowers
    /// onto the target, 4 lowers to .2, 5 sinks during erosion, 6 scales, and 8 lifts again. Salt
    /// slot 7 sinks while the egg shrinks.
    /// </summary>
    private Tween[]
        tw_eggH2O = new Tween[9],
        tw_eggSalt = new Tween[9];

    /// <summary>
    /// Durations in seconds. erodeTime sets both the erosion tweens and the first stopwatch, so
    /// changing it retimes both.
    /// </summary>
    private float
        erodeTime = 40f,
        swellTime = 20f;

    #endregion


    #region UNITY_METHODS

    void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    #endregion


    #region METHODS

    void CreateUI()
    {
        UIManager.AddTab(str_tabSim);
        UIManager.AddWorldSpaceButton(str_tabSim, str_removeShell, tr_beakerAcid, 1.5f * Vector3.up);
        UIManager.AddWorldSpaceButton(str_tabSim, str_immerse, tr_beakerAcid, 1.5f * Vector3.up);
        UIManager.AddWorldSpaceButton(str_tabSim, str_reset, tr_beakerAcid, 1.5f * Vector3.up);

        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Tweens are built here once and replayed later with Restart. Their end positions are read
    /// from the target and beaker transforms now, so moving those objects later does not change
    /// where the eggs go.
    /// </summary>
    void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_immerse].Disable();
        parameter.worldSpaceButton[str_reset].Disable();

        // Giving the eggs the eroded shader and Fade mode lets their colour and the yolk alpha be
        // animated.
        mr_eggH2O.material.shader = mat_eggEroded.shader;
        mr_eggSalt.material.shader = mat_eggEroded.shader;

        Utilities.ChangeRenderMode(mr_eggH2O.material, BlendMode.Fade);
        Utilities.ChangeRenderMode(mr_eggSalt.material, BlendMode.Fade);
        Utilities.ChangeRenderMode(mr_yolkH2O.material, BlendMode.Fade);
        Utilities.ChangeRenderMode(mr_yolkSalt.material, BlendMode.Fade);

        // The yolk starts at alpha 0 and fades to .7 over the erosion, so it shows through as the
        // shell dissolves.
        mr_yolkH2O.material.color = mr_yolkSalt.material.color = new Color32(216, 197, 48, 0);

        tw_eggH2O[0] = mr_eggH2O.transform.parent.DOMoveY(1.5f, .5f);
        tw_eggH2O[1] = mr_eggH2O.transform.parent.DOMove(new Vector3(tr_eggH2OTarget.position.x, 1.5f, tr_eggH2OTarget.position.z), .5f);
        tw_eggH2O[2] = mr_eggH2O.transform.parent.DOMove(tr_eggH2OTarget.position, 1f);

        tw_eggSalt[0] = mr_eggSalt.transform.parent.DOMoveY(1.5f, .5f);
        tw_eggSalt[1] = mr_eggSalt.transform.parent.DOMove(new Vector3(tr_eggSaltTarget.position.x, 1.5f, tr_eggH2OTarget.position.z), .5f);
        tw_eggSalt[2] = mr_eggSalt.transform.parent.DOMove(tr_eggSaltTarget.position, 1f);

        tw_eggH2O[5] = mr_eggH2O.transform.parent.DOMoveY(.65f, erodeTime);
        tw_eggSalt[5] = mr_eggSalt.transform.parent.DOMoveY(.65f, erodeTime);

        tw_shellH2O = mr_eggH2O.material.DOColor(mat_eggEroded.color, erodeTime);
        tw_shellSalt = mr_eggSalt.material.DOColor(mat_eggEroded.color, erodeTime);

        tw_yolkH2O = mr_yolkH2O.material.DOFade(.7f, erodeTime);
        tw_yolkSalt = mr_yolkSalt.material.DOFade(.7f, erodeTime);

        tw_eggSalt[3] = mr_eggSalt.transform.parent.DOMoveX(tr_beakerSalt.position.x, 1f);
        tw_eggH2O[3] = mr_eggH2O.transform.parent.DOMoveX(tr_beakerH2O.position.x, 1f);

        tw_eggSalt[4] = mr_eggSalt.transform.parent.DOMoveY(.2f, 1f);
        tw_eggH2O[4] = mr_eggH2O.transform.parent.DOMoveY(.2f, 1f);

        tw_eggSalt[8] = mr_eggSalt.transform.parent.DOMoveY(1.5f, .5f);
        tw_eggH2O[8] = mr_eggH2O.transform.parent.DOMoveY(1.5f, .5f);

        tw_beakerAcid = tr_beakerAcid.DOMoveZ(2f, 1f);
        tw_beakerH2O = tr_beakerH2O.DOMoveX(1f, 1f);
        tw_beakerSalt = tr_beakerSalt.DOMoveX(-1f, 1f);

        tw_eggH2O[6] = mr_eggH2O.transform.DOScale(1.2f, swellTime);
        tw_eggSalt[6] = mr_eggSalt.transform.DOScale(.8f, swellTime);

        tw_eggSalt[7] = mr_eggSalt.transform.parent.DOMoveY(.6f, swellTime);
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameter)
    {
        // Reset reloads the whole scene instead of rewinding tweens, which also restores the
        // liquid levels and button states.
        if(_parameter == str_removeShell) {

            StartCoroutine(RemoveShell());

        } else if(_parameter == str_immerse) {

            StartCoroutine(Immerse());

        } else if (_parameter == str_reset) {

            Utilities.ReloadScene();

        }
    }

    /// <summary>
    /// Raises or lowers the level linearly with elapsed time. For example, .6 to .7 over .5 s gives
    /// .65 at 0.25 s. On the last frame _t can pass _time, so the level can end slightly beyond
    /// _finalLevel.
    /// </summary>
    IEnumerator FillFluid(LiquidVolumeAnimator lva_fluid, float _initialLevel = 0f, float _finalLevel = 1f, float _time = 1f)
    {
        float _t = 0f;

        while(_t < _time) {
            _t += Time.deltaTime;

            lva_fluid.level = _initialLevel + (_finalLevel - _initialLevel) * (_t / _time);

            yield return null;

        }
    }

    /// <summary>
    /// Disabling the button first stops a second press from starting a parallel run.
    /// </summary>
    IEnumerator RemoveShell()
    {
        parameter.worldSpaceButton[str_removeShell].Disable();

        // remove shell from egg immersed in H2O
        tw_eggH2O[0].Restart(); yield return tw_eggH2O[0].WaitForCompletion();
        tw_eggH2O[1].Restart(); yield return tw_eggH2O[1].WaitForCompletion();
        // WaitForPosition takes elapsed seconds, so .5 on this 1 s tween resumes halfway down. The
        // acid level rises at that point as the egg enters.
        tw_eggH2O[2].Restart(); yield return tw_eggH2O[2].WaitForPosition(.5f);
        StartCoroutine(FillFluid(lva_acid, .6f, .7f, .5f));

        // remove shell from egg immersed in NaCl
        tw_eggSalt[0].Restart(); yield return tw_eggSalt[0].WaitForCompletion();
        tw_eggSalt[1].Restart(); yield return tw_eggSalt[1].WaitForCompletion();
        tw_eggSalt[2].Restart(); yield return tw_eggSalt[2].WaitForPosition(.5f);
        StopCoroutine(FillFluid(lva_acid));
        StartCoroutine(FillFluid(lva_acid, .7f, .8f, .5f));

        // Erosion starts only after the salt egg has fully settled in the acid.
        yield return tw_eggSalt[2].WaitForCompletion();

        UIManager.ShowStopWatch(6 * 12, erodeTime);

        // start the experiment
        tw_shellH2O.Restart();
        tw_yolkH2O.Restart();
        tw_eggH2O[5].Restart();

        tw_shellSalt.Restart();
        tw_yolkSalt.Restart();
        tw_eggSalt[5].Restart();

        // Resumes erodeTime / 3 seconds into the erosion (about 13.3 of 40 s) to switch on the
        // bubble particles.
        yield return tw_yolkSalt.WaitForPosition(erodeTime / 3f);

        ps_bubblesH2O.gameObject.SetActive(true);
        ps_bubblesSalt.gameObject.SetActive(true);

        UIManager.ShowTip(1);
        
        yield return tw_yolkSalt.WaitForCompletion();

        // The immerse step becomes available only once the 40 s erosion tweens have finished.
        parameter.worldSpaceButton[str_immerse].Enable();

    }

    IEnumerator Immerse()
    {
        // Disabling immerse first stops a repeat press from running the sequence twice.
        parameter.worldSpaceButton[str_immerse].Disable();

        // bring up the egg immersed in NaCl
        tw_eggSalt[8].Restart();
        ps_bubblesSalt.gameObject.SetActive(false);
        yield return tw_eggSalt[8].WaitForCompletion();
        // Rewinding step 1 carries the egg back over its starting spot at height 1.5, the same
        // height step 8 just raised it to.
        tw_eggSalt[1].SmoothRewind();
        yield return tw_eggSalt[1].WaitForRewind();

        // bring up the egg immersed in H2O
        tw_eggH2O[8].Restart();
        ps_bubblesH2O.gameObject.SetActive(false);
        yield return tw_eggH2O[8].WaitForCompletion();
        tw_eggH2O[1].SmoothRewind();
        yield return tw_eggH2O[1].WaitForRewind();

        // do the experiment
        tw_beakerAcid.Restart();
        tw_beakerH2O.Restart();
        tw_beakerSalt.Restart();

        // immerse the eggs
        yield return tw_beakerAcid.WaitForCompletion();
        tw_eggSalt[4].Restart();
        tw_eggH2O[4].Restart();
        // Halfway through the 1 s descent, the water and salt levels rise from .6 to .7.
        yield return tw_eggH2O[4].WaitForPosition(.5f);
        StopCoroutine(FillFluid(lva_acid));
        StartCoroutine(FillFluid(lva_H2O, .6f, .7f, .5f));
        StartCoroutine(FillFluid(lva_salt, .6f, .7f, .5f));
        yield return tw_eggH2O[4].WaitForCompletion();

        UIManager.HideStopWatch();
        // The water egg scales to 1.2 while the salt egg scales to .8 and sinks to .6, all over
        // swellTime.
        UIManager.ShowStopWatch(4 * 2, swellTime);
        tw_eggH2O[6].Restart();
        tw_eggSalt[6].Restart();
        tw_eggSalt[7].Restart();

        // Slot 7 shares swellTime with both scale tweens, so waiting on it waits for all three.
        yield return tw_eggSalt[7].WaitForCompletion();

        UIManager.ShowTip(2);
        UIManager.ShowTip(3);

        parameter.worldSpaceButton[str_reset].Enable();


    }

    #endregion

}
