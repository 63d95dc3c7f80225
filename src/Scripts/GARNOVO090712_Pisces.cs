using PelmeLix;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GARNOVO090712_Pisces : MonoBehaviour
{
    //Camera locations
    private Transform tr_cameraLocation;
    //Parameter data
    private ParameterData parameter;

    /// <summary>
    /// One entry per tab, in the same order as the tabs added in CreateUI.
    /// </summary>
    [Serializable]
    private struct tabElements
    {
        public string tabName;
        public GameObject[] Models;

        /// <summary>
        /// Only Models[_index] is switched, and every caller passes 0. So each tab needs at least
        /// one model, and only the first one is toggled. A null location leaves the camera where it
        /// is.
        /// </summary>
        [HideInInspector]
        public void LoadSelectedModel(int _index, bool _isActive, Transform _cameraLocation = null)
        {
            //change camera accordingly
            if (_cameraLocation != null)
            {
                CameraManager.ChangeCameraLocation(_cameraLocation, 0.001f, true, false);
            }
            //show selected model
            Models[_index].SetActive(_isActive);
        }
    }
    [SerializeField] private tabElements[] tabs;

    //Variable for The tab we are currently on
    private int currentTab;

    //----------------------------------------------------------------
    #region Mono Behaviour Methods

    void Start()
    {
        // References are fetched and the first model is shown before OnTabChange is subscribed, so
        // the handler never runs with an unset camera location.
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
            //add tab in the ui
            UIManager.AddTab(tabs[i].tabName);
        }
        //get the parameter data from UIManager
        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Function to set the initial parameters.
    /// </summary>
    private void SetInitialParameters()
    {
        //get the number of tabs
        int totalTabs = tabs.Length;

        //set the models first tab
        tabs[0].LoadSelectedModel(0, true, null);

        //deactivate all 3d models inside tabs
        for (int i = 1; i < totalTabs; i++)
        {
            // tabs must hold at least one entry. Tab 0 is shown and the rest are hidden without
            // moving the camera, which matches currentTab starting at 0.
            tabs[i].LoadSelectedModel(0, false, null);
        }
    }

    /// <summary>
    /// Function to subscribe the events.
    /// </summary>
    private void SubscribeEvents()
    {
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
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion

    //----------------------------------------------------------------
    #region Event Call Back Methods.

    /// <summary>
    /// Function to execute when tab changed.
    /// </summary>
    /// <param name="currentTab"></param>
    private void OnTabChange(int _previousTab, int _currentTab)
    {
        // _currentTab is taken as 1-based, so tab 1 maps to tabs[0]. The old model is hidden
        // before currentTab changes, and the camera move is issued on both calls.
        if (_currentTab < tabs.Length + 1)
        {
            //active model number
            tabs[currentTab].LoadSelectedModel(0, false, tr_cameraLocation);

            //update the current tab value according to the new value
            currentTab = _currentTab - 1;

            //active model number
            tabs[currentTab].LoadSelectedModel(0, true, tr_cameraLocation);
        }
    }
    #endregion

}
