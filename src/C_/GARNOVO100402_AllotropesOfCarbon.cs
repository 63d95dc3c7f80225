/*
 * Registers three tabs and, on each tab change, moves the camera to the matching location and
 * target pair. After 0.1 s it hides the previously shown allotrope model and shows the new one,
 * then shows tip 1 two seconds later. Tab number n maps to slot n-1, so tr_cameraLocations,
 * tr_cameraTargets and go_allotropes must be ordered alike and hold at least three entries. Tab 4
 * is ignored.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100402_AllotropesOfCarbon : MonoBehaviour 
{
    #region VARIABLES 
    //Transform
    [SerializeField]
    Transform[] tr_cameraTargets;
    [SerializeField]
    Transform[] tr_cameraLocations;

    //Alotropes
    [SerializeField]
    [Header("Allotropes")]
    GameObject[] go_allotropes;

    /// <summary>
    /// Index into the three arrays of the model shown now; previousAllotropeId keeps the one to
    /// hide once SwitchAllotropeGameObjects runs.
    /// </summary>
    short allotropeId;
    short previousAllotropeId;

    string str_graphite = "graphite";
    string str_diamond = "diamond";
    string str_fullerene = "fullerene";
    #endregion

    #region UNITY_CALLBACK
    private void Start()
    {
        CreateUI();
        SubscribeEvents();

        Invoke("ShowTip", 2f);
    }
    void ShowTip()
    {
        UIManager.ShowTip(1);
    }
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    #endregion

    #region CUSTOM_FUNCTIONS
    void CreateUI()
    {
        UIManager.AddTab(str_graphite);
        UIManager.AddTab(str_diamond);
        UIManager.AddTab(str_fullerene);
    }
    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }
    void OnTabChange(int _prevTab, int _currentTab)
    {
        //Disable tip tab
        if (_currentTab == 4)
            return;

        // CancelInvoke with no arguments drops every pending Invoke on this behaviour, including a
        // queued ShowTip or a model swap from an earlier tab click.
        CancelInvoke();

        previousAllotropeId = allotropeId;
        // Tabs arrive 1-based, so tab 1 becomes index 0.
        allotropeId = (short)(_currentTab - 1);

        SwitchTab();
    }
    void SwitchTab()
    {
        CameraManager.ChangeCameraWindow(tr_cameraLocations[allotropeId], tr_cameraTargets[allotropeId], 1f, true);
        Invoke("SwitchAllotropeGameObjects", 0.1f);
    }
    void SwitchAllotropeGameObjects()
    {
        go_allotropes[previousAllotropeId].SetActive(false);
        go_allotropes[allotropeId].SetActive(true);

        Invoke("ShowTip", 2f);
    }
    #endregion
}
