using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PelmeLix;

/// <summary>
/// A circuit made of batteries, a plug key, a bulb and a selectable liquid. Current is voltage ×
/// liquid conductivity, normalized to 0–1 to drive the wire flow speed and bulb brightness.
/// </summary>
public class GARNOVO081401_ElectricConductionInLiquids : MonoBehaviour
{
    #region serialized_variables

    [Header("UI")]
    [SerializeField] private Sprite[] sprite_plugKey;

    [Header("Plug key")]
    [SerializeField] private Transform tr_plugKey;

    [Header("Bulb")]
    [SerializeField] private LensFlare lf_bulb;

    [Header("Liquid")]
    [SerializeField] private MeshRenderer mr_liquid;
    [SerializeField] private Material[] mat_liquids;
    [SerializeField] private GameObject[] go_liquidLabels;

    [Header("Circuit")]
    [SerializeField] private Material mat_circuit;

    [Header("Battery setup")]
    [SerializeField] private GameObject[] go_batteries;

    #endregion

    #region private_variables

    /* [Constant string] */
    // [Normal string]
    string str_simulation = "simulation";

    string str_plugKey = "plugKey";

    string str_voltage = "voltage";

    string str_selectLiquid = "selectLiquid";
    /// <summary>
    /// The order must match liquidConductivity, mat_liquids and go_liquidLabels, because the toggle
    /// index picks the same entry in each.
    /// </summary>
    List<string> ls_liquids = new List<string>{ "lemonJuice", "vinegar", "distilledWater", "tapWater", "mercury"};
    
    // [Units]
    string str_voltageUnit = "voltageUnit";

    /* [Constant float] */
    #region constant

    // [Normal float]
    float minVoltage = 1.5f;
    float maxVoltage = 9f;
    float defaultVolatge = 5f;

    #endregion

    /* Classes */
    ParameterData parameterData = new ParameterData();
    PlugKey plugKey;
    BulbIntensityControl bic_bulb;
    
    /* Shader ID's */
    int shaderId_isCurrentFlowing, shaderId_masterSpeed;

    /* [Normal floats] */
    float currentVoltage;
    float circuitCurrent, normalizedCircuitCurrent, maxCircuitCurrent;
    /// <summary>
    /// Index 2 has zero conductivity, so with that liquid the bulb stays dark and the wires show no
    /// flow even when the key is closed.
    /// </summary>
    float[] liquidConductivity = new float[] {10, 10, 0, 1.5f, 15};
    int currentLiquid;
    float maxLiquidConductivity;

    /* [Normal bools] */
    bool isPlugKeyClosed;
    bool isCircuitClosed;

    #endregion

    #region unity_functions

    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    private void OnDestroy()
    {
        /* Values should be reset at the end */
        mat_circuit.SetFloat(shaderId_isCurrentFlowing, 0);
        // mat_circuit is set directly on the material asset, not on a renderer instance, so values
        // written during play would outlive the scene unless reset here.
        mat_circuit.SetFloat(shaderId_masterSpeed, 0);

        UnsubscribeEvents();
    }

    #endregion

    #region custom_functions

    #region initialize_functions

    /// <summary>
    /// This is to initialize any reference that are needed prior to any parameters
    /// </summary>
    private void GetReferences()
    {
        plugKey = tr_plugKey.GetComponent<PlugKey>();
        bic_bulb = lf_bulb.GetComponent<BulbIntensityControl>();
    }

    /// <summary>
    /// This is to create any UI elements required for any parameter
    /// </summary>
    private void CreateUI()
    {
        /* Adding tabs */
        UIManager.AddTab(str_simulation);

        /* Adding buttons */
        UIManager.AddWorldSpaceButton(str_simulation, str_plugKey, tr_plugKey, new Vector3(0, 1.5f, 0), sprite_plugKey);

        /* Adding sliders */
        UIManager.AddSlider(str_simulation, str_voltage, str_voltageUnit, minVoltage, maxVoltage, defaultVolatge, 1);

        /* Adding Toggle groups */
        UIManager.AddToggleGroup(str_simulation, str_selectLiquid, ls_liquids);
        
        /* Get parameter data */
        parameterData = UIManager.GetParameterData();
    }

    /// <summary>
    /// This is to set the initial value of parameters
    /// </summary>
    private void SetInitialParameters()
    {
        /* Dededuction variables for normalizing values */
        maxLiquidConductivity = GetMaxLiquidFactor();

        /* Old slider values */
        currentVoltage = defaultVolatge;

        /* Maximum circuit current = Max voltage * Max liquid conductivity */
        maxCircuitCurrent = maxVoltage * maxLiquidConductivity;

        /* Shader ID */
        shaderId_isCurrentFlowing = Shader.PropertyToID("_IsCurrentFlowing");
        shaderId_masterSpeed = Shader.PropertyToID("_MasterSpeed");

        /* Liquid Label */
        mr_liquid.material = mat_liquids[0];

        // This runs while the key is still open, so the wires start with no flow.
        ControlCurrentInWires();

        // Only label 0 stays visible, matching the first liquid material set above.
        for(int _count = go_liquidLabels.Length, i = 1; i < _count; ++i)
            go_liquidLabels[i].SetActive(false);
    }

    float GetMaxLiquidFactor()
    {
        int _count = liquidConductivity.Length;
        float _maxValue = 0;

        for(int i=0; i < _count; i++)
        {
            if(liquidConductivity[i] > _maxValue) _maxValue = liquidConductivity[i];
        }

        return _maxValue;
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    #endregion

    #region event_functions

    /// <summary>
    /// Called whenever parameter parameter get changed | Plugdrag, Slider, etc
    /// </summary>
    /// <param name="_parameter"></param>
    private void OnParameterChange(string _parameter)
    {
        if(_parameter == str_plugKey)
            OnPlugKeyToggle();
        else if(_parameter == str_voltage)
            OnVoltageChange();
        else if(_parameter == str_selectLiquid)
            OnLiquidChange();
    }

    /// <summary>
    /// Called when plug key got toggled on plug key button is pressed
    /// </summary>
    void OnPlugKeyToggle()
    {
        // The button stays disabled until the key animation's callback re-enables it, so toggles
        // cannot overlap.
        HideButton(str_plugKey);
        isPlugKeyClosed = !isPlugKeyClosed;

        if(isPlugKeyClosed) plugKey.PlaceKey(OnPlaceKey);
        else 
        {
            plugKey.RemoveKey(OnRemoveKeyEnd);
            // On removal the current drops at once while the key is still moving. On placement it
            // rises only after the key is in place.
            OnRemoveKey();
        }
    }

    /// <summary>
    /// Called when plug key is on plug key place
    /// </summary>
    void OnPlaceKey()
    {
        ShowButton(str_plugKey);

        ControlBulbIntensityAndCurrent();
        ShowTip();
    }

    void ShowTip()
    {
        // Tip numbers start at 1, one per liquid.
        if(isPlugKeyClosed) UIManager.ShowTip(currentLiquid+1);
    }

    /// <summary>
    /// Combination of ControlBulbIntensity, ControlCurrentInWires
    /// </summary>
    void ControlBulbIntensityAndCurrent()
    {
        CalculateCircuitCurrent();
        ControlCurrentInWires();
        ControlBulbIntensity();
    }

    /// <summary>
    /// Calculates current between circuit
    /// </summary>
    void CalculateCircuitCurrent()
    {
        // For example, 5 V with vinegar gives 5 × 10 = 50, normalized 50 / 135 ≈ 0.37. That means
        // a wire speed of about 2.96 and a bulb intensity of about 3.7.
        if(isPlugKeyClosed) circuitCurrent = currentVoltage * liquidConductivity[currentLiquid];
        else 
        {
            circuitCurrent = 0;
            normalizedCircuitCurrent = 0;
        }
        
        normalizedCircuitCurrent = circuitCurrent / maxCircuitCurrent;
    }

    /// <summary>
    /// Controls Current flow in the wires [Shader.float: _IsCurrentFlowing, _MasterSpeed]
    /// </summary>
    void ControlCurrentInWires()
    {
        /* Current flow in the wires */
        if(isPlugKeyClosed && normalizedCircuitCurrent != 0) 
        {
            mat_circuit.SetFloat(shaderId_isCurrentFlowing, 1);
            mat_circuit.SetFloat(shaderId_masterSpeed, Mathf.Lerp(0, 8, normalizedCircuitCurrent));
        }
        else mat_circuit.SetFloat(shaderId_isCurrentFlowing, 0);
    }

    /// <summary>
    /// Controls Intensity of bulb
    /// </summary>
    void ControlBulbIntensity()
    {
        /* Outputs */
        if(!isPlugKeyClosed) bic_bulb.SetBulbIntensity(0);
        else bic_bulb.SetBulbIntensity(Mathf.Lerp(0, 10, normalizedCircuitCurrent));
    }

    /// <summary>
    /// Called when plug key start removing
    /// </summary>
    void OnRemoveKey()
    {
        ControlBulbIntensityAndCurrent();
    }

    /// <summary>
    /// Called when plug key removed
    /// </summary>
    void OnRemoveKeyEnd()
    {
        ShowButton(str_plugKey);
    }

    /// <summary>
    /// Called whenever slider value changes of voltage
    /// </summary>
    void OnVoltageChange()
    {
        currentVoltage = parameterData.slider[str_voltage].value;
        ShowBatteries();
        ControlBulbIntensityAndCurrent();
    }

    void ShowBatteries()
    {
        int _count = go_batteries.Length;
        // One battery per 1.5 V, rounded up: 5 V shows 4 batteries and 9 V shows 6. Counts beyond
        // the array length are ignored.
        int _showCount = (int)Mathf.Ceil(currentVoltage / 1.5f);

        for(int i=0; i < _count; ++i)
        {
            go_batteries[i].SetActive(i < _showCount);
        }
    }

    /// <summary>
    /// Called when OnLiquidChange is fired
    /// </summary>
    void OnLiquidChange()
    {
        // The old label is hidden before currentLiquid is overwritten, since that is the only
        // record of which label is showing.
        go_liquidLabels[currentLiquid].SetActive(false);

        currentLiquid = parameterData.toggleGroup[str_selectLiquid].selected;
        go_liquidLabels[currentLiquid].SetActive(true);
        mr_liquid.material = mat_liquids[currentLiquid];

        ControlBulbIntensityAndCurrent();
        ShowTip();
    }

    /// <summary>
    /// Unlocks UI element by its key
    /// </summary>
    /// <param name="_buttonKey"></param>
    void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }
    /// <summary>
    /// Locks UI element by its key
    /// </summary>
    /// <param name="_buttonKey"></param>
    void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    #endregion

    #endregion
}
