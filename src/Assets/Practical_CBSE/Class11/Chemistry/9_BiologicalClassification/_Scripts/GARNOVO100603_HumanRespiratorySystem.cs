/*
 * Controls the four-tab respiratory lesson. Start switches on every scene root and takes its
 * script, builds the tabs with a slider on tabs 2 to 4, and subscribes to the UIManager events. A
 * tab change moves the camera and pan limits at once. Then, after 0.1 s, SwitchTab disables the
 * previous tab's scene and enables the new one. Tabs 1 and 2 share the chest scene, so switching
 * between them leaves the chest running and only changes how it looks. Slider changes are routed
 * by slider name to the speed of the chest, alveolar sacs or gas-exchange scene.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO100603_HumanRespiratorySystem : MonoBehaviour
{
    /// <summary>
    /// These arrays, together with tr_cameraLocations and the pan arrays, are indexed by tab number
    /// minus one, because the UIManager tabs are numbered from 1.
    /// </summary>
    [SerializeField] Transform[] tr_cameraTargets;
    [SerializeField] Transform[] tr_cameraLocations;
    [SerializeField] Transform tr_specialLocationForTab3;
    [SerializeField] Vector2[] vec2_xPans;
    [SerializeField] Vector2[] vec2_yPans;
    [SerializeField] List<Sprite> activityIcons;

    [SerializeField] GameObject[] go_scenes;

    GARNOVO100603_RespiratorySystem scr_respiratorySystem;
    GARNOVO100603_Chest scr_chest;
    GARNOVO100603_AlveolarSacs scr_alveolarSacs;
    GARNOVO100603_GasExchange scr_gasExchange;

    ParameterData parameters;
    /// <summary>
    /// Starts at 1, the first tab. previousTab stays 0 until the first tab change.
    /// </summary>
    int currentTab = 1;
    int previousTab;
    string[] str_tabs;
    string[] str_sliders;
    List<string> activityTexts;

    void Start()
    {
        SetInitialParameters();
        CreateUI();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        str_tabs = new string[] { "respiratorySystem", "chest", "alveolarSacs", "gasExchange" };
        str_sliders = new string[] { "activity1", "activity2", "activity3" };
        activityTexts = new List<string>() { "sleeping", "standing", "walking", "running" };

        UIManager.AddTab(str_tabs[0]);
        // Tab i gets the slider str_sliders[i - 1]. The chest uses activity1, the alveolar sacs
        // activity2 and gas exchange activity3; tab 1 has no slider.
        for (int i = 1; i < 4; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            UIManager.AddSlider(str_tabs[i], str_sliders[i - 1], string.Empty, 0f, 1f, 0.5f, 1, activityIcons, activityTexts);
        }

        parameters = UIManager.GetParameterData();
        Invoke(nameof(ShowTip), 0.1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void SetInitialParameters()
    {
        // Every scene root is switched on here because Unity only runs Start on active objects,
        // and the scene scripts fetch their own references in Start.
        for (int i = 0, count = go_scenes.Length; i < count; i++)
        {
            go_scenes[i].gameObject.SetActive(true);
        }
        scr_respiratorySystem = go_scenes[0].GetComponent<GARNOVO100603_RespiratorySystem>();
        scr_chest = go_scenes[1].GetComponent<GARNOVO100603_Chest>();
        scr_alveolarSacs = go_scenes[2].GetComponent<GARNOVO100603_AlveolarSacs>();
        scr_gasExchange = go_scenes[3].GetComponent<GARNOVO100603_GasExchange>();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnTabChange(int _previousTab, int _currentTab)
    {
        UIManager.ShowTip(1);
        // Tab 5 only shows the tip and changes neither the camera nor the scenes.
        if (_currentTab == 5) return;
        // This clears any SwitchTab or ChangeCameraLocationForTab3 still queued from a quick
        // earlier click, so only the latest tab's switch runs.
        CancelInvoke();
        previousTab = _previousTab;
        currentTab = _currentTab;
        ChangeCameraPan(vec2_xPans[currentTab - 1], vec2_yPans[currentTab - 1]);
        // Coming to tab 3 from tab 1 or 2, the camera first goes to tr_specialLocationForTab3 over
        // 1 s. After 1 s, ChangeCameraLocationForTab3 moves it to the tab-3 location over 0.5 s.
        // From tab 4 it goes straight there.
        if (currentTab == 3 && (_previousTab == 1 || _previousTab == 2))
        {
            CameraManager.ChangeCameraTarget(tr_specialLocationForTab3, tr_cameraTargets[currentTab - 1], 1f);
            Invoke(nameof(ChangeCameraLocationForTab3), 1f);
            Invoke(nameof(SwitchTab), 0.1f);
            return;
        }
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab - 1], tr_cameraTargets[currentTab - 1], 1f);
        Invoke(nameof(SwitchTab), 0.1f);
    }

    void ChangeCameraPan(Vector2 _vec2x, Vector2 _vec2y)
    {
        CameraManager.SetCameraPan(_vec2x.x, _vec2x.y, _vec2y.x, _vec2y.y);
    }

    void SwitchTab()
    {
        if (currentTab > 1)
        {
            // Tab n's slider is str_sliders[n - 2], and it is put back to 0.5 on every entry to
            // that tab.
            parameters.slider[str_sliders[currentTab - 2]].value = 0.5f;
        }

        switch (previousTab)
        {
            // Going from tab 1 to tab 2 keeps the chest enabled and only disables the respiratory
            // system. Going from tab 2 to tab 1 also keeps the chest but stops its animation.
            case 1:
                scr_respiratorySystem.Disable();
                if (currentTab != 2) scr_chest.Disable();
                break;

            case 2:
                if (currentTab != 1) scr_chest.Disable();
                scr_chest.StopAnimation();
                break;

            case 3:
                scr_alveolarSacs.Disable();
                break;

            case 4:
                scr_gasExchange.Disable();
                break;

        }

        switch (currentTab)
        {
            // Chest.Enable starts the lung animation, so it is stopped again here. This leaves tab
            // 1 with a still chest and an opaque, textured right lung.
            case 1:
                scr_respiratorySystem.Enable();
                scr_chest.Enable();
                scr_chest.MakeRightLungOpaque();
                scr_chest.StopAnimation();
                break;

            case 2:
                scr_chest.Enable();
                // Tab 2 keeps the animation running and fades the right lung to 0.12 with its
                // texture removed.
                scr_chest.MakeRightLungTransparent();
                break;

            case 3:
                scr_alveolarSacs.Enable();
                break;

            case 4:
                scr_gasExchange.Enable();
                break;
        }
    }

    void ChangeCameraLocationForTab3()
    {
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab - 1], tr_cameraTargets[currentTab - 1], 0.5f);
    }

    /// <summary>
    /// Each slider name maps to exactly one scene's speed. Any other parameter name is ignored.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_sliders[0])
        {
            scr_chest.SetAnimationSpeed(parameters.slider[_parameter].value);
        }
        else if (_parameter == str_sliders[1])
        {
            scr_alveolarSacs.SetAnimationSpeed(parameters.slider[_parameter].value);
        }else if(_parameter == str_sliders[2])
        {
            scr_gasExchange.SetAnimationSpeed(parameters.slider[_parameter].value);
        }
    }
}
