/*
 * Shows one of three muscle tissue models per tab and sets the camera orbit radius for each. Start
 * adds the tabs, looks up the transforms, subscribes and schedules the first tip. This code
 * enables no model until the first tab event.
 */
using UnityEngine;
using PelmeLix;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class GARNOVO090606_MuscularTissues : MonoBehaviour {
    Transform tr_cameraTarget, tr_cameraLocation;
    Transform tr_smoothMuscle, tr_striatedMuscle, tr_cardiacMuscle;
    string[] tabs = { "tab1Name", "tab2Name", "tab3Name" };

    void Start() {
        CreateUI();
        GetReferences();
        SubscribeEvents();
        Invoke("ShowTip", 1);
    }

    void CreateUI() {
        for (int idx = 0; idx < tabs.Length; idx++) {
            UIManager.AddTab(tabs[idx]);
        }
    }

    void GetReferences() {
        tr_cardiacMuscle = transform.Find("Setup/Cardiac_Muscle");
        tr_smoothMuscle = transform.Find("Setup/Smooth_Muscle");
        tr_striatedMuscle = transform.Find("Setup/Striated_Muscle");

        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");
    }

    void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
    }

    void OnTabChange(int _previousTab, int _currentTab) {
        // Drops a pending tip so that it restarts from this change.
        CancelInvoke();
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 0f);
        // All three models are hidden first, so exactly one stays active for tabs 1 to 3. Any
        // other tab number leaves all three hidden.
        DisableObjects();
        if (_currentTab == 1) {
            tr_striatedMuscle.gameObject.SetActive(true);
            // Tab 1 is the striated model and tab 2 the smooth one. The cardiac tab uses slightly
            // larger radius values.
            CameraManager.orbitRadius = new CameraManager.Radius(1.5f, 2f, 1.8f);
        } else if (_currentTab == 2) {
            tr_smoothMuscle.gameObject.SetActive(true);
            CameraManager.orbitRadius = new CameraManager.Radius(1.5f, 2f, 1.8f);
        } else if (_currentTab == 3) {
            tr_cardiacMuscle.gameObject.SetActive(true);
            CameraManager.orbitRadius = new CameraManager.Radius(2f, 2.2f, 2f);
        }
        Invoke("ShowTip", 1);
    }

    void DisableObjects() {
        tr_smoothMuscle.gameObject.SetActive(false);
        tr_cardiacMuscle.gameObject.SetActive(false);
        tr_striatedMuscle.gameObject.SetActive(false);
    }
    
    void ShowTip() {
        UIManager.ShowTip(1);
    }

    void OnDestroy() {
        UIManager.OnTabChange -= OnTabChange;
    }

}
