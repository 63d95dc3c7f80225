/*
 * Each late frame, copies the main camera's local Y rotation onto this object, keeping its own X
 * and Z.
 */
using UnityEngine;

public class GARNOVO100601_LabelsLootAtCamera : MonoBehaviour {
    Transform tr_camera;
    void Start() {
        tr_camera = Camera.main.transform;
    }

    void LateUpdate() {
        transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, tr_camera.localEulerAngles.y, transform.localEulerAngles.z);
    }

}
