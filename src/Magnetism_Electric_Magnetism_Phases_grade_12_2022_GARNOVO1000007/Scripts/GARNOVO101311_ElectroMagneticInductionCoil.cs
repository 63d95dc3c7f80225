/*
 * Simulates mutual induction between a battery-driven primary coil and a secondary coil wired to a
 * galvanometer. The needle moves only when the primary current changes: placing or removing the
 * plug key, moving the supply slider, or reversing the battery, each routed from
 * OnParameterChange. isPlugKeyOn gates every deflection and isBatteryRotate flips its sign.
 * isSecondaryCurrentReverseFlow and the slider level set the direction and speed of the flow
 * shaders. Each needle swing runs in one coroutine that a new swing stops, and the swing hides the
 * secondary current once the needle returns.
 */
using UnityEngine;
using System.Collections;
using PelmeLix;
using System.Collections.Generic;

public class GARNOVO101311_ElectroMagneticInductionCoil : MonoBehaviour
{
	public Transform tr_galvanometerNeedle;
    public PlugKey scr_key;
    public Cell scr_battery;
    public Transform tr_UICanvas;

    public Material mat_primaryWireCurrentFlow;
    public Material mat_primaryWireCurrentFlowThroughConductor;

    public Material mat_secondaryWireCurrentFlow;
    public Material mat_secondaryWireCurrentFlowThroughConductor;

    public Sprite[] spr_placeRemoveKey;

    /// <summary>
    /// Result of scr_battery.RotateBattery(); when true, SetCurrentDirection and
    /// DeflectGalvanometer reverse their signs.
    /// </summary>
    bool isBatteryRotate;
    bool isPlugKeyOn;
    /// <summary>
    /// True during the 1.6 s battery wait; keeps HideCurrent from leaving the primary flow on.
    /// </summary>
    bool isBatteryRotating;

    string tabName = "tab1";
    string str_keySupplyvoltage = "slider1";
    string str_keyBatteryReverse = "toggle1";
    string str_keyPlugKey = "placeKey";

    /// <summary>
    /// Both start at 1, so until the slider first moves the flow speed uses level 1, and the first
    /// move is compared with 1.
    /// </summary>
    float previousVoltageLevel = 1f;
    float presentVoltageLevel = 1f;
    /// <summary>
    /// True when the secondary flow shares the primary's sign; set on key removal and on a voltage
    /// decrease.
    /// </summary>
    bool isSecondaryCurrentReverseFlow;
    List<string> ls_supplyVoltageValues = new List<string>() { "low", "medium", "high" };
    ParameterData parameters;
    IEnumerator needleDeflectionCoroutine;

    void CreateUI()
    {
        UIManager.AddTab(tabName);
        UIManager.AddSlider(tabName, str_keySupplyvoltage, "V", 1f, 3f, 2f, 0, null, ls_supplyVoltageValues);
        UIManager.AddToggle(tabName, str_keyBatteryReverse, false);
        // Anchored to the key's child named Key with a 0.75 upward offset; the sprite array
        // supplies the button's images.
        UIManager.AddWorldSpaceButton(tabName, str_keyPlugKey, scr_key.transform.Find("Key"), new Vector3(0, 0.75f, 0), spr_placeRemoveKey);
        parameters = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // The key starts out, so HideCurrent turns off both the primary and the secondary flow.
        SetCurrentDirection();
        HideCurrent();
        isBatteryRotating = false;
        isPlugKeyOn = false;
        isBatteryRotate = false;
    }

    void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    void OnParameterChange(string _parameterName)
    {
        if (_parameterName == str_keyBatteryReverse)
        {
            RotateBattery();
        }
        else if (_parameterName == str_keySupplyvoltage)
        {
            OnVoltageChange();
        }
        else if (_parameterName == str_keyPlugKey) {
            PlaceRemoveKey();
        }
    }

    void PlaceRemoveKey()
    {
        // Toggles on isPlugKeyOn, which changes only after the key animation ends; the button is
        // disabled meanwhile so a second press cannot start another animation.
        if (!isPlugKeyOn)
        {
            PlaceKey();
            return;
        }

        RemoveKey();
    }

    void PlaceKey()
    {
        parameters.worldSpaceButton[str_keyPlugKey].Disable();
        StartCoroutine(PlaceKeyCoroutine());
    }

    IEnumerator PlaceKeyCoroutine()
    {
        scr_key.PlaceKey();
        yield return new WaitForSeconds(0.3f);
        // Set before DeflectGalvanometer, which returns early while the key is out.
        isPlugKeyOn = true;
        parameters.worldSpaceButton[str_keyPlugKey].Enable();
      
        isSecondaryCurrentReverseFlow = false;
        SetCurrentDirection();
        ShowCurrent();
        DeflectGalvanometer(1);
        UIManager.ShowTip(1);
    }

    void RemoveKey()
    {
        parameters.worldSpaceButton[str_keyPlugKey].Disable();
        // Primary flow stops at once, but isPlugKeyOn stays true until RemoveKeyCoroutine ends, so
        // this deflection still runs, opposite to the one made when placing the key.
        HideCurrent(true);
        DeflectGalvanometer(-1);

        isSecondaryCurrentReverseFlow = true;
        SetCurrentDirection();
        StartCoroutine(RemoveKeyCoroutine());
        UIManager.ShowTip(2);
    }

    IEnumerator RemoveKeyCoroutine()
    {
        scr_key.RemoveKey();
        parameters.worldSpaceButton[str_keyPlugKey].Disable();
        yield return new WaitForSeconds(0.25f);
        isPlugKeyOn = false;
        parameters.worldSpaceButton[str_keyPlugKey].Enable();
    }

    void OnVoltageChange()
    {     
        presentVoltageLevel = parameters.slider[str_keySupplyvoltage].value;
    
        // An increase swings the needle positively with forward secondary flow. Any other change,
        // including an equal value, swings it the other way with reverse flow. With the key out,
        // only the flow direction is updated.
        if (presentVoltageLevel > previousVoltageLevel)
        {
            DeflectGalvanometer(1);
            isSecondaryCurrentReverseFlow = false;
        }
        else
        {
            DeflectGalvanometer(-1);
            isSecondaryCurrentReverseFlow = true;
        }

        SetCurrentDirection();

        previousVoltageLevel = presentVoltageLevel;

        if (isPlugKeyOn)
        {
            UIManager.ShowTip(3);
        }
    }

    void RotateBattery()
    {
        isBatteryRotating = true;
        // The toggle stays locked and the primary flow hidden until the coroutine finishes.
        parameters.toggle[str_keyBatteryReverse].interactable = false;
        HideCurrent(true);
        StartCoroutine(RotateBatteryCoroutine());
    }

    IEnumerator RotateBatteryCoroutine()
    {
        // Runs before isBatteryRotate updates, so this swing uses the old polarity and the swing
        // after the wait uses the new one.
        DeflectGalvanometer(-1);
        parameters.worldSpaceButton[str_keyPlugKey].Disable();
        isBatteryRotate = scr_battery.RotateBattery();
        // The key button stays disabled through this wait, so the key cannot change mid-rotation.
        yield return new WaitForSeconds(1.6f);
        isBatteryRotating = false;
        SetCurrentDirection();
        
        if (isPlugKeyOn)
        {
            ShowCurrent();
            DeflectGalvanometer(1);
        }

        parameters.worldSpaceButton[str_keyPlugKey].Enable();
        parameters.toggle[str_keyBatteryReverse].interactable = true;
    }

    void DeflectGalvanometer(float _sign)
    {
        if (!isPlugKeyOn)
        {
            return;
        }

        ShowCurrent(true);

        // A reversed battery mirrors the swing, so −1 becomes +1.
        _sign = isBatteryRotate ? -_sign : _sign;

        // Stops any running swing so only one coroutine drives the needle.
        if (needleDeflectionCoroutine != null)
        {
            StopCoroutine(needleDeflectionCoroutine);
        }

        needleDeflectionCoroutine = DeflectGalvanoMeterCoroutine(_sign);
        StartCoroutine(needleDeflectionCoroutine);
    }

    IEnumerator DeflectGalvanoMeterCoroutine(float _sign)
    {
        // The slider range 1–3 is paired with a 10–35 degree peak here and a 0.25–0.3 s phase time
        // below.
        float _angle = Utilities.GetLinearValue(1f, 3f, 10f, 35f, parameters.slider[str_keySupplyvoltage].value);
        _angle *= _sign;
        float _time = Utilities.GetLinearValue(1f, 3f, 0.25f, 0.3f, parameters.slider[str_keySupplyvoltage].value);
        Quaternion _startRotation = tr_galvanometerNeedle.rotation;
        Quaternion _targetRotation = Quaternion.Euler(25f, 0f, _angle);

        float _t = 0;
        // Phase 1 eases in to the peak with 1 − cos. _t grows by deltaTime / _time, so the phase
        // lasts about _time seconds.
        while (_t < 1f)
        {
            tr_galvanometerNeedle.rotation = Quaternion.Lerp(_startRotation, _targetRotation, 1f - Mathf.Cos(_t * Mathf.PI * 0.5f));
            _t = _t + Time.deltaTime/_time;
            yield return null;
        }

        _t = 0;
        // Phase 2 swings to a pose turned ±5 on y, on the side of the peak's sign, easing out with
        // sin.
        _startRotation = Quaternion.Euler(25f, _angle < 0 ? -5 : 5, 0);
        
        while (_t < 1f)
        {
            tr_galvanometerNeedle.rotation = Quaternion.Lerp(_targetRotation, _startRotation, Mathf.Sin(_t * Mathf.PI * 0.5f));
            _t = _t + Time.deltaTime / _time; 
            yield return null;
        }

        // Secondary flow is hidden once the swing ends; the primary stays on while the key is in
        // and the battery is not turning.
        HideCurrent();
        
        _t = 0;
        _targetRotation = Quaternion.Euler(25f, 0f, 0f);

        // Phase 3 returns to rest at twice the speed, then snaps exactly to rest because the loop
        // can stop short of _t = 1.
        while (_t < 1f)
        {
            tr_galvanometerNeedle.rotation = Quaternion.Lerp(_startRotation, _targetRotation, Mathf.Sin(_t * Mathf.PI * 0.5f));
            _t = _t + Time.deltaTime / (_time/2);
            yield return null;
        }

        tr_galvanometerNeedle.rotation = _targetRotation;
    }

    void SetCurrentDirection()
    {
        // −1 for the normal battery, +1 when reversed. Example: level 2 with the normal battery
        // gives −5 for the primary wire and −10 for its conductor.
        float sign = isBatteryRotate ? 1 : -1;

        mat_primaryWireCurrentFlow.SetFloat("_MasterSpeed", sign * 2.5f * presentVoltageLevel);
        mat_primaryWireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", sign * 5f * presentVoltageLevel);

        // Secondary speed does not scale with voltage; reverse flow shares the primary's sign, and
        // forward flow takes the opposite sign.
        if (isSecondaryCurrentReverseFlow)
        {
            mat_secondaryWireCurrentFlow.SetFloat("_MasterSpeed", sign * 2f);
            mat_secondaryWireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", sign * 4);
        }
        else
        {
            mat_secondaryWireCurrentFlow.SetFloat("_MasterSpeed", -sign * 2f);
            mat_secondaryWireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", -sign * 4);
        }
    }

    void ShowCurrent(bool _isShowOnlySecondary = false)
    {
        // The default shows both circuits; true shows only the secondary, which is how each swing
        // starts.
        if (_isShowOnlySecondary)
        {
            mat_secondaryWireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
            mat_secondaryWireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1);
            return;
        }

        mat_primaryWireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
        mat_primaryWireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1);

        mat_secondaryWireCurrentFlow.SetFloat("_IsCurrentFlowing", 1);
        mat_secondaryWireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1);
    }

    void HideCurrent(bool _isHideOnlyPrimary = false)
    {
        // true hides the primary only, as on key removal and battery rotation.
        if (_isHideOnlyPrimary)
        {
            mat_primaryWireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
            mat_primaryWireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
            return;
        }

        if (!isPlugKeyOn || isBatteryRotating)
        {
            mat_primaryWireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
            mat_primaryWireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
        }

        mat_secondaryWireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_secondaryWireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
        // Also stops any running swing, key or battery coroutine.
        StopAllCoroutines();
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
}
