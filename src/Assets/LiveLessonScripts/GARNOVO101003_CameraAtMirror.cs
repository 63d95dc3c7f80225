/*
 * Keeps the attached camera facing back along the main camera's view by copying its rotation and
 * adding 180° of yaw on every camera change.
 */
using UnityEngine;

public class GARNOVO101003_CameraAtMirror : MonoBehaviour
{
	[SerializeField] private Transform tr_mirorOrLensSetup;
	[SerializeField] private bool isInverted;

	void	Start()
	{
		CameraManager.OnCameraChange += OnCameraChange;
	}

	void	OnDestroy()
	{
		CameraManager.OnCameraChange -= OnCameraChange;
	}

	void	OnCameraChange()
	{
		transform.rotation = CameraManager.tr_mainCamera.rotation;
		transform.eulerAngles += new Vector3(0, 180f, 0);
	}

	/// <summary>
	/// Returns the unsigned angle in degrees, 0 to 180, at the intersection point between the
	/// directions to the two points.
	/// </summary>
	float	GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
	{
		float _angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
		return _angle;
	}
}
