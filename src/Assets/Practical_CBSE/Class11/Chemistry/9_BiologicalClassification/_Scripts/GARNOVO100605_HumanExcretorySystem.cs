/*
 * Runs a two-tab excretory lesson. Tab 1 shows the body and excretory system, with a toggle group
 * that picks an organ. Tab 2 shows the nephron. Picking a toggle moves the camera, sets the pan
 * limits, and splits mr_tab1 into renderers to fade opaque and renderers to fade translucent. Each
 * tab change starts a coroutine that replaces any earlier one still running, so the latest tab
 * wins. Within it, Reset hides all three models before that tab's models are switched back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO100605_HumanExcretorySystem : MonoBehaviour
{
    [Header("Tab 1")]
    [SerializeField] Vector2[] vec2_xPanParametersForTab1;
    [SerializeField] Vector2[] vec2_yPanParametersForTab1;
    [SerializeField] Transform[] tr_cameraLocationsForTab1;
    [SerializeField] Transform[] tr_cameraTargetsForTab1;
    [SerializeField] MeshRenderer[] mr_tab1;

    [Header("Tab 2")]
    [SerializeField] Vector2 vec2_xPanParameterForTab2;
    [SerializeField] Vector2 vec2_yPanParameterForTab2;
    [SerializeField] Transform[] tr_cameraLocationsForTab2;
    [SerializeField] Transform[] tr_cameraTargetsForTab2;

    string[] str_tabs;
    /// <summary>
    /// This single string both names the toggle group and is the key that OnParameterChange
    /// matches.
    /// </summary>
    string str_humanExcretorySystem;
    List<string> str_humanExcretorySystemParts;
    ParameterData parameters;
    int currentTab = -1;

    Transform tr_humanBody;
    Transform tr_excretorySystem;
    Transform tr_nephron;

    IEnumerator tabCoroutine;

    void Start()
    {
        GetReferences();
        CreateUI();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void GetReferences()
    {
        // Each of these paths must exist under Setup, because Reset and TabChangeProcess call
        // SetActive on the results.
        tr_humanBody = transform.Find("Setup/HumanBody_Male_Without_Genital");
        tr_excretorySystem = transform.Find("Setup/Excretory System");
        tr_nephron = transform.Find("Setup/Nephron");
    }

    void CreateUI()
    {
        str_tabs = new string[] { "tab1Name", "tab2Name" };
        str_humanExcretorySystem = " ";
        // The toggle selection indexes the tab-1 camera and pan arrays, so each of those needs an
        // entry for all five toggles.
        str_humanExcretorySystemParts = new List<string>() { "tab1Name", "kidney", "ureter", "urinaryBladder", "urethra" };

        for (int i = 0; i < str_tabs.Length; i++)
        {
            UIManager.AddTab(str_tabs[i]);
        }

        UIManager.AddToggleGroup(str_tabs[0], str_humanExcretorySystem, str_humanExcretorySystemParts);

        parameters = UIManager.GetParameterData();
        Invoke(nameof(ShowTip), 0.1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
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

    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_humanExcretorySystem)
        {
            int selection = parameters.toggleGroup[str_humanExcretorySystem].selected;
            CameraManager.ChangeCameraTarget(tr_cameraLocationsForTab1[selection], tr_cameraTargetsForTab1[selection], 1f);
            ChangeCameraPanning(vec2_xPanParametersForTab1[selection], vec2_yPanParametersForTab1[selection]);

            // The cases below assume mr_tab1 has at least six renderers. The examples use exactly
            // six, so count - 2 is 4.
            List<MeshRenderer> mr_toTransparent = new List<MeshRenderer>();
            List<MeshRenderer> mr_toOpaque = new List<MeshRenderer>();
            int count = mr_tab1.Length;
            switch (selection)
            {
                // Selection 0 makes every renderer opaque.
                case 0:
                    for (int i = 0; i < count; i++)
                    {
                        mr_toOpaque.Add(mr_tab1[i]);
                    }
                    break;
                // Selection 1: index 0 is opaque, the loop over 1 to 3 makes 1 opaque and 2 and 3
                // translucent, and then 4 and 5 are made translucent.
                case 1:
                    mr_toOpaque.Add(mr_tab1[0]);
                    for (int i = 1; i < count - 2; i++)
                    {
                        if (i == selection)
                        {
                            mr_toOpaque.Add(mr_tab1[i]);
                        }
                        else
                        {
                            mr_toTransparent.Add(mr_tab1[i]);
                        }
                    }
                    mr_toTransparent.Add(mr_tab1[4]);
                    mr_toTransparent.Add(mr_tab1[5]);
                    break;
                // Selection 2: the loop over 0 to 3 makes only index 2 opaque, then 4 and 5 are
                // made translucent.
                case 2:
                    for (int i = 0; i < count - 2; i++)
                    {
                        if (i == selection)
                        {
                            mr_toOpaque.Add(mr_tab1[i]);
                        }
                        else
                        {
                            mr_toTransparent.Add(mr_tab1[i]);
                        }
                    }
                    mr_toTransparent.Add(mr_tab1[4]);
                    mr_toTransparent.Add(mr_tab1[5]);
                    break;
                // Selections 3 and 4 give the same result. The loop over 0 to 3 makes 3 opaque and
                // 0, 1 and 2 translucent; then 4 is opaque and 5 translucent.
                case 3:
                case 4:
                    for (int i = 0; i < count - 2; i++)
                    {
                        if (i == 3 || i == 4)
                        {
                            mr_toOpaque.Add(mr_tab1[i]);
                        }
                        else
                        {
                            mr_toTransparent.Add(mr_tab1[i]);
                        }
                    }
                    mr_toOpaque.Add(mr_tab1[4]);
                    mr_toTransparent.Add(mr_tab1[5]);
                    break;
            }

            // These fades are not stored, so a later selection starts new fades without cancelling
            // these ones.
            Utilities.MakeOpaque(mr_toOpaque.ToArray(), 1f, 1f);
            Utilities.MakeTransparent(mr_toTransparent.ToArray(), 0.06666667f, 1f);
        }
    }

    void ChangeCameraPanning(Vector2 _vec2x, Vector2 _vec2y)
    {
        // In each vector, x holds the minimum and y the maximum.
        CameraManager.pan.x.minimum = _vec2x.x;
        CameraManager.pan.x.maximum = _vec2x.y;
        CameraManager.pan.y.minimum = _vec2y.x;
        CameraManager.pan.y.maximum = _vec2y.y;
    }

    void OnTabChange(int _previousTab, int _currentTab)
    {
        UIManager.ShowTip(1);
        // Tab 3 only shows the tip.
        if (_currentTab == 3) return;
        Utilities.CancelExecution(tabCoroutine);
        // The tabs are converted to 0-based indexes before the coroutine starts.
        tabCoroutine = TabChangeProcess(_previousTab - 1, _currentTab - 1);
        StartCoroutine(tabCoroutine);
    }

    IEnumerator TabChangeProcess(int _previousTab, int _currentTab)
    {
        switch (_currentTab)
        {
            case 0:
                // This reapplies the current toggle's camera and fades, then waits one frame
                // before hiding everything and showing the body and the excretory system again.
                OnParameterChange(str_humanExcretorySystem);
                yield return new WaitForEndOfFrame();
                Reset();
                tr_humanBody.gameObject.SetActive(true);
                tr_excretorySystem.gameObject.SetActive(true);
                break;
            case 1:
                // The camera moves to the second tab-2 location over 2 s. The wait of 1.99 s lets
                // the model swap happen just before that move ends, after which the nephron is
                // shown and the camera window and pan limits are set.
                CameraManager.ChangeCameraLocation(tr_cameraLocationsForTab2[1], 2f);
                yield return new WaitForSeconds(1.99f);
                Reset();
                tr_nephron.gameObject.SetActive(true);
                CameraManager.ChangeCameraWindow(tr_cameraLocationsForTab2[0], tr_cameraTargetsForTab2[0], 0.2f);
                ChangeCameraPanning(vec2_xPanParameterForTab2, vec2_yPanParameterForTab2);
                break;
        }
    }

    /// <summary>
    /// Hides all three models. Each tab then switches its own models back on.
    /// </summary>
    void Reset()
    {
        tr_humanBody.gameObject.SetActive(false);
        tr_excretorySystem.gameObject.SetActive(false);
        tr_nephron.gameObject.SetActive(false);
    }
}
