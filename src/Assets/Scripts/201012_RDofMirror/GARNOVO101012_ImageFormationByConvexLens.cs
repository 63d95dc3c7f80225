/*
 * Runs an interactive convex-lens scene: a candle and a screen are dragged along x, line renderers
 * trace rays from the candle through the lens, and the point where two rays cross becomes the
 * image position. Start gets child references, builds seven UI tabs with one ray toggle each,
 * derives the F and 2F points from the lens position and focalLength, applies tab 0 and then
 * subscribes to UI, input and camera events. Each redraw records the candle position for the
 * current tab, sorts the candle into a region and fills the line renderers, and only then reads
 * them back to intersect the rays. The image position then drives the indicator, the candle
 * camera's orthographic size, the blur, the screen's y position and the screen board highlight.
 */
using UnityEngine;
using PelmeLix;
using UnityStandardAssets.ImageEffects;

public class GARNOVO101012_ImageFormationByConvexLens : MonoBehaviour
{
    /// <summary>
    /// Location and look-at target passed to CameraManager.ChangeCameraWindow on every tab change.
    /// </summary>
    [SerializeField] Transform tr_cameraTarget;
    [SerializeField] Transform tr_cameraLocation;

    [Header("Candle")]
    [SerializeField] Camera cam_candle;
    [SerializeField] Transform tr_candleSetup;
    /// <summary>
    /// Drag clamp box for the candle; its min x also marks region 0 and anchors the orthographic
    /// size lerp, and its max x anchors the lens camera's field of view.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundForCandle;
    [SerializeField] Vector3 vec_maxBoundForCandle;
    /// <summary>
    /// End values of the orthographic size lerp, reached with the candle at its min bound and at F1
    /// respectively.
    /// </summary>
    [SerializeField] float orthographicSizeForDiminishedImage;
    [SerializeField] float orthographicSizeForEnlargedImage;

    [Header("Screen")]
    [SerializeField] Transform tr_screenSetup;
    [SerializeField] Vector3 vec_minBoundForScreen;
    [SerializeField] Vector3 vec_maxBoundForScreen;

    [Header("Lens")]
    [SerializeField] Transform tr_lensSetup;

    [Header("Ray diagrams")]
    [SerializeField] GameObject go_rayDiagrams;
    /// <summary>
    /// A ray bends only when a raycast within this mask and distance hits a collider whose name
    /// equals the lens setup's name.
    /// </summary>
    [SerializeField] LayerMask lm_rayHitLayer;
    [SerializeField] float raycastMaxDistance;

    [Space(20)]
    [SerializeField] float focalLength;

    [Header("Indicators")]
    [SerializeField] Transform tr_indicatorsForFocalPoints;
    [SerializeField] Transform tr_indicatorForImagePosition;

    //Parameters
    ParameterData parameterData;

    //Components
    Transform tr_camCandle;
    BlurOptimized blur_camera;
    GameObject go_candle;
    Transform tr_candleOrigin;
    Transform tr_candleAbove;
    Transform tr_candleBelow;
    ParticleSystem ps_flame;
    ParticleSystem ps_pointFlame;
    /// <summary>
    /// Preset candle position for each of the seven tabs, built from the focal points.
    /// </summary>
    Vector3[] vec_candlePositions;
    BoxCollider bc_candleSetup;
    Vector3 vec_candleOrigin;
    Vector3 vec_candleAbove;
    Vector3 vec_candleBelow;
    /// <summary>
    /// Offset from the pointer's world point to the candle at drag start, so the candle keeps its
    /// grip point instead of jumping under the pointer.
    /// </summary>
    Vector3 vec_dragOffsetForCandle;
    string str_candle = "";

    Transform tr_screen;
    MeshRenderer mr_screenBoard;
    Color32 col_defaultScreenStand;
    Color32 col_highlightScreenStand;
    Vector3 vec_dragOffsetForScreen;
    /// <summary>
    /// Where the rays meet, or a fixed point for regions 0 and 4 or when a ray did not reach the
    /// lens.
    /// </summary>
    Vector3 vec_imagePosition;
    string str_screen = "";

    Transform tr_lensCamera;
    Camera cam_lens;
    Vector3 vec_lensOrigin;
    string str_lens = "";

    Vector3 vec_origin;
    Vector3 vec_F1;
    Vector3 vec_2F1;
    Vector3 vec_F2;
    Vector3 vec_2F2;

    LineRenderer lr_defaultRay;
    LineRenderer lr_parallelRay;
    LineRenderer lr_rayThroughOrigin;
    Transform[] tr_arrows;
    RaycastHit hit;
    /// <summary>
    /// Scratch values shared by all ray builders; each ray overwrites them before use.
    /// </summary>
    Vector3 direction;
    Vector3 mirrorOrigin;
    /// <summary>
    /// Number of arrows activated since the last ClearRays; ClearRays hides only these.
    /// </summary>
    short numberOfArrowsUsed;

    Vector3 vec_screenPos;
    /// <summary>
    /// Also the working position that OnDrag clamps and CandleSnapping adjusts before it is applied
    /// to the candle.
    /// </summary>
    Vector3 vec_worldPos;

    string str_all = "all";
    string str_rayInTab1 = "rayInTab1";

    string str_atInfinity = "atInfinity";
    string str_rayInTab2 = "rayInTab2";

    string str_beyond2F1 = "beyond2F1";
    string str_rayInTab3 = "rayInTab3";

    string str_at2F1 = "at2F1";
    string str_rayInTab4 = "rayInTab4";

    string str_between2F1F1 = "between2F1F1";
    string str_rayInTab5 = "rayInTab5";

    string str_atF1 = "atF1";
    string str_rayInTab6 = "rayInTab6";

    string str_betweenF1O = "betweenF1O";
    string str_rayInTab7 = "rayInTab7";

    /// <summary>
    /// Last candle position per tab, written on every redraw; an all-zero entry counts as nothing
    /// stored, so SwitchTab falls back to the preset.
    /// </summary>
    Vector3[] vec_candlePositionsInTabs = new Vector3[7] {
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f)
    };

    /// <summary>
    /// Last screen position per tab, written in WhenScreenMoves; an all-zero entry leaves the
    /// screen where it is on a tab switch.
    /// </summary>
    Vector3[] vec_screenPositionsInTabs = new Vector3[7] {
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f)
    };

    /// <summary>
    /// 0 to 5 from GetRegionOfCandle, or -1 when the candle is at or right of the lens centre.
    /// </summary>
    short regionOfCandle;
    /// <summary>
    /// Zero-based; UI tab numbers are one higher.
    /// </summary>
    short currentTab;

    /// <summary>
    /// Keeps ShowTip from firing again until the next tab change resets it.
    /// </summary>
    bool isTipShown = false;

    /// <summary>
    /// Points are collected here first and copied into the line renderers in DrawRays.
    /// </summary>
    System.Collections.Generic.List<Vector3> ls_pointsForDefaultRay = new System.Collections.Generic.List<Vector3>();
    System.Collections.Generic.List<Vector3> ls_pointsForParallelRay = new System.Collections.Generic.List<Vector3>();
    System.Collections.Generic.List<Vector3> ls_pointsForRayThroughOrigin = new System.Collections.Generic.List<Vector3>();

    Vector3 vec_zero = new Vector3(0.0f, 0.0f, 0.0f);

    #region MONOBEHAVIOUR
    /// <summary>
    /// Order matters: references must exist before the UI is built, and SetInitialParameters reads
    /// parameterData from CreateUI.
    /// </summary>
    void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void OnDestroy()
    {
        // The events are static, so unsubscribing keeps them from calling into a destroyed object.
        UnsubscribeEvents();
    }
    #endregion

    #region INITIALIZING
    /// <summary>
    /// Relies on fixed child order: lens camera at index 1, candle parts at 0 to 5, screen at 0 and
    /// board under child 2, three line renderers at 0 to 2 and five arrows at 3 to 7.
    /// </summary>
    void GetReferences()
    {
        tr_lensCamera = tr_lensSetup.GetChild(1);
        cam_lens = tr_lensCamera.GetComponent<Camera>();

        tr_camCandle = cam_candle.transform;

        go_candle = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleAbove = tr_candleSetup.GetChild(2);
        tr_candleBelow = tr_candleSetup.GetChild(3);
        ps_flame = tr_candleSetup.GetChild(4).GetComponent<ParticleSystem>();
        ps_pointFlame = tr_candleSetup.GetChild(5).GetComponent<ParticleSystem>();
        blur_camera = cam_candle.GetComponent<BlurOptimized>();
        bc_candleSetup = tr_candleSetup.GetComponent<BoxCollider>();
        
        tr_screen = tr_screenSetup.GetChild(0);
        mr_screenBoard = tr_screenSetup.GetChild(2).GetChild(0).GetComponent<MeshRenderer>();

        lr_defaultRay = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_parallelRay = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughOrigin = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();

        // Five arrows cover the most segments ever drawn: one on the axis ray plus two each on the
        // other rays in the at-infinity case.
        tr_arrows = new Transform[5];
        for (int i = 3; i < 8; i++) {
            tr_arrows[i - 3] = go_rayDiagrams.transform.GetChild(i);
        }
    }

    /// <summary>
    /// Each toggle is named rayInTab plus the tab number 1 to 7; SwitchTab rebuilds that name from
    /// currentTab, so the names must stay in step.
    /// </summary>
    void CreateUI()
    {
        UIManager.AddTab(str_all);
        UIManager.AddToggle(str_all, str_rayInTab1, false);

        UIManager.AddTab(str_atInfinity);
        UIManager.AddToggle(str_atInfinity, str_rayInTab2, false);

        UIManager.AddTab(str_beyond2F1);
        UIManager.AddToggle(str_beyond2F1, str_rayInTab3, false);

        UIManager.AddTab(str_at2F1);
        UIManager.AddToggle(str_at2F1, str_rayInTab4, false);

        UIManager.AddTab(str_between2F1F1);
        UIManager.AddToggle(str_between2F1F1, str_rayInTab5, false);

        UIManager.AddTab(str_atF1);
        UIManager.AddToggle(str_atF1, str_rayInTab6, false);

        UIManager.AddTab(str_betweenF1O);
        UIManager.AddToggle(str_betweenF1O, str_rayInTab7, false);

        // Fetched after every toggle exists so that it holds all seven.
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters()
    {
        // Names are kept for comparison with the pressed object and the raycast collider.
        str_candle = tr_candleSetup.name;
        col_defaultScreenStand = mr_screenBoard.material.color;
        col_highlightScreenStand = new Color32(0, 255, 0, 255);
        str_screen = tr_screenSetup.name;
        str_lens = tr_lensSetup.name;

        // The focal points must exist before the indicators and candle presets, which read them;
        // SwitchTab then applies tab 0 because currentTab starts at 0.
        SetFocalPoints();
        SetIndicatorsForFocalPoints();
        SetCandlePositionsForDifferentTabs();
        SwitchTab();
    }

    /// <summary>
    /// With the lens at x = 0 and focalLength 3: F1 = -3, 2F1 = -6, F2 = 3, 2F2 = 6; y and z stay
    /// those of the lens.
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
    /// Index by tab: 0 and 2 sit 2 units beyond 2F1, 1 sits 18 units beyond, 3 at 2F1, 4 midway to
    /// F1, 5 at F1, 6 midway to the lens; with the values above, tab 4 gets x = -4.5 and tab 6 gets
    /// x = -1.5.
    /// </summary>
    void SetCandlePositionsForDifferentTabs()
    {
        Vector3 vec_position = new Vector3(0.0f, tr_candleSetup.position.y, tr_candleSetup.position.z);
        vec_candlePositions = new Vector3[7];

        vec_position.x = vec_2F1.x - 2.0f;
        vec_candlePositions[0] = vec_position;
        vec_candlePositions[2] = vec_position;

        vec_position.x = vec_2F1.x - 18.0f;
        vec_candlePositions[1] = vec_position;

        vec_position.x = vec_2F1.x;
        vec_candlePositions[3] = vec_position;

        vec_position.x = Mathf.Lerp(vec_2F1.x, vec_F1.x, 0.5f);
        vec_candlePositions[4] = vec_position;

        vec_position.x = vec_F1.x;
        vec_candlePositions[5] = vec_position;

        vec_position.x = Mathf.Lerp(vec_F1.x, vec_origin.x, 0.5f);
        vec_candlePositions[6] = vec_position;
    }

    void SetIndicatorsForFocalPoints()
    {
        // The y of child 0's anchored position is reused for all five indicators; only x is
        // changed, in order O, F1, 2F1, F2, 2F2.
        Vector3 vec_position = (Vector3) tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;

        vec_position.x = vec_origin.x;
        tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition = vec_position;

        vec_position.x = vec_F1.x;
        tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition = vec_position;

        vec_position.x = vec_2F1.x;
        tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition = vec_position;

        vec_position.x = vec_F2.x;
        tr_indicatorsForFocalPoints.GetChild(3).GetComponent<RectTransform>().anchoredPosition = vec_position;

        vec_position.x = vec_2F2.x;
        tr_indicatorsForFocalPoints.GetChild(4).GetComponent<RectTransform>().anchoredPosition = vec_position;
    }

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
    #endregion

    #region EVENT CALLBACKS
    /// <summary>
    /// Whichever toggle changed decides whether the ray diagrams are shown.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab 8 is ignored and keeps the scene as it is.
        if (_currentTab == 8)
        {
            return;
        }

        // Cancels a pending SwitchTab or ShowTip from an earlier tab, and allows the tip to appear
        // again.
        CancelInvoke();
        isTipShown = false;
        currentTab = (short) (_currentTab - 1);
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, false);
        // SwitchTab is called by name after 0.1 seconds, so renaming it breaks this call.
        Invoke("SwitchTab", 0.1f);
    }

    /// <summary>
    /// Restores the tab's stored or preset layout, picks the candle visuals, then redraws.
    /// </summary>
    void SwitchTab() {
        string str_rayOfSelectedTab = "rayInTab" + (currentTab + 1).ToString();
        go_rayDiagrams.SetActive(parameterData.toggle[str_rayOfSelectedTab].isOn);

        // The point-flame tab, index 1, uses a lower candle camera height.
        if (currentTab == 1)
        {
            tr_camCandle.localPosition = new Vector3(6.0f, 2.052f, 0.0f);
        }
        else {
            tr_camCandle.localPosition = new Vector3(6.0f, 2.266f, 0.0f);
        }

        if (vec_screenPositionsInTabs[currentTab] != vec_zero)
        {
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];
        }

        if (vec_candlePositionsInTabs[currentTab] != vec_zero)
        {
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        }
        else
        {
            tr_candleSetup.position = vec_candlePositions[currentTab];
        }

        // Only tab 0 enables the candle setup's BoxCollider; tab 1 hides the candle mesh and swaps
        // the flame for the point flame.
        switch (currentTab)
        {
            case 0:
                go_candle.SetActive(true);
                bc_candleSetup.enabled = true;
                ps_flame.Play(true);
                ps_pointFlame.Stop(true);
                break;
            case 1:
                go_candle.SetActive(false);
                bc_candleSetup.enabled = false;
                ps_flame.Stop(true);
                ps_pointFlame.Play(true);
                break;
            default:
                go_candle.SetActive(true);
                bc_candleSetup.enabled = false;
                ps_flame.Play(true);
                ps_pointFlame.Stop(true);
                break;
        }

        // Tabs at F1 and between F1 and the lens show the tip after one second.
        if (currentTab == 5 || currentTab == 6)
        {
            Invoke("ShowTip", 1.0f);
        }
        DrawRayDiagramAndImage();
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
        isTipShown = true;
    }
    
    /// <summary>
    /// Captures the drag offset so later OnDrag calls can add it back.
    /// </summary>
    void OnDragStart(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null)
        {
            return;
        }

        if (_pointerData.pressingObject.name == str_candle)
        {
            vec_screenPos = _pointerData.screenPosition;
            // The screen point of the object supplies the depth at which the pointer is converted
            // to world space; e.g. candle x -6 and pointer world x -5.8 give an offset of -0.2.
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
    /// Moves the dragged candle or screen at the depth of its current screen position, adding the
    /// stored offset and clamping to its bounds.
    /// </summary>
    void OnDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) {
            return;
        }

        if (_pointerData.pressingObject.name == str_candle)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForCandle, vec_maxBoundForCandle);

            // 2F1 is tried first and F1 only if 2F1 did not snap; snapping is what lets the exact
            // equality checks in GetRegionOfCandle match.
            if (!CandleSnapping(vec_2F1)) {
                CandleSnapping(vec_F1);
            }

            tr_candleSetup.position = vec_worldPos;

            DrawRayDiagramAndImage();
            // On tab 0 the first candle drag shows the tip.
            if (!isTipShown && currentTab == 0) {
                ShowTip();
            }
        }
        else if (_pointerData.pressingObject.name == str_screen)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForScreen, vec_maxBoundForScreen);
            tr_screenSetup.position = vec_worldPos;

            // Moving the screen changes no ray, so only the image view is updated.
            WhenScreenMoves();
        }
    }

    /// <summary>
    /// Works on the shared vec_worldPos: with 2F1 at -6, x = -5.93 lies inside (-6.1, -5.9) and
    /// becomes -6, returning true.
    /// </summary>
    bool CandleSnapping(Vector3 _snapPos)
    {
        if (vec_worldPos.x > _snapPos.x - 0.1f && vec_worldPos.x < _snapPos.x + 0.1f)
        {
            vec_worldPos.x = _snapPos.x;
            return true;
        }
        return false;
    }
    #endregion

    #region LR ROUTINE
    /// <summary>
    /// Stores the candle position for this tab and caches the marker points the ray builders read.
    /// </summary>
    void DrawRayDiagramAndImage()
    {
        vec_candlePositionsInTabs[currentTab] = tr_candleSetup.position;
        vec_candleOrigin = tr_candleOrigin.position;
        vec_candleAbove = tr_candleAbove.position;
        vec_candleBelow = tr_candleBelow.position;
        vec_lensOrigin = tr_lensSetup.position;

        // Rays are cleared before the region check, so a candle at or right of the lens shows no
        // rays and leaves the image state unchanged.
        ClearRays();

        regionOfCandle = GetRegionOfCandle();
        if (regionOfCandle == -1) {
            return;
        }

        // Rays must be drawn first, because the image position is read back from the line
        // renderers.
        DrawRays();
        WhenCandleMoves();
        WhenScreenMoves();
    }

    /// <summary>
    /// Records the screen position for this tab, then updates blur, size and highlight.
    /// </summary>
    void WhenScreenMoves() {
        vec_screenPositionsInTabs[currentTab] = tr_screenSetup.position;
        DrawImageWhenScreenMoves();
        CheckWheatherScreenEnteredImageArea();
    }

    void ClearRays()
    {
        lr_defaultRay.positionCount = 0;
        ls_pointsForDefaultRay.Clear();

        lr_parallelRay.positionCount = 0;
        ls_pointsForParallelRay.Clear();

        lr_rayThroughOrigin.positionCount = 0;
        ls_pointsForRayThroughOrigin.Clear();

        // Only arrows used last time are hidden, then the count restarts for PlaceArrowsOnLR.
        for (int i = 0; i < numberOfArrowsUsed; i++) {
            tr_arrows[i].gameObject.SetActive(false);
        }
        numberOfArrowsUsed = 0;
    }

    /// <summary>
    /// Sorts the candle x into bands: 0 left of the min bound, 1 up to 2F1, 2 exactly at 2F1, 3
    /// between 2F1 and F1, 4 exactly at F1, 5 up to the lens centre. With F1 = -3, x = -4.5 gives
    /// 3. Drags clamp x to at least the min bound, so region 0 comes only from a preset such as tab
    /// 1's.
    /// </summary>
    short GetRegionOfCandle()
    {
        Vector3 vec_position = tr_candleSetup.position;
        Vector3 vec_mirrorPosition = tr_screenSetup.position;

        if (vec_position.x < vec_minBoundForCandle.x)
        {
            return 0;
        }
        else if (vec_position.x < vec_2F1.x)
        {
            return 1;
        }
        else if (vec_position.x == vec_2F1.x)
        {
            return 2;
        }
        else if (vec_position.x > vec_2F1.x && vec_position.x < vec_F1.x)
        {
            return 3;
        }
        else if (vec_position.x == vec_F1.x)
        {
            return 4;
        }
        else if (vec_position.x < vec_origin.x)
        {
            return 5;
        }
        return -1;
    }

    /// <summary>
    /// positionCount is set before SetPositions, and arrows are placed last because they read the
    /// renderers' positions.
    /// </summary>
    void DrawRays()
    {
        ClearRays();
        GetLineRendererPoints();
        DrawPrincipleAxisRay();

        lr_defaultRay.positionCount = ls_pointsForDefaultRay.Count;
        lr_defaultRay.SetPositions(ls_pointsForDefaultRay.ToArray());

        lr_parallelRay.positionCount = ls_pointsForParallelRay.Count;
        lr_parallelRay.SetPositions(ls_pointsForParallelRay.ToArray());

        lr_rayThroughOrigin.positionCount = ls_pointsForRayThroughOrigin.Count;
        lr_rayThroughOrigin.SetPositions(ls_pointsForRayThroughOrigin.ToArray());

        PlaceArrowsOnLR(lr_defaultRay);
        PlaceArrowsOnLR(lr_parallelRay);
        PlaceArrowsOnLR(lr_rayThroughOrigin);
    }
    #endregion
    
    #region GETTING LINE RENDERER POINTS
    /// <summary>
    /// Region -1 never reaches here, since DrawRayDiagramAndImage returns first.
    /// </summary>
    void GetLineRendererPoints()
    {
        switch (regionOfCandle)
        {
            case 0:
                AtInfinity();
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
    /// Runs from the candle origin to 15 units right of the lens centre, one segment.
    /// </summary>
    void DrawPrincipleAxisRay()
    {
        ls_pointsForDefaultRay.Add(vec_candleOrigin);
        ls_pointsForDefaultRay.Add(vec_lensOrigin + new Vector3(15.0f, 0.0f, 0.0f));
    }

    /// <summary>
    /// Both rays run along the candle's right from the lower and upper markers, bend at the lens
    /// toward F2 and extend 7 times the hit-to-F2 vector; e.g. hit (0,1,0) and F2 (3,0,0) end at
    /// (21,-6,0). A missed raycast leaves a single point and no segment.
    /// </summary>
    void AtInfinity()
    {
        ls_pointsForParallelRay.Add(vec_candleBelow);
        direction = tr_candleSetup.right;
        
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
        {
            ls_pointsForParallelRay.Add(hit.point);
            direction = vec_F2 - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 7.0f);
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForRayThroughOrigin[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
        {
            ls_pointsForRayThroughOrigin.Add(hit.point);
            direction = vec_F2 - ls_pointsForRayThroughOrigin[1];
            ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[1] + direction * 7.0f);
        }
    }

    /// <summary>
    /// The parallel ray bends toward F2 and extends 18 times the hit-to-F2 vector; the central ray
    /// aims at the lens centre and is scaled to exactly 20 units from the upper marker.
    /// </summary>
    void Beyond2F1()
    {
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
        {
            ls_pointsForParallelRay.Add(hit.point);
            direction = vec_F2 - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18.0f);
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1.0f / direction.magnitude * 20.0f));
    }

    /// <summary>
    /// Same two rays as Beyond2F1; only the candle's region differs.
    /// </summary>
    void At2F1()
    {
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
        {
            ls_pointsForParallelRay.Add(hit.point);
            direction = vec_F2 - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18.0f);
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1.0f / direction.magnitude * 20.0f));
    }

    /// <summary>
    /// Same two rays as Beyond2F1.
    /// </summary>
    void Between2F1F1()
    {
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
        {
            ls_pointsForParallelRay.Add(hit.point);
            direction = vec_F2 - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18.0f);
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1.0f / direction.magnitude * 20.0f));
    }

    /// <summary>
    /// Same two rays as Beyond2F1.
    /// </summary>
    void AtF1()
    {
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
        {
            ls_pointsForParallelRay.Add(hit.point);
            direction = vec_F2 - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18.0f);
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1.0f / direction.magnitude * 20.0f));
    }

    /// <summary>
    /// The central ray is extended by 20 times its full vector rather than a unit direction; upper
    /// marker (-1.5,1,0) and centre (0,0,0) end at (28.5,-19,0).
    /// </summary>
    void BetweenF1O()
    {
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_lens)
        {
            ls_pointsForParallelRay.Add(hit.point);
            direction = vec_F2 - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18.0f);
        }

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * 20.0f);
    }
    #endregion

    #region ARROW PLACING
    /// <summary>
    /// Places one arrow per segment, 10% along it, rotated about the candle's forward axis to match
    /// the segment's slope; arrow slots are shared across the three calls.
    /// </summary>
    void PlaceArrowsOnLR(LineRenderer _lr)
    {
        int numberOfPoints = _lr.positionCount;
        Vector3 point1, point2;
        Vector3 pos;
        Quaternion rot;
        float angle;

        for (int i = 0; i < numberOfPoints - 1; i++) {
            point1 = _lr.GetPosition(i);
            point2 = _lr.GetPosition(i + 1);
            pos = Vector3.Lerp(point1, point2, 0.1f);
            // The angle is measured between +x and the segment: (0,1)->(3,0) gives about 18.4
            // degrees, negative because point2 is lower.
            angle = GetAngle(point1, point1 + new Vector3(1.0f, 0.0f, 0.0f), point2);
            rot = Quaternion.AngleAxis(angle, tr_candleSetup.forward);

            tr_arrows[numberOfArrowsUsed].position = pos;
            tr_arrows[numberOfArrowsUsed].rotation = rot;
            tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);

            numberOfArrowsUsed++;
        }
    }

    /// <summary>
    /// Vector3.Angle gives only 0 to 180, so the sign comes from whether _point2 sits below
    /// _point1.
    /// </summary>
    float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
        if (_point2.y < _point1.y)
        {
            return -angle;
        }
        else {
            return angle;
        }
    }

    float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
        return angle;
    }
    #endregion

    #region WHEN CANDLE MOVES
    /// <summary>
    /// The lens camera updates first; the indicator is placed before the region check, and the size
    /// and screen y only for valid regions.
    /// </summary>
    void WhenCandleMoves()
    {
        OnCameraChange();
        GetImagePosition();
        SetPositionOfImagePositionIndicator();

        if (regionOfCandle == -1) {
            return;
        }

        SetCameraOrthographicSize();
        SetImagePosition();
    }

    /// <summary>
    /// Region 0 puts the image at F2 and region 4 at a fixed point; the other regions intersect the
    /// rays.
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
                vec_imagePosition = new Vector3(-10.0f, 1.0f, 0.0f);
                break;
            case 5:
                vec_imagePosition = CalculateImagePosition();
                break;
        }
    }

    /// <summary>
    /// Uses the last segment of each ray, the part after the lens; a ray with fewer than two points
    /// returns a fixed fallback.
    /// </summary>
    Vector3 CalculateImagePosition()
    {
        int i_parallelPoint1, i_parallelPoint2, i_originPoint1, i_originPoint2;
        int numberOfParallelPoints, numberOfOriginPoints;

        numberOfParallelPoints = lr_parallelRay.positionCount;
        if (numberOfParallelPoints <= 1) {
            return new Vector3(10.0f, 1.0f, 0.0f);
        }
        i_parallelPoint2 = numberOfParallelPoints - 1;
        i_parallelPoint1 = numberOfParallelPoints - 2;
        if (i_parallelPoint1 < 0) {
            i_parallelPoint1 = 0;
        }
        
        numberOfOriginPoints = lr_rayThroughOrigin.positionCount;
        if (numberOfOriginPoints <= 1)
        {
            return new Vector3(10.0f, 1.0f, 0.0f);
        }
        i_originPoint2 = numberOfOriginPoints - 1;
        i_originPoint1 = numberOfOriginPoints - 2;

        return CalculateIntersectingPoint(
            lr_parallelRay.GetPosition(i_parallelPoint1), 
            lr_parallelRay.GetPosition(i_parallelPoint2),
            lr_rayThroughOrigin.GetPosition(i_originPoint1),
            lr_rayThroughOrigin.GetPosition(i_originPoint2));
    }

    /// <summary>
    /// Solves two infinite lines in x and y, so diverging rays meet behind the lens. Lines through
    /// (0,1)-(3,0) and (-6,1)-(0,0) give denominator 3, x = 6, y = -1, the point 2F2. A zero
    /// denominator means parallel lines and yields 0 for x and y; z follows the candle.
    /// </summary>
    Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, 
        Vector3 _point21, Vector3 _point22)
    {
        float A1 = _point12.y - _point11.y;
        float B1 = _point12.x - _point11.x;
        float C1 = B1 * _point11.y - A1 * _point11.x;

        float A2 = _point22.y - _point21.y;
        float B2 = _point22.x - _point21.x;
        float C2 = B2 * _point21.y - A2 * _point21.x;

        Vector3 vec_intersectingPoint;

        float denominatorForY = (A2 * B1 - A1 * B2);
        if (denominatorForY == 0.0f)
        {
            vec_intersectingPoint.x = 0.0f;
        }
        else
        {
            vec_intersectingPoint.x = (B2 * C1 - B1 * C2) / (A2 * B1 - A1 * B2);
        }

        float denominatorForX = (A2 * B1 - A1 * B2);
        if (denominatorForX == 0.0f)
        {
            vec_intersectingPoint.y = 0.0f;
        }
        else {
            vec_intersectingPoint.y = (A2 * C1 - A1 * C2) / (A2 * B1 - A1 * B2);
        }

        vec_intersectingPoint.z = vec_candleOrigin.z;

        return vec_intersectingPoint;
    }

    /// <summary>
    /// The indicator shows only while image x lies strictly inside (-4.6, 4.6), which hides it for
    /// the fixed points at x = -10 and x = 10.
    /// </summary>
    void SetPositionOfImagePositionIndicator()
    {
        Vector3 vec_position = tr_indicatorForImagePosition.position;

        vec_position.x = vec_imagePosition.x;

        if (vec_position.x > -4.6f && vec_position.x < 4.6)
        {
            tr_indicatorForImagePosition.position = vec_position;
            tr_indicatorForImagePosition.gameObject.SetActive(true);
        }
        else {
            tr_indicatorForImagePosition.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Regions 4 and 5 use a fixed size of 50. Otherwise the base size lerps over candle x from the
    /// min bound to F1, then drops by up to 0.25 as the screen moves up to 3 units from the image;
    /// e.g. min -12, F1 -3 and candle -6 give t = 0.667, and a screen 1.5 away subtracts 0.125.
    /// </summary>
    void SetCameraOrthographicSize()
    {
        float distanceBetweenImageAndScreenAxis = 3.0f;
        float distanceBetweenImageAndScreen = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x);
        float percantageOfDistanceBetweenFocalAndScreenAxis = distanceBetweenImageAndScreen / distanceBetweenImageAndScreenAxis;

        float finalOrthographicSize;

        if (regionOfCandle > 3)
        {
            finalOrthographicSize = 50.0f;
        }
        else {
            float orthographicSizeAtThatPosition = Mathf.Lerp(orthographicSizeForDiminishedImage, orthographicSizeForEnlargedImage, 
                (vec_candleOrigin.x - vec_minBoundForCandle.x) / (vec_F1.x - vec_minBoundForCandle.x));
            float offsetForOrthographicSize = orthographicSizeAtThatPosition - 0.25f;
            finalOrthographicSize = Mathf.Lerp(orthographicSizeAtThatPosition, offsetForOrthographicSize, percantageOfDistanceBetweenFocalAndScreenAxis);
        }
        cam_candle.orthographicSize = finalOrthographicSize;
    }

    /// <summary>
    /// Moves tr_screen to the image's y only; x and z stay.
    /// </summary>
    void SetImagePosition() {
        Vector3 vec_position = tr_screen.position;
        vec_position.y = vec_imagePosition.y;
        tr_screen.position = vec_position;
    }
    #endregion

    #region WHEN SCREEN MOVES
    void DrawImageWhenScreenMoves()
    {
        OnCameraChange();
        MakeImageBlur();
        SetCameraOrthographicSize();
    }
    #endregion

    #region ON CAMERA CHANGE
    /// <summary>
    /// Also the handler for CameraManager.OnCameraChange.
    /// </summary>
    void OnCameraChange()
    {
        UpdateLensCamera();
    }

    /// <summary>
    /// The main camera's rotation is copied first, so the 180-degree roll applied next happens once
    /// per call and never builds up.
    /// </summary>
    void UpdateLensCamera()
    {
        tr_lensCamera.rotation = CameraManager.tr_mainCamera.rotation;
        SetLensCameraOrthograhicSize();
    }

    /// <summary>
    /// Sets a field of view despite the name. With the lens camera's y angle in (0, 180], the
    /// screen position decides it, otherwise the candle position. Screen beyond F2 rolls the camera
    /// and lerps 60 at 2F2 to 10 at F2; with F2 = 3 and 2F2 = 6, screen x 4.5 gives 35. Mathf.Lerp
    /// clamps t to 0..1.
    /// </summary>
    void SetLensCameraOrthograhicSize()
    {
        float percentageOfDistanceAvailable;

        if (tr_lensCamera.eulerAngles.y > 0.0f && tr_lensCamera.eulerAngles.y <= 180.0f)
        {
            if (tr_screenSetup.position.x > vec_F2.x)
            {
                tr_lensCamera.transform.eulerAngles -= new Vector3(0.0f, 0.0f, 180.0f);
                percentageOfDistanceAvailable = (vec_2F2.x - tr_screenSetup.position.x) / (vec_2F2.x - vec_F2.x);
                cam_lens.fieldOfView = Mathf.Lerp(60, 10, percentageOfDistanceAvailable);
            }
            else {
                percentageOfDistanceAvailable = (tr_screenSetup.position.x - vec_minBoundForScreen.x) / (vec_F2.x - vec_minBoundForScreen.x);
                cam_lens.fieldOfView = Mathf.Lerp(120, 10, percentageOfDistanceAvailable);
            }
        }
        else
        {
            // The candle branch uses the same mapping: left of F1 gives 60 at 2F1 and beyond,
            // falling to 10 at F1; at or right of F1 gives 120 at the max bound, falling to 10 at
            // F1.
            if (tr_candleOrigin.position.x < vec_F1.x)
            {
                tr_lensCamera.transform.eulerAngles -= new Vector3(0.0f, 0.0f, 180.0f);
                percentageOfDistanceAvailable = (vec_2F1.x - tr_candleOrigin.position.x) / (vec_2F1.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(60, 10, percentageOfDistanceAvailable);
            }
            else {
                percentageOfDistanceAvailable = (vec_maxBoundForCandle.x - tr_candleOrigin.position.x) / (vec_maxBoundForCandle.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(120, 10, percentageOfDistanceAvailable);
            }
        }
    }
    #endregion

    #region MAKE IMAGE BLUR
    /// <summary>
    /// Blur iterations lerp from 1 with the screen on the image to 15 at 1 unit away or more; 0.5
    /// units gives 8.
    /// </summary>
    void MakeImageBlur()
    {
        float distanceBetweenImageAndScreenAxis = 1.0f;
        float distanceBetweenImageAndScreen = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x);
        float percantageOfDistanceBetweenFocalAndScreenAxis = distanceBetweenImageAndScreen / distanceBetweenImageAndScreenAxis;

        float minBlurIteration = 1.0f;
        float maxBlurItertion = 15.0f;
        float blurIteration = Mathf.Lerp(minBlurIteration, maxBlurItertion, percantageOfDistanceBetweenFocalAndScreenAxis);
        blur_camera.blurIterations = blurIteration;
    }
    #endregion

    #region CHECK WHEATHER SCREEN ENTERED IMAGE AREA OR NOT
    /// <summary>
    /// Within 0.05 of the image x the board turns green and the tip appears if not yet shown;
    /// otherwise the stored default colour returns.
    /// </summary>
    void CheckWheatherScreenEnteredImageArea()
    {
        float screenXPos = tr_screenSetup.position.x;
        float imagePositionXPos = vec_imagePosition.x;

        if (screenXPos > imagePositionXPos - 0.05f && screenXPos < imagePositionXPos + 0.05f)
        {
            mr_screenBoard.material.color = col_highlightScreenStand;
            if (!isTipShown)
            {
                ShowTip();
            }
        }
        else {
            mr_screenBoard.material.color = col_defaultScreenStand;
        }
    }
    #endregion
}
