/*
 * Switches a male anatomy scene between three tabs: body with reproductive organs, a closer view
 * of the reproductive system, and a sperm model. Start fetches the scene objects, adds the tabs,
 * shows the body and reproductive system with the sperm hidden, and subscribes to tab changes.
 * Each tab change first hides all three objects, then activates the ones for the new tab and moves
 * the camera to that tab's location and target pair.
 */
using System.Collections;
using System.Collections.Generic;
using PelmeLix;
using UnityEngine;
using UnityEngine.UI;


public class GARNOVO100801_MaleReproductionSystem : MonoBehaviour
{
    #region OBJECT REFERENCE
    private Transform tr_cameraLocation;
    private Transform tr_cameraTarget;
    private Transform tr_cameraLocationForTab2;
    private Transform tr_cameraTargetForTab2;
    private Transform tr_cameraLocationForTab3;
    private Transform tr_cameraTargetForTab3;

    /// <summary>
    /// The three objects toggled per tab. Reset hides all of them, and each tab's method turns its
    /// own objects back on.
    /// </summary>
    private Transform tr_maleReproductiveSystem;
    private Transform tr_maleBody;
    private Transform tr_sperm;
    #endregion OBJECT REFERENCE

    #region DEAFULT STUFFS
    private string[] tabs = { "tab1Name", "tab2Name", "sperm" };  //THE TABS IN THE UI - CLASSIFICATION OF PARAMETERS
    private ParameterData parameters;
    #endregion DEAFULT STUFFS

    // Use this for initialization
    void Start ()
    {
        // SetInitialParameters switches objects fetched by GetReferences, so it must run after it.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// transform.Find searches below this object and returns null for a missing path. The SetActive
    /// calls on the body, system and sperm would then throw.
    /// </summary>
    private void GetReferences()
    {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");
        tr_cameraLocationForTab2 = transform.Find("CameraSetup/CameraLocationForTab2");
        tr_cameraTargetForTab2 = transform.Find("CameraSetup/CameraTargetForTab2");
        tr_cameraLocationForTab3 = transform.Find("CameraSetup/CameraLocationForTab3");
        tr_cameraTargetForTab3 = transform.Find("CameraSetup/CameraTargetForTab3");
        tr_maleBody = transform.Find("Setup/Male Human Body");
        tr_maleReproductiveSystem = transform.Find("Setup/Human Reproductive System Male");
        tr_sperm = transform.Find("Setup/Sperm");
    }

    /// <summary>
    /// This method creates the UI.
    /// </summary>
    private void CreateUI()
    {
        for (int _index = 0; _index < tabs.Length; _index++)
        {
            UIManager.AddTab(tabs[_index]);
        }

        parameters = UIManager.GetParameterData();
        Invoke("ShowTip", 0.1f);
    }

    /// <summary>
    /// This method shows the body and the reproductive system and hides the sperm.
    /// </summary>
    private void SetInitialParameters()
    {
        tr_maleBody.gameObject.SetActive(true);
        tr_maleReproductiveSystem.gameObject.SetActive(true);
        tr_sperm.gameObject.SetActive(false);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// This method subscribes to events
    /// </summary>
    private void SubscribeEvents()
    {
      
        UIManager.OnTabChange += OnTabChange;
    }

    /// <summary>
    /// This method unsubscribes to the events
    /// </summary>
    private void UnsubscribeEvents()
    {
       
        UIManager.OnTabChange -= OnTabChange;
    }
   
    /// <summary>
    /// This method changes the tab accordingly.
    /// </summary>
    /// <param name="_previousTab"></param>
    /// <param name="_currentTab"></param>
    private void OnTabChange(int _previousTab, int _currentTab)
    {
        // Reset clears the scene first, so each tab shows only what its case re-enables. The
        // 1-based tab number is shifted to 0-based, so tab 1 maps to case 0.
        Reset();
        StartCoroutine(TabChangeProcess(_currentTab - 1));
        UIManager.ShowTip(1);
    }

    private void Reset()
    {
        tr_maleBody.gameObject.SetActive(false);
        tr_maleReproductiveSystem.gameObject.SetActive(false);
        tr_sperm.gameObject.SetActive(false);
    }

    /// <summary>
    /// The switch runs immediately when StartCoroutine is called, because it comes before the only
    /// yield. Values outside 0 to 2 match no case and leave all three objects hidden.
    /// </summary>
    IEnumerator TabChangeProcess(int _currentTab)
    {
        switch (_currentTab)
        {
            case 0:
                PositionOfGenitals();
                break;

            case 1:
                HumanReproductiveSystem();
                break;

            case 2:
                Sperm();
                break;
        }
        yield return new WaitForSeconds(.5f);
    }

    private void PositionOfGenitals()
    {
        tr_maleBody.gameObject.SetActive(true);
        tr_maleReproductiveSystem.gameObject.SetActive(true);
        // The same objects as the second tab; the two tabs differ only in the camera pair.
        CameraManager.ChangeCameraTarget(tr_cameraLocation, tr_cameraTarget, 1f, false, true);
    }

    private void HumanReproductiveSystem()
    {
        tr_maleBody.gameObject.SetActive(true);
        tr_maleReproductiveSystem.gameObject.SetActive(true);
        CameraManager.ChangeCameraTarget(tr_cameraLocationForTab2, tr_cameraTargetForTab2, 1f, false, true);
    }

    private void Sperm()
    {
        tr_sperm.gameObject.SetActive(true);
        // The only tab that hides the body and reproductive system, with a shorter 0.5 s camera
        // move.
        CameraManager.ChangeCameraTarget(tr_cameraLocationForTab3, tr_cameraTargetForTab3, .5f, false, true);
    }
}
