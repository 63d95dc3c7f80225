/*
 * Keeps a LineRenderer's width proportional to the camera's orbit radius, recomputing it once at
 * Start and on every camera change.
 */
using UnityEngine;
using EventManager = PelmeLix.EventManager;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererWidthAdjust : MonoBehaviour {

    LineRenderer lr;
    [SerializeField]
    float defaultWidth = 0.005f;
    [SerializeField]
    float defaultRadius = 2f;

    void Start() {
        lr = GetComponent<LineRenderer>();

        CameraManager.OnCameraChange += OnCameraChange;

        OnCameraChange();
    }

    private void OnDestroy() {
        CameraManager.OnCameraChange -= OnCameraChange;
    }
    
    void OnCameraChange() {
        // At orbit radius 4 with the defaults, the width is 0.005 / 2 × 4 = 0.01.
        lr.startWidth = defaultWidth/defaultRadius * CameraManager.orbitRadius.current;
        lr.endWidth =  defaultWidth/defaultRadius * CameraManager.orbitRadius.current;
    }
}
