/*
 * Switches between two microbe models on tab change: the chosen model is activated, the other is
 * hidden, and the camera moves to one shared location. This class schedules no tips and sets no
 * initial visibility.
 */
using UnityEngine;

using PelmeLix;

public class GARNOVO090701_Monera: MonoBehaviour {

    Transform tr_bacteria, tr_anabaena;
    Transform tr_cameraLocation;

    //UI 
    string[] tabs = { "tab1Name", "tab2Name" };

    void Start() {
        CreateUI();
        SubscribeEvents();
        GetReference();
    }

    void GetReference() {
        tr_bacteria = transform.Find("Setup/Bacteria_RodShape");
        tr_anabaena = transform.Find("Setup/Anabaena");
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    void CreateUI() {
        UIManager.AddTab(tabs[0]);
        UIManager.AddTab(tabs[1]);
    }

    void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents() {
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnTabChange(int _previousTab, int _currentTab) {
        // Tab numbers are 1-based. Any number other than 1 or 2 changes nothing.
        if (_currentTab == 1) {
            tr_bacteria.gameObject.SetActive(true);
            tr_anabaena.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0.001f);
        } 

        if (_currentTab == 2) {
            tr_anabaena.gameObject.SetActive(true);
            tr_bacteria.gameObject.SetActive(false);
            CameraManager.ChangeCameraLocation(tr_cameraLocation, 0.001f);
        }
    }

}
