using PelmeLix;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows one model per tab, picked from a UI toggle group. The visible model changes when the
/// selection or the tab changes.
/// </summary>
public class GARNOVO090707_AnimaliaInvertebratesSet2 : MonoBehaviour
{
    //Camera locations
    private Transform tr_cameraLocation;
    //Parameter data
    private ParameterData parameter;

    [Serializable]
    private struct tabElements
    {
        public string tabName;
        public GameObject[] Models;
        public string[] objectNames;

        [HideInInspector]
        public List<string> togglesKey;
        public string toggleGroupNames;

        /// <summary>
        /// Hides every model in the tab, then sets only the chosen one to _isActive, so passing
        /// false leaves the whole tab hidden. _index must be a valid Models index; an empty Models
        /// array throws here.
        /// </summary>
        public void LoadSelectedModel(int _index, bool _isActive, int _tabNo, Transform _cameraLocation = null)
        {
            /////////////	deactivate all models		///////////////
            int l = Models.Length;
            for (int i = 0; i < l; i++)
            {
                Models[i].SetActive(false);
            }

            /////////////	change camera accordingly		///////////////
            if (_cameraLocation != null)
            {
                // A null location, as passed during initial setup, leaves the camera where it is.
                CameraManager.ChangeCameraLocation(_cameraLocation, 0.001f, true, true);
            }

            //show selected model
            Models[_index].SetActive(_isActive);

            // Only tab index 1 (the second tab, since callers pass a zero-based index) drives the
            // message box. It looks up objectNames[_index], so that tab's objectNames needs an
            // entry for every model.
            if(_tabNo == 1)
            {
                UIManager.GetParameterData().messageBox["MessageBox"].Show();
                UIManager.GetParameterData().messageBox["MessageBox"].ChangeMessageKey(objectNames[_index]);
            }
            else
            {
                Debug.Log("---");
            }
        }
    }
    [SerializeField] private tabElements[] tabs;
    //Variable for The tab we are currently on
    private int currentTab;

    //----------------------------------------------------------------
    #region Mono Behaviour Methods

    void Start()
    {
        // Order matters: CreateUI assigns parameter, which the event handlers read, so subscribing
        // comes last.
        GetReference();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    #endregion

    //----------------------------------------------------------------
    #region Private Methods
    /// <summary>
    /// Function to get required reference of the objects in the scene.
    /// </summary>
    private void GetReference()
    {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

    /// <summary>
    /// Function to create the options in the UI menu.
    /// </summary>
    private void CreateUI()
    {
        //get the number of tabs created
        int totalTabs = tabs.Length;

        //loop through the number of tabs
        for (int i = 0; i < totalTabs; i++)
        {
            //get number of models to be added to key list
            int totalModels = tabs[i].Models.Length;
            //for each model add key to the par list
            for (int j = 0; j < totalModels; j++)
            {
                //get Model name
                string _name = tabs[i].Models[j].name;
                //add the model name to tab list
                tabs[i].togglesKey.Add(FirstCharacterToLower(_name));
            }
        }

        //for each tab
        for (int i = 0; i < totalTabs; i++)
        {
            //add tab in the ui panel
            UIManager.AddTab(tabs[i].tabName);

            //add empty string if toggle group is empt
            if (tabs[i].toggleGroupNames == string.Empty)
            {
                // Written back through the array element, not a copy of the struct, so the
                // generated name (e.g. "emptySpace2") is the same key OnTabChange later looks up.
                // A null name is not replaced.
                tabs[i].toggleGroupNames = "emptySpace" + i;
            }

            ///Point to remeber 
            /// Generally it is considered that the "parameterName" mentioned in AddToggleGroup is equal to the name of the first toggle
            /// But incase the array "togglesKey" does not contain the same values, you will have to specify the "parameterName"
            /// 
            //add toggle group in the tab's panel
            UIManager.AddToggleGroup(tabs[i].tabName, tabs[i].toggleGroupNames, tabs[i].togglesKey);
        }

       

        //Add messege box
        UIManager.AddMessageBox("tab2Name", "MessageBox", "Species Names       ", new Vector3(0.2f, 180f, 0f));

        //get the parameter data from UIManager
        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Function to convert string into first characterlower
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private string FirstCharacterToLower(string str)
    {
        // "Octopus" becomes "octopus"; invariant casing keeps the key independent of the device
        // culture. Null, empty or already lower-case names come back unchanged.
        if (String.IsNullOrEmpty(str) || Char.IsLower(str, 0))
        {
            return str;
        }

        return Char.ToLowerInvariant(str[0]) + str.Substring(1);
    }

    /// <summary>
    /// Function to set the initial parameters.
    /// </summary>
    private void SetInitialParameters()
    {
        //get the number of tabs
        int totalTabs = tabs.Length;

        //set the models first tab
        tabs[0].LoadSelectedModel(0, true, currentTab, null);

        //deactivate all 3d models inside tabs
        for (int i = 1; i < totalTabs; i++)
        {
            // Index 0 with false hides every model in the remaining tabs. Every tab needs at least
            // one model, and tabs needs at least one entry.
            tabs[i].LoadSelectedModel(0, false, currentTab, null);
        }

    }

    /// <summary>
    /// Function to subscribe the events.
    /// </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    #endregion
    //----------------------------------------------------------------
    #region UnSubscribeEvents
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Function to subscribe the events.
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion

    //----------------------------------------------------------------
    #region Event Call Back Methods.

    /// <summary>
    /// Function to call when parameter value has been changed.
    /// </summary>
    private void OnParameterChange(string _parameter)
    {
            // The toggle group's selected index is used directly as a model index, so toggle order
            // must match Models order as built in CreateUI.
            tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[_parameter].selected, true, currentTab, tr_cameraLocation);
    }
    /// <summary>
    /// Function to execute when tab changed.
    /// </summary>
    /// <param name="currentTab"></param>
    private void OnTabChange(int _previousTab, int _currentTab)
    {
        // Incoming tab numbers are one-based: tab 1 maps to tabs[0], and numbers of 5 and above
        // are ignored. The old tab's model is hidden before currentTab changes, so that order must
        // stay.
        if (_currentTab < 5)
        {
            /////////////	deactivate prevously activated model		///////////////
            //active model number
            tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected, false, currentTab, tr_cameraLocation);

            //update the current tab value according to the new value
            currentTab = _currentTab - 1;

            /////////////	activate currently activated model		///////////////
            //active model number
            tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected, true, currentTab, tr_cameraLocation);
        }
    }
    #endregion

}
