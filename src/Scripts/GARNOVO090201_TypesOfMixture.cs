/*
 * Runs a two-tab mixture demo in which a spoon carries salt from a watch glass into a beaker, a
 * glass rod stirs it, and the beaker liquid changes material. Start collects component references,
 * registers both tabs and their world-space buttons with UIManager, hides every button except
 * addToBeakerA, and then subscribes to the tab and parameter events. A tab change stops any
 * running pour, stores the zero-based tab in currentTab, and resets all objects to that tab's
 * materials and colors. Each button press arrives as a parameter string, hides its own button and
 * starts PourSaltInBeaker, which shows the next button in the sequence when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

using PelmeLix;

public class GARNOVO090201_TypesOfMixture : MonoBehaviour
{
	#region VARIABLES
	//--------------------------------------------

	[Header("Watch glass")]
	[SerializeField] Transform tr_watchGlassSalt;

	[Header("Spoon")]
	[SerializeField] Transform tr_spoon;

	[Header("Glass rod")]
	[SerializeField] Transform tr_glassRod;

	[Header("Beaker")]
	[SerializeField] Transform[] tr_beakerSalts;
	/// <summary>
	/// Indexed by beaker number in step with tr_beakerSalts, where 0 is beaker A and 1 is beaker B.
	/// </summary>
	[SerializeField] MeshRenderer[] mr_beakerLiquids;

	[Header("Materials")]
	[SerializeField] Material[] mat_salts;

	[SerializeField] Material mat_beakerWater;
	/// <summary>
	/// Indexed by the second argument of PourSaltInBeaker: 0 for the A and B1 pours, 1 for B2 and 2
	/// for the heterogeneous pour, so it needs at least three entries.
	/// </summary>
	[SerializeField] Material[] mat_results;
	ParameterData parameterData;

    //--------------------------------------------

    MeshRenderer mr_watchGlassSalt;

    Animation anim_spoon;
    Vector3 vec_initialPositionOfSpoon;
    Quaternion qt_initialRotationOfSpoon;

    Transform tr_spoonSalt;
    MeshRenderer mr_spoonSalt;
    ParticleSystem ps_spoonSalt;
    /// <summary>
    /// The main module is cached here so that ResetSpoon can set the particle start color for each
    /// tab.
    /// </summary>
    ParticleSystem.MainModule psMain_spoonSalt;

    //--------------------------------------------

    Animator animator_glassRod;
    Vector3 vec_initialPositionOfGlassRod;
    Quaternion qt_initialRotationOfGlassRod;

    /// <summary>
    /// Both arrays are indexed by beaker number, and the hashed names must match triggers in the
    /// glass rod's Animator.
    /// </summary>
    int[] animatorId_glassRodToBeaker;
    int[] animatorId_glassRodFromBeaker;
    int animatorId_resetGlassRod;

    /// <summary>
    /// Indexed by currentTab, so each tab gets its own color for the falling salt particles.
    /// </summary>
    Color[] col_saltParticle = new Color[]
    {
        new Color(0.27f, 0.73f, 1f, 1f),
        new Color(0.27f, 0.27f, 0.27f, 1f)
    };

    //--------------------------------------------

    Color col_initialBeakerLiquid;
    Color[] col_results = new Color[]
    {
        new Color(0.27f, 0.73f, 1f, 1f),
        new Color(0f, 0.34f, 0.58f, 1f),
        new Color(0.27f, 0.27f, 0.27f, 1f)
    };

    int shaderId_Color;
    int shaderId_SColor;

    //------------------------------------------

    short currentTab;

    /// <summary>
    /// These keys name the tabs and buttons in CreateUI, and the same strings come back as
    /// parameters in OnParameterChange.
    /// </summary>
    string str_homogeneousMixture = "homogeneousMixture";
    string str_heterogeneousMixture = "heterogeneousMixture";

    string str_addToBeakerA = "addToBeakerA";
    string str_addToBeakerB1 = "addToBeakerB1";
    string str_addToBeakerB2 = "addToBeakerB2";
    string str_addToBeaker = "addToBeaker";

    /// <summary>
    /// Indexed by currentTab, so reset1 belongs to the homogeneous tab and reset2 to the
    /// heterogeneous tab.
    /// </summary>
    string[] str_resets = new string[]
    {
        "reset1",
        "reset2"
    };

    /// <summary>
    /// Names of the spoon Animation clips, indexed by beaker number.
    /// </summary>
    string[] str_pourToBeakers = new string[]
    {
        "GARNOVO090201_PourToBeakerA",
        "GARNOVO090201_PourToBeakerB"
    };
    #endregion

    #region LIFE_CYCLE
    //-------------------------------------------

    void Start()
    {
        // The order matters: CreateUI sets parameterData, which HideButton needs in
        // SetInitialParameters, and GetReferences supplies tr_spoonSalt, which is scaled there.
        GetReferences();
        CreateUI();
        SetInitialParameters();

        SubscribeEvents();
    }

    void GetReferences()
    {
        mr_watchGlassSalt = tr_watchGlassSalt.GetComponent<MeshRenderer>();

        anim_spoon = tr_spoon.GetComponent<Animation>();
        // This relies on the child layout: child 0 holds the spoon salt with its renderer on its
        // own first child, and child 1 carries the particle system.
        tr_spoonSalt = tr_spoon.GetChild(0);
        mr_spoonSalt = tr_spoonSalt.GetChild(0).GetComponent<MeshRenderer>();
        ps_spoonSalt = tr_spoon.GetChild(1).GetComponent<ParticleSystem>();
        psMain_spoonSalt = ps_spoonSalt.main;

        vec_initialPositionOfSpoon = tr_spoon.localPosition;
        qt_initialRotationOfSpoon = tr_spoon.localRotation;

        animator_glassRod = tr_glassRod.GetComponent<Animator>();
        // The rod pose is stored in world space while the spoon pose is stored in local space, and
        // each reset restores them in the same space.
        vec_initialPositionOfGlassRod = tr_glassRod.position;
        qt_initialRotationOfGlassRod = tr_glassRod.rotation;

        animatorId_glassRodToBeaker = new int[] 
        {
            Animator.StringToHash("GoToBeakerA"),
            Animator.StringToHash("GoToBeakerB")
        };
        animatorId_glassRodFromBeaker = new int[]
        {
            Animator.StringToHash("BackFromBeakerA"),
            Animator.StringToHash("BackFromBeakerB")
        };
        animatorId_resetGlassRod = Animator.StringToHash("Reset");

        shaderId_Color = Shader.PropertyToID("_Color");
        shaderId_SColor = Shader.PropertyToID("_SColor");
        col_initialBeakerLiquid = mr_beakerLiquids[0].material.GetColor(shaderId_Color);
    }

    void CreateUI()
    {
        UIManager.AddTab(str_homogeneousMixture);
        // Every button is anchored one unit above the watch glass, so they share one spot and only
        // show/hide decides which one is visible.
        UIManager.AddWorldSpaceButton(str_homogeneousMixture, str_addToBeakerA, tr_watchGlassSalt, new Vector3(0f, 1f, 0f), null, null);
        UIManager.AddWorldSpaceButton(str_homogeneousMixture, str_addToBeakerB1, tr_watchGlassSalt, new Vector3(0f, 1f, 0f), null, null);
        UIManager.AddWorldSpaceButton(str_homogeneousMixture, str_addToBeakerB2, tr_watchGlassSalt, new Vector3(0f, 1f, 0f), null, null);
        UIManager.AddWorldSpaceButton(str_homogeneousMixture, str_resets[0], tr_watchGlassSalt, new Vector3(0f, 1f, 0f), null, null);

        UIManager.AddTab(str_heterogeneousMixture);
        UIManager.AddWorldSpaceButton(str_heterogeneousMixture, str_addToBeaker, tr_watchGlassSalt, new Vector3(0f, 1f, 0f), null, null);
        UIManager.AddWorldSpaceButton(str_heterogeneousMixture, str_resets[1], tr_watchGlassSalt, new Vector3(0f, 1f, 0f), null, null);

        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        HideButton(str_addToBeakerB1);
        HideButton(str_addToBeakerB2);
        HideButton(str_addToBeaker);
        for (int i = 0; i < str_resets.Length; i++) HideButton(str_resets[i]);

        // Salt heaps are hidden by scaling them to zero rather than deactivating them, so the pour
        // can later grow them back with ScaleObject.
        tr_spoonSalt.localScale = new Vector3(0f, 0f, 0f);
        for(int i = 0; i < tr_beakerSalts.Length; i++) tr_beakerSalts[i].localScale = new Vector3(0f, 0f, 0f);
    }

    void SubscribeEvents()
    {
        // Handlers are added to static UIManager events, which is why OnDestroy removes them
        // again.
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Stopping coroutines first keeps an unfinished pour from scaling objects or showing a
        // button after the reset.
        StopCoroutines();
        // The incoming tab number is treated as one-based, so a value of 2 gives currentTab 1, the
        // heterogeneous tab registered second.
        currentTab = (short)(_currentTab - 1);
        Reset();
    }

    void StopCoroutines()
    {
        StopAllCoroutines();
        CancelInvoke();
    }

    void Reset()
    {
        ResetWatchGlass();
        ResetSpoon();
        ResetGlassRod();
        ResetBeakers();

        ResetUI();
    }

    void ResetWatchGlass()
    {
        tr_watchGlassSalt.localScale = new Vector3(1f, 1f, 1f);
        mr_watchGlassSalt.material = mat_salts[currentTab];
    }

    void ResetSpoon()
    {
        anim_spoon.Stop();

        tr_spoon.localPosition = vec_initialPositionOfSpoon;
        tr_spoon.localRotation = qt_initialRotationOfSpoon;

        tr_spoonSalt.localScale = new Vector3(0f, 0f, 0f);
        mr_spoonSalt.material = mat_salts[currentTab];
        // StopEmittingAndClear also removes particles that are already in flight, not just future
        // emission.
        ps_spoonSalt.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        psMain_spoonSalt.startColor = col_saltParticle[currentTab];
    }

    void ResetGlassRod()
    {
        animator_glassRod.SetTrigger(animatorId_resetGlassRod);

        // The pose is also set directly, so the rod is in place straight away after the Reset
        // trigger is set.
        tr_glassRod.position = vec_initialPositionOfGlassRod;
        tr_glassRod.rotation = qt_initialRotationOfGlassRod;
    }

    void ResetBeakers()
    {
        for (int i = 0; i < mr_beakerLiquids.Length; i++) Utilities.SetLiquidMaterialProperties(mr_beakerLiquids[i], mat_beakerWater);

        for (int i = 0; i < tr_beakerSalts.Length; i++)
        {
            tr_beakerSalts[i].localScale = new Vector3(0f, 0f, 0f);
            tr_beakerSalts[i].GetChild(0).GetComponent<MeshRenderer>().material = mat_salts[currentTab];
        }

        // The parent of the second salt heap is shown only on the homogeneous tab, so the
        // heterogeneous tab works with beaker A alone.
        tr_beakerSalts[1].parent.gameObject.SetActive(currentTab == 0);
    }

    void ResetUI()
    {
        HideButton(str_addToBeakerB1);
        HideButton(str_addToBeakerB2);
        for (int i = 0, iMax = str_resets.Length; i < iMax; i++)
        {
            HideButton(str_resets[i]);
        }

        if (currentTab == 0)
        {
            HideButton(str_addToBeaker);
            ShowButton(str_addToBeakerA);
        }
        else
        {
            HideButton(str_addToBeakerA);
            ShowButton(str_addToBeaker);
        }
    }

    void OnParameterChange(string _parameter)
    {
        // Only the reset key of the current tab is matched, so a press on the other tab's reset
        // key does nothing.
        if (_parameter == str_addToBeakerA) OnAddToBeakerA();
        else if (_parameter == str_addToBeakerB1) OnAddToBeakerB1();
        else if (_parameter == str_addToBeakerB2) OnAddToBeakerB2();
        else if (_parameter == str_addToBeaker) OnAddToBeaker();
        else if (_parameter == str_resets[currentTab]) OnReset();
    }
    #endregion

    #region CALLBACKS
    //---------------------------------------------

    void OnAddToBeakerA()
    {
        HideButton(str_addToBeakerA);
        StartCoroutine(PourSaltInBeaker(0, 0));
    }

    IEnumerator PourSaltInBeaker(int _beakerIndex, int _resultMaterialIndex)
    {
        // Timing: the clip starts, the watch glass salt shrinks after 1s, and the remaining wait
        // of 0.66s for A or 1.33s for B lines the particles up with that clip's tip.
        Utilities.PlayAnimation(anim_spoon, str_pourToBeakers[_beakerIndex], 1f);
        yield return new WaitForSeconds(1f);

        // Each pour takes 0.075 per axis from the watch glass salt, so the three pours on tab 0
        // leave it at 0.775.
        yield return Utilities.ScaleObject(tr_watchGlassSalt, tr_watchGlassSalt.localScale - new Vector3(0.075f, 0.075f, 0.075f), 0.2f);

        float _waitTime = _beakerIndex == 0 ? 1.66f : 2.33f;
        yield return new WaitForSeconds(_waitTime - 1f);

        ps_spoonSalt.Play();
        yield return new WaitForSeconds(0.2f);

        // The heap starts growing without waiting, and the particles stop 0.3s into the 0.5s
        // growth before the coroutine waits for the scale to finish.
        var _scaleObject = Utilities.ScaleObject(tr_beakerSalts[_beakerIndex], new Vector3(1f, 1f, 1f), 0.5f);
        yield return new WaitForSeconds(0.3f);
        
        ps_spoonSalt.Stop();
        yield return _scaleObject;

        animator_glassRod.SetTrigger(animatorId_glassRodToBeaker[_beakerIndex]);

        yield return new WaitForSeconds(1f);
        // This shrink is not awaited, so the heap dissolves during the 2s liquid change that
        // follows.
        Utilities.ScaleObject(tr_beakerSalts[_beakerIndex], new Vector3(0f, 0f, 0f), 1f);

        yield return Utilities.ChangeLiqudMaterialProperties(mr_beakerLiquids[_beakerIndex], mat_results[_resultMaterialIndex], 2f);

        animator_glassRod.SetTrigger(animatorId_glassRodFromBeaker[_beakerIndex]);

        yield return new WaitForSeconds(1f);
        // On the heterogeneous tab the salt spreads into a flat 3 by 0.3 by 3 layer while the
        // liquid fades back to the water material over 4s.
        if (currentTab == 1)
        {
            Utilities.ScaleObject(tr_beakerSalts[_beakerIndex], new Vector3(3f, 0.3f, 3f), 4f);
            yield return Utilities.ChangeLiqudMaterialProperties(mr_beakerLiquids[_beakerIndex], mat_beakerWater, 4f);
        }
        
        // Show next button.
        string _nextButtonToShow = string.Empty;

        // The sequence on tab 0 is A, then B1 (beaker 1, result 0), then B2 (beaker 1, result 1),
        // then reset. The heterogeneous tab goes straight to reset.
        if (currentTab == 0)
        {
            if (_beakerIndex == 0) _nextButtonToShow = str_addToBeakerB1;
            else if (_resultMaterialIndex == 0) _nextButtonToShow = str_addToBeakerB2;
            else _nextButtonToShow = str_resets[currentTab];
        }
        else _nextButtonToShow = str_resets[currentTab];

        ShowButton(_nextButtonToShow);
    }

    void OnAddToBeakerB1()
    {
        HideButton(str_addToBeakerB1);
        StartCoroutine(PourSaltInBeaker(1, 0));
    }

    void OnAddToBeakerB2()
    {
        HideButton(str_addToBeakerB2);
        StartCoroutine(PourSaltInBeaker(1, 1));
    }

    void OnAddToBeaker()
    {
        HideButton(str_addToBeaker);
        StartCoroutine(PourSaltInBeaker(0, 2));
    }

    void OnReset()
    {
        HideButton(str_resets[currentTab]);
        // Calling Reset with the same tab returns the scene to the state it had after the last tab
        // change.
        Reset();
    }
    #endregion

    #region HELPER_METHODS
    //--------------------------------------------

    void ShowButton(string _buttonKey)
    {
        // The key must be one of the buttons registered in CreateUI.
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    #endregion
}
