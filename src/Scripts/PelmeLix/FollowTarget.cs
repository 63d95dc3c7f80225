using UnityEngine;

/// <summary>
/// On a screen-space UI element (a world-space button, a temperature bubble, a message box): keeps it over a
/// target in the world, at an offset in world units, as the target and the camera move. Global, as some callers
/// name it without using PelmeLix.
/// </summary>
public class FollowTarget : MonoBehaviour
{
    private Transform tr_target;
    private Vector3 vec_offset;

    public void SetFollowTarget(Transform _tr_target, Vector3 _offset)
    {
        tr_target = _tr_target;
        vec_offset = _offset;
        Follow();
    }

    private void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        if (tr_target == null || !enabled)
            return;

        Camera _camera = CameraManager.mainCamera != null ? CameraManager.mainCamera : Camera.main;
        if (_camera == null)
            return;

        Vector3 _screenPoint = _camera.WorldToScreenPoint(tr_target.position + vec_offset);
        transform.position = new Vector3(_screenPoint.x, _screenPoint.y, 0f);
    }
}
