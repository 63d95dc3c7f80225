/*
 * Runs a two-tab heart scene: a whole heart with an activity slider on the first tab, and a
 * cross-section on the second. Each tab has its own heart object and Animator. The chosen activity
 * level maps to a beats-per-minute value. That value is divided by a constant for each tab to give
 * the Animator speed, and the same speed drives the simulation speed of every blood particle
 * system. A tab change moves the camera, then after 0.1 s swaps the heart objects and reapplies
 * the speed. The cross-section always runs at level 2.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO100604_HumanHeart : MonoBehaviour
{
    [SerializeField]
    Transform[] tr_cameraTargets;
    [SerializeField]
    Transform[] tr_cameraLocations;

    [Header("Hearts")]
    [SerializeField]
    GameObject[] go_hearts;
    [SerializeField]
    Animation[] anim_hearts;

    [Space(20)]
    [SerializeField]
    Transform tr_blood;

    readonly string str_heart = "heart";

    readonly string str_activityInTab1 = "activityInTab1";
    readonly List<string> ls_activitiesInTab1 = new List<string>
    {
        "deadInTab1","sleepingInTab1",
        "sittingInTab1","walkingInTab1",
        "runningInTab1"
    };

    readonly string str_crossSection = "crossSection";

    readonly string str_activityInTab2 = "activityInTab2";
    readonly List<string> ls_activitiesInTab2 = new List<string>
    {
        "deadInTab2","sleepingInTab2",
        "sittingInTab2","walkingInTab2",
        "runningInTab2"
    };

    ParameterData parameterData;
    /// <summary>
    /// These hold 0-based tab indexes, one less than the UIManager tab numbers. Both start at 0,
    /// the first tab.
    /// </summary>
    short currentTab;
    short previousTab;

    Animator[] animator_hearts;
    /// <summary>
    /// ParticleSystem.MainModule is a struct that refers to its particle system, so setting
    /// simulationSpeed through these stored copies still changes the systems.
    /// </summary>
    ParticleSystem.MainModule[] psMain_bloods;

    float animatorSpeed;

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

    void CreateUI()
    {
        UIManager.AddTab(str_heart);
        // The slider runs from 0 to 4 and starts at 2, one step per entry in ls_activitiesInTab1.
        UIManager.AddSlider(str_heart, str_activityInTab1, string.Empty, 0, 4, 2, 0, null, ls_activitiesInTab1);
        UIManager.AddTab(str_crossSection);
        parameterData = UIManager.GetParameterData();
    }

    void ShowTipWithDelay()
    {
        UIManager.ShowTip(1);
    }

    void SetInitialParameters()
    {
        animator_hearts = new Animator[2];
        animator_hearts[0] = go_hearts[0].GetComponent<Animator>();
        animator_hearts[1] = go_hearts[1].GetComponent<Animator>();
        GetBloodParticleSystemsMainModules();
        // Applying level 2 at start makes the heart beat before the slider is touched.
        OnActivityChange(2);
        Invoke(nameof(ShowTipWithDelay), 0.1f);
    }

    void GetBloodParticleSystemsMainModules()
    {
        int childCount = tr_blood.childCount;
        psMain_bloods = new ParticleSystem.MainModule[childCount];
        for (int i = 0; i < childCount; i++)
        {
            psMain_bloods[i] = tr_blood.GetChild(i).GetComponent<ParticleSystem>().main;
        }
    }

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab 3 is ignored, so the camera and hearts stay as they are.
        if (_currentTab == 3) return;
        // The previous index comes from this object's own field rather than from _prevTab.
        previousTab = currentTab;
        currentTab = (short)(_currentTab - 1);
        CameraManager.ChangeCameraWindow(tr_cameraLocations[currentTab], tr_cameraTargets[currentTab], 0.5f);
        Invoke(nameof(SwitchTab), 0.1f);
    }

    void SwitchTab()
    {
        // The old heart is hidden before the new one is shown. When both indexes are the same, the
        // heart ends up active.
        go_hearts[previousTab].SetActive(false);
        go_hearts[currentTab].SetActive(true);

        if (currentTab == 0)
        {
            OnActivityChange(parameterData.slider[str_activityInTab1].value);
        }
        else if (currentTab == 1)
        {
            // The cross-section always uses level 2, which is 65 beats per minute, whatever the
            // tab-1 slider says.
            OnActivityChange(2f);
            UIManager.ShowTip(1);
            UIManager.ShowTip(2);
        }
    }

    void OnParameterChange(string _parameter)
    {
        OnActivityChange(parameterData.slider[_parameter].value);
    }

    void OnActivityChange(float _speed)
    {
        // This also drops any SwitchTab or tip still queued by Invoke, because CancelInvoke with
        // no argument cancels all of them.
        CancelInvoke();
        // The slider value is truncated, so 2.7 becomes level 2.
        float numberOfBeatsPerMinute = GetNumberOfBeatsPerMinute((int)_speed);
        _speed = currentTab == 0 ? 96 : 18.461538f;
        // Example: level 2 gives 65, so the speed is 65 / 96 ≈ 0.68 on tab 0 and 65 / 18.461538 ≈
        // 3.52 on tab 1. Level 4 on tab 0 gives 100 / 96 ≈ 1.04. Level 0 gives speed 0, which
        // freezes the animator and the particles.
        animatorSpeed = numberOfBeatsPerMinute / _speed;
        SetAnimatorSpeedAndParticleSpeed();
    }

    int GetNumberOfBeatsPerMinute(int _speed)
    {
        switch (_speed)
        {
            case 0: return 0;
            case 1: return 55;
            case 2: return 65;
            case 3: return 85;
            case 4: return 100;
            // Any level outside 0 to 4 is treated like level 0.
            default: return 0;
        }
    }

    void SetAnimatorSpeedAndParticleSpeed()
    {
        // Only the current tab's Animator is updated. The other heart keeps whatever speed it had
        // last.
        animator_hearts[currentTab].speed = animatorSpeed;
        SetSimulationSpeedOfParticleSystems(animatorSpeed);
    }

    void SetSimulationSpeedOfParticleSystems(float _speed)
    {
        for (int i = 0, count = psMain_bloods.Length; i < count; i++)
        {
            psMain_bloods[i].simulationSpeed = _speed;
        }
    }
}
