/*
 * Runs an Archimedes demo in which a stone hangs from a spring balance and is dipped into a chosen
 * fluid. A slider sets the stone's weight in air and its scale, and a toggle group picks the
 * fluid's colours and weight ratio. The dip and raise buttons run coroutines that drive one
 * reusable DOTween tween forward or back, animate the fluid level and update the balance reading.
 * While the stone is dipped, the reading is weightInAir × weightRatio[fluidIndex]; otherwise it is
 * weightInAir.
 */
using UnityEngine;
using DG.Tweening;
using PelmeLix;
using System.Collections;
using System.Collections.Generic;

public class GARNOVO091007_ArchimedesPrinciple : MonoBehaviour
{
    #region Private Variable

    private ParameterData parameter;

    private string str_tabSim = "simulation";

    private string str_buttonDip = "dip";
    private string str_buttonRaise = "raise";
    private string str_stoneWeight = "stoneWeight";
    private string str_fluidToggle = "fluids";

    /// <summary>
    /// This index order must match weightRatio and mat_fluids.
    /// </summary>
    private List<string> str_fluids = new List<string> { "water", "kerosene", "honey" };

    private float weightInAir = 1;
    private int fluidIndex;

    private bool isDipped;

    /// <summary>
    /// Apparent weight in the fluid divided by weight in air, indexed by fluid. For example, a 2 kg
    /// stone reads 1.5 in water, 1.6 in kerosene and 1.26 in honey.
    /// </summary>
    private float[] weightRatio = new float[] { 3f / 4, 4f / 5, 0.63f };

    #endregion

    #region Public Variables

    public Transform tr_balance;
    public Transform tr_stone;
    public SpringBalance scr_springBalance;
    public ParticleSystem ps_waterFX;

    public MeshRenderer mr_fluid;
    public LiquidVolumeAnimator lva_fluid;

    public Material[] mat_fluids;

    #endregion

    #region Tween Variables

    private Tween tw_balanceDip;
    private Tween tw_fluidLevel;

    #endregion

    #region Unity Functions

    private void Start()
    {
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    #endregion

    #region Initial Functions

    private void CreateUI()
    {
        UIManager.AddTab(str_tabSim);

        // Both buttons share the same anchor and offset; the dip and raise coroutines enable only
        // one of them at a time.
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonDip, tr_balance, Vector3.right, null);
        UIManager.AddWorldSpaceButton(str_tabSim, str_buttonRaise, tr_balance, Vector3.right, null);
        UIManager.AddSlider(str_tabSim, str_stoneWeight, "Kg", 0.5f, 2f, 1f);
        UIManager.AddToggleGroup(str_tabSim, str_fluidToggle, str_fluids);

        parameter = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_buttonRaise].Disable();

        // Created once here; OnDip replays it with Restart and OnRaise reverses it with
        // SmoothRewind.
        tw_balanceDip = tr_balance.DOLocalMoveY(1.4f, 1f);

        scr_springBalance.SetWeight(weightInAir);
    }

    #endregion

    #region UI Functions

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_buttonDip)
        {
            StartCoroutine(OnDip());
        }
        else if (_parameter == str_buttonRaise)
        {
            StartCoroutine(OnRaise());
        }
        else if (_parameter == str_stoneWeight)
        {
            weightInAir = parameter.slider[str_stoneWeight].value;
            // Scale grows linearly with weight: 0.5 kg gives about 0.77, 1 kg about 0.93 and 2 kg
            // about 1.27.
            tr_stone.localScale = (0.6f + weightInAir / 3) * Vector3.one;

            if (isDipped)
            {
                scr_springBalance.SetWeight(weightInAir * weightRatio[fluidIndex]);

                StopCoroutine(ChangeFluidLevel(0, 1, 0.5f));
                float _initialFluidLevel = lva_fluid.level;
                // Moves from the current level to 0.45 + w/4 over 0.1 s, so 1 kg gives a target
                // level of 0.7.
                StartCoroutine(ChangeFluidLevel(_initialFluidLevel, 0.45f + weightInAir / 4, 0.1f));
            }
            else
            {
                scr_springBalance.SetWeight(weightInAir);
            }
        }
        else if (_parameter == str_fluidToggle)
        {
            FluidToggle();
        }
    }

    #endregion

    #region Functions

    private void FluidToggle()
    {
        fluidIndex = parameter.toggleGroup[str_fluidToggle].selected;
        mr_fluid.material.SetColor("_Color", mat_fluids[fluidIndex].GetColor("_Color"));
        mr_fluid.material.SetColor("_SColor", mat_fluids[fluidIndex].GetColor("_SColor"));

        if (isDipped)
        {
            scr_springBalance.SetWeight(weightInAir * weightRatio[fluidIndex]);
        }
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Interpolates the level linearly once per frame using the ratio _t/_time.
    /// </summary>
    private IEnumerator ChangeFluidLevel(float _initialLevel = 0, float _finalLevel = 1, float _time = .5f)
    {
        float _t = 0;

        while (_t < _time)
        {
            _t += Time.deltaTime;

            lva_fluid.level = _initialLevel + (_finalLevel - _initialLevel) * (_t / _time);

            yield return null;
        }
    }

    private IEnumerator OnDip(float _time = 1)
    {
        parameter.worldSpaceButton[str_buttonDip].Disable();
        tw_balanceDip.Restart();
        // Holds until the tween reaches 0.7 s, so the fluid rises as the stone enters it.
        yield return tw_balanceDip.WaitForPosition(.7f * _time);

        StopCoroutine(ChangeFluidLevel(0, 1, 0.5f));
        StartCoroutine(ChangeFluidLevel(.45f, 0.45f + weightInAir / 4, 0.5f));

        ps_waterFX.Play();
        isDipped = true;
        scr_springBalance.SetWeight(weightInAir * weightRatio[fluidIndex]);

        yield return new WaitForSeconds(1);
        ps_waterFX.Stop();

        // The Raise button becomes available between the two tips, which appear one second apart.
        UIManager.ShowTip(1);

        parameter.worldSpaceButton[str_buttonRaise].Enable();

        yield return new WaitForSeconds(1);
        UIManager.ShowTip(2);
    }

    private IEnumerator OnRaise(float _time = 1)
    {
        parameter.worldSpaceButton[str_buttonRaise].Disable();
        tw_balanceDip.SmoothRewind();
        yield return new WaitForSeconds(_time * 0.5f);

        StopCoroutine(ChangeFluidLevel(0, 1, 0.5f));
        // Lowers the level from 0.4 + w/4 to 0.4; for 1 kg that is 0.65 down to 0.4.
        StartCoroutine(ChangeFluidLevel(.4f + weightInAir / 4, 0.4f, 0.5f));

        ps_waterFX.Play();
        isDipped = false;
        scr_springBalance.SetWeight(weightInAir);

        yield return new WaitForSeconds(1);
        ps_waterFX.Stop();

        parameter.worldSpaceButton[str_buttonDip].Enable();
    }

    #endregion
}
