/*
 * Shows and hides the body scene. Enable passes mr_objectsToFadeInOut and 0.09 to
 * Utilities.MakeOpaque, opens camera rotation and panning, and activates the first child. Disable
 * fades to 0 and deactivates that child 0.5 s later. Enable cancels that pending deactivation when
 * it is called again in the meantime.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO100603_RespiratorySystem : MonoBehaviour
{
    [SerializeField]
    MeshRenderer[] mr_objectsToFadeInOut;

    /// <summary>
    /// This is the first child of this transform, fetched in Start, so the child must exist before
    /// Enable or Disable runs.
    /// </summary>
    GameObject go_body;

    Coroutine cr_fadeInOut;

    void Start()
    {
        go_body = transform.GetChild(0).gameObject;
    }

    public void Enable()
    {
        CancelInvoke(nameof(DisableSupprtingGameObjects));
        Utilities.CancelExecution(cr_fadeInOut);
        cr_fadeInOut = Utilities.MakeOpaque(mr_objectsToFadeInOut, 0.09f);
        ControlCameraAndViewCube();
        EnableSupprtingGameObjects();
    }

    void ControlCameraAndViewCube()
    {
        UIManager.DisableViewCube(false, false);
        CameraManager.isManualRotationNeeded = true;
        CameraManager.isAutoRotationNeeded = true;
        CameraManager.isPanRequired = true;
        // These orbit limits match the chest scene: a full turn horizontally, and 0 to 90
        // vertically.
        CameraManager.orbitAngle.x.minimum = -360;
        CameraManager.orbitAngle.x.maximum = 360;
        CameraManager.orbitAngle.y.minimum = 0;
        CameraManager.orbitAngle.y.maximum = 90;
    }

    void EnableSupprtingGameObjects()
    {
        go_body.SetActive(true);
    }

    public void Disable()
    {
        Utilities.CancelExecution(cr_fadeInOut);
        cr_fadeInOut = Utilities.MakeTransparent(mr_objectsToFadeInOut, 0f);

        Invoke(nameof(DisableSupprtingGameObjects), 0.5f);
    }

    void DisableSupprtingGameObjects()
    {
        go_body.SetActive(false);
    }
}
