/*
 * Simulates finding a convex lens's focal length. The user drags a lens stand and a screen along
 * x, and each move re-traces light rays, places a bright spot on the paper, updates the distance
 * readout and retunes a lens camera's field of view. Start gathers children by fixed index, adds a
 * ray-diagram toggle and subscribes to UI, input and camera events, which OnDestroy releases. Drag
 * clamping keeps the lens and screen at least 0.5 units apart along x. Holding the screen within
 * 0.1 units of the focus slowly burns the paper, and it catches fire only once, because
 * isSetToFire is never reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using PelmeLix;

public class GARNOVO101011_FocalLengthOfConvexLens : MonoBehaviour
{
	#region VARIABLES

	#region SERIALIZED

	[Header("Table")]
	[SerializeField] BoxCollider bc_tableTop;

	[Header("Convex lens")]
	[SerializeField] Transform tr_convexLensSetup;
	/// <summary>
	/// Bounds for the lens stand; in OnDrag the max x is replaced by the screen's x minus 0.5.
	/// </summary>
	[SerializeField] Vector3 vec_minBoundForLens;
	[SerializeField] Vector3 vec_maxBoundForLens;
	[SerializeField] Material mat_light;

	[Header("Screen")]
	[SerializeField] Transform tr_screenSetup;
	/// <summary>
	/// Bounds for the screen; in OnDrag the min x is replaced by the lens stand's x plus 0.5.
	/// </summary>
	[SerializeField] Vector3 vec_minBoundForScreen;
	[SerializeField] Vector3 vec_maxBoundForScreen;
	/// <summary>
	/// Bright-spot scale runs from min to max as the screen moves 0 to 1 unit away from F along x.
	/// </summary>
	[SerializeField] Vector3 vec_brightSpotMinScale;
	[SerializeField] Vector3 vec_brightSpotMaxScale;
	[SerializeField] LayerMask lm_paper;

	[Header("Ray diagram")]
	[SerializeField] GameObject go_rayDiagram;
	/// <summary>
	/// Each transform is the source of one ray, cast along its local right axis, and gets its own
	/// LineRenderer.
	/// </summary>
	[SerializeField] Transform[] tr_points;
	/// <summary>
	/// Every ray cast uses this mask, so the paper and table must be in it for rays to end on them.
	/// </summary>
	[SerializeField] LayerMask lm_lens;

	[Space(20.0f)]
	[SerializeField] TextMeshPro tmPro_distance;

	#endregion

	#region PRIVATE

	private ParameterData parameterData;

	//camera
	private Camera cam_lens;
	//transforms
	private Transform tr_lensCamera;
	private Transform tr_convexLens;
	private Transform tr_O;
	private Transform tr_F;
	private Transform tr_2F;
	private Transform tr_paperBack;
	private Transform tr_brightSpot;
	//gameobjects
	private GameObject go_paperLabel;
	//renderers
	private MeshRenderer mr_brightSpot;
	private MeshRenderer mr_paper;
	//components
	private GARNOVO101011_BurningPaper bp_paper;
	private ParticleSystem ps_fire;
	private ParticleSystem ps_smoke;
	//strings
	private string str_lens;
	private string str_lensStand;
	private string str_screen;
	private string str_paper;
	private string str_table;
	private string str_convexLens = "simulation";
	private string str_rayDiagram = "rayDiagram";
	//others
	private float burnProgress;
	private bool isSetToFire;
	/// <summary>
	/// Per ray: source point, lens hit point, then end point; a list of 2 or fewer means the ray
	/// never passed the lens.
	/// </summary>
	private List<Vector3>[] ls_points;
	private LineRenderer[] lr_rays;
	private IEnumerator[] ie_changeMaterialAlpha;
	private RaycastHit hit;
	private int numberOfRays;
	private Vector3 vec_worldPos;
	private Vector3 vec_screenPos;
	private Vector3 vec_dragOffsetForConvexLensStand;
	private Vector3 vec_dragOffsetForScreen;
	/// <summary>
	/// Its local y is reapplied after each raycast so the spot keeps its original height on the
	/// paper.
	/// </summary>
	private Vector3 vec_initialPositionOfBrightspot;
	#endregion

	#endregion

	#region UNITY_CALLS

	void Start()
	{
		// References must exist before SetInitialParameters, which reads names and runs the first
		// full update.
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	#endregion

	#region FUNCTIONS

	void GetReferences()
	{
		// Child indices are tied to the scene hierarchy; reordering children breaks these lookups.
		tr_convexLens = tr_convexLensSetup.GetChild(1);
		tr_O = tr_convexLens.GetChild(3);
		tr_F = tr_convexLens.GetChild(4);
		tr_2F = tr_convexLens.GetChild(5);
		tr_lensCamera = tr_convexLens.GetChild(6);
		cam_lens = tr_lensCamera.GetComponent<Camera>();

		tr_paperBack = tr_screenSetup.GetChild(1);
		tr_brightSpot = tr_paperBack.GetChild(1);
		ps_fire = tr_paperBack.GetChild(2).GetComponent<ParticleSystem>();
		go_paperLabel = tr_screenSetup.GetChild(2).gameObject;
		mr_brightSpot = tr_brightSpot.GetComponent<MeshRenderer>();

		mr_paper = tr_paperBack.GetChild(0).GetComponent<MeshRenderer>();
		bp_paper = mr_paper.GetComponent<GARNOVO101011_BurningPaper>();
		ps_smoke = tr_paperBack.GetChild(3).GetComponent<ParticleSystem>();

		vec_initialPositionOfBrightspot = tr_brightSpot.localPosition;

		GetRayPoints();
	}

	void GetRayPoints()
	{
		numberOfRays = tr_points.Length;

		ls_points = new List<Vector3>[numberOfRays];
		lr_rays = new LineRenderer[numberOfRays];
		ie_changeMaterialAlpha = new IEnumerator[numberOfRays];
		for (int i = 0; i < numberOfRays; i++)
		{
			ls_points[i] = new List<Vector3>();
			tr_points[i].gameObject.AddComponent<LineRenderer>();
			lr_rays[i] = tr_points[i].GetComponent<LineRenderer>();

			lr_rays[i].material = mat_light;
			lr_rays[i].startWidth = 0.015f;
			lr_rays[i].endWidth = 0.015f;
		}
	}

	void CreateUI()
	{
		UIManager.AddTab(str_convexLens);
		UIManager.AddToggle(str_convexLens, str_rayDiagram, false);
	}

	void SetInitialParameters()
	{
		// Names are cached because pointer targets and ray hits are matched by name, so any object
		// sharing a name is treated the same.
		str_table = bc_tableTop.name;
		str_lensStand = tr_convexLensSetup.name;
		str_lens = tr_convexLens.GetChild(0).name;
		str_screen = tr_screenSetup.name;
		str_paper = mr_paper.name;

		// Kept off except while rays are traced in UpdateRays, so rays can end on the table.
		bc_tableTop.enabled = false;

		//DEFAULTS HERE
		go_rayDiagram.SetActive(false);
		// Traces rays and sets the readout once for the starting layout.
		WhenLensMovesOrRotates();
	}

	void SubscribeEvents()
	{
		UIManager.OnParametersChange += OnParameterChange;
		InputManager.OnPrimaryInputDragStarted += OnDragStart;
		InputManager.OnPrimaryInputDrag += OnDrag;

		CameraManager.OnCameraChange += OnCameraChange;
	}

	void UnsubscribeEvents()
	{
		UIManager.OnParametersChange -= OnParameterChange;
		InputManager.OnPrimaryInputDragStarted -= OnDragStart;
		InputManager.OnPrimaryInputDrag -= OnDrag;

		CameraManager.OnCameraChange -= OnCameraChange;
	}

	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_rayDiagram)
		{
			OnRayDiagramToggle();
		}
	}

	void OnRayDiagramToggle()
	{
		// Flips state instead of reading the toggle, so it stays in step only because both start
		// off.
		go_rayDiagram.SetActive(!go_rayDiagram.activeSelf);
	}

	void OnDragStart(PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
			return;

		if (_pointerData.pressingObject.name == str_lensStand)
		{
			vec_screenPos = _pointerData.screenPosition;
			// WorldToScreenPoint gives the object's depth in z; copying it to the pointer makes
			// ScreenToWorldPoint land in the object's plane, and the offset keeps the grab point
			// fixed under the pointer.
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_convexLensSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_dragOffsetForConvexLensStand = tr_convexLensSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
		}
		else if (_pointerData.pressingObject.name == str_screen || _pointerData.pressingObject.name == str_paper)
		{
			vec_screenPos = _pointerData.screenPosition;
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_dragOffsetForScreen = tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
		}
	}

	void OnDrag(PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
			return;

		if (_pointerData.pressingObject.name == str_lensStand)
		{
			vec_screenPos = _pointerData.screenPosition;
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_convexLensSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_worldPos = vec_dragOffsetForConvexLensStand + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

			// Example: screen at x = 3 caps the lens at x = 2.5.
			vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForLens, new Vector3(tr_screenSetup.position.x - 0.5f, vec_maxBoundForLens.y, vec_maxBoundForLens.z));

			tr_convexLensSetup.position = vec_worldPos;
			WhenLensMovesOrRotates();
		}
		else if (_pointerData.pressingObject.name == str_screen || _pointerData.pressingObject.name == str_paper)
		{
			vec_screenPos = _pointerData.screenPosition;
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

			vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, new Vector3(tr_convexLensSetup.position.x + 0.5f, vec_minBoundForScreen.y, vec_minBoundForScreen.z), vec_maxBoundForScreen);

			tr_screenSetup.position = vec_worldPos;
			WhenScreenMoves();
		}
	}

	void WhenLensMovesOrRotates()
	{
		WhenScreenMoves();
		UpdateDistanceText();
	}

	void UpdateRays()
	{
		bc_tableTop.enabled = true;

		ClearRays();
		GetLRPoints();
		DrawRays();

		bc_tableTop.enabled = false;
	}

	void ClearRays()
	{
		for (int i = 0; i < numberOfRays; i++)
		{
			ls_points[i].Clear();
			lr_rays[i].positionCount = 0;
		}
	}

	void GetLRPoints()
	{
		Vector3 r;
		int numberOfPoints = tr_points.Length;
		for (int i = 0; i < numberOfPoints; i++)
		{
			//adding source points
			Vector3 r0 = tr_points[i].position;
			Vector3 direction = tr_points[i].right;
			ls_points[i].Add(r0);
			// A miss within 100 units extends the ray 20 units along its direction.
			if (Physics.Raycast(tr_points[i].position, direction, out hit, 100.0f, lm_lens))
			{
				//adding point at lens
				ls_points[i].Add(hit.point);

				if (hit.collider.name == str_lens)
				{
					//ray through the optical centre goes straight, others pass through the focus
					if (ls_points[i][1] == tr_O.position)
					{
						direction = ls_points[i][1] - ls_points[i][0];
					}
					else
					{
						// Not normalized, so the 0.01 step and the ×5 fallback scale with the
						// lens-to-F distance: with F 2 units away, the step is 0.02 and the
						// fallback end lies 10 units beyond the lens point.
						direction = tr_F.position - ls_points[i][1];
					}

					//start slightly past the point at lens
					r = ls_points[i][1] + direction * 0.01f;
					if (Physics.Raycast(r, direction, out hit, 100.0f, lm_lens))
					{
						// Any other hit, such as another lens part, ends the ray at the fallback
						// point instead.
						if (hit.collider.name == str_paper || hit.collider.name == str_table)
						{
							ls_points[i].Add(hit.point);
						}
						else
						{
							ls_points[i].Add(ls_points[i][1] + direction * 5);
						}
					}
					else
					{
						ls_points[i].Add(ls_points[i][1] + direction * 5);
					}
				}
			}
			else
			{
				ls_points[i].Add(ls_points[i][0] + direction * 20.0f);
			}
		}
	}

	void DrawRays()
	{
		// This also stops StartBurning, so every lens or screen move cancels a burn in progress
		// before WhenScreenMoves decides whether to restart it.
		StopAllCoroutines();
		for (int i = 0; i < numberOfRays; i++)
		{
			// Rays that passed the lens fade in over 0.15 s; the others fade to zero alpha.
			if (ls_points[i].Count > 2)
			{
				ie_changeMaterialAlpha[i] = ChangeMaterialAlpha(lr_rays[i], 1.0f, 0.15f);
				StartCoroutine(ie_changeMaterialAlpha[i]);

				lr_rays[i].positionCount = ls_points[i].Count;
				lr_rays[i].SetPositions(ls_points[i].ToArray());
			}
			else
			{
				ie_changeMaterialAlpha[i] = ChangeMaterialAlpha(lr_rays[i], 0.0f, 0.15f);
				StartCoroutine(ie_changeMaterialAlpha[i]);

				lr_rays[i].positionCount = ls_points[i].Count;
				lr_rays[i].SetPositions(ls_points[i].ToArray());
			}
		}
	}

	IEnumerator ChangeMaterialAlpha(LineRenderer _lr, float _finalAlpha, float _timeToChange)
	{
		// Starts from the current colour so an interrupted fade continues without a jump.
		Color _startColor = _lr.material.color;

		Color _endColor = _startColor;
		_endColor.a = _finalAlpha;

		float _t = 0.0f;
		while (_t < 1.0f)
		{
			// _t can pass 1 on the last frame, but Color.Lerp clamps it.
			_t += Time.deltaTime / _timeToChange;
			_lr.material.color = Color.Lerp(_startColor, _endColor, _t);
			yield return true;
		}
	}

	void StopChangeMaterialCoroutines()
	{
		for (int i = 0; i < numberOfRays; i++)
		{
			// Entries stay null until DrawRays first runs.
			if (ie_changeMaterialAlpha[i] != null)
				StopCoroutine(ie_changeMaterialAlpha[i]);
		}
	}

	void WhenScreenMoves()
	{
		UpdateRays();
		UpdateDistanceText();
		SetBrightSpotPosition();

		// The lens camera's field of view depends on the screen's position, so it is refreshed
		// here.
		OnCameraChange();

		// The coroutine was already stopped by DrawRays, so each move inside focus starts a fresh
		// 5 s wait.
		if (IsScreenAtFocus() && !isSetToFire)
		{
			StopCoroutine(StartBurning());
			StartCoroutine(StartBurning());
		}
		else
		{
			ps_smoke.Stop();
			ps_smoke.gameObject.SetActive(false);
			ps_smoke.gameObject.SetActive(true);
			StopCoroutine(StartBurning());
		}

		// Example: the screen 0.5 units from F gives a halfway scale and alpha 0.6; at 1 unit or
		// more, max scale and alpha 0.2.
		tr_brightSpot.localScale = Vector3.Lerp(vec_brightSpotMinScale, vec_brightSpotMaxScale, Mathf.Abs(tr_F.position.x - tr_screenSetup.position.x));
		mr_brightSpot.material.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0.2f), Mathf.Abs(tr_F.position.x - tr_screenSetup.position.x));
	}

	void SetBrightSpotPosition()
	{
		// Casts from the lens centre toward F and on to the paper, so the spot marks where the
		// converging rays meet it.
		if (Physics.Raycast(tr_convexLens.position, tr_F.position - tr_convexLens.position, out hit, 100.0f, lm_paper))
		{
			tr_brightSpot.position = hit.point;

			Vector3 vec_actualBrightSpotPosition = tr_brightSpot.localPosition;
			tr_brightSpot.localPosition = new Vector3(vec_actualBrightSpotPosition.x, vec_initialPositionOfBrightspot.y, vec_actualBrightSpotPosition.z);

			tr_brightSpot.gameObject.SetActive(true);
		}
		else
		{
			tr_brightSpot.gameObject.SetActive(false);
		}
	}

	bool IsScreenAtFocus()
	{
		// Only x is compared, so height and depth offsets don't matter.
		float distanceToFocus = Mathf.Abs(tr_screenSetup.position.x - tr_F.position.x);
		if (distanceToFocus < 0.1f)
			return true;
		else
			return false;
	}

	IEnumerator StartBurning()
	{
		// The screen must stay in focus for 5 s before smoke begins.
		yield return new WaitForSeconds(5.0f);
		ps_smoke.Play();

		float _t = 0;
		float _startBurnProgress = burnProgress;

		while (_t < 1.0f)
		{
			// Leaving focus keeps burnProgress, so the next attempt resumes partway.
			if (!IsScreenAtFocus())
			{
				ps_smoke.Stop();
				yield break;
			}

			// Duration shrinks with earlier progress: from 0 it takes 5 s, from 0.15 it takes 4.25
			// s; progress never exceeds 0.3, so the divisor stays at least 3.5.
			_t += Time.deltaTime / (5.0f - _startBurnProgress * 5.0f);
			burnProgress = Mathf.Lerp(_startBurnProgress, 0.3f, _t);

			mr_paper.material.SetFloat(bp_paper.str_progress, burnProgress);
			mr_paper.material.SetFloat(bp_paper.str_burnSize, burnProgress / 3.0f);

			// Lerp reaches 0.3 only when _t reaches 1, so fire starts on the last frame.
			if (burnProgress >= 0.3f && !isSetToFire)
			{
				isSetToFire = true;

				StartFire();
				UIManager.ShowTip(1);
			}

			yield return true;
		}
	}

	void StartFire()
	{
		ps_smoke.Stop();
		ps_fire.Play();

		// Hands the current progress and a 7 s duration to the paper's burning component.
		bp_paper.CompleteBurning(burnProgress, 7.0f);
		go_paperLabel.SetActive(false);
		//stop fire after sometime
		Invoke("StopFire", 12.0f);
	}

	void StopFire()
	{
		ps_fire.Stop();
	}

	void UpdateDistanceText()
	{
		string distanceText = "";

		// One world unit reads as 10 cm; 2.345 units shows "23.45 cm", and 0.5 units shows "05.00
		// cm".
		float distance = Vector3.Distance(tr_screenSetup.position, tr_convexLens.position) * 10.0f;

		distanceText = distance.ToString("00.00");
		distanceText += " cm";

		tmPro_distance.text = distanceText;
	}

	void OnCameraChange()
	{
		UpdateLensCamera();
	}

	void UpdateLensCamera()
	{
		// Matches the main camera each time, which also undoes the z flip applied below.
		tr_lensCamera.rotation = CameraManager.tr_mainCamera.rotation;
		SetLensCameraOrthograhicSize();
	}

	void SetLensCameraOrthograhicSize()
	{
		float lerpValue;

		// Only y angles in (0, 180] change the field of view; other angles keep the last value.
		if (tr_lensCamera.eulerAngles.y > 0)
		{
			if (tr_lensCamera.eulerAngles.y <= 180.0f)
			{
				if (tr_screenSetup.position.x > tr_F.position.x)
				{
					// Screen at F gives 1, so 10°; at 2F it gives 0, so 60°; beyond 2F the value
					// goes negative and Lerp clamps it to 60°.
					lerpValue = (tr_2F.position.x - tr_screenSetup.position.x) / (tr_2F.position.x - tr_F.position.x);
					cam_lens.fieldOfView = Mathf.Lerp(60.0f, 10.0f, lerpValue);
				}
				else
				{
					// Between lens and focus the view is rolled 180°; at the lens plus 0.5 the
					// lerp value is 0 (120°), and at F it is 1 (10°).
					tr_lensCamera.transform.eulerAngles -= new Vector3(0.0f, 0.0f, 180.0f);
					lerpValue = (tr_screenSetup.position.x - (tr_convexLens.position.x + 0.5f)) / (tr_F.position.x - (tr_convexLens.position.x + 0.5f));
					cam_lens.fieldOfView = Mathf.Lerp(120.0f, 10.0f, lerpValue);
				}
			}
		}
	}

	#endregion
}
