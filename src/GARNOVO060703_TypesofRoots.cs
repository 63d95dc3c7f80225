/*
 * Switches between two root setups, one per tab, and moves the camera to each tab's location,
 * target and pan values. The camera move starts at once, but the objects swap 0.2 s later through
 * Invoke. The one-second tip follows the same timing as at start.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO060703_TypesofRoots : MonoBehaviour
{
    [SerializeField] private Tab[] tabs;
    private short currentTab;

    private string[] str_tabs = { "taproot", "fibrousRoot" };

    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI()
    {
        int _numberOfTabs = str_tabs.Length;
        for (int _i = 0; _i < _numberOfTabs; _i++)
        {
            UIManager.AddTab(str_tabs[_i]);
        }
    }

    private void SetInitialParameters()
    {
        SwitchObjects();
        Invoke("ShowTip", 1);
    }

    private void SwitchObjects()
    {
        tabs[currentTab].go.SetActive(true);
        // 1 - currentTab picks the other entry, so tabs must hold exactly two entries.
        tabs[1 - currentTab].go.SetActive(false);
    }

    private void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Also cancels a SwitchObjects call still pending from a quick earlier tab change, so only
        // the latest tab's swap runs.
        CancelInvoke();

        currentTab = (short)(_currentTab - 1);
        // currentTab is already set, so the delayed swap uses the new tab, e.g. _currentTab 2
        // activates tabs[1].
        Invoke("SwitchObjects", 0.2f);
        SetCameraParameters();

        Invoke("ShowTip", 1f);
    }

    private void SetCameraParameters()
    {
        CameraManager.ChangeCameraWindow(tabs[currentTab].tr_cameraLocation, tabs[currentTab].tr_cameraTarget, 0.5f, true);
        CameraManager.SetCameraPan(tabs[currentTab].vec2_xPan.x, tabs[currentTab].vec2_xPan.y, tabs[currentTab].vec2_yPan.x, tabs[currentTab].vec2_yPan.y);
    }

    [System.Serializable]
    private struct Tab
    {
        public GameObject go;
        
        public Transform tr_cameraTarget;
        public Transform tr_cameraLocation;

        public Vector2 vec2_xPan;
        public Vector2 vec2_yPan;
    }
}
