/*
 * Simulates the battery and plug-key circuit with a voltmeter across the bulb, computing both the
 * current through a 20-ohm load and the voltage across it. UIManager changes reach
 * OnParameterChange, which sends them to handlers. Each handler recomputes the two values and then
 * refreshes the bulb, both meter texts and two wire-flow materials. Placing the plug key updates
 * the circuit straight away, and the animation callback only re-enables the button and shows tips.
 * Reversing the battery locks the inputs for 1.6 seconds and zeroes the readings, then recomputes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO101202_PotentialDifference : MonoBehaviour
{
    private string str_keyTab1 = "tab1";
    private string str_keySupplyVoltage = "voltage";
    private List<string> ls_supplyVoltage = new List<string> { "1.5V", "3V", "4.5V", "6V" };
    private string str_keyReverseBattery = "reverseBattery";
    private string str_keyPlugKey = "plugKey";

    private bool isPlugKeyOn = false;
    private bool isBatteryReversed = false;

    public Sprite[] spr_plugKey = null; // 0 - off, 1 - on

    private ParameterData parameterData = null;
    public Transform tr_plugKey = null;
    public GameObject go_bulbFlare = null;
    private BulbIntensityControl scr_bulbIntensity = null;

    private float supplyVoltageValue = 1.5f;
    /// <summary>
    /// One-based slider step, also the number of visible cells; GetSupplyVoltage keeps it in step
    /// with supplyVoltageValue.
    /// </summary>
    private int voltageSelectionId = 1;
    private float currentInCircuit = 0f;
    private float bulbIntensity = 0f;
    /// <summary>
    /// Signed volts across the bulb: it equals the supply voltage, is negated when the battery is
    /// reversed, and is zero while the key is out.
    /// </summary>
    private float voltageAcrossBulb = 0;

    private DigitalMeter scr_ammeterReading = null;
    private DigitalMeter scr_voltmeterReading = null;

    public Material mat_wireCurrentFlow = null;
    /// <summary>
    /// Material for the voltmeter leads; its flow speed depends only on battery direction.
    /// </summary>
    public Material mat_wireCurrentFlowVoltmeter;

    private float wireCurrentSpeed = 0;
    private Transform[] tr_batteries = new Transform[4];
    private Cell[] scr_reverseBattery = new Cell[4];

    private PlugKey scr_plugKeyUpDown = null;

    private void Start()
    {
        // CreateUI runs first so parameterData exists before handlers read it, and subscribing
        // last means handlers only run once references and initial state are set.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_keyTab1);
        UIManager.AddSlider(str_keyTab1, str_keySupplyVoltage, string.Empty, 1, 4, 1, 0, null, ls_supplyVoltage);
        UIManager.AddToggle(str_keyTab1, str_keyReverseBattery, false);
        UIManager.AddWorldSpaceButton(str_keyTab1, str_keyPlugKey, tr_plugKey, new Vector3(0f, 0.5f, 0f), spr_plugKey, (string[])null);

        // Fetched after all controls are added, because handlers look up the slider, toggle and
        // button in it by key.
        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        scr_ammeterReading = transform.Find("SceneSetup/MilliAmmeter").GetComponent<DigitalMeter>();
        scr_voltmeterReading = transform.Find("SceneSetup/Voltmeter").GetComponent<DigitalMeter>();

        tr_batteries[0] = transform.Find("SceneSetup/Battery/Cell1");
        scr_reverseBattery[0] = tr_batteries[0].GetComponent<Cell>();
        tr_batteries[1] = transform.Find("SceneSetup/Battery/Cell2");
        scr_reverseBattery[1] = tr_batteries[1].GetComponent<Cell>();
        tr_batteries[2] = transform.Find("SceneSetup/Battery/Cell3");
        scr_reverseBattery[2] = tr_batteries[2].GetComponent<Cell>();
        tr_batteries[3] = transform.Find("SceneSetup/Battery/Cell4");
        scr_reverseBattery[3] = tr_batteries[3].GetComponent<Cell>();

        scr_plugKeyUpDown = transform.Find("SceneSetup/PlugKey").GetComponent<PlugKey>();
        scr_bulbIntensity = go_bulbFlare.GetComponent<BulbIntensityControl>();

        isPlugKeyOn = false;
        isBatteryReversed = false;
        supplyVoltageValue = 1.5f;
        voltageSelectionId = 1;

        SetBatteries();
        FindCircuitCurrentVoltageAcrossBulb();
        // The bulb is set dark directly here rather than through ChangeBulbIntensity; with the key
        // out both values are already zero.
        bulbIntensity = 0;
        voltageAcrossBulb = 0;
        scr_bulbIntensity.SetBulbIntensity(bulbIntensity);
        SetAmmeterVoltmeterReading();
        HideWireCurrent();
        
    }

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnParameterChange(string _parameterName)
    {
        if (_parameterName == str_keyPlugKey)
        {
            // Each press flips the key state; the button stays disabled until PlugKeyCallBack
            // runs.
            isPlugKeyOn = !isPlugKeyOn;
            OnPlugKeyToggle();
        }
        else if (_parameterName == str_keySupplyVoltage)
        {
            // Tip 1 is shown on every voltage change, before the circuit is recalculated.
            UIManager.ShowTip(1);
            OnVoltageChange();
        }
        else if (_parameterName == str_keyReverseBattery)
        {
            OnBatteryReverse();
        }
    }

    private void OnPlugKeyToggle()
    {
        parameterData.worldSpaceButton[str_keyPlugKey].Disable();
        if (isPlugKeyOn)
        {
            // Values update here while the key is still moving, so the bulb and meters react at
            // once.
            scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
            FindCircuitCurrentVoltageAcrossBulb();
            SetWirecurrentflowSpeedDirection();
            ShowWireCurrent();           
        }
        else
        {
            scr_plugKeyUpDown.RemoveKey(PlugKeyCallBack);
            FindCircuitCurrentVoltageAcrossBulb();
            HideWireCurrent();
        }
        // Runs for both key states, lighting or darkening the bulb and refreshing both meters.
        ChangeBulbIntensity();
        SetAmmeterVoltmeterReading();
    }

    private void ShowTip3()
    {
        UIManager.ShowTip(3);
    }

    private void PlugKeyCallBack()
    {
        parameterData.worldSpaceButton[str_keyPlugKey].Enable();
        UIManager.ShowTip(2);
        // Tip 3 follows tip 2 after one second; Invoke finds ShowTip3 by its name string.
        Invoke("ShowTip3", 1);
    }

    private void OnVoltageChange()
    {
        GetSupplyVoltage();
        SetBatteries();
        FindCircuitCurrentVoltageAcrossBulb();
        ChangeBulbIntensity();
        // Flow speed is set even with the key out, but the flow is only shown when the key is in.
        SetWirecurrentflowSpeedDirection();
        if (isPlugKeyOn)
        {
            ShowWireCurrent();
        }
        SetAmmeterVoltmeterReading();
    }

    private void SetBatteries()
    {
        // Hides every cell, then shows the first voltageSelectionId of them; step 2 shows Cell1
        // and Cell2.
        for (int i = 0; i <= 3; i++)
        {
            tr_batteries[i].GetChild(0).GetComponent<Renderer>().enabled = false;
            tr_batteries[i].GetChild(1).GetComponent<Renderer>().enabled = false;
            tr_batteries[i].GetChild(2).GetComponent<Renderer>().enabled = false;
        }
        for (int i = 0; i < voltageSelectionId; i++)
        {
            tr_batteries[i].GetChild(0).GetComponent<Renderer>().enabled = true;
            tr_batteries[i].GetChild(1).GetComponent<Renderer>().enabled = true;
            tr_batteries[i].GetChild(2).GetComponent<Renderer>().enabled = true;
        }
    }

    private void OnBatteryReverse()
    {
        for (int i = 0; i < 4; i++)
        {
            // Every cell is rotated, and the flag keeps the value returned by Cell4, the last one.
            isBatteryReversed = scr_reverseBattery[i].RotateBattery();
        }
        StartCoroutine(RotatingBatteryCoroutine());
    }

    private IEnumerator RotatingBatteryCoroutine()
    {
        parameterData.slider[str_keySupplyVoltage].interactable = false;
        parameterData.toggle[str_keyReverseBattery].interactable = false;
        parameterData.worldSpaceButton[str_keyPlugKey].Disable();
        HideWireCurrent();
        // During the 1.6-second rotation both meters read zero and the bulb is dark, with the
        // inputs locked.
        currentInCircuit = 0;
        voltageAcrossBulb = 0;
        ChangeBulbIntensity();
        SetAmmeterVoltmeterReading();
        yield return new WaitForSeconds(1.6f);
        parameterData.slider[str_keySupplyVoltage].interactable = true;
        parameterData.toggle[str_keyReverseBattery].interactable = true;
        parameterData.worldSpaceButton[str_keyPlugKey].Enable();
        FindCircuitCurrentVoltageAcrossBulb();
        ChangeBulbIntensity();
        SetAmmeterVoltmeterReading();
        SetWirecurrentflowSpeedDirection();
        if (isPlugKeyOn)
        {
            ShowWireCurrent();
        }
    }

    private void GetSupplyVoltage()
    {
        // The slider value is cast to int; values outside 1 to 4 leave supplyVoltageValue
        // unchanged.
        voltageSelectionId = (int)parameterData.slider[str_keySupplyVoltage].value;
        switch (voltageSelectionId)
        {
            case 1:
                supplyVoltageValue = 1.5f;
                break;
            case 2:
                supplyVoltageValue = 3f;
                break;
            case 3:
                supplyVoltageValue = 4.5f;
                break;
            case 4:
                supplyVoltageValue = 6f;
                break;
        }
    }

    private void FindCircuitCurrentVoltageAcrossBulb()
    {
        float rho = 20;//Ohm
        if (isPlugKeyOn)
        {
            currentInCircuit = supplyVoltageValue / rho;

            // Reversal only applies while the key is in; with it out both values stay zero.
            if (isBatteryReversed)
                currentInCircuit = -currentInCircuit;

            // V = I × 20 gives back the signed supply voltage: 4.5 V reversed gives I = -0.225 A
            // and V = -4.5 V.
            voltageAcrossBulb = currentInCircuit * rho;
        }
        else
        {
            currentInCircuit = 0;
            voltageAcrossBulb = 0;
        }       
        
    }

    private void SetAmmeterVoltmeterReading()
    {
        // Both readings are the signed floats from ToString, so a reversed battery shows negative
        // values on both meters.
        scr_ammeterReading.text = currentInCircuit.ToString();
        scr_voltmeterReading.text = voltageAcrossBulb.ToString();
    }

    private void ChangeBulbIntensity()
    {
        float currentInAmps = Mathf.Abs(currentInCircuit);
        // Zero current is handled before the mapping so the bulb goes fully dark; nonzero
        // magnitudes of 0.075 to 0.3 A match the input range passed to GetLinearValue.
        if (currentInAmps == 0)
        {
            bulbIntensity = 0;
        }
        else
        {
            bulbIntensity = Utilities.GetLinearValue(0.075f, 0.3f, 2.5f, 5f, currentInAmps);
        }
        scr_bulbIntensity.SetBulbIntensity(bulbIntensity);
    }

    private void SetWirecurrentflowSpeedDirection()
    {
        // Signed current over -0.3 to 0.3 A is mapped onto -4 to 4 and negated for the shader, so
        // reversal flips the main wire flow.
        wireCurrentSpeed = Utilities.GetLinearValue(-0.3f, 0.3f, -4, 4, currentInCircuit);
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", -wireCurrentSpeed);
        // The voltmeter lead flow runs at a fixed 0.5 whose sign depends only on battery
        // direction, not on the selected voltage.
        if (!isBatteryReversed)
        {
            mat_wireCurrentFlowVoltmeter.SetFloat("_MasterSpeed", -0.5f);
        }
        else
        {
            mat_wireCurrentFlowVoltmeter.SetFloat("_MasterSpeed", 0.5f);
        }

    }

    private void ShowWireCurrent()
    {
        // Both materials switch together, so the voltmeter leads animate exactly when the main
        // wire does.
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 1);
    }

    private void HideWireCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 0);
    }
}
