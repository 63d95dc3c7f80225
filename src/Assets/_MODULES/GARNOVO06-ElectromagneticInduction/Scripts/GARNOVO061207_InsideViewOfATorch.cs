/*
 * Animates a torch switch with two world-space buttons, `switchOn` and `switchOff`, placed at the
 * same spot. Only one button is enabled at a time: each disables itself when clicked, and its
 * coroutine enables the opposite button once the slide finishes, so two slides never overlap.
 * `SwitchOn` slides the switch to a fixed local position and then lights the torch and sets the
 * current-flow flag on both materials. `Switchoff` slides it to another fixed position and clears
 * them once the slide is a fifth done. Both materials start and end the scene with the flag at 0.
 */
using UnityEngine;
using PelmeLix;
using System.Collections;

public class GARNOVO061207_InsideViewOfATorch : MonoBehaviour
{
    public Transform tr_switchSetup;
    public GameObject go_light;
    public Material mat_currentFlowInStrips;
    public Material mat_currentFlowInSpring;

    private ParameterData parameter;

    private int shaderId_isCurrentFlowing;

    private string str_switchOn = "switchOn";
    private string str_switchOff = "switchOff";

    #region Start
    private void Start()
    {
        CreateUI ();
        SetInitialParameters ();
        SubscribeEvents ();
    }

    private void CreateUI ()
    {
        UIManager.AddTab ("simulation");
        UIManager.AddWorldSpaceButton ("simulation", str_switchOn, new Vector3 (100, 100, 0));
        UIManager.AddWorldSpaceButton ("simulation", str_switchOff, new Vector3 (100, 100, 0));

        parameter = UIManager.GetParameterData ();
    }

    private void SetInitialParameters ()
    {
        // The torch starts off, so only the on button is usable at first.
        parameter.worldSpaceButton [str_switchOff].Disable ();
        shaderId_isCurrentFlowing = Shader.PropertyToID ("_IsCurrentFlowing");
        
        // Clears any flag value left on the materials before the scene starts.
        mat_currentFlowInStrips.SetFloat (shaderId_isCurrentFlowing, 0);
        mat_currentFlowInSpring.SetFloat (shaderId_isCurrentFlowing, 0);
    }

    private void SubscribeEvents ()
    {
        UIManager.OnParametersChange += OnParameterChange;
    }
    #endregion

    #region OnDestroy
    private void OnDestroy ()
    {
        UnsubscribeEvents ();

        // Leaves both materials in the off state after this object is destroyed.
        mat_currentFlowInStrips.SetFloat (shaderId_isCurrentFlowing, 0);
        mat_currentFlowInSpring.SetFloat (shaderId_isCurrentFlowing, 0);
    }

    private void UnsubscribeEvents ()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion

    #region OnParameterChange
    private void OnParameterChange (string _parameter)
    {
        // Each branch disables the clicked button first, so it can't restart its own coroutine
        // mid-slide.
        if (_parameter == str_switchOn)
        {
            parameter.worldSpaceButton [str_switchOn].Disable ();
            StartCoroutine (nameof (SwitchOn));
        }
        else if (_parameter == str_switchOff)
        {
            parameter.worldSpaceButton [str_switchOff].Disable ();
            StartCoroutine (nameof (Switchoff));
        }
    }

    private IEnumerator SwitchOn ()
    {
        Vector3 _startPosition = tr_switchSetup.localPosition;
        Vector3 _endPosition = new Vector3 (-0.04673931f, 0.1495749f, -0.3455f);

        float _t = 0;
        while (_t < 1)
        {
            // `_t` reaches 1 after about half a second; at 60 fps it grows by about 0.033 per
            // frame, giving roughly 30 frames.
            _t += Time.deltaTime * 2;
            tr_switchSetup.localPosition = Vector3.Lerp (_startPosition, _endPosition, _t);

            // Yielding a plain value waits one frame.
            yield return true;
        }
        // Sets the exact target position once the loop ends.
        tr_switchSetup.localPosition = _endPosition;

        // Light and current appear only after the switch has fully closed.
        go_light.SetActive (true);
        mat_currentFlowInStrips.SetFloat (shaderId_isCurrentFlowing, 1);
        mat_currentFlowInSpring.SetFloat (shaderId_isCurrentFlowing, 1);
        
        UIManager.ShowTip (1);

        parameter.worldSpaceButton [str_switchOff].Enable ();
    }

    private IEnumerator Switchoff ()
    {
        Vector3 _startPosition = tr_switchSetup.localPosition;
        Vector3 _endPosition = new Vector3 (-0.04673931f, 0.1495749f, -0.4127537f);

        float _t = 0;
        while (_t < 1)
        {
            _t += Time.deltaTime * 2;
            tr_switchSetup.localPosition = Vector3.Lerp (_startPosition, _endPosition, _t);

            // After `_t` passes 0.2, about 0.1 s in, the torch goes dark while the switch is still
            // sliding; these calls then repeat every remaining frame.
            if (_t > 0.2f)
            {
                go_light.SetActive (false);
                mat_currentFlowInStrips.SetFloat (shaderId_isCurrentFlowing, 0);
                mat_currentFlowInSpring.SetFloat (shaderId_isCurrentFlowing, 0);
            }
            
            yield return true;
        }
        tr_switchSetup.localPosition = _endPosition;

        parameter.worldSpaceButton [str_switchOn].Enable ();
    }
    #endregion
}
