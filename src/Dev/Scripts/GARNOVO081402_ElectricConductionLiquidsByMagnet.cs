/*
 * Runs a circuit demo in which a plug key closes a circuit through a chosen liquid, and the
 * resulting current animates the wires and deflects a compass. Start adds a tab with a world-space
 * plug-key button and a liquid toggle group, then listens for UIManager parameter changes. Current
 * is voltage times the selected liquid's conductivity, divided by the largest possible current.
 * That 0–1 value sets both the wire shader speed and the compass angle. The plug-key button is
 * disabled while the key animates and is re-enabled by a PlugKey callback.
 */
using UnityEngine;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO081402_ElectricConductionLiquidsByMagnet : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private Sprite[] sprite_plugKey;

    [Header("Plug key")]
    [SerializeField] private Transform tr_plugKey;

    [Header("Liquid")]
    [SerializeField] private MeshRenderer mr_liquid;
    [SerializeField] private Material[] mat_liquids;
    [SerializeField] private GameObject[] go_liquidLabels;    

    [Header("Circuit")]
    [SerializeField] private Material mat_circuit;

    [Header("Compass")]
    [SerializeField] private Compass compass;    

    private string str_simulation;
    private string str_plugKey;
    private string str_selectLiquid;
    private List<string> ls_liquids;
    private ParameterData parameterData;

    private PlugKey plugKey;

    private int shaderId_isCurrentFlowing, shaderId_masterSpeed;

    private float fixedVoltage;
    private float circuitCurrent, normalizedCircuitCurrent, maxCircuitCurrent;
    private int currentLiquid;
    private bool isPlugKeyClosed;
    private float[] liquidConductivity;
    private float maxLiquidConductivity;

    public GARNOVO081402_ElectricConductionLiquidsByMagnet()
    {
        str_simulation = "simulation";
        str_plugKey = "plugKey";
        str_selectLiquid = "selectLiquid";
        // This order must match mat_liquids, go_liquidLabels and liquidConductivity, because the
        // toggle group's selected index indexes all of them.
        ls_liquids = new List<string>() { "lemonJuice", "vinegar", "tapWater", "milk", "vegetableOil", "honey" };
        parameterData = new ParameterData();

        fixedVoltage = 2;
        // With voltage 2, lemon juice gives a current of 20 and tap water gives 3; the two zero
        // entries leave the wires idle even with the key closed.
        liquidConductivity = new float[] { 10, 10, 1.5f, 5, 0, 0};
    }
   
    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        // Clears the wire animation values written to mat_circuit so they don't stay on the
        // material after this object goes away.
        mat_circuit.SetFloat(shaderId_isCurrentFlowing, 0);
        mat_circuit.SetFloat(shaderId_masterSpeed, 0);
        UnsubscribeEvents();
    }

    private void GetReferences()
    {
        plugKey = tr_plugKey.GetComponent<PlugKey>();
    }
    
    private void CreateUI()
    {
        UIManager.AddTab(str_simulation);

        UIManager.AddWorldSpaceButton(str_simulation, str_plugKey, tr_plugKey, new Vector3(0, 1.5f, 0), sprite_plugKey);

        UIManager.AddToggleGroup(str_simulation, str_selectLiquid, ls_liquids);
        // Fetched after the controls are added; ShowButton, HideButton and OnLiquidChange look up
        // entries in it by key.
        parameterData = UIManager.GetParameterData();
    }
    
    private void SetInitialParameters()
    {
        maxLiquidConductivity = GetMaxLiquidFactor();
        // With the current table, 2 * 10 = 20. The division in CalculateCircuitCurrent relies on
        // at least one conductivity being above zero.
        maxCircuitCurrent = fixedVoltage * maxLiquidConductivity;

        shaderId_isCurrentFlowing = Shader.PropertyToID("_IsCurrentFlowing");
        shaderId_masterSpeed = Shader.PropertyToID("_MasterSpeed");

        mr_liquid.material = mat_liquids[0];

        // The key starts open and the normalized current is 0, so this switches the wire flow off
        // at startup.
        ControlCurrentInWires();

        int total = go_liquidLabels.Length;
        // Starts at 1 so that only the first label, which matches mat_liquids[0], stays visible.
        for (int i = 1; i < total; i++)
        {
            go_liquidLabels[i].SetActive(false);
        }
    }

    /// <summary>
    /// Starts from 0, so negative conductivities could never become the maximum.
    /// </summary>
    private float GetMaxLiquidFactor()
    {
        int listTotal = liquidConductivity.Length;
        float currentValue = 0;

        for (int i = 0; i < listTotal; i++)
        {
            if(liquidConductivity[i] > currentValue)
            {
                currentValue = liquidConductivity[i];
            }
        }
        return currentValue;
    }
    
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }
    
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_plugKey)
        {
            OnPlugKeyToggle();
        }
        else if (_parameter == str_selectLiquid)
        {
            OnLiquidChange();
        }
    }

    private void OnPlugKeyToggle()
    {
        HideButton(str_plugKey);

        // The button is hidden until the PlugKey callback fires, so the key can't be toggled again
        // mid-animation.
        isPlugKeyClosed = !isPlugKeyClosed;

        if (isPlugKeyClosed)
        {
            plugKey.PlaceKey(OnPlaceKey);
        }
        else
        {
            plugKey.RemoveKey(OnRemoveKeyEnd);
            // Runs immediately while the removal animation plays; OnRemoveKeyEnd only restores the
            // button.
            OnRemoveKey();
        }
    }

    private void OnPlaceKey()
    {
        ShowButton(str_plugKey);

        ControlCompassAndCurrent();
        ShowTip();
    }

    private void ShowTip()
    {
        if (isPlugKeyClosed)
        {
            // The tip index is 1-based, so selecting vinegar (index 1) shows tip 2.
            UIManager.ShowTip(currentLiquid + 1);
        }
    }

    private void ControlCompassAndCurrent()
    {
        CalculateCircuitCurrent();
        ControlCurrentInWires();
        ControlCompassDeflection();
    }

    private void CalculateCircuitCurrent()
    {
        if (isPlugKeyClosed)
        {
            circuitCurrent = fixedVoltage * liquidConductivity[currentLiquid];
        }
        else
        {
            circuitCurrent = 0;
        }
        // Example: tap water with the key closed gives 3 / 20 = 0.15.
        normalizedCircuitCurrent = circuitCurrent / maxCircuitCurrent;
    }

    private void ControlCurrentInWires()
    {
        if (isPlugKeyClosed && normalizedCircuitCurrent != 0)
        {
            mat_circuit.SetFloat(shaderId_isCurrentFlowing, 1);
            // A normalized current of 0.15 gives a speed of 0.6, and lemon juice at 1 gives 4.
            mat_circuit.SetFloat(shaderId_masterSpeed, Mathf.Lerp(0, 4, normalizedCircuitCurrent));
        }
        else
        {
            mat_circuit.SetFloat(shaderId_isCurrentFlowing, 0);
        }
    }

    private void ControlCompassDeflection()
    {
        // No current maps to 180 and full current to 270, so tap water gives 193.5.
        compass.NeedDeflection(Mathf.Lerp(180, 270, normalizedCircuitCurrent));
    }

    private void OnRemoveKey()
    {
        compass.NeedDeflection(180);
        ControlCompassAndCurrent();
    }

    private void OnRemoveKeyEnd()
    {
        ShowButton(str_plugKey);
    }
    
    private void OnLiquidChange()
    {
        // Hides the previous label before currentLiquid is overwritten with the toggle group's
        // selection.
        go_liquidLabels[currentLiquid].SetActive(false);
        currentLiquid = parameterData.toggleGroup[str_selectLiquid].selected;
        go_liquidLabels[currentLiquid].SetActive(true);

        mr_liquid.material = mat_liquids[currentLiquid];

        ControlCompassAndCurrent();
        // ShowTip does nothing while the key is open, so switching liquids with an open circuit
        // shows no tip.
        ShowTip();
    }

    #region UI
    private void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    #endregion
}
