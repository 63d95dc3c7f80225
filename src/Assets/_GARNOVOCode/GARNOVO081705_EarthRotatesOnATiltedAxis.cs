/*
 * Sets up the Earth's tilt scene: one tab with two toggles that show or hide the equatorial and
 * orbital planes, and a Sun label that is hidden when the camera is far away. Start builds the UI,
 * subscribes to camera and parameter events, and then applies the first label and plane states.
 * The toggle handlers read each toggle's current state into the stored flag and apply it to the
 * matching object.
 */
using PelmeLix;
using UnityEngine;

public class GARNOVO081705_EarthRotatesOnATiltedAxis : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField] private Transform[] tr_cameraLocations;
    [SerializeField] private Transform tr_cameraTarget;
    
    [Space(20)]
    [SerializeField] private GameObject go_equatorialPlane;
    [SerializeField] private GameObject go_orbitalPlane;
    [SerializeField] private GameObject go_sunLabel;

    private ParameterData parameterData;
    
    private string[] str_tabs = new string[] { "solarSystem", "mercury", "venus", "earth", "mars", "jupiter", "saturn", "uranus", "neptune" };
    private string str_earthsTilt = "earthsTilt";
    private string str_equatorialPlane = "equatorialPlane";
    private string str_orbitalPlane = "orbitalPlane";

    /// <summary>
    /// Starting values for both toggles and both planes, so the UI and the scene begin in
    /// agreement.
    /// </summary>
    private bool isEquatorialPlaneOn = true;
    private bool isOrbitalPlaneOn = true;

    // Start is called before the first frame update
    private void Start()
    {
        CreateUI();
        SubscribeEvents();
        SetInitialParameters();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_earthsTilt);
        UIManager.AddToggle(str_earthsTilt, str_equatorialPlane, isEquatorialPlaneOn);
        UIManager.AddToggle(str_earthsTilt, str_orbitalPlane, isOrbitalPlaneOn);

        parameterData = UIManager.GetParameterData();

        Invoke(nameof(ShowTip), 1f);
    }

    /// <summary>
    /// Tips 1 and 2 appear one second after start, and tip 3 one second after that.
    /// </summary>
    private void ShowTip()
    {
        UIManager.ShowTip(1);
        UIManager.ShowTip(2);
        Invoke(nameof(ShowTip3), 1f);
    }

    private void ShowTip3()
    {
        UIManager.ShowTip(3);
    }

    private void SubscribeEvents()
    {
        CameraManager.OnCameraChange += OnCameraChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void SetInitialParameters()
    {
        // Applies the label and plane states once, since no camera or toggle event has fired yet.
        OnCameraChange();
        SetEquatorialPlane();
        SetOrbitalPlane();
    }
    
    private void SetEquatorialPlane()
    {
        go_equatorialPlane.SetActive(isEquatorialPlaneOn);
    }
    
    private void SetOrbitalPlane()
    {
        go_orbitalPlane.SetActive(isOrbitalPlaneOn);
    }

    private void OnCameraChange()
    {
        float _distanceBewteenSunAndCamera = Vector3.Distance(transform.position, CameraManager.tr_mainCamera.position);

        // The Sun label shows only within 500 units of this object, and still shows at exactly
        // 500.
        if (_distanceBewteenSunAndCamera > 500f)
        {
            go_sunLabel.SetActive(false);
        }
        else
        {
            go_sunLabel.SetActive(true);
        }
    }

    private void UnsubscribeEvents()
    {
        // The events are static, so the handlers are removed here to keep them from calling this
        // destroyed component.
        CameraManager.OnCameraChange -= OnCameraChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_equatorialPlane)
        {
            OnEquatorialPlaneToggle();
        }
        else if (_parameter == str_orbitalPlane)
        {
            OnOrbitalPlaneToggle();
        }
    }
    
    private void OnEquatorialPlaneToggle()
    {
        // Reads the toggle's real state instead of flipping the flag, so repeated events cannot
        // leave the flag out of step with the toggle.
        isEquatorialPlaneOn = parameterData.toggle[str_equatorialPlane].isOn;

        SetEquatorialPlane();
    }
    
    private void OnOrbitalPlaneToggle()
    {
        isOrbitalPlaneOn = parameterData.toggle[str_orbitalPlane].isOn;

        SetOrbitalPlane();
    }
}
