/*
 * Simulates three resistors in parallel across a 3 V supply, with three tabs that share one plug
 * key and one circuit state. Tab 1 has sliders that pick 10, 20 or 30 ohm for each resistor, tab 2
 * shows voltmeters across each resistor, and tab 3 shows ammeters through each. Each slider or key
 * change recomputes the equivalent resistance, the main current, the branch currents and the wire
 * animation speeds, then writes the meter readings. Scene objects that belong to one tab are
 * visible only while that tab is active. A key press in any tab is mirrored to the other two
 * buttons.
 */
using PelmeLix;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO101208_ResistorsInParallel : MonoBehaviour
{


    #region Variables
    //Tab key names
    private string str_keyTab1 = "tab1";
    private string str_keyPlugKeyTab1 = "plugKey1";
    private string str_keyResistor1 = "Resistor1";
    /// <summary>
    /// Slider labels. Slider values 1, 2 and 3 pick these entries, and SetR1AndValue and its
    /// siblings map the same values to 10, 20 and 30 ohm.
    /// </summary>
    private List<string> ls_resistances = new List<string>() { "10ohm", "20ohm", "30ohm" };
    private string str_keyResistor2 = "Resistor2";
    private string str_keyResistor3 = "Resistor3";
    /// <summary>
    /// 1-based tab number compared against 1, 2 and 3; it starts at 1 and is updated by
    /// OnTabChange.
    /// </summary>
    private int currentTabId;

    private string str_keyTab2 = "tab2";
    private string str_keyPlugKeyTab2 = "plugKey2";

    private string str_keyTab3 = "tab3";
    private string str_keyPlugKeyTab3 = "plugKey3";

    //Boolean variables
    private bool isPlugKeyOn;

    //Script Variables
    public Sprite[] spr_plugKey;
    private PlugKey scr_plugKeyUpDown;
    private DigitalMeter scr_ammeterMain;
    private DigitalMeter scr_voltmeterMain;
    private DigitalMeter scr_voltmeterAcrossR1;
    private DigitalMeter scr_voltmeterAcrossR2;
    private DigitalMeter scr_voltmeterAcrossR3;
    private DigitalMeter scr_ammeterThroughR1;
    private DigitalMeter scr_ammeterThroughR2;
    private DigitalMeter scr_ammeterThroughR3;

    //Parameter Variables
    private ParameterData parameterData;

    //GameObject Variables
    private Transform tr_tab1ExclusiveScene;
    private Transform tr_tab2ExclusiveScene;
    private Transform tr_tab3ExclusiveScene;

    //float variables
    private float R1;
    private float R2;
    private float R3;
    private float REquivalent;
    private float supplyVoltageValue;
    private float mainCurrentInCircuit;
    private float voltageAcrossAllResistors;
    private float currentThroughR1;
    private float currentThroughR2;
    private float currentThroughR3;

    //Material Variables
    public Material mat_wireCurrentFlow;//current flow speed direction 
    public Material mat_wireCurrentFlowVoltmeter;
    public Material mat_wireCurrentFlowR1;
    public Material mat_wireCurrentFlowR2;
    public Material mat_wireCurrentFlowR3;
    private float wireCurrentSpeed;

    /// <summary>
    /// Three models per resistor, indexed by slider value minus one; after OnResistanceChange
    /// exactly one per resistor is active when its slider is 1 to 3.
    /// </summary>
    private Transform[] tr_ResistorsR1 = new Transform[3];
    private Transform[] tr_ResistorsR2 = new Transform[3];
    private Transform[] tr_ResistorsR3 = new Transform[3];
    #endregion

    #region Unity Callback Methods
    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }
    #endregion

    #region Set Circuit Parameters
    private void CreateUI()
    {
        UIManager.AddTab(str_keyTab1);
        // All three tabs attach their plug key button to the same key transform, so one key is
        // shown whichever tab is active.
        UIManager.AddWorldSpaceButton(str_keyTab1, str_keyPlugKeyTab1, transform.Find("SceneSetup/PlugKey/Key"), new Vector3(0f, 0.5f, 0f), spr_plugKey);
        // Sliders run from 1 to 3 with defaults 1, 2 and 3, so the first OnResistanceChange sets
        // R1 = 10, R2 = 20 and R3 = 30.
        UIManager.AddSlider(str_keyTab1, str_keyResistor1, string.Empty, 1f, 3f, 1f, 0, null, ls_resistances);
        UIManager.AddSlider(str_keyTab1, str_keyResistor2, string.Empty, 1f, 3f, 2f, 0, null, ls_resistances);
        UIManager.AddSlider(str_keyTab1, str_keyResistor3, string.Empty, 1f, 3f, 3f, 0, null, ls_resistances);

        UIManager.AddTab(str_keyTab2);
        UIManager.AddWorldSpaceButton(str_keyTab2, str_keyPlugKeyTab2, transform.Find("SceneSetup/PlugKey/Key"), new Vector3(0f, 0.5f, 0f), spr_plugKey);

        UIManager.AddTab(str_keyTab3);
        UIManager.AddWorldSpaceButton(str_keyTab3, str_keyPlugKeyTab3, transform.Find("SceneSetup/PlugKey/Key"), new Vector3(0f, 0.5f, 0f), spr_plugKey);

        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        isPlugKeyOn = false;

        tr_tab1ExclusiveScene = transform.Find("SceneSetup/Tab1ExclusiveScene").GetComponent<Transform>();
        tr_tab2ExclusiveScene = transform.Find("SceneSetup/Tab2ExclusiveScene").GetComponent<Transform>();
        tr_tab3ExclusiveScene = transform.Find("SceneSetup/Tab3ExclusiveScene").GetComponent<Transform>();

        scr_plugKeyUpDown = transform.Find("SceneSetup/PlugKey").GetComponent<PlugKey>();
        scr_ammeterMain = transform.Find("SceneSetup/MilliAmmeterMain").GetComponent<DigitalMeter>();
        scr_voltmeterMain = transform.Find("SceneSetup/VoltmeterMain").GetComponent<DigitalMeter>();

        // These meters sit under the tab 2 and tab 3 scenes, which EnableDisableSceneItems hides
        // while their tab is not current.
        scr_voltmeterAcrossR1 = tr_tab2ExclusiveScene.Find("VoltmeterAcrossR1").GetComponent<DigitalMeter>();
        scr_voltmeterAcrossR2 = tr_tab2ExclusiveScene.Find("VoltmeterAcrossR2").GetComponent<DigitalMeter>();
        scr_voltmeterAcrossR3 = tr_tab2ExclusiveScene.Find("VoltmeterAcrossR3").GetComponent<DigitalMeter>();

        scr_ammeterThroughR1 = tr_tab3ExclusiveScene.Find("MilliAmmeterThorughR1").GetComponent<DigitalMeter>();
        scr_ammeterThroughR2 = tr_tab3ExclusiveScene.Find("MilliAmmeterThorughR2").GetComponent<DigitalMeter>();
        scr_ammeterThroughR3 = tr_tab3ExclusiveScene.Find("MilliAmmeterThorughR3").GetComponent<DigitalMeter>();

        InitReistors();

        supplyVoltageValue = 3f;
        mainCurrentInCircuit = 0f;
        voltageAcrossAllResistors = 0f;
        currentThroughR1 = 0f;
        currentThroughR2 = 0f;
        currentThroughR3 = 0f;

        currentTabId = 1;

        // Reading the slider defaults here replaces the resistances set in InitReistors before any
        // reading is shown; then the wires start hidden and only the tab 1 items are visible.
        OnResistanceChange();
        HideWireCurrent();
        EnableDisableSceneItems();

    }

    private void InitReistors()
    {
        tr_ResistorsR1[0] = transform.Find("SceneSetup/Resistors/100OhmR1");
        tr_ResistorsR1[1] = transform.Find("SceneSetup/Resistors/200OhmR1");
        tr_ResistorsR1[2] = transform.Find("SceneSetup/Resistors/300OhmR1");

        tr_ResistorsR2[0] = transform.Find("SceneSetup/Resistors/100OhmR2");
        tr_ResistorsR2[1] = transform.Find("SceneSetup/Resistors/200OhmR2");
        tr_ResistorsR2[2] = transform.Find("SceneSetup/Resistors/300OhmR2");

        tr_ResistorsR3[0] = transform.Find("SceneSetup/Resistors/100OhmR3");
        tr_ResistorsR3[1] = transform.Find("SceneSetup/Resistors/200OhmR3");
        tr_ResistorsR3[2] = transform.Find("SceneSetup/Resistors/300OhmR3");

        R1 = 100f;
        R2 = 200f;
        R3 = 300f;
        // OnResistanceChange overwrites this value during setup.
        REquivalent = EquivalentResistanceInParallel();
    }
    #endregion

    #region Event Handlers
    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    private void OnTabChange(int _previousTab, int _currentTab)
    {
        // Readings are rewritten after the switch because the tab 2 and tab 3 meters are updated
        // only while their own tab is current.
        currentTabId = _currentTab;

        EnableDisableSceneItems();
        SetAmmeterVoltmeterReading();
    }

    private void EnableDisableSceneItems()
    {
        //disable all scene items
        tr_tab1ExclusiveScene.gameObject.SetActive(false);
        tr_tab2ExclusiveScene.gameObject.SetActive(false);
        tr_tab3ExclusiveScene.gameObject.SetActive(false);

        if (currentTabId == 1)
        {
            tr_tab1ExclusiveScene.gameObject.SetActive(true);
        }

        else if (currentTabId == 2)
        {
            tr_tab2ExclusiveScene.gameObject.SetActive(true);
        }

        else if (currentTabId == 3)
        {
            tr_tab3ExclusiveScene.gameObject.SetActive(true);
        }

    }

    private void OnParameterChange(string _parameter)
    {
        // Any of the three key buttons flips the one shared state, so pressing tab 2's key after
        // tab 1's turns the circuit off.
        if (_parameter == str_keyPlugKeyTab1 || _parameter == str_keyPlugKeyTab2 || _parameter == str_keyPlugKeyTab3)
        {
            isPlugKeyOn = !isPlugKeyOn;
            OnPlugKeyToggle();
        }

        else if (_parameter == str_keyResistor1 || _parameter == str_keyResistor2 || _parameter == str_keyResistor3)
        {
            OnResistanceChange();
        }
    }

    private void OnPlugKeyToggle()
    {
        // The buttons in the other tabs are set to the same state, so switching tabs never shows a
        // mismatched key.
        SyncPlugKeyStateInAllTabs();
        // All three buttons stay disabled until PlaceKey or RemoveKey calls PlugKeyCallBack, so no
        // second press can arrive mid-animation.
        SetActivePlugKeyUIElements(false);

        // Currents are recomputed before the speed update and the readings below, so both use the
        // new key state.
        FindCircuitCurrentVoltageAcrossAllResistors();

        if (isPlugKeyOn == true)
        {
            scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
            // Speeds are set only when switching on; when switched off the wires are hidden, so
            // their speed does not show.
            SetWirecurrentflowSpeedDirection();
            ShowWireCurrent();
        }
        else
        {
            scr_plugKeyUpDown.RemoveKey(PlugKeyCallBack);
            HideWireCurrent();
        }
        SetAmmeterVoltmeterReading();
    }

    private void PlugKeyCallBack()
    {
        SetActivePlugKeyUIElements(true);
    }

    private void SyncPlugKeyStateInAllTabs()
    {
        //in all tabs set the same plug key state
        parameterData.worldSpaceButton[str_keyPlugKeyTab1].SetButtonState(isPlugKeyOn);
        parameterData.worldSpaceButton[str_keyPlugKeyTab2].SetButtonState(isPlugKeyOn);
        parameterData.worldSpaceButton[str_keyPlugKeyTab3].SetButtonState(isPlugKeyOn);
    }

    private void SetActivePlugKeyUIElements(bool _value)
    {
        if (_value == true)
        {
            parameterData.worldSpaceButton[str_keyPlugKeyTab1].Enable();
            parameterData.worldSpaceButton[str_keyPlugKeyTab2].Enable();
            parameterData.worldSpaceButton[str_keyPlugKeyTab3].Enable();
        }
        else
        {
            parameterData.worldSpaceButton[str_keyPlugKeyTab1].Disable();
            parameterData.worldSpaceButton[str_keyPlugKeyTab2].Disable();
            parameterData.worldSpaceButton[str_keyPlugKeyTab3].Disable();
        }
    }

    //change resistor occurs when set slider values are changed
    private void OnResistanceChange()
    {
        // Clearing all nine models first means each Set…AndValue call only has to activate its one
        // chosen model.
        DisableAllResistors();

        //set R1 resistance and active resistor
        SetR1AndValue();

        //set R2 resistance and active resistor
        SetR2AndValue();

        //Set R3 resistance and active resistor
        SetR3AndValue();

        //find equivalent resistance
        REquivalent = EquivalentResistanceInParallel();

        //circuit main current and voltage across all resistors
        FindCircuitCurrentVoltageAcrossAllResistors();

        //resistance change changes wire current flow speed
        SetWirecurrentflowSpeedDirection();

        //set voltmeter or ammeter reading
        SetAmmeterVoltmeterReading();
    }

    private void DisableAllResistors()
    {
        for (int i = 0; i < 3; i++)
        {
            tr_ResistorsR1[i].gameObject.SetActive(false);
            tr_ResistorsR2[i].gameObject.SetActive(false);
            tr_ResistorsR3[i].gameObject.SetActive(false);
        }
    }

    //this function sets different R1 valyes on encountering value changes
    private void SetR1AndValue()
    {
        // The slider float is truncated to int, and 1, 2, 3 map to 10, 20, 30 ohm and to model
        // index 0, 1, 2. Any other value leaves R1 unchanged and no R1 model active. R2 and R3
        // follow the same scheme.
        switch ((int)parameterData.slider[str_keyResistor1].value)
        {
            case 1:
                R1 = 10f;
                tr_ResistorsR1[0].gameObject.SetActive(true);
                break;
            case 2:
                R1 = 20f;
                tr_ResistorsR1[1].gameObject.SetActive(true);
                break;
            case 3:
                R1 = 30f;
                tr_ResistorsR1[2].gameObject.SetActive(true);
                break;
        }
    }

    private void SetR2AndValue()
    {
        switch ((int)parameterData.slider[str_keyResistor2].value)
        {
            case 1:
                R2 = 10f;
                tr_ResistorsR2[0].gameObject.SetActive(true);
                break;
            case 2:
                R2 = 20f;
                tr_ResistorsR2[1].gameObject.SetActive(true);
                break;
            case 3:
                R2 = 30f;
                tr_ResistorsR2[2].gameObject.SetActive(true);
                break;
        }
    }

    private void SetR3AndValue()
    {
        switch ((int)parameterData.slider[str_keyResistor3].value)
        {
            case 1:
                R3 = 10f;
                tr_ResistorsR3[0].gameObject.SetActive(true);
                break;
            case 2:
                R3 = 20f;
                tr_ResistorsR3[1].gameObject.SetActive(true);
                break;
            case 3:
                R3 = 30f;
                tr_ResistorsR3[2].gameObject.SetActive(true);
                break;
        }
    }

    //Resistors are connected in parallel
    private void FindCircuitCurrentVoltageAcrossAllResistors()
    {
        if (isPlugKeyOn == true)
        {
            supplyVoltageValue = 3f;
            // With the default 10, 20 and 30 ohm, REquivalent is about 5.45, so the main current
            // is 3 / 5.45 ≈ 0.55.
            mainCurrentInCircuit = supplyVoltageValue / REquivalent;
        }
        else
        {
            mainCurrentInCircuit = 0f;
            // The supply is zeroed when the key is out, so every derived value below becomes 0.
            supplyVoltageValue = 0;
        }
        // This multiplies back to the supply: 5.45 × 0.55 = 3 with the key in, and 0 with it out.
        voltageAcrossAllResistors = REquivalent * mainCurrentInCircuit;
        //V=IR, I=V/R -> current through each resistor is individual
        currentThroughR1 = supplyVoltageValue / R1;
        currentThroughR2 = supplyVoltageValue / R2;
        currentThroughR3 = supplyVoltageValue / R3;
    }

    //set the values in the digital meters of the scene
    private void SetAmmeterVoltmeterReading()
    {
        // The main meters are written on every tab, showing the raw float from ToString without
        // rounding.
        scr_ammeterMain.text = mainCurrentInCircuit.ToString();
        scr_voltmeterMain.text = voltageAcrossAllResistors.ToString();

        // Per-resistor meters are written only on their own tab; OnTabChange calls this method
        // again so they refresh when that tab opens.
        if (currentTabId == 2)
        {
            // In parallel each resistor sees the supply voltage, so all three voltmeters show the
            // same value, 3 or 0.
            scr_voltmeterAcrossR1.text = supplyVoltageValue.ToString();
            scr_voltmeterAcrossR2.text = supplyVoltageValue.ToString();
            scr_voltmeterAcrossR3.text = supplyVoltageValue.ToString();
        }

        if (currentTabId == 3)
        {
            scr_ammeterThroughR1.text = currentThroughR1.ToString();
            scr_ammeterThroughR2.text = currentThroughR2.ToString();
            scr_ammeterThroughR3.text = currentThroughR3.ToString();
        }

        if (isPlugKeyOn)
        {
            // The tip is requested on every reading update while the key is in, including slider
            // and tab changes.
            UIManager.ShowTip(1);
        }
    }

    //rEquivalent = 1/(1/r1+1/r2+1/r3)
    private float EquivalentResistanceInParallel()
    {
        // With 10, 20 and 30 ohm: 1 / (0.1 + 0.05 + 0.0333) ≈ 5.45 ohm. For positive resistances
        // the result is below the smallest resistor.
        float rEquivalent = 1f / ((1f / R1) + (1f / R2) + (1f / R3));
        return rEquivalent;
    }

    //Current flow speed calculation
    private void SetWirecurrentflowSpeedDirection()
    {
        // The main wire and each branch use the same range arguments, so their speeds are
        // comparable. Each result is negated before it is written to its material.
        wireCurrentSpeed = Utilities.GetLinearValue(0.3f, 0.9f, 2f, 4f, mainCurrentInCircuit);
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", -wireCurrentSpeed);

        float speedR1 = Utilities.GetLinearValue(0.3f, 0.9f, 2f, 4f, currentThroughR1);
        mat_wireCurrentFlowR1.SetFloat("_MasterSpeed", -speedR1);

        float speedR2 = Utilities.GetLinearValue(0.3f, 0.9f, 2f, 4f, currentThroughR2);
        mat_wireCurrentFlowR2.SetFloat("_MasterSpeed", -speedR2);

        float speedR3 = Utilities.GetLinearValue(0.3f, 0.9f, 2f, 4f, currentThroughR3);
        mat_wireCurrentFlowR3.SetFloat("_MasterSpeed", -speedR3);

        // The voltmeter wire uses a fixed speed that does not depend on any current.
        mat_wireCurrentFlowVoltmeter.SetFloat("_MasterSpeed", -1.5f);
    }

    private void ShowWireCurrent()
    {
        // All five wire materials are switched together, so the main, voltmeter and branch wires
        // start and stop at the same time.
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowR1.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowR2.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowR3.SetFloat("_IsCurrentFlowing", 1);
    }

    private void HideWireCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowR1.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowR2.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowR3.SetFloat("_IsCurrentFlowing", 0);
    }

    #endregion
}
