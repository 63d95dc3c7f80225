/*
 * Shows female or male endocrine glands on two tabs, each with a toggle group listing the glands.
 * Choosing a gland moves the camera to a preset location and target pair. Female choices use the
 * "(1)" pairs and male choices the plain-numbered pairs, while "All" and unmatched values return
 * to an overview pair. On a tab change, the camera pulls back to the overview and, after 0.1 s,
 * SwitchTab activates the matching gland set. After another 0.41 s, ShowSpecifiedPart replays the
 * stored selection for that tab through OnParameterChange.
 */
using System.Collections.Generic;
using PelmeLix;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO100708_EndocrineSystem : MonoBehaviour
{
    #region CAMERA REFERENCES
    /// <summary>
    /// Camera location and target pairs. The plain-numbered set frames the male glands and the
    /// "(1)" set the female glands. The un-numbered pair is the overview, used for "All" and on tab
    /// changes.
    /// </summary>
    private Transform tr_cameraLocation;
    private Transform tr_cameraTarget;
    private Transform tr_cameraLocation2;
    private Transform tr_cameraTarget2;
    private Transform tr_cameraLocation3;
    private Transform tr_cameraTarget3;
    private Transform tr_cameraLocation4;
    private Transform tr_cameraTarget4;
    private Transform tr_cameraLocation5;
    private Transform tr_cameraTarget5;
    private Transform tr_cameraLocation6;
    private Transform tr_cameraTarget6;
    private Transform tr_cameraLocation7;
    private Transform tr_cameraTarget7;

    private Transform tr_cameraLocation2_1;
    private Transform tr_cameraTarget2_1;
    private Transform tr_cameraLocation3_1;
    private Transform tr_cameraTarget3_1;
    private Transform tr_cameraLocation4_1;
    private Transform tr_cameraTarget4_1;
    private Transform tr_cameraLocation5_1;
    private Transform tr_cameraTarget5_1;
    private Transform tr_cameraLocation6_1;
    private Transform tr_cameraTarget6_1;
    private Transform tr_cameraLocation7_1;
    private Transform tr_cameraTarget7_1;
    #endregion CAMERA REFERENCES

    #region BODY SETUP
    /// <summary>
    /// Once SwitchTab has run, one of these gland sets is active and the other inactive.
    /// </summary>
    private GameObject go_femaleEndocrine;
    private GameObject go_maleEndocrine;
    #endregion BODY SETUP

    #region DEAFULT STUFFS
    /// <summary>
    /// Parts offered in the female toggle group. OnParameterChange compares the selected value with
    /// 1 to 7 and uses the overview for anything else.
    /// </summary>
    private List<string> str_selectFemaleEndocrineParts = new List<string>()
    {
     "All",
     "AdrenalGland",
     "Pancreas",
     "PinealGland",
     "Hypophysis",
     "Ovary",
     "ThyroidGland",
     "Thymus"
    };
    /// <summary>
    /// Same as the female list except at the fifth position, which differs between the two groups.
    /// </summary>
    private List<string> str_selectMaleEndocrineParts = new List<string>()
    {
     "All",
     "AdrenalGland",
     "Pancreas",
     "PinealGland",
     "Hypophysis",
     "Testis",
     "ThyroidGland",
     "Thymus"
    };
    /// <summary>
    /// Two tabs in this order. Tab index 0 holds the female group and index 1 the male group.
    /// </summary>
    private string[] tabs = { "tab1Name", "tab2Name" };                         //THE TABS IN THE UI - CLASSIFICATION OF PARAMETERS
    /// <summary>
    /// The female and male group names are used as lookup keys into parameters.toggleGroup, and
    /// OnParameterChange compares against the female name, so the two names must stay distinct.
    /// </summary>
    private string str_femaleEndocrineSystem = " ";
    private string str_maleEndocrineSystem = string.Empty;
    /// <summary>
    /// Zero-based tab index set by OnTabChange. It is -1 until the first tab change, and SwitchTab
    /// treats any value other than 0 as the male tab.
    /// </summary>
    private int currentTab = -1;
    private ParameterData parameters;
    #endregion DEAFULT STUFFS

    // Use this for initialization
    void Start()
    {
        // CreateUI fills parameters before the handlers that read it are subscribed.
        GetReferences();
        CreateUI();
        SubscribeEvents();
    }

    /// <summary>
    /// transform.Find searches below this object and returns null when a path is missing. The
    /// .gameObject calls for the gland sets would then throw, while missing camera transforms would
    /// reach CameraManager as null.
    /// </summary>
    void GetReferences()
    {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");

        //Gobjects
        go_femaleEndocrine = transform.Find("Setup/Female Endocrine Glands").gameObject;
        go_maleEndocrine = transform.Find("Setup/Male Endocrine Glands").gameObject;

        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");

        tr_cameraLocation2 = transform.Find("CameraSetup/CameraLocation2");
        tr_cameraTarget2 = transform.Find("CameraSetup/CameraTarget2");

        tr_cameraLocation3 = transform.Find("CameraSetup/CameraLocation3");
        tr_cameraTarget3 = transform.Find("CameraSetup/CameraTarget3");

        tr_cameraLocation4 = transform.Find("CameraSetup/CameraLocation4");
        tr_cameraTarget4 = transform.Find("CameraSetup/CameraTarget4");

        tr_cameraLocation5 = transform.Find("CameraSetup/CameraLocation5");
        tr_cameraTarget5 = transform.Find("CameraSetup/CameraTarget5");

        tr_cameraLocation6 = transform.Find("CameraSetup/CameraLocation6");
        tr_cameraTarget6 = transform.Find("CameraSetup/CameraTarget6");

        tr_cameraLocation7 = transform.Find("CameraSetup/CameraLocation7");
        tr_cameraTarget7 = transform.Find("CameraSetup/CameraTarget7");

        // These names include a space and "(1)" and must match the scene objects exactly.
        tr_cameraLocation2_1 = transform.Find("CameraSetup/CameraLocation2 (1)");
        tr_cameraTarget2_1 = transform.Find("CameraSetup/CameraTarget2 (1)");

        tr_cameraLocation3_1 = transform.Find("CameraSetup/CameraLocation3 (1)");
        tr_cameraTarget3_1 = transform.Find("CameraSetup/CameraTarget3 (1)");

        tr_cameraLocation4_1 = transform.Find("CameraSetup/CameraLocation4 (1)");
        tr_cameraTarget4_1 = transform.Find("CameraSetup/CameraTarget4 (1)");

        tr_cameraLocation5_1 = transform.Find("CameraSetup/CameraLocation5 (1)");
        tr_cameraTarget5_1 = transform.Find("CameraSetup/CameraTarget5 (1)");

        tr_cameraLocation6_1 = transform.Find("CameraSetup/CameraLocation6 (1)");
        tr_cameraTarget6_1 = transform.Find("CameraSetup/CameraTarget6 (1)");

        tr_cameraLocation7_1 = transform.Find("CameraSetup/CameraLocation7 (1)");
        tr_cameraTarget7_1 = transform.Find("CameraSetup/CameraTarget7 (1)");
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// This method creates the UI.
    /// </summary>
    private void CreateUI()
    {
        // Tabs are added in array order, so the first toggle group lands on the female tab and the
        // second on the male tab.
        for (int _index = 0; _index < tabs.Length; _index++)
        {
            UIManager.AddTab(tabs[_index]);
        }
        UIManager.AddToggleGroup(tabs[0], str_femaleEndocrineSystem, str_selectFemaleEndocrineParts);
        UIManager.AddToggleGroup(tabs[1], str_maleEndocrineSystem, str_selectMaleEndocrineParts);

        // Kept so that OnParameterChange can read each group's selected value by name.
        parameters = UIManager.GetParameterData();

        Invoke("ShowTip", 0.1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// This method subscribes to events
    /// </summary>
    private void SubscribeEvents()
    {
        // Both handlers are added to static UIManager events and are removed again in OnDestroy.
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    /// <summary>
    /// This method unsubscribes to the events
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    /// <summary>
    /// This method shows selected part of the female or male part accordingly to the parameter changed.
    /// </summary>
    /// <param name="_parameter"></param>
    private void OnParameterChange(string _parameter)
    {
        // Any parameter name other than the female key goes to the male branch. ShowSpecifiedPart
        // relies on this when it replays the male view.
        if (_parameter == str_femaleEndocrineSystem)
        {
            // Selections 1 and 2 share the second camera pair, and 3 to 7 each use their own pair
            // with a 2 s move. Any other value, including 0 for All, returns to the overview in 1
            // s.
            if (parameters.toggleGroup[str_femaleEndocrineSystem].selected == 1)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation2_1, tr_cameraTarget2_1, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_femaleEndocrineSystem].selected == 2)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation2_1, tr_cameraTarget2_1, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_femaleEndocrineSystem].selected == 3)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation3_1, tr_cameraTarget3_1, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_femaleEndocrineSystem].selected == 4)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation4_1, tr_cameraTarget4_1, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_femaleEndocrineSystem].selected == 5)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation5_1, tr_cameraTarget5_1, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_femaleEndocrineSystem].selected == 6)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation6_1, tr_cameraTarget6_1, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_femaleEndocrineSystem].selected == 7)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation7_1, tr_cameraTarget7_1, 2f, false, true);
            }
            else
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1f, false, true);
            }
        }
        else
        {
            // Same mapping for the male glands using the plain-numbered pairs, except that the
            // overview move here takes 2 s.
            if (parameters.toggleGroup[str_maleEndocrineSystem].selected == 1)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation2, tr_cameraTarget2, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_maleEndocrineSystem].selected == 2)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation2, tr_cameraTarget2, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_maleEndocrineSystem].selected == 3)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation3, tr_cameraTarget3, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_maleEndocrineSystem].selected == 4)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation4, tr_cameraTarget4, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_maleEndocrineSystem].selected == 5)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation5, tr_cameraTarget5, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_maleEndocrineSystem].selected == 6)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation6, tr_cameraTarget6, 2f, false, true);
            }
            else if (parameters.toggleGroup[str_maleEndocrineSystem].selected == 7)
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation7, tr_cameraTarget7, 2f, false, true);
            }
            else
            {
                CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 2f, false, true);
            }
        }
    }

    /// <summary>
    /// This method changes the tab accordingly.
    /// </summary>
    /// <param name="_previousTab"></param>
    /// <param name="_currentTab"></param>
    private void OnTabChange(int _previousTab, int _currentTab)
    {
        // Tab numbers arrive 1-based. Tab 1 gives currentTab 0 (female) and tab 2 gives 1 (male),
        // while tab 3 returns at once and leaves the camera and glands untouched.
        if (_currentTab == 3)
            return;

        currentTab = _currentTab - 1;
        // The camera returns to the overview before the gland sets are swapped.
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);
        // SwitchTab runs 0.1 s later and ShowSpecifiedPart 0.41 s after that, about 0.51 s after
        // the tab change, which is just past the 0.5 passed to ChangeCameraWindow.
        Invoke("SwitchTab", 0.1f);
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// This method shows the female or male glands accordingly to the tab chosen.
    /// </summary>
    private void SwitchTab()
    {
        if (currentTab == 0)
        {
            go_maleEndocrine.SetActive(false);
            go_femaleEndocrine.SetActive(true);
        }
        else
        {
            go_femaleEndocrine.SetActive(false);
            go_maleEndocrine.SetActive(true);
        }
        // Replays the selection stored for the now-active group, so the camera returns to the
        // gland chosen on that tab.
        Invoke("ShowSpecifiedPart", 0.41f);
    }

    /// <summary>
    /// This method shows the specified part accordingly.
    /// </summary>
    private void ShowSpecifiedPart()
    {
        // Routes through OnParameterChange with the active group's key, reusing the same camera
        // mapping as a user click.
        if (currentTab == 0)
            OnParameterChange(str_femaleEndocrineSystem);
        else
            OnParameterChange(str_maleEndocrineSystem);
    }
}
