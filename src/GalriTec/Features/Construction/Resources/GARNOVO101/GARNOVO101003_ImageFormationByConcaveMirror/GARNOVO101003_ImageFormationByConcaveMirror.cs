/*
 * Runs an interactive concave-mirror ray diagram. The mirror's position fixes the pole P, and the
 * focus and centre of curvature lie one and two focal lengths toward negative x. Each of seven UI
 * tabs places the candle at a preset (or its remembered) position. Every candle or screen move
 * then re-classifies the candle against those points, rebuilds three rays with raycasts against
 * the mirror and places direction arrows on them. The rays' last segments are intersected to find
 * the image point. That point drives an indicator, the screen's height, the candle camera's
 * orthographic size, blur strength and a green highlight when the screen sits on the image. Shared
 * state between steps lives in fields (rays, region, image position, current tab), so calls must
 * run in order: rays, then image, then screen.
 */
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;
using UnityEngine.UI;
using TMPro;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Subscribes to input, tab, parameter and camera events from the shared managers on Start and
/// unsubscribes on destroy, so all updates are event driven and nothing runs per frame.
/// </summary>
public class GARNOVO101003_ImageFormationByConcaveMirror : MonoBehaviour
{
    // Instances
    // Variables to assign
    [SerializeField] Transform tr_cameraTarget;
    /// <summary>
    /// The camera window that CameraManager.ChangeCameraWindow moves to on every tab change,
    /// looking at tr_cameraTarget.
    /// </summary>
    [SerializeField] Transform tr_cameraLocation;

    [Header("Candle")]
    [SerializeField] Transform tr_candleCamera;
    /// <summary>
    /// Its children are read by index in GetReferences (0 candle model, 1 flame origin, 2 point
    /// below it, 3 and 4 particle systems), so reordering them breaks the lookups.
    /// </summary>
    [SerializeField] Transform tr_candleSetup;
    /// <summary>
    /// Its x is the far edge of the draggable range; a candle x below it counts as "at infinity"
    /// (region 0). Its y and z are reused for every preset candle position.
    /// </summary>
    [SerializeField] Vector3 vec_minimumBoundOfCandle;
    [SerializeField] Vector3 vec_maximumBoundOfCandle;
    /// <summary>
    /// Orthographic size used when the candle is at the minimum bound; it is blended toward the
    /// enlarged size as the candle nears the focus.
    /// </summary>
    [SerializeField] float orthographicSizeForDimishedImage;
    [SerializeField] float orthographicSizeForEnlargedImage;

    [Header("Screen")]
    [SerializeField] Transform tr_screenSetup;
    /// <summary>
    /// Clamp box for dragging the screen, applied per axis.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundOfScreen;
    [SerializeField] Vector3 vec_maxBoundOfScreen;

    [Header("Mirror")]
    [SerializeField] Transform tr_mirrorSetup;

    [Header("Ray diagram")]
    [SerializeField] GameObject go_rayDiagrams;
    [SerializeField] LayerMask lm_rayHitLayer;
    /// <summary>
    /// Limit for every ray cast toward the mirror; a cast that falls short leaves that ray with
    /// fewer points.
    /// </summary>
    [SerializeField] float raycastMaxDistance;

    [Header("Indicators")]
    [SerializeField] Transform tr_indicatorsForFocalPoints;
    [SerializeField] Transform tr_indicatorForImagePosition;

    [Space(20)]
    [SerializeField] float focalLength;

    // Global Variables
    ParameterData parameterData;

    // References
    Camera cam_mirrorForCandle;
    /// <summary>
    /// Name of the mirror object; a raycast hit only counts when the collider's name equals it.
    /// </summary>
    string str_mirror;

    Camera cam_candle;
    BlurOptimized blur_camera;

    Transform tr_candleOrigin;
    Transform tr_candleBelow;

    ParticleSystem ps_flame;
    ParticleSystem ps_pointFlame;

    GameObject go_candle;

    Vector3 candleOrigin;
    Vector3 candleOriginBelow;
    Vector3 mirrorOrigin;

    Vector3 vec_dragOffsetForCandle;
    /// <summary>
    /// Default candle position for each tab, indexed like currentTab and filled by
    /// SetBoundsForCandle.
    /// </summary>
    Vector3[] vec_candlePositions;

    BoxCollider bc_candle;
    UISignifiers scr_uiSignifierCandle;

    string str_candle;
    string str_atInfinity = "atInfinity";
    string str_rayInTab1 = "rayInTab1";

    string str_beyondC = "beyondC";
    string str_rayInTab2 = "rayInTab2";

    string str_atC = "atC";
    string str_rayInTab3 = "rayInTab3";

    string str_betweenCF = "betweenCF";
    string str_rayInTab4 = "rayInTab4";

    string str_atF = "atF";
    string str_rayInTab5 = "rayInTab5";

    string str_betweenPF = "betweenPF";
    string str_rayInTab6 = "rayInTab6";

    string str_custom = "all";
    string str_rayInTab7 = "rayInTab7";

    /// <summary>
    /// Candle region from GetRegionOfCandle: 0 at infinity, 1 beyond C, 2 at C, 3 between C and F,
    /// 4 at F, 5 between F and P, -1 at or past the pole.
    /// </summary>
    short regionOfCandle;

    Transform tr_screen;
    MeshRenderer mr_screenBoard;
    Vector3 vec_dragOffsetForScreen;
    Color32 col_screenBoardDefault;
    Color32 col_screenStandInCorrectPosition;
    /// <summary>
    /// Compared with the pressed object's name to tell a screen drag from a candle drag.
    /// </summary>
    string str_screen ;

    /// <summary>
    /// Pole, focus and centre of curvature in world space, set once in SetFocalPoints; only x
    /// differs between them.
    /// </summary>
    Vector3 P;
    Vector3 Focus;
    Vector3 C;

    Vector3 vec_screenPos;
    Vector3 vec_worldPos;
    /// <summary>
    /// Where the image forms; written by GetImagePosition and read by the indicator, screen height,
    /// orthographic size, blur and highlight code.
    /// </summary>
    Vector3 vec_imagePosition;

    /// <summary>
    /// Last candle position per tab; an entry equal to vec_zero is read as "not visited yet", so
    /// SwitchTab falls back to the preset.
    /// </summary>
    Vector3[] vec_candlePositionsInTabs = { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0),
        new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0) };

    /// <summary>
    /// Last screen position per tab, using the same vec_zero convention; an unvisited tab leaves
    /// the screen where it already is.
    /// </summary>
    Vector3[] vec_screenPositionsInTabs = { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0),
    new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0) };
    Vector3 vec_zero = new Vector3(0, 0, 0);

    /// <summary>
    /// Zero-based index of the active tab (0 to 6), used to index the per-tab arrays and to build
    /// the toggle name.
    /// </summary>
    short currentTab;

    LineRenderer lr_rayThroughPrincipleAxis;
    LineRenderer lr_rayParallel;
    LineRenderer lr_rayThroughC;

    /// <summary>
    /// Six arrows, enough for the at most two segments each of the three rays.
    /// </summary>
    Transform[] tr_arrows;

    RaycastHit hit;

    Vector3 direction;
    
    /// <summary>
    /// How many arrows PlaceArrowsOnLR has switched on since the last ClearRays, so ClearRays hides
    /// exactly those.
    /// </summary>
    short numberOfArrowsUsed;

    /// <summary>
    /// Working point lists for the three rays; DrawRays trims them before copying them into the
    /// line renderers.
    /// </summary>
    List<Vector3> ls_pointsForPrincipleAxisRay = new List<Vector3>();
    List<Vector3> ls_pointsForParallelRay = new List<Vector3>();
    List<Vector3> ls_pointsForRayThroughC = new List<Vector3>();

    /// <summary>
    /// Keeps the tip from being shown again in the same tab; reset on every tab change.
    /// </summary>
    bool isTipShown;

    #region Unity Callbacks

    /// <summary>
    /// GetReferences must run before CreateUI and SetInitialParameters, because the latter calls
    /// SwitchTab, which reads parameterData from CreateUI and the cached components.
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
    #endregion

    #region COMMON
    void GetReferences()
    {
        // Child 1 of the mirror setup must carry the camera that renders the mirror's view.
        cam_mirrorForCandle = tr_mirrorSetup.GetChild(1).GetComponent<Camera>();

        cam_candle = tr_candleCamera.GetComponent<Camera>();
        blur_camera = tr_candleCamera.GetComponent<BlurOptimized>();
        go_candle = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleBelow = tr_candleSetup.GetChild(2);
        bc_candle = tr_candleSetup.GetComponent<BoxCollider>();
        ps_flame = tr_candleSetup.GetChild(3).GetComponent<ParticleSystem>();
        ps_pointFlame = tr_candleSetup.GetChild(4).GetComponent<ParticleSystem>();
        scr_uiSignifierCandle = tr_candleSetup.GetComponent<UISignifiers>();

        tr_screen = tr_screenSetup.GetChild(0);
        mr_screenBoard = tr_screenSetup.GetChild(2).GetChild(0).GetComponent<MeshRenderer>();
        lr_rayThroughPrincipleAxis = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_rayParallel = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughC = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();

        // store references of arrows used for mentioning directions
        tr_arrows = new Transform[6];
        // Children 3 to 8 of the ray-diagram object are stored as arrows 0 to 5.
        for (int i = 3; i < 9; i++)
        {
            tr_arrows[i - 3] = go_rayDiagrams.transform.GetChild(i);
        }
    }

    /// <summary>
    /// Tabs are added in the same order as vec_candlePositions. Each tab gets one toggle, rayInTab1
    /// to rayInTab7, so the toggle number equals currentTab plus one.
    /// </summary>
    void CreateUI()
    {
        UIManager.AddTab(str_custom);
        UIManager.AddToggle(str_custom, str_rayInTab1, false);

        UIManager.AddTab(str_atInfinity);
        UIManager.AddToggle(str_atInfinity, str_rayInTab2, false);

        UIManager.AddTab(str_beyondC);
        UIManager.AddToggle(str_beyondC, str_rayInTab3, false);

        UIManager.AddTab(str_atC);
        UIManager.AddToggle(str_atC, str_rayInTab4, false);

        UIManager.AddTab(str_betweenCF);
        UIManager.AddToggle(str_betweenCF, str_rayInTab5, false);

        UIManager.AddTab(str_atF);
        UIManager.AddToggle(str_atF, str_rayInTab6, false);

        UIManager.AddTab(str_betweenPF);
        UIManager.AddToggle(str_betweenPF, str_rayInTab7, false);

        // Fetched after all toggles exist so the toggle lookups in SwitchTab and OnParameterChange
        // find their entries.
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        str_mirror = tr_mirrorSetup.name;
        str_candle = tr_candleSetup.name;
        str_screen = tr_screenSetup.name;
        // Stores the board's starting colour so CheckWheatherScreenEnteredImageArea can restore it
        // when the screen leaves the image point.
        col_screenBoardDefault = (Color32)mr_screenBoard.material.color;
        col_screenStandInCorrectPosition = new Color32(0, 255, 0, 255);

        // Focal points must be set first: the candle presets and the indicator positions are both
        // derived from them.
        SetFocalPoints();
        SetBoundsForCandle();
        SetFocalPointIndicators();

        // Runs with currentTab at its default of 0, so the scene starts on the first tab added.
        SwitchTab();
    }

    void SetFocalPoints()
    {
        // Example: mirror at x = 0 with focalLength 3 gives P.x = 0, Focus.x = -3 and C.x = -6.
        Focus = C = P = tr_mirrorSetup.position;
        Focus.x = P.x - focalLength;
        C.x = Focus.x - focalLength;
    }

    void SetBoundsForCandle()
    {
        float y = vec_minimumBoundOfCandle.y;
        float z = vec_minimumBoundOfCandle.z;
        // Shifting 50 units past the minimum bound puts the candle below
        // vec_minimumBoundOfCandle.x, which GetRegionOfCandle classifies as region 0.
        Vector3 vec_atInfinity = vec_minimumBoundOfCandle - new Vector3(50f, 0f, 0f);
        // With C.x = -6, Focus.x = -3 and P.x = 0, the presets are x = -8 (2 units beyond C), -6
        // (at C), -4.5 (midway C–F), -3 (at F) and -1.5 (midway F–P).
        Vector3 vec_beyondC = new Vector3(C.x - 2f, y, z);
        Vector3 vec_betweenC = new Vector3(C.x, y, z);
        Vector3 vec_beyondCF = new Vector3(Mathf.Lerp(C.x, Focus.x, 0.5f), y, z);
        Vector3 vec_betweenF = new Vector3(Focus.x, y, z);
        Vector3 vec_betweenPF = new Vector3(Mathf.Lerp(Focus.x, P.x, 0.5f), y, z);

        vec_candlePositions = new Vector3[7];
        // Index 0 (the "all" tab) reuses the beyond-C preset; indices 1 to 6 follow the tab order
        // from CreateUI.
        vec_candlePositions[0] = vec_beyondC;
        vec_candlePositions[1] = vec_atInfinity;
        vec_candlePositions[2] = vec_beyondC;
        vec_candlePositions[3] = vec_betweenC;
        vec_candlePositions[4] = vec_beyondCF;
        vec_candlePositions[5] = vec_betweenF;
        vec_candlePositions[6] = vec_betweenPF;
    }

    void SetFocalPointIndicators()
    {
        // Only the anchored x is replaced, so all three markers keep the first marker's y.
        Vector3 pivotAnchors = tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;

        // for pole
        pivotAnchors.x = P.x;
        tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition = pivotAnchors;

        // for Focus
        pivotAnchors.x = Focus.x;
        tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition = pivotAnchors;

        // for C
        pivotAnchors.x = C.x;
        tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition = pivotAnchors;
    }

    void SubscribeEvents()
    {
        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
        CameraManager.OnCameraChange += OnCameraChange;
    }

    void UnsubscribeEvents()
    {
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
        CameraManager.OnCameraChange -= OnCameraChange;
    }

    /// <summary>
    /// Tab 8 is ignored; other tab numbers are shifted down by one, so tab 3 becomes index 2.
    /// CancelInvoke drops any SwitchTab or ShowTip still pending from the previous tab.
    /// </summary>
    void OnTabChange(int _prevTab, int _currentTab)
    {
        if (_currentTab == 8) return;

        CancelInvoke();
        isTipShown = false;

        currentTab = (short)(_currentTab - 1);

        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);

        // The layout switch is delayed 0.1 s after starting the camera move, and runs through
        // Invoke so a later tab change can cancel it.
        Invoke("SwitchTab", 0.1f);
    }

    void SwitchTab()
    {
        // Builds the toggle name for this tab, for example index 2 gives "rayInTab3".
        string str_ray = "rayInTab" + (currentTab + 1).ToString();
        go_rayDiagrams.SetActive(parameterData.toggle[str_ray].isOn);

        if (currentTab == 1)
            tr_candleCamera.localPosition = new Vector3(6f, 2.05f, 0f);
        else
            tr_candleCamera.localPosition = new Vector3(6f, 1.78f, 0f);

        // A zero entry means this tab has no stored screen position yet.
        if (vec_screenPositionsInTabs[currentTab] != vec_zero)
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];

        // Restores the candle to where it was last left in this tab, otherwise to the tab's
        // preset.
        if (vec_candlePositionsInTabs[currentTab] != vec_zero)
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        else
            tr_candleSetup.position = vec_candlePositions[currentTab];

        // Only tab 0 enables the candle collider, so only there can the candle be dragged. Tab 1
        // hides the candle model and plays the point flame instead of the full flame.
        switch (currentTab)
        {
            case 0:
                go_candle.SetActive(true);
                bc_candle.enabled = true;
                ps_flame.Play(true);
                ps_pointFlame.Stop(true);
                break;
            case 1:
                go_candle.SetActive(false);
                bc_candle.enabled = false;
                ps_flame.Stop(true);
                ps_pointFlame.Play(true);
                break;
            default:
                go_candle.SetActive(true);
                bc_candle.enabled = false;
                ps_flame.Play(true);
                ps_pointFlame.Stop(true);
                break;
        }

        scr_uiSignifierCandle.enabled = (currentTab == 0);

        // Tabs 5 and 6 show the tip automatically after 1 s, without waiting for the screen to
        // reach the image.
        if (currentTab == 5 || currentTab == 6)
            Invoke("ShowTip", 1f);

        DrawRayDiagramAndImage();
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
        isTipShown = true;
    }

    /// <summary>
    /// Every tab has only its own toggle, so whichever toggle changed decides the ray diagram's
    /// visibility.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }
    #endregion

    #region DRAG
    void OnDragStart(PointerData _pointerData)
    {
        // Objects are identified by name, so the pressed object must be named exactly like the
        // candle or screen setup transform.
        if (_pointerData.pressingObject == null) return;

        if (_pointerData.pressingObject.name == str_candle)
        {
            // Takes the object's screen depth so ScreenToWorldPoint lands on the object's plane.
            // The stored offset keeps the object from jumping so its pivot sits under the pointer.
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

    void OnDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) return;

        if (_pointerData.pressingObject.name == str_candle)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            // Re-applies the offset from OnDragStart, so the candle keeps its grab point relative
            // to the pointer.
            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minimumBoundOfCandle, vec_maximumBoundOfCandle);

            // Snaps to C or F within 0.1 units so the exact-equality regions 2 and 4 in
            // GetRegionOfCandle can be reached. Example with C.x = -6: dragging to -5.95 snaps to
            // -6 and gives region 2. C is checked first.
            if (vec_worldPos.x > C.x - 0.1f && vec_worldPos.x < C.x + 0.1f)
                vec_worldPos.x = C.x;
            else if (vec_worldPos.x > Focus.x - 0.1f && vec_worldPos.x < Focus.x + 0.1f)
                vec_worldPos.x = Focus.x;

            tr_candleSetup.position = vec_worldPos;

            DrawRayDiagramAndImage();

        }
        else if (_pointerData.pressingObject.name == str_screen)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

            // The screen is clamped only to its box; unlike the candle it has no snapping.
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundOfScreen, vec_maxBoundOfScreen);

            tr_screenSetup.position = vec_worldPos;
            // A screen move only updates the image view; the rays stay the same because they
            // depend on the candle alone.
            WhenScreenMoves();
        }
    }
    #endregion

    #region LOGIC
    void DrawRayDiagramAndImage()
    {
        // Records the candle position for the current tab so SwitchTab can restore it on return.
        vec_candlePositionsInTabs[currentTab] = tr_candleSetup.position;

        candleOrigin = tr_candleOrigin.position;
        candleOriginBelow = tr_candleBelow.position;
        mirrorOrigin = tr_mirrorSetup.position;
        ClearRays();

        regionOfCandle = GetRegionOfCandle();

        // At or past the pole the old rays stay cleared and no image is computed;
        // vec_imagePosition keeps its previous value.
        if (regionOfCandle == -1) return;

        DrawRays();

        // Must follow DrawRays, because CalculateImagePosition reads the line renderers that
        // DrawRays has just filled.
        DrawImageWhenCandleMoves();

        WhenScreenMoves();
    }

    void ClearRays()
    {
        lr_rayThroughPrincipleAxis.positionCount = 0;
        ls_pointsForPrincipleAxisRay.Clear();

        lr_rayParallel.positionCount = 0;
        ls_pointsForParallelRay.Clear();

        lr_rayThroughC.positionCount = 0;
        ls_pointsForRayThroughC.Clear();

        // Only the arrows switched on last time are hidden, and the counter restarts for the next
        // PlaceArrowsOnLR calls.
        for (int i = 0; i < numberOfArrowsUsed; i++)
        {
            tr_arrows[i].gameObject.SetActive(false);
        }
        numberOfArrowsUsed = 0;
    }

    short GetRegionOfCandle()
    {
        Vector3 vec_candlePos = tr_candleSetup.position;

        Vector3 vec_screenPos = tr_screenSetup.position;

        // Tests run in order, so each later branch assumes the earlier ones failed. For example,
        // region 5 applies to any x above Focus.x and below P.x. Regions 2 and 4 need exact
        // equality, which the drag snapping provides.
        if (vec_candlePos.x < vec_minimumBoundOfCandle.x)
        {
            return 0;
        }
        else if (vec_candlePos.x < C.x)
        {
            return 1;
        }
        else if (vec_candlePos.x == C.x)
        {
            return 2;
        }
        else if (vec_candlePos.x > C.x && vec_candlePos.x < Focus.x)
        {
            return 3;
        }
        else if (vec_candlePos.x == Focus.x)
        {
            return 4;
        }
        else if (vec_candlePos.x < P.x)
        {
            return 5;
        }
        else
        {
            return -1;
        }
    }

    void DrawRays()
    {
        // Fills the parallel and through-C point lists for the current region, then adds the
        // principal-axis points.
        GetLineRendererPoints();
        DrawPrincipleAxisRay();

        // Arrows are placed before any point is removed, so each segment, including the
        // candle-to-mirror part of the axis ray, gets an arrow. With at most three points per
        // list, the six arrows are never exceeded.
        PlaceArrowsOnLR(ls_pointsForPrincipleAxisRay);
        PlaceArrowsOnLR(ls_pointsForParallelRay);
        PlaceArrowsOnLR(ls_pointsForRayThroughC);

        // Drops the candle point, so the axis ray is drawn only from the mirror outward, while its
        // first arrow stays on the removed segment.
        ls_pointsForPrincipleAxisRay.RemoveAt(0);
        lr_rayThroughPrincipleAxis.positionCount = ls_pointsForPrincipleAxisRay.Count;
        lr_rayThroughPrincipleAxis.SetPositions(ls_pointsForPrincipleAxisRay.ToArray());

        lr_rayParallel.positionCount = ls_pointsForParallelRay.Count;
        lr_rayParallel.SetPositions(ls_pointsForParallelRay.ToArray());

        // If the through-C ray ends exactly at C, that last leg is dropped. If instead its
        // outgoing leg points the same way as its incoming leg from the mirror, the first point is
        // dropped so the same line is not drawn twice.
        if (ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] == C)
            ls_pointsForRayThroughC.RemoveAt(ls_pointsForRayThroughC.Count - 1);
        else if (Mathf.Approximately(Vector3.Dot((ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] - ls_pointsForRayThroughC[1]).normalized
            , (ls_pointsForRayThroughC[0] - ls_pointsForRayThroughC[1]).normalized), 1f))
            ls_pointsForRayThroughC.RemoveAt(0);

        lr_rayThroughC.positionCount = ls_pointsForRayThroughC.Count;
        lr_rayThroughC.SetPositions(ls_pointsForRayThroughC.ToArray());
    }

    /// <summary>
    /// Depending on the region of the candle's(object) position,
    /// this function gets the specific points used for drawing ray diagram.
    /// </summary>
    void GetLineRendererPoints()
    {
        // Each region method appends points to both ray lists; region -1 never gets here because
        // DrawRayDiagramAndImage returns first.
        switch (regionOfCandle)
        {
            case 0:
                AtInfinity();
                break;

            case 1:
                BeyondC();
                break;

            case 2:
                AtC();
                break;

            case 3:
                BetweenCF();
                break;

            case 4:
                AtF();
                break;

            case 5:
                BetweenPF();
                break;
        }
    }

    void DrawPrincipleAxisRay()
    {
        ls_pointsForPrincipleAxisRay.Add(candleOrigin);
        ls_pointsForPrincipleAxisRay.Add(mirrorOrigin);
        // The third point is a fixed far x on the candle's height and depth, so the axis ray runs
        // from the candle to the mirror and on past it.
        ls_pointsForPrincipleAxisRay.Add(new Vector3(-54.6f, candleOrigin.y, candleOrigin.z));
    }

    /// <summary>
    /// Both rays travel along the candle's right axis and, after hitting the mirror, are aimed at
    /// the focus, so they meet at Focus, the position GetImagePosition uses for region 0.
    /// </summary>
    void AtInfinity()
    {
        ls_pointsForParallelRay.Add(candleOriginBelow);

        direction = tr_candleSetup.right;
        
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForParallelRay.Add(hit.point);

            direction = Focus - ls_pointsForParallelRay[1];

            // The reflected leg is twice the hit-to-focus vector, so it ends as far past the focus
            // as the hit point is before it.
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 2f);
        }

        // Start of the second parallel ray: the flame origin reflected above itself across the
        // below point, so the two rays are spaced evenly around the flame.
        ls_pointsForRayThroughC.Add(candleOrigin + (candleOrigin - candleOriginBelow));

        direction = tr_candleSetup.right;


        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForRayThroughC.Add(hit.point);

            direction = Focus - ls_pointsForRayThroughC[1];

            ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + direction * 2f);
        }
    }

    /// <summary>
    /// The parallel ray reflects through the focus. The second ray is aimed at C and returns along
    /// itself. If the cast toward C hits nothing, the ray is aimed at the focus instead and leaves
    /// the mirror along -tr_mirrorSetup.right.
    /// </summary>
    void BeyondC()
    {
        ls_pointsForParallelRay.Add(candleOriginBelow);

        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForParallelRay.Add(hit.point);

            direction = Focus - ls_pointsForParallelRay[1];

            // A long extension so that the reflected leg crosses the other ray's last leg, which
            // is where CalculateImagePosition intersects them.
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 20f);
        }

        ls_pointsForRayThroughC.Add(candleOriginBelow);

        direction = C - ls_pointsForRayThroughC[0];


        // When the cast hits a non-mirror collider, the ray keeps only its start point, and the
        // focus fallback is not tried.
        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);

                // C is added as the end point; DrawRays drops it again, so only the incoming leg
                // to the mirror is drawn and used.
                ls_pointsForRayThroughC.Add(C);
            }
        }
        else
        {
            direction = Focus - ls_pointsForRayThroughC[0];

            if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);

                direction = -tr_mirrorSetup.right;

                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + direction * 35f);
            }
        }
    }

    /// <summary>
    /// With the candle at C, the ray through the focus returns parallel to the axis, ending at the
    /// candle's x. The parallel ray is aimed from its mirror hit to that same end point, so both
    /// rays meet there.
    /// </summary>
    void AtC()
    {
        ls_pointsForRayThroughC.Add(candleOriginBelow);

        direction = Focus - ls_pointsForRayThroughC[0];


        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForRayThroughC.Add(hit.point);

            direction = ls_pointsForRayThroughC[1];
            // Keeps the hit point's y and z but moves x to the candle, giving a return leg
            // parallel to the axis.
            direction.x = candleOrigin.x;

            ls_pointsForRayThroughC.Add(direction);
        }

        ls_pointsForParallelRay.Add(candleOriginBelow);

        direction = tr_candleSetup.right;


        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForParallelRay.Add(hit.point);

            // Reads the through-C end point before it is extended below, so the rays cross exactly
            // at the unextended point.
            ls_pointsForParallelRay.Add(ls_pointsForRayThroughC[2]);
        }

        // Extends each ray's last leg to eleven times its length, from the mirror hit through the
        // meeting point, so it keeps going past the meeting point.
        direction = ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 1] - ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 2];
        ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 1] += direction * 10f;

        direction = ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] - ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 2];
        ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] += direction * 10f;

    }

    void BetweenCF()
    {
        ls_pointsForParallelRay.Add(candleOriginBelow);

        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForParallelRay.Add(hit.point);

            direction = Focus - ls_pointsForParallelRay[1];

            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 20f);
        }

        ls_pointsForRayThroughC.Add(candleOriginBelow);

        // The direction points from C through the candle base, so the cast continues away from C
        // toward the mirror; the reflection is the reversed direction.
        direction = ls_pointsForRayThroughC[0] - C;


        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);

                direction = -direction;

                // The reflected leg is 25 times the C-to-candle vector, which is long enough to
                // cross the parallel ray's reflected leg.
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + direction * 25f);
            }
        }
        else
        {
            direction = Focus - ls_pointsForRayThroughC[0];

            if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);

                direction = -tr_mirrorSetup.right;

                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + direction * 35f);
            }
        }
    }

    /// <summary>
    /// Same rays as BetweenCF, with a 24-times reflected leg and no focus fallback when the cast
    /// misses the mirror.
    /// </summary>
    void AtF()
    {
        ls_pointsForParallelRay.Add(candleOriginBelow);

        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForParallelRay.Add(hit.point);

            direction = Focus - ls_pointsForParallelRay[1];

            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 20f);
        }

        ls_pointsForRayThroughC.Add(candleOriginBelow);

        direction = ls_pointsForRayThroughC[0] - C;

        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForRayThroughC.Add(hit.point);

            direction = -direction;
 
            ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + direction * 24f);
        }
    }

    /// <summary>
    /// The incident ray runs from the candle base straight to the pole. The outgoing direction is
    /// the pole-to-flame direction turned by the signed angle between the two legs around the
    /// mirror's forward axis, then extended 35 units.
    /// </summary>
    void BetweenPF()
    {
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = P - ls_pointsForParallelRay[0];
        ls_pointsForParallelRay.Add(P);


        float angle = GetAngle(ls_pointsForParallelRay[1], ls_pointsForParallelRay[0], candleOrigin);

        direction = Quaternion.AngleAxis(-angle, tr_mirrorSetup.forward) * (candleOrigin - ls_pointsForParallelRay[1]).normalized;


        ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 35f);

        ls_pointsForRayThroughC.Add(candleOriginBelow);

        direction = ls_pointsForRayThroughC[0] - C;

        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror)
        {
            ls_pointsForRayThroughC.Add(hit.point);

            direction = -direction;

            ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + direction * 20f);
        }
    }

    /// <summary>
    /// Vector3.Angle is unsigned (0 to 180 degrees); the result is negated when the second point
    /// lies below the first. Example: a segment heading down at 45 degrees gives -45.
    /// </summary>
    float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);

        // if below the pole
        if (_point2.y < _point1.y)
            return -angle;

        return angle;
    }

    /// <summary>
    /// Unsigned version of GetAngle, used where only the size of the angle matters.
    /// </summary>
    float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        return Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
    }

    /// <summary>
    /// For each consecutive pair of points, places one arrow 15% of the way along the segment. The
    /// arrow is turned by the segment's signed angle from world +x around the candle's forward
    /// axis. Example: a segment from (0,0) to (1,-1) gets an arrow at (0.15,-0.15) rotated -45
    /// degrees.
    /// </summary>
    void PlaceArrowsOnLR(List<Vector3> _lr)
    {
        int rayCount = _lr.Count;

        for (int i = 0; i < rayCount - 1; i++)
        {
            Vector3 mainRay = _lr[i];
            Vector3 curentRay = _lr[i + 1];
            Vector3 lrLerper = Vector3.Lerp(mainRay, curentRay, 0.15f);
            // The reference point one unit along +x makes GetAngle measure the segment against the
            // horizontal, negative when the segment goes down.
            float angle = GetAngle(mainRay, mainRay + new Vector3(1f, 0, 0), curentRay);
            Quaternion rotationOfArrow = Quaternion.AngleAxis(angle, tr_candleSetup.forward);

            tr_arrows[numberOfArrowsUsed].position = lrLerper;
            tr_arrows[numberOfArrowsUsed].rotation = rotationOfArrow;
            tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);
            numberOfArrowsUsed++;
        }
    }

    /// <summary>
    /// The mirror camera is refreshed first. Then the image position is computed and the indicator
    /// placed. The candle camera size and the screen height follow.
    /// </summary>
    void DrawImageWhenCandleMoves()
    {
        UpdateMirrorCamera();

        GetImagePosition();

        SetPositionOfImagePositionIndicator();

        if (regionOfCandle == -1) return;

        SetCameraOrthographicSize();

        SetImagePosition();
    }

    void OnCameraChange()
    {
        UpdateMirrorCamera();
    }

    void UpdateMirrorCamera()
    {
        // Measures the angle between the mirror's forward axis and the direction from the main
        // camera to the mirror.
        float angle = GetPositiveAngle(tr_mirrorSetup.position
            , tr_mirrorSetup.position - tr_mirrorSetup.forward, CameraManager.tr_mainCamera.position);

        // Sets an absolute world rotation about the mirror's up axis, so the mirror camera turns
        // with the viewer. SetMirrorCameraOrthograhicSize may then flip it.
        cam_mirrorForCandle.transform.rotation = Quaternion.AngleAxis(-angle, tr_mirrorSetup.up);

        SetMirrorCameraOrthograhicSize();
    }

    void SetMirrorCameraOrthograhicSize()
    {
        // Uses whichever of candle and screen has the larger x, that is, the one nearer the
        // mirror.
        Transform tr_objectToMirror = tr_candleSetup.position.x > tr_screenSetup.position.x ? tr_candleSetup : tr_screenSetup;

        // Beyond the focus the mirror view is rolled 180 degrees and its field of view grows with
        // distance. Example: Focus.x = -3, minimum bound x = -10 and object x = -6.5 give t = 0.5
        // and 80 degrees. Mathf.Lerp clamps t to 0 to 1.
        if (tr_objectToMirror.position.x < Focus.x)
        {
            cam_mirrorForCandle.transform.eulerAngles -= new Vector3(0, 0, 180);

            float percentInCByP = (Focus.x - tr_objectToMirror.position.x) / (Focus.x - vec_minimumBoundOfCandle.x);

            cam_mirrorForCandle.fieldOfView = Mathf.Lerp(10, 150, percentInCByP);
        }

        else
        {
            // Between the pole and the focus the field of view shrinks from 125 at the pole to 3
            // at the focus. Example: P.x = 0, Focus.x = -3 and object x = -1.5 give 64 degrees.
            float percentInFByPole = (P.x - tr_objectToMirror.position.x) / (P.x - Focus.x);
            cam_mirrorForCandle.fieldOfView = Mathf.Lerp(125, 3, percentInFByPole);
        }
    }

    void GetImagePosition()
    {
        // Regions 1 to 3 intersect the rays. Region 0 uses the focus. Regions 4 and 5 use the
        // fixed point (10, 1, 0), whose x lies outside the indicator range, so the indicator is
        // hidden.
        switch (regionOfCandle)
        {
            case 0:
                vec_imagePosition = Focus;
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
                vec_imagePosition = new Vector3(10, 1, 0);
                break;

            case 5:
                vec_imagePosition = new Vector3(10, 1, 0);
                break;
        }
    }

    void SetPositionOfImagePositionIndicator()
    {
        Vector3 vec_pos = tr_indicatorForImagePosition.position;
        vec_pos.x = vec_imagePosition.x;

        // The indicator is shown only for image x strictly between -4.6 and 4; otherwise it is
        // hidden and keeps its old position.
        if (vec_pos.x > -4.6f && vec_pos.x < 4f)
        {
            tr_indicatorForImagePosition.position = vec_pos;
            tr_indicatorForImagePosition.gameObject.SetActive(true);
        }
        else
        {
            tr_indicatorForImagePosition.gameObject.SetActive(false);
        }
    }

    Vector3 CalculateImagePosition()
    {
        // Reads the line renderers, not the point lists, so the trimmed rays from DrawRays are
        // used. A ray with fewer than two positions falls back to (10, 1, 0).
        if (lr_rayParallel.positionCount > 1 && lr_rayThroughC.positionCount > 1)
        {
            return CalculateIntersectingPoint(lr_rayParallel.GetPosition(lr_rayParallel.positionCount - 2), lr_rayParallel.GetPosition(lr_rayParallel.positionCount - 1),
            lr_rayThroughC.GetPosition(lr_rayThroughC.positionCount - 2), lr_rayThroughC.GetPosition(lr_rayThroughC.positionCount - 1));
        }

        else
        {
            return new Vector3(10, 1, 0);
        }
    }

    /// <summary>
    /// Intersects two infinite lines in the XY plane, each given by two points, written as a·x −
    /// b·y + c = 0. Example: (0,0)–(1,1) and (0,2)–(2,0) give d = -4 and the point (1, 1). Parallel
    /// lines (d = 0) give x = 0 and y = 0. Z is taken from the flame origin.
    /// </summary>
    Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22)
    {
        // find slope and intercept between the first 2 points
        float a1 = _point12.y - _point11.y;
        float b1 = _point12.x - _point11.x;
        float c1 = (b1 * _point11.y) - (a1 * _point11.x);

        // find slope and intercept between the second 2 points
        float a2 = _point22.y - _point21.y;
        float b2 = _point22.x - _point21.x;
        float c2 = (b2 * _point21.y) - (a2 * _point21.x);

        Vector3 intersection_pt;

        // find intersection
        float d = (a2 * b1) - (a1 * b2);

        if (d == 0)
            intersection_pt.x = 0;
        else
        {
            intersection_pt.x = ((b2 * c1) - (b1 * c2)) / ((a2 * b1) - (a1 * b2));
        }

        float d1 = (a2 * b1) - (a1 * b2);

        if (d1 == 0)
            intersection_pt.y = 0;
        else
        {
            intersection_pt.y = ((a2 * c1) - (a1 * c2)) / ((a2 * b1) - (a1 * b2));
        }

        intersection_pt.z = candleOrigin.z;

        return intersection_pt;
    }

    void SetCameraOrthographicSize()
    {
        // variables to control orthographic size
        float limitForObjectWithinImageRange = 3;
        // Fraction of a 3-unit range by which the screen is off the image. Example: 1.5 units off
        // gives 0.5.
        float percentOfScreenFromImagePosition = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / limitForObjectWithinImageRange;

        float enlargedToDimishedOrthographicSize;

        // Regions 4 and 5 use a fixed size of 50.
        if (regionOfCandle > 3)
            enlargedToDimishedOrthographicSize = 50;
        else
        {
            // Blends from the diminished size at the minimum bound to the enlarged size at the
            // focus. The size then drops by up to 0.25 as the screen moves off the image. Example:
            // sizes 1 and 3, bound -10, focus -3 and candle -6.5 give level1 = 2, level2 = 1.75,
            // and 1.875 with the screen 1.5 units off.
            float level1 = Mathf.Lerp(orthographicSizeForDimishedImage, orthographicSizeForEnlargedImage, (candleOrigin.x - vec_minimumBoundOfCandle.x) / (Focus.x - vec_minimumBoundOfCandle.x));
            float level2 = level1 - 0.25f;

            enlargedToDimishedOrthographicSize = Mathf.Lerp(level1, level2, percentOfScreenFromImagePosition);
        }

        cam_candle.orthographicSize = enlargedToDimishedOrthographicSize;
    }

    /// <summary>
    /// Moves only the screen child's y to the image height, leaving its x and z alone.
    /// </summary>
    void SetImagePosition()
    {
        Vector3 tempPos = tr_screen.position;
        tempPos.y = vec_imagePosition.y;
        tr_screen.position = tempPos;
    }

    /// <summary>
    /// Runs on both screen drags and candle updates. It records the screen position for the tab,
    /// then refreshes the mirror camera, blur, size and highlight.
    /// </summary>
    void WhenScreenMoves()
    {
        vec_screenPositionsInTabs[currentTab] = tr_screenSetup.position;

        // Called directly, so the mirror camera also updates when the screen becomes the object
        // nearest the mirror.
        OnCameraChange();

        DrawImageWhenScreenMoves();

        CheckWheatherScreenEnteredImageArea();
    }

    void DrawImageWhenScreenMoves()
    {
        MakeImageBlur();

        SetCameraOrthographicSize();
    }

    void MakeImageBlur()
    {
        // The further the screen is from the image position (relative to limitForScreenToBeBlurr),
        // the more blur iterations are applied to the camera (cam_candle).

        float limitForScreenToBeBlurr = 1f;

        // Distance in units over a 1-unit range. Example: 0.5 units off gives 8 blur iterations,
        // and 1 unit or more gives the maximum of 15, because Mathf.Lerp clamps.
        float screenDistanceFromImagePositionInPercent = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / limitForScreenToBeBlurr;

        float minBlurr = 1;
        float maxBlurr = 15;

        float iterations = Mathf.Lerp(minBlurr, maxBlurr, screenDistanceFromImagePositionInPercent);

        blur_camera.blurIterations = iterations;
    }

    void CheckWheatherScreenEnteredImageArea()
    {
        float screenPosX = tr_screenSetup.position.x;
        float limitOfScreenToMakeBlurr = vec_imagePosition.x;

        // The screen counts as in position within ±0.05 units of the image x. The tip then shows
        // at most once per tab, because ShowTip sets isTipShown.
        if (screenPosX > limitOfScreenToMakeBlurr - 0.05f && screenPosX < limitOfScreenToMakeBlurr + 0.05f)
        {
            mr_screenBoard.material.color = col_screenStandInCorrectPosition;

            if (!isTipShown)
                ShowTip();
        }
        else
            mr_screenBoard.material.color = col_screenBoardDefault;
    }
    #endregion
}
