/*
 * Simulates a bar magnet hung by a knot. A `rotate` button spins it in four timed phases and
 * brings it to rest, and a `mark` button then shows its north-mark canvas. The two buttons
 * alternate: rotate hides itself and the mark canvas, and the coroutine enables mark only when it
 * finishes. Mark hides itself, shows the canvas and re-enables rotate. The knot's resting rotation
 * (105, -90, -90) is set at start and is also where each spin begins and ends.
 */
using UnityEngine;
using PelmeLix;
using System.Collections;

public class GARNOVO061302_MagnetAsCompass : MonoBehaviour
{
    [SerializeField] private Rigidbody rb_barMagnet;
    [SerializeField] private Transform tr_knot;
    [SerializeField] private GameObject go_canvasForNorthMark;

    private ParameterData parameterData;
    private Transform tr_barMagnet;
    private string str_simulation = "simulation";
    private string str_rotate = "rotate";
    private string str_mark = "mark";

    #region Start
    private void Start()
    {
        GetReferences ();
        CreateUI ();
        SetInitialParameters ();
        SubscribeEvents ();
    }

    private void GetReferences ()
    {
        tr_barMagnet = rb_barMagnet.transform;
    }

    private void CreateUI ()
    {
        UIManager.AddTab (str_simulation);
        // Both buttons sit at the same offset beside the magnet; only one is enabled at a time.
        UIManager.AddWorldSpaceButton (str_simulation, str_rotate, tr_barMagnet, new Vector3 (-1.5f, 0, 0));
        UIManager.AddWorldSpaceButton (str_simulation, str_mark, tr_barMagnet, new Vector3 (-1.5f, 0, 0));

        parameterData = UIManager.GetParameterData ();
    }

    private void SetInitialParameters ()
    {
        tr_knot.localRotation = Quaternion.Euler (105, -90, -90);
        go_canvasForNorthMark.SetActive (false);

        // Only rotate is usable at first.
        HideButton (str_mark);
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
    }

    private void UnsubscribeEvents ()
    {
        UIManager.OnParametersChange -= OnParameterChange;
    }
    #endregion

    #region OnParameterChange
    private void OnParameterChange (string _parameter)
    {
        if (_parameter == str_rotate)
            OnRotate ();
        else if (_parameter == str_mark)
            OnMark ();
    }

    private void OnRotate ()
    {
        HideButton (str_rotate);
        go_canvasForNorthMark.SetActive (false);

        // Stopping by name before starting ensures only one spin runs at a time.
        StopCoroutine (nameof (RotateBarMagnet));
        StartCoroutine (nameof (RotateBarMagnet));
    }

    /// <summary>
    /// Phases: a 0.5 s spin-up to 300°/s, 3 s at that speed, a 2 s spin-down, then 2 s easing the y
    /// angle back to 0. The magnet's z tilt and the knot's rotation move between rest (-15 and 105)
    /// and upright (0 and 90) during the first and third phases.
    /// </summary>
    private IEnumerator RotateBarMagnet ()
    {
        float _desiredAngularVelocity = 300;
        float _angularVelocity = 0;
        float _t = 0;

        Quaternion _startRotationOfKnow = Quaternion.Euler (105, -90, -90);
        Quaternion _endRotationOfKnow = Quaternion.Euler (90, -90, -90);

        while (_t < 1)
        {
            _t += Time.deltaTime / 0.5f;
            // For example, at `_t` 0.5 (after 0.25 s) the magnet turns at 150°/s and its z tilt is
            // -7.5.
            _angularVelocity = Mathf.Lerp (0, _desiredAngularVelocity, _t);

            Vector3 _euler = tr_barMagnet.eulerAngles + new Vector3 (0, Time.deltaTime * _angularVelocity, 0);
            // The z tilt is set rather than added, so each frame lands exactly on the lerped
            // value.
            _euler.z = Mathf.Lerp (-15, 0, _t);
            tr_barMagnet.eulerAngles = _euler;

            tr_knot.localRotation = Quaternion.Lerp (_startRotationOfKnow, _endRotationOfKnow, _t);

            yield return null;
        }

        // `_angularVelocity` keeps its final phase-one value; Lerp clamps `_t` to 1, so that value
        // is 300.
        _t = 0;
        while (_t < 1)
        {
            _t += Time.deltaTime / 3.0f;
            tr_barMagnet.eulerAngles += new Vector3 (0, Time.deltaTime * _angularVelocity, 0);

            yield return null;
        }

        _t = 0;
        while (_t < 1)
        {
            _t += Time.deltaTime / 2.0f;
            _angularVelocity = Mathf.Lerp (_desiredAngularVelocity, 0, _t);

            Vector3 _euler = tr_barMagnet.eulerAngles + new Vector3 (0, Time.deltaTime * _angularVelocity, 0);
            _euler.z = Mathf.Lerp (0, -15, _t);
            tr_barMagnet.eulerAngles = _euler;

            tr_knot.localRotation = Quaternion.Lerp (_endRotationOfKnow, _startRotationOfKnow, _t);

            yield return null;
        }

        Vector3 _startEuler = tr_barMagnet.eulerAngles;
        _t = 0;
        while (_t < 1)
        {
            _t += Time.deltaTime / 2.0f;

            Vector3 _euler = tr_barMagnet.eulerAngles;
            // Each frame lerps from the y angle captured when this phase began, not from the
            // current one. For example, a start of 270 gives 135 at `_t` 0.5, reaching 0 at the
            // end.
            _euler.y = Mathf.Lerp (_startEuler.y, 0, _t);
            tr_barMagnet.eulerAngles = _euler;

            yield return null;
        }

        // The tip and the mark button appear only after the magnet has fully stopped.
        UIManager.ShowTip (1);
        ShowButton (str_mark);
    }

    private void OnMark ()
    {
        HideButton (str_mark);
        // The north mark shows only after a spin; `OnRotate` hides it again before the next one.
        go_canvasForNorthMark.SetActive (true);
        ShowButton (str_rotate);
    }

    private void ShowButton (string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable ();
    }

    private void HideButton (string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable ();
    }
    #endregion
}
