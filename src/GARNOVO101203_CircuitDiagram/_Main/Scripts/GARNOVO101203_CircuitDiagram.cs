/*
 * Simulates a circuit where a supply of 1 to 4 cells (1.5–6 V) feeds two branches in parallel: a
 * bulb with a rheostat behind a plug key, and a bulb with a fixed resistor. It builds ten tabs and
 * their controls through UIManager, then recomputes the branch currents whenever the voltage
 * slider, the plug-key button or the rheostat changes. The rheostat can be changed from its slider
 * or from its own scene object. Each change updates one input field, runs
 * CalculateCurrentVoltageValues, then pushes the results to the bulbs, the meters and the wire
 * shader speeds. CreateUI must run before SetInitialParameters, because the latter reads
 * parameterData.
 */
using UnityEngine;
using PelmeLix;
using System.Collections.Generic;

public class GARNOVO101203_CircuitDiagram : MonoBehaviour
{
 
    /// <summary>
    /// Tab keys in order; for t from 1 to 9, tab t is paired with circuit symbol t - 1 in
    /// str_keyCircuitSymbol, and tab 0 gets no symbol window.
    /// </summary>
    string[] str_keyTab = new string[] { "tab0", "tab1", "tab2", "tab3", "tab4", "tab5", "tab6", "tab7", "tab8", "tab9" };
    int currentTabId;

    string str_keySupplyVoltage = "voltage";
    List<string> ls_supplyVoltage = new List<string> { "1.5V", "3V", "4.5V", "6V" };

    public Sprite[] spr_plugKey;
    string str_keyPlugKey = "plugKey";
    bool isPlugKeyOn;
    PlugKey scr_plugKeyUpDown;

    string str_keyRheostatResistance = "Rheostat (Rh)";
    Rheostat scr_rheostat;

    /// <summary>
    /// Order matters: index 0 (cell) and index 1 (plugKey) are also used to reach their floating
    /// windows when the symbol image is swapped.
    /// </summary>
    string[] str_keyCircuitSymbol = new string[] { "cell", "plugKey", "wireJoint", "noJoint", "bulb", "resistor", "rheostat", "ammeter", "voltmeter" };
    public Sprite[] spr_circuitSymbols;
    public Sprite spr_cellSymbol, spr_batterySymbol, spr_plugKeyOpenSymbol, spr_plugKeyCloseSymbol;

    ParameterData parameterData;
    /// <summary>
    /// Cell objects Cell1 to Cell4; the first voltageSelectionId of them are shown, one per 1.5 V.
    /// </summary>
    Transform[] tr_batteries = new Transform[4];

    float supplyVoltageValue;
    int voltageSelectionId;

    public Transform tr_cameraTarget;
    public Transform tr_cameraPosition;
    /// <summary>
    /// Per-tab camera slots filled from the CameraTargets and CameraPositions children; tab n uses
    /// slot n - 1.
    /// </summary>
    Transform[] tr_tabCamTargets = new Transform[10], tr_tabCamPositions = new Transform[10];
    /// <summary>
    /// Primary is the plug-key branch with the rheostat, secondary is the resistor branch, and the
    /// effective current is their sum through the battery wires.
    /// </summary>
    float effectiveCurrentInCircuit, currentInPrimaryCircuit, currentInSecondaryCircuit;
    float bulbResistance, resistorResistance, rheostatResistance,
          totalResistanceInPrimaryCircuit, totalResistanceInSecondaryCircuit, effectiveResistance;
    float voltageAcrossPrimaryCicuitBulb;

    DigitalMeter scr_milliAmmeterReading, scr_voltmeterReading;

    public GameObject go_primaryBulbFlare, go_secondaryBulbFlare;
    BulbIntensityControl scr_primaryBulbIntensity, scr_secondaryBulbIntensity;

    public Material mat_wirePrimaryCurrentFlow, mat_wireSecondaryCurrentFlow, mat_wireCurrentFlowVoltmeter, mat_wireBattery;

    // Start is called before the first frame update
    void Start()
    {
        CreateUI();

        // Runs after CreateUI so that parameterData exists, and before SubscribeEvents so that no
        // handler fires on half-set state.
        SetInitialParameters();

        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void CreateUI()
    {
        for (int t = 0; t < str_keyTab.Length; t++)
        {
            UIManager.AddTab(str_keyTab[t]);

            if (t != 0)
            {
                // Gives tabs 1 to 9 a floating window showing the matching circuit symbol; for
                // example tab 2 shows the plugKey symbol, whose image OnOffPlugKey later swaps.
                UIManager.AddFloatingWindow(str_keyTab[t], str_keyCircuitSymbol[t - 1], spr_circuitSymbols[t - 1], true);
            }
        }

        // t1
        UIManager.AddSlider(str_keyTab[1], str_keySupplyVoltage, string.Empty, 1f, 4f, 1f, 0, null, ls_supplyVoltage);

        //t2
        UIManager.AddWorldSpaceButton(str_keyTab[2], str_keyPlugKey, GameObject.Find("SceneSetup/PlugKey/Key").transform, new Vector3(0f, 0.35f, 0f), spr_plugKey, null);

        // t7
        UIManager.AddSlider(str_keyTab[7], str_keyRheostatResistance, "Ω", 10f, 100f, 50f, 0, null, null);

        // get parameter data after declaring all ui while creation
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        currentTabId = 1;

        tr_batteries[0] = transform.Find("SceneSetup/Battery/Cell1");
        tr_batteries[1] = transform.Find("SceneSetup/Battery/Cell2");
        tr_batteries[2] = transform.Find("SceneSetup/Battery/Cell3");
        tr_batteries[3] = transform.Find("SceneSetup/Battery/Cell4");

        scr_plugKeyUpDown = transform.Find("SceneSetup/PlugKey").GetComponent<PlugKey>();

        scr_milliAmmeterReading = transform.Find("SceneSetup/MilliAmmeter").GetComponent<DigitalMeter>();
        scr_voltmeterReading = transform.Find("SceneSetup/Voltmeter").GetComponent<DigitalMeter>();

        scr_rheostat = transform.Find("SceneSetup/Rheostat").GetComponent<Rheostat>();

        scr_primaryBulbIntensity = go_primaryBulbFlare.GetComponent<BulbIntensityControl>();
        scr_secondaryBulbIntensity = go_secondaryBulbFlare.GetComponent<BulbIntensityControl>();

        //set initial values
        SetCircuitParameterInitialization();

        // Order matters: the cell objects follow voltageSelectionId, and the readings need the
        // currents that CalculateCurrentVoltageValues has just set.
        SetBatteriesWRTSupplyvoltage();

        CalculateCurrentVoltageValues();

        ReflectEffectOnCircuitElements();

        SetWirecurrentflowSpeedDirection();

        ShowWireCurrent();

        InitCameraPositionsAndTargets();

        // The tip is called by method name after a 1 s delay, so renaming ShowTip would silently
        // stop it.
        Invoke("ShowTip", 1f);
    }

    void SetCircuitParameterInitialization()
    {
        // With these values both branches start at 70 Ω, so the parallel resistance is 70·70/140 =
        // 35 Ω. At 1.5 V each branch carries about 0.0214 A, and the bulb in the primary branch
        // drops about 0.43 V.
        bulbResistance = 20f;
        resistorResistance = 50f;
        rheostatResistance = 50f;

        totalResistanceInPrimaryCircuit = rheostatResistance + bulbResistance;
        // The secondary total is set only here; later recalculations reuse it, since only the
        // rheostat and the supply change.
        totalResistanceInSecondaryCircuit = resistorResistance + bulbResistance;

        effectiveResistance = (totalResistanceInPrimaryCircuit * totalResistanceInSecondaryCircuit) / (totalResistanceInPrimaryCircuit + totalResistanceInSecondaryCircuit);

        // Slider position 1 and 1.5 V together describe a single cell, in line with the slider
        // default of 1.
        voltageSelectionId = 1;
        supplyVoltageValue = 1.5f;
        isPlugKeyOn = true;
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;

        // The rheostat object raises its own event when dragged in the scene, so the resistance
        // can change without the UI slider.
        scr_rheostat.OnResistanceChange += OnRheostatChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;

        // Null-checked because scr_rheostat is assigned in SetInitialParameters, and that may not
        // have completed when the object is destroyed.
        if (scr_rheostat != null)
        {
            scr_rheostat.OnResistanceChange -= OnRheostatChange;
        }
    }

    void InitCameraPositionsAndTargets()
    {
        // The results include the CameraTargets container itself, which is skipped by name; each
        // remaining child at index c fills slot c - 1.
        Transform[] allCamTargets = transform.Find("SceneSetup/CameraTargets").GetComponentsInChildren<Transform>();
        for (int c = 0; c < allCamTargets.Length; c++)
        {
            if (allCamTargets[c].name != "CameraTargets")
            {
                tr_tabCamTargets[c - 1] = allCamTargets[c];
            }
        }

        Transform[] allCamPos = transform.Find("SceneSetup/CameraPositions").GetComponentsInChildren<Transform>();
        for (int c = 0; c < allCamPos.Length; c++)
        {
            if (allCamPos[c].name != "CameraPositions")
            {
                tr_tabCamPositions[c - 1] = allCamPos[c];
            }
        }

        //first time
        tr_cameraTarget = tr_tabCamTargets[0];
        tr_cameraPosition = tr_tabCamPositions[0];

    }

    void OnTabChange(int _previousTab, int _currentTab)
    {
        // Cancels a pending ShowTip from an earlier tab change, so a quick switch does not show a
        // tip meant for the old tab.
        CancelInvoke();
        currentTabId = _currentTab;

        MoveCameraTowardsTabTarget();

        // Leaving tab 3 while the key is out puts it back, so the other tabs always start with the
        // primary circuit closed.
        if (_previousTab == 3 && currentTabId != 3) //from tab 3
        {
            if (!isPlugKeyOn)
            {
                isPlugKeyOn = true;
                // Resets the world button's shown state to match the key being put back without a
                // click.
                parameterData.worldSpaceButton[str_keyPlugKey].SetButtonState(false);
                OnOffPlugKey();
            }
        }

        Invoke("ShowTip", 1f);
    }

    void MoveCameraTowardsTabTarget()
    {
        // Tab ids 1 to 10 map to camera slots 0 to 9.
        if(currentTabId <= tr_tabCamPositions.Length)
        {
            CameraManager.ChangeCameraTarget(tr_tabCamPositions[currentTabId - 1], tr_tabCamTargets[currentTabId - 1], 0.5f, false, true);
        }
    }

    void OnParameterChange(string _parameterName)
    {
        if (_parameterName == str_keyPlugKey)
        {
            // The button only signals a press; the open or closed state lives in isPlugKeyOn.
            isPlugKeyOn = !isPlugKeyOn;
            OnOffPlugKey();
        }
        else if (_parameterName == str_keySupplyVoltage)
        {
            OnVoltageChange();
        }
        else if (_parameterName == str_keyRheostatResistance)
        {
            OnRheostatChangeFromGUI();
        }
    }

    void OnOffPlugKey()
    {
        // The button stays disabled while the key animates and is enabled again in
        // PlugKeyCallBack.
        parameterData.worldSpaceButton[str_keyPlugKey].Disable();
        if (isPlugKeyOn)
        {
            parameterData.floatingWindow[str_keyCircuitSymbol[1]].SetImage(spr_plugKeyCloseSymbol);
            scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
        }
        else
        {
            // Opening takes effect at once: the primary current drops to 0 and its bulb and wire
            // go dark before the removal animation ends.
            parameterData.floatingWindow[str_keyCircuitSymbol[1]].SetImage(spr_plugKeyOpenSymbol);

            scr_plugKeyUpDown.RemoveKey(PlugKeyCallBack);

            CalculateCurrentVoltageValues();
            SetWirecurrentflowSpeedDirection();
            ReflectEffectOnCircuitElements();

            // Only the primary and voltmeter wires stop; the secondary and battery wires keep
            // flowing, because that branch is not behind the key.
            HideWireCurrent();
        }
    }

    void PlugKeyCallBack()
    {
        // Closing waits for this callback, so the primary current and its wires only come back
        // once the key is seated.
        parameterData.worldSpaceButton[str_keyPlugKey].Enable();
        if (isPlugKeyOn)
        {

            CalculateCurrentVoltageValues();
            SetWirecurrentflowSpeedDirection();
            ReflectEffectOnCircuitElements();

            ShowWireCurrent();
        }
    }

    void OnVoltageChange()
    {
        // The symbol swap and the voltage pick must come first, because both the cell objects and
        // the currents depend on them.
        GetsupplyvoltageTogglebatterycellsymbol();

        SetBatteriesWRTSupplyvoltage();

        CalculateCurrentVoltageValues();
        ReflectEffectOnCircuitElements();
        SetWirecurrentflowSpeedDirection();
    }

    void GetsupplyvoltageTogglebatterycellsymbol()
    {
        // Slider positions 1 to 4 give 1.5, 3, 4.5 or 6 V; position 1 shows the single-cell symbol
        // and the others show the battery symbol. Any other value leaves the voltage unchanged.
        voltageSelectionId = (int)parameterData.slider[str_keySupplyVoltage].value;
        switch (voltageSelectionId)// (1/2/3/4)
        {
            case 1:
                parameterData.floatingWindow[str_keyCircuitSymbol[0]].SetImage(spr_cellSymbol);
                supplyVoltageValue = 1.5f;
                break;
            case 2:
                parameterData.floatingWindow[str_keyCircuitSymbol[0]].SetImage(spr_batterySymbol);
                supplyVoltageValue = 3.0f;
                break;
            case 3:
                parameterData.floatingWindow[str_keyCircuitSymbol[0]].SetImage(spr_batterySymbol);
                supplyVoltageValue = 4.5f;
                break;
            case 4:
                parameterData.floatingWindow[str_keyCircuitSymbol[0]].SetImage(spr_batterySymbol);
                supplyVoltageValue = 6.0f;
                break;
        }
    }

    void SetBatteriesWRTSupplyvoltage()
    {
        // Hides all four cells, then shows the first voltageSelectionId of them; for example 3
        // shows Cell1 to Cell3.
        for (int i = 0; i <= 3; i++)
        {
            tr_batteries[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < voltageSelectionId; i++)
        {
            tr_batteries[i].gameObject.SetActive(true);
        }
    }

    void OnRheostatChangeFromGUI()
    {
        // The slider works in ohms, 10 to 100, and the scene rheostat works on a 0 to 10 scale;
        // the two handlers pass these ranges to GetLinearValue in opposite order.
        rheostatResistance = parameterData.slider[str_keyRheostatResistance].value;

        scr_rheostat.SetResistance(Utilities.GetLinearValue(10f, 100f, 0f, 10f, rheostatResistance));

        CalculateCurrentVoltageValues();
        ReflectEffectOnCircuitElements();
        SetWirecurrentflowSpeedDirection();
    }

    void OnRheostatChange()
    {
        // Converts the scene rheostat's 0 to 10 value back to ohms and writes it to the slider, so
        // both controls show the same setting.
        rheostatResistance = Utilities.GetLinearValue(0f, 10f, 10f, 100f, scr_rheostat.GetResistance());
        parameterData.slider[str_keyRheostatResistance].value = rheostatResistance;

        CalculateCurrentVoltageValues();
        ReflectEffectOnCircuitElements();
        SetWirecurrentflowSpeedDirection();
    }

    void CalculateCurrentVoltageValues()
    {
        // Only the primary total is recomputed, because the rheostat is the only resistance that
        // changes.
        totalResistanceInPrimaryCircuit = rheostatResistance + bulbResistance;

        effectiveResistance = (totalResistanceInPrimaryCircuit * totalResistanceInSecondaryCircuit) / (totalResistanceInPrimaryCircuit + totalResistanceInSecondaryCircuit);

        // An open key zeroes only the primary branch; the secondary branch current below is
        // computed whatever the key state.
        if (isPlugKeyOn == false)
        {
            currentInPrimaryCircuit = 0f;
        }
        else
        {
            currentInPrimaryCircuit = supplyVoltageValue / totalResistanceInPrimaryCircuit;
        }

        currentInSecondaryCircuit = supplyVoltageValue / totalResistanceInSecondaryCircuit;

        // Battery current is the sum of the branch currents; at 6 V with the rheostat at 10 Ω this
        // gives 6/30 + 6/70 ≈ 0.2 + 0.0857 = 0.2857 A.
        effectiveCurrentInCircuit = currentInPrimaryCircuit + currentInSecondaryCircuit;

        // The voltmeter sits across the primary bulb: 20 Ω times the primary current, for example
        // 0.2 A × 20 = 4 V.
        voltageAcrossPrimaryCicuitBulb = currentInPrimaryCircuit * bulbResistance;
    }

    void ReflectEffectOnCircuitElements()
    {
        ChangeBulbIntensityInPrimaryCircuit();
        ChangeBulbIntensityInSecondaryCircuit();
        SetAmmeterVoltmeterReadings();
    }

    void SetAmmeterVoltmeterReadings()
    {
        // The meters get the raw float text, with no rounding or scaling done here.
        scr_milliAmmeterReading.text = currentInPrimaryCircuit.ToString();
        scr_voltmeterReading.text = voltageAcrossPrimaryCicuitBulb.ToString();
    }

    void ChangeBulbIntensityInPrimaryCircuit()//_current_0-0.2;_coinIntensity_1.5-5
    {
        // The absolute current is passed with the ranges 0–0.2 A and 1.5–5 intensity.
        float bulbIntensity = Utilities.GetLinearValue(0f, 0.2f, 1.5f, 5f, Mathf.Abs(currentInPrimaryCircuit));
        // A zero current forces the bulb fully dark instead of leaving it at the low end of the
        // intensity range.
        if(currentInPrimaryCircuit == 0f)
        {
            bulbIntensity = 0f;
        }
        scr_primaryBulbIntensity.SetBulbIntensity(bulbIntensity);
    }

    void ChangeBulbIntensityInSecondaryCircuit()//_current_0-0.2;_coinIntensity_1.5-5
    {
        float bulbIntensity = Utilities.GetLinearValue(0f, 0.2f, 1.5f, 5f, Mathf.Abs(currentInSecondaryCircuit));
        if (currentInSecondaryCircuit == 0f)
        {
            bulbIntensity = 0f;
        }
        scr_secondaryBulbIntensity.SetBulbIntensity(bulbIntensity);
    }

    void SetWirecurrentflowSpeedDirection()
    {
        // Each wire's flow speed comes from its own current over 0–0.2 A and 2–4; the battery wire
        // uses the summed current.
        float current_speed = Utilities.GetLinearValue(0, 0.2f, 2f, 4f, currentInPrimaryCircuit);
        mat_wirePrimaryCurrentFlow.SetFloat("_MasterSpeed", current_speed);

        float current_speed1 = Utilities.GetLinearValue(0, 0.2f, 2f, 4f, currentInSecondaryCircuit);
        mat_wireSecondaryCurrentFlow.SetFloat("_MasterSpeed", current_speed1);

        float current_speed2 = Utilities.GetLinearValue(0, 0.2f, 2f, 4f, effectiveCurrentInCircuit);
        mat_wireBattery.SetFloat("_MasterSpeed", current_speed2);

        // The voltmeter wire runs at a fixed speed that does not track any current.
        mat_wireCurrentFlowVoltmeter.SetFloat("_MasterSpeed", 1.5f);
    }

    void ShowWireCurrent()
    {
        mat_wirePrimaryCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
        mat_wireSecondaryCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 1f);
        mat_wireBattery.SetFloat("_IsCurrentFlowing", 1f);
    }

    void HideWireCurrent()
    {
        mat_wirePrimaryCurrentFlow.SetFloat("_IsCurrentFlowing", 0f);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 0f);
    }

}
