/*
 * Animates a conductor pivot and the current-flow visuals for a left-hand-rule demonstration,
 * driven by static events from GARNOVO101308_FlemingsLeftHandRule. Key state, battery rotation,
 * supply voltage, current direction and hand visibility are kept in fields. Most events update
 * these fields and then call HandleMainSimulation, which recomputes the pivot's target angle,
 * restarts the rotation coroutine, sets shader speeds and flow flags on four materials, and
 * updates the hand and the arrows. The coroutine eases the pivot toward the target over several
 * frames and raises OnConductorMove on every step. Subscriptions are made in Start and removed in
 * OnDestroy.
 */
using PelmeLix;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GARNOVO101308_Working : MonoBehaviour
{

    /// <summary>
    /// Raised through EventManager.EventTrigger on every frame the rotation coroutine moves the
    /// pivot, so listeners can follow the conductor while it swings.
    /// </summary>
    public static EventManager.eventHandler OnConductorMove;

    /// <summary>
    /// Holds only the target angle: the coroutine reads its world Z euler as the destination for
    /// tr_conductorPivot.
    /// </summary>
    [SerializeField] private Transform tr_finalRotationOfConductorPivot;
    [SerializeField] private Transform tr_hand;
    [SerializeField] private Transform tr_conductorPivot;
    [SerializeField] private Transform tr_rightArrow;
    [SerializeField] private Transform tr_leftArrow;

    [SerializeField] private RectTransform rectTr_thumb;
    [SerializeField] private RectTransform rectTr_foreFinger;
    [SerializeField] private RectTransform rectTr_middleFinger;

    [Header("Materials for wires")]
    [SerializeField] private Material mat_wireCurrentFlow;
    [SerializeField] private Material mat_wireCurrentFlowThroughConductor;
    [SerializeField] private Material mat_lineRendererLeft;
    [SerializeField] private Material mat_lineRendererRight;

    private Material mat_lineRendererFromCoilToConductor;

    private bool isKeyClosed;
    private bool isBatteryRotating;
    private bool isShowHand;

    private float supplyVoltageValue = 1.5f; // default value
    /// <summary>
    /// Starts true and is flipped at each battery rotation start, so the first rotation makes it
    /// false. It chooses the deflection side, the sign of the flow speed, the hand pose, the arrow
    /// flip and the tip number.
    /// </summary>
    private bool isCurrentReverseFlag = true;

    private Vector3 vec_handEuler;
    private Vector3 vec_handEulerReverse;
    private Vector3 vec_fingerLabelEuler;
    private Vector3 vec_fingerLabelEulerReverse;

    void Start()
    {
        SetInitialParameters();

        SubscribeEvents();
    }

    private void OnDestroy()
    {
        // Stops the rotation coroutine and turns the flow flag off on the materials, so they are
        // not left showing current once this object is gone.
        StopAllCoroutines();
        ResetCurrentFlow();

        // The publisher's events are static and keep a delegate to this instance, so they must be
        // removed before it is destroyed.
        UnsubscribeEvents();
    }

    private void SetInitialParameters()
    {
        tr_finalRotationOfConductorPivot.eulerAngles = new Vector3(0f, 0f, 0f);

        vec_handEuler = new Vector3(0, 0, 90);
        vec_handEulerReverse = new Vector3(0, 180, 90);

        vec_fingerLabelEuler = new Vector3(0, 180, 90);
        vec_fingerLabelEulerReverse = new Vector3(180, 180, 90);

        HideCurrent();
    }

    private void SubscribeEvents()
    {
        GARNOVO101308_FlemingsLeftHandRule.OnKeyPlugInOut += OnKeyPlugKeyInOut;
        GARNOVO101308_FlemingsLeftHandRule.OnBatteryRotationStart += OnBatteryRotationStart;
        GARNOVO101308_FlemingsLeftHandRule.OnBatteryRotationEnd += OnBatteryRotationEnd;
        GARNOVO101308_FlemingsLeftHandRule.OnVolatgeChange += OnVoltageChange;
        GARNOVO101308_FlemingsLeftHandRule.OnShowHand += OnShowHand;
    }

    private void UnsubscribeEvents()
    {
        GARNOVO101308_FlemingsLeftHandRule.OnKeyPlugInOut -= OnKeyPlugKeyInOut;
        GARNOVO101308_FlemingsLeftHandRule.OnBatteryRotationStart -= OnBatteryRotationStart;
        GARNOVO101308_FlemingsLeftHandRule.OnBatteryRotationEnd -= OnBatteryRotationEnd; 
        GARNOVO101308_FlemingsLeftHandRule.OnVolatgeChange -= OnVoltageChange;
        GARNOVO101308_FlemingsLeftHandRule.OnShowHand -= OnShowHand;
    }

    private void OnKeyPlugKeyInOut(bool _isKeyClosed, float _voltage)
    {
        isKeyClosed = _isKeyClosed;
        supplyVoltageValue = _voltage;

        // HandleMainSimulation already shows or hides current through HandleCurrentFlow. The
        // branch after it decides again from the key state alone, so with the key closed
        // ShowCurrent runs even while the battery is rotating.
        HandleMainSimulation();

        // for tips
        if (isKeyClosed)
            ShowCurrent();
        else
            HideCurrent();
    }

    public void OnVoltageChange(float _voltage)
    {
        supplyVoltageValue = _voltage;

        // Only the angle and the flow speed depend on voltage, so the hand and arrows are not
        // refreshed here.
        CalculateFinalRotationOfConductorPivot();
        RotateConductorPivotToFinalRotation();
        HandleCurrentFlow();
    }

    private void OnShowHand(bool _isShowHand)
    {
        isShowHand = _isShowHand;

        HandleHand();
    }

    private void OnPlugKeyPlacedOrRemoved()
    {
        HandleMainSimulation();
    }

    private void OnBatteryRotationStart()
    {
        // The toggle happens before the refresh, but isBatteryRotating is now true, so the pivot
        // eases back to zero and the new direction only shows when OnBatteryRotationEnd refreshes
        // again.
        isCurrentReverseFlag = !isCurrentReverseFlag;
        isBatteryRotating = true;

        HandleMainSimulation();
    }

    private void OnBatteryRotationEnd()
    {
        isBatteryRotating = false;

        HandleMainSimulation();
    }

    private void HandleMainSimulation()
    {
        // The target angle must be written before the coroutine restarts, because the coroutine
        // reads it on every frame.
        CalculateFinalRotationOfConductorPivot();
        RotateConductorPivotToFinalRotation();
        HandleCurrentFlow();
        HandleHand();
        HandleCurrentIndicationArrows();
    }

    private void CalculateFinalRotationOfConductorPivot()
    {
        // An open key or a rotating battery gives zero. Otherwise the angle grows with voltage on
        // one side of zero. At the default 1.5, reverse gives 356 - 2.25 = 353.75 (about -6.25
        // degrees) and forward gives 4 + 2.25 = 6.25.
        if (!isKeyClosed || isBatteryRotating)
        {
            tr_finalRotationOfConductorPivot.eulerAngles = new Vector3(0f, 0f, 0f);
        }
        else if (isCurrentReverseFlag)
        {
            tr_finalRotationOfConductorPivot.eulerAngles = new Vector3(0f, 0f, 356f - supplyVoltageValue * 1.5f);
        }
        else
        {
            tr_finalRotationOfConductorPivot.eulerAngles = new Vector3(0f, 0f, 4f + supplyVoltageValue * 1.5f);
        }
    }

    private void RotateConductorPivotToFinalRotation()
    {
        // StopCoroutine with a string only stops coroutines started by that name, so both calls
        // use the string form. This keeps a single instance running, and renaming the method
        // breaks both calls.
        StopCoroutine("RotateConductorPivotCoroutine");
        StartCoroutine("RotateConductorPivotCoroutine");
    }

    IEnumerator RotateConductorPivotCoroutine()
    {
        while (true)
        {
            // Each frame moves a fraction deltaTime*2 of the remaining shortest-path angle, so the
            // pivot slows as it nears the target.
            float _angle = Mathf.LerpAngle(tr_conductorPivot.localEulerAngles.z, tr_finalRotationOfConductorPivot.eulerAngles.z, Time.deltaTime * 2f);

            tr_conductorPivot.localEulerAngles = new Vector3(tr_conductorPivot.localEulerAngles.x, tr_conductorPivot.localEulerAngles.y, _angle);
            EventManager.EventTrigger(OnConductorMove);

            // Ends once the new angle is approximately equal to the target; otherwise it waits one
            // frame and repeats.
            if (Mathf.Approximately(_angle, tr_finalRotationOfConductorPivot.eulerAngles.z))
                yield break;

            yield return true;
        }
    }

    private void HandleCurrentFlow()
    {
        // The speed comes from the supply voltage through Utilities.GetLinearValue and is negated
        // while isCurrentReverseFlag is true.
        float _speed = Utilities.GetLinearValue(1f, 6f, 1f, 2f, supplyVoltageValue);
        float _checkCurrentFlow = (isKeyClosed && !isBatteryRotating) ? 1 : 0;
        _speed = isCurrentReverseFlag ? -_speed : _speed;

        mat_wireCurrentFlow.SetFloat("_MasterSpeed", _speed);
        // The conductor material scrolls four times as fast. The two line renderers scroll twice
        // as fast in opposite directions, because the left one gets the negated value.
        mat_wireCurrentFlowThroughConductor.SetFloat("_MasterSpeed", _speed * 4f);
        mat_lineRendererLeft.SetFloat("_MasterSpeed", -_speed * 2f);
        mat_lineRendererRight.SetFloat("_MasterSpeed", _speed * 2f);

        // for tips
        if (_checkCurrentFlow != 0)
            ShowCurrent();
        else
            HideCurrent();
    }

    private void HandleHand()
    {
        // Visibility is set first and then the pose. The pose is applied even when the hand is
        // hidden.
        SetActiveTrueOrFalseOfHand();
        SetRotationOfHand();
    }

    private void SetActiveTrueOrFalseOfHand()
    {
        // The hand appears only when the key is closed, the battery is still and isShowHand is
        // true.
        if (!isKeyClosed || isBatteryRotating)
        {
            tr_hand.gameObject.SetActive(false);
        }
        else
        {
            tr_hand.gameObject.SetActive(isShowHand);
        }
    }

    private void SetRotationOfHand()
    {
        // When the flag is false, the hand turns 180 degrees about Y and the three finger labels
        // turn 180 degrees about X.
        if (!isCurrentReverseFlag)
        {
            tr_hand.localEulerAngles = vec_handEulerReverse;
            rectTr_thumb.localEulerAngles = vec_fingerLabelEulerReverse;
            rectTr_foreFinger.localEulerAngles = vec_fingerLabelEulerReverse;
            rectTr_middleFinger.localEulerAngles = vec_fingerLabelEulerReverse;
        }
        else
        {
            tr_hand.localEulerAngles = vec_handEuler;
            rectTr_thumb.localEulerAngles = vec_fingerLabelEuler;
            rectTr_foreFinger.localEulerAngles = vec_fingerLabelEuler;
            rectTr_middleFinger.localEulerAngles = vec_fingerLabelEuler;
        }
    }

    private void HandleCurrentIndicationArrows()
    {
        SetRotationOfCurrentIndicationArrow();
        SetCurrentIndicationArrowsTo();
    }

    private void SetRotationOfCurrentIndicationArrow()
    {
        // Reversed current keeps both arrows unflipped; forward current turns both 180 degrees
        // about X.
        if (isCurrentReverseFlag)
        {
            tr_leftArrow.localEulerAngles = new Vector3(0f, 0f, -90f);
            tr_rightArrow.localEulerAngles = new Vector3(0f, 180f, -90f);
        }
        else
        {
            tr_leftArrow.localEulerAngles = new Vector3(180f, 0f, -90f);
            tr_rightArrow.localEulerAngles = new Vector3(180f, 180f, -90f);
        }
    }

    private void SetCurrentIndicationArrowsTo()
    {
        // The arrows use the same condition as the flow in HandleCurrentFlow: key closed and
        // battery not rotating.
        tr_leftArrow.gameObject.SetActive(isKeyClosed && !isBatteryRotating);
        tr_rightArrow.gameObject.SetActive(isKeyClosed && !isBatteryRotating);
    }

    private void ResetCurrentFlow()
    {
        HideCurrent();
    }

    private void ShowCurrent()
    {
        // Tip 1 is shown for the reversed direction and tip 2 otherwise; then all four materials
        // get the flow flag.
        UIManager.ShowTip(isCurrentReverseFlag == true ? 1 : 2);
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 1f);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 1f);
        mat_lineRendererLeft.SetFloat("_IsCurrentFlowing", 1f);
        mat_lineRendererRight.SetFloat("_IsCurrentFlowing", 1f);
    }

    private void HideCurrent()
    {
        mat_wireCurrentFlow.SetFloat("_IsCurrentFlowing", 0);
        mat_wireCurrentFlowThroughConductor.SetFloat("_IsCurrentFlowing", 0);
        mat_lineRendererLeft.SetFloat("_IsCurrentFlowing", 0);
        mat_lineRendererRight.SetFloat("_IsCurrentFlowing", 0);
    }
}
