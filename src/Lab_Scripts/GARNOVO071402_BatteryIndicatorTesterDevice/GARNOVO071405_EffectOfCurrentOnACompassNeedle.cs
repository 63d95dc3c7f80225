using UnityEngine;
using PelmeLix;

/// <summary>
/// Logic of development for GARNOVO071405_EffectOfCurrentOnACompassNeedle.
/// Subject : Physical Science.
/// Grade: 8.
/// </summary>
public class GARNOVO071405_EffectOfCurrentOnACompassNeedle : MonoBehaviour
{
    #region DATA_MEMBERS

    //Parameter data of application.
    private ParameterData parameter = null;

    #region REFERENCES

    //Plug key sprites.
    public Sprite[] spr_plugKey = null;

    //Plug key component.
    public PlugKey scr_plugKey = null;

    //Compass component.
    public Compass scr_compass = null;

    //Bulb intensity control component.
    public BulbIntensityControl scr_bulb = null;

    //Mmaterial of current flow wire.
    public Material mat_wireCurrent = null;

    //Battery transform.
    public Transform tr_battery = null;
    #endregion

    //Indicates whether circuit is on.
    private bool isOn = false;

    //Id of current flow shader to control it.
    private int shaderId_isCurrentFlowing = 0;

    #region PARAMETER_KEYS
    private string str_tabSim = "simulation";
    private string str_plugKey = "plugKey";
    private string str_voltage = "voltage";
    #endregion
    #endregion

    #region MONOBEHAVIOUR
    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    #endregion

    #region UI

    /// <summary>
    /// Builds all UI related to this application.
    /// </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_tabSim);
        UIManager.AddWorldSpaceButton(str_tabSim, str_plugKey, scr_plugKey.transform, new Vector3(0f, 1.5f, 0f), spr_plugKey);
        UIManager.AddSlider(str_tabSim, str_voltage, "V", 1.5f, 12f, 5f, 1);
        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Called when set parameters to default values.
    /// </summary>
    private void SetInitialParameters()
    {
        shaderId_isCurrentFlowing = Shader.PropertyToID("_IsCurrentFlowing");
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
        OnVoltageChange();
        // The scene always starts with the circuit off.
        OnCircuitOFF();
    }

    /// <summary>
    /// Called when voltage changes from interface.
    /// </summary>
    private void OnVoltageChange()
    {
        // One cell per 1.5 volts, rounded up. For example, 5 V gives 3.33, so 4 cells; 1.5 V gives
        // 1 cell and 12 V gives 8. tr_battery needs at least 8 children to show 12 V in full.
        int batteryCount = Mathf.CeilToInt(Utilities.GetRoundedTo(parameter.slider[str_voltage].value, 1) / 1.5f);
        for (int i = 0; i < tr_battery.childCount; i++)
        {
            tr_battery.GetChild(i).gameObject.SetActive(i < batteryCount);
        }
    }

    /// <summary>
    /// Called when circuit is switched-off.
    /// </summary>
    private void OnCircuitOFF()
    {
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
        scr_compass.NeedDeflection(0f);
        scr_bulb.SetBulbIntensity(0f);
    }
    #endregion

    #region EVENTS

    /// <summary>
    /// Subscribes to events.
    /// </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
        // The material is a shared asset, so it is returned to no current and the flowing state
        // does not carry into its next use.
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
    }

    /// <summary>
    /// Unsubscribes from events.
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Called when some parameter changes from interface.
    /// </summary>
    /// <param name="_parameter">Parameter key.</param>
    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_plugKey)
        {
            OnPlugKeyToggle();
        }
        // While on, a voltage change reapplies bulb intensity and needle deflection, then updates
        // the visible cells.
        if(_parameter == str_voltage && isOn)
        {
            OnCircuitON();
        }
        if(_parameter == str_voltage)
        {
            OnVoltageChange();
        }
    }

    /// <summary>
    /// Toggles plugkey.
    /// </summary>
    private void OnPlugKeyToggle()
    {
        parameter.worldSpaceButton[str_plugKey].Disable();
        // The button stays disabled until the key finishes moving. Its callback re-enables it.
        isOn = !isOn;
        if (isOn)
        {
            // The circuit turns on only once the key is fully placed.
            scr_plugKey.PlaceKey(OnCircuitON);
        }
        else
        {
            // Switching off does not wait for the key to come out. Only the button waits for the
            // removal to finish.
            scr_plugKey.RemoveKey(ShowPluGeyButton);
            OnCircuitOFF();
            UIManager.ShowTip(2);
        }
    }

    /// <summary>
    /// Called when circuit is switched-on.
    /// </summary>
    private void OnCircuitON()
    {
        ShowPluGeyButton();
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 1f);
        // Arguments give the slider range 1.5–12 V and the intensity range 0.8–3. The deflection
        // below maps that intensity range onto 0–90 degrees.
        float intensity = Utilities.GetLinearValue(1.5f, 12f, 0.8f, 3f, parameter.slider[str_voltage].value);
        scr_bulb.SetBulbIntensity(intensity);
        float angleOfDeflection = Utilities.GetLinearValue(0.8f, 3f, 0f, 90f, intensity);
        // The angle is measured the other way round, so a 90-degree deflection becomes 270.
        angleOfDeflection = 360f - angleOfDeflection;
        scr_compass.NeedDeflection(angleOfDeflection);
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// Shows plugkey toggle after placement/removal is completed.
    /// </summary>
    private void ShowPluGeyButton()
    {
        parameter.worldSpaceButton[str_plugKey].Enable();
    }
    #endregion
}
