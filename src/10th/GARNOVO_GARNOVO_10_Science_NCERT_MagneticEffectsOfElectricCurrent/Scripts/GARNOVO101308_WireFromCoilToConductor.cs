/*
 * Keeps a line-renderer wire drawn from a fixed origin to a moving conductor. Point 0 is set once
 * in Start, and point 1 is refreshed in Start and again each time GARNOVO101308_Working raises
 * OnConductorMove.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO101308_WireFromCoilToConductor : MonoBehaviour {

    public Transform tr_origin;
    public Transform tr_destination;

    LineRenderer lineRenderer;
    float distance;

    void Start() {
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    void SetInitialParameters() {
        lineRenderer = GetComponent<LineRenderer>();

        // The origin is read only here, so moving it later does not update the wire.
        lineRenderer.SetPosition(0, tr_origin.position);
        OnConductorMove();
    }

    #region Subscribe Events
    void SubscribeEvents() {
        GARNOVO101308_Working.OnConductorMove += OnConductorMove;
    }

    void UnsubscribeEvents() {
        GARNOVO101308_Working.OnConductorMove -= OnConductorMove;
    }
    #endregion

    #region Conductor
    void OnConductorMove() {
        lineRenderer.SetPosition(1, tr_destination.position);
    }
    #endregion
}
