using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using DG.Tweening;

/// <summary>
/// Logic of development for GARNOVO071402_ElectricCircuit.
/// Subject : Physical Science.
/// Grade: 8.
/// </summary>
public class GARNOVO071402_ElectricCircuit : MonoBehaviour
{
    #region DATA_MEMBERS

    //Parameter data of application.
    private ParameterData parameter = null;

    #region REFERENCES

    //Circuit pin pivot transform.
    public Transform tr_pinPivot = null;

    //Current flow wire material.
    public Material mat_wireCurrent = null;

    //Bulb Intensity Control.
    public BulbIntensityControl scr_bulb = null;

    //Circuit diagram sprite when circuit is on.
    public Sprite spr_circuitOnDiagram = null;

    //Circuit diagram sprite when circuit is off.
    public Sprite spr_circuitOffDiagram = null;

    #endregion

    /// <summary>
    /// A single tween serves both directions: Restart swings the pin closed and SmoothRewind swings
    /// it back. Because it rotates to zero, the pin's pose in the scene is the open position.
    /// </summary>
    private Tween tw_pinOn = null;

    //Indicates whether circuit is on.
    private bool isCircuitOn = false;

    //Shader id for current flow control.
    private int shaderId_isCurrentFlowing = 0;

    #region PARAMETER_KEYS
    private string str_tabSim = "simulation";
    private string str_switchOn = "switchOn";
    private string str_switchOff = "switchOff";
    private string str_showCircuitDiagram = "showCircuitDiagram";
    private string str_circuitOnDiagram = "circuitOnDiagram";
    private string str_circuitOffDiagram = "circuitOffDiagram";
    /// <summary>
    /// Mirrors the diagram toggle. Its starting value is also the toggle's default.
    /// </summary>
    private bool shouldShowCircuitDiagram = true;
    #endregion
    #endregion

    #region MONOBEHAVIOUR
    private void Start()
    {
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    #endregion

    #region UI

    /// <summary>
    /// Builds all UI related to this application.
    /// </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_tabSim);
        // Both switch buttons share one spot, and only one is enabled at a time.
        UIManager.AddWorldSpaceButton(str_tabSim, str_switchOn, tr_pinPivot, new Vector3(0f, 1f, 0f));
        UIManager.AddWorldSpaceButton(str_tabSim, str_switchOff, tr_pinPivot, new Vector3(0f, 1f, 0f));
        UIManager.AddToggle(str_tabSim, str_showCircuitDiagram, shouldShowCircuitDiagram);
        UIManager.AddFloatingWindow(str_tabSim, str_circuitOnDiagram, spr_circuitOnDiagram, false);
        UIManager.AddFloatingWindow(str_tabSim, str_circuitOffDiagram, spr_circuitOffDiagram ,false);
        parameter = UIManager.GetParameterData();
    }

    /// <summary>
    /// Called when set parameters to default values.
    /// </summary>
    private void SetInitialParameters()
    {
        parameter.worldSpaceButton[str_switchOff].Disable();
        parameter.floatingWindow[str_circuitOnDiagram].Disable();
        parameter.floatingWindow[str_circuitOffDiagram].Disable();
        tw_pinOn = tr_pinPivot.DOLocalRotate(Vector3.zero, 1f);
        // The ID must be looked up before any SetFloat below uses it.
        shaderId_isCurrentFlowing = Shader.PropertyToID("_IsCurrentFlowing");
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
        scr_bulb.SetBulbIntensity(0f);
        // Delayed by one second. The circuit state and toggle are read when it fires, not when it
        // is scheduled.
        Invoke("ControlCircuitDiagrams", 1f);
    }

    /// <summary>
    /// Controls visibility of circuit diagram.
    /// </summary>
    private void ControlCircuitDiagrams()
    {
        if (!shouldShowCircuitDiagram)
        {
            parameter.floatingWindow[str_circuitOnDiagram].Disable();
            parameter.floatingWindow[str_circuitOffDiagram].Disable();

        }
        else
        {
            if(isCircuitOn) parameter.floatingWindow[str_circuitOnDiagram].Enable();
            else parameter.floatingWindow[str_circuitOffDiagram].Enable();
        }
    }
    #endregion

    #region EVENTS

    /// <summary>
    /// Subscribes to events.
    /// </summary>
    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
        // The material is a shared asset, so it is returned to no current and the flowing state
        // does not carry into its next use.
        mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
    }

    /// <summary>
    /// Unsubscribes from events.
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }

    /// <summary>
    /// Called when a parameter changes from interface.
    /// </summary>
    /// <param name="_parameter">Parameter.</param>
    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_switchOn || _parameter == str_switchOff)
        {
            // A press cancels an unfinished toggle so the new one takes over at once.
            StopAllCoroutines();
            StartCoroutine(OnPinToggle());
        }
        if (_parameter == str_showCircuitDiagram)
        {
            OnShowCircuitDiagramToggle();
        }
    }

    /// <summary>
    /// Performs actions on toggle of circuit pin.
    /// </summary>
    /// <returns>Enumerator for co-routine.</returns>
    private IEnumerator OnPinToggle()
    {
        // The state flips before any waiting, so it always matches the button that was pressed.
        isCircuitOn = !isCircuitOn;
        if (isCircuitOn)
        {
            parameter.worldSpaceButton[str_switchOn].Disable();
            tw_pinOn.Restart();
            // Current and bulb turn on only after the pin has finished closing.
            yield return tw_pinOn.WaitForCompletion();
            mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 1f);
            scr_bulb.SetBulbIntensity(3f);
            UIManager.ShowTip(1);
            if (shouldShowCircuitDiagram)
            {
                parameter.floatingWindow[str_circuitOnDiagram].Enable();
                parameter.floatingWindow[str_circuitOffDiagram].Disable();
            }
            parameter.worldSpaceButton[str_switchOff].Enable();
        }
        else //Circuit gets disabled.
        {
            // Switching off cuts current at once. The on button returns only after the pin has
            // swung back.
            parameter.worldSpaceButton[str_switchOff].Disable();
            mat_wireCurrent.SetFloat(shaderId_isCurrentFlowing, 0f);
            scr_bulb.SetBulbIntensity(0f);
            tw_pinOn.SmoothRewind();
            if (shouldShowCircuitDiagram)
            {
                parameter.floatingWindow[str_circuitOffDiagram].Enable();
                parameter.floatingWindow[str_circuitOnDiagram].Disable();
            }
            yield return tw_pinOn.WaitForRewind();
            parameter.worldSpaceButton[str_switchOn].Enable();
        }
    }

    /// <summary>
    /// Toggles visibility of circuit diagram.
    /// </summary>
    private void OnShowCircuitDiagramToggle()
    {
        // Reads the toggle's actual state instead of flipping the flag, so the two cannot drift
        // apart.
        shouldShowCircuitDiagram = parameter.toggle[str_showCircuitDiagram].isOn;
        ControlCircuitDiagrams();
    }
    #endregion
}
