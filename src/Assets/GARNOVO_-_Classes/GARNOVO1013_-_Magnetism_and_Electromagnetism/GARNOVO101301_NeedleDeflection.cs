using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;

/// <summary>
/// Drives the plug-key circuit. Whether the key is in and which way the battery faces decide the
/// meter text, the compass behaviour, the field lines and the flow on the wire materials.
/// </summary>
public class GARNOVO101301_NeedleDeflection : MonoBehaviour
{
    public Transform tr_lines, tr_compass;
    public PlugKey scr_plugKey;
    public Cell scr_battery;
    public DigitalMeter scr_milliAmmeter;
    public Material mat_wireCurrentFlow, mat_wireCurrentFlowThroughConductor;
    public Sprite[] spr_key;

    float keyLiftAmount;
    bool isBatteryRotate, keyPluggedIn, linesShown;

    string tab = "tab1", toggle1Name = "toggle1", toggle2Name = "toggle2";
    string str_placeKey = "plugKey";

    List<string> resistanceDisplayTexts;

    ParameterData parameter;

    public GARNOVO101301_NeedleDeflection()
    {
        keyLiftAmount = .5f;

        resistanceDisplayTexts = new List<string>()
        {
            "low", "medium","high"
        };
    }

    /// <summary>
    /// Creates the UI interface.
    /// </summary>
    void CreateUI()
    {
        UIManager.AddTab(tab);
        UIManager.AddToggle(tab, toggle1Name, false);
        UIManager.AddToggle(tab, toggle2Name, false);

        UIManager.AddWorldSpaceButton(tab, str_placeKey, scr_plugKey.transform.Find("Key"), new Vector3(0, .4f, 0), spr_key);

        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Sets the initial parameters, slider, button, and other system configurations
    /// </summary>
    void SetInitialParameters()
    {
        // The field-lines toggle stays locked until the key is plugged in; PlaceKeyCoroutine
        // unlocks it.
        parameter.toggle[toggle2Name].interactable = false;

        // Starts with no flow shown and the flow speed set for the unrotated battery
        // (isBatteryRotate is false, so +1.5).
        HideCurrent();
        SetCurrentDirection();
    }

    /// <summary>
    /// Subscribes to parameters change, and input events
    /// </summary>
    void SubscribeToEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeToEvents();
    }

    /// <summary>
    /// Called on every parameter change
    /// Performs action based on the parameter (slider, button, toggle) that has been changed.
    /// Controls the experiment logic
    /// </summary>
    /// <param name="_paramterNameKey"></param>
    void OnParameterChange(string _paramterNameKey)
    {
        // Every key other than toggle2 and the key button starts a battery rotation, including
        // toggle1 whether it turns on or off. The orientation comes from scr_battery, not from the
        // toggle value.
        if (_paramterNameKey == toggle2Name)
        {
            // Remembered so RotateBatteryCoroutine can bring the lines back after hiding them.
            linesShown = parameter.toggle[toggle2Name].isOn;
            ToggleShowLines(parameter.toggle[toggle2Name].isOn);
        }
        else if (_paramterNameKey == str_placeKey)
            PlaceRemoveKey();
        else RotateBattery();
    }

    /// <summary>
    /// Resets the experiment by resetting, the switch, keys, parameters, and camera position
    /// </summary>
    void Reset()
    {
        parameter.worldSpaceButton[str_placeKey].Reset();

        parameter.toggle[toggle2Name].interactable = false;

        tr_lines.gameObject.SetActive(false);
        parameter.toggle[toggle2Name].isOn = false;

        parameter.toggle[toggle1Name].interactable = true;

        tr_compass.gameObject.SetActive(false);

        CameraManager.ChangeCameraTarget(transform.Find("CameraSetup/CameraLocation"), transform.Find("CameraSetup/CameraTarget"), .5f);
    }

    /// <summary>
    /// Places the key in the key socket or removes the key by lifting it up.
    /// </summary>
    void PlaceRemoveKey()
    {
        // keyPluggedIn changes only when the 0.3 s coroutine ends. The button is disabled until
        // then, so a second press cannot start an overlapping coroutine.
        if (!keyPluggedIn)
            PlaceKey();
        else RemoveKey();
    }

    /// <summary>
    /// Places the key in the key socket.
    /// </summary>
    void PlaceKey()
    {
        parameter.worldSpaceButton[str_placeKey].Disable();

        StartCoroutine(PlaceKeyCoroutine());

        IEnumerator PlaceKeyCoroutine()
        {
            scr_plugKey.PlaceKey();
            yield return new WaitForSeconds(.3f);
            keyPluggedIn = true;

            parameter.toggle[toggle2Name].interactable = true;
            parameter.worldSpaceButton[str_placeKey].Enable();

            // The compass stops following magnetic north while current flows. RemoveKey and
            // RotateBattery set it back.
            tr_compass.GetComponent<Compass>().pointToMagneticNorth = false;

            // The meter sign follows the battery: -200 when rotated, 200 otherwise.
            scr_milliAmmeter.text = isBatteryRotate ? "-200" : "200";

            ShowCurrent();
        }
    }

    /// <summary>
    /// Lifts the key up from key socket.
    /// </summary>
    void RemoveKey()
    {
        // Lines, flow and meter are cleared at once. Only keyPluggedIn and the button wait for the
        // lift animation.
        parameter.toggle[toggle2Name].interactable = false;
        parameter.toggle[toggle2Name].isOn = false;

        tr_lines.gameObject.SetActive(false);

        parameter.worldSpaceButton[str_placeKey].Disable();
        tr_compass.GetComponent<Compass>().pointToMagneticNorth = true;
        HideCurrent();

        scr_milliAmmeter.text = "0";

        StartCoroutine(RemoveKeyCoroutine());

        IEnumerator RemoveKeyCoroutine()
        {
            scr_plugKey.RemoveKey();
            yield return new WaitForSeconds(.3f);
            keyPluggedIn = false;
            parameter.worldSpaceButton[str_placeKey].Enable();
        }
    }

    /// <summary>
    /// Performs the battery rotation
    /// </summary>
    void RotateBattery()
    {
        // The circuit is cleared as if the key were out. After 1.6 s it is restored from
        // keyPluggedIn and linesShown.
        HideCurrent();
        ShowLines(false);
        parameter.toggle[toggle1Name].interactable = false;
        parameter.toggle[toggle2Name].interactable = false;

        tr_compass.GetComponent<Compass>().pointToMagneticNorth = true;
        scr_milliAmmeter.text = "0";

        StartCoroutine(RotateBatteryCoroutine());
    }

    /// <summary>
    /// Rotates the battery to perform polarity check
    /// </summary>
    IEnumerator RotateBatteryCoroutine()
    {
        // The key button is locked during the rotation so keyPluggedIn cannot change before the
        // restore step reads it.
        parameter.worldSpaceButton[str_placeKey].Disable();

        isBatteryRotate = scr_battery.RotateBattery();

        // Mirrors the field lines on x: +0.7 when rotated, -0.7 otherwise, with y fixed at 0.7.
        float _sign = isBatteryRotate ? .7f : -.7f;
        tr_lines.localScale = new Vector3(_sign, .7f, 1);

        tr_compass.GetComponent<Compass>().isDirectionReversed = isBatteryRotate;

        yield return new WaitForSeconds(1.6f);

        // The flow direction changes only after the wait, so it reverses once the rotation is
        // done.
        SetCurrentDirection();

        parameter.worldSpaceButton[str_placeKey].Enable();

        // With the key in, this also shows tip 1 again.
        ShowCurrent(keyPluggedIn);

        ShowLines(linesShown);

        parameter.toggle[toggle1Name].interactable = true;

        if (keyPluggedIn)
        {
            scr_milliAmmeter.text = isBatteryRotate ? "-200" : "200";
            parameter.toggle[toggle2Name].interactable = true;
            tr_compass.GetComponent<Compass>().pointToMagneticNorth = false;
        }
    }
        /// <summary>
        /// Toggles the Lines GameObject visibility based on the _isOn parameter passed.
        /// If _isOn true, lines are shown; if _isOn false, lines are hidden.
        /// </summary>
        /// <param name="_isOn">Specifies whether to show or hide the lines.</param>
        void ToggleShowLines(bool _isOn)
    {
        ShowLines(_isOn);
    }

    /// <summary>
    /// Sets the visibility for the Lines GameObject based on the _show parameter.
    /// If _show true, the lines GameObject is active; if _show is false, it is disabled.
    /// </summary>
    /// <param name="_show">Determines whether the lines should be visible (true) or hidden (false).</param>
    void ShowLines(bool _show)
    {
        tr_lines.gameObject.SetActive(_show);
    }

    /// <summary>
    /// Sets the current direction flow speed based on the battery polarity.
    /// </summary>
    void SetCurrentDirection()
    {
        // The conductor material runs at half speed: ±1.5 on the wires gives ±0.75 through the
        // conductor.
        float _direction = isBatteryRotate ? -1.5f : 1.5f;

        // These are shared material references, so every renderer using them changes too.
        mat_wireCurrentFlow.SetFloat("_MasterSpeed", _direction);
        mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", _direction / 2);
    }

    /// <summary>
    /// Shows and hides the current flow.
    /// </summary>
    void ShowCurrent(bool _show)
    {
        if (_show)
            ShowCurrent();
        else HideCurrent();
    }

    /// <summary>
    /// Enables Current flow
    /// </summary>
    void ShowCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1);

        // Tip 1 appears every time current is shown.
        UIManager.ShowTip(1);
    }

    /// <summary>
    /// Disables Current flow
    /// </summary>
    void HideCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
    }

    #region FROM MONOBEHAVIOUR
    /// <summary>
    /// Deactivates the Subscribed events on destroy
    /// </summary>
    public void OnDestroy()
    {
        // UIManager's event outlives this component, so the handler is removed here.
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion
}
