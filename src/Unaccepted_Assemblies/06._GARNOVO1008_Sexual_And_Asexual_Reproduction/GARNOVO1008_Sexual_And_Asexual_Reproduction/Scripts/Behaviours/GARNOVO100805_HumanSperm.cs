/*
 * Switches between two scene setups, a sperm view and a cross-section view, each with its own
 * camera location. Start creates both tabs and subscribes OnTabChange, and OnDestroy unsubscribes
 * it. Each tab change stops running coroutines and starts SceneSwap. Moving toward the cross
 * section, the camera moves first and the setups swap after 2 s. Moving back, the setups swap
 * immediately and the camera then moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
public class GARNOVO100805_HumanSperm : MonoBehaviour
{
    public GameObject[] go_setups;
    public Transform[] tr_camLocations;

    // Tabs
    string[] str_tabs = { "sperm", "crossSection" };


    // Use this for initialization
    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    #region UI
    void CreateUI()
    {
        // Tab for sperm animation
        UIManager.AddTab(str_tabs[0]);

        // Tab for cross section animation
        UIManager.AddTab(str_tabs[1]);
    }

    void SetInitialParameters()
    {
    }

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
    }
    #endregion UI

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    #region Event Handelers
    void OnTabChange(int _prevTab, int _currentTab)
    {
        StopAllCoroutines();
        // Only a tab value of 2 takes the focusing branch. Any other value, including 1, restores
        // the first setup.
        StartCoroutine(SceneSwap(_currentTab == 2));
    }

    IEnumerator SceneSwap(bool _isFocusing = true)
    {
        if (_isFocusing)
        {
            CameraManager.ChangeCameraLocation(tr_camLocations[1], 2f, bIsParent: true);
            yield return new WaitForSeconds(2);
            go_setups[0].SetActive(false);
            go_setups[1].SetActive(true);
        }
        else
        {
            go_setups[0].SetActive(true);
            go_setups[1].SetActive(false);
            CameraManager.ChangeCameraLocation(tr_camLocations[0], 2f, bIsParent: true);
            yield return new WaitForSeconds(2);
        }
    }
    #endregion Event Handelers
}
