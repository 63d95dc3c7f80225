/*
 * Simulates image formation by a convex lens: the user drags a candle and a screen along the
 * principal axis, and the code redraws three rays with LineRenderers, intersects the refracted
 * rays and treats the crossing point as the image. Start gathers child references, registers two
 * tabs with one ray toggle each, derives F1, 2F1, F2 and 2F2 from the lens position and focal
 * length, and then subscribes to UI, input and camera events. Each candle drag classifies the
 * candle into a region relative to the focal points, rebuilds the rays, and updates the image
 * height, candle camera size, blur and lens camera. A screen drag updates only blur, camera
 * settings and the highlight shown when the screen sits at the image. Candle and screen positions
 * are stored per tab, so switching tabs restores them.
 */
using System.Collections.Generic;
using PelmeLix;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GARNOVO101024_ImageFormationByConvexLensAt2F1 : MonoBehaviour
{
    /// <summary>
    /// The main camera is moved to this location and target on every tab change.
    /// </summary>
    [SerializeField] Transform tr_cameraTarget, tr_cameraLocation;
    [Header("Candle")]
    [SerializeField] Camera cam_candle;
    [SerializeField] Transform tr_candleSetup;
    /// <summary>
    /// World-space box that OnDrag clamps the candle to; its min x is also the start of the size
    /// interpolation in SetCameraOrthographicSize.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundForCandle, vec_maxBoundForCandle;
    /// <summary>
    /// End values of the candle camera's orthographic size, interpolated by how far the candle sits
    /// between the min bound and F1.
    /// </summary>
    [SerializeField] float orthographicSizeForDiminishedImage, orthographicSizeForEnlargedImage;
    [Header("Screen")]
    [SerializeField] Transform tr_screenSetup;
    /// <summary>
    /// World-space box that OnDrag clamps the screen to; its min x is also used by the lens
    /// camera's field-of-view interpolation.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundForScreen, vec_maxBoundForScreen;
    [Header("Lens")]
    [SerializeField] Transform tr_lensSetup;
    [Header("Ray diagrams")]
    [SerializeField] GameObject go_rayDiagrams;
    /// <summary>
    /// Only colliders on these layers are hit by the parallel-ray raycast, and a hit counts only if
    /// the collider's name matches the lens setup's name.
    /// </summary>
    [SerializeField] LayerMask lm_rayHitLayer;
    [SerializeField] float raycastMaxDistance;
    /// <summary>
    /// Distance from the lens to each focal point along world x; F1 and 2F1 lie on the negative
    /// side and F2 and 2F2 on the positive side.
    /// </summary>
    [Space(20)]
    [SerializeField] float focalLength;
    [Header("Indicators")]
    [SerializeField] Transform tr_indicatorsForFocalPoints;
    [SerializeField] Transform tr_indicatorForImagePosition;

    ParameterData parameterData;

    /// <summary>
    /// Tab and toggle identifiers; SwitchTab rebuilds the toggle names as "rayInTab" plus the tab
    /// index plus one, so they must keep that pattern.
    /// </summary>
    const string str_at2F1 = "at2F1", str_rayInTab1 = "rayInTab1";
    const string str_all = "all", str_rayInTab2 = "rayInTab2";

    Transform tr_lensCamera;
    Transform tr_screen;
    Transform tr_candleOrigin, tr_candleAbove;
    /// <summary>
    /// Pool of five arrow objects shared by all three rays; the rays need at most four segments,
    /// one arrow each.
    /// </summary>
    Transform[] tr_arrows;

    BoxCollider bc_candleSetup;
    MeshRenderer mr_screenBoard;
    ParticleSystem ps_flame;

    Camera cam_lens;

    BlurOptimized blur_camera;

    LineRenderer lr_defaultRay, lr_parallelRay, lr_rayThroughOrigin;

    GameObject go_candle;

    /// <summary>
    /// Default candle positions per tab, filled once by SetCandlePositionsForDifferentTabs.
    /// </summary>
    Vector3[] vec_candlePositions;
    /// <summary>
    /// Last candle and screen positions per tab index; an all-zero entry means nothing has been
    /// stored yet, and SwitchTab then keeps the current screen position or uses the candle default.
    /// </summary>
    Vector3[] vec_candlePositionsInTabs = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f) };
    Vector3[] vec_screenPositionsInTabs = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f) };
    Vector3 vec_candleOrigin, vec_candleAbove;
    /// <summary>
    /// Points on the principal axis; they share the lens position's y and z and differ only in x.
    /// </summary>
    Vector3 vec_origin, vec_F1, vec_2F1, vec_F2, vec_2F2;
    Vector3 vec_dragOffsetForCandle;
    Vector3 vec_dragOffsetForScreen;
    Vector3 vec_imagePosition;
    Vector3 vec_lensOrigin;

    List<Vector3> ls_pointsForDefaultRay = new List<Vector3>();
    List<Vector3> ls_pointsForParallelRay = new List<Vector3>();
    List<Vector3> ls_pointsForRayThroughOrigin = new List<Vector3>();

    Vector3 vec_zero = new Vector3(0, 0, 0);

    Color32 col_defaultScreenStand, col_highlightScreenStand;

    string str_candle, str_screen, str_lens;

    RaycastHit hit;

    Vector3 direction;
    Vector3 mirrorOrigin;

    /// <summary>
    /// Number of pooled arrows currently active, so ClearRays hides only those and PlaceArrowsOnLR
    /// knows the next free one.
    /// </summary>
    short numberOfArrowsUsed;

    /// <summary>
    /// Order matters: SetInitialParameters reads the renderer found by GetReferences and the toggle
    /// data returned by CreateUI.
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

    /// <summary>
    /// Every lookup depends on the child order in the scene hierarchy; reordering children breaks
    /// these references.
    /// </summary>
    void GetReferences()
    {
        //Get Camera
        tr_lensCamera = tr_lensSetup.GetChild(1);
        cam_lens = tr_lensCamera.GetComponent<Camera>();

        //Get Candle
        go_candle = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleAbove = tr_candleSetup.GetChild(2);
        ps_flame = tr_candleSetup.GetChild(3).GetComponent<ParticleSystem>();
        blur_camera = cam_candle.GetComponent<BlurOptimized>();
        bc_candleSetup = tr_candleSetup.GetComponent<BoxCollider>();

        //Get Screen
        tr_screen = tr_screenSetup.GetChild(0);
        mr_screenBoard = tr_screenSetup.GetChild(2).GetChild(0).GetComponent<MeshRenderer>();

        //Get LineRenders for ray diagram
        lr_defaultRay = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_parallelRay = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughOrigin = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();

        //Get an array of arrows present in the ray diagram
        tr_arrows = new Transform[5];
        // Children 3 to 7 of the ray diagram object are the arrows, stored at indices 0 to 4.
        for (int i = 3; i < 8; i++)
        {
            tr_arrows[i - 3] = go_rayDiagrams.transform.GetChild(i);
        }
    }

    void CreateUI()
    {
        UIManager.AddTab(str_at2F1);
        UIManager.AddToggle(str_at2F1, str_rayInTab1, false);

        UIManager.AddTab(str_all);
        UIManager.AddToggle(str_all, str_rayInTab2, false);
        // SwitchTab and OnParameterChange read toggle states from this object by toggle name.
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        //Set the name of objects
        str_candle = tr_candleSetup.name;
        col_defaultScreenStand = mr_screenBoard.material.color;
        col_highlightScreenStand = new Color32(0, 255, 0, 255);
        str_screen = tr_screenSetup.name;
        str_lens = tr_lensSetup.name;

        // The focal points must exist before the indicators and default candle positions, which
        // are both derived from them.
        SetFocalPoints();
        SetIndicatorsForFocalPoints();
        SetCandlePositionsForDifferentTabs();
        SwitchTab();
    }

    //Sets the focal length and points
    short currentTab;
    /// <summary>
    /// With the lens at x = 0 and focalLength = 2, F1 = -2, 2F1 = -4, F2 = 2 and 2F2 = 4.
    /// </summary>
    void SetFocalPoints()
    {
        vec_origin = vec_F1 = vec_2F1 = vec_F2 = vec_2F2 = tr_lensSetup.position;
        vec_F1.x = vec_origin.x - focalLength;
        vec_2F1.x = vec_F1.x - focalLength;
        vec_F2.x = vec_origin.x + focalLength;
        vec_2F2.x = vec_F2.x + focalLength;
    }

    /// <summary>
    /// Tab index 0 starts the candle exactly at 2F1, so GetRegionOfCandle's equality test gives
    /// region 2; tab index 1 starts it two units further left, e.g. at -6 when 2F1 is -4.
    /// </summary>
    void SetCandlePositionsForDifferentTabs()
    {
        Vector3 pos = new Vector3(0, tr_candleSetup.position.y, tr_candleSetup.position.z);
        vec_candlePositions = new Vector3[2];
        pos.x = vec_2F1.x;
        vec_candlePositions[0] = pos;
        pos.x = vec_2F1.x - 2;
        vec_candlePositions[1] = pos;
    }

    //Set indicators for focal points
    void SetIndicatorsForFocalPoints()
    {
        // Children 0 to 4 receive the x of the origin, F1, 2F1, F2 and 2F2; each keeps the y and z
        // of child 0's anchored position, and world x values are used directly as UI x.
        Vector3 pos = tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
        pos.x = vec_origin.x;
        tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition = pos;

        pos.x = vec_F1.x;
        tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition = pos;

        pos.x = vec_2F1.x;
        tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition = pos;

        pos.x = vec_F2.x;
        tr_indicatorsForFocalPoints.GetChild(3).GetComponent<RectTransform>().anchoredPosition = pos;

        pos.x = vec_2F2.x;
        tr_indicatorsForFocalPoints.GetChild(4).GetComponent<RectTransform>().anchoredPosition = pos;
    }

    /// <summary>
    /// Each handler added here is removed in UnsubscribeEvents, which OnDestroy calls.
    /// </summary>
    void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;

        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;

        CameraManager.OnCameraChange += OnCameraChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;

        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;

        CameraManager.OnCameraChange -= OnCameraChange;
    }

    /// <summary>
    /// Whichever toggle changed decides whether the ray diagram is visible.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab 3 leaves positions and camera untouched.
        if (_currentTab == 3) { return; }

        // Tabs 1 and 2 map to indices 0 and 1 into the per-tab arrays.
        currentTab = (short)(_currentTab - 1);

        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, false);
        // Invoked by method name, so renaming SwitchTab breaks this call; it runs after a 0.1
        // second delay.
        Invoke("SwitchTab", 0.1f);
    }

    void SwitchTab()
    {
        // Tab index 0 reads toggle "rayInTab1", index 1 reads "rayInTab2".
        string _toggle = "rayInTab" + (currentTab + 1);
        go_rayDiagrams.SetActive(parameterData.toggle[_toggle].isOn);

        //Restore screen position
        if (vec_screenPositionsInTabs[currentTab] != vec_zero)
        {
            // A stored screen position is restored; without one the screen stays where it is.
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];
        }

        //Restore candle position
        if (vec_candlePositionsInTabs[currentTab] != vec_zero)
        {
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        }
        else
        {
            // No stored position yet, so the default for this tab from
            // SetCandlePositionsForDifferentTabs is used.
            tr_candleSetup.position = vec_candlePositions[currentTab];
        }

        // The candle's BoxCollider is off in tab index 0 and on in tab index 1.
        switch (currentTab)
        {
            case 0:
                bc_candleSetup.enabled = false;
                break;
            case 1:
                bc_candleSetup.enabled = true;
                break;
        }

        DrawRayDiagramAndImage();
    }

    Vector3 vec_screenPos, vec_worldPos;
    /// <summary>
    /// Converts the pointer to world space at the dragged object's depth and records the offset, so
    /// the object keeps its grab point instead of jumping under the pointer.
    /// </summary>
    void OnDragStart(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) { return; }
        if (_pointerData.pressingObject.name == str_candle)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForCandle = tr_candleSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }
        else if (_pointerData.pressingObject.name == str_screen)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForScreen = tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }
    }

    /// <summary>
    /// Uses the same depth-matched conversion as OnDragStart, adds the stored offset, clamps to the
    /// bounds, then applies the result.
    /// </summary>
    void OnDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) { return; }
        if (_pointerData.pressingObject.name == str_candle)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForCandle, vec_maxBoundForCandle);
            // Snapping to 2F1 is tried first; F1 is tried only when that fails. Snapping is needed
            // because regions 2 and 4 require the candle x to equal the point exactly.
            if (!CandleSnapping(vec_2F1))
            {
                CandleSnapping(vec_F1);
            }
            // Position is assigned only after clamping and snapping have adjusted vec_worldPos.
            tr_candleSetup.position = vec_worldPos;
            DrawRayDiagramAndImage();
        }
        else if (_pointerData.pressingObject.name == str_screen)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForScreen, vec_maxBoundForScreen);
            tr_screenSetup.position = vec_worldPos;
            WhenScreenMoves();
        }
    }

    //Snaps the candle x to the given point when the candle is close to it
    bool CandleSnapping(Vector3 _snapPos)
    {
        // Works on the shared vec_worldPos within an open window of 0.1 on either side; with 2F1
        // at -4, x = -3.95 becomes -4 and returns true, while -3.9 is left alone.
        if (vec_worldPos.x > _snapPos.x - 0.1f && vec_worldPos.x < _snapPos.x + 0.1f)
        {
            vec_worldPos.x = _snapPos.x;
            return true;
        }
        return false;
    }

    //Draws ray diagram and the image
    void DrawRayDiagramAndImage()
    {
        //Save candle position
        vec_candlePositionsInTabs[currentTab] = tr_candleSetup.position;

        //Get the position of candle
        vec_candleOrigin = tr_candleOrigin.position;
        // The tip and base points come from the candle's child transforms, so they follow the
        // candle after it moves.
        vec_candleAbove = tr_candleAbove.position;

        //Get the position of lens
        vec_lensOrigin = tr_lensSetup.position;

        // Rays are cleared before the region check, so an out-of-range candle leaves no stale
        // rays.
        ClearRays();

        regionOfCandle = GetRegionOfCandle();
        // Region -1 means the candle is at or right of the lens; drawing and image updates then
        // stop and the previous image state remains.
        if (regionOfCandle == -1) { return; }

        // Rays must be drawn first, because WhenCandleMoves reads the line renderers' points to
        // compute the image position.
        DrawRays();
        WhenCandleMoves();
        WhenScreenMoves();
    }

    /// <summary>
    /// Stores the screen position for the current tab before updating blur, camera size and
    /// highlight.
    /// </summary>
    void WhenScreenMoves()
    {
        vec_screenPositionsInTabs[currentTab] = tr_screenSetup.position;
        DrawImageWhenScreenMoves();
        CheckWheatherScreenEnteredImageArea();
    }

    /// <summary>
    /// Both the LineRenderers and the point lists are emptied, so a later draw starts with no
    /// leftover points.
    /// </summary>
    void ClearRays()
    {
        //Clear Default Ray;
        lr_defaultRay.positionCount = 0;
        ls_pointsForDefaultRay.Clear();

        //Clear Parallel Ray;
        lr_parallelRay.positionCount = 0;
        ls_pointsForParallelRay.Clear();

        //Clear RayThroughOrigin;
        lr_rayThroughOrigin.positionCount = 0;
        ls_pointsForRayThroughOrigin.Clear();

        //Disable arrows
        for (int i = 0; i < numberOfArrowsUsed; i++)
        {
            tr_arrows[i].gameObject.SetActive(false);
        }
        numberOfArrowsUsed = 0;
    }

    /// <summary>
    /// Last value from GetRegionOfCandle; GetLineRendererPoints, GetImagePosition and
    /// SetCameraOrthographicSize branch on it.
    /// </summary>
    short regionOfCandle;
    //Gets the region to which Candle belongs
    short GetRegionOfCandle()
    {
        // Checks run in order, so each later test assumes the earlier ones failed; only the candle
        // setup's x is compared.
        Vector3 pos = tr_candleSetup.position, screenPos = tr_screenSetup.position;
        // OnDrag clamps x to this bound, so region 0 comes only from positions set without
        // clamping, such as tab defaults or restored positions.
        if (pos.x < vec_minBoundForCandle.x)
        {
            //Candle is beyond the minimum bound
            return 0;
        }
        else if (pos.x < vec_2F1.x)
        {
            //Candle is beyond 2F1
            return 1;
        }
        else if (pos.x == vec_2F1.x)
        {
            //Candle is at 2F1
            return 2;
        }
        else if (pos.x > vec_2F1.x && pos.x < vec_F1.x)
        {
            //Candle is between 2F1 and F1
            return 3;
        }
        else if (pos.x == vec_F1.x)
        {
            //Candle is at F1
            return 4;
        }
        else if (pos.x < vec_origin.x)
        {
            //Candle is between F1 and lens
            return 5;
        }
        // Reached when x is at or beyond the lens origin.
        return -1;
    }

    /// <summary>
    /// Fills the point lists, copies them into the LineRenderers, then places arrows on every
    /// segment.
    /// </summary>
    void DrawRays()
    {
        ClearRays();

        // Fills the parallel and through-origin ray lists for the current region; region 0 adds
        // nothing.
        GetLineRendererPoints();

        // The axis line is added for every region, including region 0.
        DrawPrincipleAxisRay();

        lr_defaultRay.positionCount = ls_pointsForDefaultRay.Count;
        lr_defaultRay.SetPositions(ls_pointsForDefaultRay.ToArray());

        lr_parallelRay.positionCount = ls_pointsForParallelRay.Count;
        lr_parallelRay.SetPositions(ls_pointsForParallelRay.ToArray());

        lr_rayThroughOrigin.positionCount = ls_pointsForRayThroughOrigin.Count;
        lr_rayThroughOrigin.SetPositions(ls_pointsForRayThroughOrigin.ToArray());

        // Arrow indices continue across the three rays through numberOfArrowsUsed, which ClearRays
        // reset to zero.
        PlaceArrowsOnLR(lr_defaultRay);
        PlaceArrowsOnLR(lr_parallelRay);
        PlaceArrowsOnLR(lr_rayThroughOrigin);
    }

    void GetLineRendererPoints()
    {
        switch (regionOfCandle)
        {
            // Region 0 gets no refracted rays, so CalculateImagePosition is not used and
            // GetImagePosition falls back to F2.
            case 0: //Can not draw anything since parameter is wrong
                break;
            case 1:
                Beyond2F1();
                break;
            case 2:
                At2F1();
                break;
            case 3:
                Between2F1F1();
                break;
            case 4:
                AtF1();
                break;
            case 5:
                BetweenF1O();
                break;
        }
    }

    /// <summary>
    /// Draws a line from the candle base to 15 units right of the lens along world x.
    /// </summary>
    void DrawPrincipleAxisRay()
    {
        ls_pointsForDefaultRay.Add(vec_candleOrigin);
        // Only the lens x plus 15 is used; y and z come from the lens position.
        ls_pointsForDefaultRay.Add(vec_lensOrigin + new Vector3(15f, 0f, 0f));
    }

    /// <summary>
    /// Beyond2F1, At2F1, Between2F1F1 and AtF1 build the same two rays; BetweenF1O differs only in
    /// the length of the ray through the origin.
    /// </summary>
    void Beyond2F1()
    {
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        // The parallel ray gets a second and third point only if the raycast's first hit is the
        // lens; otherwise it keeps its single start point and CalculateImagePosition returns its
        // fallback.
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            //Draw a line from candle tip parallel to the principle axis up to the lens, and continue through F2.
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = vec_F2 - ls_pointsForParallelRay[1];
                // The direction is not normalised, so the extension is 18 times the distance from
                // the hit point to F2, continuing past F2.
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        // The direction is normalised by dividing by its magnitude, so this segment is exactly 20
        // units long.
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + (direction * (1f / direction.magnitude * 20f)));
    }

    void At2F1()
    {
        //Draw a line from candle tip parallel to the principle axis up to the lens, and continue through F2.
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = vec_F2 - ls_pointsForParallelRay[1];
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + (direction * (1f / direction.magnitude * 20f)));
    }

    void Between2F1F1()
    {
        //Draw a line from candle tip parallel to the principle axis up to the lens, and continue through F2.
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = vec_F2 - ls_pointsForParallelRay[1];
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + (direction * (1f / direction.magnitude * 20f)));
    }

    void AtF1()
    {
        //Draw a line from candle tip parallel to the principle axis up to the lens, and continue through F2.
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = vec_F2 - ls_pointsForParallelRay[1];
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + (direction * (1f / direction.magnitude * 20f)));
    }

    void BetweenF1O()
    {
        //Draw a line from candle tip parallel to the principle axis up to the lens, and continue through F2.
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = vec_F2 - ls_pointsForParallelRay[1];
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        // The direction is not normalised here, so the segment is 20 times the
        // candle-tip-to-origin distance.
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + (direction * 20f));
    }

    /// <summary>
    /// Places one arrow per segment, 10 percent of the way from its start, rotated about the
    /// candle's forward axis to point along the segment.
    /// </summary>
    void PlaceArrowsOnLR(LineRenderer _lr)
    {
        int positionCount = _lr.positionCount;
        Vector3 pos1, pos2, pos;
        for (int i = 0; i < positionCount - 1; i++)
        {
            pos1 = _lr.GetPosition(i);
            pos2 = _lr.GetPosition(i + 1);
            pos = Vector3.Lerp(pos1, pos2, 0.1f);

            // The angle is measured between +x and the segment; a segment from (0,1) to (1,0)
            // gives 45 degrees, negated to -45 because it goes down.
            float angle = GetAngle(pos1, pos1 + new Vector3(1f, 0f, 0f), pos2);

            Quaternion rot = Quaternion.AngleAxis(angle, tr_candleSetup.forward);

            tr_arrows[numberOfArrowsUsed].position = pos;
            tr_arrows[numberOfArrowsUsed].rotation = rot;
            tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);
            numberOfArrowsUsed++;
        }
    }

    /// <summary>
    /// The first vector is from _point1 to _intersectionPoint, so with _point1 offset by +x the
    /// result is the angle of _point2 relative to +x, negative when _point2 is lower than _point1.
    /// </summary>
    float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        float angle = Vector3.Angle((_intersectionPoint - _point1), (_intersectionPoint - _point2));
        if (_point2.y < _point1.y)
        {
            return -angle;
        }
        return angle;
    }

    /// <summary>
    /// Unsigned counterpart of GetAngle.
    /// </summary>
    float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        float angle = Vector3.Angle((_intersectionPoint - _point1), (_intersectionPoint - _point2));
        return angle;
    }

    /// <summary>
    /// The lens camera is updated first, then the image position, which the indicator, camera size
    /// and image height all depend on.
    /// </summary>
    void WhenCandleMoves()
    {
        OnCameraChange();
        GetImagePosition();
        SetPositionOfImagePositionIndicator();
        if (regionOfCandle == -1) { return; }
        SetCameraOrthographicSize();
        SetImagePosition();
    }

    /// <summary>
    /// Regions 1, 2, 3 and 5 intersect the traced rays; regions 0 and 4 use preset positions.
    /// </summary>
    void GetImagePosition()
    {
        switch (regionOfCandle)
        {
            case 0:
                vec_imagePosition = vec_F2;
                break;
            case 1:
                vec_imagePosition = CalculateImagePosition();
                break;
            case 2:
                vec_imagePosition = CalculateImagePosition();
                break;
            case 3:
                vec_imagePosition = CalculateImagePosition();
                break;
            case 4:
                vec_imagePosition = new Vector3(-10f, 1f, 0f);
                break;
            case 5:
                vec_imagePosition = CalculateImagePosition();
                break;
        }
    }

    Vector3 CalculateImagePosition()
    {
        int index11, index12, index21, index22;

        int positionCount2 = lr_parallelRay.positionCount;
        // With fewer than two points on the parallel ray, for example when the raycast missed the
        // lens, a fixed position is returned instead of an intersection.
        if (positionCount2 <= 1) { return new Vector3(10f, 1f, 0f); }
        index12 = positionCount2 - 1;
        index11 = positionCount2 - 2;
        if (index11 < 0) { index11 = 0; }

        int positionCount3 = lr_rayThroughOrigin.positionCount;
        if (positionCount3 <= 1) { return new Vector3(10f, 1f, 0f); }
        index22 = positionCount3 - 1;
        index21 = positionCount3 - 2;
        // Intersects the last segment of each ray as infinite lines, so in region 5 the diverging
        // rays meet on the candle's side of the lens.
        return CalculateIntersectingPoint(
                lr_parallelRay.GetPosition(index11),
                lr_parallelRay.GetPosition(index12),
                lr_rayThroughOrigin.GetPosition(index21),
                lr_rayThroughOrigin.GetPosition(index22)
            );
    }

    /// <summary>
    /// Writes each line as a*x - b*y + c = 0 from its two points and solves the pair with Cramer's
    /// rule in the XY plane only.
    /// </summary>
    Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22)
    {
        float a1 = _point12.y - _point11.y;
        float b1 = _point12.x - _point11.x;
        float c1 = (b1 * _point11.y) - (a1 * _point11.x);

        float a2 = _point22.y - _point21.y;
        float b2 = _point22.x - _point21.x;
        float c2 = (b2 * _point21.y) - (a2 * _point21.x);

        Vector3 vec_intersectingPoint;

        // Parallel lines give a zero determinant, and then the coordinate is set to zero. Example:
        // lines through (0,1),(2,0) and (-4,1),(0,0) give a1=-1, b1=2, c1=2, a2=-1, b2=4, c2=0,
        // determinant 2, so x = 4 and y = -1.
        float determinent = (a2 * b1) - (a1 * b2);
        if (determinent == 0f)
        {
            vec_intersectingPoint.x = 0f;
        }
        else
        {
            vec_intersectingPoint.x = ((b2 * c1) - (b1 * c2)) / ((a2 * b1) - (a1 * b2));
        }

        determinent = (a2 * b1) - (a1 * b2);
        if (determinent == 0f)
        {
            vec_intersectingPoint.y = 0f;
        }
        else
        {
            vec_intersectingPoint.y = ((a2 * c1) - (a1 * c2)) / ((a2 * b1) - (a1 * b2));
        }

        // Z is taken from the candle base so the image lies in the candle's plane.
        vec_intersectingPoint.z = vec_candleOrigin.z;
        return vec_intersectingPoint;
    }

    void SetPositionOfImagePositionIndicator()
    {
        // Only x is copied from the image position; y and z stay at the indicator's own values.
        Vector3 pos = tr_indicatorForImagePosition.position;
        pos.x = vec_imagePosition.x;

        //Beyond screen end is indicated in indicator.
        //preventing from being off screen.
        if (pos.x > -4.6f && pos.x < 4.6)
        {
            // The indicator is shown only for image x strictly between -4.6 and 4.6 and hidden
            // otherwise.
            tr_indicatorForImagePosition.position = pos;
            tr_indicatorForImagePosition.gameObject.SetActive(true);
        }
        else
        {
            tr_indicatorForImagePosition.gameObject.SetActive(false);
        }
    }

    void SetCameraOrthographicSize()
    {
        float factorMax = 3f;
        // Mathf.Lerp clamps its parameter, so any screen-to-image distance of 3 or more counts as
        // 1.
        float factor = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / factorMax;
        float size;
        // Regions 4 and 5 use a fixed size of 50.
        if (regionOfCandle > 3)
        {
            //Image will disappear
            size = 50f;
        }
        else
        {
            // Candle base at the min bound gives the diminished size and at F1 the enlarged size;
            // with bound -8, F1 -2 and candle -5 the result lies halfway.
            float size1 = Mathf.Lerp(orthographicSizeForDiminishedImage, orthographicSizeForEnlargedImage, (vec_candleOrigin.x - vec_minBoundForCandle.x) / (vec_F1.x - vec_minBoundForCandle.x));
            float size2 = size1 - 0.25f;
            // The size shrinks by up to 0.25 as the screen moves away from the image; a distance
            // of 1.5 gives factor 0.5 and size1 minus 0.125.
            size = Mathf.Lerp(size1, size2, factor);
        }
        cam_candle.orthographicSize = size;
    }

    /// <summary>
    /// Only the height changes; tr_screen's x and z stay as they are.
    /// </summary>
    void SetImagePosition()
    {
        Vector3 pos = tr_screen.position;
        pos.y = vec_imagePosition.y;
        tr_screen.position = pos;
    }

    void DrawImageWhenScreenMoves()
    {
        OnCameraChange();
        MakeImageBlur();
        SetCameraOrthographicSize();
    }

    void OnCameraChange()
    {
        UpdateLensCamera();
    }

    /// <summary>
    /// The rotation is copied from the main camera on every call, so the 180-degree roll added
    /// below applies once per call and never accumulates.
    /// </summary>
    void UpdateLensCamera()
    {
        tr_lensCamera.rotation = CameraManager.tr_mainCamera.rotation;

        SetLensCameraOrthograhicSize();
    }

    void SetLensCameraOrthograhicSize()
    {
        float factor;
        // Yaw in (0, 180] selects the screen-side branch; any other yaw selects the candle-side
        // branch.
        if (tr_lensCamera.eulerAngles.y > 0f && tr_lensCamera.eulerAngles.y <= 180f)
        {
            if (tr_screenSetup.position.x > vec_F2.x)
            {
                tr_lensCamera.transform.eulerAngles = tr_lensCamera.transform.eulerAngles - new Vector3(0f, 0f, 180f);
                // With F2 = 2 and 2F2 = 4, a screen at 3 gives factor 0.5 and a field of view of
                // 35; at 4 or beyond the clamped factor is 0, giving 60.
                factor = (vec_2F2.x - tr_screenSetup.position.x) / (vec_2F2.x - vec_F2.x);
                cam_lens.fieldOfView = Mathf.Lerp(60f, 10f, factor);
            }
            else
            {
                // Between the screen's min bound and F2 the field of view narrows from 120 at the
                // bound to 10 at F2.
                factor = (tr_screenSetup.position.x - vec_minBoundForScreen.x) / (vec_F2.x - vec_minBoundForScreen.x);
                cam_lens.fieldOfView = Mathf.Lerp(120f, 10f, factor);
            }
        }
        else
        {
            if (tr_candleOrigin.position.x < vec_F1.x)
            {
                tr_lensCamera.transform.eulerAngles = tr_lensCamera.transform.eulerAngles - new Vector3(0f, 0f, 180f);
                // With 2F1 = -4 and F1 = -2, a candle base at -3 gives (-4 + 3) / -2 = 0.5 and a
                // field of view of 35; at 2F1 or further left it is 60.
                factor = (vec_2F1.x - tr_candleOrigin.position.x) / (vec_2F1.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(60f, 10f, factor);
            }
            else
            {
                // From F1 to the candle's max bound, the clamped factor rises from 0 to 1, so the
                // field of view widens from 10 to 120.
                factor = (vec_maxBoundForCandle.x - tr_candleOrigin.position.x) / (vec_maxBoundForCandle.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(120f, 10f, factor);
            }
        }
    }

    void MakeImageBlur()
    {
        float factorMax = 1f;
        float factor = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / factorMax;
        float min = 1f, max = 15f;
        // A screen exactly at the image x gives 1 iteration, a distance of 0.5 gives 8, and
        // distances of 1 or more give the maximum of 15.
        float iterations = Mathf.Lerp(min, max, factor);
        blur_camera.blurIterations = iterations;
    }

    void CheckWheatherScreenEnteredImageArea()
    {
        float screenX = tr_screenSetup.position.x;
        float imageX = vec_imagePosition.x;
        // The stand turns green only while the screen x is strictly within 0.05 of the image x;
        // otherwise the colour read at start is restored.
        if (screenX > imageX - 0.05f && screenX < imageX + 0.05f)
        {
            mr_screenBoard.material.color = col_highlightScreenStand;
        }
        else
        {
            mr_screenBoard.material.color = col_defaultScreenStand;
        }
    }
}
