/*
 * Shows one of three fungus models per tab. Start registers the tabs and subscribes before it
 * looks up the transforms, so the handler depends on GetReference having completed before the
 * first tab event. Each branch moves the camera to the shared location and then leaves only the
 * chosen model active.
 */
using UnityEngine;

using PelmeLix;

public class GARNOVO090703_Fungi : MonoBehaviour {

    Transform tr_aspherigillus, tr_penicillium, tr_agaricus;
    Transform tr_cameraLocation;

    //UI 
    string[] tabs = { "tab1Name", "tab2Name", "tab3Name" };

    void Start() {
        CreateUI();
        SubscribeEvents();
        GetReference();
    }

    void GetReference() {
        tr_aspherigillus = transform.Find("Setup/Aspherigillus");
        tr_penicillium = transform.Find("Setup/Penicillium");
        tr_agaricus = transform.Find("Setup/Agaricus");
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    void CreateUI() {
        UIManager.AddTab("tab1Name");
        UIManager.AddTab("tab2Name");
        UIManager.AddTab("tab3Name");
    }

    void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents() {
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnTabChange(int _previousTab, int _currentTab) {
        // Tabs count from 1: tab 1 shows Aspherigillus, tab 2 Penicillium and tab 3 Agaricus.
        // Other numbers change nothing, and no tip is scheduled here.
        if (_currentTab == 1) {
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0f);
            tr_aspherigillus.gameObject.SetActive(true);
            tr_penicillium.gameObject.SetActive(false);
            tr_agaricus.gameObject.SetActive(false);
        }

        if (_currentTab == 2) {
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0f);
            tr_penicillium.gameObject.SetActive(true);
            tr_aspherigillus.gameObject.SetActive(false);
            tr_agaricus.gameObject.SetActive(false);
        }

        if (_currentTab == 3) {
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0f);
            tr_agaricus.gameObject.SetActive(true);
            tr_aspherigillus.gameObject.SetActive(false);
            tr_penicillium.gameObject.SetActive(false);
        }
    } 
}
