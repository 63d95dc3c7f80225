/*
 * Redraws a ray diagram every frame. A ray is cast from tr_origin in a chosen local direction; on
 * a hit, the incident segment goes to this object's LineRenderer and a reflected segment to its
 * first child's LineRenderer. The hit object's first child acts as its normal and is moved to the
 * hit point. The reflected direction is that normal turned about tr_origin.forward by the incident
 * angle plus offsetAngle, clamped to 0–90. On a miss, only a 10-unit incident line is drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

[RequireComponent(typeof(LineRenderer))]
public class GARNOVO081604_RayDiagram : MonoBehaviour
{
	private enum StartDirection
	{
		Left, Right, Up, Down
	};

	#region VARS

	[SerializeField] private Transform tr_origin;
	[SerializeField] private StartDirection startDirection;
	[SerializeField] private LayerMask lm_hitLayer;

	private LineRenderer lr_incidentRay;
	private LineRenderer lr_reflectedRay;
	private RaycastHit hit;
	private float incidentAngle;
	private float reflectionAngle;
	private List<Vector3> ls_points = new List<Vector3>();
	private int maxDistanceOfRaycast = 100;
	private string str_mirror = "Mirror";
	private string str_metal = "Metal";
	private string str_wood = "Wood";

	/// <summary>
	/// Added to the measured incident angle before clamping: 30 plus 20 gives 50, while 80 plus 20
	/// is capped at 90.
	/// </summary>
	[HideInInspector] public float offsetAngle;
	/// <summary>
	/// Length of the reflected segment in world units.
	/// </summary>
	public int lenthMaultiiplierForReflectedRay = 10;

	#endregion //VARS



	#region UNITY FUNCTION

	private void Awake()
	{
		lr_incidentRay = GetComponent<LineRenderer>();
		// A LineRenderer is needed on the first child for the reflected segment.
		lr_reflectedRay = transform.GetChild(0).GetComponent<LineRenderer>();
	}

	private void Update()
	{
		DrawRay();
	}

	#endregion //UNITY FUNCTION



	#region FUNCTION

	private void DrawRay()
	{
		ClearRay();
		SetLRPoints();
		ApplyPointsToLR();
	}

	private void ClearRay()
	{
		ls_points.Clear();
		lr_incidentRay.positionCount = 0;
		lr_reflectedRay.positionCount = 0;
	}

	/// <summary>
	/// The reflected line gets points only when there are three points; ClearRay empties it every
	/// frame, so a miss hides it.
	/// </summary>
	private void ApplyPointsToLR()
	{
		lr_incidentRay.positionCount = 2;
		lr_incidentRay.SetPosition(0, ls_points[0]);
		lr_incidentRay.SetPosition(1, ls_points[1]);

		if (ls_points.Count > 2)
		{
			lr_reflectedRay.positionCount = 2;
			lr_reflectedRay.SetPosition(0, ls_points[1]);
			lr_reflectedRay.SetPosition(1, ls_points[2]);
		}
	}

	private void SetLRPoints()
	{
		ls_points.Add(tr_origin.position);
		Vector3 _direction = GetStartDirection();

		if (Physics.Raycast(ls_points[0], _direction, out hit, maxDistanceOfRaycast, lm_hitLayer))
		{
			ls_points.Add(hit.point);
			// The hit object must have a normal child whose own first child marks the normal's
			// tip.
			Transform _normal = hit.transform.GetChild(0);
			_normal.position = ls_points[1];
			incidentAngle = Utilities.GetAngle(ls_points[1], ls_points[0], _normal.GetChild(0).position);
			float _angle = incidentAngle + offsetAngle;
			if (_angle >= 90)
			{
				_angle = 90;
			}
			else if (_angle <= 0)
			{
				_angle = 0;
			}

			Vector3 _normalDirection = (_normal.GetChild(0).position - ls_points[1]).normalized;
			Vector3 _incidentRayDirection = (ls_points[0] - ls_points[1]).normalized;
			// Here _normalDirection points outward from the surface, so the clamped angle turns
			// the normal directly. An incident angle of 30 with no offset yields the normal turned
			// by 30 or -30 degrees.
			Vector3 _rotatedVectorToTestRotation = Quaternion.AngleAxis(incidentAngle, tr_origin.forward) * _normalDirection;

			// If the normal and the incident ray is parallel, the angle has to be negative.
			// Check the rotated normal vector is in the same direction as the incident ray.
			// When it is in the same direction and the two vectors are parallel, it dot product will be 1.
			if (Mathf.Approximately(Vector3.Dot(_incidentRayDirection, _rotatedVectorToTestRotation), 1))
			{
				_angle = _angle * -1;
			}
			else
			{
				_angle = _angle * 1;
			}

			Vector3 _reflectedRayDirection = Quaternion.AngleAxis(_angle, tr_origin.forward) * _normalDirection;
			ls_points.Add(ls_points[1] + (_reflectedRayDirection * lenthMaultiiplierForReflectedRay));
		}
		else
		{
			ls_points.Add(ls_points[0] + (_direction * 10));
		}
	}

	private Vector3 GetStartDirection()
	{
		if (StartDirection.Left == startDirection)
		{
			return -tr_origin.right;
		}
		else if (startDirection == StartDirection.Right)
		{
			return tr_origin.right;
		}
		else if (startDirection == StartDirection.Up)
		{
			return tr_origin.up;
		}
		else
		{
			return -tr_origin.up;
		}
	}

	/// <summary>
	/// Only the reflected line takes the gradient; the incident line keeps its own colours.
	/// </summary>
	public void SetColorGradient(Gradient _gradient)
	{
		lr_reflectedRay.colorGradient = _gradient;
	}

	#endregion //FUNCTION
}
