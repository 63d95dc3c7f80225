/*
 * Shows one joint setup at a time, matching the six tabs registered at start. Each tab change
 * resets the camera, activates only the selected setup, and schedules tip 1 one second later after
 * cancelling a pending one.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO060801_TypesOfJointsInHumanBody : MonoBehaviour
{
    public GameObject[] go_setups;

    private string[] str_tabs = { "ballAndSocketJoint", "pivotalJoint", "hingeJoint", "saddleJoint", "glidingJoint", "fixedJoint" };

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
        int _numberOfTabs = str_tabs.Length;
        for (int _i = 0; _i < _numberOfTabs; _i++)
        {
            // Only setup 0 starts active; go_setups needs at least as many entries as str_tabs.
            go_setups[_i].SetActive(_i == 0);
        }

        Invoke("ShowTip", 1);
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

    private void OnTabChange(int _prev, int _current)
    {
        CancelInvoke();
        CameraManager.ResetCamera();

        int _numberOfTabs = str_tabs.Length;
        for (int _i = 0; _i < _numberOfTabs; _i++)
        {
            // The tab number minus 1 picks the active setup, e.g. tab 4 shows go_setups[3]; all
            // other setups are deactivated.
            go_setups[_i].SetActive(_i == _current - 1);
        }

        Invoke("ShowTip", 1f);
    }
}
