/*
 * Registers four tabs with the UI manager. On each tab change it shows the matching table object,
 * moves the camera to that tab's location and applies that tab's pan values. go_tables,
 * tr_cameraLocations, vec2_x and vec2_y are parallel arrays indexed by currentTab, so each needs
 * at least one entry per tab. A tip is scheduled two seconds after start and after every handled
 * tab change.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100501_ClassificationOfElements : MonoBehaviour {
    #region Variables

    [SerializeField]
    private Transform tr_cameraTarget;
    [SerializeField]
    private Transform[] tr_cameraLocations;
    [SerializeField]
    private GameObject[] go_tables;
    [SerializeField]
    private Vector2[] vec2_x;
    [SerializeField]
    private Vector2[] vec2_y;

    private ParameterData parameters;

    string[] tabs = {
        "tab1Name", "tab2Name", "tab3Name", "tab4Name"
    };

    private int currentTab;

    #endregion
    #region Functions

    private void Start() {
        CreateUI();
        SubscribeEvents();
        SetInitialParameters();
    }

    private void CreateUI() {
        for (int i = 0; i < tabs.Length; i++) {
            UIManager.AddTab(tabs[i]);
        }

        parameters = UIManager.GetParameterData();
    }

    private void SubscribeEvents() {
        UIManager.OnTabChange += OnTabChange;
    }

    private void SetInitialParameters() {
        go_tables[0].SetActive(true);
        for (int i = 1, l = go_tables.Length; i < l; i++) {
            go_tables[i].SetActive(false);
        }

        SetCameraPan();
        UIManager.DisableViewCube(true);

        // Invoked by name, so renaming ShowTip would silently stop the tip.
        Invoke("ShowTip", 2);
    }

    private void ShowTip() {
        UIManager.ShowTip(1);
    }

    private void OnDestroy() {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents() {
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnTabChange(int _previousTab, int _currentTab) {
        // Tabs arrive numbered from 1, so tab 3 selects index 2. The number tabs.Length + 1 (5
        // here) is ignored and leaves the current table, camera and pending tip untouched.
        if (_currentTab == tabs.Length + 1)
            return;

        // Drops a tip still pending from the previous change, so only one fires, two seconds after
        // the latest switch.
        CancelInvoke();

        go_tables[currentTab].SetActive(false);
        currentTab = _currentTab - 1;
        go_tables[currentTab].SetActive(true);

        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab], tr_cameraTarget, 0.1f, false, true);
        SetCameraPan();

        Invoke("ShowTip", 2);
    }

    private void SetCameraPan() {
        CameraManager.SetCameraPan(vec2_x[currentTab].x, vec2_x[currentTab].y, vec2_y[currentTab].x, vec2_y[currentTab].y);
    }
    #endregion
}
