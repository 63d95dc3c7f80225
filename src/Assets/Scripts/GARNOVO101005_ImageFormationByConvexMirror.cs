/*
 * Drives a Unity scene that shows how a convex mirror forms an image of a candle. Start collects
 * child objects by fixed index, builds three UI tabs that each have a ray toggle, and places the
 * pole P, focus F and centre C along x from the mirror. Each tab change moves the candle to a
 * preset spot, swaps the full flame for a point flame and sets the mirror camera's field of view.
 * Dragging the candle or the screen moves it within bounds. Candle moves redraw the rays by
 * raycasting against the mirror collider, filling three line renderers and a pool of arrow
 * markers.
 */
using DG.Tweening;
using PelmeLix;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class GARNOVO101005_ImageFormationByConvexMirror : MonoBehaviour
{
    /// <summary>
    /// Camera location and target passed to CameraManager.ChangeCameraWindow on every tab change.
    /// </summary>
    [SerializeField] Transform tr_cameraTarget      = null;
    [SerializeField] Transform tr_cameraLocation    = null;
    [Header("Candle")]
    [SerializeField] Transform tr_candleSetup      = null;

    /// <summary>
    /// Clamp box for candle drags; its min x also splits the infinity region from the finite region
    /// in GetRegionOfCandle.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundForCandle  = Vector3.zero;
    [SerializeField] Vector3 vec_maxBoundForCandle  = Vector3.zero;

    /// <summary>
    /// Mirror camera field of view for tab 1, where a point flame stands in for a distant source;
    /// fovForOther is used for tabs 0 and 2.
    /// </summary>
    [SerializeField] float fovForInfinity    = 0f;
    [SerializeField] float fovForOther       = 0f;

    [Header("Mirror")]
    [SerializeField] Transform      tr_mirrorSetup      = null;

    [Header("Screen")]
    [SerializeField] Transform      tr_screenSetup      = null;

    [SerializeField] Vector3        vec_minBoundForScreen   = Vector3.zero;
    [SerializeField] Vector3        vec_maxBoundForScreen   = Vector3.zero;

    [Header("Ray diagrams")]
    [SerializeField] GameObject     go_rayDiagrams          = null;
    /// <summary>
    /// Only colliders on these layers within raycastMaxDistance can end a ray; a hit still counts
    /// only if the collider's name matches the mirror setup's name.
    /// </summary>
    [SerializeField] LayerMask      lm_rayHitLayer          = default;
    [SerializeField] float          raycastMaxDistance      = 0f;

    [Header("Configuration")]
    [SerializeField] float          focalLength             = 0f;

    [Header("Indicators for Focus and other positions")]
    [SerializeField] Transform      tr_indicatorsForFocalPoints = null;

    #region variables
    /// <summary>
    /// Filled by UIManager after the tabs and toggles exist; its toggle dictionary is keyed by the
    /// toggle names below.
    /// </summary>
    ParameterData   parameterData           = null;

    GameObject      go_candle               = null;
    Transform       tr_candleOrigin         = null;
    Transform       tr_candleAbove          = null;
    Transform       tr_candleBelow          = null;

    Vector3         vec_candleOrigin        = Vector3.zero;
    Vector3         vec_candleBelow         = Vector3.zero;
    Vector3         vec_candleAbove         = Vector3.zero;

    Vector3         vec_dragOffsetForCandle = Vector3.zero;

    ParticleSystem  ps_flame                = null;
    ParticleSystem  ps_pointFlame           = null;
    BoxCollider     bc_candleSetup          = null;

    /// <summary>
    /// Preset candle positions, indexed by currentTab (0 to 2).
    /// </summary>
    Vector3[]       vec_candlePositions     = null;

    UISignifiers    scr_uiSignifierCandle   = null;

    string          str_candle              = null;

    // Lens Camera
    Transform       tr_mirrorCamera         = null;
    Camera          cam_mirror              = null;

    Vector3         vec_mirrorOrigin        = Vector3.zero;

    string          str_mirror              = null;

    string          str_screen              = null;

    Vector3         vec_dragOffsetForScreen = Vector3.zero;

    // Focal points
    Vector3         vec_P   = Vector3.zero; // Pole
    Vector3         vec_F   = Vector3.zero; // Focus
    Vector3         vec_C   = Vector3.zero; // Center of curvature

    /// <summary>
    /// Tab names and toggle keys registered in CreateUI; SwitchTab rebuilds the toggle key as
    /// "rayInTab" plus the one-based tab number, so these names must keep that pattern.
    /// </summary>
    string          str_all             = "all";
    string          str_rayInTab1       = "rayInTab1";
    string          str_atInfinity      = "atInfinity";
    string          str_rayInTab2       = "rayInTab2";
    string          str_betweenInfinityAndP = "betweenInfinityAndP";
    string          str_rayInTab3       = "rayInTab3";

    /// <summary>
    /// Pool of six arrow markers (ray diagram children 3 to 8); three rays of three points each
    /// give exactly six segments.
    /// </summary>
    Transform[]     tr_arrows                   = null;
    LineRenderer    lr_principleAxisRay         = null;
    LineRenderer    lr_parallelRay              = null;
    LineRenderer    lr_rayThroughC              = null;

    /// <summary>
    /// Points gathered for each ray before they are copied into its line renderer.
    /// </summary>
    List<Vector3>   ls_pointsForPrincipleAxisRay    = new List<Vector3>();
    List<Vector3>   ls_pointsForParallelRay         = new List<Vector3>();
    List<Vector3>   ls_pointsForRayThroughC         = new List<Vector3>();

    /// <summary>
    /// Scratch values shared by AtInfinity and BetweenInfinityAndP; each ray overwrites them.
    /// </summary>
    RaycastHit      hit;
    Vector3         direction;
    /// <summary>
    /// Count of pooled arrows currently shown, so ClearRays hides only those.
    /// </summary>
    short           numberOfArrowsUsed  = 0;

    // Mouse
    Vector3         vec_screenPos = Vector3.zero;
    Vector3         vec_worldPos  = Vector3.zero;

    // Enums
    short           regionOfCandle  = 0;
    /// <summary>
    /// Zero-based tab index, used both for vec_candlePositions and for the toggle name.
    /// </summary>
    short           currentTab      = 0;
    #endregion

    #region MonoBehaviour Functions
    /// <summary>
    /// References must exist before CreateUI, and parameterData must exist before
    /// SetInitialParameters, because SwitchTab reads the toggles.
    /// </summary>
    private void Start()
    {
        GetReferences();

        CreateUI();
        SetInitialParameters();

        SubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
    #endregion

    #region initialization
    /// <summary>
    /// Relies on a fixed child order: mirror camera at child 1; candle mesh, origin, above and
    /// below markers and two flames at children 0 to 5; three line renderers and then six arrows
    /// under the ray diagrams.
    /// </summary>
    private void GetReferences()
    {
        tr_mirrorCamera = tr_mirrorSetup.GetChild(1);
        cam_mirror  = tr_mirrorCamera.GetComponent<Camera>();

        go_candle       = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleAbove  = tr_candleSetup.GetChild(2);
        tr_candleBelow  = tr_candleSetup.GetChild(3);
        ps_flame        = tr_candleSetup.GetChild(4).GetComponent<ParticleSystem>();
        ps_pointFlame   = tr_candleSetup.GetChild(5).GetComponent<ParticleSystem>();
        bc_candleSetup  = tr_candleSetup.GetComponent<BoxCollider>();
        scr_uiSignifierCandle = tr_candleSetup.GetComponent<UISignifiers>();

        str_screen  = tr_screenSetup.name;

        lr_principleAxisRay = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_parallelRay      = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughC      = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();

        // arrows on ray diagrams
        tr_arrows = new Transform[6];
        for (int i = 3; i < 9; i++)
        {
            tr_arrows[i - 3] = go_rayDiagrams.transform.GetChild(i);
        }
    }

    /// <summary>
    /// Three tabs, each with one toggle that starts off, so the ray diagrams start hidden.
    /// </summary>
    private void CreateUI()
    {
        UIManager.AddTab(str_all);
        UIManager.AddToggle(str_all, str_rayInTab1, false);

        UIManager.AddTab(str_atInfinity);
        UIManager.AddToggle(str_atInfinity, str_rayInTab2, false);

        UIManager.AddTab(str_betweenInfinityAndP);
        UIManager.AddToggle(str_betweenInfinityAndP, str_rayInTab3, false);

        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        str_candle = tr_candleSetup.name;
        str_mirror = tr_mirrorSetup.name;

        SetFocalPoints();
        SetFocalPointIndicators();
        SetCandlePositionsForDifferentTabs();

        SwitchTab();
    }

    void SetFocalPoints()
    {
        // All three points start at the mirror position and differ only in x. For example, with
        // the mirror at x = 0 and focalLength 5: P = 0, F = 5, C = 10.
        vec_P = vec_F = vec_C = tr_mirrorSetup.position;
        vec_F.x = vec_P.x + focalLength;
        vec_C.x = vec_F.x + focalLength;
    }

    void SetCandlePositionsForDifferentTabs()
    {
        // x is set below for each tab; y and z are kept from the candle setup's current position.
        Vector3 vec = new Vector3(0, tr_candleSetup.position.y, tr_candleSetup.position.z);

        vec_candlePositions = new Vector3[3];

        // Tabs 0 and 2 start 2 units before the pole, and tab 1 starts 18 units before it; with P
        // at x = 0 these are -2 and -18.
        vec.x = vec_P.x - 2f;
        vec_candlePositions[0] = vec;
        vec_candlePositions[2] = vec;

        vec.x = vec_P.x - 18f;
        vec_candlePositions[1] = vec;
    }

    void SetFocalPointIndicators()
    {
        // World x values are written straight into each indicator's anchoredPosition x; all three
        // indicators use child 0's y.
        Vector3 vec = (Vector3)tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;

        // pole
        vec.x = vec_P.x;
        tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition = vec;

        // focus
        vec.x = vec_F.x;
        tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition = vec;

        // center of curvature
        vec.x = vec_C.x;
        tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition = vec;
    }
    #endregion

    #region EventSubscriber
    void SubscribeEvents()
    {
        UIManager.OnParametersChange    += OnParameterChange;
        UIManager.OnTabChange           += OnTabChange;
        InputManager.OnPrimaryInputDragStarted  += OnDragStart;
        InputManager.OnPrimaryInputDrag         += OnDrag;
        CameraManager.OnCameraChange            += OnCameraChange;
    }

    void UnsubscribeEvents()
    {
        UIManager.OnParametersChange    -= OnParameterChange;
        UIManager.OnTabChange           -= OnTabChange;
        InputManager.OnPrimaryInputDragStarted      -= OnDragStart;
        InputManager.OnPrimaryInputDrag             -= OnDrag;
        CameraManager.OnCameraChange                -= OnCameraChange;
    }

    /// <summary>
    /// Any parameter change sets the ray diagrams' visibility from the toggle that raised it.
    /// </summary>
    void OnParameterChange(string _parameter)
    {
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }

    void OnTabChange(int _prevTab, int _currentTab)
    {
        // Tab 4 leaves the scene alone; other tabs come in one-based and map to currentTab 0 to 2.
        if (_currentTab == 4)   return;

        currentTab = (short)(_currentTab - 1);
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, .5f, false);
        // SwitchTab runs 0.1 s after the camera move starts and is called by its string name, so
        // renaming the method breaks this call.
        Invoke("SwitchTab", .1f);
    }

    void SwitchTab()
    {
        string str = ("rayInTab" + (currentTab + 1).ToString());
        go_rayDiagrams.SetActive(parameterData.toggle[str].isOn);

        // currentTab must be 0 to 2 or this indexing throws.
        tr_candleSetup.position = vec_candlePositions[currentTab];

        // Only tab 0 enables the candle's box collider and UI signifier. Tab 1 hides the candle
        // mesh and shows the point flame instead.
        switch (currentTab)
        {
            // all
            case 0:
                go_candle.SetActive(true);
                bc_candleSetup.enabled = true;
                ps_flame.Play(true);
                ps_pointFlame.Stop(true);
                cam_mirror.fieldOfView = fovForOther;
                scr_uiSignifierCandle.enabled = true;
                break;

            // at infinity
            case 1:
                go_candle.SetActive(false);
                bc_candleSetup.enabled = false;
                ps_flame.Stop(true);
                ps_pointFlame.Play(true);
                cam_mirror.fieldOfView = fovForInfinity;
                scr_uiSignifierCandle.enabled = false;
                break;

            // between infinity and P
            default:
                go_candle.SetActive(true);
                bc_candleSetup.enabled = false;
                ps_flame.Play(true);
                ps_pointFlame.Stop(true);
                cam_mirror.fieldOfView = fovForOther;
                scr_uiSignifierCandle.enabled = false;
                break;
        }

        DrawRayDiagramAndImage();

        // A tip is shown one second after each tab switch, including the first call from Start.
        Invoke("ShowTip", 1f);
    }

    void ShowTip()
    {
        UIManager.ShowTip(1);
    }

    #region candle
    /// <summary>
    /// Objects are matched by name against the candle and screen setups. The offset records where
    /// the object was grabbed, so it does not jump to the pointer during OnDrag.
    /// </summary>
    void OnDragStart(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) return;

        if (_pointerData.pressingObject.name == str_candle)
        {
            vec_dragOffsetForCandle = tr_candleSetup.position - GetDragPosition(_pointerData.screenPosition, tr_candleSetup);
        }
        else if (_pointerData.pressingObject.name == str_screen)
        {
            vec_dragOffsetForScreen = tr_screenSetup.position - GetDragPosition(_pointerData.screenPosition, tr_screenSetup);
        }
    }

    Vector3 GetDragPosition(Vector3 _screenPosition, Transform _tr)
    {
        // The pointer is given the object's own depth from the main camera, so the conversion
        // lands on the plane where the object already sits.
        _screenPosition.z = CameraManager.mainCamera.WorldToScreenPoint(_tr.position).z;

        return CameraManager.mainCamera.ScreenToWorldPoint(_screenPosition);
    }

    void OnDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) return;

        if (_pointerData.pressingObject.name == str_candle)
        {
            // The position is clamped before it is applied. Only candle moves redraw rays, and a
            // screen drag changes no ray.
            Vector3 newPos = vec_dragOffsetForCandle + GetDragPosition(_pointerData.screenPosition, tr_candleSetup);
            newPos = Utilities.Vector3Clamp(newPos, vec_minBoundForCandle, vec_maxBoundForCandle);
            tr_candleSetup.position = newPos;
            DrawRayDiagramAndImage();
        }
        else if (_pointerData.pressingObject.name == str_screen)
        {
            Vector3 newPos = vec_dragOffsetForScreen + GetDragPosition(_pointerData.screenPosition, tr_screenSetup);
            newPos = Utilities.Vector3Clamp(newPos, vec_minBoundForScreen, vec_maxBoundForScreen);
            tr_screenSetup.position = newPos;
        }
    }

    bool CandleSnapping(Vector3 _snapPos)
    {
        if (vec_worldPos.x > _snapPos.x - .1f && vec_worldPos.x < _snapPos.x + .1f)
        {
            vec_worldPos.x = _snapPos.x;
            return true;
        }

        return false;
    }
    #endregion
    #endregion

    void DrawRayDiagramAndImage()
    {
        // Marker positions are cached once so that every ray in this pass uses the same values.
        vec_candleOrigin= tr_candleOrigin.position;
        vec_candleAbove = tr_candleAbove.position;
        vec_candleBelow = tr_candleBelow.position;

        vec_mirrorOrigin = tr_mirrorSetup.position;

        ClearRays();

        regionOfCandle = GetRegionOfCandle();

        // When the candle is at or past the pole, the rays stay cleared and the mirror camera is
        // not updated.
        if (regionOfCandle == -1)   return;

        DrawRays();

        WhenCandleMoves();
    }

    #region ray diagrams
    #region common
    void ClearRays()
    {
        lr_principleAxisRay.positionCount = 0;
        ls_pointsForPrincipleAxisRay.Clear();

        lr_parallelRay.positionCount = 0;
        ls_pointsForParallelRay.Clear();

        lr_rayThroughC.positionCount = 0;
        ls_pointsForRayThroughC.Clear();

        for (int i = 0; i < numberOfArrowsUsed; i++)
        {
            tr_arrows[i].gameObject.SetActive(false);
        }

        numberOfArrowsUsed = 0;
    }

    /// <summary>
    /// Worked example with P.x = 0 and min bound x = -10: x = -18 gives 0, x = -2 gives 1, and x =
    /// 0.5 gives -1.
    /// </summary>
    short GetRegionOfCandle()   //-1=Null, 0=At infinity, 1=BetweenInfinity&P
    {
        Vector3 vec = tr_candleSetup.position;

        if (vec.x < vec_minBoundForCandle.x) return 0;
        else if (vec.x < vec_P.x) return 1;
        else    return -1;
    }

    void DrawRays()
    {
        // The lists must be empty here because the points are appended, and the arrow count must
        // restart at zero before PlaceArrowsOnLR.
        ClearRays();

        GetLineRendererPoints();

        DrawPrincipleAxis();

        // A ray whose raycast missed keeps one point, so its renderer gets one position and no
        // arrows.
        lr_principleAxisRay.positionCount= ls_pointsForPrincipleAxisRay.Count;
        lr_principleAxisRay.SetPositions(ls_pointsForPrincipleAxisRay.ToArray());

        lr_parallelRay.positionCount = ls_pointsForParallelRay.Count;
        lr_parallelRay.SetPositions(ls_pointsForParallelRay.ToArray());

        lr_rayThroughC.positionCount = ls_pointsForRayThroughC.Count;
        lr_rayThroughC.SetPositions(ls_pointsForRayThroughC.ToArray());

        PlaceArrowsOnLR(lr_principleAxisRay);
        PlaceArrowsOnLR(lr_parallelRay);
        PlaceArrowsOnLR(lr_rayThroughC);
    }

    void GetLineRendererPoints()
    {
        switch (regionOfCandle)
        {
            case 0:
                // at infinity
                AtInfinity();
                break;
            case 1:
                // between infinity and P
                BetweenInfinityAndP();
                break;
        }
    }

    /// <summary>
    /// The axis goes out to 0.13 short of the mirror in x and back to the candle origin, giving two
    /// segments and two arrows.
    /// </summary>
    void DrawPrincipleAxis()
    {
        ls_pointsForPrincipleAxisRay.Add(vec_candleOrigin);
        ls_pointsForPrincipleAxisRay.Add(vec_mirrorOrigin - new Vector3(0.13f, 0.0f, 0.0f));
        ls_pointsForPrincipleAxisRay.Add(vec_candleOrigin);
    }
    #endregion

    void AtInfinity()
    {
        // one ray parallel to principle axis and after reflection appears to come from F
        ls_pointsForParallelRay.Add(vec_candleBelow);
        // Both rays leave along the candle setup's right axis, which is taken to point toward the
        // mirror.
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_mirror)
            {
                ls_pointsForParallelRay.Add(hit.point);
                // After the hit, the ray continues along the line from F through the hit point.
                // The direction is not normalised, so the drawn length is 10 times the distance
                // from F to the hit point. Example: F at (5,0,0) and a hit at (0,1,0) give
                // direction (-5,1,0) and an end point at (-50,11,0).
                direction = ls_pointsForParallelRay[1] - vec_F;
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 10f);
            }
        }

        // one ray parallel to principle axis and after reflection appears to come from F
        ls_pointsForRayThroughC.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = ls_pointsForRayThroughC[1] - vec_F;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + direction * 10f);
            }
        }
    }

    void BetweenInfinityAndP()
    {
        // one ray parallel to principle axis and after reflection appears to come from F
        ls_pointsForParallelRay.Add(vec_candleAbove);
        direction = tr_candleSetup.right;

        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_mirror)
            {
                ls_pointsForParallelRay.Add(hit.point);
                direction = ls_pointsForParallelRay[1] - vec_F;
                // The same construction as in AtInfinity, but with a factor of 8, so the line is
                // shorter.
                ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + direction * 8f);
            }
        }

        // one ray going to C and after reflection returns (cover up) itself
        ls_pointsForRayThroughC.Add(vec_candleAbove);
        // Aimed from the candle top toward C behind the mirror, so this ray meets the mirror head
        // on.
        direction = vec_C - ls_pointsForRayThroughC[0];

        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer))
        {
            if (hit.collider.name == str_mirror)
            {
                ls_pointsForRayThroughC.Add(hit.point);
                // The reflected leg goes straight back to the candle top, so the line retraces
                // itself.
                ls_pointsForRayThroughC.Add(vec_candleAbove);
            }
        }
    }

    #region Arrows on rays
    /// <summary>
    /// put arrow on each segment of the line
    /// </summary>
    /// <param name="_lr"></param>
    void PlaceArrowsOnLR(LineRenderer _lr)
    {
        // Each segment gets one pooled arrow, placed 30% of the way along it. If more than six
        // segments were drawn in one pass, the pool index would run past the array.
        Vector3 pos1, pos2, pos3;
        Quaternion rot = new Quaternion();
        float angle = 0;

        int num = _lr.positionCount;

        for (int i = 0; i < num - 1; i++)
        {
            pos1 = _lr.GetPosition(i);
            pos2 = _lr.GetPosition(i + 1);
            pos3 = Vector3.Lerp(pos1, pos2, 0.3f);

            // GetAngle compares -x with pos1 - pos2, which is the segment's angle from +x.
            // Example: a segment from (0,0) to (-1,1) gives 135°; a downward segment gets a
            // negative sign.
            angle = GetAngle(pos1, pos1 + new Vector3(1.0f, 0.0f, 0.0f), pos2);
            // Arrows rotate about the candle setup's forward axis, so they lie in the diagram
            // plane.
            rot = Quaternion.AngleAxis(angle, tr_candleSetup.forward);
            tr_arrows[numberOfArrowsUsed].position = pos3;
            tr_arrows[numberOfArrowsUsed].rotation = rot;
            tr_arrows[numberOfArrowsUsed].gameObject.SetActive(true);
            numberOfArrowsUsed++;
        }
    }

    float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        // Vector3.Angle is unsigned (0 to 180°), and the sign comes only from comparing y.
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);

        if (_point2.y < _point1.y)   return -angle;

        return angle;
    }

    float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2)
    {
        // Gives the unsigned angle between the rays from the intersection point back to each of
        // the two points.
        return Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
    }
    #endregion

    #region image
    /// <summary>
    /// Any redraw also re-aims the mirror camera, the same as a main camera change.
    /// </summary>
    void WhenCandleMoves()
    {
        OnCameraChange();
    }
    #endregion

    #region Camera image
    void OnCameraChange()
    {
        UpdateLensCamera();
    }

    void UpdateLensCamera()
    {
        // rotate according to main camera
        float angle = GetPositiveAngle(tr_mirrorSetup.position, tr_mirrorSetup.position + tr_mirrorSetup.forward,CameraManager.tr_mainCamera.position);
        // The angle between the mirror's forward axis and the direction to the main camera is
        // unsigned, so camera positions mirrored across the forward axis give the same rotation.
        // The camera turns by minus that angle about the mirror's up axis, and a 180° roll is then
        // added.
        tr_mirrorCamera.rotation = Quaternion.AngleAxis(-angle, tr_mirrorSetup.up);
        tr_mirrorCamera.eulerAngles += new Vector3(0.0f, 0.0f, 180.0f);

        SetLensCameraOrthograhicSize();
    }

    void SetLensCameraOrthograhicSize()
    {
        float magnification = (vec_P.x - tr_candleOrigin.position.x) / (vec_P.x - vec_C.x);
    }
    #endregion

    #endregion
}
