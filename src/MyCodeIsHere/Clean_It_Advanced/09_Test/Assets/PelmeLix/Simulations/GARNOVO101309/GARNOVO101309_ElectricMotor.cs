/*
 * Drives an electric motor demonstration from PelmeLix.UIManager. It builds two tabs: one with
 * sliders for coil turns, magnetic strength and battery voltage, and one with pause and play
 * buttons. It then reacts to parameter and tab change events. Slider values set which extra coils
 * are visible, the magnet's scale, the motor animation speed and the scroll speed of two wire
 * materials. fanSpeed is shared between these steps: SetSpeedOfFan writes it and
 * SetWireCurrentFlowValues reads it, so the speed must be recomputed first. Start draws the UI
 * before anything reads parameter.
 */
using System.Collections.Generic;
using UnityEngine;

public class GARNOVO101309_ElectricMotor : MonoBehaviour
{
    public Transform tr_camlocation1;
    public Transform tr_camlocation2;

    public GameObject go_Coil2;
    public GameObject go_Coil3;
    public GameObject go_magnet;
    public GameObject go_Arrow1;
    public GameObject go_Arrow2;
    public GameObject go_coilNames;
    public GameObject go_ringNames;
    public GameObject go_magneticLinesOfForce;

    public MeshRenderer[] Wires;

    public Animation anim_motor;

    public Material mat_wireCurrentFlow;
    public Material mat_wireCurrentFlowThroughConductor;

    float fanSpeed;

    PelmeLix.ParameterData parameter;
    /// <summary>
    /// These keys name the tabs and sliders when they are registered and are also the strings
    /// compared in OnParameterChange, so both uses must match.
    /// </summary>
    private string key_simulation = "ElectricMotor";
    private string key_Working = "Working";
    private string key_coilTurnes = "coilTurnes";
    private string key_MagneticStrength = "MagneticStrength";
    private string key_low = "low";
    private string key_moderate = "moderate";
    private string key_high = "high";
    private string key_BatteryVoltage = "BatteryVoltage";

    void Start()
    {
        DrawUI();
        SubscribeForEvents();
        SetInitialParameters();
    }

    void DrawUI()
    {
        PelmeLix.UIManager.AddTab(key_simulation);

        // Slider ranges: coil turns 1 to 5 starting at 3, magnetic strength 1 to 1.2 starting at
        // 1.1, battery voltage 0 to 5 starting at 3.
        PelmeLix.UIManager.AddSlider(key_simulation, key_coilTurnes, string.Empty, 1f, 5f, 3f, 1, null, new List<string>() { "1", "3", "5" });
        PelmeLix.UIManager.AddSlider(key_simulation, key_MagneticStrength, string.Empty, 1f, 1.2f, 1.1f, 1, null, new List<string>() { key_low, key_moderate, key_high });
        PelmeLix.UIManager.AddSlider(key_simulation, key_BatteryVoltage, string.Empty, 0f, 5f, 3f, 1, null, new List<string>() { key_low, key_moderate, key_high });

        PelmeLix.UIManager.AddTab(key_Working);

        PelmeLix.UIManager.AddWorldSpaceButton(key_Working, "pause", new Vector3(-320, 100, 0), null, null);
        PelmeLix.UIManager.AddWorldSpaceButton(key_Working, "play", new Vector3(-320, 100, 0), null, null);

        // Fetched only after every control is added. The rest of the class reads slider values and
        // buttons through it.
        parameter = PelmeLix.UIManager.GetParameterData();
    }

    private void SubscribeForEvents()
    {
        PelmeLix.UIManager.OnParametersChange += OnParameterChange;
        PelmeLix.UIManager.OnTabChange += OnTabChange;
    }

    private void UnsubscribeEvenets()
    {
        PelmeLix.UIManager.OnParametersChange -= OnParameterChange;
        PelmeLix.UIManager.OnTabChange -= OnTabChange;
    }
    void SetInitialParameters()
    {

        SetSpeedOfFan();
        SetWireCurrentFlowValues();

        OnMagnetChange();
        ShowCurrent();
        OnCoilChange();

        parameter.worldSpaceButton["pause"].Enable();
        parameter.worldSpaceButton["play"].Disable();

        // Invoke finds the method by name one second later, so renaming ShowTipForTab1 breaks the
        // call silently.
        Invoke("ShowTipForTab1", 1);
    }

    void ShowTipForTab1()
    {
         PelmeLix.UIManager.ShowTip(1);
    }

    /// <summary>
    /// A fixed state used by play and by the second tab: animation speed 0.275, magnet scale 0.012
    /// (the same scale OnMagnetChange gives for the 1.1 default), and only the first coil. The wire
    /// speed reuses the last fanSpeed, which this method does not change.
    /// </summary>
    void SetLowParameters()
    {
        anim_motor["Motor"].speed = 0.275f;
        SetWireCurrentFlowValues();
        go_magnet.transform.localScale = new Vector3(0.001f + 0.011f, 0.001f + 0.011f, 0.001f + 0.011f);
        go_Coil2.SetActive(false);
        go_Coil3.SetActive(false);
    }

    void OnParameterChange(string _paramterNameKey)
    {
        if (_paramterNameKey == key_coilTurnes)
        {
            OnCoilChange();
            PelmeLix.UIManager.ShowTip(2);
        }
        else if (_paramterNameKey == key_MagneticStrength)
        {
            OnMagnetChange();
            PelmeLix.UIManager.ShowTip(3);
        }
        else if (_paramterNameKey == key_BatteryVoltage)
        {
            OnVoltageChange();
            PelmeLix.UIManager.ShowTip(4);
        }
        else if (_paramterNameKey == "pause")
        {
            // An animation speed of zero pauses the motor. Play restarts it through
            // SetLowParameters rather than from the sliders.
            anim_motor["Motor"].speed = 0;
            parameter.worldSpaceButton["pause"].Disable();
            parameter.worldSpaceButton["play"].Enable();
        }
        else if (_paramterNameKey == "play")
        {
            SetLowParameters();
            parameter.worldSpaceButton["pause"].Enable();
            parameter.worldSpaceButton["play"].Disable();
        }
    }

    void OnCoilChange()
    {
        // The thresholds split the 1 to 5 range to match the labels 1, 3 and 5: below 2 shows one
        // coil, below 4 two, otherwise three.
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
        SetSpeedOfFan();

    }

    void OnMagnetChange()
    {
        // The scale is value/100 + 0.001, so 1.0 gives 0.011 and 1.2 gives 0.013.
        go_magnet.transform.localScale = new Vector3(parameter.slider[key_MagneticStrength].value / 100 + 0.001f, parameter.slider[key_MagneticStrength].value / 100 + 0.001f, parameter.slider[key_MagneticStrength].value / 100 + 0.001f);
        SetSpeedOfFan();
    }

    void OnVoltageChange()
    {
        SetSpeedOfFan();
        SetWireCurrentFlowValues();

        // A voltage of 0 makes SetSpeedOfFan produce an animation speed of zero, and that zero is
        // used here to turn the flow effect off.
        if (anim_motor["Motor"].speed == 0)
        {
            mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
            mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
        }
        else
        {
            mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
            mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1);
        }
    }

    void SetSpeedOfFan()
    {
        // With the defaults: (1.1 - 0.9) * 20 + 1 = 5, then 3 * 5 * 3 / 40 = 1.125, plus 0.2 gives
        // a fanSpeed of 1.325 and an animation speed of 1.125. Zero voltage gives 0.2 and a
        // stopped animation; the largest settings give an animation speed of 5 * 7 * 5 / 40 =
        // 4.375.
        fanSpeed = parameter.slider[key_coilTurnes].value * ((parameter.slider[key_MagneticStrength].value - 0.9f) * 20 + 1) * parameter.slider[key_BatteryVoltage].value / 40 + 0.2f;
        anim_motor["Motor"].speed = fanSpeed - 0.2f;
    }

    void OnTabChange(int _previousScene, int _currentScene)
    {
        // Clears pending tip invokes from the tab being left, so they do not fire on the new one.
        CancelInvoke();

        if (_currentScene == 1)
        {
            SetInitialParameters();
            OnMagnetChange();
            OnVoltageChange();
            OnCoilChange();
            SetSpeedOfFan();
            SetWireCurrentFlowValues();

            CameraManager.ChangeCameraLocation(tr_camlocation1, 2, true, true);

            go_Arrow1.SetActive(false);
            go_Arrow2.SetActive(false);
            go_magneticLinesOfForce.SetActive(false);

            go_coilNames.SetActive(false);
            go_ringNames.SetActive(false);
            Invoke("ShowTipForTab1", 1f);
        }
        else if (_currentScene == 2)
        {
            // The second tab shows the motor in the fixed low state, with arrows, field lines and
            // labels visible and current forced on.
            SetLowParameters();

            CameraManager.ChangeCameraLocation(tr_camlocation2, 2, true, true);
            go_Arrow1.SetActive(true);
            go_Arrow2.SetActive(true);
            go_magneticLinesOfForce.SetActive(true);
            mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
            mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1f);

            go_coilNames.SetActive(true);
            go_ringNames.SetActive(true);
            Invoke("ShowTipForTab2", 1f);
        }

    }

    private void SetWireCurrentFlowValues()
    {
        // Maps fanSpeed through Utilities.GetLinearValue. Because fanSpeed includes the 0.2
        // offset, it must be read after SetSpeedOfFan.
        var speed = PelmeLix.Utilities.GetLinearValue(0.2f, 5f, 0.5f, 4f, fanSpeed);
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", speed);
        mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", speed);
    }

    /// <summary>
    /// Chains the tips: tip 1 now, and tip 2 a second later through another Invoke by name.
    /// </summary>
    private void ShowTipForTab2()
    {
         PelmeLix.UIManager.ShowTip(1);
        Invoke("ShowTip2", 1f);
    }
    private void ShowTip2()
    {
         PelmeLix.UIManager.ShowTip(2);
    }

    private void ShowCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1f);
    }

    private void HideCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
    }

    private void OnDestroy()
    {
        // UIManager's events are static, so the handlers are removed to stop calls into this
        // destroyed object.
        UnsubscribeEvenets();
        StopAllCoroutines();
    }
}
