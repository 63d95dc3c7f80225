/*
 * Simulates the law of reflection. A torch casts a ray against a mirror layer, the incident angle
 * is measured against the mirror's normal, and the reflected ray is built from it. The path is
 * drawn with a LineRenderer, with angle arcs, direction arrows and ray labels around it. Start
 * gathers child references by fixed indices, registers two tabs with UIManager, reads their
 * toggles and then subscribes to UI and input events. Each tab keeps its own torch on/off flag,
 * but both tabs share one torch, normal, line renderer and arrow set. Every redraw therefore
 * clears all of them before SetLineRendererPoints rebuilds them. Dragging the torch changes its
 * yaw within a clamped range and recomputes the path, and tab 2 also fades a plane in or out.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using System.Collections;
using TMPro;

public class GARNOVO081601_LawsOfReflection : MonoBehaviour
{
	#region VARS

	[Header("Camera")]
	[SerializeField] private Transform tr_cameraTarget;
	[SerializeField] private Transform tr_cameraLocation;
	[SerializeField] private Transform tr_cameraTargetForShowingPlane;
	[SerializeField] private Transform tr_cameraLocationForShowingPlane;

	[Header("Mirror")]
	[SerializeField] private Transform tr_mirrorSetup;

	[Header("Torch")]
	[SerializeField] private Transform tr_torchSetup;

	[Header("Angles")]
	[SerializeField] private Transform tr_anglesSetup;

	[Header("Plane")]
	[SerializeField] private GameObject go_plane;

	[Header("Ray labels")]
	[SerializeField] private Transform tr_incidentRay;
	[SerializeField] private Transform tr_reflectedRay;

	[Header("Arrows")]
	[SerializeField] private Transform[] tr_arrows;

	[Header("Light")]
	[SerializeField] private LayerMask lm_mirror;
	[SerializeField] private LayerMask lm_torch;

	[Header("Torch drag")]
	[SerializeField] private UISignifiers uiSignifier_torch;
	[SerializeField] private Transform tr_torchDragEndPosition1;
	[SerializeField] private Transform tr_torchDragEndPosition2;

	// PRIVATE

	// Parameters
	private Vector3 vec_torchOnOffButtonOffset = new Vector3(0, 0, 0);
	/// <summary>
	/// Filled only after CreateUI has added every control; toggles are read from it by the same
	/// string keys used to create them.
	/// </summary>
	private ParameterData parameterData;
	private Transform tr_normal;
	private string str_mirror;
	private Transform tr_lightOrigin;
	private LineRenderer lr_light;
	private bool isTorchOnInTab1;
	private bool isTorchOnInTab2;
	private string str_torch;
	private float incidentAngle;
	private Vector3 vec_startPoint;
	private Vector3 vec_direction;
	private RaycastHit hit;
	private LineRenderer lr_incidentAngleLine;
	private LineRenderer lr_reflectionAngleLine;
	private TextMeshPro tmPro_incidentAngle;
	private TextMeshPro tmPro_reflectionAngle;
	private MeshRenderer mr_plane;
	private Animation anim_showPlane;
	/// <summary>
	/// Index of the next free entry in tr_arrows; it is reset to 0 on clear and PlaceArrows uses at
	/// most two entries per redraw.
	/// </summary>
	private int numberOfArrowsUsed;
	private string str_firstLaw = "firstLaw";
	private string str_showAngle = "showAngle";
	private string str_torchOnOffInTab1 = "torchOnOffInTab1";
	private string[] ls_torchOnOff = { "torchOn", "torchOff" };
	private List<Vector3> ls_points = new List<Vector3>();
	private Vector3 vec_screenPos;
	private Vector3 vec_worldPos;
	private Vector3 vec_prevWorldPos;
	private string str_secondLaw = "secondLaw";
	private string str_showPlane = "showPlane";
	private string str_torchOnOffInTab2 = "torchOnOffInTab2";
	/// <summary>
	/// Holds 1 or 2, because OnTabChange returns before storing a tab index of 3.
	/// </summary>
	private short currentTab = 1;
	/// <summary>
	/// A zero vector means "not yet computed"; once set for small angles it is reused for every
	/// later angle under 30 degrees.
	/// </summary>
	private Vector3 vec_incidentAnglePosition = new Vector3(0, 0, 0);
	private Vector3 vec_reflectionAnglePosition = new Vector3(0, 0, 0);
	private float offset = 0.12f;
	private bool isShowPlane = true;

	#endregion //VARS



	#region UNITY FUNCTION

	void Start()
	{
		// Order matters: SetInitialParameters ends in OnTorchOnOffInTab1, which reads toggles from
		// parameterData, so CreateUI must run first.
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	#endregion //UNITY FUNCTION



	#region FUNCTION

	// Essential
	private void GetReferences()
	{
		// Child indices are fixed by the prefab layout; the normal's own child 0 is the point
		// along the normal that the angle code measures against.
		tr_normal = tr_mirrorSetup.GetChild(1);
		tr_lightOrigin = tr_torchSetup.GetChild(1);
		lr_light = tr_torchSetup.GetChild(2).GetComponent<LineRenderer>();
		lr_incidentAngleLine = tr_anglesSetup.GetChild(0).GetComponent<LineRenderer>();
		lr_reflectionAngleLine = tr_anglesSetup.GetChild(1).GetComponent<LineRenderer>();
		tmPro_incidentAngle = tr_anglesSetup.GetChild(2).GetComponent<TextMeshPro>();
		tmPro_reflectionAngle = tr_anglesSetup.GetChild(3).GetComponent<TextMeshPro>();
		mr_plane = go_plane.transform.GetChild(0).GetComponent<MeshRenderer>();
		anim_showPlane = go_plane.GetComponent<Animation>();
	}

	private void CreateUI()
	{
		UIManager.AddTab(str_firstLaw);
		UIManager.AddToggle(str_firstLaw, str_showAngle, true);
		// Both tabs attach their torch button to the same torch child, index 5.
		UIManager.AddWorldSpaceButton(str_firstLaw, str_torchOnOffInTab1, tr_torchSetup.GetChild(5), vec_torchOnOffButtonOffset, null, ls_torchOnOff);
		UIManager.AddTab(str_secondLaw);
		UIManager.AddToggle(str_secondLaw, str_showPlane, true);
		UIManager.AddWorldSpaceButton(str_secondLaw, str_torchOnOffInTab2, tr_torchSetup.GetChild(5), vec_torchOnOffButtonOffset, null, ls_torchOnOff);

		parameterData = UIManager.GetParameterData();
	}

	private void SetInitialParameters()
	{
		str_mirror = tr_mirrorSetup.name;
		str_torch = tr_torchSetup.name;
		// Both torch flags start false, so this first call clears the drawing, hides the arrows
		// and normal, disables the light and leaves the show-angle toggle non-interactable.
		OnTorchOnOffInTab1();
	}

	private void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		UIManager.OnTabChange += OnTabChange;
		InputManager.OnPrimaryInputDragStarted += OnDragStart;
		InputManager.OnPrimaryInputDrag += OnDrag;
	}

	private void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		UIManager.OnTabChange -= OnTabChange;
		InputManager.OnPrimaryInputDragStarted -= OnDragStart;
		InputManager.OnPrimaryInputDrag -= OnDrag;
	}
	// Essential ENDS



	// Event Response Functions
	private void OnParameterChange(string _parameter)
	{
		if (_parameter == str_showAngle)
		{
			OnShowAngle(parameterData.toggle[_parameter].isOn);
		}
		else if (_parameter == str_torchOnOffInTab1)
		{
			// The world-space button only reports a press, so the flag is flipped here instead of
			// being read from a control.
			isTorchOnInTab1 = !isTorchOnInTab1;
			OnTorchOnOffInTab1();
		}
		else if (_parameter == str_showPlane)
		{
			OnShowPlane(parameterData.toggle[_parameter].isOn);
		}
		else if (_parameter == str_torchOnOffInTab2)
		{
			isTorchOnInTab2 = !isTorchOnInTab2;
			OnTorchOnOffInTab2();
		}
	}

	private void OnShowAngle(bool _isShowAngle)
	{
		// Angles are shown only when the tab 1 torch is on and the toggle is on.
		tr_anglesSetup.gameObject.SetActive(isTorchOnInTab1 && _isShowAngle);
	}

	private void OnTorchOnOffInTab1()
	{
		// Clearing the ls_points that are related to the torch only.
		ClearLineRendererPoints();

		ControlArrows(isTorchOnInTab1);
		tr_normal.gameObject.SetActive(isTorchOnInTab1);

		// Only the ls_points that are related to the torch will be regenerated.
		if (isTorchOnInTab1)
		{
			SetLineRendererPoints();
		}

		lr_light.enabled = isTorchOnInTab1;
		OnShowAngle(parameterData.toggle[str_showAngle].isOn);
		// While the torch is off the toggle keeps its value but cannot be changed.
		parameterData.toggle[str_showAngle].interactable = isTorchOnInTab1;
	}

	private void OnTorchOnOffInTab2()
	{
		// Clearing the ls_points that are related to the torch only.
		ClearLineRendererPoints();

		ControlArrows(isTorchOnInTab2);
		tr_normal.gameObject.SetActive(isTorchOnInTab2);

		// Only the ls_points that are related to the torch will be regenerated.
		if (isTorchOnInTab2)
		{
			SetLineRendererPoints();
		}

		lr_light.enabled = isTorchOnInTab2;
		OnShowPlane(parameterData.toggle[str_showPlane].isOn);
		parameterData.toggle[str_showPlane].interactable = isTorchOnInTab2;
	}

	private void ControlArrows(bool _setActive)
	{
		int _length = tr_arrows.Length;
		for (int i = 0; i < _length; i++)
		{
			tr_arrows[i].gameObject.SetActive(_setActive);
		}
	}

	/// <summary>
	/// ClearLineRendererPoints runs first so ls_points never accumulates across redraws.
	/// DrawAngles, PlaceArrows and SetRayLabels all read the fresh ls_points, and two of them bail
	/// out when there is no reflected segment.
	/// </summary>
	private void SetLineRendererPoints()
	{
		ClearLineRendererPoints();
		GetLineRendererPoints();

		lr_light.positionCount = ls_points.Count;
		lr_light.SetPositions(ls_points.ToArray());
		DrawAngles();
		PlaceArrows();
		SetRayLabels();
	}

	private void ClearLineRendererPoints()
	{
		ls_points.Clear();
		lr_light.positionCount = 0;
		lr_incidentAngleLine.positionCount = 0;
		lr_reflectionAngleLine.positionCount = 0;
		tr_incidentRay.gameObject.SetActive(false);
		tr_reflectedRay.gameObject.SetActive(false);
		numberOfArrowsUsed = 0;
	}

	/// <summary>
	/// Always leaves 2 or 3 points: the origin, then either the mirror hit or a point 10 units
	/// straight ahead, and after a mirror hit either the torch-layer hit or a point 10 units along
	/// the reflected direction.
	/// </summary>
	private void GetLineRendererPoints()
	{
		// Starting point is the origin of the light transform.
		vec_startPoint = tr_lightOrigin.position;
		// The direction of the light should always be the right of its transform.
		vec_direction = tr_torchSetup.right;
		ls_points.Add(vec_startPoint);

		// Getting the first point.
		if (Physics.Raycast(vec_startPoint, vec_direction, out hit, 100, lm_mirror))
		{
			// Found the reflective object
			ls_points.Add(hit.point);
			// The angle comes from Utilities.GetAngle on the hit point, the torch origin and the
			// normal's child point; the same value later feeds both angle labels.
			incidentAngle = Utilities.GetAngle(ls_points[1], ls_points[0], tr_normal.GetChild(0).position);

			// The normal is moved onto the hit point so that DrawAngles, which reads the normal's
			// child afterwards, anchors its arc at the reflection point.
			tr_normal.position = ls_points[1];

			// _normalDirection points from the normal's tip into the mirror. Rotating that inward
			// vector by angle-180 equals rotating the outward normal by angle. For example, an
			// incident angle of 40 gives -140, which is the outward normal turned by 40; flipping
			// the sign to 140 turns it by -40 instead.
			float _angle = incidentAngle - 180;
			Vector3 _normalDirection = (ls_points[1] - tr_normal.GetChild(0).position).normalized;
			Vector3 _incidentRayDirection = (ls_points[1] - ls_points[0]).normalized;
			Vector3 _rotatedVectorToTestRotation = Quaternion.AngleAxis(incidentAngle, tr_torchSetup.up) * _normalDirection;

			// If the normal and the incident ray is parallel, the angle has to be negative.
			// Check the rotated normal vector is in the same direction as the incident ray.
			// When it is in the same direction and the two vectors are parallel, it dot product will be 1.
			if (Mathf.Approximately(Vector3.Dot(_incidentRayDirection, _rotatedVectorToTestRotation), 1))
			{
				_angle = _angle * -1;
			}
			else if (tr_torchSetup.localEulerAngles.y >= 310)
			{
				_angle = _angle * -1;
			}
			else
			{
				_angle = _angle * 1;
			}

			vec_direction = Quaternion.AngleAxis(_angle, tr_torchSetup.up) * (_normalDirection);

			// Getting the second point from the first point.
			vec_startPoint = ls_points[1];
			// The second cast uses lm_torch, not the mirror mask, to find where the reflected
			// light ends.
			if (Physics.Raycast(vec_startPoint, vec_direction, out hit, 100, lm_torch))
			{
				// Found the light destination
				ls_points.Add(hit.point);
			}
			else
			{
				// Did not find the light destination
				ls_points.Add(ls_points[1] + (vec_direction * 10));
			}
		}
		else
		{
			// Reflective object not found in the first light raycast.
			ls_points.Add(ls_points[0] + (vec_direction * 10));
		}
	}

	/// <summary>
	/// Each arc has four points: it starts 30% of the way along the normal and ends 12% along the
	/// incoming ray (4% along the reflected ray). The two middle points at one third and two thirds
	/// are pushed sideways by the cross product with world up, scaled by offset, so the line bows.
	/// The bow direction flips depending on whether the end lies at a larger x than the start.
	/// </summary>
	private void DrawAngles()
	{
		if (ls_points.Count < 3)
		{
			return;
		}

		// Calculating incident angle.
		Vector3 _offset = new Vector3(0, 0, -0.6f);
		Vector3[] _ls_Points = new Vector3[4];

		_ls_Points[0] = Vector3.Lerp(ls_points[1], tr_normal.GetChild(0).position, 0.3f);
		_ls_Points[3] = Vector3.Lerp(ls_points[1], ls_points[0], 0.12f);
		_ls_Points[1] = Vector3.Lerp(_ls_Points[0], _ls_Points[3], 0.33f);
		_ls_Points[2] = Vector3.Lerp(_ls_Points[0], _ls_Points[3], 0.66f);

		Vector3 _diff = _ls_Points[3] - _ls_Points[0];
		Vector3 _cross = Vector3.Cross(_diff, Vector3.up);
		if (_ls_Points[3].x > _ls_Points[0].x)
		{
			_cross = -_cross;
		}

		_ls_Points[1] = _ls_Points[1] + (_cross * offset);
		_ls_Points[2] = _ls_Points[2] + (_cross * offset);
		lr_incidentAngleLine.positionCount = _ls_Points.Length;
		lr_incidentAngleLine.SetPositions(_ls_Points);

		if (incidentAngle >= 30)
		{
			// A Lerp with t = 1 is just the arc's end point; the fixed -0.6 z shift places the
			// label beside it.
			tmPro_incidentAngle.transform.position = Vector3.Lerp(_ls_Points[0], _ls_Points[3], 1) + _offset;
		}
		else if (vec_incidentAnglePosition != new Vector3(0, 0, 0))
		{
			tmPro_incidentAngle.transform.position = vec_incidentAnglePosition;
		}
		else
		{
			// Small angles push the label further out, by a factor of 15 divided by the angle. For
			// example, at 20 degrees the extension is 0.75 of the arc chord, and the midpoint puts
			// the label 0.375 chords beyond the arc end.
			Vector3 _extented = _ls_Points[3] + (_ls_Points[3] - _ls_Points[0]) * (1.0f / incidentAngle * 30 * 0.5f);
			vec_incidentAnglePosition = Vector3.Lerp(_ls_Points[3], _extented, 0.5f);
			tmPro_incidentAngle.transform.position = vec_incidentAnglePosition;
		}

		// The "00" format rounds and pads to two digits, so 7.4 shows as "07".
		tmPro_incidentAngle.text = incidentAngle.ToString("00") + "°";

		// Calculating reflection angle.
		_ls_Points[3] = Vector3.Lerp(ls_points[1], ls_points[2], 0.04f);
		_ls_Points[1] = Vector3.Lerp(_ls_Points[0], _ls_Points[3], 0.33f);
		_ls_Points[2] = Vector3.Lerp(_ls_Points[0], _ls_Points[3], 0.66f);

		_diff = _ls_Points[3] - _ls_Points[0];
		_cross = Vector3.Cross(_diff, Vector3.up);
		if (_ls_Points[3].x > _ls_Points[0].x)
		{
			_cross = -_cross;
		}

		_ls_Points[1] = _ls_Points[1] + (_cross * offset);
		_ls_Points[2] = _ls_Points[2] + (_cross * offset);
		lr_reflectionAngleLine.positionCount = _ls_Points.Length;
		lr_reflectionAngleLine.SetPositions(_ls_Points);

		if (incidentAngle >= 30)
		{
			tmPro_reflectionAngle.transform.position = Vector3.Lerp(_ls_Points[0], _ls_Points[3], 1) + _offset;
		}
		else if (vec_reflectionAnglePosition != new Vector3(0, 0, 0))
		{
			tmPro_reflectionAngle.transform.position = vec_reflectionAnglePosition;
		}
		else
		{
			Vector3 _extented = _ls_Points[3] + (_ls_Points[3] - _ls_Points[0]) * (1.0f / incidentAngle * 30 * 0.5f);
			vec_reflectionAnglePosition = Vector3.Lerp(_ls_Points[3], _extented, 0.5f);
			tmPro_reflectionAngle.transform.position = vec_reflectionAnglePosition;
		}

		// The reflection label shows the incident angle too, because the reflected direction was
		// built from that same angle.
		tmPro_reflectionAngle.text = incidentAngle.ToString("00") + "°";
	}

	/// <summary>
	/// The first arrow is always placed, since ls_points has at least two points. It sits 15% along
	/// the incident segment, turned by the angle between world +x and the segment. The second arrow
	/// is placed only when a reflected segment exists, and uses the opposite rotation sign.
	/// </summary>
	private void PlaceArrows()
	{
		int _length = ls_points.Count;
		Vector3 _from;
		Vector3 _to;
		Vector3 _position;
		Quaternion _rotation;
		float _angle;

		// Placing arrows for incident angle.
		_from = ls_points[0];
		_to = ls_points[1];
		_position = Vector3.Lerp(_from, _to, 0.15f);
		_angle = Utilities.GetAngle(_from, _from + new Vector3(1, 0, 0), _to);
		_rotation = Quaternion.AngleAxis(-_angle, tr_torchSetup.up);
		tr_arrows[numberOfArrowsUsed].position = _position;
		tr_arrows[numberOfArrowsUsed].rotation = _rotation;
		numberOfArrowsUsed++;

		if (_length < 3)
		{
			return;
		}

		// Placing arrows for reflection angle.
		_from = ls_points[1];
		_to = ls_points[2];
		_position = Vector3.Lerp(_from, _to, 0.15f);
		_angle = Utilities.GetAngle(_from, _from + new Vector3(1, 0, 0), _to);
		_rotation = Quaternion.AngleAxis(_angle, tr_torchSetup.up);
		tr_arrows[numberOfArrowsUsed].position = _position;
		tr_arrows[numberOfArrowsUsed].rotation = _rotation;
		numberOfArrowsUsed++;
	}

	private void SetRayLabels()
	{
		if (ls_points.Count < 3)
		{
			return;
		}

		// Labels appear only if the torch of the current tab is on.
		tr_incidentRay.gameObject.SetActive(currentTab == 1 ? isTorchOnInTab1 : isTorchOnInTab2);
		tr_reflectedRay.gameObject.SetActive(currentTab == 1 ? isTorchOnInTab1 : isTorchOnInTab2);
		tr_incidentRay.position = Vector3.Lerp(ls_points[0], ls_points[1], 0.5f);
		tr_reflectedRay.position = Vector3.Lerp(ls_points[1], ls_points[2], 0.15f);
	}

	/// <summary>
	/// The plane is shown only when its toggle is on and the tab 2 torch is on; otherwise it fades
	/// out.
	/// </summary>
	private void OnShowPlane(bool _isShowPlane)
	{
		isShowPlane = _isShowPlane;
		if (isShowPlane && isTorchOnInTab2)
		{
			ShowPlane();
		}
		else
		{
			HidePlane();
		}
	}

	private void ShowPlane()
	{
		// Name-based StopCoroutine and StartCoroutine stop the opposite fade first, so the show
		// and hide fades never run together.
		StopCoroutine("HidePlaneCoroutine");
		StartCoroutine("ShowPlaneCoroutine");
	}

	private void HidePlane()
	{
		StopCoroutine("ShowPlaneCoroutine");
		StartCoroutine("HidePlaneCoroutine");
	}

	/// <summary>
	/// Moves the camera, fades the plane's colour toward alpha 100 of 255 over 0.5 seconds (t grows
	/// by deltaTime / 0.5 each frame), then plays the plane animation.
	/// </summary>
	private IEnumerator ShowPlaneCoroutine()
	{
		CameraManager.ChangeCameraTarget(tr_cameraLocationForShowingPlane, tr_cameraTargetForShowingPlane, 0.8f, false, true);
		Color32 _startColor = mr_plane.material.color;
		Color32 _endColor = new Color32(0, 255, 12, 100);
		mr_plane.material.color = _startColor;
		go_plane.SetActive(true);

		float _t = 0;
		while (_t < 1)
		{
			_t += Time.deltaTime / 0.5f;
			mr_plane.material.color = Color32.Lerp(_startColor, _endColor, _t);
			yield return true;
		}

		anim_showPlane.Play();
	}

	/// <summary>
	/// Stops the animation, fades from the captured colour to fully transparent over 0.5 seconds,
	/// then deactivates the plane.
	/// </summary>
	private IEnumerator HidePlaneCoroutine()
	{
		Color32 _endColor = new Color32(0, 255, 12, 0);
		Color32 _startColor = mr_plane.material.color;
		anim_showPlane.Stop();
		mr_plane.material.color = _endColor;

		float _t = 0;
		while (_t < 1)
		{
			_t += Time.deltaTime / 0.5f;
			mr_plane.material.color = Color32.Lerp(_startColor, _endColor, _t);
			yield return true;
		}

		go_plane.SetActive(false);
	}

	/// <summary>
	/// StopAllCoroutines and CancelInvoke drop pending fades and delayed SwitchTab or
	/// OnTorchOnOffInTab2 calls from an earlier switch, so rapid switching cannot apply stale
	/// state.
	/// </summary>
	private void OnTabChange(int _prevTab, int _currentTab)
	{
		if (_currentTab == 3)
		{
			return;
		}

		currentTab = (short)_currentTab;
		StopAllCoroutines();
		CancelInvoke();
		CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);
		Invoke("SwitchTab", 0.1f);
	}

	private void SwitchTab()
	{
		if (currentTab == 1)
		{
			go_plane.SetActive(false);
			OnShowAngle(parameterData.toggle[str_showAngle].isOn);
			OnTorchOnOffInTab1();
		}
		else if (currentTab == 2)
		{
			tr_anglesSetup.gameObject.SetActive(false);
			// The tab 2 redraw waits a further 0.8 seconds after the 0.1-second SwitchTab delay.
			Invoke("OnTorchOnOffInTab2", 0.8f);
		}
	}
	// Event Response Functions ENDS



	// Drag
	private void OnDragStart(PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
		{
			return;
		}
		if (_pointerData.pressingObject.name == str_torch)
		{
			// This is used for Drag input.
			vec_screenPos = _pointerData.screenPosition;
			// The pointer is projected into the world at the torch's depth, taken from the torch's
			// screen-space z, so that screen motion becomes world motion in the torch's plane.
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_prevWorldPos = CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
		}
		if (currentTab == 1 && isTorchOnInTab1 || currentTab == 2 && isTorchOnInTab2)
		{
			UIManager.ShowTip(1);
		}
	}

	private void OnDrag(PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
		{
			return;
		}
		if (_pointerData.pressingObject.name == str_torch)
		{
			vec_screenPos = _pointerData.screenPosition;
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_worldPos = CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

			// Only world x motion counts: each world unit changes the yaw by 10 degrees, and
			// moving right lowers it, so a difference of 0.5 turns the torch by -5 degrees.
			float _difference = vec_worldPos.x - vec_prevWorldPos.x;
			Vector3 _euler = tr_torchSetup.eulerAngles;
			// The torch rotation is kept between 210 and 330 degrees.
			_euler -= new Vector3(0, _difference * 10, 0);
			// Out-of-range yaw snaps to the nearer bound. For example, 335 becomes 330 and 200
			// becomes 210; going below 0 wraps to near 360, which is nearer 330.
			if (_euler.y > 330 || _euler.y < 210)
			{
				if (Mathf.Abs(_euler.y - 330) < Mathf.Abs(_euler.y - 210))
				{
					// Closest to 330, so assign 330
					_euler.y = 330;
				}
				else
				{
					// Closest to 210, so assign 210
					_euler.y = 210;
				}
			}

			tr_torchSetup.eulerAngles = _euler;
			vec_prevWorldPos = vec_worldPos;

			// The signifier for dragging the torch points to the drag end position
			// that suits the current rotation of the torch.
			if (_euler.y < 270)
			{
				uiSignifier_torch.tr_dragEndPosition = tr_torchDragEndPosition1;
			}
			else
			{
				uiSignifier_torch.tr_dragEndPosition = tr_torchDragEndPosition2;
			}
		}
		// Redraws on every drag event whose pressed object is not null, not only when the torch
		// itself is dragged.
		SetLineRendererPoints();
	}
	// Drag ENDS

	#endregion //FUNCTION
}
