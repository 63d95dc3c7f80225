/*
 * Simulates image formation by a concave mirror whose principal axis runs along world x, with the
 * pole P at the mirror, the focus F one focal length to its left and C two focal lengths to its
 * left. Start gathers child references, builds two UI tabs with ray toggles, computes P, F and C,
 * and then subscribes to drag, tab, parameter and camera events. Dragging the candle goes through
 * DrawRayDiagramAndImage, which classifies the candle's x into a region, raycasts against the
 * mirror to build points for three rays, and places arrows on them. It then intersects the last
 * segments of two rays to find the image point, which drives the image cameras, blur and screen
 * colour. Dragging the screen skips the rays and only refreshes blur, camera size and the colour
 * check against the stored image position. Candle and screen positions are remembered per tab and
 * restored when the tab changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using PelmeLix;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;
public class GARNOVO101022_ImageFormationByConcaveMirrorBetweenCAndF : MonoBehaviour
{
    /// <summary>
    /// Camera pose that CameraManager.ChangeCameraWindow moves to on every tab change;
    /// tr_cameraLocation is passed with it.
    /// </summary>
    [SerializeField] private Transform tr_cameraTarget;
    [SerializeField] private Transform tr_cameraLocation;

    [Header("Candle")]
    [SerializeField] private Transform tr_candleCamera;
    /// <summary>
    /// Draggable candle root; child 0 is the candle model, child 1 the top point used as
    /// candleOrigin, child 2 the bottom point used as candleOriginBelow, and child 3 the flame.
    /// </summary>
    [SerializeField] private Transform tr_candleSetup;
    /// <summary>
    /// Drag clamp box for the candle; its minimum x is also the far end of the size and
    /// field-of-view interpolations.
    /// </summary>
    [SerializeField] private Vector3 vec_minimumBoundOfCandle;
    [SerializeField] private Vector3 vec_maximumBoundOfCandle;
    /// <summary>
    /// Endpoints of the orthographic size interpolation for candle positions between the minimum
    /// bound and F.
    /// </summary>
    [SerializeField] private float orthographicSizeForDimishedImage;
    [SerializeField] private float orthographicSizeForEnlargedImage;
    
    [Header("Screen")]
    [SerializeField] private Transform tr_screenSetup;
    [SerializeField] private Vector3 vec_minBoundOfScreen;
    [SerializeField] private Vector3 vec_maxBoundOfScreen;

    [Header("Mirror")]
    [SerializeField] private Transform tr_mirrorSetup;

    [Header("Ray diagram")]
    [SerializeField] private GameObject go_rayDiagrams;
    [SerializeField] private LayerMask lm_rayHitLayer;
    /// <summary>
    /// Used by every mirror raycast; a ray that does not reach a collider named like the mirror
    /// within this distance keeps only its start point.
    /// </summary>
    [SerializeField] private float raycastMaxDistance;

    [Header("Indicators")]
    [SerializeField] private Transform tr_indicatorsForFocalPoints;
    [SerializeField] private Transform tr_indicatorForImagePosition;
    [Space(20)]
    [SerializeField] private float focalLength;

    private ParameterData parameterData;

    #region Images

    // Concave mirror
    private Camera cam_mirrorForCandle;

    // For candle 
    // in tab1 & tab2
    private string str_mirror;
    /// <summary>
    /// Feeds the candle image; SetCameraOrthographicSize rewrites its size after every candle or
    /// screen move.
    /// </summary>
    private Camera cam_candle;
    private BlurOptimized blur_camera;
    private Transform tr_candleOrigin;
    private Transform tr_candleBelow;
    private ParticleSystem ps_flame;
    private GameObject go_candle;
    /// <summary>
    /// Cached world positions of the candle top and bottom, refreshed at the start of each
    /// DrawRayDiagramAndImage and read by the ray builders and the intersection.
    /// </summary>
    private Vector3 candleOrigin;
    private Vector3 candleOriginBelow;

    private Vector3 mirrorOrigin;
    /// <summary>
    /// Offset from the pointer's world point to the object at drag start, so the object keeps its
    /// grip point instead of jumping under the pointer.
    /// </summary>
    private Vector3 vec_dragOffsetForCandle;

    /// <summary>
    /// Default candle positions per tab: index 0 is halfway between C and F, and index 1 is two
    /// units left of C.
    /// </summary>
    private Vector3[] vec_candlePositions;
    #endregion

    #region Candle
    private BoxCollider bc_candle;
    #endregion

    #region Screen
    // For screen
    // in tab1 & tab2
    private string str_candle;
    /// <summary>
    /// Region code from GetRegionOfCandle (0 to 5, or -1), shared by the ray builders, image
    /// placement and camera sizing.
    /// </summary>
    private short regionOfCandle;
    private Transform tr_screen;
    private MeshRenderer mr_screenBoard;
    private Vector3 vec_dragOffsetForScreen;

    // With distances
    private Color32 col_screenBoardDefault;
    /// <summary>
    /// Board colour shown when the screen stands within 0.05 units of the image x.
    /// </summary>
    private Color32 col_screenStandInCorrectPosition;
    #endregion

    #region FocalPoints
    // Common references
    private string str_screen;
    /// <summary>
    /// Pole, focus and centre of curvature on the principal axis; only their x differs from the
    /// mirror position.
    /// </summary>
    private Vector3 P;
    private Vector3 Focus;
    private Vector3 C;
    #endregion

    #region Interactions
    // Common references
    private Vector3 vec_screenPos;
    /// <summary>
    /// Scratch vectors reused by both drag handlers; vec_worldPos first holds a screen point, whose
    /// z supplies the depth, and then the new world position.
    /// </summary>
    private Vector3 vec_worldPos;
    #endregion

    #region UI

    // Common References
    private Vector3 vec_imagePosition;

    /// <summary>
    /// Tab and toggle keys; SwitchTab rebuilds the toggle key as "rayInTab" plus the tab number, so
    /// the toggle names must keep that pattern.
    /// </summary>
    private string str_betweenCF = "betweenCF";
    private string str_rayInTab1 = "rayInTab1";
    private string str_custom = "all";
    private string str_rayInTab2 = "rayInTab2";

    #endregion

    #region Data
    // Variables for Calculations
    private short currentTab;

    #endregion

    #region RayDiagrams

    // Common references 
    private LineRenderer lr_rayThroughPrincipleAxis;
    /// <summary>
    /// Line renderer for the ray leaving the candle parallel to the axis, or aimed at P when the
    /// candle is between P and F.
    /// </summary>
    private LineRenderer lr_rayParallel;
    /// <summary>
    /// Line renderer for the second ray, aimed at or away from C, or through F depending on the
    /// region.
    /// </summary>
    private LineRenderer lr_rayThroughC;

    private Vector3 vec_zero = new Vector3(0, 0, 0);
    /// <summary>
    /// Last candle and screen positions for each tab; a zero vector means nothing is saved yet, so
    /// a real position at the world origin would be treated as unset.
    /// </summary>
    private Vector3[] vec_candlePositionsInTabs = new Vector3[] {new Vector3(0, 0, 0),new Vector3(0, 0, 0)};
    private Vector3[] vec_screenPositionsInTabs = new Vector3[] {new Vector3(0, 0, 0),new Vector3(0, 0, 0)};

    // Arrows
    private Transform[] tr_arrows;

    // Raycast 
    private RaycastHit hit;
    /// <summary>
    /// Reused raycast result and direction for all ray builders; each builder overwrites them in
    /// turn.
    /// </summary>
    private Vector3 direction;

    // Variables for Calculations
    private short numberOfArrowsUsed;

    // Variables for Sessions 
    List<Vector3> ls_pointsForRayThroughPrincipleAxis = new List<Vector3>();
    List<Vector3> ls_pointsForParallelRay = new List<Vector3>();
    List<Vector3> ls_pointsForRayThroughC = new List<Vector3>();

    #endregion

    #region Monobehaviour functions

    /// <summary>
    /// Order matters: references must exist before the UI data is read, and SetInitialParameters
    /// ends in SwitchTab, which reads parameterData and the line renderers.
    /// </summary>
    void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Removes the static event handlers so the managers no longer call into this destroyed object.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    #endregion

    #region Initialisation Functions

    /// <summary>
    /// Child indices fix the prefab hierarchy; reordering children under the mirror, candle, screen
    /// or ray diagram roots breaks these lookups.
    /// </summary>
    private void GetReferences()
    {
        // Get references for ray diagrams & image formations
        cam_mirrorForCandle = tr_mirrorSetup.GetChild(1).GetComponent<Camera>();
        cam_candle = tr_candleCamera.GetComponent<Camera>();
        blur_camera = tr_candleCamera.GetComponent<BlurOptimized>();
        go_candle = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleBelow = tr_candleSetup.GetChild(2);
        bc_candle = tr_candleSetup.GetComponent<BoxCollider>();
        ps_flame = tr_candleSetup.GetChild(3).GetComponent<ParticleSystem>();
        tr_screen = tr_screenSetup.GetChild(0);
        mr_screenBoard = tr_screenSetup.GetChild(2).GetChild(0).GetComponent<MeshRenderer>();

        lr_rayThroughPrincipleAxis = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_rayParallel = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughC = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();

        tr_arrows = new Transform[6];
        // Ray diagram children 3 to 8 become arrows 0 to 5.
        for (int i = 3; i < 9; i++)
        {
            tr_arrows[i-3] = go_rayDiagrams.transform.GetChild(i);
        }
    }

    /// <summary>
    /// Two tabs are added, each with a ray toggle that starts off; OnTabChange maps them to
    /// currentTab 0 and 1.
    /// </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_betweenCF);
        UIManager.AddToggle(str_betweenCF, str_rayInTab1, false);
        UIManager.AddTab(str_custom);
        UIManager.AddToggle(str_custom, str_rayInTab2, false);

        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        // Common
        str_mirror = tr_mirrorSetup.name;
        str_candle = tr_candleSetup.name;
        str_screen = tr_screenSetup.name;
        // Reading material creates a per-renderer material instance, and its starting colour is
        // kept to restore the board later.
        col_screenBoardDefault = mr_screenBoard.material.color;
        col_screenStandInCorrectPosition = new Color32(0, 255, 0, 255);

        // All
        SetFocalPoints();
        SetBoundsForCandle();


        // Currently selected Index 
        SetFocalPointIndicators();

        SwitchTab();
    }

    /// <summary>
    /// Example: mirror at x = 0 with focalLength 3 gives F at x = -3 and C at x = -6, all keeping
    /// the mirror's y and z.
    /// </summary>
    private void SetFocalPoints()
    {
        Focus = C = P = tr_mirrorSetup.position;
        Focus.x = P.x - focalLength;
        C.x = Focus.x - focalLength;
    }

    /// <summary>
    /// Every point keeps the minimum bound's y and z and differs only in x; with C at -6 and F at
    /// -3, betweenCF lies at -4.5 and justBeforeC at -8.
    /// </summary>
    private void SetBoundsForCandle()
    {
        float y = vec_minimumBoundOfCandle.y;
        float z = vec_minimumBoundOfCandle.z;
        Vector3 extra = vec_minimumBoundOfCandle - new Vector3(50, 0, 0);
        Vector3 justBeforeC = new Vector3(C.x-2, y, z);
        Vector3 atC = new Vector3(C.x, y, z);
        Vector3 betweenCF = new Vector3(Mathf.Lerp(C.x, Focus.x, 0.5f), y, z);
        Vector3 atF = new Vector3(Focus.x, y, z);
        Vector3 betweenPF = new Vector3(Mathf.Lerp(Focus.x, P.x, 0.5f), y, z);

        vec_candlePositions = new Vector3[2];
        vec_candlePositions[1] = justBeforeC;
        vec_candlePositions[0] = betweenCF;
    }

    /// <summary>
    /// Copies the x of P, F and C into the anchored x of indicator children 0, 1 and 2, reusing
    /// child 0's anchored y and z for all three.
    /// </summary>
    private void SetFocalPointIndicators()
    {
        Vector3 pos = tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;

        pos.x = P.x;
        tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition = pos;

        pos.x = Focus.x;
        tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition = pos;

        pos.x = C.x;
        tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition = pos;
    }

    /// <summary>
    /// Drag events move the candle or screen, tab and parameter events switch tabs or show rays,
    /// and camera changes re-aim the mirror camera.
    /// </summary>
    private void SubscribeEvents()
    {
        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
        CameraManager.OnCameraChange += OnCameraChange;
    }

    private void UnsubscribeEvents()
    {
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
        CameraManager.OnCameraChange -= OnCameraChange;
    }

    #endregion

    #region Event Functions

    #region UI events

    /// <summary>
    /// Tab 3 is ignored; tabs 1 and 2 become currentTab 0 and 1, and SwitchTab runs 0.1 s later,
    /// after the camera move has begun.
    /// </summary>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        if(_currentTab == 3) {return;}

        currentTab = (short)(_currentTab - 1);
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);
        Invoke("SwitchTab", 0.1f);
    }

    /// <summary>
    /// Shows the ray diagram according to this tab's toggle, restores the saved screen position,
    /// and uses the saved candle position or the tab's default before redrawing.
    /// </summary>
    private void SwitchTab()
    {
        string tgl = "rayInTab" + (currentTab+1).ToString();
        go_rayDiagrams.SetActive(parameterData.toggle[tgl].isOn);

        // A zero entry means the screen was never moved in this tab, so the screen stays where it
        // is.
        if(vec_screenPositionsInTabs[currentTab] != vec_zero)
        {
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];
        }

        if(vec_candlePositionsInTabs[currentTab] != vec_zero)
        {
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        }
        else
        {
            tr_candleSetup.position = vec_candlePositions[currentTab];
        }

        // The candle's box collider is off in the first tab and on in the second.
        switch (currentTab)
        {
            case 0:
                bc_candle.enabled = false;
                break;
            case 1:
                bc_candle.enabled = true;
                break;
        }

        // Redrawing also stores the restored positions back into both per-tab arrays.
        DrawRayDiagramAndImage();
    }

    /// <summary>
    /// Indexes the toggle table by the changed parameter's name and mirrors its state onto the
    /// whole ray diagram.
    /// </summary>
    private void OnParameterChange(string _parameter)
    {
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }

    #endregion

    #region User Interactions

    /// <summary>
    /// Records the offset between the pressed object's position and the pointer's world point taken
    /// at the object's own screen depth; only objects named like the candle or screen root react.
    /// </summary>
    private void OnDragStart(PointerData _pointerData)
    {
        if(_pointerData.pressingObject == null){return;}
        if(_pointerData.pressingObject.name == str_candle)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForCandle = tr_candleSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }
        else if(_pointerData.pressingObject.name == str_screen)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForScreen = tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }
    }

    /// <summary>
    /// Re-projects the pointer at the object's current depth, adds the stored offset and clamps to
    /// the bounds before moving the object.
    /// </summary>
    private void OnDrag(PointerData _pointerData)
    {
        if(_pointerData.pressingObject == null){return;} 

        if(_pointerData.pressingObject.name == str_candle)
        {
            // If candle is being dragged
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minimumBoundOfCandle, vec_maximumBoundOfCandle);
            // Snaps x within 0.1 of C or F onto exactly C or F, because GetRegionOfCandle uses
            // exact equality for those regions; with C at -6, a drag to -5.95 becomes -6 and
            // region 2.
            if(vec_worldPos.x >  (C.x-0.1f) && vec_worldPos.x <  (C.x+0.1f))
            {
                vec_worldPos.x = C.x;
            }
            else if(vec_worldPos.x > (Focus.x-0.1f) && vec_worldPos.x < (Focus.x+0.1f))
            {
                vec_worldPos.x = Focus.x;
            }
            tr_candleSetup.position = vec_worldPos;
            DrawRayDiagramAndImage();  
        }
        else if(_pointerData.pressingObject.name == str_screen)
        {
            // If screen is being dragged    
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundOfScreen, vec_maxBoundOfScreen);
            tr_screenSetup.position = vec_worldPos;
            // Moving the screen does not change the rays or the image point, so only the
            // screen-dependent image effects are refreshed.
            WhenScreenMoves();
        }
    }

    #endregion

    #endregion

    // Common functions for Ray diagram and Image formation

    #region Common methods

    void DrawRayDiagramAndImage()
    {
        // Stores the candle position for the current tab so SwitchTab can restore it later.
        vec_candlePositionsInTabs[currentTab] = tr_candleSetup.position;

        // Update postions.
        candleOrigin = tr_candleOrigin.position;
        candleOriginBelow = tr_candleBelow.position;
        mirrorOrigin = tr_mirrorSetup.position;

        // Clear rays whenever candles pos is changed
        ClearRays();

        regionOfCandle= GetRegionOfCandle();

        // Region -1 means the candle is at or right of P; the rays stay cleared and the image,
        // cameras and screen are left unchanged.
        if(regionOfCandle == -1){return;}

        // DrawRays must run first because CalculateImagePosition reads the line renderers'
        // positions set there.
        DrawRays();
        DrawImageWhenCandleMoves();
        WhenScreenMoves();
    }

    #endregion

    #region Ray Diagram Functions

    /// <summary>
    /// Clear all the contents on ray diagrams when Candle is moved.
    /// </summary>
    void ClearRays()
    {
        // Clear rayThroughPrincipal
        lr_rayThroughPrincipleAxis.positionCount = 0;
        ls_pointsForRayThroughPrincipleAxis.Clear();
        
        // Clear rayParallel
        lr_rayParallel.positionCount = 0;
        ls_pointsForParallelRay.Clear();

        // Clear rayThroughC
        lr_rayThroughC.positionCount = 0;
        ls_pointsForRayThroughC.Clear();
        
        // Clear arrows
        for (int i = 0; i < numberOfArrowsUsed; i++)
        {
            tr_arrows[i].gameObject.SetActive(false);
        }
        numberOfArrowsUsed = 0;
    }

    /// <summary>
    /// Checks x from left to right: 0 left of the minimum bound, 1 left of C, 2 exactly at C, 3
    /// between C and F, 4 exactly at F, 5 left of P, otherwise -1; the drag snap makes regions 2
    /// and 4 reachable.
    /// </summary>
    short GetRegionOfCandle()
    {
        Vector3 cPos = tr_candleSetup.position;
        Vector3 sPos = tr_screenSetup.position;

        if (cPos.x < vec_minimumBoundOfCandle.x)
        {
            return 0;
        }
        else if (cPos.x < C.x)
        {
            return 1;
        }
        else if (cPos.x == C.x)
        {
            return 2;
        }
        else if (cPos.x > C.x && cPos.x < Focus.x)
        {
            return 3;
        }
        else if (cPos.x == Focus.x)
        {
            return 4;
        }
        else if (cPos.x < P.x)
        {
            return 5;
        }

        return -1;
    }

    /// <summary>
    /// Builds the region's ray points, adds the axis ray, then places arrows on every segment of
    /// all three rays before any point is trimmed.
    /// </summary>
    void DrawRays()
    {
        GetLineRendererPoints();
        DrawPrincipleAxisRay();
        PlaceArrowsOnLR(ls_pointsForRayThroughPrincipleAxis);
        PlaceArrowsOnLR(ls_pointsForParallelRay);
        PlaceArrowsOnLR(ls_pointsForRayThroughC);
        
        // Dropping the first axis point makes the drawn axis ray start at the mirror, while its
        // incoming segment still received an arrow.
        ls_pointsForRayThroughPrincipleAxis.RemoveAt(0);
        lr_rayThroughPrincipleAxis.positionCount = ls_pointsForRayThroughPrincipleAxis.Count;
        lr_rayThroughPrincipleAxis.SetPositions(ls_pointsForRayThroughPrincipleAxis.ToArray());
        
        lr_rayParallel.positionCount = ls_pointsForParallelRay.Count;
        lr_rayParallel.SetPositions(ls_pointsForParallelRay.ToArray());
        
        // When the ray toward C was returned to C, that endpoint is dropped; when the reflected
        // ray heads back in the direction of the start point, the start is dropped, so only the
        // overlapping return path is drawn.
        if(ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count-1] == C)
        {
            ls_pointsForRayThroughC.RemoveAt(ls_pointsForRayThroughC.Count-1);
        }
        else if(Mathf.Approximately(Vector3.Dot((ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count-1] - ls_pointsForRayThroughC[1]).normalized, (ls_pointsForRayThroughC[0] - ls_pointsForRayThroughC[1]).normalized), 1))
        {
            ls_pointsForRayThroughC.RemoveAt(0);
        }
        lr_rayThroughC.positionCount = ls_pointsForRayThroughC.Count;
        lr_rayThroughC.SetPositions(ls_pointsForRayThroughC.ToArray());
    }

    void GetLineRendererPoints()
    {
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

    /// <summary>
    /// Axis ray runs from the candle top to the mirror origin and then back out to x = -35 at the
    /// candle top's height and depth.
    /// </summary>
    void DrawPrincipleAxisRay()
    {
        ls_pointsForRayThroughPrincipleAxis.Add(candleOrigin);
        ls_pointsForRayThroughPrincipleAxis.Add(mirrorOrigin);
        ls_pointsForRayThroughPrincipleAxis.Add(new Vector3(-35.0f, candleOrigin.y, candleOrigin.z));
    }

    /// <summary>
    /// Both rays leave parallel to the candle's right axis, one from the bottom and one from a
    /// point as far above the top as the bottom is below it, and both reflect toward F, so they
    /// meet at F as GetImagePosition assumes for region 0.
    /// </summary>
    void AtInfinity()
    {
        // Get points for ls_pointsForParallelRay
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if(Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = Focus - ls_pointsForParallelRay[1];
                // The reflected segment is twice the vector from the hit to F, ending as far past
                // F as F is from the hit.
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 2.0f));
            }
        }

        // Get points for ls_pointsForRayThroughC
        ls_pointsForRayThroughC.Add(candleOrigin + (candleOrigin - candleOriginBelow));
        direction = tr_candleSetup.right;
        if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = Focus - ls_pointsForRayThroughC[1];
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 2.0f));
            }
        }
    }

    /// <summary>
    /// The parallel ray reflects through F, and the second ray is aimed at C; when that misses the
    /// mirror the ray is aimed at F instead and returns parallel to the axis.
    /// </summary>
    void BeyondC()
    {
        // Get points for ls_pointsForParallelRay
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if(Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = Focus - ls_pointsForParallelRay[1];
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 20.0f));
            }
        }

        // Get points for ls_pointsForRayThroughC
        // The rays are directed towards the C
        ls_pointsForRayThroughC.Add(candleOriginBelow);
        direction = C - ls_pointsForRayThroughC[0];
        if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                // A ray through C meets the mirror head on and returns along itself, so it ends
                // back at C; DrawRays later removes that endpoint.
                ls_pointsForRayThroughC.Add(C);
            }
        }
        else
        {
            // Those ray that are not directed towards C 
            // get the points and draw the ray in the direction of focus.
            direction = Focus - ls_pointsForRayThroughC[0];
            if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
            {
                if(hit.collider.name == str_mirror)
                {
                    ls_pointsForRayThroughC.Add(hit.point);
                    // After reflecting from F the ray returns parallel to the axis along the
                    // mirror's negative right direction for 35 units.
                    direction = - tr_mirrorSetup.right;
                    ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 35.0f));
                }
            }
        }
    }

    /// <summary>
    /// Builds the ray through F first, because the parallel ray reuses its returned endpoint as its
    /// own end, so both reflections meet at that point.
    /// </summary>
    void AtC()
    {
        // Get points for ls_pointsForRayThroughC
        // Ray through focus goes back parallel to the principle axis
        ls_pointsForRayThroughC.Add(candleOriginBelow);
        direction = Focus - ls_pointsForRayThroughC[0];
        if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                // The reflected ray returns horizontally from the hit point to the candle's x.
                direction = ls_pointsForRayThroughC[1];
                direction.x = candleOrigin.x;
                ls_pointsForRayThroughC.Add(direction);
            }
        }

        // Get points for ls_pointsForParallelRay
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if(Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForParallelRay.Add(hit.point);
                // Indexes the third point of the other ray; if the F ray missed the mirror that
                // list has only one point.
                ls_pointsForParallelRay.Add(ls_pointsForRayThroughC[2]);
            }
        }

        // Both reflected segments are lengthened to eleven times their length, keeping their
        // direction, so the rays run past the meeting point.
        direction = ls_pointsForParallelRay[ls_pointsForParallelRay.Count-1] - ls_pointsForParallelRay[ls_pointsForParallelRay.Count-2];
        ls_pointsForParallelRay[ls_pointsForParallelRay.Count-1] += direction * 10;

        direction = ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count-1] - ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count-2];
        ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count-1] += direction * 10;
    }

    /// <summary>
    /// Same parallel ray as BeyondC, but the second ray points straight away from C, which now lies
    /// behind the candle, so it hits the mirror and reflects back through the candle and C.
    /// </summary>
    void BetweenCF()
    {
        // Get points for ls_pointsForParallelRay
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if(Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = Focus - ls_pointsForParallelRay[1];
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 20.0f));
            }
        }

        // Get points for ls_pointsForRayThroughC
        ls_pointsForRayThroughC.Add(candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                // Reversing the ray's direction sends the reflection back along the incoming path
                // for 25 direction lengths.
                direction = - direction;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 25.0f));
            }
        }
        else
        {
            direction = Focus - ls_pointsForRayThroughC[0];
            if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
            {
                if(hit.collider.name == str_mirror)
                {
                    ls_pointsForRayThroughC.Add(hit.point);
                    direction = - tr_mirrorSetup.right;
                    ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 35.0f));
                }
            }
        }
    }

    /// <summary>
    /// For a candle exactly at F only the direct reflections are built; the reflected ray through C
    /// is 24 direction lengths long.
    /// </summary>
    void AtF()
    {
        // Get points for ls_pointsForParallelRay
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if(Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = Focus - ls_pointsForParallelRay[1];
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 20.0f));
            }
        }

        // Get points for ls_pointsForRayThroughC
        ls_pointsForRayThroughC.Add(candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = - direction;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 24.0f));
            }
        }
    }

    /// <summary>
    /// Between P and F the first ray strikes the pole P instead of running parallel, and its
    /// reflection is rotated off the direction toward the candle top.
    /// </summary>
    void BetweenPF()
    {
        // Get points for ls_pointsForParallelRay
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = P - ls_pointsForParallelRay[0];
        ls_pointsForParallelRay.Add(P);   
        // The angle at P between the directions toward the candle bottom and top turns the
        // outgoing direction about the mirror's forward axis; the result extends 35 units from P.
        float angle = GetAngle(ls_pointsForParallelRay[1], ls_pointsForParallelRay[0], candleOrigin);
        direction = Quaternion.AngleAxis(-angle, tr_mirrorSetup.forward) * (candleOrigin - ls_pointsForParallelRay[1]).normalized;
        ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 35.0f));

        // Get points for ls_pointsForRayThroughC
        ls_pointsForRayThroughC.Add(candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if(Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if(hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = - direction;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 20.0f));
            }
        }
    }

    /// <summary>
    /// angle is calculated in negative direction
    /// </summary>
    /// <param name="_intersectionPoint"></param>
    /// <param name="_point1"></param>
    /// <param name="_point2"></param>
    /// <returns></returns>
    float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        // Vector3.Angle gives 0 to 180 degrees between the vectors from each point to the
        // intersection, and the sign turns negative when point2 lies lower than point1.
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);

        if(_point2.y < _point1.y)
        {
            return -angle;
        }
        else
        {
            return angle;
        }
    }

    /// <summary>
    /// angle is returned without sign
    /// </summary>
    /// <param name="_intersectionPoint"></param>
    /// <param name="_point1"></param>
    /// <param name="_point2"></param>
    /// <returns></returns>
    float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        // Unsigned angle in degrees, 0 to 180, between the vectors from both points to the
        // intersection.
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);

        return angle;
    }

    /// <summary>
    /// Puts one arrow 15% of the way along each segment, turned about the candle's forward axis to
    /// the segment's heading; the list must have at most six segments in total across calls since
    /// the last clear.
    /// </summary>
    void PlaceArrowsOnLR(List<Vector3> _lr)
    {
        int count = _lr.Count;

        for (int i = 0; i < count-1; i++)
        {
            Vector3 point1 = _lr[i];
            Vector3 point2 = _lr[i+1];
            Vector3 position = Vector3.Lerp(point1, point2, 0.15f);
            // Measures the heading from the +x axis: for a segment from (0,0) to (1,1), point1 -
            // point2 is (-1,-1), at 45 degrees to (-1,0), and the rise makes it +45.
            float angle = GetAngle(point1, point1 + new Vector3(1, 0, 0), point2);
            Quaternion rot = Quaternion.AngleAxis(angle, tr_candleSetup.forward);
            tr_arrows[numberOfArrowsUsed].position = position;
            tr_arrows[numberOfArrowsUsed].rotation = rot;
            tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);
            numberOfArrowsUsed ++;
        }
    }
    #endregion

    #region Image Formation Functions
    /// <summary>
    /// Re-aims the mirror camera, finds the image point and moves the indicator, then resizes the
    /// candle camera and lifts the image quad to the image's height.
    /// </summary>
    void DrawImageWhenCandleMoves()
    {
        UpdateMirrorCamera();
        GetImagePosition();
        SetPositionOfImagePositionIndicator();

        if(regionOfCandle == -1) {return;}
        
        SetCameraOrthographicSize();
        SetImagePosition();
    }

    /////////////////////////
    // Image For candle

    #region In Tab 1 , Tab 2, & Tab 3

    void OnCameraChange()
    {
        UpdateMirrorCamera();
    }

    /// <summary>
    /// The angle between the mirror's forward axis and the direction from the camera to the mirror
    /// becomes the mirror camera's absolute rotation about the mirror's up axis.
    /// </summary>
    void UpdateMirrorCamera()
    {
        // Get angle between mirror and main camera whenever the camera moves
        float angle = GetPositiveAngle(tr_mirrorSetup.position, tr_mirrorSetup.position - tr_mirrorSetup.forward, CameraManager.tr_mainCamera.position);
        cam_mirrorForCandle.transform.rotation =Quaternion.AngleAxis(-angle, tr_mirrorSetup.up);
        SetMirrorCameraOrthograhicSize();
    }

    void SetMirrorCameraOrthograhicSize()
    {
        // Uses whichever of candle or screen is nearer the mirror, that is further right on the
        // axis.
        Transform relatedTr = tr_candleSetup.position.x > tr_screenSetup.position.x ? tr_candleSetup : tr_screenSetup;
        if(relatedTr.position.x < Focus.x)
        {
            // The 180 degree roll is applied on top of the rotation just set in
            // UpdateMirrorCamera, so repeated calls do not build up.
            cam_mirrorForCandle.transform.eulerAngles -= new Vector3(0,0,180);
            // Weight grows from 0 at F to 1 at the candle's minimum bound; with F at -3, the bound
            // at -12 and x = -6, weight is 1/3 and the field of view is about 56.7.
            float weight = (Focus.x - relatedTr.position.x)/(Focus.x - vec_minimumBoundOfCandle.x);
            cam_mirrorForCandle.fieldOfView = Mathf.Lerp(10, 150, weight);
        }
        else
        {
            // Between F and P the weight is 1 at F and 0 at P, so the field of view goes from 3 at
            // F up to 125 at the mirror; Lerp clamps weights outside 0 to 1.
            float weight = (P.x - relatedTr.position.x)/(P.x - Focus.x);
            cam_mirrorForCandle.fieldOfView = Mathf.Lerp(125, 3, weight);
        }
    }
    #endregion

    /// <summary>
    /// Regions 1 to 3 intersect the drawn rays, region 0 uses F, and regions 4 and 5 get the fixed
    /// point (10, 1, 0).
    /// </summary>
    void GetImagePosition()
    {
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

    /// <summary>
    /// Only the x follows the image, and the indicator is hidden unless that x lies strictly
    /// between -4.6 and 4.0, so the fixed x of 10 hides it.
    /// </summary>
    void SetPositionOfImagePositionIndicator()
    {
        Vector3 imagePos = tr_indicatorForImagePosition.position;
        imagePos.x = vec_imagePosition.x;
        if(imagePos.x > -4.6f && imagePos.x < 4.0f)
        {
            tr_indicatorForImagePosition.position = imagePos;
            tr_indicatorForImagePosition.gameObject.SetActive(true);
        }
        else
        {
            tr_indicatorForImagePosition.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Needs at least two drawn points on both rays and intersects their final segments, returning
    /// the fixed point (10, 1, 0) otherwise.
    /// </summary>
    Vector3 CalculateImagePosition()
    {
        int rayParallelCount, rayParallelSelectedPosForCalculation, rayParallelStart;
        int rayThroughCCount, rayThroughCSelectedPosForCalculation, rayThroughCStart;

        rayParallelCount = lr_rayParallel.positionCount;
        if(rayParallelCount <= 1)
        {
            return new Vector3(10, 1, 0);
        }
        rayParallelSelectedPosForCalculation = rayParallelCount - 1;
        rayParallelStart = rayParallelCount - 2;
        rayParallelStart = (rayParallelStart < 0) ? 0 : rayParallelStart;

        rayThroughCCount = lr_rayThroughC.positionCount;
        if(rayThroughCCount <= 1)
        {
            return new Vector3(10, 1, 0);
        }
        rayThroughCSelectedPosForCalculation = rayThroughCCount - 1;
        rayThroughCStart = rayThroughCCount - 2;

        return CalculateIntersectingPoint(lr_rayParallel.GetPosition(rayParallelStart), lr_rayParallel.GetPosition(rayParallelSelectedPosForCalculation), lr_rayThroughC.GetPosition(rayThroughCStart), lr_rayThroughC.GetPosition(rayThroughCSelectedPosForCalculation));
    }

    /// <summary>
    /// Solves the two line equations in x and y by Cramer's rule. Example: (0,0)-(1,1) and
    /// (0,2)-(1,1) give c1 = 0, c2 = 2, determinant -2, so x = -2/-2 = 1 and y = 1.
    /// </summary>
    Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22)
    {
        // line eqn: dx * y - dy * x = c
        float dy1, dx1, c1, dy2, dx2, c2;
        float x, y;
        Vector3 point;

        dy1 = _point12.y - _point11.y;
        dx1 = _point12.x - _point11.x;
        c1 = (dx1 * _point11.y) - (dy1 * _point11.x);

        dy2 = _point22.y - _point21.y;
        dx2 = _point22.x - _point21.x;
        c2 = (dx2 * _point21.y) - (dy2 * _point21.x);

        // A zero determinant means parallel lines, and the matching coordinate is then returned as
        // 0.
        float value = dy2 * dx1 - dy1 * dx2;
        if(value == 0)
        {
            x = 0;
        }
        else
        {
            x = dx2 * c1 - dx1 * c2;
            x /= value;
        }

        value = dy2 * dx1 - dy1 * dx2;
        if(value == 0)
        {
            y = 0;
        }
        else
        {
            y = dy2 * c1 - dy1 * c2;
            y /= value;
        }

        point.x = x;
        point.y = y;
        // The result takes the candle's depth, since all ray points lie in the candle's plane.
        point.z = candleOrigin.z;

        return point;
    }

    /// <summary>
    /// Regions 4 and 5 use size 50. Otherwise the size moves from the diminished to the enlarged
    /// value as the candle goes from the minimum bound to F, then shrinks by up to 0.25 as the
    /// screen moves up to 3 units from the image x.
    /// </summary>
    void SetCameraOrthographicSize()
    {
        float lerpRangeOfScreen = 3.0f;
        float valueOfScreenForLerp =  Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / lerpRangeOfScreen;
        float newOrthoSize;
        if(regionOfCandle > 3)
        {
            newOrthoSize = 50.0f;
        }
        else
        {
            float orthoForFocusImage  =  Mathf.Lerp(orthographicSizeForDimishedImage, orthographicSizeForEnlargedImage, (candleOrigin.x -vec_minimumBoundOfCandle.x) / (Focus.x - vec_minimumBoundOfCandle.x));
            float orthoForDistortion = orthoForFocusImage - 0.25f;

            newOrthoSize = Mathf.Lerp(orthoForFocusImage, orthoForDistortion, valueOfScreenForLerp);
        }
        cam_candle.orthographicSize = newOrthoSize;
    }

    /// <summary>
    /// Only the image quad's height follows the image point; its x stays with the screen.
    /// </summary>
    void SetImagePosition()
    {
        Vector3 newScreenPos = tr_screen.position;
        newScreenPos.y = vec_imagePosition.y;
        tr_screen.position = newScreenPos;
    }

    /////////////////////////

    #region Images When Screen Moves

    void WhenScreenMoves()
    {
        vec_screenPositionsInTabs[currentTab] = tr_screenSetup.position;

        OnCameraChange();
        DrawImageWhenScreenMoves();
        CheckWheatherScreenEnteredImageArea();
    }

    void DrawImageWhenScreenMoves()
    {
        MakeImageBlur();
        SetCameraOrthographicSize();
    }

    /// <summary>
    /// Blur iterations run from 1 with the screen at the image x to 15 at 1 unit or more away,
    /// since Lerp clamps the factor; halfway, 0.5 units, gives 8.
    /// </summary>
    void MakeImageBlur()
    {
        float rangeOfScreenToMakeImageBlur = 1.0f;
        float imageBlur = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / rangeOfScreenToMakeImageBlur;
        
        float minBlur = 1.0f;
        float maxBlur = 15.0f;
        float blur = Mathf.Lerp(minBlur, maxBlur, imageBlur);
        blur_camera.blurIterations = blur;
    }

    /// <summary>
    /// The board turns green only while the screen's x is within 0.05 units of the image x, and
    /// returns to its starting colour otherwise.
    /// </summary>
    void CheckWheatherScreenEnteredImageArea()
    {
        float compareTo = tr_screenSetup.position.x ;
        float compareWith = vec_imagePosition.x ;
        
        if(compareTo > compareWith - 0.05f && compareTo < compareWith + 0.05f)
        {
            mr_screenBoard.material.color = col_screenStandInCorrectPosition;
        }
        else
        {
            mr_screenBoard.material.color = col_screenBoardDefault;
        }
    }

    #endregion

    #endregion
}
