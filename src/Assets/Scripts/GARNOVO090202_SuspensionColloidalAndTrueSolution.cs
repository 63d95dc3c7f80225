/*
 * Runs a three-tab lab scene that compares a true solution, a suspension and a colloidal solution.
 * On each tab a chosen sample is mixed into water, a torch is shone through the mix, and the mix
 * is filtered. Start finds child objects by fixed hierarchy indices, registers each tab's toggle
 * group and world-space buttons with UIManager, then subscribes to its events. On each tab, every
 * step hides its own button, and its coroutine shows the next step's button. Every step reads the
 * shared currentTab and currentSolutionId, which OnSampleChange applies to colors, particle
 * systems and residue objects.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using PelmeLix;
using Random = System.Random;

public class GARNOVO090202_SuspensionColloidalAndTrueSolution : MonoBehaviour
{
    [Header("Setups")]
    [SerializeField] private Transform tr_filterSetup;
    [SerializeField] private Transform tr_mixingBeakerSetup;
    [SerializeField] private Transform tr_watchGlass;
    [SerializeField] private Transform tr_torchSetup;
    [SerializeField] private Transform tr_glassRod;

    /// <summary>
    /// Every key array is indexed by tab: entry i belongs to tab i, which OnTabChange derives as
    /// the UI tab number minus one.
    /// </summary>
    private string[] str_tabs =
    {
        "trueSolution",
        "suspension",
        "colloidalSolution"
    };
    private string[] str_mix =
    {
        "mixTab1",
        "mixTab2",
        "mixTab3"
    };
    private string[] str_lightTest =
    {
        "lightTestTab1",
        "lightTestTab2",
        "lightTestTab3"
    };
    private string[] str_filter =
    {
        "filterTab1",
        "filterTab2",
        "filterTab3"
    };
    private string[] str_sample =
    {
        "sampleTab1",
        "sampleTab2",
        "sampleTab3"
    };
    /// <summary>
    /// Two sample names per tab. The selected toggle index (0 or 1) becomes currentSolutionId,
    /// which picks the second index of col_solution and col_salt and the entry of go_sampleLabels.
    /// </summary>
    private List<string>[] str_samples =
    {
        new List<string> { "sugar", "copperSulphate" },
        new List<string> { "chalkPowder", "wheatFlour" },
        new List<string> { "milk", "ink" },
    };
    private string[] str_reset =
    {
        "resetTab1",
        "resetTab2",
        "resetTab3"
    };

    private ParameterData parameterData;

    private ParticleSystem ps_funnelDrop;
    private ParticleSystem ps_funnelWater;
    private ParticleSystem ps_funnelPour;
    /// <summary>
    /// MainModule and EmissionModule are Unity struct handles whose property writes go straight to
    /// their particle system, so they are cached and assigned through.
    /// </summary>
    private ParticleSystem.MainModule psMain_funnelPour;
    private Transform tr_funnelResiduePivot;

    private LiquidVolumeAnimator liquid_filterBeaker;
    private MeshRenderer mr_liquidFilterBeaker;
    private GameObject go_residueFilterLabel;
    private GameObject go_filtrateLabel;

    //mixing beaker
    private Animation anim_mixingBeaker;
    private string str_mixingBeaker = "GARNOVO090202_MixingBeaker";
    private LiquidVolumeAnimator liquid_mixingBeaker;
    private MeshRenderer mr_liquidMixingBeaker;
    private ParticleSystem ps_dispersion;
    private ParticleSystem.MainModule psMain_dispersion;
    private ParticleSystem ps_colloidal;
    private ParticleSystem.EmissionModule psEmission_colloidal;
    /// <summary>
    /// Burst count used whenever the colloidal burst is rebuilt. ChangeColloidaleParticleBurstRate
    /// fades from this value to zero.
    /// </summary>
    private short initialBurstCountOfColloidalParticles = 2;
    private Transform tr_mixingBeakerResiduePivot;
    private MeshRenderer mr_mixingBeakerResidue;
    private ParticleSystem ps_mixingBeakerPouring;
    private ParticleSystem.MainModule psMain_mixingBeakerPouring;
    private Color col_currentSolution;
    /// <summary>
    /// Mixing beaker liquid colors as [tab][sample]. Entry [0][0] is also the water color restored
    /// by ResetMixingBeakerSetup, and the filter beaker liquid takes the selected entry.
    /// </summary>
    private Color[][] col_solution =
    {
        new Color[] {new Color(0.14f, 0.19f, 0.24f, 1f), new Color(0.18f, 0.56f, 0.99f, 1f)},
        new Color[] {new Color(0.53f, 0.53f, 0.53f, 1f), new Color(0.53f, 0.53f, 0.53f, 1f)},
        new Color[] {new Color(0.53f, 0.53f, 0.53f, 1f), new Color(0.0f, 0.27f, 0.59f, 1f)}
    };
    private Vector3 vec_initialMixingBeakerPosition;
    private float initialMixingBeakerLiquidLevel;
    private GameObject go_waterLabel;
    private GameObject go_solutionLabel;
    private GameObject go_residueMixingBeakerLabel;

    //watch glass
    private Animation anim_watchGlass;
    private string str_pourWatchGlass = "GARNOVO090202_PourWatchGlass";
    private Transform tr_liquidwatchGlass;
    private LiquidVolumeAnimator liquid_watchGlass;
    private Transform tr_saltWatchGlass;
    private MeshRenderer mr_liquidWatchGlass;
    private MeshRenderer mr_saltWatchGlass;
    private ParticleSystem ps_saltWatchGlass;
    private ParticleSystem ps_liquidWatchGlass;
    private ParticleSystem ps_watchGlassPour;
    private ParticleSystem.MainModule psMain_watchGlassPour;
    private Color col_currentSample;
    /// <summary>
    /// Sample colors as [tab][sample]. They go to the solid sample mesh on the first two tabs, and
    /// to the liquid sample and dispersion particles on the colloidal tab.
    /// </summary>
    private Color[][] col_salt =
    {
        new Color[] {new Color(1f, 1f, 1f, 1f), new Color(0.13f, 0.71f, 1f, 1f)},
        new Color[] { new Color(1f, 1f, 1f, 1f), new Color(0.77f, 0.77f, 0.77f, 1f) },
        new Color[] { new Color(1f, 1f, 1f, 1f), new Color(0.0f, 0.0f, 1f, 1f)}
    };
    private Vector3 vec_initialWatchGlassPosition;
    private Vector3 vec_initialWatchGlassLiquidPosition;
    private Vector3 vec_initialWatchGlassSaltPosition;
    private float intialWatchGlassLiquidLevel;
    /// <summary>
    /// One label per sample choice. OnSampleChange shows the selected one and hides the other.
    /// </summary>
    private GameObject[] go_sampleLabels = new GameObject[2];

    //torch setup
    private Animation anim_torch;
    private string str_holdTorch = "GARNOVO090202_HoldTorch";
    private Transform tr_lightPath;
    private MeshRenderer mr_lightPathInBeaker;
    private Vector3 vec_initialTorchPosition;

    //glass rod
    private Animator animator_glassRod;
    private int placeGlassRodId;
    private int placeBackGlassRodId;
    /// <summary>
    /// Animator trigger hash, set in GetGlassRodReferences and fired by ResetGlassRod.
    /// </summary>
    private int str_resetGlassRod;

    //values
    int sColorId;
    int colorId;
    /// <summary>
    /// Zero-based tab index used to pick keys and colors. It stays 0 until the first tab change, so
    /// the initial setup uses tab 0.
    /// </summary>
    private short currentTab;
    private short currentSolutionId;
    private Vector3 vec_zero = new Vector3(0, 0, 0);
    private Vector3 vec_one = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// Cached and reused for every one-second wait instead of allocating a new yield object each
    /// time.
    /// </summary>
    private WaitForSeconds wfs_one = new WaitForSeconds(1f);

    #region UNITY CALLS

    /// <summary>
    /// Order matters. References and parameterData must exist before SetInitialParameters hides
    /// buttons and applies the sample, and the events are subscribed last.
    /// </summary>
    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        // Stops pending coroutines and Invokes, and detaches from UIManager's static events so
        // they no longer call into this destroyed component.
        StopAllCoroutines();
        CancelInvoke();
        UnsubscribeEvents();
    }

    #endregion

    #region GET REFERENCES

    // Stores all the references of objects needed during runtime.
    private void GetReferences()
    {
        // Property IDs are resolved once. Both liquid color helpers write both properties, so the
        // two color slots of the material stay equal.
        sColorId = Shader.PropertyToID("_SColor");
        colorId = Shader.PropertyToID("_Color");

        GetFilterSetupReferences();
        GetMixingBeakerReferences();
        GetWatchGlassReferences();
        GetTorchReferences();
        GetGlassRodReferences();
    }

    private void GetFilterSetupReferences()
    {
        // Child 0 of the filter setup holds the funnel parts (drops, water stream, residue pivot,
        // residue label) and child 1 holds the receiving beaker.
        ps_funnelDrop = tr_filterSetup.GetChild(0).GetChild(1).GetComponent<ParticleSystem>();
        ps_funnelWater = tr_filterSetup.GetChild(0).GetChild(2).GetComponent<ParticleSystem>();
        tr_funnelResiduePivot = tr_filterSetup.GetChild(0).GetChild(3);

        liquid_filterBeaker = tr_filterSetup.GetChild(1).GetChild(1).GetComponent<LiquidVolumeAnimator>();
        mr_liquidFilterBeaker = liquid_filterBeaker.GetComponent<MeshRenderer>();
        go_residueFilterLabel = tr_filterSetup.GetChild(0).GetChild(4).gameObject;
        go_filtrateLabel = tr_filterSetup.GetChild(1).GetChild(2).gameObject;
    }

    private void GetMixingBeakerReferences()
    {
        anim_mixingBeaker = tr_mixingBeakerSetup.GetComponent<Animation>();
        liquid_mixingBeaker = tr_mixingBeakerSetup.GetChild(0).GetChild(1).GetComponent<LiquidVolumeAnimator>();
        mr_liquidMixingBeaker = liquid_mixingBeaker.GetComponent<MeshRenderer>();
        ps_dispersion = tr_mixingBeakerSetup.GetChild(0).GetChild(2).GetComponent<ParticleSystem>();
        psMain_dispersion = ps_dispersion.main;
        ps_colloidal = tr_mixingBeakerSetup.GetChild(0).GetChild(3).GetComponent<ParticleSystem>();
        psEmission_colloidal = ps_colloidal.emission;
        tr_mixingBeakerResiduePivot = tr_mixingBeakerSetup.GetChild(0).GetChild(4);
        mr_mixingBeakerResidue = tr_mixingBeakerResiduePivot.GetChild(0).GetComponent<MeshRenderer>();
        ps_mixingBeakerPouring = tr_mixingBeakerSetup.GetChild(0).GetChild(5).GetComponent<ParticleSystem>();
        psMain_mixingBeakerPouring = ps_mixingBeakerPouring.main;

        go_waterLabel = tr_mixingBeakerSetup.GetChild(1).gameObject;
        go_solutionLabel = tr_mixingBeakerSetup.GetChild(2).gameObject;
        go_residueMixingBeakerLabel = tr_mixingBeakerSetup.GetChild(3).gameObject;

        // The starting position and liquid level are captured so ResetMixingBeakerSetup can
        // restore them after the pour animation and level change.
        vec_initialMixingBeakerPosition = tr_mixingBeakerSetup.position;
        initialMixingBeakerLiquidLevel = liquid_mixingBeaker.level;
    }

    private void GetWatchGlassReferences()
    {
        anim_watchGlass = tr_watchGlass.GetComponent<Animation>();
        tr_liquidwatchGlass = tr_watchGlass.GetChild(1);
        liquid_watchGlass = tr_liquidwatchGlass.GetComponent<LiquidVolumeAnimator>();
        mr_liquidWatchGlass = tr_liquidwatchGlass.GetComponent<MeshRenderer>();
        tr_saltWatchGlass = tr_watchGlass.GetChild(2);
        mr_saltWatchGlass = tr_saltWatchGlass.GetComponent<MeshRenderer>();
        ps_liquidWatchGlass = tr_watchGlass.GetChild(3).GetComponent<ParticleSystem>();
        ps_saltWatchGlass = tr_watchGlass.GetChild(4).GetComponent<ParticleSystem>();

        go_sampleLabels[0] = tr_watchGlass.GetChild(5).gameObject;
        go_sampleLabels[1] = tr_watchGlass.GetChild(6).gameObject;

        // Captured before any animation runs, so ResetWatchGlass can return the glass, its liquid
        // and its solid sample to the starting pose.
        vec_initialWatchGlassPosition = tr_watchGlass.position;
        intialWatchGlassLiquidLevel = liquid_watchGlass.level;
        vec_initialWatchGlassLiquidPosition = tr_liquidwatchGlass.localPosition;
        vec_initialWatchGlassSaltPosition = tr_saltWatchGlass.localPosition;

    }

    private void GetTorchReferences()
    {
        anim_torch = tr_torchSetup.GetComponent<Animation>();
        tr_lightPath = tr_torchSetup.GetChild(1);
        mr_lightPathInBeaker = tr_lightPath.GetChild(1).GetComponent<MeshRenderer>();

        vec_initialTorchPosition = tr_torchSetup.position;
    }

    private void GetGlassRodReferences()
    {
        animator_glassRod = tr_glassRod.GetComponent<Animator>();
        placeGlassRodId = Animator.StringToHash("PlaceGlassRod");
        placeBackGlassRodId = Animator.StringToHash("PlaceBackGlassRod");
        str_resetGlassRod = Animator.StringToHash("ResetGlassRod");
    }

    #endregion

    #region CREATE UI

    // Modifies UI canvases.
    private void CreateUI()
    {
        // Registers one toggle group and the same four buttons under each of the three tabs. The
        // reset button shares the filter button's anchor and offset, which works because filter is
        // hidden before reset is shown.
        for (int i = 0; i < 3; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            UIManager.AddToggleGroup(str_tabs[i], str_sample[i], str_samples[i]);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_mix[i], tr_watchGlass, new Vector3(-0.3f, 1f, 0), null, null);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_lightTest[i], tr_torchSetup, new Vector3(0, 0.75f, 0), null, null);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_filter[i], tr_filterSetup, new Vector3(0.75f, 0.75f, 0), null, null);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_reset[i], tr_filterSetup, new Vector3(0.75f, 0.75f, 0), null, null);

            // parameterData holds the toggle groups and button handles that are looked up by key
            // elsewhere. It is fetched after the entries are added.
            parameterData = UIManager.GetParameterData();
        }
    }

    #endregion

    #region RESET FUNCTIONS

    // Sets scene components to their initial positions if required.
    private void SetInitialParameters()
    {
        // Only the mix buttons stay visible at start, matching the first step of each tab.
        for (int i = 0; i < 3; i++)
        {
            HideButton(str_lightTest[i]);
            HideButton(str_filter[i]);
            HideButton(str_reset[i]);
        }

        ResetLabels();

        // Applies tab 0's default toggle selection to labels, colors and particle systems.
        OnSampleChange();
    }

    #endregion

    #region EVENT SUBSCRIPTIONS

    // Subscribes functions to different events.
    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    // Unsubscribes function to different events to prevent memory leakage.
    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    #endregion

    #region ON TOGGLE CHANGE

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // UI tab 4 is ignored and the scene is left as it is. Tabs 1 to 3 map to currentTab 0 to
        // 2; for example, tab 3 gives 2, the colloidal tab.
        if (_currentTab == 4)
            return;

        currentTab = (short)(_currentTab - 1);
        Reset();
    }

    private void Reset()
    {
        // Coroutines and Invokes are stopped first. Otherwise a running pour or a pending
        // ShowSuspensionIfValid would keep changing objects after they have been restored.
        StopAllCoroutines();
        CancelInvoke();
        ResetLabels();
        ResetUI();
        ResetFilterSetup();
        ResetMixingBeakerSetup();
        ResetWatchGlass();
        ResetTorchSetup();
        ResetGlassRod();
        // Runs last, so the new selection is applied after the setups are restored. For example,
        // the mixing beaker goes back to water color, and then the filter beaker is tinted for the
        // selection.
        OnSampleChange();
    }

    private void ResetLabels()
    {
        go_solutionLabel.SetActive(false);
        go_residueMixingBeakerLabel.SetActive(false);
        go_waterLabel.SetActive(true);
        go_filtrateLabel.SetActive(false);
        go_residueFilterLabel.SetActive(false);
    }

    private void ResetUI()
    {
        // Only the current tab's controls are touched. The other tabs' buttons keep whatever state
        // they had.
        parameterData.toggleGroup[str_sample[currentTab]].interactable = true;
        HideButton(str_lightTest[currentTab]);
        HideButton(str_filter[currentTab]);
        HideButton(str_reset[currentTab]);
        ShowButton(str_mix[currentTab]);
    }

    private void ResetFilterSetup()
    {
        // ps_funnelPour is whichever funnel system the previous OnSampleChange chose. It is
        // stopped here before OnSampleChange may swap it.
        ps_funnelPour.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        liquid_filterBeaker.level = 0;
    }

    private void ResetMixingBeakerSetup()
    {
        anim_mixingBeaker.Stop();
        tr_mixingBeakerSetup.position = vec_initialMixingBeakerPosition;
        tr_mixingBeakerSetup.eulerAngles = vec_zero;
        liquid_mixingBeaker.level = initialMixingBeakerLiquidLevel;
        SetLiquidMaterialColor(mr_liquidMixingBeaker, col_solution[0][0]);
        ps_dispersion.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        ps_colloidal.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        // Restores the colloidal burst to its initial count, since
        // ChangeColloidaleParticleBurstRate lowers it to zero on the suspension tab.
        psEmission_colloidal.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0, initialBurstCountOfColloidalParticles, initialBurstCountOfColloidalParticles, 2, 0.01f) });
        ps_mixingBeakerPouring.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    private void ResetWatchGlass()
    {
        anim_watchGlass.Stop();
        tr_watchGlass.position = vec_initialWatchGlassPosition;
        tr_watchGlass.eulerAngles = vec_zero;
        tr_liquidwatchGlass.localPosition = vec_initialWatchGlassLiquidPosition;
        liquid_watchGlass.level = intialWatchGlassLiquidLevel;
        tr_saltWatchGlass.localPosition = vec_initialWatchGlassSaltPosition;
        tr_saltWatchGlass.localScale = vec_one;
        ps_liquidWatchGlass.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        ps_saltWatchGlass.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    private void ResetTorchSetup()
    {
        anim_torch.Stop();
        tr_torchSetup.position = vec_initialTorchPosition;
        tr_torchSetup.eulerAngles = vec_zero;
        // Restores the alpha of the beam segment inside the beaker, which ShowSuspensionIfValid
        // fades to zero on the suspension tab.
        mr_lightPathInBeaker.material.color = new Color(1, 1, 1, 0.2f);
        LightPathOff();
    }

    private void ResetGlassRod()
    {
        animator_glassRod.SetTrigger(str_resetGlassRod);
    }

    private void OnSampleChange()
    {
        // selected is 0 or 1 for the tab's two samples, and 1 - currentSolutionId picks the other
        // label. For example, selecting ink (1) hides label 0 and shows label 1.
        currentSolutionId = (short)parameterData.toggleGroup[str_sample[currentTab]].selected;
        go_sampleLabels[1 - currentSolutionId].SetActive(false);
        go_sampleLabels[currentSolutionId].SetActive(true);
        col_currentSample = col_salt[currentTab][currentSolutionId];
        col_currentSolution = col_solution[currentTab][currentSolutionId];
        // The first two tabs pour a solid from the watch glass and the colloidal tab pours a
        // liquid. ps_watchGlassPour is pointed at the matching system for
        // PourWatchGlassToMixingBeaker.
        if (currentTab != 2)
        {
            tr_liquidwatchGlass.gameObject.SetActive(false);
            mr_saltWatchGlass.material.color = col_currentSample;
            tr_saltWatchGlass.gameObject.SetActive(true);
            ps_watchGlassPour = ps_saltWatchGlass;
        }
        else
        {
            tr_saltWatchGlass.gameObject.SetActive(false);
            SetLiquidMaterialColor(mr_liquidWatchGlass, col_currentSample);
            tr_liquidwatchGlass.gameObject.SetActive(true);
            ps_watchGlassPour = ps_liquidWatchGlass;
            psMain_dispersion.startColor = col_currentSample;
        }

        // The main module is fetched again because ps_watchGlassPour may have just changed.
        psMain_watchGlassPour = ps_watchGlassPour.main;
        psMain_watchGlassPour.startColor = col_currentSample;

        // Collapses the mixing beaker residue and moves it back to its rest position, undoing the
        // scaling during mixing and the slide during pouring.
        tr_mixingBeakerResiduePivot.localScale = new Vector3(0f, 0f, 0f);
        tr_mixingBeakerResiduePivot.localPosition = new Vector3(-0.019f, -0.346f, 0f);

        // rColor tints the stream poured from the mixing beaker and the funnel output. It is light
        // blue on tab 0 and white on tab 1. On tab 2 it is white for the first sample and blue for
        // the second.
        Color rColor;
        if (currentTab == 0)
        {
            rColor = new Color(0.62f, 0.89f, 1f, 0.39f);
        }
        else if (currentTab == 1)
        {
            rColor = new Color(1, 1, 1, 0.39f);
        }
        else
        {
            if (currentSolutionId == 0)
                rColor = new Color(1, 1, 1, 0.6f);
            else
                rColor = new Color(0, 0.58f, 0.82f, 0.39f);
        }

        psMain_mixingBeakerPouring.startColor = rColor;

        tr_funnelResiduePivot.localScale = new Vector3(0f, 0f, 0f);
        // Residue exists only on the suspension tab, which also uses the funnel's drops. The other
        // tabs use the continuous water stream.
        if (currentTab == 1)
        {
            tr_mixingBeakerResiduePivot.gameObject.SetActive(true);
            tr_funnelResiduePivot.gameObject.SetActive(true);
            ps_funnelPour = ps_funnelDrop;
        }
        else
        {
            tr_mixingBeakerResiduePivot.gameObject.SetActive(false);
            tr_funnelResiduePivot.gameObject.SetActive(false);
            ps_funnelPour = ps_funnelWater;
        }

        psMain_funnelPour = ps_funnelPour.main;
        psMain_funnelPour.startColor = rColor;

        SetLiquidMaterialColor(mr_liquidFilterBeaker, col_currentSolution);
    }

    /// <summary>
    /// Writes the same color into both shader slots of the renderer's material.
    /// </summary>
    private void SetLiquidMaterialColor(MeshRenderer _mr, Color _color)
    {
        _mr.material.SetColor(sColorId, _color);
        _mr.material.SetColor(colorId, _color);
    }

    // Handles behaviour of all aprameters
    private void OnParameterChange(string _parameter)
    {
        // Only the current tab's keys are matched, so a key from another tab falls through every
        // branch and does nothing.
        if (_parameter == str_mix[currentTab])
        {
            OnMix();
        }
        else if (_parameter == str_lightTest[currentTab])
        {
            OnLightTest();
        }
        else if (_parameter == str_filter[currentTab])
        {
            OnFilter();
        }
        else if (_parameter == str_sample[currentTab])
        {
            OnSampleChange();
        }
        else if (_parameter == str_reset[currentTab])
        {
            Reset();
        }
    }

    private void OnMix()
    {
        // Locks the sample choice while mixing runs. ResetUI unlocks it again.
        parameterData.toggleGroup[str_sample[currentTab]].interactable = false;
        HideButton(str_mix[currentTab]);
        StartCoroutine("PourWatchGlassToMixingBeaker");
    }

    /// <summary>
    /// Timeline from the start: the glass animation at 0 s, the pour and sample behaviour at 1 s,
    /// the pour stops at 2 s, the rod is placed at 3 s, and it is returned with tip 1 at 8 s. At 9
    /// s the light test button appears and ShowSuspensionIfValid is scheduled for 16 s.
    /// </summary>
    private IEnumerator PourWatchGlassToMixingBeaker()
    {
        anim_watchGlass.Play();
        yield return wfs_one;
        ps_watchGlassPour.Play();
        // Runs alongside this coroutine, so the color change or residue animation continues while
        // the glass rod steps proceed.
        StartCoroutine("HandleSampleBehaviour");
        yield return wfs_one;
        ps_watchGlassPour.Stop();
        go_sampleLabels[currentSolutionId].SetActive(false);
        yield return wfs_one;
        animator_glassRod.SetTrigger(placeGlassRodId);
        yield return new WaitForSeconds(5f);
        animator_glassRod.SetTrigger(placeBackGlassRodId);
        UIManager.ShowTip(1);
        yield return wfs_one;
        Invoke("ShowSuspensionIfValid", 7f);
        ShowButton(str_lightTest[currentTab]);
    }

    private IEnumerator HandleSampleBehaviour()
    {
        // Tab 0 waits 1 s, then fades the beaker color over 10 s. Tab 1 grows the residue, then
        // shrinks it while the color fades over 5 s. Tab 2 plays the dispersion particles for 1 s
        // during a 5 s fade.
        if (currentTab == 0)
        {
            yield return wfs_one;
            StartCoroutine(ChangeLiquidMaterialColor(mr_liquidMixingBeaker, col_currentSolution, 10));
        }
        else if (currentTab == 1)
        {
            yield return new WaitForSeconds(0.2f);
            tr_mixingBeakerResiduePivot.ScaleObject(new Vector3(0.5f, 2.5f, 0.5f), 1);
            yield return new WaitForSeconds(3.5f);
            tr_mixingBeakerResiduePivot.ScaleObject(new Vector3(0f, 0f, 0f), 8);
            StartCoroutine(ChangeLiquidMaterialColor(mr_liquidMixingBeaker, col_currentSolution, 5));
        }
        else
        {
            yield return new WaitForSeconds(0.4f);
            ps_dispersion.Play();
            StartCoroutine(ChangeLiquidMaterialColor(mr_liquidMixingBeaker, col_currentSolution, 5));
            yield return new WaitForSeconds(1);
            ps_dispersion.Stop();
        }
        go_waterLabel.SetActive(false);
        go_solutionLabel.SetActive(true);
    }

    private IEnumerator ChangeLiquidMaterialColor(MeshRenderer _mr, Color _finalColor, float _timeToChange)
    {
        // Starts from the current sColor value, so a fade that begins mid-change continues from
        // the color being shown.
        Color _startColor = _mr.material.GetColor(sColorId);
        float _t = 0;
        // _t grows by deltaTime / _timeToChange each frame, so it passes 1 after about
        // _timeToChange seconds. For 10 s at 60 frames per second, each frame adds about 0.0017.
        // Color.Lerp clamps _t, so the last frame lands on _finalColor.
        while (_t < 1)
        {
            _t += Time.deltaTime / _timeToChange;
            Color _tempColor = Color.Lerp(_startColor, _finalColor, _t);
            _mr.material.SetColor(sColorId, _tempColor);
            _mr.material.SetColor(colorId, _tempColor);
            yield return null;
        }
    }

    private void ShowSuspensionIfValid()
    {
        // Only the suspension tab reacts. The residue settles, the beam segment inside the beaker
        // fades out and the colloidal particles thin to none, and the residue label appears 5 s
        // later.
        if (currentTab == 1)
        {
            tr_mixingBeakerResiduePivot.ScaleObject(new Vector3(1, 0.5f, 1), 10);
            mr_lightPathInBeaker.material.ChangeMaterialAlpha(0, 10, true);
            StartCoroutine("ChangeColloidaleParticleBurstRate", 10);
            Invoke("ShowResidueMixingBeakerLabel", 5);
        }
    }

    private IEnumerator ChangeColloidaleParticleBurstRate(float _timeToChange)
    {
        // Always starts from the initial count, not from the burst currently set.
        ParticleSystem.Burst[] _bursts = new ParticleSystem.Burst[] { new ParticleSystem.Burst(0, initialBurstCountOfColloidalParticles, initialBurstCountOfColloidalParticles, 2, 0.01f) };
        short _startBurst = initialBurstCountOfColloidalParticles;

        float _t = 0;
        while (_t < 1)
        {
            _t += Time.deltaTime / _timeToChange;
            // The lerped count is truncated by the short cast. Starting from 2, it drops to 1 on
            // the first frame where _t > 0, and to 0 once _t passes 0.5, about 5 s into a 10 s
            // change.
            float _burstCount = Mathf.Lerp(_startBurst, 0, _t);
            _bursts[0].minCount = (short)_burstCount;
            _bursts[0].maxCount = (short)_burstCount;
            // SetBursts is called every frame so the edited count reaches the particle system.
            psEmission_colloidal.SetBursts(_bursts);
            yield return null;
        }
    }

    private void ShowResidueMixingBeakerLabel()
    {
        go_residueMixingBeakerLabel.SetActive(true);
    }

    private void OnLightTest()
    {
        HideButton(str_lightTest[currentTab]);
        StartCoroutine("HoldTorchAndTest");
    }

    private IEnumerator HoldTorchAndTest()
    {
        // The beam appears one second after the torch starts moving, and the filter button appears
        // one second after that.
        anim_torch.PlayAnimation(str_holdTorch);
        yield return wfs_one;
        LightPathOn();
        yield return wfs_one;
        ShowButton(str_filter[currentTab]);
    }

    private void LightPathOn()
    {
        tr_lightPath.GetChild(0).gameObject.SetActive(true);
        tr_lightPath.GetChild(2).gameObject.SetActive(true);
        // The beam segment inside the beaker and the colloidal particles are shown only on tabs 1
        // and 2. On tab 0 only children 0 and 2 of the light path appear.
        if (currentTab == 1 || currentTab == 2)
        {
            tr_lightPath.GetChild(1).gameObject.SetActive(true);
            ps_colloidal.Play();
        }

        UIManager.ShowTip(2);
    }

    private void OnFilter()
    {
        HideButton(str_filter[currentTab]);
        PlaceBackTorch();
        StartCoroutine("PourMixingBeakerToFilterPaper");
    }

    private void PlaceBackTorch()
    {
        LightPathOff();
        anim_torch.PlayAnimationInReverse(str_holdTorch, -1);
    }

    private void LightPathOff()
    {
        tr_lightPath.GetChild(0).gameObject.SetActive(false);
        tr_lightPath.GetChild(1).gameObject.SetActive(false);
        tr_lightPath.GetChild(2).gameObject.SetActive(false);
        // Clears the colloidal particles so the next light test starts with none.
        ps_colloidal.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    private IEnumerator PourMixingBeakerToFilterPaper()
    {
        anim_mixingBeaker.PlayAnimation(str_mixingBeaker);
        // After 0.835 s the tilt animation is slowed to 0.025 speed, so it barely advances while
        // the liquid drains.
        yield return new WaitForSeconds(0.835f);
        anim_mixingBeaker.SetAnimationSpeed(str_mixingBeaker, 0.025f);

        // Changing water level of button reaker 
        Coroutine _liquidLevelChangeCoroutine = liquid_mixingBeaker.ChangeLiquidLevel(0, 20);

        // Changing size of residuew
        if (currentTab == 1)
        {
            tr_mixingBeakerResiduePivot.ScaleObject(new Vector3(0f, 0f, 0f), 15);
            tr_mixingBeakerResiduePivot.LerpLocalPosition(new Vector3(-0.20f, -0.346f, 0), 15, Ease.Linear);
        }

        // Adding funnel and drops
        ps_mixingBeakerPouring.Play();
        // Runs in parallel and outlives this coroutine. That coroutine, not this one, shows the
        // reset button.
        StartCoroutine("IncreaseLiquidInFilterBeakerWithDrops");
        yield return new WaitForSeconds(18);
        // After 18 s the level change is cancelled and the level is forced to 0, so the beaker
        // ends empty whether or not the change had finished.
        _liquidLevelChangeCoroutine.CancelExecution();
        ps_mixingBeakerPouring.Stop();
        go_solutionLabel.SetActive(false);
        liquid_mixingBeaker.level = 0;
        anim_mixingBeaker.PlayAnimationInReverse(str_mixingBeaker, -1);
        go_filtrateLabel.SetActive(true);
    }

    private IEnumerator IncreaseLiquidInFilterBeakerWithDrops()
    {
        if (currentTab == 1)
        {
            // Residue grows in the funnel, and after 5 s the residue label moves from the mixing
            // beaker to the filter.
            tr_funnelResiduePivot.ScaleObject(new Vector3(0.75f, 0.75f, 0.75f), 20);
            yield return new WaitForSeconds(5);
            go_residueMixingBeakerLabel.SetActive(false);
            go_residueFilterLabel.SetActive(true);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        ps_funnelPour.Play();

        if (currentTab == 1)
        {
            // The level rises in steps of 0.014 every 0.5 s from 0.2 s until it is cancelled about
            // 20.2 s later. That is roughly 40 steps, for a level of about 0.56.
            InvokeRepeating("IncrementLiquidLevelInFilterBeaker", 0.2f, 0.5f);
            yield return new WaitForSeconds(20);
        }
        else
        {
            yield return new WaitForSeconds(1);
            liquid_filterBeaker.ChangeLiquidLevel(0.6f, 18);
            yield return new WaitForSeconds(17);
        }

        ps_funnelPour.Stop();
        UIManager.ShowTip(3);
        yield return new WaitForSeconds(0.2f);

        // Cancelled only after the final 0.2 s wait, which ends the stepped rise. No other tab
        // starts this Invoke.
        CancelInvoke("IncrementLiquidLevelInFilterBeaker");
        // The reset button appears last: about 25.2 s after filtering starts on the suspension tab
        // and 18.7 s on the other tabs.
        ShowButton(str_reset[currentTab]);
    }

    private void IncrementLiquidLevelInFilterBeaker()
    {
        liquid_filterBeaker.level += 0.014f;
    }

    #endregion

    #region UTILITIES

    private void ShowButton(string _buttonKey)
    {
        // Keys come from the per-tab key arrays registered in CreateUI.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    #endregion
}
