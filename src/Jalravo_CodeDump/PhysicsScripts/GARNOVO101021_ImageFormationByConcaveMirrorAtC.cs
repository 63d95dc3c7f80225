/*
 * Simulates image formation by a concave mirror: the candle and screen are dragged along the
 * principal axis, and the class redraws the light rays, puts direction arrows on them, finds the
 * image where two reflected rays cross, and sets a candle camera's size and blur and the screen's
 * colour from how far the screen is from that image. Start caches child references, registers two
 * tabs with toggles, derives P, F and C from the mirror position and focal length, then subscribes
 * to input, tab, parameter and camera events. Each candle move runs DrawRayDiagramAndImage, which
 * classifies the candle's region, builds and draws the ray point lists, computes the image, then
 * runs the same screen update that screen drags use. Candle and screen positions are remembered
 * per tab in two-element arrays indexed by currentTab.
 */
using UnityEngine;

using PelmeLix;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;

public class GARNOVO101021_ImageFormationByConcaveMirrorAtC : MonoBehaviour
{
    /// <summary>
    /// Passed to CameraManager.ChangeCameraWindow on every tab change as the camera's location and
    /// its target.
    /// </summary>
    [SerializeField] Transform tr_cameraTarget, tr_cameraLocation;

    [Header ("Candle")]
    [SerializeField] Transform tr_candleCamera;
    [SerializeField] Transform tr_candleSetup;
    /// <summary>
    /// Clamp range for a dragged candle. The minimum's y and z also fix the preset candle
    /// positions, and its x is the far edge used for region 0 and for the size and field-of-view
    /// interpolations.
    /// </summary>
    [SerializeField] Vector3 vec_minimumBoundOfCandle, vec_maximumBoundOfCandle;
    /// <summary>
    /// Candle camera sizes interpolated between as the candle moves from the minimum bound's x
    /// (diminished) to F (enlarged).
    /// </summary>
    [SerializeField] float orthographicSizeForDimishedImage;
    [SerializeField] float orthographicSizeForEnlargedImage;

    [Header ("Screen")]
    [SerializeField] Transform tr_screenSetup;
    /// <summary>
    /// Clamp range for a dragged screen; unlike the candle, the screen is not snapped to F or C.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundOfScreen, vec_maxBoundOfScreen;

    [Header ("Mirror")]
    [SerializeField] Transform tr_mirrorSetup;

    [Header ("Ray diagram")]
    [SerializeField] GameObject go_rayDiagrams;
    /// <summary>
    /// Raycasts use this mask and distance, and a hit counts as the mirror only when the collider's
    /// name equals str_mirror.
    /// </summary>
    [SerializeField] LayerMask lm_rayHitLayer;
    [SerializeField] float raycastMaxDistance;

    [Header ("Indicators")]
    [SerializeField] Transform tr_indicatorsForFocalPoints;
    [SerializeField] Transform tr_indicatorForImagePosition;

    [Space (20)]
    [SerializeField] float focalLength;

    //refernces
    PelmeLix.ParameterData parameterData;

    //mirrors
    Camera cam_mirrorForCandle;
    /// <summary>
    /// Names of the three setups, compared with raycast collider names and with the name of the
    /// pressed object in the drag handlers.
    /// </summary>
    string str_mirror;

    //candle
    Camera cam_candle;
    BlurOptimized blur_camera;
    Transform tr_candleOrigin, tr_candleBelow;
    ParticleSystem ps_flame;
    GameObject go_candle;
    Vector3 candleOrigin, candleOriginBelow, mirrorOrigin;
    Vector3 vec_dragOffsetForCandle;
    Vector3[] vec_candlePositions;
    BoxCollider bc_candle;
    string str_candle;
    /// <summary>
    /// Tab and toggle keys. SwitchTab rebuilds the toggle key as "rayInTab" + (currentTab + 1), so
    /// the toggle names must keep that pattern.
    /// </summary>
    string str_atC = "atC";
    string str_rayInTab1 = "rayInTab1";

    /// <summary>
    /// Last candle position per tab, indexed by currentTab (0 or 1); a zero vector means nothing
    /// has been saved for that tab yet.
    /// </summary>
    Vector3[] vec_candlePositionsInTabs = new Vector3[]{ new Vector3 (0, 0, 0),
    new Vector3 (0, 0, 0) };

    /// <summary>
    /// Region code from GetRegionOfCandle, -1 to 5; it selects both the ray builder and the image
    /// rule.
    /// </summary>
    short regionOfCandle;

    //screen
    Transform tr_screen;
    MeshRenderer mr_screenBoard;
    Vector3 vec_dragOffsetForScreen;
    Color32 col_screenBoardDefault;
    Color32 col_screenStandInCorrectPosition;
    string str_screen;

    string str_custom = "all";
    string str_rayInTab2 = "rayInTab2";

    /// <summary>
    /// Sentinel compared against the saved per-tab positions in SwitchTab.
    /// </summary>
    Vector3 vec_zero = new Vector3 (0, 0, 0);

    /// <summary>
    /// Last screen position per tab, saved by WhenScreenMoves; zero means not saved, as for the
    /// candle array.
    /// </summary>
    Vector3[] vec_screenPositionsInTabs = new Vector3[]{ new Vector3 (0, 0, 0),
    new Vector3 (0, 0, 0) };

    /// <summary>
    /// World positions of pole, focus and centre of curvature; they share the mirror's y and z and
    /// differ only in x.
    /// </summary>
    Vector3 P, Focus, C;
    Vector3 vec_screenPos, vec_worldPos, vec_imagePosition;

    //ray diagrams
    short currentTab;
    /// <summary>
    /// Drawn lines for the three rays; each is refilled from the matching point list below on every
    /// redraw.
    /// </summary>
    LineRenderer lr_rayThroughPrincipleAxis, lr_rayParallel, lr_rayThroughC;
    Transform[] tr_arrows;
    /// <summary>
    /// Scratch values shared by all ray builders; each raycast overwrites them, so they are only
    /// meaningful inside the method that last set them.
    /// </summary>
    RaycastHit hit;
    Vector3 direction;
    /// <summary>
    /// Arrows enabled since the last ClearRays, which is also the next free index into tr_arrows.
    /// </summary>
    short numberOfArrowsUsed;

    /// <summary>
    /// Point lists rebuilt on every redraw and copied into the line renderers in DrawRays.
    /// </summary>
    List<Vector3> ls_pointsForRayThroughPrincipleAxis = new List<Vector3>();
    List<Vector3> ls_pointsForParallelRay = new List<Vector3>();
    List<Vector3> ls_pointsForRayThroughC = new List<Vector3>();

    /// <summary>
    /// GetReferences must run first because every later step uses the cached components, and
    /// CreateUI must precede SetInitialParameters because SwitchTab reads toggles from
    /// parameterData.
    /// </summary>
    private void Start ()
    {
        GetReferences ();//one time references
        CreateUI ();
        SetInitialParameters (); //initial settings
        SubscribeEvents ();
    }

    /// <summary>
    /// The events belong to static manager types, so removing the handlers stops them calling into
    /// a destroyed component.
    /// </summary>
    private void OnDestroy ()
    {
        UnsubscribeEvents ();
    }

    /***********************************base functions*************************************/
    void GetReferences ()
    {
        // Lookups rely on hierarchy order: mirror child 1 holds the camera; candle children 0–3
        // are body, origin, lower point and flame; screen child 0 moves vertically and child 2's
        // child 0 is the board; ray diagram children 0–2 are lines and 3–8 arrows.
        cam_mirrorForCandle = tr_mirrorSetup.GetChild (1).GetComponent<Camera> ();

        cam_candle = tr_candleCamera.GetComponent<Camera> ();
        blur_camera = tr_candleCamera.GetComponent<BlurOptimized> ();
        go_candle = tr_candleSetup.GetChild (0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild (1);
        tr_candleBelow = tr_candleSetup.GetChild (2);
        bc_candle = tr_candleSetup.GetComponent<BoxCollider> ();
        ps_flame = tr_candleSetup.GetChild (3).GetComponent<ParticleSystem> ();

        tr_screen = tr_screenSetup.GetChild (0);
        mr_screenBoard = tr_screenSetup.GetChild (2).GetChild (0).GetComponent<MeshRenderer> (); //screen board

        lr_rayThroughPrincipleAxis = go_rayDiagrams.transform.GetChild (0).GetComponent<LineRenderer> ();
        lr_rayParallel = go_rayDiagrams.transform.GetChild (1).GetComponent<LineRenderer> ();
        lr_rayThroughC = go_rayDiagrams.transform.GetChild (2).GetComponent<LineRenderer> ();

        // Six arrows cover the most DrawRays can place: two on the principal-axis list and at most
        // two on each of the other rays.
        tr_arrows = new Transform[6];
        for (int i = 3; i < 9; i++)
            tr_arrows[i - 3] = (go_rayDiagrams.transform.GetChild (i));
    }

    void CreateUI ()
    {
        PelmeLix.UIManager.AddTab (str_atC);
        PelmeLix.UIManager.AddToggle (str_atC, str_rayInTab1, false);

        PelmeLix.UIManager.AddTab (str_custom);
        PelmeLix.UIManager.AddToggle (str_custom, str_rayInTab2, false);

        // Fetched after the toggles are added so both tab toggles exist in the returned data.
        parameterData = PelmeLix.UIManager.GetParameterData ();
    }

    void SetInitialParameters ()
    {
        str_mirror = tr_mirrorSetup.name;
        str_candle = tr_candleSetup.name;
        str_screen = tr_screenSetup.name;
        // Stored once so CheckWheatherScreenEnteredImageArea can restore the board's colour after
        // turning it green.
        col_screenBoardDefault = (Color32) mr_screenBoard.material.color;
        col_screenStandInCorrectPosition = new Color32 (0, 255, 0, 255);
        // SetFocalPoints goes first since the bounds and indicators use P, F and C; SwitchTab runs
        // last with currentTab still 0, placing the candle at its tab 0 preset and drawing.
        SetFocalPoints ();
        SetBoundsForCandle ();
        SetFocalPointIndicators ();
        SwitchTab ();
    }

    /// <summary>
    /// get focus and centre of curvature world position
    /// </summary>
    void SetFocalPoints ()
    {
        // Vector3 is a struct, so the chained assignment gives three independent copies. Example:
        // P.x = 0 and focalLength = 2 give Focus.x = -2 and C.x = -4.
        Focus = C = P = tr_mirrorSetup.position;
        Focus.x = P.x - focalLength;
        C.x = Focus.x - focalLength;
    }

    void SetBoundsForCandle ()
    {
        float y = vec_minimumBoundOfCandle.y;
        float z = vec_minimumBoundOfCandle.z;

        // Tab 0 presets the candle exactly at C and tab 1 two units beyond it; with C.x = -4 these
        // are x = -4 and x = -6.
        Vector3 vec_2 = new Vector3 (C.x - 2, y, z);
        Vector3 vec_3 = new Vector3 (C.x, y, z);

        vec_candlePositions = new Vector3[2];
        vec_candlePositions[0] = vec_3;
        vec_candlePositions[1] = vec_2;
    }

    void SetFocalPointIndicators ()
    {
        // Only x is replaced, so children 1 and 2 reuse child 0's anchored y; world x values are
        // written directly as anchored UI positions.
        Vector3 newPos = tr_indicatorsForFocalPoints.GetChild (0).GetComponent<RectTransform> ().anchoredPosition;
        newPos.x = P.x;
        tr_indicatorsForFocalPoints.GetChild (0).GetComponent<RectTransform> ().anchoredPosition = newPos;

        newPos.x = Focus.x;
        tr_indicatorsForFocalPoints.GetChild (1).GetComponent<RectTransform> ().anchoredPosition = newPos;

        newPos.x = C.x;
        tr_indicatorsForFocalPoints.GetChild (2).GetComponent<RectTransform> ().anchoredPosition = newPos;
    }

    void SubscribeEvents ()
    {
        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
        CameraManager.OnCameraChange += OnCameraChange;
    }

    void UnsubscribeEvents ()
    {
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
        CameraManager.OnCameraChange -= OnCameraChange;
    }

    #region input

    /// <summary>
    /// Tab numbers 1 and 2 map to indices 0 and 1; tab 3 returns before currentTab or the camera
    /// change.
    /// </summary>
    private void OnTabChange (int _prevTab, int _currentTab)
    {
        int val = _currentTab - 1;
        if (_currentTab == 3)
            return;

        currentTab = (short) val;
        CameraManager.ChangeCameraWindow (tr_cameraLocation, tr_cameraTarget, 0.5f, true);

        // SwitchTab runs 0.1 s later through Invoke by method name, so renaming it breaks this
        // call.
        Invoke ("SwitchTab", 0.1f);
    }

    void SwitchTab ()
    {
        string str = "rayInTab" + (currentTab + 1);
        go_rayDiagrams.SetActive (parameterData.toggle[str].isOn);

        // A saved screen position is restored only if one exists; a candle without a saved
        // position falls back to its preset.
        if (vec_screenPositionsInTabs[currentTab] != vec_zero)
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];

        if (vec_candlePositionsInTabs[currentTab] != vec_zero)
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        else
            tr_candleSetup.position = vec_candlePositions[currentTab];

        // Tab 0 turns the candle's box collider off and tab 1 turns it on.
        switch (currentTab) {
            case 0:
                bc_candle.enabled = false;
                break;
            case 1:
                bc_candle.enabled = true;
                break;
        }

        // Redrawing also writes the candle position back into the per-tab array.
        DrawRayDiagramAndImage ();
    }

    void OnParameterChange (string _parameter)
    {
        // Any parameter name is looked up as a toggle, and the whole ray diagram object follows
        // that toggle's state.
        go_rayDiagrams.SetActive (parameterData.toggle[_parameter].isOn);
    }

    /// <summary>
    /// The offset between the object and the pointer's world point, taken at the object's screen
    /// depth, keeps the grab point fixed. Example: candle at x = -6 and pointer mapping to -5.8
    /// give an offset of -0.2, which OnDrag adds back.
    /// </summary>
    void OnDragStart (PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
            return;

        if (_pointerData.pressingObject.name == str_candle) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint (tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForCandle = tr_candleSetup.position - CameraManager.mainCamera.ScreenToWorldPoint (vec_screenPos);
        } else if (_pointerData.pressingObject.name == str_screen) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint (tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForScreen = tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint (vec_screenPos);
        }
    }

    void OnDrag (PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
            return;

        if (_pointerData.pressingObject.name == str_candle) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint (tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint (vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp (vec_worldPos, vec_minimumBoundOfCandle, vec_maximumBoundOfCandle);
            // Snaps within 0.1 of C (tested first) or F. GetRegionOfCandle finds regions 2 and 4
            // only by exact equality, so without snapping they are practically unreachable.
            // Example: C.x = -4 and a drag to -3.93 become -4.
            if (vec_worldPos.x > C.x - 0.1f && vec_worldPos.x < C.x + 0.1f)
                vec_worldPos.x = C.x;
            else if (vec_worldPos.x > Focus.x - 0.1f && vec_worldPos.x < Focus.x + 0.1f)
                vec_worldPos.x = Focus.x;
            tr_candleSetup.position = vec_worldPos;

            DrawRayDiagramAndImage ();
        } else if (_pointerData.pressingObject.name == str_screen) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint (tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint (vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp (vec_worldPos, vec_minBoundOfScreen, vec_maxBoundOfScreen);
            tr_screenSetup.position = vec_worldPos;

            // The screen update uses the image position and region from the last candle redraw.
            WhenScreenMoves ();
        }
    }

    #endregion

    ///***********************************candle and its functions************************************///
    void DrawRayDiagramAndImage ()
    {
        // Rays are cleared before the region check, so a candle at or past P leaves nothing drawn,
        // and the early return keeps the previous image and screen state.
        vec_candlePositionsInTabs[currentTab] = tr_candleSetup.position;
        candleOrigin = tr_candleOrigin.position;
        candleOriginBelow = tr_candleBelow.position;
        mirrorOrigin = tr_mirrorSetup.position;
        ClearRays ();
        regionOfCandle = GetRegionOfCandle ();

        if (regionOfCandle == -1)
            return;

        DrawRays ();
        DrawImageWhenCandleMoves ();
        WhenScreenMoves ();
    }

    /// <summary>
    /// Only the arrows enabled last time are hidden; the counter then resets so PlaceArrowsOnLR
    /// refills from index 0.
    /// </summary>
    void ClearRays ()
    {
        lr_rayThroughPrincipleAxis.positionCount = 0;
        ls_pointsForRayThroughPrincipleAxis.Clear ();
        lr_rayParallel.positionCount = 0;
        ls_pointsForParallelRay.Clear ();
        lr_rayThroughC.positionCount = 0;
        ls_pointsForRayThroughC.Clear ();

        for (int i = 0; i < numberOfArrowsUsed; i++)
            tr_arrows[i].gameObject.SetActive (false);
        numberOfArrowsUsed = 0;
    }

    /// <summary>
    /// With C.x = -4, F.x = -2, P.x = 0: x = -5 gives 1, -3 gives 3, -1 gives 5, and x &gt;= 0
    /// gives -1. Region 0 applies only below the minimum bound's x.
    /// </summary>
    short GetRegionOfCandle ()
    {
        Vector3 candlePos = tr_candleSetup.position;

        if (candlePos.x < vec_minimumBoundOfCandle.x)
            return 0;
        if (candlePos.x < C.x)
            return 1;
        if (candlePos.x == C.x)
            return 2;
        if (candlePos.x > C.x && candlePos.x < Focus.x)
            return 3;
        if (candlePos.x == Focus.x)
            return 4;
        if (candlePos.x < P.x)
            return 5;

        return -1;
    }

    /// <summary>
    /// Arrows are placed from the full lists before any trimming, so the candle-to-mirror segment
    /// of the principal-axis ray gets an arrow even though its first point is then dropped from the
    /// drawn line.
    /// </summary>
    void DrawRays ()
    {
        GetLineRendererPoints ();
        DrawPrincipleAxisRay ();

        PlaceArrowsOnLR (ls_pointsForRayThroughPrincipleAxis);
        PlaceArrowsOnLR (ls_pointsForParallelRay);
        PlaceArrowsOnLR (ls_pointsForRayThroughC);

        ls_pointsForRayThroughPrincipleAxis.RemoveAt (0);

        lr_rayThroughPrincipleAxis.positionCount = ls_pointsForRayThroughPrincipleAxis.Count;
        lr_rayThroughPrincipleAxis.SetPositions (ls_pointsForRayThroughPrincipleAxis.ToArray ());

        lr_rayParallel.positionCount = ls_pointsForParallelRay.Count;
        lr_rayParallel.SetPositions (ls_pointsForParallelRay.ToArray ());

        // A ray through C reflects back along itself. If its last point is C, the reflected
        // segment is dropped; if the reflected direction points back to the start (normalized dot
        // ≈ 1), the start is dropped instead, so the overlap is drawn once.
        if (ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] == C)
            ls_pointsForRayThroughC.RemoveAt (ls_pointsForRayThroughC.Count - 1);
        else if (Mathf.Approximately (
            Vector3.Dot (
                (ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] - ls_pointsForRayThroughC[1]).normalized,
                (ls_pointsForRayThroughC[0] - ls_pointsForRayThroughC[1]).normalized), 1)) {
            ls_pointsForRayThroughC.RemoveAt (0);
        }
        lr_rayThroughC.positionCount = ls_pointsForRayThroughC.Count;
        lr_rayThroughC.SetPositions (ls_pointsForRayThroughC.ToArray ());
    }

    /// <summary>
    /// Fills the parallel and through-C lists for the current region; region -1 never gets here
    /// because DrawRayDiagramAndImage returns first.
    /// </summary>
    void GetLineRendererPoints ()
    {
        switch (regionOfCandle) {
            case 0:
                AtInfinity ();
                break;
            case 1:
                BeyondC ();
                break;
            case 2:
                AtC ();
                break;
            case 3:
                BetweenCF ();
                break;
            case 4:
                AtF ();
                break;
            case 5:
                BetweenPF ();
                break;
        }
    }

    /// <summary>
    /// The axis ray runs from the candle origin to the mirror, then back to a fixed x of -35 at the
    /// candle's height.
    /// </summary>
    void DrawPrincipleAxisRay ()
    {
        ls_pointsForRayThroughPrincipleAxis.Add (candleOrigin);
        ls_pointsForRayThroughPrincipleAxis.Add (mirrorOrigin);
        ls_pointsForRayThroughPrincipleAxis.Add (new Vector3 (-35, candleOrigin.y, candleOrigin.z));
    }

    /// <summary>
    /// Both rays travel parallel to the axis and reflect through F, the reflected end at twice the
    /// hit-to-F distance. Example: hit (0, 1.5) with F (-2, 0) ends at (-4, -1.5).
    /// </summary>
    void AtInfinity ()
    {
        ls_pointsForParallelRay.Add (candleOriginBelow);

        direction = tr_candleSetup.right;
        if (Physics.Raycast (ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add (hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add (ls_pointsForParallelRay[1] + direction * 2);
        }

        // Starts the second ray at the lower point reflected about the candle origin: origin y 1
        // and lower point y 0.5 give a start at y 1.5.
        ls_pointsForRayThroughC.Add (candleOrigin + (candleOrigin - candleOriginBelow));

        direction = tr_candleSetup.right;
        if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForRayThroughC.Add (hit.point);
            direction = Focus - ls_pointsForRayThroughC[1];
            ls_pointsForRayThroughC.Add (ls_pointsForRayThroughC[1] + direction * 2);
        }
    }

    /// <summary>
    /// The parallel ray reflects through F and is extended to twenty times the hit-to-F vector. The
    /// second ray aims at C and returns to C; if that raycast hits nothing, a ray aimed at F is
    /// used instead and reflects parallel to the axis for 35 units.
    /// </summary>
    void BeyondC ()
    {
        ls_pointsForParallelRay.Add (candleOriginBelow);

        direction = tr_candleSetup.right;
        if (Physics.Raycast (ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add (hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add (ls_pointsForParallelRay[1] + direction * 20);
        }

        ls_pointsForRayThroughC.Add (candleOriginBelow);
        direction = C - ls_pointsForRayThroughC[0];
        if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add (hit.point);
                ls_pointsForRayThroughC.Add (C);
            }
        } else {
            direction = Focus - ls_pointsForRayThroughC[0];
            if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
                hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add (hit.point);
                direction = -tr_mirrorSetup.right;
                ls_pointsForRayThroughC.Add (ls_pointsForRayThroughC[1] + direction * 35);
            }
        }
    }

    /// <summary>
    /// A ray aimed at F reflects parallel to the axis back to the candle's x, keeping the hit
    /// point's y. The parallel ray, after the mirror, goes to that same point, so both rays meet
    /// there.
    /// </summary>
    void AtC ()
    {
        ls_pointsForRayThroughC.Add (candleOriginBelow);
        direction = Focus - ls_pointsForRayThroughC[0];

        if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForRayThroughC.Add (hit.point);
            direction = ls_pointsForRayThroughC[1];
            direction.x = candleOrigin.x;
            ls_pointsForRayThroughC.Add (direction);
        }

        ls_pointsForParallelRay.Add (candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast (ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add (hit.point);
            // Index 2 exists only if the first raycast hit the mirror.
            ls_pointsForParallelRay.Add (ls_pointsForRayThroughC[2]);
        }

        //extending last ppoints of light rays
        direction = ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 1] - ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 2];
        // Adding ten times the segment makes the last segment eleven times as long while keeping
        // its line. Example: previous x 0 and last x -4 give a new last x of -44. The intersection
        // later computed from these lines is unchanged.
        ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 1] += direction * 10f;

        direction = ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] - ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 2];
        ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] += direction * 10f;
    }

    /// <summary>
    /// Parallel ray as in BeyondC. The second ray leaves the lower point along the line from C
    /// through it, so it strikes the mirror as if coming from C and is sent back the opposite way
    /// for 25 units; the F-aimed fallback matches BeyondC.
    /// </summary>
    void BetweenCF ()
    {
        ls_pointsForParallelRay.Add (candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast (ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add (hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add (ls_pointsForParallelRay[1] + direction * 20);
        }

        ls_pointsForRayThroughC.Add (candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add (hit.point);
                direction = -direction;
                ls_pointsForRayThroughC.Add (ls_pointsForRayThroughC[1] + direction * 25);
            }
        } else {
            direction = Focus - ls_pointsForRayThroughC[0];
            if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
                hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add (hit.point);
                direction = -tr_mirrorSetup.right;
                ls_pointsForRayThroughC.Add (ls_pointsForRayThroughC[1] + direction * 35);
            }
        }
    }

    /// <summary>
    /// Parallel ray as in BetweenCF, and the ray from C is sent back for 24 units. This builder has
    /// no fallback when the C-line raycast misses.
    /// </summary>
    void AtF ()
    {
        ls_pointsForParallelRay.Add (candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast (ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add (hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add (ls_pointsForParallelRay[1] + direction * 20);
        }

        ls_pointsForRayThroughC.Add (candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForRayThroughC.Add (hit.point);
            direction = -direction;
            ls_pointsForRayThroughC.Add (ls_pointsForRayThroughC[1] + direction * 24);
        }
    }

    /// <summary>
    /// The first ray goes from the lower point to the pole P. The outgoing direction is the unit
    /// vector from P toward candleOrigin, rotated by the negated signed angle between the two lines
    /// at P about the mirror's forward axis, and drawn 35 units long.
    /// </summary>
    void BetweenPF ()
    {
        ls_pointsForParallelRay.Add (candleOriginBelow);
        direction = P - ls_pointsForParallelRay[0];
        ls_pointsForParallelRay.Add (P);

        float angle = GetAngle (ls_pointsForParallelRay[1], ls_pointsForParallelRay[0], candleOrigin);
        direction = Quaternion.AngleAxis (-angle, tr_mirrorSetup.forward) * (candleOrigin - ls_pointsForParallelRay[1]).normalized;
        ls_pointsForParallelRay.Add (ls_pointsForParallelRay[1] + direction * 35);

        //Second ray : converging ray
        ls_pointsForRayThroughC.Add (candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if (Physics.Raycast (ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) &&
            hit.collider.name == str_mirror) {
            ls_pointsForRayThroughC.Add (hit.point);
            direction = -direction;
            ls_pointsForRayThroughC.Add (ls_pointsForRayThroughC[1] + direction * 20);
        }
    }

    /// <summary>
    /// angle bw the two points from the point in space, negative when the second point lies below the first
    /// </summary>
    float GetAngle (Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        // Vector3.Angle is unsigned (0 to 180), so the sign comes only from comparing the y of the
        // two points. Example: intersection at the origin, _point1 (1, 0, 0), _point2 (1, -1, 0)
        // gives 45, returned as -45.
        float angle = Vector3.Angle (_intersectionPoint - _point1, _intersectionPoint - _point2);
        if (_point2.y < _point1.y)
            return -angle;
        return angle;
    }

    /// <summary>
    /// angle bw the two points from the point in space
    /// </summary>
    float GetPositiveAngle (Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        // Unsigned version with the same geometry, giving 0 to 180 degrees.
        return Vector3.Angle (_intersectionPoint - _point1, _intersectionPoint - _point2);
    }

    /// <summary>
    /// One arrow per segment, 15% of the way along it, rotated about the candle's forward axis to
    /// the segment's heading from +x. Example: segment from (0, 0) to (-1, 1) gives 135 degrees; to
    /// (1, -1) gives -45.
    /// </summary>
    void PlaceArrowsOnLR (List<Vector3> _lr)
    {
        int m_ListState = _lr.Count;
        for (int i = 0; i < m_ListState - 1; i++) {
            Vector3 point1 = _lr[i];
            Vector3 point2 = _lr[i + 1];

            Vector3 point = Vector3.Lerp (point1, point2, 0.15f);
            float angle = GetAngle (point1, point1 + new Vector3 (1, 0, 0), point2);
            Quaternion rotation = Quaternion.AngleAxis (angle, tr_candleSetup.forward);

            tr_arrows[numberOfArrowsUsed].position = point;
            tr_arrows[numberOfArrowsUsed].rotation = rotation;
            tr_arrows[numberOfArrowsUsed].gameObject.SetActive (true);
            numberOfArrowsUsed = (short) (numberOfArrowsUsed + 1);
        }

    }

    /***********************************camera and its functions************************************/
    void DrawImageWhenCandleMoves ()
    {
        // The mirror camera is refreshed before the image is located, and the indicator is set
        // before the region check; the camera size and screen height follow only for a valid
        // region.
        UpdateMirrorCamera ();
        //calculate Position of Image
        GetImagePosition ();
        SetPositionOfImagePositionIndicator ();

        if (regionOfCandle == -1)
            return;

        SetCameraOrthographicSize ();
        //set the image  
        SetImagePosition ();
    }

    /// <summary>
    /// Re-aims the mirror camera whenever the main camera changes.
    /// </summary>
    void OnCameraChange ()
    {
        UpdateMirrorCamera ();
    }

    /// <summary>
    /// Measures the angle at the mirror between its forward axis and the direction from the main
    /// camera to the mirror, then replaces the mirror camera's whole rotation. Because the rotation
    /// is rebuilt each time, the 180° flip applied next does not accumulate.
    /// </summary>
    void UpdateMirrorCamera ()
    {
        //mirror camera roation correction
        float angle = GetPositiveAngle (tr_mirrorSetup.position, tr_mirrorSetup.position - tr_mirrorSetup.forward, CameraManager.tr_mainCamera.position);
        cam_mirrorForCandle.transform.rotation = Quaternion.AngleAxis (-angle, tr_mirrorSetup.up);
        SetMirrorCameraOrthograhicSize ();
    }

    void SetMirrorCameraOrthograhicSize ()
    {
        // Uses whichever of candle and screen has the larger x, the one nearer the mirror since
        // P.x > F.x > C.x.
        Transform tr = (tr_candleSetup.position.x > tr_screenSetup.position.x) ? tr_candleSetup : tr_screenSetup;

        if (tr.position.x < Focus.x) {
            cam_mirrorForCandle.transform.eulerAngles -= new Vector3 (0, 0, 180);
            // Example: F.x = -2, minimum bound x = -10 and object x = -6 give t = 0.5 and a field
            // of view of 80. Mathf.Lerp clamps t to 0..1.
            float lerpVal = ((Focus.x - tr.position.x) / (Focus.x - vec_minimumBoundOfCandle.x));
            cam_mirrorForCandle.fieldOfView = Mathf.Lerp (10, 150, lerpVal);
        } else {
            // Example: P.x = 0, F.x = -2 and object x = -1 give t = 0.5 and a field of view of 64.
            float lerpVal = (P.x - tr.position.x) / (P.x - Focus.x);
            cam_mirrorForCandle.fieldOfView = Mathf.Lerp (125, 3, lerpVal);
        }
    }

    /// <summary>
    /// Region 0 puts the image at F; regions 1–3 intersect the two reflected rays; regions 4 and 5
    /// use a fixed point (10, 1, 0) outside the indicator range, so the indicator is hidden.
    /// </summary>
    void GetImagePosition ()
    {
        switch (regionOfCandle) {
            case 0:
                vec_imagePosition = Focus;
                break;
            case 1:
                vec_imagePosition = CalculateImagePosition ();
                break;
            case 2:
                vec_imagePosition = CalculateImagePosition ();
                break;
            case 3:
                vec_imagePosition = CalculateImagePosition ();
                break;
            case 4:
                vec_imagePosition = new Vector3 (10, 1, 0);
                break;
            case 5:
                vec_imagePosition = new Vector3 (10, 1, 0);
                break;
        }
    }

    void SetPositionOfImagePositionIndicator ()
    {
        Vector3 pos = tr_indicatorForImagePosition.position;
        pos.x = vec_imagePosition.x;
        // The indicator is shown only for image x strictly between -4.6 and 4.0.
        if (pos.x > -4.60f && pos.x < 4.0f) {
            tr_indicatorForImagePosition.position = pos;
            tr_indicatorForImagePosition.gameObject.SetActive (true);
        } else
            tr_indicatorForImagePosition.gameObject.SetActive (false);
    }

    /// <summary>
    /// calculate point of intersection of catheteds /heading towards the image point
    /// </summary>
    Vector3 CalculateImagePosition ()
    {
        // Reads positions back from the line renderers, so it must run after DrawRays has filled
        // them. With fewer than two points on either ray it returns the fixed point (10, 1, 0).
        int index1, index2, index3, index4;

        int count = lr_rayParallel.positionCount;
        if (count <= 1)
            return new Vector3 (10, 1, 0);
        index2 = count - 1;
        index1 = count - 2;
        if (index1 < 0) index1 = 0;

        int count1 = lr_rayThroughC.positionCount;
        if (count1 <= 1)
            return new Vector3 (10, 1, 0);
        index4 = count1 - 1;
        index3 = count1 - 2;

        return CalculateIntersectingPoint (lr_rayParallel.GetPosition (index1),
             lr_rayParallel.GetPosition (index2),
            lr_rayThroughC.GetPosition (index3),
             lr_rayThroughC.GetPosition (index4));
    }

    /// <summary>
    /// Each line through two points is written as b·y − a·x = c, with a = Δy and b = Δx, and solved
    /// by Cramer's rule in the xy plane. Example: (0,0)–(1,1) and (0,2)–(1,1) give (1, 1). Parallel
    /// lines give a zero divider and 0 for that coordinate.
    /// </summary>
    Vector3 CalculateIntersectingPoint (Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22)
    {
        float a1 = _point12.y - _point11.y;
        float b1 = _point12.x - _point11.x;
        float c1 = b1 * _point11.y - a1 * _point11.x;

        float a2 = _point22.y - _point21.y;
        float b2 = _point22.x - _point21.x;
        float c2 = b2 * _point21.y - a2 * _point21.x;

        Vector3 p;
        float divider = a2 * b1 - a1 * b2;
        if (divider == 0)
            p.x = 0;
        else
            p.x = (b2 * c1 - b1 * c2) / (a2 * b1 - a1 * b2);
        divider = a2 * b1 - a1 * b2;
        if (divider == 0)
            p.y = 0;
        else
            p.y = (a2 * c1 - a1 * c2) / (a2 * b1 - a1 * b2);

        p.z = candleOrigin.z;
        return p;
    }

    /// <summary>
    /// Example: minimum bound x -10, F.x -2 and candle origin x -6 give t = 0.5; sizes 2 and 6 then
    /// give 4. A screen 1.5 units from the image lerps by 0.5 toward 3.75, giving 3.875. Regions 4
    /// and 5 use 50.
    /// </summary>
    void SetCameraOrthographicSize ()
    {
        float distance = Mathf.Abs (vec_imagePosition.x - tr_screenSetup.position.x);
        float changePerUnitOrthographicSizeForScreenPosition = 3f;
        float lerpValueBasedOnScreenPosition = distance / changePerUnitOrthographicSizeForScreenPosition;

        float newSize;
        //in case if candle is at F or P
        if (regionOfCandle > 3) {
            newSize = 50;
        } else {
            float lerpValueOfCandle = (candleOrigin.x - vec_minimumBoundOfCandle.x) / (Focus.x - vec_minimumBoundOfCandle.x);
            float defaultOrthographicSize = Mathf.Lerp (orthographicSizeForDimishedImage, orthographicSizeForEnlargedImage, lerpValueOfCandle);
            float orthographicSizeForMovingScreen = defaultOrthographicSize - 0.25f;
            newSize = Mathf.Lerp (defaultOrthographicSize, orthographicSizeForMovingScreen, lerpValueBasedOnScreenPosition);
        }

        cam_candle.orthographicSize = newSize;
    }

    /// <summary>
    /// Only the y of the screen's child 0 follows the image; its x and z stay where the screen was
    /// dragged.
    /// </summary>
    void SetImagePosition ()
    {
        Vector3 pos = tr_screen.position;
        pos.y = vec_imagePosition.y;
        tr_screen.position = pos;
    }

    //screen functions
    void WhenScreenMoves ()
    {
        // Runs after every screen drag and at the end of every candle redraw, so blur, size and
        // board colour follow both.
        vec_screenPositionsInTabs[currentTab] = tr_screenSetup.position;
        OnCameraChange ();
        DrawImageWhenScreenMoves ();
        CheckWheatherScreenEnteredImageArea ();
    }

    void DrawImageWhenScreenMoves ()
    {
        //Blur the camera lense based on screen move
        MakeImageBlur ();
        SetCameraOrthographicSize ();
    }

    /// <summary>
    /// The blur level grows with the screen's x distance from the image. Example: 0 gives 1
    /// iteration, 0.5 gives 8 after truncation, and 1 or more gives 15.
    /// </summary>
    void MakeImageBlur ()
    {
        float distance = Mathf.Abs (vec_imagePosition.x - tr_screenSetup.position.x);

        float changePerUnitgBlurScreenPosition = 1f;
        float lerpValueBasedOnScreenPosition = distance / changePerUnitgBlurScreenPosition;
        float defaultMinBlur = 1;
        float defaultMaxBlur = 15;

        float newBlur = Mathf.Lerp (defaultMinBlur, defaultMaxBlur, lerpValueBasedOnScreenPosition);
        blur_camera.blurIterations = (int) newBlur;
    }

    void CheckWheatherScreenEnteredImageArea ()
    {
        float screenPos = tr_screenSetup.position.x;
        float imagePos = vec_imagePosition.x;
        // The board turns green only while the screen's x is within 0.05 of the image's x.
        if (screenPos > imagePos - 0.05f && screenPos < imagePos + 0.05f) {
            mr_screenBoard.material.color = col_screenStandInCorrectPosition;
        } else
            mr_screenBoard.material.color = col_screenBoardDefault;
    }
}
