/*
 * Runs a two-tab Moon scene: an orbit view, and a phases view in which a day slider from 1 to 30
 * sets where the Moon sits around the Earth. Start builds the tabs, the slider and the names
 * toggle, sets the Moon's starting spin, hides the phase canvases and subscribes to input and UI
 * events. Each frame, unless the slider is being pressed, Update advances the revolution angle and
 * writes a matching value to the slider. The Earth and Moon transforms move only in OnDayChange,
 * which runs when the slider parameter changes. Changing tab moves the camera, and 0.1 s later
 * resets every angle and shows or hides the canvases.
 */
using PelmeLix;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO081702_PhasesOfMoon : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField] private Transform tr_cameraTarget;
    /// <summary>
    /// Camera positions indexed by tab number minus one.
    /// </summary>
    [SerializeField] private Transform[] tr_cameraLocations;

    [Space(20)]
    [SerializeField] private Transform tr_earthSetup;
    [SerializeField] private Transform tr_moonSetup;
    [SerializeField] private GameObject go_canvasForShowingMoonRenderTexture;
    [SerializeField] private GameObject go_canvasForShowingNamesOfPhases;
    
    private ParameterData parameterData;

    private Transform tr_earth;
    private float angleOfRotationOfEarth;

    private Transform tr_moon;
    private float angleOfRevolutionOfMoon;
    private float angleofRotationOfMoon;

    /// <summary>
    /// Keys shared with UIManager; OnParameterChange compares against them to tell which control
    /// changed.
    /// </summary>
    private string str_theMoon = "theMoon";
    private string str_phasesOfMoon = "phasesOfMoon";
    private string str_moonPhasesWindow = "moonPhasesWindow";
    private string str_visibiltyOfMoon = "visibilityOfMoon";
    private string str_namesOfPhases = "namesOfPhases";

    /// <summary>
    /// Seconds per Earth day; together with the 30-day counts below it sets every animation rate.
    /// </summary>
    private float timeForEarthToCompleteOneRotation = 2f;
    private int numberOfDaysToCompleteOneRotation = 30;
    private int numberOfDaysToCompleteOneRevolution = 30;
    /// <summary>
    /// Moon spin offset at day 1; OnDayChange adds it again so the spin keeps this starting
    /// orientation.
    /// </summary>
    private float initialAngleOfRotationOfMoon = 80f;

    /// <summary>
    /// Zero-based tab index: 0 is the orbit view and 1 is the phases view.
    /// </summary>
    private short currentTab;
    private bool shouldUpdate = true;
    /// <summary>
    /// Has to start equal to the toggle's initial value of true, because OnShowNamesOfPhasesToggle
    /// flips this flag instead of reading the toggle.
    /// </summary>
    private bool isShowNamesOfPhases = true;

    // Start is called before the first frame update
    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void GetReferences()
    {
        tr_earth = tr_earthSetup.GetChild(0);
        tr_moon = tr_moonSetup.GetChild(0);
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_theMoon);

        UIManager.AddTab(str_phasesOfMoon);
        var _tempData = new System.Collections.Generic.List<string>();
        // Builds one label per day, "1" to "30", for the slider.
        for (int _i = 1; _i <= numberOfDaysToCompleteOneRevolution; _i++)
        {
            _tempData.Add(_i.ToString());
        }
        UIManager.AddSlider(str_phasesOfMoon, str_visibiltyOfMoon, string.Empty, 1f, numberOfDaysToCompleteOneRevolution, 1f, 3, null, _tempData);
        UIManager.AddToggle(str_phasesOfMoon, str_namesOfPhases, true);

        // Fetched after the controls are added so the slider and the toggle can be looked up by
        // their keys.
        parameterData = UIManager.GetParameterData();

        Invoke(nameof(ShowTip), 1f);
    }

    private void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    private void SetInitialParameters()
    {
        angleofRotationOfMoon = initialAngleOfRotationOfMoon;

        DisableCanvases();
    }

    private void DisableCanvases()
    {
        go_canvasForShowingMoonRenderTexture.SetActive(false);
        go_canvasForShowingNamesOfPhases.SetActive(false);
    }

    private void SubscribeEvents()
    {
        InputManager.OnUIClick += OnUIClick;
        InputManager.OnUIRelease += OnUIRelease;
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents()
    {
        InputManager.OnUIClick -= OnUIClick;
        InputManager.OnUIRelease -= OnUIRelease;
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Stops the automatic advance while the slider is pressed, so Update does not overwrite the
    /// user's drag every frame.
    /// </summary>
    private void OnUIClick()
    {
        if (InputManager.GetUIPointerData().pressingObject == null)
            return;
        // Matching is by the object name "Slider", so any pressed UI object with that name pauses
        // the animation.
        if (InputManager.GetUIPointerData().pressingObject.name == "Slider")
            shouldUpdate = false;
    }

    private void OnUIRelease()
    {
        if (InputManager.GetUIPointerData().pressedObject == null)
            return;
        if (InputManager.GetUIPointerData().pressedObject.name == "Slider")
            shouldUpdate = true;
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab 3 leaves the camera, the angles and the canvases as they are.
        if (_currentTab == 3)
            return;

        currentTab = (short)(_currentTab - 1);

        CameraManager.ChangeCameraWindow(tr_cameraLocations[(int) currentTab], tr_cameraTarget);

        // SwitchTab runs 0.1 s after the camera change is requested; a second tab change within
        // that time queues another call.
        Invoke(nameof(SwitchTab), .1f);
    }

    private void SwitchTab()
    {
        // Every tab switch starts the cycle again from angle 0 and resumes animation.
        angleOfRevolutionOfMoon = 0f;
        angleofRotationOfMoon = initialAngleOfRotationOfMoon;
        angleOfRotationOfEarth = 0f;

        shouldUpdate = true;

        if (currentTab == 0)
        {
            DisableCanvases();

            // The orbit view allows panning, while the phases view keeps manual rotation but turns
            // panning off.
            CameraManager.isManualRotationNeeded = true;
            CameraManager.isPanRequired = true;
        }
        else
        {
            UIManager.ShowTip(1);

            EnableCanvases();

            CameraManager.isManualRotationNeeded = true;
            CameraManager.isPanRequired = false;
        }
    }

    private void EnableCanvases()
    {
        go_canvasForShowingMoonRenderTexture.SetActive(true);
        EnableCanvasForNamesOfPhases();
    }

    private void EnableCanvasForNamesOfPhases()
    {
        go_canvasForShowingNamesOfPhases.SetActive(isShowNamesOfPhases);
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_visibiltyOfMoon)
        {
            OnDayChange();
        }
        else if(_parameter == str_namesOfPhases)
        {
            OnShowNamesOfPhasesToggle();
        }
    }

    private void OnDayChange()
    {
        // The slider value can have a fraction: the Moon's angles are taken from the whole value
        // and the Earth's spin from the fraction.
        var _day = parameterData.slider[str_visibiltyOfMoon].value;

        angleOfRevolutionOfMoon = Utilities.GetLinearValue(1, numberOfDaysToCompleteOneRevolution, 0, 360, _day);
        // Spin gets the same bounds as revolution, so it differs from the revolution angle only by
        // the fixed 80° offset.
        angleofRotationOfMoon = Utilities.GetLinearValue(1, numberOfDaysToCompleteOneRevolution, 0, 360, _day) + initialAngleOfRotationOfMoon;
        angleOfRotationOfEarth = GetAngleFromDayForEarth(_day);

        UpdateObjects();
    }

    /// <summary>
    /// Uses only the fraction of the day: 15.25 gives 0.25, and Lerp(0, 360, 0.25) = 90°, so the
    /// Earth makes one full turn per slider day.
    /// </summary>
    private float GetAngleFromDayForEarth(float _day)
    {
        var _intPart = Mathf.Floor(_day);
        var _decimalPart = _day - _intPart;

        return Mathf.Lerp(0, 360, _decimalPart);
    }
    
    private void UpdateObjects()
    {
        RotateEarth();

        RotateMoon();

        RevolveMoonAroundEarth();
    }

    // The Earth will always rotate from west to east without pause.
    private void RotateEarth()
    {
        // At 2 s per rotation the step is 180° per second times frame time; it is added after the
        // angle is applied, so the transform shows the angle as it stood on entry.
        var _angleToRotate = 360 / timeForEarthToCompleteOneRotation * Time.deltaTime;

        // In Unity, we can take the angle to rotate from 0-360 only. If it is more that it will lead to undesired movement.
        if (angleOfRotationOfEarth >= 360f)
        {
            angleOfRotationOfEarth = angleOfRotationOfEarth - 360f;
        }

        tr_earth.localEulerAngles = new Vector3(0, -angleOfRotationOfEarth, 0);

        angleOfRotationOfEarth += _angleToRotate;
    }

    private void RotateMoon()
    {
        // 360 / (30 × 2) = 6° per second times frame time, applied after the current angle is set.
        var _angleToRotate = 360 / (numberOfDaysToCompleteOneRotation * timeForEarthToCompleteOneRotation) * Time.deltaTime;

        // In Unity, we can take the angle to rotate from 0-360 only. If it is more that it will lead to undesired movement.
        if (angleofRotationOfMoon >= 360f)
        {
            angleofRotationOfMoon = angleofRotationOfMoon - 360f;
        }

        // The −10° tilt on x stays fixed; only the y spin changes.
        tr_moon.localEulerAngles = new Vector3(-10, -angleofRotationOfMoon, 0);

        angleofRotationOfMoon += _angleToRotate;
    }

    private void RevolveMoonAroundEarth()
    {
        // Semi-axes in local units: the ellipse spans ±3 on x and ±2.114 on z.
        var _majorSemiAxisLength = 3f;
        var _minorSemiAxisLength = 2.114f;

        if (angleOfRevolutionOfMoon >= 360f)
        {
            angleOfRevolutionOfMoon = angleOfRevolutionOfMoon - 360f;
        }

        // Finds the parameter angle whose point lies on the ray at angleOfRevolutionOfMoon; Atan
        // covers only −90° to 90°, so the block below mirrors the far half.
        var _angleInRadian = Mathf.Atan(_majorSemiAxisLength * Mathf.Tan(angleOfRevolutionOfMoon * Mathf.Deg2Rad) / _minorSemiAxisLength);

        var _xPos = _majorSemiAxisLength * Mathf.Cos(_angleInRadian);
        var _zPos = _minorSemiAxisLength * Mathf.Sin(_angleInRadian);

        if (angleOfRevolutionOfMoon > 90f && angleOfRevolutionOfMoon < 270f)
        {
            _xPos = -_xPos;
            _zPos = -_zPos;
        }

        // Tilts the orbit: y is 0 at x = 0 and grows with |x| to −0.2668 at x = 3, and the sign
        // flip below turns it into +0.2668 at x = −3.
        var _yPos = Mathf.Lerp(0f, -0.2668f, Mathf.Abs(_xPos) / _majorSemiAxisLength);

        if (_xPos < 0f)
        {
            _yPos = -_yPos;
        }

        // Moves the setup parent, which leaves the child mesh's own spin untouched.
        tr_moonSetup.localPosition = new Vector3(_xPos, _yPos, _zPos);
    }
    
    private void OnShowNamesOfPhasesToggle()
    {
        isShowNamesOfPhases = !isShowNamesOfPhases;
        
        EnableCanvasForNamesOfPhases();
    }

    private void Update()
    {
        if (!shouldUpdate)
            return;
        
        IncrementAngleOfRevolutionOfMoonAndSliderValue();
    }

    // The Moon revolves around the Earth in an elliptical orbit.
    // It takes 27.3 Earth days to complete one revoulation around the Earth.
    // For us 1 Earth day will be equal to 2 seconds.
    private void IncrementAngleOfRevolutionOfMoonAndSliderValue()
    {
        // 360 / (30 × 2) = 6° per second, so one full revolution takes 60 seconds.
        var _angleToRevolve = 360 / (numberOfDaysToCompleteOneRevolution * timeForEarthToCompleteOneRotation) * Time.deltaTime;
        
        angleOfRevolutionOfMoon += _angleToRevolve;

        // The angle is not wrapped here; it is passed to the slider with the 0–360 and 1–30
        // bounds.
        parameterData.slider[str_visibiltyOfMoon].value = Utilities.GetLinearValue(0, 360, 1, numberOfDaysToCompleteOneRevolution, angleOfRevolutionOfMoon);
    }
}
