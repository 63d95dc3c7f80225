/*
 * Keeps a UI label pinned to the screen projection of tr_refTransform plus offset every frame. It
 * fades its CanvasGroup from transparent to opaque over 0.6 seconds each time it is enabled, and
 * disabling snaps alpha back to 0 so the next enable fades in again.
 */
using System.Collections;
using UnityEngine;

public class GARNOVO100601_LabelHandler : MonoBehaviour {
    public Transform tr_refTransform;
    public Vector3 offset = new Vector3(0, 0, 0);
    CanvasGroup canvasGroup;
    private void Awake() {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void OnEnable() {
        StartCoroutine(BecomeVisible());
    }
    void Update() {
        Vector3 worldPosition = tr_refTransform.position;
        worldPosition += new Vector3(offset.x, offset.y, offset.z);

        // Convert to screen coordinates.
        worldPosition = Camera.main.WorldToScreenPoint(worldPosition);

        transform.position = worldPosition;
    }

    IEnumerator BecomeVisible() {
        float _t = 0;
        while (_t < 1) {
            canvasGroup.alpha = Mathf.Lerp(0, 1, _t);
            _t += Time.deltaTime / 0.6f;
            yield return null;
        }
        // Set explicitly because the last loop pass lerps with _t still below 1.
        canvasGroup.alpha = 1;
    }

    private void OnDisable() {
        canvasGroup.alpha = 0;
    }
}
