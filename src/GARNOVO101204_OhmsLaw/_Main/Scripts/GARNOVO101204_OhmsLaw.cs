/*
 * Simulates an Ohm's law experiment: 1 to 4 cells (1.5–6 V) drive current through a fixed 20 Ω
 * resistor behind an animated plug key, with an ammeter, a voltmeter, a glowing coil and a
 * voltage–current graph. UIManager events drive the logic: the cell slider sets the supply
 * voltage, the plug key gates the current, and the draw-point button marks the current reading on
 * the graph. After every parameter event, ControlDrawPointInGraph enables the draw-point button
 * only while the graph is shown and the key is in. Closing the key defers current display to
 * PlugKeyCallBack, which runs after the key animation.
 */
using UnityEngine;
using PelmeLix;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;

public class GARNOVO101204_OhmsLaw : MonoBehaviour
{
    string str_keyTab1 = "tab1";

    string str_keySupplyVoltage = "NoOfCells";
    List<string> ls_supplyVoltage = new List<string> { "1", "2", "3", "4" };

    string str_keyshowGraph = "showGraph";
    /// <summary>
    /// Tracks the graph canvas; it starts true to match the toggle, which is created on, and each
    /// toggle event flips it.
    /// </summary>
    bool isGraphShown = false;

    string str_keyDrawPointInGraph = "drawPoint";

    string str_keyPlugKey = "plugKey";
    bool isPlugKeyOn;
    public Sprite[] spr_plugKey;

    ParameterData parameterData;
    public Transform tr_plugKey;

    float supplyVoltageValue;
    /// <summary>
    /// Number of cells, 1 to 4; it picks the supply voltage, the graph marker and the line point
    /// index.
    /// </summary>
    int voltageSelectionId = 1;

    float currentInCircuit, voltageAcrossResistor;
    DigitalMeter scr_ammeterReading, scr_voltmeterReading;

    public Material mat_wireCurrentFlow, mat_wireCurrentFlowVoltmeter;
    float wireCurrentSpeed;

    Transform[] tr_batteries = new Transform[4];
    Cell[] scr_reverseBattery = new Cell[4];
    PlugKey scr_plugKeyUpDown;

    public GameObject go_coilGlow;
    GlowFromMKMaterial scr_glowBulb;

    public GameObject go_graphCanvas, go_graphLinerenderer;
    UILineRenderer scr_uiLineRenderer;

    /// <summary>
    /// One marker per cell count; marker k - 1 belongs to k cells.
    /// </summary>
    public GameObject[] go_graphPoints = new GameObject[4];

    // Start is called before the first frame update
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

    void CreateUI()
    {
        UIManager.AddTab(str_keyTab1);

        //slider NoOfCells
        UIManager.AddSlider(str_keyTab1, str_keySupplyVoltage, string.Empty, 1f, 4f, 1f, 0, null, ls_supplyVoltage);

        UIManager.AddToggle(str_keyTab1, str_keyshowGraph, true);
        // Anchors the draw-point button beside the voltmeter.
        UIManager.AddWorldSpaceButton(str_keyTab1, str_keyDrawPointInGraph, transform.Find("SceneSetup/Voltmeter"), new Vector3(-0.5f, 0.5f, 0f), null, null);

        UIManager.AddWorldSpaceButton(str_keyTab1, str_keyPlugKey, tr_plugKey, new Vector3(-0.2f, 0.65f, 0f), spr_plugKey, null);

        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        scr_ammeterReading = transform.Find("SceneSetup/MilliAmmeter").GetComponent<DigitalMeter>();
        scr_voltmeterReading = transform.Find("SceneSetup/Voltmeter").GetComponent<DigitalMeter>();

        scr_glowBulb = go_coilGlow.GetComponent<GlowFromMKMaterial>();

        tr_batteries[0] = transform.Find("SceneSetup/Battery/Cell1");
        scr_reverseBattery[0] = tr_batteries[0].GetComponent<Cell>();
        tr_batteries[1] = transform.Find("SceneSetup/Battery/Cell2");
        scr_reverseBattery[1] = tr_batteries[1].GetComponent<Cell>();
        tr_batteries[2] = transform.Find("SceneSetup/Battery/Cell3");
        scr_reverseBattery[2] = tr_batteries[2].GetComponent<Cell>();
        tr_batteries[3] = transform.Find("SceneSetup/Battery/Cell4");
        scr_reverseBattery[3] = tr_batteries[3].GetComponent<Cell>();

        scr_plugKeyUpDown = transform.Find("SceneSetup/PlugKey").GetComponent<PlugKey>();

        //set initial values
        isPlugKeyOn = false;
        // Starts with one cell and the key out, so the circuit reads 0 A and 0 V with the wires
        // stopped.
        supplyVoltageValue = 1.5f;
        voltageSelectionId = 1;

        SetBatteriesWRTVoltage();
        FindCircuitCurrentVoltageAcrossResistor();
        HideWireCurrent();

        ControlResistorCoilGlow();
        SetAmmeterVoltmeterReading();

        // The draw-point button starts disabled, because the key starts out;
        // ControlDrawPointInGraph enables it later.
        parameterData.worldSpaceButton[str_keyDrawPointInGraph].Disable();
        scr_uiLineRenderer = go_graphLinerenderer.GetComponent<UILineRenderer>();
        // Hides all graph markers so that points appear only as the user draws them.
        for (int i = 0; i < go_graphPoints.Length; i++)
        {
            go_graphPoints[i].SetActive(false);
        }
        go_graphCanvas.SetActive(true);
        isGraphShown = true;
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    void OnParameterChange(string _parameterName)
    {
        // Each branch handles one control, and then ControlDrawPointInGraph runs after all of
        // them, so the draw-point button's final state always follows the graph and key flags.
        if (_parameterName == str_keyPlugKey)
        {
            isPlugKeyOn = !isPlugKeyOn;
            OnPlugKeyToggle();
        }
        else if (_parameterName == str_keySupplyVoltage)
        {
            OnVoltageChange();
        }
        else if (_parameterName == str_keyDrawPointInGraph)
        {
            // Draws the marker for the current cell count.
            DrawPointInGraph();
            parameterData.worldSpaceButton[str_keyDrawPointInGraph].Disable();
        }
        else if (_parameterName == str_keyshowGraph)
        {
            isGraphShown = !isGraphShown;
            go_graphCanvas.SetActive(isGraphShown);
        }

        ControlDrawPointInGraph();
    }

    void ControlDrawPointInGraph()
    {
        if(isGraphShown && isPlugKeyOn)
        {
            parameterData.worldSpaceButton[str_keyDrawPointInGraph].Enable();
        }
        else
        {
            parameterData.worldSpaceButton[str_keyDrawPointInGraph].Disable();
        }
    }

    void OnPlugKeyToggle()
    {
        // The button stays disabled while the key animates and is enabled again in
        // PlugKeyCallBack.
        parameterData.worldSpaceButton[str_keyPlugKey].Disable();

        if (isPlugKeyOn)
        {
            scr_plugKeyUpDown.PlaceKey(PlugKeyCallBack);
        }
        else
        {
            // Opening takes effect at once: the current becomes 0, the wires stop, and the meters
            // and coil drop before the removal animation ends.
            scr_plugKeyUpDown.RemoveKey(PlugKeyCallBack);

            FindCircuitCurrentVoltageAcrossResistor();

            HideWireCurrent();
            SetAmmeterVoltmeterReading();
            ControlResistorCoilGlow();
        }
    }

    void PlugKeyCallBack()
    {
        parameterData.worldSpaceButton[str_keyPlugKey].Enable();

        // Closing waits for this callback, so the readings, wire flow and glow appear only once
        // the key is seated.
        if (isPlugKeyOn)
        {
            FindCircuitCurrentVoltageAcrossResistor();
            SetWirecurrentflowSpeedDirection();
            ShowWireCurrent();

            SetAmmeterVoltmeterReading();

            ControlResistorCoilGlow();
        }
    }

    void OnVoltageChange()
    {
        GetSupplyVoltage();

        SetBatteriesWRTVoltage();

        FindCircuitCurrentVoltageAcrossResistor();

        // Runs even with the key out, so the tip for the new cell count is still shown.
        SetWirecurrentflowSpeedDirection();
        // Wires are only started when the key is in; with the key out they stay hidden.
        if (isPlugKeyOn)
        {
            ShowWireCurrent();
        }

        SetAmmeterVoltmeterReading();

        ControlResistorCoilGlow();

    }

    void DrawPointInGraph()
    {
        // With k cells, marker k - 1 is shown and its anchored position is written to line point
        // k, so line point k always belongs to k cells.
        go_graphPoints[voltageSelectionId - 1].SetActive(true);
        RectTransform _rt = go_graphPoints[voltageSelectionId - 1].GetComponent<RectTransform>();
        Vector2 apos = new Vector2(_rt.anchoredPosition.x, _rt.anchoredPosition.y);

        scr_uiLineRenderer.Points.SetValue(apos, voltageSelectionId);
        scr_uiLineRenderer.LineThickness = 2.0f;
    }

    void ControlResistorCoilGlow()
    {
        // Passes the circuit current, which is 0 with the key out, together with the constants 5
        // and 2.
        scr_glowBulb.GlowTheObject(currentInCircuit, 5f, 2f);
    }

    void SetBatteriesWRTVoltage()
    {
        // Switches only the renderers of each cell's first three children, so the cell objects
        // themselves stay active. The first voltageSelectionId cells are shown, one per 1.5 V.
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

    void GetSupplyVoltage()
    {
        // Slider positions 1 to 4 give 1.5, 3, 4.5 or 6 V; any other value leaves the voltage
        // unchanged.
        voltageSelectionId = (int)parameterData.slider[str_keySupplyVoltage].value;
        switch (voltageSelectionId)//(1/2/3/4)
        {
            case 1:
                supplyVoltageValue = 1.5f;
                break;
            case 2:
                supplyVoltageValue = 3.0f;
                break;
            case 3:
                supplyVoltageValue = 4.5f;
                break;
            case 4:
                supplyVoltageValue = 6.0f;
                break;
        }
    }

    void FindCircuitCurrentVoltageAcrossResistor()
    {
        // Despite its name, the local voltageacrossResistor holds the fixed 20 Ω resistance.
        float voltageacrossResistor = 20f;
        if (isPlugKeyOn == true)
        {
            // For example, 3 cells give 4.5 / 20 = 0.225 A.
            currentInCircuit = supplyVoltageValue / voltageacrossResistor;
        }
        else
        {
            currentInCircuit = 0f;
        }

        // Current times 20 Ω gives back the supply voltage with the key in, and 0 V with it out.
        voltageAcrossResistor = currentInCircuit * voltageacrossResistor;
    }

    void SetAmmeterVoltmeterReading()
    {
        scr_ammeterReading.text = currentInCircuit.ToString();
        scr_voltmeterReading.text = voltageAcrossResistor.ToString();
    }

    void SetWirecurrentflowSpeedDirection()//_current_0.075_0.3;_speed_2-4
    {
        // The input range 0.075–0.3 A matches 1.5 V and 6 V across 20 Ω, so the four cell counts
        // span the 2–4 speed range. The negated speed sets the direction of flow.
        wireCurrentSpeed = Utilities.GetLinearValue(0.075f, 0.3f, 2f, 4f, currentInCircuit);
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", -wireCurrentSpeed);

        mat_wireCurrentFlowVoltmeter.SetFloat("_MasterSpeed", -1f);

        // Shows the tip numbered by the cell count, so each voltage setting has its own tip.
        UIManager.ShowTip(voltageSelectionId);
    }

    void ShowWireCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 1f);
    }

    void HideWireCurrent()
    {
        // Both wires are stopped, because this circuit has no branch that stays live when the key
        // is out.
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0f);
        mat_wireCurrentFlowVoltmeter.SetFloat("_IsCurrentFlowing", 0f);
    }

}
