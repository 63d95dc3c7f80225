/*
 * Runs an interactive convex-lens demonstration in which a candle and a screen are dragged along
 * the principal axis, while ray diagrams, an image-position marker and a blurred image on the
 * screen follow them. Start resolves child objects, registers two UI tabs with one ray toggle
 * each, computes O, F1, 2F1, F2 and 2F2 from the lens position and focal length, and then shows
 * the first tab. Both candle drags and tab switches go through DrawRayDiagramAndImage, which works
 * in a fixed order: it classifies the candle's region, builds up to three rays, intersects the
 * last segments of two of them to find the image, and then updates the lens camera, the candle
 * camera size and the blur. Screen drags rerun only the screen half of that chain, using the last
 * computed image. Fields such as vec_worldPos, regionOfCandle, vec_imagePosition and the three
 * point lists are scratch state shared between these methods, so the order of calls matters.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PelmeLix;


/// <summary>
/// Every part is picked by child index in GetReferences, so the lens, candle, screen and
/// ray-diagram objects need their children in a fixed order; reordering the hierarchy breaks the
/// lookups.
/// </summary>
public class GARNOVO101025_ImageFormationByConvexLensBetween2F1AndF1 : MonoBehaviour 
{
    //===================================================
    // Variables
    //===================================================

    [SerializeField] private Transform tr_cameraTarget;
    /// <summary>
    /// Passed with tr_cameraTarget to CameraManager.ChangeCameraWindow on every tab change that is
    /// not ignored.
    /// </summary>
    [SerializeField] private Transform tr_cameraLocation;

    [Header("Candle")]
    [SerializeField] private Camera cam_candle;
    /// <summary>
    /// The candle setup is the object the user drags, and drag events identify it by name;
    /// cam_candle carries the blur effect and gets its orthographic size from
    /// SetCameraOrthographicSize.
    /// </summary>
    [SerializeField] private Transform tr_candleSetup;
    /// <summary>
    /// Candle drags are clamped to this box. Its x is also the left end of the orthographic-size
    /// blend and the lower limit of region 1.
    /// </summary>
    [SerializeField] private Vector3 vec_minBoundForCandle;
    /// <summary>
    /// The x of this bound is also the far end of the candle-side field-of-view blend in
    /// SetLensCameraOrthograhicSize.
    /// </summary>
    [SerializeField] private Vector3 vec_maxBoundForCandle;
    /// <summary>
    /// SetCameraOrthographicSize blends from the diminished size, with the candle base at the min
    /// bound, to the enlarged size, with the base at F1.
    /// </summary>
    [SerializeField] private float orthographicSizeForDiminishedImage;
    [SerializeField] private float orthographicSizeForEnlargedImage;

    [Header("Screen")]
    [SerializeField] private Transform tr_screenSetup;
    /// <summary>
    /// Screen drags are clamped to this box. Its minimum x is also where the lens camera's field of
    /// view reaches 120 on the screen side.
    /// </summary>
    [SerializeField] private Vector3 vec_minBoundForScreen;
    [SerializeField] private Vector3 vec_maxBoundForScreen;

    [Header("Lens")]
    [SerializeField] private Transform tr_lensSetup;

    [Header("Ray diagrams")]
    [SerializeField] private GameObject go_rayDiagrams;
    /// <summary>
    /// Only colliders on these layers can stop the parallel ray's raycast. A hit still counts only
    /// when the collider's name equals the lens setup's name.
    /// </summary>
    [SerializeField] private LayerMask lm_rayHitLayer;
    /// <summary>
    /// A parallel ray that finds no lens within this distance keeps only its start point.
    /// </summary>
    [SerializeField] private float raycastMaxDistance;

    /// <summary>
    /// Distance along x from the lens to F1 and to F2; 2F1 and 2F2 lie twice as far.
    /// </summary>
    [Space(20f)]
    [SerializeField] private float focalLength;

    [Header("Indicators")]
    [SerializeField] private Transform tr_indicatorsForFocalPoints;
    /// <summary>
    /// Its x follows the computed image x, and it is hidden whenever that x falls outside (-4.6,
    /// 4.6).
    /// </summary>
    [SerializeField] private Transform tr_indicatorForImagePosition;

    
    /// <summary>
    /// Filled in CreateUI; SwitchTab and OnParameterChange read its toggle dictionary by toggle
    /// name.
    /// </summary>
    private ParameterData parameterData;
    /// <summary>
    /// Blur on cam_candle; MakeImageBlur raises its iteration count as the screen moves away from
    /// the image position.
    /// </summary>
    private UnityStandardAssets.ImageEffects.BlurOptimized blur_camera;

    //===================================================

    private GameObject go_candle;
    /// <summary>
    /// Base point of the candle, where the principal-axis ray starts and from which the
    /// intersection takes its z.
    /// </summary>
    private Transform tr_candleOrigin;
    /// <summary>
    /// Top point of the candle, where both the parallel ray and the ray through the centre start.
    /// </summary>
    private Transform tr_candleAbove;
    private ParticleSystem ps_flame;
    /// <summary>
    /// SwitchTab enables this collider only for the second tab.
    /// </summary>
    private BoxCollider bc_candleSetup;

    /// <summary>
    /// Default candle position for each tab, used by SwitchTab until vec_candlePositionsInTabs
    /// holds a stored one.
    /// </summary>
    private Vector3[] vec_candlePositions;
    private Vector3 vec_candleOrigin;
    private Vector3 vec_candleAbove;
    
    /// <summary>
    /// Offset from the pointer's world point to the candle, fixed at drag start, so the candle
    /// keeps its grab point instead of jumping to the cursor.
    /// </summary>
    private Vector3 vec_dragOffsetForCandle;
    /// <summary>
    /// Drag handlers pick the candle by comparing the pressed object's name with this string.
    /// </summary>
    private string str_candle;
    
    //===================================================

    private Transform tr_screen;
    private MeshRenderer mr_screenBoard;

    /// <summary>
    /// The board colour is read once at start and restored whenever the screen is away from the
    /// image; the highlight is opaque green.
    /// </summary>
    private Color32 col_defaultScreenStand;
    private Color32 col_highlightScreenStand;

    private Vector3 vec_dragOffsetForScreen;
    /// <summary>
    /// Last computed image point. Screen drags reuse it unchanged, because only candle redraws run
    /// GetImagePosition.
    /// </summary>
    private Vector3 vec_imagePosition;

    private string str_screen;

    //===================================================

    private Transform tr_lensCamera;
    private Camera cam_lens;
    /// <summary>
    /// Lens position cached at each redraw; the principal-axis ray ends 15 units to its right.
    /// </summary>
    private Vector3 vec_lensOrigin;
        
    /// <summary>
    /// Compared with raycast hit collider names to decide that the parallel ray reached the lens.
    /// </summary>
    private string str_lens;

    //===================================================

    private Vector3 vec_origin;
    /// <summary>
    /// The focal points share the lens y and z and differ only in x. F1 and 2F1 lie left of the
    /// lens, F2 and 2F2 right of it.
    /// </summary>
    private Vector3 vec_F1;
    private Vector3 vec_2F1;
    private Vector3 vec_F2;
    private Vector3 vec_2F2;

    //===================================================

    private LineRenderer lr_defaultRay;
    private LineRenderer lr_parallelRay;
    private LineRenderer lr_rayThroughOrigin;
   
    /// <summary>
    /// Pool of five arrows, taken from children 3 to 7 of the ray-diagram object and shared by all
    /// three rays.
    /// </summary>
    private Transform[] tr_arrows;

    /// <summary>
    /// Scratch values overwritten by each ray-building method; they carry nothing from one call to
    /// the next.
    /// </summary>
    private RaycastHit hit;
    private Vector3 direction;
    private Vector3 mirrorOrigin;

    /// <summary>
    /// Number of arrows shown by the current drawing. ClearRays hides only those, and
    /// PlaceArrowsOnLR uses it as the next free slot.
    /// </summary>
    private short numberOfArrowsUsed;

    //===================================================

    private Vector3 vec_screenPos;
    /// <summary>
    /// Scratch vectors shared by the drag handlers and CandleSnapping, which edits vec_worldPos in
    /// place.
    /// </summary>
    private Vector3 vec_worldPos;
    /// <summary>
    /// Region code from GetRegionOfCandle: 0 left of the candle min bound, 1 left of 2F1, 2 at 2F1,
    /// 3 between 2F1 and F1, 4 at F1, 5 between F1 and the lens, -1 otherwise.
    /// </summary>
    private short regionOfCandle;

    //===================================================

    private string str_between2F1F1 = "between2F1F1";
    private string str_rayInTab1 = "rayInTab1";

    private string str_all = "all";
    private string str_rayInTab2 = "rayInTab2";

    /// <summary>
    /// Zero-based index into the per-tab arrays; it is one less than the tab number UIManager
    /// reports.
    /// </summary>
    private short currentTab;

    /// <summary>
    /// Last candle and screen positions for each tab. The zero vector marks "nothing stored", so a
    /// stored position exactly at the world origin is treated as unstored.
    /// </summary>
    private Vector3[] vec_candlePositionsInTabs = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f) };
    private Vector3[] vec_screenPositionsInTabs = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f) };

    //===================================================

    private List<Vector3> ls_pointsForDefaultRay = new List<Vector3>();

    /// <summary>
    /// Points for each ray are collected in these lists and copied into the line renderers in
    /// DrawRays.
    /// </summary>
    private List<Vector3> ls_pointsForParallelRay = new List<Vector3>();

    private List<Vector3> ls_pointsForRayThroughOrigin = new List<Vector3>();

    /// <summary>
    /// Compared against the per-tab arrays to detect a tab with no stored position.
    /// </summary>
    private Vector3 vec_zero = new Vector3(0f, 0f, 0f);
    
    
    //===================================================
    // Initialization
    //===================================================

    /// <summary>
    /// Runs once at the beginning
    /// </summary>
    private void Start()
    {
        // Order matters: CreateUI needs the references, SwitchTab inside SetInitialParameters
        // reads the parameterData that CreateUI fills, and handlers are attached only after the
        // first drawing.
        GetReferences();

        CreateUI();

        SetInitialParameters();

        SubscribeEvents();
    }


    //===================================================

    private void OnDestroy()
    {
        // Detaches the handlers from the manager events, so a destroyed instance is no longer
        // called.
        UnsubscribeEvents();
    }

    /// <summary>
    /// To get the references
    /// </summary>
    private void GetReferences()
    {
        // The lens camera is child 1 of the lens setup, the candle parts are children 0 to 3 of
        // the candle setup, and the three ray renderers are children 0 to 2 of the ray-diagram
        // object.
        tr_lensCamera = tr_lensSetup.GetChild(1);
        cam_lens = tr_lensCamera.GetComponent<Camera>();

        go_candle = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleAbove = tr_candleSetup.GetChild(2);
        ps_flame = tr_candleSetup.GetChild(3).GetComponent<ParticleSystem>();

        blur_camera = cam_candle.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
        bc_candleSetup = tr_candleSetup.GetComponent<BoxCollider>();

        tr_screen = tr_screenSetup.GetChild(0);
        // The board whose colour signals focus is the first child of the screen setup's third
        // child.
        mr_screenBoard = tr_screenSetup.GetChild(2).GetChild(0).GetComponent<MeshRenderer>();

        lr_defaultRay = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_parallelRay = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughOrigin = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();

        tr_arrows = new Transform[5];
        // Maps children 3 to 7 onto slots 0 to 4.
        for (int i = 3; i < 8; i++) tr_arrows[i - 3] = go_rayDiagrams.transform.GetChild(i);
    }

    //===================================================

    /// <summary>
    /// To create the UI
    /// </summary>
    private void CreateUI()
    {
        // Each tab gets one toggle, off by default, which controls the ray diagram for that tab.
        UIManager.AddTab(str_between2F1F1);
        UIManager.AddToggle(str_between2F1F1, str_rayInTab1, false);

        UIManager.AddTab(str_all);
        UIManager.AddToggle(str_all, str_rayInTab2, false);

        // Read only after both toggles have been registered.
        parameterData = UIManager.GetParameterData();
    }

    //===================================================

    /// <summary>
    /// To set the initial parameters
    /// </summary>
    private void SetInitialParameters()
    {
        //===================================================

        str_candle = tr_candleSetup.name;

        // Accessing material gives this renderer its own material instance; its colour is kept as
        // the default so the highlight can be undone.
        col_defaultScreenStand = mr_screenBoard.material.color;
        col_highlightScreenStand = new Color32(0, 255, 0, 255);

        str_screen = tr_screenSetup.name;

        str_lens = tr_lensSetup.name;
        //===================================================

        SetFocalPoints();

        //===================================================

        SetIndicatorsForFocalPoints();

        //===================================================

        SetCandlePositionsForDifferentTabs();

        // currentTab is still 0 here, so the first drawing uses the first tab's candle position.
        SwitchTab();
    }

    //===================================================

    /// <summary>
    /// To set the focal points
    /// </summary>
    private void SetFocalPoints()
    {
        // Example: a lens at x = 0 with focalLength = 2 gives F1 = -2, 2F1 = -4, F2 = 2 and 2F2 =
        // 4.
        vec_origin = vec_F1 = vec_2F1 = vec_F2 = vec_2F2 = tr_lensSetup.position;

        vec_F1.x = vec_origin.x - focalLength;
        vec_2F1.x = vec_F1.x - focalLength;

        vec_F2.x = vec_origin.x + focalLength;
        vec_2F2.x = vec_F2.x + focalLength;
    }

    //===================================================

    /// <summary>
    /// To set the candle positions for the different tabs
    /// </summary>
    private void SetCandlePositionsForDifferentTabs()
    {
        // Only x varies between tabs; y and z come from the candle setup's current position.
        Vector3 staringPos = new Vector3(0f, tr_candleSetup.position.y, tr_candleSetup.position.z);
        vec_candlePositions = new Vector3[2];

        // Tab 0 starts halfway between 2F1 and F1, which is -3 with the example points; tab 1
        // starts 2 units left of 2F1, which is -6.
        staringPos.x = Mathf.Lerp(vec_2F1.x, vec_F1.x, 0.5f);
        vec_candlePositions[0] = staringPos;

        staringPos.x = vec_2F1.x - 2f;
        vec_candlePositions[1] = staringPos;
    }


    //===================================================

    /// <summary>
    /// To set the focal point indicators
    /// </summary>
    private void SetIndicatorsForFocalPoints()
    {
        //===================================================

        Vector3 staringPos = (Vector3)tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;

        //===================================================

        staringPos.x = vec_origin.x;
        // World x values are written directly into anchored x, while each indicator keeps the y of
        // child 0's anchored position. The children are ordered O, F1, 2F1, F2, 2F2.
        tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition = staringPos;

        //===================================================

        staringPos.x = vec_F1.x;
        tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition = staringPos;

        //===================================================

        staringPos.x = vec_2F1.x;
        tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition = staringPos;


        //===================================================

        staringPos.x = vec_F2.x;
        tr_indicatorsForFocalPoints.GetChild(3).GetComponent<RectTransform>().anchoredPosition = staringPos;

        //===================================================

        staringPos.x = vec_2F2.x;
        tr_indicatorsForFocalPoints.GetChild(4).GetComponent<RectTransform>().anchoredPosition = staringPos;

        //===================================================
    }

    //===================================================
    // Event handling
    //===================================================

    /// <summary>
    /// To subscribe events
    /// </summary>
    private void SubscribeEvents()
    {
        // Toggles show or hide the rays, tab changes restore positions, drags move the candle or
        // the screen, and camera moves resync the lens camera.
        UIManager.OnParametersChange += OnParameterChange;

        UIManager.OnTabChange += OnTabChange;

        InputManager.OnPrimaryInputDragStarted += OnDragStart;

        InputManager.OnPrimaryInputDrag += OnDrag;

        CameraManager.OnCameraChange += OnCameraChange;
    }

    //===================================================

    /// <summary>
    /// To unsubscribe events
    /// </summary>
    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;

        UIManager.OnTabChange -= OnTabChange;

        InputManager.OnPrimaryInputDragStarted -= OnDragStart;

        InputManager.OnPrimaryInputDrag -= OnDrag;

        CameraManager.OnCameraChange -= OnCameraChange;
    }

    //===================================================

    /// <summary>
    /// To manage the parameter change
    /// </summary>
    /// <param name="_parameter"> Parameter that gets changed </param>
    private void OnParameterChange(string _parameter)
    {
        // The changed toggle's own on state decides visibility; its name must be a key in the
        // toggle dictionary.
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }

    //===================================================

    /// <summary>
    /// To manage the tab change
    /// </summary>
    /// <param name="_prevTab"> Previous tab number </param>
    /// <param name="_currentTab"> Current tab number </param>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab number 3 is ignored entirely. Tab numbers start at 1, so tabs 1 and 2 map to indices
        // 0 and 1.
        if (_currentTab == 3) return;

        currentTab = (short)(_currentTab - 1);
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, false);

        // SwitchTab runs 0.1 s later through Invoke by method name, so renaming that method
        // silently stops tab switching.
        Invoke("SwitchTab", 0.1f);
    }

    //===================================================

    /// <summary>
    /// To switch the tab contents
    /// </summary>
    private void SwitchTab()
    {
        // For index 0 this builds rayInTab1, which matches the toggle created in CreateUI.
        string _rayInTab = "rayInTab" + (currentTab + 1).ToString();

        go_rayDiagrams.SetActive(parameterData.toggle[_rayInTab].isOn);

        //===================================================

        if (vec_screenPositionsInTabs[currentTab] != vec_zero)
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];

        //===================================================

        if (vec_candlePositionsInTabs[currentTab] != vec_zero)
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        else
            tr_candleSetup.position = vec_candlePositions[currentTab];

        //===================================================

        switch (currentTab)
        {
            // The candle's box collider is off in the first tab and on in the second.
            case 0:
                bc_candleSetup.enabled = false;
                break;
            case 1:
                bc_candleSetup.enabled = true;
                break;
        }

        // Redraws for the restored positions; this also stores the candle position for the current
        // tab.
        DrawRayDiagramAndImage();
    }

    //===================================================
    // Drag events
    //===================================================

    /// <summary>
    /// To manage the drag start
    /// </summary>
    /// <param name="_pointerData"> Pointer data object being emitted </param>
    private void OnDragStart(PointerData _pointerData)
    {
        // Drags with no pressed object are ignored.
        if (_pointerData.pressingObject == null) return;

        if (_pointerData.pressingObject.name == str_candle)
        {
            // The pointer's screen position gets the object's screen depth, so ScreenToWorldPoint
            // lands in the object's plane. The difference from the object is stored as the grab
            // offset.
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

    //===================================================

    /// <summary>
    /// To manage the drag event
    /// </summary>
    /// <param name="_pointerData"> Pointer data object being emitted </param>
    private void OnDrag(PointerData _pointerData)
    {
        // Uses the same depth step as OnDragStart and adds the stored offset.
        if (_pointerData.pressingObject == null) return;

        if (_pointerData.pressingObject.name == str_candle)
        {
            //Step 1
            //===================================================

            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            // The resulting point is clamped to the candle bounds, then snapped to 2F1 first and
            // to F1 only if 2F1 did not catch it.
            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

            //===================================================

            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForCandle, vec_maxBoundForCandle);

            //===================================================

            if (!CandleSnapping(vec_2F1))
                CandleSnapping(vec_F1);

            //===================================================

            tr_candleSetup.position = vec_worldPos;

            // Only candle drags rebuild the rays; the screen branch below refreshes only blur,
            // size and highlight.
            DrawRayDiagramAndImage();
        }

        else if (_pointerData.pressingObject.name == str_screen)
        {
            //Step 1
            //===================================================

            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            // Screen drags never snap and never change the image position.
            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

            //===================================================

            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundForScreen, vec_maxBoundForScreen);

            //===================================================

            tr_screenSetup.position = vec_worldPos;

            //===================================================

            WhenScreenMoves();
        }
    }

    //===================================================

    /// <summary>
    /// To snap the candle in case the candle is near 2F or F
    /// </summary>
    /// <param name="_snapPos"> 2F or F position </param>
    private bool CandleSnapping(Vector3 _snapPos)
    {
        // Snaps when x is strictly within 0.1 of the target and writes the exact x, so that
        // GetRegionOfCandle's equality tests for 2F1 and F1 can succeed. Example: with 2F1 at -4,
        // x = -3.95 becomes -4 and the method returns true; x = -3.85 is left unchanged.
        if (vec_worldPos.x > _snapPos.x - 0.1f && vec_worldPos.x < _snapPos.x + 0.1f)
        {
            vec_worldPos.x = _snapPos.x;
            return true;
        }

        return false;
    }


    //===================================================
    // Ray works
    //===================================================

    /// <summary>
    /// To draw the ray diagram
    /// </summary>
    private void DrawRayDiagramAndImage()
    {
        // The candle position is stored first, so it is saved even when the candle turns out to be
        // right of the lens.
        vec_candlePositionsInTabs[currentTab] = tr_candleSetup.position;

        //===================================================

        vec_candleOrigin = tr_candleOrigin.position;
        vec_candleAbove = tr_candleAbove.position;

        vec_lensOrigin = tr_lensSetup.position;

        //===================================================

        ClearRays();

        // Region -1 leaves the rays cleared and skips the image, lens-camera and blur updates.
        regionOfCandle = GetRegionOfCandle();

        if (regionOfCandle == -1) return;

        //===================================================

        DrawRays();

        // The image point must be computed here, before WhenScreenMoves, which reads it for blur
        // and highlight.
        WhenCandleMoves();

        WhenScreenMoves();
    }

    //===================================================

    /// <summary>
    /// To manage the scenario when the screen moves
    /// </summary>
    private void WhenScreenMoves()
    {
        // Stored so SwitchTab can restore the screen when this tab is shown again.
        vec_screenPositionsInTabs[currentTab] = tr_screenSetup.position;

        //===================================================

        DrawImageWhenScreenMoves();

        //===================================================

        CheckWheatherScreenEnteredImageArea();
    }

    //===================================================

    /// <summary>
    /// To clear all existing rays
    /// </summary>
    private void ClearRays()
    {
        //===================================================
        // For Default ray
        //===================================================

        lr_defaultRay.positionCount = 0;

        // Clearing the lists means the next build starts at index 0, which the ray methods rely on
        // when they read elements 0 and 1.
        ls_pointsForDefaultRay.Clear();

        //===================================================
        // For Parallel ray
        //===================================================

        lr_parallelRay.positionCount = 0;

        ls_pointsForParallelRay.Clear();

        //===================================================
        // For ray through origin
        //===================================================

        lr_rayThroughOrigin.positionCount = 0;

        ls_pointsForRayThroughOrigin.Clear();

        //===================================================
        // Clear previously existing arrows
        //===================================================

        for (int i = 0; i < numberOfArrowsUsed; i++) tr_arrows[i].gameObject.SetActive(false);
        // Only the arrows used by the last drawing are hidden, and then the counter restarts at
        // slot 0.
        numberOfArrowsUsed = 0;

        //===================================================
    }

    //===================================================

    /// <summary>
    /// To get the region where the candle resides in
    /// </summary>
    /// <returns> The region number where the candle resides </returns>
    private short GetRegionOfCandle()
    {
        // Tests run in order, so each later test implies the earlier ones failed. Example with 2F1
        // = -4 and F1 = -2: x = -4 gives 2, x = -3 gives 3, x = -2 gives 4, and x = -1 gives 5.
        Vector3 _candlePosition = tr_candleSetup.position;
        Vector3 _screenPosition = tr_screenSetup.position;

        if (_candlePosition.x < vec_minBoundForCandle.x) return 0;
        if (_candlePosition.x < vec_2F1.x) return 1;
        if (_candlePosition.x == vec_2F1.x) return 2;
        if (_candlePosition.x > vec_2F1.x && _candlePosition.x < vec_F1.x) return 3;
        if (_candlePosition.x == vec_F1.x) return 4;
        if (_candlePosition.x < vec_origin.x) return 5;

        // Candle at or right of the lens centre.
        return -1;
    }

    //===================================================

    /// <summary>
    /// To draw the ray(s)
    /// </summary>
    private void DrawRays()
    {
        // Clears again, so DrawRays also works when called on its own; then the region's rays are
        // built and the principal-axis ray is appended.
        ClearRays();

        //===================================================

        GetLineRendererPoints();

        //===================================================

        DrawPrincipleAxisRay();

        //===================================================
        // Ray 1
        //===================================================

        lr_defaultRay.positionCount = ls_pointsForDefaultRay.Count;
        // SetPositions takes the whole array, so positionCount is set first to the list length.
        lr_defaultRay.SetPositions(ls_pointsForDefaultRay.ToArray());


        //===================================================
        // Ray 2
        //===================================================

        lr_parallelRay.positionCount = ls_pointsForParallelRay.Count;
        lr_parallelRay.SetPositions(ls_pointsForParallelRay.ToArray());


        //===================================================
        // Ray 3
        //===================================================

        lr_rayThroughOrigin.positionCount = ls_pointsForRayThroughOrigin.Count;
        lr_rayThroughOrigin.SetPositions(ls_pointsForRayThroughOrigin.ToArray());

        //===================================================
        // Place Arrows
        //===================================================

        PlaceArrowsOnLR(lr_defaultRay);
        // One arrow goes on each segment: the principal-axis ray and the ray through the centre
        // take one each, and a refracted parallel ray takes two, at most four of the five pooled
        // arrows.
        PlaceArrowsOnLR(lr_parallelRay);
        PlaceArrowsOnLR(lr_rayThroughOrigin);

        //===================================================
    }

    //===================================================

    /// <summary>
    /// To get the line renderer points according to the region of candle
    /// </summary>
    private void GetLineRendererPoints()
    {
        // Region 0 adds no points, so only the principal-axis ray appears.
        switch (regionOfCandle)
        {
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

    //===================================================

    /// <summary>
    /// To draw the ray through the principle axis through the origin (AKA default light ray)
    /// </summary>
    private void DrawPrincipleAxisRay()
    {
        // Runs from the candle base to a point 15 units right of the lens centre.
        ls_pointsForDefaultRay.Add(vec_candleOrigin);
        ls_pointsForDefaultRay.Add(vec_lensOrigin + new Vector3(15f, 0f, 0f));
    }

    //===================================================

    /// <summary>
    /// To handle the case when the candle is between 2F1 and infinity
    /// </summary>
    private void Beyond2F1()
    {
        //===================================================
        // Draw parallel ray
        //===================================================

        ls_pointsForParallelRay.Add(vec_candleAbove);

        // The parallel ray leaves the candle top along the candle setup's local right axis. If the
        // raycast hits nothing, or the first hit is not the lens, the ray keeps only its start
        // point.
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                // The unnormalised vector from the hit point to F2 is scaled by 18, so the segment
                // passes through F2 and ends well beyond it. Example: a hit at (0, 1) with F2 at
                // (2, 0) ends at (36, -17).
                direction = (vec_F2 - ls_pointsForParallelRay[1]);

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        //===================================================
        // Draw line through origin
        //===================================================

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        // Dividing by the magnitude puts the end exactly 20 units from the candle top, on the line
        // through the lens centre.
        direction = (vec_origin - ls_pointsForRayThroughOrigin[0]);
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1f / direction.magnitude * 20f));
    }

    //===================================================

    /// <summary>
    /// To handle the case when the candle is at 2F1
    /// </summary>
    private void At2F1()
    {
        //===================================================
        // Draw parallel ray
        //===================================================

        ls_pointsForParallelRay.Add(vec_candleAbove);

        // Same construction as Beyond2F1; the region only decides which method runs.
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = (vec_F2 - ls_pointsForParallelRay[1]);

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        //===================================================
        // Draw line through origin
        //===================================================

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = (vec_origin - ls_pointsForRayThroughOrigin[0]);
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1f / direction.magnitude * 20f));
    }

    //===================================================
    
    /// <summary>
    /// To handle the case when the candle is between 2F1 & F1
    /// </summary>
    private void Between2F1F1()
    {
        //===================================================
        // Draw parallel ray
        //===================================================

        ls_pointsForParallelRay.Add(vec_candleAbove);

        // Same construction as Beyond2F1.
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = (vec_F2 - ls_pointsForParallelRay[1]);

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        //===================================================
        // Draw line through origin
        //===================================================

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = (vec_origin - ls_pointsForRayThroughOrigin[0]);
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1f / direction.magnitude * 20f));
    }

    //===================================================

    /// <summary>
    /// To handle the case when the candle is at F1
    /// </summary>
    private void AtF1()
    {
        //===================================================
        // Draw parallel ray
        //===================================================

        ls_pointsForParallelRay.Add(vec_candleAbove);

        // Same construction as Beyond2F1.
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = (vec_F2 - ls_pointsForParallelRay[1]);

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        //===================================================
        // Draw line through origin
        //===================================================

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = (vec_origin - ls_pointsForRayThroughOrigin[0]);
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * (1f / direction.magnitude * 20f));
    }

    //===================================================

    /// <summary>
    /// To handle the case when the candle is between F1 and O
    /// </summary>
    private void BetweenF1O()
    {
        //===================================================
        // Draw parallel ray
        //===================================================

        ls_pointsForParallelRay.Add(vec_candleAbove);

        // Same parallel ray as in the other regions.
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_lens)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = (vec_F2 - ls_pointsForParallelRay[1]);

                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 18f));
            }
        }

        //===================================================
        // Draw line through origin
        //===================================================

        ls_pointsForRayThroughOrigin.Add(vec_candleAbove);
        direction = (vec_origin - ls_pointsForRayThroughOrigin[0]);
        // Here the candle-top-to-centre vector is scaled by 20 without normalising. With the
        // candle top 1.5 units from the centre, the ray ends 30 units away.
        ls_pointsForRayThroughOrigin.Add(ls_pointsForRayThroughOrigin[0] + direction * 20f);
    }



    //===================================================

    /// <summary>
    /// To place direction arrows on each segment of a line renderer
    /// </summary>
    /// <param name="_lr"> Line renderer to place the arrows on </param>
    private void PlaceArrowsOnLR(LineRenderer _lr)
    {
        // Walks consecutive pairs of rendered points and places one pooled arrow per segment, 10
        // percent of the way from its start. Each arrow is turned about the candle's forward axis
        // by the segment's signed angle from +x, and slots keep counting across the three calls in
        // DrawRays.
        int _count = _lr.positionCount;
        Vector3 _firstPos, _nextPos, _midPos;

        for (int i = 0; i < _count - 1; i++)
        {
            _firstPos = _lr.GetPosition(i);
            _nextPos = _lr.GetPosition(i + 1);

            _midPos = Vector3.Lerp(_firstPos, _nextPos, 0.1f);

            // Passing a point one unit right of the segment start makes GetAngle measure the
            // segment against +x.
            float angle = GetAngle(_firstPos, _firstPos + new Vector3(1f, 0f, 0f), _nextPos);

            Quaternion qrotation = Quaternion.AngleAxis(angle, tr_candleSetup.forward);

            tr_arrows[numberOfArrowsUsed].position = _midPos;
            tr_arrows[numberOfArrowsUsed].rotation = qrotation;

            tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);
            numberOfArrowsUsed++;
        }
    }

    //===================================================

    /// <summary>
    /// To get the angle between two vectors
    /// </summary>
    /// <param name="_intersectionPoint"> The intersection point of the vectors </param>
    /// <param name="_point1"> First point of the 1st vector </param>
    /// <param name="_point2"> 2nd point of the vectors </param>
    /// <returns> The angle between the vectors </returns>
    private float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        // Measures the angle between the vectors from each point back to the intersection point,
        // and negates it when _point2 is lower than _point1. Example from PlaceArrowsOnLR: a
        // segment from (0, 0) to (1, -1) gives 45 degrees, negated to -45 because its end is
        // lower.
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);

        if (_point2.y < _point1.y)
            return -angle;

        else
            return angle;
    }

    //===================================================

    /// <summary>
    /// To get the positive angle between two vectors
    /// </summary>
    /// <param name="_intersectionPoint"> The intersection point of the vectors </param>
    /// <param name="_point1"> First point of the 1st vector </param>
    /// <param name="_point2"> 2nd point of the vectors </param>
    /// <returns> The positive angle between the vectors </returns>
    private float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        return Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
    }

    //===================================================

    /// <summary>
    /// To manage the scenario when the candle moves
    /// </summary>
    private void WhenCandleMoves()
    {
        // Syncs the lens camera first, then computes the image point that the indicator,
        // orthographic size and image height all read.
        OnCameraChange();

        GetImagePosition();

        SetPositionOfImagePositionIndicator();

        if (regionOfCandle == -1) return;

        SetCameraOrthographicSize();

        SetImagePosition();
    }

    //===================================================

    /// <summary>
    /// To get the image position
    /// </summary>
    private void GetImagePosition()
    {
        // Region 0 puts the image at F2 without intersecting any rays. Region 4 uses a fixed point
        // left of the indicator range, so the marker hides. The other regions intersect the drawn
        // rays.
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

    //===================================================

    /// <summary>
    /// To calculate the image position
    /// </summary>
    private Vector3 CalculateImagePosition()
    {
        // Reads the rendered points, so it must run after DrawRays. Uses the last segment of the
        // parallel ray and of the ray through the centre; if either has fewer than two points, as
        // when the parallel ray missed the lens, it returns a fixed point right of the indicator
        // range.
        int _ls_parallelRayRefraction_count = lr_parallelRay.positionCount;
        int _ls_rayFromOrigin_count = lr_rayThroughOrigin.positionCount;

        int _parallelIndex1, _parallelIndex2;
        int _originIndex1, _originIndex2;

        //===================================================

        if (_ls_parallelRayRefraction_count > 1)
        {
            _parallelIndex2 = _ls_parallelRayRefraction_count - 1;
            _parallelIndex1 = _ls_parallelRayRefraction_count - 2;

            if (_parallelIndex1 < 0) _parallelIndex1 = 0;
        }

        else
            return new Vector3(10f, 1f, 0f);

        //===================================================

        if (_ls_rayFromOrigin_count > 1)
        {
            _originIndex2 = _ls_rayFromOrigin_count - 1;
            _originIndex1 = _ls_rayFromOrigin_count - 2;
        }

        else
            return new Vector3(10f, 1f, 0f);

        //===================================================

        return CalculateIntersectingPoint(lr_parallelRay.GetPosition(_parallelIndex1), lr_parallelRay.GetPosition(_parallelIndex2),
                                          lr_rayThroughOrigin.GetPosition(_originIndex1), lr_rayThroughOrigin.GetPosition(_originIndex2));
    }

    //===================================================

    /// <summary>
    /// To get the intersecting point of two vectors
    /// </summary>
    /// <param name="_point11"> Point 1 from line 1 </param>
    /// <param name="_point12"> Point 2 from line 1 </param>
    /// <param name="_point21"> Point 1 from line 2 </param>
    /// <param name="_point22"> Point 2 from line 2 </param>
    /// <returns> The intersecting point </returns>
    private Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22)
    {
        //===================================================

        float a = _point12.y - _point11.y;
        // Writes each line as a x - b y + c = 0, where a and b are its y and x steps, and solves
        // the pair by Cramer's rule with determinant d b - a e. Example: (0, 1)-(2, 0) and (-3,
        // 1)-(0, 0) give a = -1, b = 2, c = 2, d = -1, e = 3, f = 0, determinant 1 and point (6,
        // -2).
        float b = _point12.x - _point11.x;
        float c = b * _point11.y - a * _point11.x;

        float d = _point22.y - _point21.y;
        float e = _point22.x - _point21.x;
        float f = e * _point21.y - d * _point21.x;

        Vector3 _intersectingPoint;

        //===================================================
    
        if ((d * b - a * e) == 0) _intersectingPoint.x = 0;
        else _intersectingPoint.x = (e * c - b * f) / ((d * b - a * e));

        // Parallel lines make the determinant zero, and then x and y are both set to 0.
        if ((d * b - a * e) == 0) _intersectingPoint.y = 0;
        else _intersectingPoint.y = (d * c - a * f) / ((d * b - a * e));

        // Only x and y are solved, so z is taken from the candle base to keep the point in the
        // candle's plane.
        _intersectingPoint.z = vec_candleOrigin.z;

        //===================================================

        return _intersectingPoint;
    }

    //===================================================

    /// <summary>
    /// To set the position of the image position indicator
    /// </summary>
    private void SetPositionOfImagePositionIndicator()
    {
        // Moves the marker along x only, keeping its own y and z. The strict range test hides it
        // at or beyond ±4.6, which is where the fallback points at -10 and 10 fall.
        Vector3 _indicatorPos = tr_indicatorForImagePosition.position;
        _indicatorPos.x = vec_imagePosition.x;

        if (_indicatorPos.x > -4.6f && _indicatorPos.x < 4.6)
        {
            tr_indicatorForImagePosition.position = _indicatorPos;
            tr_indicatorForImagePosition.gameObject.SetActive(true);
        }
        else
        {
            tr_indicatorForImagePosition.gameObject.SetActive(false);
        }
    }

    //===================================================

    /// <summary>
    /// To set the camera orthographic size
    /// </summary>
    private void SetCameraOrthographicSize()
    {
        // Lerp clamps _t, so the screen's effect on size stops growing once the screen is 3 units
        // from the image.
        float _focalPointsThreshold = 3f;
        float _t = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / _focalPointsThreshold;
        float _orthographicSize;

        // Regions 4 and 5 use a fixed size of 50.
        if (regionOfCandle > 3)
        {
            _orthographicSize = 50f;
        }

        else
        {
            // Example: with the min bound at x = -8, F1 = -2 and the candle base at -5, the size
            // is the midpoint of the two sizes. A screen 1.5 units from the image then takes off
            // 0.125 of the 0.25 maximum.
            _orthographicSize = Mathf.Lerp(orthographicSizeForDiminishedImage, orthographicSizeForEnlargedImage, (vec_candleOrigin.x - vec_minBoundForCandle.x) / (vec_F1.x - vec_minBoundForCandle.x));
            float OrthographicSizeFixedOffset = _orthographicSize - 0.25f;
            
            _orthographicSize = Mathf.Lerp(_orthographicSize, OrthographicSizeFixedOffset, _t);
        }

        cam_candle.orthographicSize = _orthographicSize;
    }

    //===================================================

    /// <summary>
    /// To draw the image
    /// </summary>
    private void SetImagePosition()
    {
        // Moves only the screen's first child vertically to the image y, keeping its x and z.
        Vector3 _imagePosition = tr_screen.position;

        _imagePosition.y = vec_imagePosition.y;

        tr_screen.position = _imagePosition;
    }

    //===================================================

    /// <summary>
    /// To manage the scenario when the screen moves
    /// </summary>
    private void DrawImageWhenScreenMoves()
    {
        // Runs for both candle and screen changes, using whatever vec_imagePosition currently
        // holds.
        OnCameraChange();

        MakeImageBlur();

        SetCameraOrthographicSize();
    }

    //===================================================

    /// <summary>
    /// To manage the event when the main camera moves
    /// </summary>
    private void OnCameraChange()
    {
        // Also the handler for CameraManager.OnCameraChange, so main-camera moves keep the lens
        // camera in sync.
        UpdateLensCamera();
    }

    //===================================================

    /// <summary>
    /// To update the parameters of the lens camera in sync with the main camera
    /// </summary>
    private void UpdateLensCamera()
    {
        // Rotation is copied from the main camera before the field of view is set on every call,
        // so the 180-degree roll added afterwards does not pile up.
        tr_lensCamera.rotation = CameraManager.tr_mainCamera.rotation;

        SetLensCameraOrthograhicSize();
    }

    //===================================================

    /// <summary>
    /// To set the field of view of the lens camera
    /// </summary>
    private void SetLensCameraOrthograhicSize()
    {
        // Sets cam_lens.fieldOfView. A lens-camera yaw in (0, 180] picks the screen side, and any
        // other yaw, including exactly 0, picks the candle side. On the screen side beyond F2, the
        // view is rolled 180 and goes from 60 at 2F2 to 10 at F2; otherwise it goes from 120 at
        // the screen min bound to 10 at F2.
        if (tr_lensCamera.eulerAngles.y > 0  && tr_lensCamera.eulerAngles.y <= 180f)
        {
            if (tr_screenSetup.position.x > vec_F2.x)
            {
                tr_lensCamera.transform.eulerAngles -= new Vector3(0f, 0f, 180f);
                // Example: with F2 = 2, 2F2 = 4 and the screen at 3, _t = 0.5 and the field of
                // view is 35. A screen beyond 2F2 gives a negative _t, which Lerp clamps to 60.
                float _t = (vec_2F2.x - tr_screenSetup.position.x) / (vec_2F2.x - vec_F2.x);
                cam_lens.fieldOfView = Mathf.Lerp(60f, 10f, _t);
            }
             
            else
            {
                float _t = (tr_screenSetup.position.x - vec_minBoundForScreen.x) / (vec_F2.x - vec_minBoundForScreen.x);
                cam_lens.fieldOfView = Mathf.Lerp(120f, 10f, _t);
             }
        }
        
        
        else
        {
            // The candle side mirrors the screen side. Left of F1, the view is rolled 180 and goes
            // from 60 at 2F1 to 10 at F1, staying at 60 left of 2F1; otherwise it goes from 10 at
            // F1 to 120 at the candle max bound.
            if (tr_candleOrigin.position.x < vec_F1.x)
            {
                tr_lensCamera.transform.eulerAngles -= new Vector3(0f, 0f, 180f);
                float _t = (vec_2F1.x - tr_candleOrigin.position.x) / (vec_2F1.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(60f, 10f, _t);
            }
             
            else
            {
                float _t = (vec_maxBoundForCandle.x - tr_candleOrigin.position.x) / (vec_maxBoundForCandle.x - vec_F1.x);
                cam_lens.fieldOfView = Mathf.Lerp(120f, 10f, _t);
             }
        }
        
    }

    //===================================================
  
    /// <summary>
    /// To make the image accordingly blur
    /// </summary>
    private void MakeImageBlur()
    {
        // Blur iterations rise from 1, with the screen on the image, to 15 once the screen is 1
        // unit or more away, since Lerp clamps. Example: a screen 0.5 units off gives 8.
        float _focalPointsThreshold = 1f;
        float _t;

        float _blurMinimum = 1f;
        float _blurMaxiumum = 15f;

        float _blur;

        //===================================================

        _t = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / _focalPointsThreshold;
        _blur = Mathf.Lerp(_blurMinimum, _blurMaxiumum, _t);

        blur_camera.blurIterations = _blur;
    }

    //===================================================

    /// <summary>
    /// To check wheter the screen enteres into the image area (in order to hightlight the mesh), and then highlight the screen stand mesh renderer
    /// </summary>
    private void CheckWheatherScreenEnteredImageArea()
    {
        // Highlights the board green while the screen's x is strictly within 0.05 of the image x,
        // and restores the stored colour otherwise.
        float _screenXPosition = tr_screenSetup.position.x;
        float _imageXPosition = vec_imagePosition.x;

        if (_screenXPosition > _imageXPosition - 0.05f && _screenXPosition < _imageXPosition + 0.05f)
            mr_screenBoard.material.color = col_highlightScreenStand;

        else
            mr_screenBoard.material.color = col_defaultScreenStand;
    }

  
}
