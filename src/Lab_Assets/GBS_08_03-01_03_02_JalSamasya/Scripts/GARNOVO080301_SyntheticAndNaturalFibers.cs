using UnityEngine;
using System.Collections.Generic;

using PelmeLix;

public class GARNOVO080301_SyntheticAndNaturalFibers : MonoBehaviour
{
    #region IDENTIFIERS

    [SerializeField]
    private Tab[] tabs;
    private ParameterData parameterData;
    /// <summary>
    /// currentTab is a zero-based index into tabs, unlike the 1-based numbers from OnTabChange.
    /// </summary>
    private int numberOfTabs, currentTab, currentToggleId;

    [System.Serializable]
    struct Tab
    {
        public string name;
        public string toggleGroupName;
        public List<string> toggleNames;
        public Model[] models;

        /// <summary>
        /// Hides every model of this tab, then if active shows the one at _index and moves the
        /// camera to it. _index is only read when active.
        /// </summary>
        public void LoadSelectedModel(int _index, bool _isActive)
        {
            int count = models.Length;
            for (int i = 0; i < count; i++)
                models[i].model.SetActive(false);

            if (_isActive)
            {
                // A 0.001 s transition makes the camera jump to the model almost at once.
                CameraManager.ChangeCameraTarget(models[_index].cameraLocation, models[_index].model.transform, 0.001f, false, true);
                models[_index].model.SetActive(_isActive);
            }
        }
    }

    [System.Serializable]
    struct Model
    {
        public GameObject model;
        public Transform cameraLocation;
        public Transform cameraTarget;
    }
    #endregion

    #region INITIALIZATION
    private void Start()
    {
        numberOfTabs = tabs.Length;
        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }

    void CreateUI()
    {
        for (int i = 0; i < numberOfTabs; i++)
        {
            UIManager.AddTab(tabs[i].name); //Create required Number of Tabs from the list
            UIManager.AddToggleGroup(tabs[i].name, tabs[i].toggleGroupName, tabs[i].toggleNames); //Create the required number of Toggles for the above Tabs
        }
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // Only the first tab shows a model at start. Every other tab's models are hidden.
        tabs[0].LoadSelectedModel(0, true); //Loads the detailed view of the 1st Model in the 1st Tab
        for (int i = 1; i < numberOfTabs; i++) tabs[i].LoadSelectedModel(0, false);

        Invoke("ShowTip", 1.0f); //Shows a Tip after a delay
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void SubscribeEvents()
    {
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
    #endregion

    #region TAB OPERATIONS
    void OnTabChange(int _previousTab, int _currentTab)
    {
        // Drops a pending ShowTip so a tip queued for the previous tab does not appear after the
        // switch.
        CancelInvoke();

        // currentTab is left unchanged, so the previous tab's model stays as it was.
        if (_currentTab == numberOfTabs + 1) //if the current Tab is the Explore tab, 
            return;       //Do nothing.
        else
        {

            // Must run before currentTab changes, because it hides the old tab's model.
            HideModel(); //Removes the detailed view of the current Tab
            currentTab = (_currentTab - 1); //Converts Tab number to element index
            // Reads the new tab's stored selection, so its last chosen model comes back.
            currentToggleId = parameterData.toggleGroup[tabs[currentTab].toggleGroupName].selected; //Load the detailed view of the New Tab
            ShowModel();

            Invoke("ShowTip", 1.0f);

        }
    }

    void ShowModel()
    {

        tabs[currentTab].LoadSelectedModel(currentToggleId, true);
    }

    void HideModel()
    {
        tabs[currentTab].LoadSelectedModel(currentToggleId, false);

    }

    void OnParameterChange(string _parameter)
    {

        HideModel(); //Hides the Old Model

        // Treats _parameter as a toggle group name. Every parameter change is assumed to come from
        // the current tab's toggle group.
        currentToggleId = parameterData.toggleGroup[_parameter].selected;
        ShowModel(); //Load the New Model

    }
    #endregion


}
