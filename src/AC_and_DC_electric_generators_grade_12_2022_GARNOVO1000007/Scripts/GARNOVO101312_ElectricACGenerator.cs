/*
 * Drives an AC generator simulation from three UI sliders: coil turns, magnet strength and crank
 * speed set the visible coils, the magnet's scale and the animation speed. Every slider change
 * recomputes the voltage, which paces the current-flow shaders and is read by lenseFlareAdjust.
 * Start must run CreateUI before SetInitialParameters, because the latter writes to the parameter
 * data that CreateUI fetches. A second tab switches to a labelled view with fixed low values. The
 * play and pause buttons share one position, so only one of them is enabled at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class GARNOVO101312_ElectricACGenerator : MonoBehaviour
{
    private string key_simulation = "ElectricGenerator";
    private string key_Working = "Working";

    public GameObject go_Coil2;
    public GameObject go_Coil3;
    public GameObject go_magnet;
    public GameObject go_Arrow1;
    public GameObject go_Arrow2;
    public GameObject go_coilNames;
    public GameObject go_ringNames;
    public GameObject go_magneticLinesOfForce;

    public Transform tr_camlocation1;
    public Transform tr_camlocation2;

    private string key_coilTurnes = "coilTurnes";
    private string key_MagneticStrength = "MagneticStrength";
    private string key_low = "low";
    private string key_moderate = "moderate";
    private string key_high = "high";
    private string key_speed = "HandleSpeed";
    /// <summary>
    /// Index of the active tab, 1 or 2 as handled in OnTabChange; tips on slider changes appear
    /// only while it is 1.
    /// </summary>
    private int currentTab = 1;

    public MeshRenderer[] Wires;
    public Animation anim_Generator;
    public Material mat_wireCurrentFlow;
    public Material mat_wireCurrentFlowThroughConductor;
    /// <summary>
    /// Public so other scripts can read it; SetVoltage sets it, and OnTabChange forces it to 1.8 on
    /// tab 2.
    /// </summary>
    public float voltage;
    ParameterData parameter;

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
        UIManager.AddTab(key_simulation);
        UIManager.AddSlider(key_simulation, key_coilTurnes , string.Empty, 1, 5, 3, 1, null, new List<string> { "1", "3", "5" });
        UIManager.AddSlider(key_simulation, key_MagneticStrength, string.Empty, 0.9f, 1.1f, 1, 1, null, new List<string> { key_low, key_moderate, key_high });
        UIManager.AddSlider(key_simulation, key_speed, string.Empty, 0, 5, 3, 1, null, new List<string> { key_low, key_moderate, key_high });

        UIManager.AddTab(key_Working);

        // Both buttons sit at the same spot; the Enable/Disable pairs in SetInitialParameters and
        // OnParameterChange keep just one of them active.
        UIManager.AddWorldSpaceButton(key_Working, "pause", new Vector3(-320, 100, 0));
        UIManager.AddWorldSpaceButton(key_Working, "play", new Vector3(-320, 100, 0));

        // Fetched after all controls are added; every handler below indexes its slider and button
        // dictionaries by the keys above.
        parameter = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        
        // Resets the sliders, then calls the three change handlers directly so coils, magnet
        // scale, animation speed and voltage match the new values.
        parameter.slider[key_speed].value = 3;
        parameter.slider[key_MagneticStrength].value = 1;
        parameter.slider[key_coilTurnes].value = 3;
        parameter.worldSpaceButton["play"].Disable();
        parameter.worldSpaceButton["pause"].Enable();
        OnMagnetChange();
        OnCoilChange();
        OnSpeedChange();
        // Invoked by method name; OnTabChange cancels it with CancelInvoke if the tab changes
        // first.
        Invoke("ShowTip1", 1f);
    }

    void ShowTip1() {
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// Values for tab 2: speed 1, strongest magnet, one coil. SetVoltage then gives 1 × ((1.1 −
    /// 0.9) × 20 + 1) × 1 / 30 + 0.5 ≈ 0.67.
    /// </summary>
    void SetLowValues()
    {
        parameter.slider[key_speed].value = 1;
        parameter.slider[key_MagneticStrength].value = 1.1f;
        parameter.slider[key_coilTurnes].value = 1;
        OnMagnetChange();
        OnCoilChange();
        OnSpeedChange();
    }
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;
    }
    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;
    }



    /// <summary>
    /// Routes one UI change by its key; the pause and play keys come from the world-space buttons.
    /// </summary>
    void OnParameterChange(string _paramterNameKey)
    {
        if (_paramterNameKey == key_coilTurnes)
        {
            OnCoilChange();
            if (currentTab==1) {
                UIManager.ShowTip(2);
            }
        }
        else if (_paramterNameKey == key_MagneticStrength)
        {
            OnMagnetChange();
            if (currentTab == 1)
            {
                UIManager.ShowTip(3);
            }
        }
        else if (_paramterNameKey == key_speed)
        {
            OnSpeedChange();
            if (currentTab == 1)
            {
                UIManager.ShowTip(4);
            }
        }
        else if(_paramterNameKey == "pause")
        {
            // Pause zeroes the clip speed directly rather than going through OnSpeedChange; play
            // restores the speed from the slider.
            anim_Generator["Generator"].speed = 0;
            parameter.worldSpaceButton["pause"].Disable();
            parameter.worldSpaceButton["play"].Enable();
        }
        else if (_paramterNameKey == "play")
        {
           
            OnSpeedChange();
            parameter.worldSpaceButton["pause"].Enable();
            parameter.worldSpaceButton["play"].Disable();
        }
    }

    void OnSpeedChange()
    {
        // Negative, so the clip plays in reverse. Slider 3 gives −4.5; slider 0 gives 0, which
        // turns the flow shaders off below.
        anim_Generator["Generator"].speed = -parameter.slider[key_speed].value * 1.5f;
        SetVoltage();

        if (anim_Generator["Generator"].speed == 0)
        {
            mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0f);
            mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0f);
        }
        else
        {
            mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
            mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1f);
        }

    }

    private void OnCoilChange()
    {
        // Buckets turns into coils: below 2 shows neither extra coil, 2 to below 4 adds coil 2,
        // and 4 and up adds coil 3. Slider values 1, 3 and 5 therefore show zero, one and two
        // extra coils.
        if (parameter.slider[key_coilTurnes].value < 2)
        {
            go_Coil2.SetActive(false);
            go_Coil3.SetActive(false);
        }
        else if (parameter.slider[key_coilTurnes].value < 4)
        {
            go_Coil2.SetActive(true);
            go_Coil3.SetActive(false);
        }
        else
        {
            go_Coil2.SetActive(true);
            go_Coil3.SetActive(true);
        }
        SetVoltage();
    }

    private void OnMagnetChange()
    {
        // Uniform scale of strength + 0.2, so a strength of 1 gives 1.2.
        go_magnet.transform.localScale = new Vector3(parameter.slider[key_MagneticStrength].value + 0.2f, parameter.slider[key_MagneticStrength].value + 0.2f, parameter.slider[key_MagneticStrength].value + 0.2f);
        SetVoltage();
    }

    void SetVoltage()
    {
        // turns × ((strength − 0.9) × 20 + 1) × speed / 30 + 0.5, where the strength term maps
        // 0.9–1.1 to 1–5. The defaults 3, 1 and 3 give 3 × 3 × 3 / 30 + 0.5 = 1.4; speed 0 leaves
        // 0.5.
        voltage = ((parameter.slider[key_coilTurnes].value *(   (parameter.slider[key_MagneticStrength].value - 0.9f) * 20   +1)) * (parameter.slider[key_speed].value)) / 30 + 0.5f;

        // Flow speed trails the voltage by 0.2, so the defaults give 1.2.
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", voltage-0.2f);
        mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", voltage - 0.2f);
    }

    void OnTabChange(int _previousScene, int _currentScene)
    {
        // Drops pending tip invokes so tips from the previous tab do not appear after the switch.
        CancelInvoke();
        currentTab = _currentScene;
        if(_currentScene == 1)
        {
            SetInitialParameters();
            CameraManager.ChangeCameraLocation(tr_camlocation1, 2f, true, true);
            go_Arrow1.SetActive(false);
            go_Arrow2.SetActive(false);
            go_magneticLinesOfForce.SetActive(false);
            go_coilNames.SetActive(false);
            go_ringNames.SetActive(false);
            Invoke("ShowTip1", 1f);
           
        }
        else if (_currentScene == 2)
        {
            SetLowValues();
            CameraManager.ChangeCameraLocation(tr_camlocation2, 2f, true, true);
            go_Arrow1.SetActive(true);
            go_Arrow2.SetActive(true);
            go_magneticLinesOfForce.SetActive(true);
            // Overrides the ≈0.67 that SetLowValues just computed. Readers of voltage see 1.8
            // while the shaders keep the lower speed, until a slider change calls SetVoltage
            // again.
            voltage = 1.8f;
            go_coilNames.SetActive(true);
            go_ringNames.SetActive(true);
            Invoke("ShowTip1", 1f);
            Invoke("ShowTip2", 2f);
        }

    }

    void ShowTip2()
    {
        UIManager.ShowTip(2);
    }
   
}
