/*
 * Each frame turns the object's forward axis directly away from the main camera.
 */
using UnityEngine;

public class LookAtCam : MonoBehaviour {

    Camera mainCamera;
    
    void Start() {
        mainCamera = Camera.main;
    }

    void Update() {
        transform.LookAt(transform.position + (transform.position - Camera.main.transform.position));
    }
}
