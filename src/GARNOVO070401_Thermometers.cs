/*
 * Switches between two thermometer tabs, showing one model per tab and moving the camera to that
 * tab's location and target. The clinical tab has a world-space zoom button on the kink. Each
 * press toggles between a close view, with a narrower vertical orbit range (±60) and panning off,
 * and the tab's normal view, with ±90 and panning on. Changing tabs undoes any zoom, restores the
 * normal orbit limits and reschedules the tip.
 */
using UnityEngine;

public class GARNOVO070401_Thermometers : MonoBehaviour {

    [Header("Camera")]
    [SerializeField]
    private Transform[] tr_cameraTargets;
    [SerializeField]
    private Transform[] tr_cameraLocations;
    [SerializeField]
    private Transform tr_cameraLocationForKink, tr_cameraTargetForKink;

    [Header("Thermometers")]
    [SerializeField]
    private GameObject[] go_thermometers;

    [Space]
    [SerializeField]
    private Transform tr_kink;

    private PelmeLix.ParameterData parameterData;

    /// <summary>
    /// Zero-based tab index, 0 or 1, used to index the camera arrays and go_thermometers.
    /// </summary>
    private short currentTab;
    private bool isZoomedIn;

    private string str_clinicalThermometer = "clinicalThermometer",
        str_zoom = "zoom",
        str_labThermometer = "labThermometer";

    private string[] str_zooms = {
        "zoomIn",
        "zoomOut"
    };

    private void Start () {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void CreateUI () {
        PelmeLix.UIManager.AddTab(str_clinicalThermometer);
        PelmeLix.UIManager.AddWorldSpaceButton(str_clinicalThermometer, str_zoom, tr_kink, new Vector3(-0.15f, 0f, 0f), null, str_zooms);

        PelmeLix.UIManager.AddTab(str_labThermometer);

        parameterData = PelmeLix.UIManager.GetParameterData();
    }

    private void SetInitialParameters () {
        SwitchObjects();
		Invoke("ShowTip", 0.5f);
    }

    /// <summary>
    /// Expects exactly two thermometers. With currentTab 1, element 1 is shown and element 0 is
    /// hidden.
    /// </summary>
    private void SwitchObjects () {
        go_thermometers[currentTab].SetActive(true);
        go_thermometers[1 - currentTab].SetActive(false);
    }

    private void ShowTip () {
        PelmeLix.UIManager.ShowTip(1);
    }

    private void SubscribeEvents () {
        PelmeLix.UIManager.OnTabChange += OnTabChange;
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy () {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents () {
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnTabChange (int _prevTab, int _currentTab) {
		CancelInvoke();
        // The event's tab number starts at 1, so tab 2 becomes index 1.
        currentTab = (short)(_currentTab - 1);
        CameraManager.ChangeCameraTarget(tr_cameraLocations[currentTab], tr_cameraTargets[currentTab], 1f);
        SwitchObjects();
        // Returns the zoom button to its starting state and clears isZoomedIn, so the next press
        // zooms in again.
        ResetButton();
        isZoomedIn = false;
        CameraManager.orbitAngle.y.minimum = -90f;
        CameraManager.orbitAngle.y.maximum = 90f;
        CameraManager.isPanRequired = true;
		Invoke("ShowTip", 0.5f); 
    }

    private void OnParameterChange (string _parameter) {
        if (_parameter == str_zoom) {
            OnZoomIn();
        }
    }

    private void OnZoomIn () {
        isZoomedIn = !isZoomedIn;

        if (isZoomedIn) {
            CameraManager.ChangeCameraTarget(tr_cameraLocationForKink, tr_cameraTargetForKink, 1f);
            CameraManager.orbitAngle.y.minimum = -60f;
            CameraManager.orbitAngle.y.maximum = 60f;
        }
        else {
            // Zooming out always returns to the first tab's view, the tab that owns the zoom
            // button.
            CameraManager.ChangeCameraTarget(tr_cameraLocations[0], tr_cameraTargets[0], 1f);
            CameraManager.orbitAngle.y.minimum = -90f;
            CameraManager.orbitAngle.y.maximum = 90f;
        }

        CameraManager.isPanRequired = !isZoomedIn;
    }

    private void ResetButton () {
        parameterData.worldSpaceButton[str_zoom].Reset();
    }
}
