/*
 * Lets the user place a candle and a screen beside a lens, draws light rays through the lens with
 * line renderers and arrow markers, and sets a lens camera's field of view from where the objects
 * sit. Start finds child objects by index, builds three UI tabs with one ray toggle each, computes
 * focal points from the lens position and focalLength, and shows the first tab. Tab changes move
 * the candle to a preset position and call SwitchTab, while drags move the candle or screen within
 * bounds. Each redraw runs DrawRayDiagramAndImage, which classifies the candle's region, rebuilds
 * three point lists by raycasting against the lens collider, places arrows, pushes the points to
 * the renderers and updates the lens camera. The point lists, arrow count and vec_worldPos are
 * shared scratch state reused by every redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelmeLix;

public class GARNOVO101013_ImageFormationByConcaveLens : MonoBehaviour
{
	[SerializeField]
	private Transform				tr_cameraTarget;
	[SerializeField]
	private Transform				tr_cameraLocation;


	[Header("Candle")]
	[SerializeField]
	private Transform				tr_candleSetup;
	[SerializeField]
	private Camera					cam_candle;
	/// <summary>
	/// OnDrag clamps the candle between these corners, and GetRegionOfCandle also uses
	/// vec_minBoundForCandle.x as the edge of region 0.
	/// </summary>
	[SerializeField]
	private Vector3					vec_minBoundForCandle;
	[SerializeField]
	private Vector3					vec_maxBoundForCandle;
	/// <summary>
	/// SwitchTab applies these field of view values, but SetLensCameraOrthograhicSize replaces them
	/// whenever a redraw finds a valid region.
	/// </summary>
	[SerializeField]
	private float					fovForInfinity;
	[SerializeField]
	private float					fovForOther;

	[Header("Screen")]
	[SerializeField]
	private Transform				tr_screenSetup;
	/// <summary>
	/// These corners clamp screen drags, and vec_maxBoundForScreen.x is where the screen-side field
	/// of view reaches 150.
	/// </summary>
	[SerializeField]
	private Vector3					vec_minBoundForScreen;
	[SerializeField]
	private Vector3					vec_maxBoundForScreen;

	[Header("Lens")]
	[SerializeField]
	private Transform				tr_lensSetup;

	[Header("Ray diagrams")]
	[SerializeField]
	private GameObject				go_rayDiagrams;
	/// <summary>
	/// Ray raycasts hit only these layers, and a hit counts only if the collider's name matches the
	/// lens setup's name.
	/// </summary>
	[SerializeField]
	private LayerMask				lm_rayHitLayer;
	[SerializeField]
	private float					raycastMaxDistance;

	[Header("Configuration")]
	[SerializeField]
	private float                   focalLength;

	[Header("Indicators")]
	[SerializeField]
	private Transform				tr_indicatorsForFocalPoints;



	private ParameterData			parameterData;
	private string					str_all					= "all";

	private GameObject				go_candle;
	private Transform				tr_candleOrigin;
	private Transform				tr_candleAbove;
	private Transform				tr_candleBelow;
	private ParticleSystem			ps_flame;
	private ParticleSystem			ps_pointFlame;
	/// <summary>
	/// SwitchTab rebuilds these toggle names as "rayInTab" plus (currentTab + 1), so they must keep
	/// this pattern.
	/// </summary>
	private string					str_rayInTab1			= "rayInTab1";

	private string					str_atInfinity			= "atInfinity";
	private string					str_rayInTab2			= "rayInTab2";

	private string					str_between2F1AndF1		= "between2F1AndF1";
	private string					str_rayInTab3			= "rayInTab3";

	private BoxCollider				bc_candleSetup;
	/// <summary>
	/// Holds one preset candle position per tab, indexed by currentTab.
	/// </summary>
	private Vector3[]				vec_candlePositions;
	/// <summary>
	/// Holds the gap between the object and the pointer's world point, so the object keeps that gap
	/// while dragged.
	/// </summary>
	private Vector3					vec_dragOffsetForCandle;
	private Vector3					vec_candleOrigin;
	private Vector3					vec_candleBelow;
	private Vector3					vec_candleAbove;

	private UISignifiers			scr_uiSignifierCandle;
	private string					str_candle;



	private Transform		tr_screen;
	private Vector3			vec_dragOffsetForScreen;
	private string          str_screen;



	private Transform				tr_lensCamera;
	private Camera					cam_lens;
	private Vector3					vec_lensOrigin;
	private string					str_lens;

	private Vector3					vec_origin;
	private Vector3					vec_F1;
	private Vector3					vec_2F1;

	private LineRenderer			lr_ray1;
	private LineRenderer			lr_ray2;
	private LineRenderer			lr_ray3;
	/// <summary>
	/// There are six arrows, one per drawn ray segment; a redraw uses at most 2 + 2 + 2.
	/// </summary>
	private Transform[]				tr_arrows;



	private RaycastHit				hit;
	private Vector3					direction;

	private Vector3					lensOrigin;
	/// <summary>
	/// Counts the arrows shown by the last redraw, so ClearRays hides only those and
	/// PlaceArrowsOnLR knows the next free index.
	/// </summary>
	private short					numberOfArrowsUsed;
	private List<Vector3>			ls_points1				= new List<Vector3>();
	private List<Vector3>			ls_points2				= new List<Vector3>();
	private List<Vector3>			ls_points3				= new List<Vector3>();



	private Vector3					vec_screenPos;
	/// <summary>
	/// Drag handlers use this as scratch, and CandleSnapping reads and writes it.
	/// </summary>
	private Vector3					vec_worldPos;
	/// <summary>
	/// 0 means the candle is past the candle min bound, 1 means it is between there and the lens,
	/// and -1 means no rays are drawn.
	/// </summary>
	private short					regionOfCandle;
	/// <summary>
	/// Zero-based tab index: UI tabs 1 to 3 map to 0 to 2.
	/// </summary>
	private short					currentTab;





	/// <summary>
	/// Order matters: SwitchTab inside SetInitialParameters reads parameterData, which CreateUI
	/// fills.
	/// </summary>
	private void Start ()
	{
		GetReferences();
		CreateUI();
		SetInitialParameters();
		SubscribeEvents();
	}



	private void OnDestroy ()
	{
		UnsubscribeEvents();
	}



	private void GetReferences ()
	{
		// Relies on fixed child order: the lens camera is lens child 1, and candle children 0 to 5
		// are model, origin, above, below, flame and point flame.
		tr_lensCamera				= tr_lensSetup.GetChild(1);
		cam_lens					= tr_lensCamera.GetComponent<Camera>();
		go_candle					= tr_candleSetup.GetChild(0).gameObject;
		bc_candleSetup				= tr_candleSetup.GetComponent<BoxCollider>();
		tr_candleOrigin				= tr_candleSetup.GetChild(1);
		tr_candleAbove				= tr_candleSetup.GetChild(2);
		tr_candleBelow				= tr_candleSetup.GetChild(3);
		ps_flame					= tr_candleSetup.GetChild(4).GetComponent<ParticleSystem>();
		ps_pointFlame				= tr_candleSetup.GetChild(5).GetComponent<ParticleSystem>();
		scr_uiSignifierCandle		= tr_candleSetup.GetComponent<UISignifiers>();
		tr_screen					= tr_screenSetup.GetChild(0);
		lr_ray1						= go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
		lr_ray2						= go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
		lr_ray3						= go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();
		tr_arrows                   = new Transform[6];
		// Ray-diagram children 3 to 8 become arrows 0 to 5, after the three line renderers at 0 to
		// 2.
		for (int i = 3; i < 9; i ++)
		{
			tr_arrows[i - 3]		= go_rayDiagrams.transform.GetChild(i);
		}
	}



	private void CreateUI ()
	{
		// Each tab gets one toggle that starts off, so rays are hidden until the user turns them
		// on.
		UIManager.AddTab(str_all);

		UIManager.AddToggle(str_all, str_rayInTab1, false);

		UIManager.AddTab(str_atInfinity);

		UIManager.AddToggle(str_atInfinity, str_rayInTab2, false);

		UIManager.AddTab(str_between2F1AndF1);

		UIManager.AddToggle(str_between2F1AndF1, str_rayInTab3, false);

		parameterData				= UIManager.GetParameterData();
	}



	private void SetInitialParameters ()
	{
		str_candle					= tr_candleSetup.name;
		str_lens					= tr_lensSetup.name;
		str_screen					= tr_screenSetup.name;

		// Focal points must exist before the candle presets and indicators, which read them.
		SetFocalPoints();
		SetCandlePositionsForDifferentTabs();

		SetFocalPointIndicators();

		SwitchTab();
	}



	private void SetFocalPoints ()
	{
		// Worked example: a lens at x 0 with focalLength 5 gives F1 at -5 and 2F1 at -10, with y
		// and z matching the lens.
		vec_origin = vec_F1 = vec_2F1 = tr_lensSetup.position;
		vec_F1.x = vec_origin.x - focalLength;
		vec_2F1.x = vec_F1.x - focalLength;
	}



	private void SetCandlePositionsForDifferentTabs ()
	{
		Vector3 pos						= new Vector3(0, tr_candleSetup.position.y, tr_candleSetup.position.z);
		vec_candlePositions				= new Vector3[3];

		// Tabs 0 and 2 start midway between 2F1 and F1 (-7.5 in the example), and tab 1 starts 18
		// units before the lens. y and z keep the candle's current values.
		pos.x = (vec_2F1.x + vec_F1.x) / 2;
		vec_candlePositions[0]			= pos;
		vec_candlePositions[2]			= pos;

		pos.x							= vec_origin.x - 18;
		vec_candlePositions[1]			= pos;
	}



	private void SetFocalPointIndicators ()
	{
		// Copies the world x of the lens, F1 and 2F1 into each indicator's anchored x, keeping its
		// y.
		Vector3 pos						= tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;

		pos.x							= vec_origin.x;
		tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition			= pos;

		pos.x							= vec_F1.x;
		tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition			= pos;

		pos.x							= vec_2F1.x;
		tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition			= pos;
	}



	private void SubscribeEvents ()
	{
		UIManager.OnParametersChange	+= OnParameterChange;
		UIManager.OnTabChange			+= OnTabChange;

		InputManager.OnPrimaryInputDragStarted
										+= OnDragStart;
		InputManager.OnPrimaryInputDrag	+= OnDrag;

		CameraManager.OnCameraChange	+= OnCameraChange;
	}



	private void UnsubscribeEvents ()
	{
		UIManager.OnParametersChange	-= OnParameterChange;
		UIManager.OnTabChange			-= OnTabChange;

		InputManager.OnPrimaryInputDragStarted
										-= OnDragStart;
		InputManager.OnPrimaryInputDrag	-= OnDrag;

		CameraManager.OnCameraChange	-= OnCameraChange;
	}



	private void OnParameterChange (string _parameter)
	{
		// Any toggle change shows or hides the whole ray diagram according to that toggle.
		go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
	}



	private void OnTabChange (int _prevTab, int _currentTab)
	{
		// Tab 4 leaves the candle, rays and camera as they are.
		if (_currentTab == 4)
		{
			return;
		}

		currentTab						= (short) (_currentTab - 1);

		CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, false);
		// SwitchTab runs 0.1 seconds after the camera transition starts; Invoke finds it by name,
		// so renaming the method breaks this.
		Invoke("SwitchTab", 0.1f);
    }



	private void SwitchTab ()
	{
		string toggle					= "rayInTab" + (currentTab + 1).ToString();
		go_rayDiagrams.SetActive(parameterData.toggle[ toggle ].isOn);

		// The candle snaps to the tab's preset before the region is computed.
		tr_candleSetup.position			= vec_candlePositions[currentTab];

		// Tab 0 shows a draggable candle, tab 1 hides it and shows a point flame, and other tabs
		// show a candle that cannot be dragged because its box collider is off.
		switch (currentTab)
		{
			case 0:
				go_candle.SetActive(true);
				bc_candleSetup.enabled	= true;
				ps_flame.Play(true);
				ps_pointFlame.Stop(true);
				cam_lens.fieldOfView	= fovForOther;
				break;

			case 1:
				go_candle.SetActive(false);
				bc_candleSetup.enabled	= false;
				ps_flame.Stop(true);
				ps_pointFlame.Play(true);
				cam_lens.fieldOfView	= fovForInfinity;
				break;

			default:
				go_candle.SetActive(true);
				bc_candleSetup.enabled	= false;
				ps_flame.Play(true);
				ps_pointFlame.Stop(true);
				cam_lens.fieldOfView	= fovForOther;
				break;
		}

		// The drag signifier is on only in tab 0, the tab where the candle's collider is enabled.
		scr_uiSignifierCandle.enabled	= (currentTab == 0);
		DrawRayDiagramAndImage();
		Invoke("ShowTip", 1);
	}



	private void ShowTip ()
	{
		UIManager.ShowTip(1);
	}



	private void OnDragStart (PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
		{
			return;
		}

		// Objects are recognised by GameObject name, so the candle and screen setups need distinct
		// names.
		if (_pointerData.pressingObject.name == str_candle)
		{
			vec_screenPos				= _pointerData.screenPosition;
			vec_worldPos				= CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
			vec_screenPos.z				= vec_worldPos.z;
			// Uses the object's own screen depth, so ScreenToWorldPoint returns a point on the
			// object's plane.
			vec_dragOffsetForCandle		= tr_candleSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
		}

		else if (_pointerData.pressingObject.name == str_screen)
		{
			vec_screenPos				= _pointerData.screenPosition;
			vec_worldPos				= CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
			vec_screenPos.z				= vec_worldPos.z;
			vec_dragOffsetForScreen		= tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
		}

	}



	private void OnDrag (PointerData _pointerData)
	{
		if (_pointerData.pressingObject == null)
		{
			return;
		}

		if (_pointerData.pressingObject.name == str_candle)
		{
			vec_screenPos				= _pointerData.screenPosition;
			vec_worldPos				= CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
			vec_screenPos.z				= vec_worldPos.z;
			vec_worldPos				= vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
			// The clamp runs after adding the offset, so the stored position never leaves the
			// bounds.
			vec_worldPos				= Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForCandle, vec_maxBoundForCandle);
			tr_candleSetup.position		= vec_worldPos;

			DrawRayDiagramAndImage();
		}

		else if (_pointerData.pressingObject.name == str_screen)
		{
			vec_screenPos				= _pointerData.screenPosition;
			vec_worldPos				= CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
			vec_screenPos.z				= vec_worldPos.z;
			vec_worldPos				= vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
			vec_worldPos				= Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForScreen, vec_maxBoundForScreen);
			tr_screenSetup.position		= vec_worldPos;

			WhenScreenMoves();
		}
	}



	private bool CandleSnapping (Vector3 _snapPos)
	{
		// The bounds are strict: with a snap x of 5, 5.05 snaps and returns true, but 5.1 returns
		// false.
		if (vec_worldPos.x > _snapPos.x - 0.1f && vec_worldPos.x < _snapPos.x + 0.1f)
		{
			vec_worldPos.x = _snapPos.x;
			return true;
		}

		return false;
	}



	private void DrawRayDiagramAndImage ()
	{
		vec_candleOrigin				= tr_candleOrigin.position;
		vec_candleAbove					= tr_candleAbove.position;
		vec_candleBelow					= tr_candleBelow.position;
		vec_lensOrigin					= tr_lensSetup.position;

		ClearRays();

		regionOfCandle					= GetRegionOfCandle();
		// On -1 the renderers and arrows stay cleared and the lens camera is not updated.
		if (regionOfCandle == -1)
		{
			return;
		}

		DrawRays();
		WhenCandleMoves();
    }



	private void WhenScreenMoves ()
	{
		OnCameraChange();
	}



	private void ClearRays ()
	{
		lr_ray1.positionCount			= 0;
		ls_points1.Clear();

		lr_ray2.positionCount			= 0;
		ls_points2.Clear();

		lr_ray3.positionCount			= 0;
		ls_points3.Clear();

		// Only arrows from the last redraw are hidden, so numberOfArrowsUsed must be accurate.
		for (int i = 0; i < numberOfArrowsUsed; i ++)
		{
			tr_arrows[i].gameObject.SetActive(false);
		}
		numberOfArrowsUsed				= 0;
	}



	private short GetRegionOfCandle ()
	{
		Vector3 pos						= tr_candleSetup.position;
		Vector3 pos2					= tr_screenSetup.position;
		

		// Example with min bound x -15 and lens x 0: a candle at -18 is region 0, at -7.5 region
		// 1, and at 2 region -1.
		if (pos.x < vec_minBoundForCandle.x + 0)
		{
			return 0;
		}

		if (pos.x < vec_origin.x + 0)
		{
			return 1;
		}

		return -1;
	}



	private void DrawRays ()
	{
		ClearRays();
		GetLineRendererPoints();

		DefaultLine();

		// Arrows go on ls_points1 while it still starts at the lens, adding two arrows; the first
		// point is then dropped so the line runs from lens x+10 to x-18.
		PlaceArrowsOnLR(ls_points1);
		PlaceArrowsOnLR(ls_points2);
		PlaceArrowsOnLR(ls_points3);

		ls_points1.RemoveAt(0);
		lr_ray1.positionCount			= ls_points1.Count;
		lr_ray1.SetPositions(ls_points1.ToArray());

		lr_ray2.positionCount			= ls_points2.Count;
		lr_ray2.SetPositions(ls_points2.ToArray());

		lr_ray3.positionCount			= ls_points3.Count;
		lr_ray3.SetPositions(ls_points3.ToArray());
	}



	private void GetLineRendererPoints ()
	{
		switch (regionOfCandle)
		{
			case 0:
				AtInfinity();
				break;

			case 1:
				Between2F1AndF1();
				break;
		}
	}



	private void DefaultLine ()
	{
		ls_points1.Add(vec_origin);													// This is lens.
		ls_points1.Add(vec_origin + new Vector3(10, 0, 0));
		ls_points1.Add(vec_origin - new Vector3(18, 0, 0));
	}



	private void AtInfinity ()
	{
		ls_points2.Add(vec_candleBelow);											// Candle to lens.
		direction						= tr_candleSetup.right;
		// If the raycast misses or hits another collider, the list keeps one point, which draws
		// nothing and places no arrow.
		if(Physics.Raycast(ls_points2[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
		{
			ls_points2.Add(hit.point);
			// After the lens, the ray heads away from F1, as a parallel ray leaving a diverging
			// lens does. The vector is not normalised, so the tail is 4 times the F1-to-hit
			// distance. Example: F1 (-5,0,0), hit (0,1,0) ends at (20,5,0).
			direction					= ls_points2[1] - vec_F1;
			ls_points2.Add(ls_points2[1] + direction * 4);
		}

		ls_points3.Add(vec_candleAbove);											// Candle to lens.
		direction						= tr_candleSetup.right;
		if(Physics.Raycast(ls_points3[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
		{
			ls_points3.Add(hit.point);
			direction					= ls_points3[1] - vec_F1;
			ls_points3.Add(ls_points3[1] + direction * 4);
		}
	}



	private void Between2F1AndF1 ()
	{
		ls_points2.Add(vec_candleAbove);											// Candle to lens.
		direction						= tr_candleSetup.right;
		if(Physics.Raycast(ls_points2[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
		{
			ls_points2.Add(hit.point);
			direction					= ls_points2[1] - vec_F1;
			ls_points2.Add(ls_points2[1] + direction * 14);
		}

		ls_points3.Add(vec_candleAbove);
		// This ray aims at the lens centre and keeps going straight, so only two points are stored
		// and it gets one arrow.
		direction						= vec_origin - ls_points3[0];
		if(Physics.Raycast(ls_points3[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
		{
			// direction is unnormalised, so the tail is 14 times the candle-to-centre vector
			// beyond the hit.
			ls_points3.Add(hit.point + direction * 14);
		}
	}



	private void PlaceArrowsOnLR (List<Vector3> _ls)
	{
		Vector3 pointWhereToPlaceArrow;
		Vector3 point1, point2;
		float angle;
		Quaternion quaternion;
		int count						= _ls.Count;
		for (int i = 0; i < count - 1; i ++)
		{
			point1						= _ls[i];
			point2						= _ls[i + 1];

			// Puts each arrow 20% of the way along its segment, from point1 toward point2.
			pointWhereToPlaceArrow		= Vector3.Lerp(point1, point2, 0.2f);									// Where 20% of path is completed.

			// Passes point1 as the vertex and a point one unit along +x, giving the segment's
			// signed angle from +x.
			angle						= GetAngle(point1, point1 + new Vector3(1F, 0F, 0F), point2);

			quaternion					= Quaternion.AngleAxis(angle, tr_candleSetup.forward);

			// Indexes past five would overflow tr_arrows, so this relies on the fixed limit of
			// three lists with at most three points each.
			tr_arrows[numberOfArrowsUsed].position
										= pointWhereToPlaceArrow;
			tr_arrows[numberOfArrowsUsed].rotation
										= quaternion;
			tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);

			numberOfArrowsUsed ++;
		}
	}



	private float GetAngle (Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
	{
		// Vector3.Angle is unsigned (0 to 180). Example: vertex (0,0,0), reference (1,0,0), point2
		// (1,1,0) compares (-1,0,0) with (-1,-1,0) and gives 45.
		float angle						= Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);

		// A downward segment gets a negative angle, so arrows can point down as well as up.
		if (_point2.y < _point1.y)
		{
			return -angle;
		}

		return angle;
	}



	private void WhenCandleMoves ()
	{
		OnCameraChange();

		if (regionOfCandle == -1)
		{
			return;
		}
	}



	private void OnCameraChange ()
	{
		UpdateLensCamera();
	}



	private void UpdateLensCamera ()
	{
		// The lens camera copies the main camera's rotation so both look from the same angle.
		tr_lensCamera.rotation			= CameraManager.tr_mainCamera.rotation;
		SetLensCameraOrthograhicSize();
	}



	private void SetLensCameraOrthograhicSize ()
	{
		float t;

		// Yaw from just above 0 up to 180 uses the screen's position. Yaw 0 and above 180 use the
		// candle's position.
		if (tr_lensCamera.eulerAngles.y > 0 && tr_lensCamera.eulerAngles.y <= 180)
		{
			// Example: lens x 0 and max screen x 20 with the screen at 10 gives t 0.5 and a field
			// of view of 160. The max bound x must differ from the lens x.
			t							= (tr_screenSetup.position.x - vec_origin.x) / (vec_maxBoundForScreen.x - vec_origin.x);
		}

		else
		{
			// Example: with 2F1 at -10, a candle at -7.5 gives t 0.75 and 155. A candle at -18
			// gives t 1.8, which Lerp clamps to 150. focalLength must be nonzero.
			t							= (vec_origin.x - tr_candleOrigin.position.x) / (vec_origin.x - vec_2F1.x);
		}

		cam_lens.fieldOfView			= Mathf.Lerp(170f, 150f, t);
	}


}
