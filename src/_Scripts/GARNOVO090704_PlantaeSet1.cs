/*
 * Drives a three-tab plant viewer with two levels. Each tab activates one group parent
 * (Thallophyta, Bryophyta or Pteridophyta), and that group's toggle picks which child species
 * inside it is visible. CreateUI pairs tab i with toggle group i and keeps the ParameterData from
 * which selections are read. Toggle events dispatch by group name to a Load method and tab events
 * to an Enable method; both re-centre the camera on one shared location. GetReference must run
 * before SetInitialParameters, which dereferences the group transforms.
 */
using PelmeLix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO090704_PlantaeSet1 : MonoBehaviour {
    Transform tr_thallophyta, tr_bryophyta, tr_pteridophyta;
    Transform tr_cladophora, tr_ulva, tr_spirogyra;
    Transform tr_funaria, tr_marchantia;
    Transform tr_marsilea, tr_fern;
    Transform tr_cameraLocation;

    //UI Variables
    string[] tabs = { "tab1Name", "tab2Name", "tab3Name" };
    /// <summary>
    /// Group 1 has three toggles and groups 2 and 3 have two each, matching the child models each
    /// Load method handles. The three arrays must line up index by index with tabs.
    /// </summary>
    List<string>[] toggles  = { new List<string>() { "toggle1Name1", "toggle1Name2", "toggle1Name3" },
                                       new List<string>() { "toggle2Name1", "toggle2Name2"},
                                       new List<string>() { "toggle3Name1", "toggle3Name2"}      };
    string[] toggleGroupNames = { "toggleGroup1Name", "toggleGroup2Name", "toggleGroup3Name" };
    /// <summary>
    /// Read after CreateUI. Each Load method looks up its own group's selected index in it.
    /// </summary>
    ParameterData parameter;
    void Start () {
        CreateUI();
        SubscribeEvents();
        GetReference();
        SetInitialParameters();
    }

    void GetReference() {
        tr_thallophyta = transform.Find("Setup/Thallophyta");
        tr_bryophyta = transform.Find("Setup/Bryophyta");
        tr_pteridophyta = transform.Find("Setup/Pteridophyta");

        tr_cladophora = transform.Find("Setup/Thallophyta/Cladophora");
        tr_ulva =  transform.Find("Setup/Thallophyta/Ulva");
        tr_spirogyra = transform.Find("Setup/Thallophyta/Spirogyra");

        tr_funaria = transform.Find("Setup/Bryophyta/Funaria");
        tr_marchantia = transform.Find("Setup/Bryophyta/Marchantia");

        tr_marsilea = transform.Find("Setup/Pteridophyta/Marsilea");
        tr_fern = transform.Find("Setup/Pteridophyta/Fern");

        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

    void OnDestroy () {
        UnsubscribeEvents();
    }

    void CreateUI() {
        for (int i = 0, n = tabs.Length; i < n; i++) {
            UIManager.AddTab(tabs[i]);
            UIManager.AddToggleGroup(tabs[i], toggleGroupNames[i], toggles[i]);
        }
        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Only the group parents are set here. Which child is visible inside Thallophyta depends on
    /// the scene until that group's toggle changes.
    /// </summary>
    void SetInitialParameters() {
        tr_thallophyta.gameObject.SetActive(true);
        tr_bryophyta.gameObject.SetActive(false);
        tr_pteridophyta.gameObject.SetActive(false);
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

    void OnParameterChange(string _parameter) {
        // The else-if chain matches one group name at a time. Unknown names are ignored.
        if (_parameter == toggleGroupNames[0]) {
            LoadSelectedThallophyta();
        } 
        else if(_parameter == toggleGroupNames[1]) {
            LoadSelectedBryophyta();
        } 
        else if (_parameter == toggleGroupNames[2]) {
            LoadSelectedPteridophyta();
        }

    }
    void LoadSelectedThallophyta() {
        // Index 0 shows Cladophora, 1 shows Ulva and 2 shows Spirogyra. Any other index changes
        // nothing and leaves the camera where it is.
        if (parameter.toggleGroup[toggleGroupNames[0]].selected == 0) {
            tr_cladophora.gameObject.SetActive(true);
            tr_ulva.gameObject.SetActive(false);
            tr_spirogyra.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
        else if (parameter.toggleGroup[toggleGroupNames[0]].selected == 1) {
            tr_cladophora.gameObject.SetActive(false);
            tr_ulva.gameObject.SetActive(true);
            tr_spirogyra.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
        else if (parameter.toggleGroup[toggleGroupNames[0]].selected == 2) {
            tr_cladophora.gameObject.SetActive(false);
            tr_ulva.gameObject.SetActive(false);
            tr_spirogyra.gameObject.SetActive(true);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
    }

    void LoadSelectedBryophyta() {
        // These are two separate ifs rather than an else-if, but selected holds one value, so at
        // most one branch runs. Index 0 shows Funaria and 1 shows Marchantia.
        if (parameter.toggleGroup[toggleGroupNames[1]].selected == 0) {
            tr_funaria.gameObject.SetActive(true);
            tr_marchantia.gameObject.SetActive(false);      
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        } 
        if (parameter.toggleGroup[toggleGroupNames[1]].selected == 1) {
            tr_funaria.gameObject.SetActive(false);
            tr_marchantia.gameObject.SetActive(true);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
    }

    void LoadSelectedPteridophyta() {
        // Index 0 shows Marsilea and 1 shows Fern; each branch re-centres the camera.
        if (parameter.toggleGroup[toggleGroupNames[2]].selected == 0) {
            tr_marsilea.gameObject.SetActive(true);
            tr_fern.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        } 
        if (parameter.toggleGroup[toggleGroupNames[2]].selected == 1) {
            tr_marsilea.gameObject.SetActive(false);
            tr_fern.gameObject.SetActive(true);
            CameraManager.ChangeCameraLocation(tr_cameraLocation);
        }
    }

    void OnTabChange(int _previousTab, int _currentTab) {
        // Cancels a pending ShowTip, so the tip delay restarts from this tab change.
        CancelInvoke();
        // Tabs are numbered from 1. Switching groups does not reset the children, so a group shows
        // whichever species was last chosen in it.
        if (_currentTab == 1) {
            EnableThallophytaGroup();
        } else if (_currentTab == 2) {
            EnableBryophytaGroup();
        } else if (_currentTab == 3) {
            EnablePteridophytaGroup();
        }
        Invoke("ShowTip", 1);
    }

    /// <summary>
    /// After each Enable method exactly one of the three group parents stays active, and the camera
    /// moves after the switch.
    /// </summary>
    void EnableThallophytaGroup() {
        tr_thallophyta.gameObject.SetActive(true);
        tr_bryophyta.gameObject.SetActive(false);
        tr_pteridophyta.gameObject.SetActive(false);
        CameraManager.ChangeCameraLocation(tr_cameraLocation);
    }

    void EnableBryophytaGroup() {
        tr_thallophyta.gameObject.SetActive(false);
        tr_bryophyta.gameObject.SetActive(true);
        tr_pteridophyta.gameObject.SetActive(false);
        CameraManager.ChangeCameraLocation(tr_cameraLocation);
    }

    void EnablePteridophytaGroup() {
        tr_thallophyta.gameObject.SetActive(false);
        tr_bryophyta.gameObject.SetActive(false);
        tr_pteridophyta.gameObject.SetActive(true);
        CameraManager.ChangeCameraLocation(tr_cameraLocation);
    }
}
