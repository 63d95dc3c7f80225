/*
 * Simulates a concave mirror and a paper screen on a table: dragging either object moves it within
 * bounds, then rays are traced by raycasts, a bright spot is placed on the paper, the
 * mirror-to-screen distance label is refreshed and a mirror camera is re-aimed. Start resolves
 * children by hierarchy index, adds a ray-diagram toggle, caches object names for hit and press
 * comparisons, and subscribes to UI, drag and camera events. Every move funnels into
 * WhenScreenMoves, which rebuilds the rays and, while the screen sits within 0.1 units of F along
 * x, runs a coroutine that scorches the paper and sets it on fire once. The fields hit,
 * vec_worldPos and vec_screenPos are scratch values shared by several methods.
 */
using UnityEngine;
using TMPro;

public class GARNOVO101002_FocalLengthOfConcaveMirror : MonoBehaviour
{
	#region VARIABLES
	[Header("Table")]
	[SerializeField] private BoxCollider bc_tableTop;

	[Header("Convex lens")]
	[SerializeField] private Transform tr_concaveMirrorSetup;
	/// <summary>
	/// World-space drag bounds for the mirror setup; at drag time the minimum x is replaced by the
	/// screen's x plus 0.5, so the mirror always stays right of the screen.
	/// </summary>
	[SerializeField] private Vector3 vec_minBoundForMirror;
	[SerializeField] private Vector3 vec_maxBoundForMirror;
	[SerializeField] private Material mat_light;

	[Header("Screen")]
	[SerializeField] private Transform tr_screenSetup;
	/// <summary>
	/// Drag bounds for the screen; at drag time the maximum x is replaced by the mirror's x minus
	/// 0.5.
	/// </summary>
	[SerializeField] private Vector3 vec_minBoundForScreen;
	[SerializeField] private Vector3 vec_maxBoundForScreen;
	/// <summary>
	/// The bright spot's scale is interpolated between these two by the screen's x-distance from F:
	/// minimum at distance 0, maximum at 1 or more, because Lerp clamps t.
	/// </summary>
	[SerializeField] private Vector3 vec_brightSpotMinScale;
	[SerializeField] private Vector3 vec_brightSpotMaxScale;
	[SerializeField] private LayerMask lm_paper;

	[Header("Ray diagram")]
	[SerializeField] GameObject go_rayDiagram;
	/// <summary>
	/// Ray origins; each ray leaves along its transform's local right axis and gets a LineRenderer
	/// added at startup.
	/// </summary>
	[SerializeField] Transform[] tr_points;
	[SerializeField] LayerMask lm_mirror;
	private string str_concaveMirror = "simulation";
	private string str_rayDiagram = "rayDiagram";

	[Space(20)]
	[SerializeField] private TextMeshPro tmPro_distance;

	private PelmeLix.ParameterData parameterData;

	private Camera cam_mirror;
	private Transform tr_mirrorCamera;
	private Transform tr_concaveMirror;
	private Transform tr_P;
	private Transform tr_F;
	private Transform tr_C;
	private string str_mirrorStand;
	private string str_mirror;

	private GameObject go_paperLabel;
	private Transform tr_paperBack;
	private Transform tr_brightSpot;
	private MeshRenderer mr_brightSpot;
	private MeshRenderer mr_paper;
	private GARNOVO101011_BurningPaper bp_paper;
	private ParticleSystem ps_fire;
	private ParticleSystem ps_smoke;
	private Vector3 vec_initialPositionOfBrightspot;
	private string str_screen;
	private string str_paper;
	/// <summary>
	/// Kept across burning coroutines, so a burn that is interrupted and restarted continues from
	/// the stored progress toward 0.3.
	/// </summary>
	private float burnProgress;
	/// <summary>
	/// Set to true when the fire starts and not reset by this class, which stops any further
	/// burning runs.
	/// </summary>
	private bool isSetToFire = false;

	/// <summary>
	/// One polyline per ray: origin, first hit, then the reflected end point when the first hit is
	/// the mirror.
	/// </summary>
	private System.Collections.Generic.List<Vector3>[] ls_points;
	private LineRenderer[] lr_rays;
	private System.Collections.IEnumerator[] ie_changeMaterialAlpha;
	private RaycastHit hit;
	private int numberOfRays;

	private string str_table;
	private Vector3 vec_worldPos;
	private Vector3 vec_screenPos;
	private Vector3 vec_dragOffsetForConcaveMirrorStand;
	private Vector3 vec_dragOffsetForScreen;
	#endregion VARIABLES

	#region START_DESTROY
	/// <summary>
	/// Order matters: references and names must exist before SetInitialParameters calls
	/// WhenLensMovesOrRotates, and events are hooked last.
	/// </summary>
	void Start()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}

	void OnDestroy()
	{
		UnsubscribeEvents();
	}

	#endregion START_DESTROY

	#region GET_REFERENCES
	void GetReferences()
	{
		// Children are found by fixed index, so reordering the prefab hierarchy breaks every
		// reference below.
		tr_concaveMirror = tr_concaveMirrorSetup.GetChild(1);
		tr_P = tr_concaveMirror.GetChild(3);
		tr_F = tr_concaveMirror.GetChild(4);
		tr_C = tr_concaveMirror.GetChild(5);
		tr_mirrorCamera = tr_concaveMirror.GetChild(6);
		cam_mirror = tr_mirrorCamera.GetComponent<Camera>();

		tr_paperBack = tr_screenSetup.GetChild(1);
		tr_brightSpot = tr_paperBack.GetChild(1);
		ps_fire = tr_paperBack.GetChild(2).GetComponent<ParticleSystem>();
		go_paperLabel = tr_screenSetup.GetChild(2).gameObject;
		mr_brightSpot = tr_brightSpot.GetComponent<MeshRenderer>();
		mr_paper = tr_paperBack.GetChild(0).GetComponent<MeshRenderer>();

		bp_paper = mr_paper.GetComponent<GARNOVO101011_BurningPaper>();

		ps_smoke = tr_paperBack.GetChild(3).GetComponent<ParticleSystem>();


		// Its local y is reapplied in SetBrightSpotPosition so the spot keeps its original height
		// on the paper.
		vec_initialPositionOfBrightspot = tr_brightSpot.localPosition;
		GetRayPoints();
	}

	void GetRayPoints()
	{
		numberOfRays = tr_points.Length;
		ls_points = new System.Collections.Generic.List<Vector3>[numberOfRays];
		lr_rays = new LineRenderer[numberOfRays];
		ie_changeMaterialAlpha = new System.Collections.IEnumerator[numberOfRays];
		for (int _count = 0; _count < numberOfRays; _count++)
		{
			ls_points[_count] = new System.Collections.Generic.List<Vector3>();
			tr_points[_count].gameObject.AddComponent<LineRenderer>();
			lr_rays[_count] = tr_points[_count].GetComponent<LineRenderer>();
			lr_rays[_count].material = mat_light;
			lr_rays[_count].startWidth = 0.015f;
			lr_rays[_count].endWidth = 0.015f;
		}
	}
	#endregion GET_REFERENCES

	#region INITIALSETUP
	void CreateUI()
	{
		PelmeLix.UIManager.AddTab(str_concaveMirror);

		PelmeLix.UIManager.AddToggle(str_concaveMirror, str_rayDiagram, false);
	}

	void SetInitialParameters()
	{
		str_table = bc_tableTop.name;
		str_mirrorStand = tr_concaveMirrorSetup.name;
		// Ray hits are recognized by collider name, so this child's name identifies the mirror
		// surface.
		str_mirror = tr_concaveMirror.GetChild(1).name;
		str_screen = tr_screenSetup.name;
		str_paper = mr_paper.name;
		// The table collider stays disabled except while UpdateRays runs, where enabling it lets
		// reflected rays report it by name.
		bc_tableTop.enabled = false;
		go_rayDiagram.SetActive(false);
		WhenLensMovesOrRotates();
	}
	#endregion INITIALSETUP

	#region UI_EVENTS
	void SubscribeEvents()
	{
		PelmeLix.UIManager.OnParametersChange += OnParameterChange;

		PelmeLix.InputManager.OnPrimaryInputDragStarted += OnDragStart;
		PelmeLix.InputManager.OnPrimaryInputDrag += OnDrag;

		CameraManager.OnCameraChange += OnCameraChange;
	}

	void UnsubscribeEvents()
	{
		PelmeLix.UIManager.OnParametersChange -= OnParameterChange;

		PelmeLix.InputManager.OnPrimaryInputDragStarted -= OnDragStart;
		PelmeLix.InputManager.OnPrimaryInputDrag -= OnDrag;

		CameraManager.OnCameraChange -= OnCameraChange;
	}

	void OnParameterChange(string _parameter)
	{
		if (_parameter == str_rayDiagram)
		{
			OnRayDiagramToggle();
		}
	}
	#endregion UI_EVENTS

	void OnRayDiagramToggle()
	{
		// Flips the current state rather than reading the toggle value, so it stays in step only
		// because both start off.
		go_rayDiagram.SetActive(!go_rayDiagram.activeSelf);
	}

	void OnDragStart(PelmeLix.PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
			return;

		if (_pointerData.pressingObject.name == str_mirrorStand)
		{
			vec_screenPos = _pointerData.screenPosition;
			// Projecting the setup gives its screen-space depth; the pointer is placed at that
			// depth and the offset keeps the grab point under the cursor.
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_concaveMirrorSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_dragOffsetForConcaveMirrorStand = tr_concaveMirrorSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
		}
		else if (_pointerData.pressingObject.name == str_screen || _pointerData.pressingObject.name == str_paper)
		{
			vec_screenPos = _pointerData.screenPosition;
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
			vec_screenPos.z = vec_worldPos.z;
			vec_dragOffsetForScreen = tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
		}
	}

	void OnDrag(PelmeLix.PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
			return;
		
		if (_pointerData.pressingObject.name == str_mirrorStand)
		{
			vec_screenPos = _pointerData.screenPosition;
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_concaveMirrorSetup.position);
			vec_screenPos.z = vec_worldPos.z;

			vec_worldPos = vec_dragOffsetForConcaveMirrorStand + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
			// Example: with the screen at x = 1 the mirror's x cannot go below 1.5.
			vec_worldPos = PelmeLix.Utilities.Vector3Clamp(vec_worldPos, 
															new Vector3(tr_screenSetup.position.x + 0.5f, vec_minBoundForMirror.y, vec_minBoundForMirror.z), vec_maxBoundForMirror);
			tr_concaveMirrorSetup.position = vec_worldPos;

			WhenLensMovesOrRotates();
		}
		else if (_pointerData.pressingObject.name == str_screen || _pointerData.pressingObject.name == str_paper)
		{
			vec_screenPos = _pointerData.screenPosition;
			vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
			vec_screenPos.z = vec_worldPos.z;

			vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
			vec_worldPos = PelmeLix.Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForScreen,
															new Vector3(tr_concaveMirrorSetup.position.x - 0.5f, vec_maxBoundForScreen.y, vec_maxBoundForScreen.z));
			tr_screenSetup.position = vec_worldPos;

			WhenScreenMoves();
		}
	}

	void WhenLensMovesOrRotates()
	{
		WhenScreenMoves();
		UpdateDistanceText();
	}
	
	#region RAY_TRACING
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
		for (int _count = 0; _count < numberOfRays; _count++)
		{
			ls_points[_count].Clear();
			lr_rays[_count].positionCount = 0;
		}
	}
	
	/// <summary>
	/// Rays that first hit something other than the mirror keep just two points; rays that hit
	/// nothing get an end point 20 direction-lengths away.
	/// </summary>
	void GetLRPoints()
	{
		int _totalPoints = tr_points.Length;
		for (int _point = 0; _point < _totalPoints; _point++)
		{
			Vector3 _worldPosition = tr_points[_point].position;
			Vector3 _direction = tr_points[_point].right;
			ls_points[_point].Add(_worldPosition);

			if (Physics.Raycast(tr_points[_point].position, _direction, out hit, 100f, lm_mirror))
			{
				ls_points[_point].Add(hit.point);

				if (hit.collider.name == str_mirror)
				{
					// Unity's Vector3 == compares within a tiny tolerance, so this branch is taken
					// only for a hit on P; such a ray keeps its incoming direction, while every
					// other mirror hit is sent toward F.
					if (ls_points[_point][1] == tr_P.position)
					{
						_direction = ls_points[_point][1] - ls_points[_point][0];
					}
					else
					{
						// Not normalized, so the fallback end point five direction-lengths out
						// scales with the distance from the hit to F.
						_direction = tr_F.position - ls_points[_point][1];
					}
					// Starting the second cast 0.01 direction-lengths beyond the hit keeps it from
					// hitting the mirror surface again.
					_worldPosition = ls_points[_point][1] + _direction * 0.01f;

					if (Physics.Raycast(_worldPosition, _direction, out hit, 100f, lm_mirror))
					{
						if (hit.collider.name == str_paper || hit.collider.name == str_table)
						{
							ls_points[_point].Add(hit.point);
						}
						else
						{
							ls_points[_point].Add(ls_points[_point][1] + _direction * 5);
						}
					}
					else
					{
						ls_points[_point].Add(ls_points[_point][1] + _direction * 5);
					}
				}
			}
			else
			{
				ls_points[_point].Add(ls_points[_point][0] + _direction * 20f);
			}
		}
	}

	void DrawRays()
	{
		// This also stops the burning coroutine, so WhenScreenMoves restarts it with its full 5
		// second wait after every move.
		StopAllCoroutines();
		for (int _count = 0; _count < numberOfRays; _count++)
		{
			// Reflected rays (more than two points) fade in over 0.15 s; the others fade out but
			// still get their positions.
			if (ls_points[_count].Count > 2)
			{
				ie_changeMaterialAlpha[_count] = ChangeMaterialAlpha(lr_rays[_count], 1, 0.15f);
				StartCoroutine(ie_changeMaterialAlpha[_count]);
				lr_rays[_count].positionCount = ls_points[_count].Count;
				lr_rays[_count].SetPositions(ls_points[_count].ToArray());
			}
			else
			{
				ie_changeMaterialAlpha[_count] = ChangeMaterialAlpha(lr_rays[_count], 0, 0.15f);
				StartCoroutine(ie_changeMaterialAlpha[_count]);
				lr_rays[_count].positionCount = ls_points[_count].Count;
				lr_rays[_count].SetPositions(ls_points[_count].ToArray());
			}
		}
	}

	System.Collections.IEnumerator ChangeMaterialAlpha(LineRenderer _lr, float _finalAlpha, float _timeToChange)
	{
		Color _startColor = _lr.material.color;
		Color _endColor = _startColor;
		_endColor.a = _finalAlpha;
		float _t = 0;

		while (_t < 1f)
		{
			// At 60 fps, t grows by about 0.0167 / 0.15 ≈ 0.11 per frame, so the fade takes
			// roughly nine frames; Color.Lerp clamps any overshoot past 1.
			_t += Time.deltaTime / _timeToChange;
			_lr.material.color = Color.Lerp(_startColor, _endColor, _t);
			yield return true;
		}
	}

	void StopChangeMaterialCoroutines()
	{
		for (int _count = 0; _count < numberOfRays; _count++)
		{
			if (ie_changeMaterialAlpha[_count] != null)
			{
				StopCoroutine(ie_changeMaterialAlpha[_count]);
			}
		}
	}
	#endregion RAY_TRACING

	#region SCREEN_EVENTS

	void WhenScreenMoves()
	{
		UpdateRays();
		UpdateDistanceText();
		SetBrightSpotPosition();
		OnCameraChange();

		// Burning starts only at focus and only if the paper is not yet on fire.
		if (IsScreenAtFocus() && !isSetToFire)
		{
			StopCoroutine(StartBurning());
			StartCoroutine(StartBurning());
		}
		else
		{
			ps_smoke.Stop();
			StopCoroutine(StartBurning());
		}

		// t is |F.x − screen.x|: at focus the spot is smallest and fully opaque; at 0.5 units it
		// is halfway in scale with alpha 0.6.
		tr_brightSpot.localScale = Vector3.Lerp(vec_brightSpotMinScale, vec_brightSpotMaxScale, Mathf.Abs(tr_F.position.x - tr_screenSetup.position.x));

		mr_brightSpot.material.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0.2f), Mathf.Abs(tr_F.position.x - tr_screenSetup.position.x));
	}

	void SetBrightSpotPosition()
	{
		// Casts from the mirror toward F on the paper layer; with no paper hit the spot is hidden.
		if (Physics.Raycast(tr_concaveMirror.position, tr_F.position - tr_concaveMirror.position, out hit, 100f, lm_paper))
		{
			tr_brightSpot.position = hit.point;
			Vector3 _localPosition = tr_brightSpot.localPosition;
			tr_brightSpot.localPosition = new Vector3(_localPosition.x, vec_initialPositionOfBrightspot.y, _localPosition.z);
			tr_brightSpot.gameObject.SetActive(true);
		}
		else
		{
			tr_brightSpot.gameObject.SetActive(false);
		}
	}
	
	bool IsScreenAtFocus()
	{
		// Only the x separation is compared, with a 0.1 unit threshold.
		float _distance = Mathf.Abs(tr_screenSetup.position.x - tr_F.position.x);
		if (_distance < 0.1f)
		{
			return true;
		}
		return false;
	}
	#endregion SCREEN_EVENTS

	#region BURN_SCENE
	System.Collections.IEnumerator StartBurning()
	{
		yield return new WaitForSeconds(5f);

		ps_smoke.Play();

		float _t = 0;
		float _startBurnProgress = burnProgress;
		while (_t < 1f)
		{
			if (!IsScreenAtFocus())
			{
				yield break;
			}
			// Duration shrinks with earlier progress: from 0 it takes 5 s, from 0.15 it takes 5 −
			// 0.75 = 4.25 s; leaving focus aborts and keeps the partial progress.
			_t += Time.deltaTime / (5f - _startBurnProgress * 5f);
			burnProgress = Mathf.Lerp(_startBurnProgress, 0.3f, _t);
			mr_paper.material.SetFloat(bp_paper.str_progress, burnProgress);
			mr_paper.material.SetFloat(bp_paper.str_burnSize , burnProgress / 3f);

			// Reached when t hits 1, because progress is lerped toward exactly 0.3.
			if (burnProgress >= 0.3f && !isSetToFire)
			{
				isSetToFire = true;
				StartFire();
				PelmeLix.UIManager.ShowTip(1);
			}

			yield return true;
		}
	}

	void StartFire()
	{
		ps_smoke.Stop();
		ps_fire.Play();

		bp_paper.CompleteBurning(burnProgress, 7f);
		go_paperLabel.SetActive(false);
		// Invoke looks the method up by name, so renaming StopFire breaks this call.
		Invoke("StopFire", 12f);
	}

	void StopFire()
	{
		ps_fire.Stop();
	}

	void UpdateDistanceText()
	{
		// World distance times 10 is shown as centimetres, e.g. 1.234 units gives "12.34 cm".
		string _distance = ((Vector3.Distance(tr_concaveMirror.position, tr_screenSetup.position) * 10f).ToString("00.00"));
		_distance += " cm";
		tmPro_distance.text = _distance;
	}
	#endregion BURN_SCENE
	
	#region CAMERA_EVENTS
	void OnCameraChange()
	{
		UpdateMirrorCamera();
	}

	void UpdateMirrorCamera()
	{
		tr_mirrorCamera.rotation = CameraManager.tr_mainCamera.rotation;
		// Adding 180° of yaw turns the mirror camera to face back along the main camera's view.
		tr_mirrorCamera.eulerAngles += new Vector3(0, 180f, 0);
		SetMirrorCameraOrthograhicSize();
	}

	void SetMirrorCameraOrthograhicSize()
	{
		if (tr_mirrorCamera.eulerAngles.y > 180f)
		{
			if (tr_mirrorCamera.eulerAngles.y <= 360f)
			{
				Debug.Log("Mirror");
				if (tr_screenSetup.position.x > tr_F.position.x)
				{
					// Screen beyond F: ratio of the screen's and F's distances from a point 0.5
					// left of the mirror setup, e.g. mirror 3, F 1.5, screen 2 gives 0.5/1.0 = 0.5
					// and a field of view of 65.
					float _distance = (tr_concaveMirrorSetup.position.x - 0.5f - tr_screenSetup.position.x) / (tr_concaveMirrorSetup.position.x - 0.5f - tr_F.position.x);
					cam_mirror.fieldOfView = Mathf.Lerp(120, 10, _distance);
				}
				else
				{
					// Screen at or inside F: the view is rolled 180° and the field of view runs
					// from 60 with the screen at C down to 10 with the screen at F.
					tr_mirrorCamera.eulerAngles -= new Vector3(0, 0, 180f);
					float _distance = (tr_C.position.x - tr_screenSetup.position.x) / (tr_C.position.x - tr_F.position.x);
					cam_mirror.fieldOfView = Mathf.Lerp(60, 10, _distance);
				}
			}
		}
	}
	#endregion CAMERA_EVENTS
}
