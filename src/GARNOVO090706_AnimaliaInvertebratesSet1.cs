/*
 * Builds a tabbed model viewer from inspector data. Each tabElements entry supplies a tab name,
 * its models and a toggle group whose keys are the model names with a lowercased first letter.
 * currentTab is a 0-based index that starts at 0 and marks the tab whose model is shown. Tab
 * events hide the old tab's models and show the new tab's selected model, and toggle events swap
 * the model within the current tab.
 */
using PelmeLix;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO090706_AnimaliaInvertebratesSet1 : MonoBehaviour {

    [SerializeField] tabElements[] tabs;
    private int currentTab;
    Transform tr_cameraLocation;
    ParameterData parameter;

    void Start () {
        GetReference();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void GetReference() {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
    }

    void CreateUI() {
        int n = tabs.Length;
        for(int i = 0; i < n; i ++) {
            for (int j = 0, m = tabs[i].Models.Length; j < m; j++) {
                string name = tabs[i].Models[j].name;
                tabs[i].togglesKey.Add(FirstCharacterToLower(name));
            }
        }

        for (int i = 0; i < n; i++) {
            UIManager.AddTab(tabs[i].tabName);
            // A blank group name becomes "emptySpace" plus the tab index, for example
            // "emptySpace2" for the third tab, so every tab still registers a distinct group key.
            if (tabs[i].toggleGroupNames == string.Empty)
                tabs[i].toggleGroupNames = "emptySpace" + i;
            UIManager.AddToggleGroup(tabs[i].tabName, tabs[i].toggleGroupNames, tabs[i].togglesKey);
        }
        parameter = UIManager.GetParameterData();
    }

    [System.Serializable]
    private struct tabElements {
        public string tabName;
        public GameObject[] Models;
        [HideInInspector] public List<string> togglesKey;
        public string toggleGroupNames;

        /// <summary>
        /// Hides every model in the tab, then sets only Models[_index] to _isActive, so passing
        /// false leaves the whole tab hidden. _index must lie within Models.
        /// </summary>
        public void LoadSelectedModel(int _index, bool _isActive, Transform _cameraLocation = null) {
            for (int i = 0, n = Models.Length; i < n; i++) {
                Models[i].SetActive(false);
            }
            if(_cameraLocation != null)
                CameraManager.ChangeCameraLocation(_cameraLocation, 0.001f);
            Models[_index].SetActive(_isActive);
        }
    }

    /// <summary>
    /// Null, empty and already-lowercase strings come back unchanged. Otherwise only the first
    /// letter is lowered with the invariant culture, so "Starfish" becomes "starfish".
    /// </summary>
    string FirstCharacterToLower(string str) {
        if (string.IsNullOrEmpty(str) || char.IsLower(str, 0))
            return str;
        return char.ToLowerInvariant(str[0]) + str.Substring(1);
    }

    private void SetInitialParameters() {
        int n = tabs.Length;
        // Tab 0 shows its first model and every other tab starts fully hidden. No camera location
        // is passed here, so the camera does not move.
        tabs[0].LoadSelectedModel(0, true);
        for (int i = 1; i < n; i++) {
            tabs[i].LoadSelectedModel(0, false);
        }
        Invoke("ShowTip", 1);
    }

    void ShowTip() {
        UIManager.ShowTip(1);
    }

    void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    void OnParameterChange(string _parameter) {
        // Applies the selected index of whichever group fired to the current tab's models.
        tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[_parameter].selected, true, tr_cameraLocation);
    }

    void OnTabChange(int _previousTab, int _currentTab) {
        CancelInvoke();
        // Tab numbers arrive 1-based, so tab 3 sets currentTab to 2. Numbers of 5 or more leave
        // every model as it is.
        if (_currentTab < 5) {
            tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected, false, tr_cameraLocation);
            currentTab = _currentTab - 1;
            tabs[currentTab].LoadSelectedModel(parameter.toggleGroup[tabs[currentTab].toggleGroupNames].selected, true, tr_cameraLocation);
        }
        Invoke("ShowTip", 1);
    }

}
