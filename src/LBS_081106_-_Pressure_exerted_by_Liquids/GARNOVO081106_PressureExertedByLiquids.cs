/*
 * Turns clicks on a water container into leak points and keeps the water display in step with the
 * draining level, across three tabs of the same scene. A click that lands below the water surface
 * either spawns a new discharge object (tab 1) or places and opens a prebuilt setup (tabs 2 and
 * 3). Every frame, the height of tr_waterLevel is read as a fraction of its starting height, which
 * drives the liquid volume, the spill scale and the enabling of the reset button. UI events reset
 * the current tab or flip the static force flag on WaterDischarge. Start must run CreateUI first,
 * because it is what fills parameter.
 */
using UnityEngine;
using PelmeLix;
using DG.Tweening;

public class GARNOVO081106_PressureExertedByLiquids : MonoBehaviour
{
    /// <summary>
    /// Stays null until CreateUI runs.
    /// </summary>
    private ParameterData parameter;

    public UISignifiers scr_uiSignifier;

    public GameObject go_waterDischarge;
    GameObject go_waterTest1;
    public Transform[] tr_tabSetups;
    public Transform tr_buttonSpawn;
    public Transform tr_waterLevel;
    public Transform tr_waterSpill;
    public LiquidVolumeAnimator lva_waterVolume;

    /// <summary>
    /// Captured once at start; it is both the denominator of the level fraction and the height
    /// Reset restores.
    /// </summary>
    Vector3 vec_waterLevelFull;
    Vector3 vec_clickPoint;

    /// <summary>
    /// Counts from 1, so every per-tab array is indexed with currentTab - 1.
    /// </summary>
    int currentTab = 1;
    /// <summary>
    /// Index i in these three arrays belongs to tab i + 1.
    /// </summary>
    string[] str_tabs = { "simulation", "sameHeight", "differentHeight" };
    string[] str_reset = { "reset1", "reset2", "reset3" };
    string[] str_toggles = { "showForcesA", "showForcesB", "showForcesC" };

    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void Update()
    {
        //to handle click vs swipe
        if (Input.GetMouseButtonDown(0))
        {
            vec_clickPoint = Input.mousePosition;
        }

        // Counts as a click only if the release position equals the press position exactly; any
        // movement in between is treated as a swipe.
        if (Input.GetMouseButtonUp(0) && vec_clickPoint == Input.mousePosition)
        {

            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                // Hits above the current water surface are ignored.
                if (hit.point.y < tr_waterLevel.position.y)
                {
                    // Dropping the normal's y keeps the spout horizontal, e.g. normal (0.6, 0.8,
                    // 0) becomes (0.6, 0, 0).
                    Vector3 newDir = new Vector3(hit.normal.x, 0, hit.normal.z);
                    switch (currentTab)
                    {
                        case 1:
                        go_waterTest1 = Instantiate(go_waterDischarge, hit.point, Quaternion.LookRotation(newDir));
                        go_waterTest1.GetComponent<WaterDischarge>().tr_waterLevel = tr_waterLevel;
                        // Parenting every spawned hole under setup 0 lets Reset(1) destroy them
                        // all.
                        go_waterTest1.transform.parent = tr_tabSetups[0];
                            go_waterTest1.GetComponentInChildren<ArrowController>().SetActive(parameter.toggle[str_toggles[0]].isOn);
                            break;
                    case 2:
                            // The first child's active state marks whether the setup is already
                            // open, so later clicks only show the tip.
                            if (!tr_tabSetups[1].GetChild(0).gameObject.activeSelf)
                            {
                                tr_tabSetups[1].rotation = Quaternion.LookRotation(newDir);
                                // Keeps only the hit height, e.g. hit (1.2, 0.4, -0.3) moves the
                                // setup to (0, 0.4, 0).
                                tr_tabSetups[1].position = hit.point.y * Vector3.up;
                                Open(2);
                            }
                            UIManager.ShowTip(1);
                            break;
                    case 3:
                            if (!tr_tabSetups[2].GetChild(0).gameObject.activeSelf)
                            {
                                tr_tabSetups[2].rotation = Quaternion.LookRotation(newDir);
                                Open(3);
                            }
                            UIManager.ShowTip(1);
                            break;
                    }
                }
            }             
        }

        // With a full height of 2 and a current height of 1, the level is 0.5.
        lva_waterVolume.level = (tr_waterLevel.position.y / vec_waterLevelFull.y);
        // Water drains gradually, so this narrow band catches the level as it passes just under
        // half. It then enables the current tab's reset button and hides the level marker.
        if (lva_waterVolume.level < 0.5 && lva_waterVolume.level > 0.48)
        {
            parameter.worldSpaceButton[str_reset[currentTab - 1]].Enable();
            tr_waterLevel.GetChild(0).gameObject.SetActive(false);
        }

        // The y scale runs from 0.1 at full to 0.3 when empty, e.g. level 0.5 gives 0.2.
        tr_waterSpill.localScale = new Vector3(1.3f, 0.1f + (1-lva_waterVolume.level) * 0.2f, 1.3f);
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        for (int i = 0; i < 3; i++)
        {
            UIManager.AddTab(str_tabs[i]);
            UIManager.AddToggle(str_tabs[i], str_toggles[i], true);
            UIManager.AddWorldSpaceButton(str_tabs[i], str_reset[i], tr_buttonSpawn, new Vector3(0, 1, 0), null, null);
        }
        // Fetched only after all controls are added, so the toggle and button lookups find their
        // keys.
        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        vec_waterLevelFull = tr_waterLevel.position;
        // Reset buttons stay off until the half-level check enables them.
        parameter.worldSpaceButton[str_reset[0]].Disable();
        parameter.worldSpaceButton[str_reset[1]].Disable();
        parameter.worldSpaceButton[str_reset[2]].Disable();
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
        // Changes to another tab's controls are ignored.
        if (_parameter == str_reset[currentTab - 1])
        {
            Reset(currentTab);
        }else if (_parameter == str_toggles[currentTab - 1])
        {
            ToggleForces(parameter.toggle[str_toggles[currentTab-1]].isOn);
        }
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Set first so that ToggleForces reads the new tab's toggle, while Reset still receives
        // the previous tab.
        currentTab = _currentTab;
        scr_uiSignifier.Show();
        Reset(_prevTab);
        CameraManager.ResetCamera();
        ToggleForces(parameter.toggle[str_toggles[currentTab - 1]].isOn);
    }

    void Open(int _tab = 2)
    {
        foreach (Transform setup in tr_tabSetups[_tab-1])
        {
            setup.gameObject.SetActive(true);
            setup.GetComponentInChildren<ArrowController>().SetActive(parameter.toggle[str_toggles[_tab - 1]].isOn);
        }
    }

    /// <summary>
    /// Tab 1 destroys the holes it spawned; tabs 2 and 3 only hide their prebuilt children so Open
    /// can show them again. Moving the level back to full also keeps the reset button off until the
    /// next half-level pass.
    /// </summary>
    void Reset(int _tab = 1)
    {
        parameter.worldSpaceButton[str_reset[_tab-1]].Disable();
        tr_waterLevel.GetChild(0).gameObject.SetActive(true);
        if (_tab == 1)
        {
            foreach (Transform setup in tr_tabSetups[0])
            {
                Destroy(setup.gameObject);
            }
        }
        else
        {
            foreach (Transform setup in tr_tabSetups[_tab-1])
            {
                setup.gameObject.SetActive(false);
            }
        }
        tr_waterLevel.position = vec_waterLevelFull;
    }

    void ToggleForces(bool _show)
    {
        // This one static flag is read by every WaterDischarge each frame, so it changes all live
        // jets at once.
        WaterDischarge.showForce = _show;
    }
}
