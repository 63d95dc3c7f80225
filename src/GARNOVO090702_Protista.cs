/*
 * Shows one of three organism models per UI tab, followed by a two-step tip sequence. Start
 * registers the tabs, schedules the first tip and subscribes to tab changes before it looks up the
 * model transforms, so OnTabChange needs GetReference to have run before any tab event arrives.
 * Each tab change hides the other two models, snaps the camera to one shared location and restarts
 * the tip timer.
 */
using UnityEngine;

using PelmeLix;

public class GARNOVO090702_Protista : MonoBehaviour {

    Transform tr_amoeba, tr_paramecium, tr_euglena;
    Transform tr_cameraLocation;

    //UI 
    string[] tabs = { "tab1Name", "tab2Name", "tab3Name" };

    void Start() {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
        GetReference();
    }

    void GetReference() {
        tr_paramecium = transform.Find("Setup/Paramecium");
        tr_amoeba = transform.Find("Setup/Amoeba");
        tr_euglena = transform.Find("Setup/Euglena");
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

    private void SetInitialParameters() {
        Invoke("ShowTips", 1);
    }

    /// <summary>
    /// The tips are chained through Invoke: tip 1 appears 1 s after ShowTips is scheduled and tip 2
    /// follows 0.5 s later, so 1.5 s in total.
    /// </summary>
    void ShowTips() {
        UIManager.ShowTip(1);
        Invoke("ShowTip2", 0.5f);
    }

    void ShowTip2() {
        UIManager.ShowTip(2);
    }

    void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents() {
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnTabChange(int _previousTab, int _currentTab) {
        // Cancels any pending ShowTips or ShowTip2 on this component, so tips from the previous
        // tab never appear over the new one.
        CancelInvoke();
        if (_currentTab == 1) {
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0f);
            tr_paramecium.gameObject.SetActive(true);
            tr_amoeba.gameObject.SetActive(false);
            tr_euglena.gameObject.SetActive(false);
        }

        if (_currentTab == 2) {
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0f);
            tr_amoeba.gameObject.SetActive(true);
            tr_paramecium.gameObject.SetActive(false);
            tr_euglena.gameObject.SetActive(false);
        }

        if (_currentTab == 3) {
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0f);
            tr_euglena.gameObject.SetActive(true);
            tr_paramecium.gameObject.SetActive(false);
            tr_amoeba.gameObject.SetActive(false);
        }
        // Runs for every tab number, including numbers that matched no branch above.
        Invoke("ShowTips", 1);
    }

}
