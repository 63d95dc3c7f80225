/*
 * Simulates three resistors in series on a fixed 3 V supply, with a plug key that opens or closes
 * the circuit. Start builds three tabs of controls through UIManager, caches the scene's meters
 * and resistor models, and then listens for tab and parameter events. A resistor slider change or
 * a key toggle recomputes the equivalent resistance, the current and each voltage into shared
 * fields. Those fields are then written to the meters of the current tab and to the wire
 * materials. CreateUI must run before anything reads parameterData.
 */
using DG.Tweening;
using PelmeLix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GARNOVO101207_ResistorsInSeries : MonoBehaviour
{
    //string keys for parameters

    string str_keyTab1 = "tab1";
    /// <summary>
    /// Each tab has its own plug key button, but all three sit on the same scene key and toggle the
    /// single isPlugKeyOn flag.
    /// </summary>
    string str_keyPlugKeyTab1 = "plugKey1";
    string str_keyResistor1 = "Resistor1";
    /// <summary>
    /// Labels for slider positions 1 to 3; the SetR*AndValue methods map position n to 10·n ohms.
    /// </summary>
    List<string> ls_resistances = new List<string> { "10ohm", "20ohm", "30ohm" };

    string str_keyResistor2 = "Resistor2";
    string str_keyResistor3 = "Resistor3";

    /// <summary>
    /// Tab ids 1 to 3 as passed to OnTabChange; the id decides which exclusive scene is shown and
    /// which per-tab meters get refreshed.
    /// </summary>
    int currentTabId;

    string str_keyTab2 = "tab2";
    string str_keyPlugKeyTab2 = "plugKey2";

    string str_keyTab3 = "tab3";
    string str_keyPlugKeyTab3 = "plugKey3";

    bool isPlugKeyOn;

    public Sprite[] spr_plugKey;

    PlugKey scr_plugKeyUpDown;

    //meters
    DigitalMeter scr_ammeterMain, scr_voltmeterMain;
    /// <summary>
    /// These voltmeters live under the tab 2 scene and are written only while tab 2 is current.
    /// </summary>
    DigitalMeter scr_voltmeterAcrossR1, scr_voltmeterAcrossR2, scr_voltmeterAcrossR3;
    /// <summary>
    /// These ammeters live under the tab 3 scene and are written only while tab 3 is current.
    /// </summary>
    DigitalMeter scr_ammeterThroughR1, scr_ammeterThroughR2, scr_ammeterThroughR3;
    ParameterData parameterData;
    Transform tr_tab1ExclusiveScene, tr_tab2ExclusiveScene, tr_tab3ExclusiveScene;


    //resistors
    float R1, R2, R3;

    float REquivalent;
    /// <summary>
    /// Fixed at 3 in SetInitialParameters; nothing else changes it.
    /// </summary>
    float supplyVoltageValue;
    float mainCurrentInCircuit;
    float voltageAcrossAllResistors;
    float voltageAcrossR1, voltageAcrossR2, voltageAcrossR3;

    public Material mat_wireCurrentFlow, mat_wireCurrentFlowVoltmeter;
    float wireCurrentSpeed;

    /// <summary>
    /// Indexes 0, 1 and 2 hold the 10, 20 and 30 ohm models; after OnResistanceChange at most one
    /// model per array is active.
    /// </summary>
    Transform[] tr_ResistorsR1 = new Transform[3];
    Transform[] tr_ResistorsR2 = new Transform[3];
    Transform[] tr_ResistorsR3 = new Transform[3];
    // Start is called before the first frame update
    void Start()
    {
        // CreateUI must come first so parameterData exists for the slider reads in
        // SetInitialParameters. Subscribing last keeps the handlers from running before the fields
        // are cached.
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    void OnDestroy()
    {
        // The UIManager events are reached through the type, so the handlers stay registered after
        // this object is destroyed unless they are removed here.
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        //TAB 1
        UIManager.AddTab(str_keyTab1);
        UIManager.AddWorldSpaceButton(str_keyTab1, str_keyPlugKeyTab1, transform.Find("SceneSetup/PlugKey/Key"), new Vector3(0, 1f, 0), spr_plugKey);
        UIManager.AddSlider(str_keyTab1, str_keyResistor1, string.Empty, 1f, 3f, 1f, 0, null, ls_resistances);

        UIManager.AddSlider(str_keyTab1, str_keyResistor2, string.Empty, 1f, 3f, 2f, 0, null, ls_resistances);
        UIManager.AddSlider(str_keyTab1, str_keyResistor3, string.Empty, 1f, 3f, 3f, 0, null, ls_resistances);

        //TAB 2
        UIManager.AddTab(str_keyTab2);
        // Tabs 2 and 3 add only the key button and no sliders, so the resistor values chosen in
        // tab 1 carry over.
        UIManager.AddWorldSpaceButton(str_keyTab2, str_keyPlugKeyTab2, transform.Find("SceneSetup/PlugKey/Key"), new Vector3(0, 1f, 0), spr_plugKey);


        //TAB 3
        UIManager.AddTab(str_keyTab3);
        UIManager.AddWorldSpaceButton(str_keyTab3, str_keyPlugKeyTab3, transform.Find("SceneSetup/PlugKey/Key"), new Vector3(0, 1f, 0), spr_plugKey);
        // Fetched after every control is added; later code reads slider values and drives the key
        // buttons through it.
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // The circuit starts open, so the first calculation gives zero current and zero on every
        // meter.
        isPlugKeyOn = false;
        tr_tab1ExclusiveScene = transform.Find("SceneSetup/Tab1ExclusiveScene").GetComponent<Transform>();
        tr_tab2ExclusiveScene = transform.Find("SceneSetup/Tab2ExclusiveScene").GetComponent<Transform>();
        tr_tab3ExclusiveScene = transform.Find("SceneSetup/Tab3ExclusiveScene").GetComponent<Transform>();
        scr_plugKeyUpDown = transform.Find("SceneSetup/PlugKey").GetComponent<PlugKey>();
        scr_ammeterMain = transform.Find("SceneSetup/MilliAmmeterMain").GetComponent<DigitalMeter>();
        scr_voltmeterMain = transform.Find("SceneSetup/VoltmeterMain").GetComponent<DigitalMeter>();

        //Tab2
        scr_voltmeterAcrossR1 = tr_tab2ExclusiveScene.Find("VoltmeterAcrossR1").GetComponent<DigitalMeter>();
        scr_voltmeterAcrossR2 = tr_tab2ExclusiveScene.Find("VoltmeterAcrossR2").GetComponent<DigitalMeter>();
        scr_voltmeterAcrossR3 = tr_tab2ExclusiveScene.Find("VoltmeterAcrossR3").GetComponent<DigitalMeter>();

        //Tab3
        scr_ammeterThroughR1 = tr_tab3ExclusiveScene.Find("MilliAmmeterThorughR1").GetComponent<DigitalMeter>();
        scr_ammeterThroughR2 = tr_tab3ExclusiveScene.Find("MilliAmmeterThorughR2").GetComponent<DigitalMeter>();
        scr_ammeterThroughR3 = tr_tab3ExclusiveScene.Find("MilliAmmeterThorughR3").GetComponent<DigitalMeter>();


        //resistors
        InitResistors();

        supplyVoltageValue = 3f;
        mainCurrentInCircuit = 0f;
        voltageAcrossAllResistors = 0f;
        voltageAcrossR1 = 0f;
        voltageAcrossR2 = 0f;
        voltageAcrossR3 = 0f;

        // Tab 1 is shown first, matching the first tab added in CreateUI.
        currentTabId = 1;


        // Reads the slider positions so the visible resistor models and R values match the sliders
        // from the start.
        OnResistanceChange();

        // The wire materials are shared assets, so their flow flag is reset here to match the open
        // key.
        HideWireCurrent();
        EnableDisableSceneItems();

    }

    void InitResistors()
    {
        tr_ResistorsR1[0] = transform.Find("SceneSetup/Resistors/10OhmR1");
        tr_ResistorsR1[1] = transform.Find("SceneSetup/Resistors/20OhmR1");
        tr_ResistorsR1[2] = transform.Find("SceneSetup/Resistors/30OhmR1");

        tr_ResistorsR2[0] = transform.Find("SceneSetup/Resistors/10OhmR2");
        tr_ResistorsR2[1] = transform.Find("SceneSetup/Resistors/20OhmR2");
        tr_ResistorsR2[2] = transform.Find("SceneSetup/Resistors/30OhmR2");

        tr_ResistorsR3[0] = transform.Find("SceneSetup/Resistors/10OhmR3");
        tr_ResistorsR3[1] = transform.Find("SceneSetup/Resistors/20OhmR3");
        tr_ResistorsR3[2] = transform.Find("SceneSetup/Resistors/30OhmR3");

        R1 = 10f;
        R2 = 20f;
        R3 = 30f;
        // Gives 60 ohms for the 10/20/30 defaults; OnResistanceChange recomputes it from the
        // sliders right after.
        REquivalent = EquivalentResistanceInSeries();

    }

    void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnTabChange(int _previousTab, int _currentTab)
    {
        currentTabId = _currentTab;
        EnableDisableSceneItems();
        // The tab-specific meters are refreshed only while their tab is current, so they are
        // rewritten on entry.
        SetAmmeterVoltmeterReading();
    }

    void EnableDisableSceneItems()
    {
        // Hiding all three before showing one leaves exactly one active; an id outside 1 to 3
        // leaves all hidden.
        tr_tab1ExclusiveScene.gameObject.SetActive(false);
        tr_tab2ExclusiveScene.gameObject.SetActive(false);
        tr_tab3ExclusiveScene.gameObject.SetActive(false);

        if (currentTabId == 1)
        {
            tr_tab1ExclusiveScene.gameObject.SetActive(true);
        }
        else if(currentTabId == 2)
        {
            tr_tab2ExclusiveScene.gameObject.SetActive(true);

        }
        else if (currentTabId == 3)
        {
            tr_tab3ExclusiveScene.gameObject.SetActive(true);
        }
    }
    void OnParameterChange(string _parameter)
    {
        if (_parameter == str_keyPlugKeyTab1 || _parameter == str_keyPlugKeyTab2 || _parameter == str_keyPlugKeyTab3)
        {
            // A press in any tab flips the one shared flag. Closing the key in tab 1 and pressing
            // in tab 2 therefore opens it.
            isPlugKeyOn = !isPlugKeyOn;
            OnPlugKeyToggle();
        }
        else if (_parameter == str_keyResistor1 || _parameter == str_keyResistor2 || _parameter == str_keyResistor3)
        {
            OnResistanceChange();
        }
    }

    void OnPlugKeyToggle()
    {
        // Makes all three buttons show the same state, whichever one was pressed.
        SyncPlugKeyStateInAllTabs();
        // Buttons stay disabled while the key animates; PlugKeyCallBack re-enables them when
        // PlaceKey or RemoveKey calls it back.
        SetActivePlugKeyUIElements(false);

        // The current is recomputed before the wire speed is set, so the speed reflects the new on
        // or off state.
        FindCircuitCurrentVoltageAcrossAllResistors();
        if (isPlugKeyOn)
        {
            scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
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
    void PlugKeyCallBack()
    {
        SetActivePlugKeyUIElements(true);
    }

    void SyncPlugKeyStateInAllTabs()
    {
        parameterData.worldSpaceButton[str_keyPlugKeyTab1].SetButtonState(isPlugKeyOn);
        parameterData.worldSpaceButton[str_keyPlugKeyTab2].SetButtonState(isPlugKeyOn);
        parameterData.worldSpaceButton[str_keyPlugKeyTab3].SetButtonState(isPlugKeyOn);
    }
    void SetActivePlugKeyUIElements(bool _value)
    {
        if (_value)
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

    void OnResistanceChange()
    {
        //turn off all resistors
        DisableAllResistors();

        SetR1AndValue();
        SetR2AndValue();
        SetR3AndValue();
        REquivalent = EquivalentResistanceInSeries();
        FindCircuitCurrentVoltageAcrossAllResistors();

        // The speed is also updated while the key is off, using zero current; the flow stays
        // hidden until the key is placed.
        SetWirecurrentflowSpeedDirection();

        SetAmmeterVoltmeterReading();
    }

    void DisableAllResistors()
    {
        // Clears every model first so that only the ones chosen by the three switches below remain
        // active.
        for (int i = 0; i < 3; i++)
        {
            tr_ResistorsR1[i].gameObject.SetActive(false);
            tr_ResistorsR2[i].gameObject.SetActive(false);
            tr_ResistorsR3[i].gameObject.SetActive(false);

        }
    }

    void SetR1AndValue()
    {
        // The cast truncates the slider value. A value outside 1 to 3 matches no case, so R1 keeps
        // its old value and no R1 model is shown.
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

    void SetR2AndValue()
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

    void SetR3AndValue()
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
    void FindCircuitCurrentVoltageAcrossAllResistors()
    {
        if (isPlugKeyOn)
        {
            // With 10, 20 and 30 ohms, REquivalent is 60 and the current is 3 / 60 = 0.05 A. Valid
            // sliders keep REquivalent between 30 and 90, never zero.
            mainCurrentInCircuit = supplyVoltageValue / REquivalent;
        }
        else
        {
            mainCurrentInCircuit = 0; //inifinite resistance means no current will flow
        }
        // This equals the supply voltage when closed and 0 when open. For the example the drops
        // are 0.5, 1 and 1.5 V, which sum to 3 V.
        voltageAcrossAllResistors = REquivalent * mainCurrentInCircuit;
        voltageAcrossR1 = mainCurrentInCircuit * R1;
        voltageAcrossR2 = mainCurrentInCircuit * R2;
        voltageAcrossR3 = mainCurrentInCircuit * R3;

    }
    void SetAmmeterVoltmeterReading()
    {
        // Writes the current unscaled in amperes, with the default float formatting.
        scr_ammeterMain.text = mainCurrentInCircuit.ToString();
        scr_voltmeterMain.text = voltageAcrossAllResistors.ToString();
        if (currentTabId == 2)
        {
            scr_voltmeterAcrossR1.text = voltageAcrossR1.ToString();
            scr_voltmeterAcrossR2.text = voltageAcrossR2.ToString();
            scr_voltmeterAcrossR3.text = voltageAcrossR3.ToString();
        }
        if (currentTabId == 3)
        {
            // In a series circuit the same current flows through each resistor, so all three
            // ammeters show the main current.
            scr_ammeterThroughR1.text = mainCurrentInCircuit.ToString();
            scr_ammeterThroughR2.text = mainCurrentInCircuit.ToString();
            scr_ammeterThroughR3.text = mainCurrentInCircuit.ToString();
        }

        if (isPlugKeyOn)
        {
            // The tip is shown only while the key is closed.
            UIManager.ShowTip(1);

        }
    }

    float EquivalentResistanceInSeries()
    {
        float R = R1 + R2 + R3;
        return R;
    }

    void SetWirecurrentflowSpeedDirection()
    {
        // With valid sliders the current ranges from 3/90 ≈ 0.033 A to 3/30 = 0.1 A, which lies
        // within the first two arguments.
        wireCurrentSpeed = Utilities.GetLinearValue(0.03f, 0.1f, 0.5f, 3f, mainCurrentInCircuit);
        // The speed is negated before it is set. The voltmeter wires get a fixed speed that does
        // not depend on the current.
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", -wireCurrentSpeed);
        mat_wireCurrentFlowVoltmeter.SetFloat("_MasterSpeed", -0.75f);
    }

    void ShowWireCurrent()
    {
        // Both the circuit wires and the voltmeter wires start showing flow together;
        // HideWireCurrent turns both off.
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 1);
    }

    void HideWireCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 0);
    }
}
