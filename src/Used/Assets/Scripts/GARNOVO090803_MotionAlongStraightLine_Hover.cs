using UnityEngine;

// The pointer over the road: where the transparent flag is shown before the user taps to mark the car's destination.
public partial class GARNOVO090803_MotionAlongStraightLine
{
	private bool IsHoveringOverRoad(out Vector3 _point)
	{
		_point = Vector3.zero;

		Ray _ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		if (Physics.Raycast(_ray, out RaycastHit _hit, Mathf.Infinity, lm_rayCastLayer) && _hit.collider.name == str_road)
		{
			_point = _hit.point;
			return true;
		}

		return false;
	}
}
