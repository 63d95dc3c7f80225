/*
 * Simulates a convex lens: the user drags a candle and a screen along the world x axis, and the
 * code draws the principal-axis ray, a ray parallel to that axis which bends through the far focal
 * point, and a ray through the lens centre. The image point is taken as where the last two rays
 * cross. Focal points are derived once from the lens position and focalLength, and a region code
 * for the candle's x position chooses how rays and the image are computed. The image point drives
 * a position indicator, the image height on the screen, the candle camera's size and blur, and a
 * highlight when the screen reaches it. Two tabs keep their own candle and screen positions in
 * arrays indexed by currentTab, and each candle move redraws the rays before the image code reads
 * the line renderers back.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;
using PelmeLix;

public class GARNOVO101026_ImageFormationByConvexLensBeyond2F1 : MonoBehaviour {

    [SerializeField] Transform tr_cameraTarget = null;
    [SerializeField] Transform tr_cameraLocation = null;

    [Header("Candle")]
    [SerializeField] Camera cam_candle = null;
    [SerializeField] Transform tr_candleSetup = null;
    /// <summary>
    /// World-space box that a dragged candle is clamped to. Its min x also marks region 0 and is
    /// the start of the interpolation range in SetCameraOrthographicSize.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundForCandle = Vector3.zero;
    [SerializeField] Vector3 vec_maxBoundForCandle = Vector3.zero;
    /// <summary>
    /// End values of the candle camera's orthographic size: the first applies with the candle at
    /// vec_minBoundForCandle.x, the second with the candle at F1.
    /// </summary>
    [SerializeField] float orthographicSizeForDiminishedImage = 0;
    [SerializeField] float orthographicSizeForEnlargedImage = 0;

    [Header("Screen")]
    [SerializeField] Transform tr_screenSetup = null;
    [SerializeField] Vector3 vec_minBoundForScreen = Vector3.zero;
    [SerializeField] Vector3 vec_maxBoundForScreen = Vector3.zero;

    [Header("Lens")]
    [SerializeField] Transform tr_lensSetup = null;

    [Header("Ray diagrams")]
    [SerializeField] GameObject go_rayDiagrams = null;
    [SerializeField] LayerMask lm_rayHitLayer = 0;
    [SerializeField] float raycastMaxDistance = 0;
    [Space(20)]
    [SerializeField] float focalLength = 0;
    [Header("Indicators")]
    [SerializeField] Transform tr_indicatorsForFocalPoints = null;
    [SerializeField] Transform tr_indicatorForImagePosition = null;

    /// <summary>
    /// Toggle states from UIManager, looked up by toggle name. CreateUI must fill it before
    /// SwitchTab reads it.
    /// </summary>
    ParameterData parameterData = null;
    BlurOptimized blur_camera = null;

    GameObject go_candle = null;
    Transform tr_candleOrigin = null;
    Transform tr_candleAbove = null;
    ParticleSystem ps_flame = null;
    BoxCollider bc_candleSetup = null;

    Vector3[] vec_candlePositions = null;
    /// <summary>
    /// Last candle position saved per tab, indexed by currentTab (0 or 1). A zero vector means
    /// nothing has been saved yet for that tab.
    /// </summary>
    Vector3[] vec_candlePositionsInTabs = new Vector3[] { Vector3.zero, Vector3.zero };
    Vector3 vec_candleOrigin = Vector3.zero;
    Vector3 vec_candleAbove = Vector3.zero;
    Vector3 vec_dragOffsetForCandle = Vector3.zero;

    string str_candle = null;

    Transform tr_screen = null;
    MeshRenderer mr_screenBoard = null;

    /// <summary>
    /// Last screen position saved per tab. A zero vector means the scene position is left as it is.
    /// </summary>
    Vector3[] vec_screenPositionsInTabs = new Vector3[] { Vector3.zero, Vector3.zero };
    Color32 col_defaultScreenStand = Color.white;
    Color32 col_highlightScreenStand = Color.white;
    Vector3 vec_dragOffsetForScreen = Vector3.zero;
    Vector3 vec_imagePosition = Vector3.zero;

    string str_screen = null;

    Transform tr_lensCamera = null;
    Camera cam_lens = null;
    Vector3 vec_lensOrigin = Vector3.zero;

    string str_lens = null;

    Vector3 vec_origin = Vector3.zero;
    /// <summary>
    /// Focal points on the principal axis: F1 and 2F1 are on the candle's side (smaller x), and F2
    /// and 2F2 are on the far side.
    /// </summary>
    Vector3 vec_F1 = Vector3.zero;
    Vector3 vec_2F1 = Vector3.zero;
    Vector3 vec_F2 = Vector3.zero;
    Vector3 vec_2F2 = Vector3.zero;

    LineRenderer lr_defaultRay = null;
    LineRenderer lr_parallelRay = null;
    LineRenderer lr_rayThroughOrigin = null;
    Transform[] tr_arrows = null;

    List<Vector3> ls_pointsForDefaultRay = new List<Vector3>();
    List<Vector3> ls_pointsForParallelRay = new List<Vector3>();
    List<Vector3> ls_pointsForRayThroughOrigin = new List<Vector3>();

    string str_beyond2F1 = "beyond2F1";
    string str_rayInTab1 = "rayInTab1";
    string str_all = "all";
    string str_rayInTab2 = "rayInTab2";
    /// <summary>
    /// Scratch values shared between methods. vec_worldPos in particular carries the dragged candle
    /// position from OnDrag into CandleSnapping, which may rewrite its x.
    /// </summary>
    RaycastHit hit = new RaycastHit();
    Vector3 vec_zero = new Vector3(0, 0, 0);
    Vector3 direction = Vector3.zero;
    Vector3 mirrorOrigin = Vector3.zero;
    short numberOfArrowsUsed = 0;
    Vector3 vec_screenPos = Vector3.zero;
    Vector3 vec_worldPos = Vector3.zero;
    /// <summary>
    /// -1 for a candle at or right of the lens centre; otherwise 0 to 5, as set by
    /// GetRegionOfCandle.
    /// </summary>
    short regionOfCandle = 0;
    /// <summary>
    /// Zero-based tab index: UI tab 1 maps to 0 and tab 2 maps to 1.
    /// </summary>
    short currentTab = 0;

    /// <summary>
    /// Order matters: references must exist before SetInitialParameters reads the screen material,
    /// and the toggles must exist before SwitchTab looks up "rayInTab1".
    /// </summary>
    void Start() {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy() {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Depends on the child order in the hierarchy: lens camera at child 1; candle body, origin,
    /// top and flame at children 0 to 3; screen image at child 0; rays at 0 to 2 and arrows at 3 to
    /// 7. Reordering children breaks these lookups.
    /// </summary>
    void GetReferences() {
        //Lens
        tr_lensCamera = tr_lensSetup.GetChild(1);
        cam_lens = tr_lensCamera.GetComponent<Camera>();

        //Candle
        go_candle = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleAbove = tr_candleSetup.GetChild(2);
        ps_flame = tr_candleSetup.GetChild(3).GetComponent<ParticleSystem>();

        blur_camera = cam_candle.GetComponent<BlurOptimized>();
        bc_candleSetup = tr_candleSetup.GetComponent<BoxCollider>();

        //Screen
        tr_screen = tr_screenSetup.GetChild(0);
        mr_screenBoard = tr_screenSetup.GetChild(2).GetChild(0).GetComponent<MeshRenderer>();

        //Ray Diagram
        lr_defaultRay = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_parallelRay = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughOrigin = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();
        tr_arrows = new Transform[5];
        for (int i = 3; i < 8; i++) {
            tr_arrows[i - 3] = go_rayDiagrams.transform.GetChild(i);
        }
    }

    void CreateUI() {
        //Tab1
        UIManager.AddTab(str_beyond2F1);
        UIManager.AddToggle(str_beyond2F1, str_rayInTab1, false);

        //Tab 2
        UIManager.AddTab(str_all);
        UIManager.AddToggle(str_all, str_rayInTab2, false);

        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters() {
        str_candle = tr_candleSetup.name;

        col_defaultScreenStand = mr_screenBoard.material.color;
        // Opaque green. Reading .material gives the renderer its own material instance, so only
        // this board changes colour.
        col_highlightScreenStand = new Color32(0, 255, 0, 255);

        str_screen = tr_screenSetup.name;

        str_lens = tr_lensSetup.name;

        SetFocalPoints();
        SetIndicatorsForFocalPoints();

        SetCandlePositionsForDifferentTabs();

        SwitchTab();
    }

    /// <summary>
    /// Every point starts as a copy of the lens position and only x is shifted, so the principal
    /// axis runs along world x through the lens. Example: lens at x=0 with focalLength 2 gives
    /// F1=-2, 2F1=-4, F2=2 and 2F2=4.
    /// </summary>
    void SetFocalPoints() {
        vec_origin = vec_F1 = vec_2F1 = vec_F2 = vec_2F2 = tr_lensSetup.position;

        vec_F1.x = vec_origin.x - focalLength;
        vec_2F1.x = vec_F1.x - focalLength;

        vec_F2.x = vec_origin.x + focalLength;
        vec_2F2.x = vec_F2.x + focalLength;
    }

    /// <summary>
    /// Both tabs start the candle 2 units beyond 2F1 (x=-6 in the example above), keeping the
    /// setup's own y and z.
    /// </summary>
    void SetCandlePositionsForDifferentTabs() {

        Vector3 vec = new Vector3(0, tr_candleSetup.position.y, tr_candleSetup.position.z);
        vec_candlePositions = new Vector3[2];

        vec.x = vec_2F1.x - 2;
        vec_candlePositions[0] = vec;

        vec_candlePositions[1] = vec;
    }

    /// <summary>
    /// World x values of O, F1, 2F1, F2 and 2F2 are copied straight into the anchored x of children
    /// 0 to 4, in that order. Every child takes the y and z of child 0's anchored position.
    /// </summary>
    void SetIndicatorsForFocalPoints() {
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

    void SubscribeEvents() {
        UIManager.OnParametersChange += OnParameterChange;
        UIManager.OnTabChange += OnTabChange;

        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;

        CameraManager.OnCameraChange += OnCameraChange;
    }

    void UnsubscribeEvents() {
        UIManager.OnParametersChange -= OnParameterChange;
        UIManager.OnTabChange -= OnTabChange;

        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;

        CameraManager.OnCameraChange -= OnCameraChange;
    }

    /// <summary>
    /// Whichever toggle changed, its state sets the shared ray-diagram object, so each tab's toggle
    /// shows or hides the same rays.
    /// </summary>
    void OnParameterChange(string _parameter) {
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }

    /// <summary>
    /// Tab 3 is ignored. Tabs 1 and 2 become indices 0 and 1 into the two-element per-tab arrays.
    /// </summary>
    void OnTabChange(int _prevTab, int _currentTab) {
        if (_currentTab == 3) {
            return;
        }

        currentTab = (short)(_currentTab - 1);

        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, false);

        // SwitchTab runs 0.1 s later and is invoked by its name string, so renaming the method
        // silently stops tab switching.
        Invoke("SwitchTab", 0.1f);
    }

    void SwitchTab() {
        // Builds "rayInTab1" or "rayInTab2" to match the toggles made in CreateUI.
        string name = "rayInTab" + (currentTab + 1);
        go_rayDiagrams.SetActive(parameterData.toggle[name].isOn);

        if (vec_screenPositionsInTabs[currentTab] != vec_zero) {
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];
        }

        // Restores the candle position this tab last used, or falls back to the default from
        // SetCandlePositionsForDifferentTabs on the first visit.
        if (vec_candlePositionsInTabs[currentTab] != vec_zero) {
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        } else {
            tr_candleSetup.position = vec_candlePositions[currentTab];
        }

        // The candle setup's BoxCollider is off in the first tab and on in the second.
        switch (currentTab) {
            case 0:
                bc_candleSetup.enabled = false;
                break;

            case 1:
                bc_candleSetup.enabled = true;
                break;
        }

        // Redrawing also stores the restored positions back into this tab's slots.
        DrawRayDiagramAndImage();
    }

    /// <summary>
    /// Stores the offset between the object and the world point under the pointer, taken at the
    /// object's screen depth, so the object keeps that offset while dragged instead of jumping to
    /// the pointer.
    /// </summary>
    void OnDragStart(PointerData _pointerData) {
        if (_pointerData.pressingObject == null)
            return;

        if (_pointerData.pressingObject.name == str_candle) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;

            vec_dragOffsetForCandle = tr_candleSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        } else if (_pointerData.pressingObject.name == str_screen) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;

            vec_dragOffsetForScreen = tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }
    }

    /// <summary>
    /// Same projection as OnDragStart: the pointer is unprojected at the object's current depth,
    /// the stored offset is added back, and the result is clamped to the bounds.
    /// </summary>
    void OnDrag(PointerData _pointerData) {
        if (_pointerData.pressingObject == null)
            return;

        if (_pointerData.pressingObject.name == str_candle) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;

            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForCandle, vec_maxBoundForCandle);

            // 2F1 is tried first; F1 is tried only when 2F1 did not snap. Both windows are 0.1
            // wide on each side.
            if (!CandleSnapping(vec_2F1)) {
                CandleSnapping(vec_F1);
            }

            // The position is written back before redrawing, because DrawRayDiagramAndImage reads
            // the candle transforms.
            tr_candleSetup.position = vec_worldPos;

            DrawRayDiagramAndImage();
        } else if (_pointerData.pressingObject.name == str_screen) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;

            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForScreen, vec_maxBoundForScreen);

            tr_screenSetup.position = vec_worldPos;

            WhenScreenMoves();
        }
    }

    /// <summary>
    /// Writes into the shared vec_worldPos. When x is within 0.1 of the target it is set to exactly
    /// that x, which lets the == tests in GetRegionOfCandle match. Example: x=-3.95 with 2F1=-4
    /// becomes -4 and returns true.
    /// </summary>
    bool CandleSnapping(Vector3 _snapPos) {

        if (vec_worldPos.x > _snapPos.x - 0.1f && vec_worldPos.x < _snapPos.x + 0.1f) {
            vec_worldPos.x = _snapPos.x;
            return true;
        }

        return false;
    }

    #region RayDiagrams
    /// <summary>
    /// The order of steps matters: positions are cached, old rays are cleared, the region is
    /// chosen, rays are rebuilt, and only then does the image code read the new line-renderer
    /// points. A candle at or past the lens centre leaves the rays cleared and the image unchanged.
    /// </summary>
    void DrawRayDiagramAndImage() {
        vec_candlePositionsInTabs[currentTab] = tr_candleSetup.position;
        vec_candleOrigin = tr_candleOrigin.position;
        vec_candleAbove = tr_candleAbove.position;
        vec_lensOrigin = tr_lensSetup.position;

        ClearRays();

        regionOfCandle = GetRegionOfCandle();

        if (regionOfCandle == -1) {
            return;
        }

        DrawRays();

        WhenCandleMoves();
        WhenScreenMoves();
    }

    /// <summary>
    /// Records the screen position for the current tab, then refreshes blur, sizes and highlight
    /// against the last computed image position.
    /// </summary>
    void WhenScreenMoves() {
        vec_screenPositionsInTabs[currentTab] = tr_screenSetup.position;

        DrawImageWhenScreenMoves();
        CheckWheatherScreenEnteredImageArea();
    }

    void ClearRays() {
        lr_defaultRay.positionCount = 0;
        ls_pointsForDefaultRay.Clear();

        lr_parallelRay.positionCount = 0;
        ls_pointsForParallelRay.Clear();

        lr_rayThroughOrigin.positionCount = 0;
        ls_pointsForRayThroughOrigin.Clear();

        // Only the arrows placed by the last draw are hidden; numberOfArrowsUsed counts them
        // across all three rays.
        for (int i = 0; i < numberOfArrowsUsed; i++) {
            tr_arrows[i].gameObject.SetActive(false);
        }
        numberOfArrowsUsed = 0;
    }

    /// <summary>
    /// Tests run in order, so an x below the min bound gives 0 even though it is also below 2F1.
    /// Exact equality for 2 and 4 relies on CandleSnapping. Example with 2F1=-4 and F1=-2: x=-6
    /// gives 1, x=-3 gives 3, x=-1 gives 5, and x=0.5 gives -1.
    /// </summary>
    short GetRegionOfCandle() {
        Vector3 vec_candlePos = tr_candleSetup.position;
        Vector3 vec_screenPos = tr_screenSetup.position;

        if (vec_candlePos.x < vec_minBoundForCandle.x) {
            return 0;
        }

        if (vec_candlePos.x < vec_2F1.x) {
            return 1;
        } else if (vec_candlePos.x == vec_2F1.x) {
            return 2;
        } else if (vec_candlePos.x > vec_2F1.x && vec_candlePos.x < vec_F1.x) {
            return 3;
        } else if (vec_candlePos.x == vec_F1.x) {
            return 4;
        } else if (vec_candlePos.x < vec_origin.x) {
            return 5;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Clears again before building, so the lists never keep points from a previous draw.
    /// </summary>
    void DrawRays() {
        ClearRays();
        GetLineRendererPoints();
        DrawPrincipleAxisRay();

        lr_defaultRay.positionCount = ls_pointsForDefaultRay.Count;
        lr_defaultRay.SetPositions(ls_pointsForDefaultRay.ToArray());

        lr_parallelRay.positionCount = ls_pointsForParallelRay.Count;
        lr_parallelRay.SetPositions(ls_pointsForParallelRay.ToArray());

        lr_rayThroughOrigin.positionCount = ls_pointsForRayThroughOrigin.Count;
        lr_rayThroughOrigin.SetPositions(ls_pointsForRayThroughOrigin.ToArray());

        // Arrows fill tr_arrows in order: at most 1 segment on the default ray, 2 on the parallel
        // ray and 1 on the central ray, which is 4 of the 5 slots.
        PlaceArrowsOnLR(lr_defaultRay);
        PlaceArrowsOnLR(lr_parallelRay);
        PlaceArrowsOnLR(lr_rayThroughOrigin);
    }

    void GetLineRendererPoints() {

        // Region 0 adds no parallel or central points, which leaves CalculateImagePosition unused
        // for it.
        switch (regionOfCandle) {
            case 0:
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
    /// Runs from the candle's base point to 15 units right of the lens centre.
    /// </summary>
    void DrawPrincipleAxisRay() {
        ls_pointsForDefaultRay.Add(vec_candleOrigin);
        ls_pointsForDefaultRay.Add(vec_lensOrigin + new Vector3(15, 0, 0));
    }

    /// <summary>
    /// The parallel ray is cast from the candle top along the candle's right axis. Only a hit on
    /// the collider named like the lens adds the bend point and the refracted segment, which runs
    /// toward F2 and is extended to 18 times the hit-to-F2 vector.
    /// </summary>
    void Beyond2F1() {
        //Parallel Ray
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_lens) {
                ls_pointsForParallelRay.Add(hit.point);

                direction = vec_F2 - ls_pointsForParallelRay[1];

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18);
            }
        }

        //RayThroughOrigin
        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        // Scaling by 1/magnitude*20 normalises the direction, so the end point is 20 units from
        // the candle top, passing through the lens centre.
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];

        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1 / direction.magnitude * 20));
    }

    void At2F1() {
        //Parallel Ray
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_lens) {
                ls_pointsForParallelRay.Add(hit.point);

                direction = vec_F2 - ls_pointsForParallelRay[1];

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18);
            }
        }

        //RayThroughOrigin
        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];

        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1 / direction.magnitude * 20));
    }

    /// <summary>
    /// Worked example with the lens face at x=0 and f=2: candle top (-6,1) hits at (0,1) and bends
    /// toward (2,0), giving y=1-x/2. The central ray is y=-x/6. These cross at (3,-0.5), which
    /// CalculateImagePosition later returns.
    /// </summary>
    void Between2F1F1() {
        //Parallel Ray
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_lens) {
                ls_pointsForParallelRay.Add(hit.point);

                direction = vec_F2 - ls_pointsForParallelRay[1];

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18);
            }
        }

        //RayThroughOrigin
        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];

        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1 / direction.magnitude * 20));
    }

    void AtF1() {
        //Parallel Ray
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_lens) {
                ls_pointsForParallelRay.Add(hit.point);

                direction = vec_F2 - ls_pointsForParallelRay[1];

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18);
            }
        }

        //RayThroughOrigin
        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];

        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1 / direction.magnitude * 20));
    }

    void BetweenF1O() {
        //Parallel Ray
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_lens) {
                ls_pointsForParallelRay.Add(hit.point);

                direction = vec_F2 - ls_pointsForParallelRay[1];

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 18);
            }
        }

        //RayThroughOrigin
        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = vec_origin - ls_pointsForRayThroughOrigin[0];

        // Here the direction is not normalised, so the end point lies 20 times the
        // candle-to-centre vector past the candle top.
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * 20);
    }

    /// <summary>
    /// Places one arrow per segment, 10% of the way from its start, rotated about the candle's
    /// forward axis by the segment's signed angle from +x.
    /// </summary>
    void PlaceArrowsOnLR(LineRenderer _lr) {
        int positionCount = _lr.positionCount;

        for (int i = 0; i < positionCount - 1; i++) {
            Vector3 point1 = _lr.GetPosition(i);
            Vector3 point2 = _lr.GetPosition(i + 1);

            Vector3 pos = Vector3.Lerp(point1, point2, 0.1f);

            float angle = GetAngle(point1, point1 + new Vector3(1, 0, 0), point2);
            Quaternion rot = Quaternion.AngleAxis(angle, tr_candleSetup.forward);

            tr_arrows[numberOfArrowsUsed].position = pos;
            tr_arrows[numberOfArrowsUsed].rotation = rot;
            tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);

            numberOfArrowsUsed++;
        }
    }

    /// <summary>
    /// The vectors compare -x with the reversed segment, so the result is the angle between +x and
    /// the segment. It is negative when the segment goes downward. Example: a segment heading
    /// down-right at 45° gives -45.
    /// </summary>
    float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2) {
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);

        if (_point2.y < _point1.y) {
            return -angle;
        } else {
            return angle;
        }
    }

    /// <summary>
    /// The same angle without a sign, in the range 0 to 180.
    /// </summary>
    float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2) {
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
        return angle;
    }
    #endregion

    #region Image
    /// <summary>
    /// Must run after DrawRays, because the image position is read back from the line renderers.
    /// </summary>
    void WhenCandleMoves() {
        OnCameraChange();

        GetImagePosition();
        SetPositionOfImagePositionIndicator();
        if (regionOfCandle == -1) {
            return;
        }
        SetCameraOrthographicSize();
        SetImagePosition();
    }

    void GetImagePosition() {
        // Region 0 places the image at F2. Region 4 uses a fixed point whose x of -10 lies outside
        // the indicator range, so the indicator is hidden.
        switch (regionOfCandle) {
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
                vec_imagePosition = new Vector3(-10f, 1, 0);
                break;

            case 5:
                vec_imagePosition = CalculateImagePosition();
                break;
        }
    }

    /// <summary>
    /// Intersects the last segment of the parallel ray (the refracted part) with the central ray.
    /// If either ray has fewer than two points, for example when the lens raycast missed, the fixed
    /// point (10,1,0) is returned instead.
    /// </summary>
    Vector3 CalculateImagePosition() {
        int index1;
        int index2;

        int posCount1 = lr_parallelRay.positionCount;

        if (posCount1 <= 1) {
            return new Vector3(10f, 1, 0);
        }

        index2 = posCount1 - 1;
        index1 = posCount1 - 2;

        if (index1 < 0) {
            index1 = 0;
        }


        int posCount2 = lr_rayThroughOrigin.positionCount;

        if (posCount2 <= 1) {
            return new Vector3(10f, 1, 0);
        }

        int index3;
        int index4;
        index4 = posCount2 - 1;
        index3 = posCount2 - 2;

        return CalculateIntersectingPoint(lr_parallelRay.GetPosition(index1), lr_parallelRay.GetPosition(index2), lr_rayThroughOrigin.GetPosition(index3), lr_rayThroughOrigin.GetPosition(index4));
    }

    /// <summary>
    /// Each line is stored as A·x - B·y + C = 0, with A=dy, B=dx and C=dx·y1-dy·x1, and the system
    /// is solved with Cramer's rule. Parallel lines make the denominator zero, and that axis falls
    /// back to 0. z is taken from the candle base.
    /// </summary>
    Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22) {
        //StartPoint1
        float A1 = _point12.y - _point11.y;
        float B1 = _point12.x - _point11.x;
        float C1 = B1 * _point11.y - A1 * _point11.x;

        //StartPoint2
        float A2 = _point22.y - _point21.y;
        float B2 = _point22.x - _point21.x;
        float C2 = B2 * _point21.y - A2 * _point21.x;

        Vector3 xyPos;
        float denominator = A2 * B1 - A1 * B2;
        if (denominator == 0) {
            xyPos.x = 0;
        } else {
            xyPos.x = (B2 * C1 - B1 * C2) / (A2 * B1 - A1 * B2);
        }

        denominator = A2 * B1 - A1 * B2;
        if (denominator == 0) {
            xyPos.y = 0;
        } else {
            xyPos.y = (A2 * C1 - A1 * C2) / (A2 * B1 - A1 * B2);
        }

        xyPos.z = vec_candleOrigin.z;

        return xyPos;
    }

    /// <summary>
    /// Only x follows the image. The indicator is shown strictly inside -4.6 &lt; x &lt; 4.6 and
    /// hidden otherwise.
    /// </summary>
    void SetPositionOfImagePositionIndicator() {
        Vector3 newPos = tr_indicatorForImagePosition.position;
        newPos.x = vec_imagePosition.x;

        if (newPos.x > -4.6f && newPos.x < 4.6) {
            tr_indicatorForImagePosition.position = newPos;
            tr_indicatorForImagePosition.gameObject.SetActive(true);
        } else {
            tr_indicatorForImagePosition.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Regions 4 and 5 use a fixed size of 50. Otherwise the base size runs from the diminished to
    /// the enlarged value as the candle moves from the min bound to F1, and drops by up to 0.25 as
    /// the screen moves up to 3 units from the image. Example: sizes 1 and 3, bound -8, F1 -2,
    /// candle -5 gives 2; with the screen 1.5 away the size is 1.875.
    /// </summary>
    void SetCameraOrthographicSize() {
        float range = 3f;
        float focalPlaneDifference = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x);
        float zeroToOne = focalPlaneDifference / range;
        float orthographicSize;
        if (regionOfCandle > 3) {
            orthographicSize = 50;
        } else {
            float minOrthographicSize = Mathf.Lerp(orthographicSizeForDiminishedImage, orthographicSizeForEnlargedImage, (vec_candleOrigin.x - vec_minBoundForCandle.x) / (vec_F1.x - vec_minBoundForCandle.x));
            float maxOrthographicSize = minOrthographicSize - 0.25f;
            orthographicSize = Mathf.Lerp(minOrthographicSize, maxOrthographicSize, zeroToOne);
        }

        cam_candle.orthographicSize = orthographicSize;
    }

    /// <summary>
    /// Only the height of the screen's image child follows the image point, so an inverted image
    /// (negative y) is drawn lower.
    /// </summary>
    void SetImagePosition() {
        Vector3 newPos = tr_screen.position;
        newPos.y = vec_imagePosition.y;
        tr_screen.position = newPos;
    }
    #endregion

    #region Screen
    /// <summary>
    /// Called when either the candle or the screen moves, since both change the distance between
    /// the screen and the image.
    /// </summary>
    void DrawImageWhenScreenMoves() {
        OnCameraChange();
        MakeImageBlur();
        SetCameraOrthographicSize();
    }

    void OnCameraChange() {
        UpdateLensCamera();
    }

    void UpdateLensCamera() {
        // The main camera's rotation is copied fresh on each call, so the 180° roll applied below
        // never builds up.
        tr_lensCamera.rotation = CameraManager.tr_mainCamera.rotation;

        SetLensCameraOrthograhicSize();
    }

    /// <summary>
    /// Sets the perspective field of view, not an orthographic size. Yaw in (0,180] takes the
    /// screen-side branch and any other yaw takes the candle-side branch; either branch rolls the
    /// view 180° past F2 or before F1. Lerp clamps t, so with F2=2 and 2F2=4 a screen at x=3 gives
    /// 35°, and any screen at 4 or beyond gives 60°.
    /// </summary>
    void SetLensCameraOrthograhicSize() {
        float zeroToOne;
        if (tr_lensCamera.eulerAngles.y > 0 && tr_lensCamera.eulerAngles.y <= 180) {
            if (tr_screenSetup.position.x > vec_F2.x) {
                tr_lensCamera.transform.eulerAngles -= new Vector3(0, 0, 180);

                zeroToOne = (vec_2F2.x - tr_screenSetup.position.x) / (vec_2F2.x - vec_F2.x);
                cam_lens.fieldOfView = Mathf.Lerp(60, 10, zeroToOne);
            } else {
                zeroToOne = (tr_screenSetup.position.x - vec_minBoundForScreen.x) / (vec_F2.x - vec_minBoundForScreen.x);
                cam_lens.fieldOfView = Mathf.Lerp(120, 10, zeroToOne);
            }
        } else {
            if (tr_candleOrigin.position.x < vec_F1.x) {
                tr_lensCamera.transform.eulerAngles -= new Vector3(0, 0, 180);

                zeroToOne = (vec_2F1.x - tr_candleOrigin.position.x) / (vec_2F1.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(60, 10, zeroToOne);
            } else {
                zeroToOne = (vec_maxBoundForCandle.x - tr_candleOrigin.position.x) / (vec_maxBoundForCandle.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(120, 10, zeroToOne);
            }
        }
    }

    /// <summary>
    /// Blur iterations go from 1 with the screen exactly at the image to 15 at 1 unit or more away,
    /// for example 8 at a distance of 0.5.
    /// </summary>
    void MakeImageBlur() {
        float range = 1f;
        float focalPlaneDifference = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x);
        float zeroToOne = focalPlaneDifference / range;
        float blurIterations = Mathf.Lerp(1f, 15f, zeroToOne);
        blur_camera.blurIterations = blurIterations;
    }

    /// <summary>
    /// The screen board turns green only while the screen x is within 0.05 of the image x, and
    /// returns to its starting colour otherwise.
    /// </summary>
    void CheckWheatherScreenEnteredImageArea() {
        float x = tr_screenSetup.position.x;
        float correctX = vec_imagePosition.x;
        if (x > correctX - 0.05f && x < correctX + 0.05f) {
            mr_screenBoard.material.color = col_highlightScreenStand;
        } else {
            mr_screenBoard.material.color = col_defaultScreenStand;
        }

    }
    #endregion
}
