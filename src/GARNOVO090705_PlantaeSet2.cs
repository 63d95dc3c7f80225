/*
 * Drives a two-tab plant viewer. Each tab holds a group of two species, and a toggle group picks
 * which species is visible. CreateUI registers tab i together with toggle group i and keeps the
 * ParameterData from which the Load methods later read each group's selected index. Tab changes
 * switch which group parent is active, toggle changes switch the child inside that group, and both
 * re-centre the camera on one shared location. Start must run GetReference before
 * SetInitialParameters, which dereferences the group transforms.
 */
using PelmeLix;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO090705_PlantaeSet2 : MonoBehaviour {
    Transform tr_gymnosperms, tr_angiosperms;
    Transform tr_pinus, tr_cycas;
    Transform tr_maizePlant, tr_peaPlant;
    Transform tr_cameraLocation;

    //UI Variables
    string[] str_tabs = { "tab1Name", "tab2Name" };
    /// <summary>
    /// Entry i lists the toggles for tab i. This array and toggleGroupNames must be at least as
    /// long as str_tabs, or CreateUI throws while indexing them.
    /// </summary>
    List<string>[] toggles  = { new List<string>() { "toggle1Name1", "toggle1Name2"},
                                       new List<string>() { "toggle2Name1" , "toggle2Name2"}};
    string[] toggleGroupNames = { "toggleGroup1Name", "toggleGroup2Name" };

    ParameterData parameter;

    void Start () {
        CreateUI();
        SubscribeEvents();
        GetReference();
        SetInitialParameters();
    }

    void GetReference() {
        tr_gymnosperms = transform.Find("Setup/Gymnosperms");
        tr_angiosperms = transform.Find("Setup/Angiosperms");

        tr_pinus = transform.Find("Setup/Gymnosperms/Pinus");
        tr_cycas = transform.Find("Setup/Gymnosperms/Cycas");

        tr_maizePlant = transform.Find("Setup/Angiosperms/Maize_Plant");
        tr_peaPlant = transform.Find("Setup/Angiosperms/Pea_Plant");

        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    void CreateUI() {
        for(int i = 0, n = str_tabs.Length; i < n; i++) {
            UIManager.AddTab(str_tabs[i]);
            UIManager.AddToggleGroup(str_tabs[i], toggleGroupNames[i], toggles[i]);
        }
        // Fetched only after every group has been added. The Load methods look up selections in it
        // by group name.
        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters() {
        tr_gymnosperms.gameObject.SetActive(true);
        tr_angiosperms.gameObject.SetActive(false);
        Invoke("ShowTip", 1);
    }

    void ShowTip() {
        UIManager.ShowTip(1);
    }

    void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnParameterChange(string _parameter){
        // The event carries the changed group's name. A name that matches neither group is
        // ignored.
        if (_parameter == toggleGroupNames[0]) {
            LoadSelectedGymnosperms();
        }

        if (_parameter == toggleGroupNames[1]){
            LoadSelectedAngiosperms();
        }
    }

    void LoadSelectedGymnosperms() {
        // Selected index 0 shows Pinus and 1 shows Cycas. Any other index leaves both models as
        // they were and does not move the camera.
        if (parameter.toggleGroup[toggleGroupNames[0]].selected == 0) {
            tr_pinus.gameObject.SetActive(true);
            tr_cycas.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
        else if (parameter.toggleGroup[toggleGroupNames[0]].selected == 1) {
            tr_pinus.gameObject.SetActive(false);
            tr_cycas.gameObject.SetActive(true);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
    }

    void LoadSelectedAngiosperms() {
        if (parameter.toggleGroup[toggleGroupNames[1]].selected == 0) {
            tr_maizePlant.gameObject.SetActive(true);
            tr_peaPlant.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
        else if (parameter.toggleGroup[toggleGroupNames[1]].selected == 1) {
            tr_maizePlant.gameObject.SetActive(false);
            tr_peaPlant.gameObject.SetActive(true);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
    }

    void OnTabChange(int _previousTab, int _currentTab) {
        // Stops a pending ShowTip, so the tip delay restarts from this tab change.
        CancelInvoke();
        // Tab numbers are compared from 1, so tab 1 is the gymnosperm group. Only the group
        // parents switch here; the child chosen earlier stays active under its parent.
        if(_currentTab == 1) {
            tr_gymnosperms.gameObject.SetActive(true);
            tr_angiosperms.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        } 
        else if(_currentTab == 2) {
            tr_gymnosperms.gameObject.SetActive(false);
            tr_angiosperms.gameObject.SetActive(true);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
        Invoke("ShowTip", 1);
    }
}
