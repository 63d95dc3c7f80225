/*
 * Shows one of two wing models based on a two-option toggle group and moves the camera to a
 * matching viewpoint. Start looks up the scene transforms, registers a tab and toggle group with
 * the UI manager and keeps its parameter data. Only then does it subscribe to parameter changes,
 * so the handler always finds that data set. Each change hides both wings, shows the selected one,
 * retargets the camera and, after a short delay, sets the orbit radius limits for that view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO100904_AnalogousOrgans : MonoBehaviour {
    private Transform tr_cameraLocation;
    private Transform tr_cameraTarget;

    private Transform tr_cameraLocation2;
    private Transform tr_cameraTarget2;

    private Transform tr_birdWing;
    private Transform tr_batWing;

    private int toggleSelected;
    #region Parameter String
    string str_analogousOrgans;
    List<string> str_differentAnalogousOrgans;
    PelmeLix.ParameterData parameters;
    #endregion

    private string tab;

    public GARNOVO100904_AnalogousOrgans()
    {
        str_analogousOrgans = " ";
        // Toggle order matters: index 0 is the bird wing and index 1 the bat wing, as read back in
        // OnParameterChange.
        str_differentAnalogousOrgans = new List<string> { "birdWing", "batWing" };
        tab = "tab1Name";
    }

    void Start() {
        GetReferences();
        CreateUI();
        SubscribeEvents();
    }

    private void GetReferences() {
        tr_cameraLocation = transform.Find("CameraSetup/CameraLocation");
        tr_cameraTarget = transform.Find("CameraSetup/CameraTarget");

        tr_cameraLocation2 = transform.Find("CameraSetup/CameraLocation2");
        tr_cameraTarget2 = transform.Find("CameraSetup/CameraTarget2");

        tr_birdWing = transform.Find("Setup/Bird_Wing_Skeleton");
        tr_batWing = transform.Find("Setup/Bat_Wing");
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    private void CreateUI() {
        PelmeLix.UIManager.AddTab( tab );
        PelmeLix.UIManager.AddToggleGroup( tab, str_analogousOrgans, str_differentAnalogousOrgans );

        parameters = PelmeLix.UIManager.GetParameterData();

        // The tip is invoked by method name as a string, so renaming ShowTip stops it from being
        // called without any compile error.
        Invoke("ShowTip", 0.1f);        
    }

    void ShowTip() {
        PelmeLix.UIManager.ShowTip(1);
    }

    private void SubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents() {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange( string _parameter ) {
        // The argument is ignored and the selected index is read from the toggle group keyed by
        // str_analogousOrgans. Any index other than 0 takes the bat wing branch.
        toggleSelected = parameters.toggleGroup[str_analogousOrgans].selected;

        if( toggleSelected == 0 ) {
            DisableAllFossils();
            DisplayBirdWing();

            CameraManager.ChangeCameraTarget( tr_cameraLocation, tr_cameraTarget, 0.0f, false, true );
            StartCoroutine(ChangeCameraOrbitRadius( 0.3f, 0.7f ));
        }
        else {
            DisableAllFossils();
            DisplayBatWing();

            CameraManager.ChangeCameraTarget( tr_cameraLocation2, tr_cameraTarget2, 0.0f, false, true );
            StartCoroutine(ChangeCameraOrbitRadius( 0.45f, 0.7f ));
        }
    }

    /// <summary>
    /// Applies the limits 0.1 seconds after the camera retarget in OnParameterChange. For example,
    /// the bird view ends with minimum 0.3 and maximum 0.7.
    /// </summary>
    IEnumerator ChangeCameraOrbitRadius( float _min, float _max ) {
        yield return new WaitForSeconds( 0.1f );
        
        CameraManager.orbitRadius.maximum = _max;
        CameraManager.orbitRadius.minimum = _min;
    }

    /// <summary>
    /// Both wings are hidden first, so only the selected one is visible after each change.
    /// </summary>
    private void DisableAllFossils() {
        tr_birdWing.gameObject.SetActive(false);
        tr_batWing.gameObject.SetActive(false);
    }

    private void DisplayBirdWing() {
        tr_birdWing.gameObject.SetActive(true);
    }

    private void DisplayBatWing() {
        tr_batWing.gameObject.SetActive(true);
    }
}
