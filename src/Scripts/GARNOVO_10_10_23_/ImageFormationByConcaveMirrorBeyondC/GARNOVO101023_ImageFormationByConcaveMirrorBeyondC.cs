/*
 * Simulates image formation by a concave mirror: the pole, focal point and centre of curvature are
 * laid out along x from the mirror position, and the user drags a candle and a screen. Each candle
 * move classifies the candle's x into a region, builds ray paths by raycasting against the mirror
 * collider, draws them with line renderers and arrow markers, and intersects two reflected rays to
 * locate the image. Screen moves then set the candle camera's blur and orthographic size from the
 * screen's x distance to that image, recolour the screen board near it, and re-aim the mirror
 * camera. Start must run its four steps in order, because later steps read the references, toggle
 * data and focal points set by earlier ones. The ray lists, region, image position and current tab
 * are shared fields rebuilt on every redraw, and per-tab candle and screen positions are kept so a
 * tab switch restores them.
 */
using PelmeLix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WordCloudGenerator;

/// <summary>
/// Relies on a fixed child order under the mirror, candle, screen and ray-diagram objects, because
/// GetReferences fetches everything by child index.
/// </summary>
public class GARNOVO101023_ImageFormationByConcaveMirrorBeyondC : MonoBehaviour {
    /// <summary>
    /// Target and location handed to CameraManager.ChangeCameraWindow on every accepted tab change.
    /// </summary>
    [SerializeField] Transform tr_cameraTarget;
    [SerializeField] Transform tr_cameraLocation;


    [Header("Candle")]
    [SerializeField] Transform tr_candleCamera;
    [SerializeField] Transform tr_candleSetup;
    /// <summary>
    /// The y and z of this minimum also fix the height and depth of the default candle positions,
    /// and its x is the far end of the FOV and size interpolations.
    /// </summary>
    [SerializeField] Vector3 vec_minimumBoundOfCandle;
    /// <summary>
    /// Passed with the minimum to Utilities.Vector3Clamp on every candle drag step.
    /// </summary>
    [SerializeField] Vector3 vec_maximumBoundOfCandle;
    /// <summary>
    /// Size at the minimum-bound end of the lerp in SetCameraOrthographicSize; the enlarged value
    /// is used when the candle origin reaches the focus.
    /// </summary>
    [SerializeField] float orthographicSizeForDimishedImage;
    [SerializeField] float orthographicSizeForEnlargedImage;

    [Header("Screen")]
    [SerializeField] Transform tr_screenSetup;
    /// <summary>
    /// Passed with the maximum to Utilities.Vector3Clamp on every screen drag step.
    /// </summary>
    [SerializeField] Vector3 vec_minBoundOfScreen;
    [SerializeField] Vector3 vec_maxBoundOfScreen;

    [Header("Mirror")]
    [SerializeField] Transform tr_mirrorSetup;
    
    [Header("Ray diagram")]
    [SerializeField] GameObject go_rayDiagrams;
    /// <summary>
    /// Raycasts see only these layers, and a hit counts only when the collider's name also equals
    /// the mirror setup's name.
    /// </summary>
    [SerializeField] LayerMask lm_rayHitLayer;
    [SerializeField] float raycastMaxDistance;

    [Header("Indicators")]
    [SerializeField] Transform tr_indicatorsForFocalPoints;
    /// <summary>
    /// Shown only while the computed image x lies strictly between -4.6 and 4.
    /// </summary>
    [SerializeField] Transform tr_indicatorForImagePosition;

    [Space(20)]
    [SerializeField] float focalLength;
    ParameterData parameterData;

    /// <summary>
    /// Child 1 of the mirror setup; its rotation is reset and its field of view reassigned on every
    /// camera update.
    /// </summary>
    Camera cam_mirrorForCandle;
    string str_mirror;

    Camera cam_candle;
    /// <summary>
    /// Its blurIterations value grows with the x distance between the screen and the image.
    /// </summary>
    UnityStandardAssets.ImageEffects.BlurOptimized blur_camera;
    Transform tr_candleOrigin, tr_candleBelow;
    ParticleSystem ps_flame;
    GameObject go_candle;

    /// <summary>
    /// Snapshots of world positions taken at the start of each redraw and read by the ray builders.
    /// </summary>
    Vector3 candleOrigin, candleOriginBelow, mirrorOrigin;
    /// <summary>
    /// Offset from the grabbed point to the candle position, so the candle keeps its place under
    /// the pointer instead of jumping to it.
    /// </summary>
    Vector3 vec_dragOffsetForCandle;
    /// <summary>
    /// Default candle position for each tab, used when that tab has no saved position yet.
    /// </summary>
    Vector3[] vec_candlePositions;
    /// <summary>
    /// Last candle position per tab; a zero vector means no position has been saved for that tab.
    /// </summary>
    Vector3[] vec_candlePositionsInTabs = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f) };
    BoxCollider bc_candle;
    string str_beyondC = "beyondC", str_custom = "all";
    string str_candle;
    short regionOfCandle;      //-1: no region ; 0: at infinity; 1: beyond C; 2: at C; 3: between C and F; 4: at F; 5: between P and F; 


    Transform tr_screen;
    MeshRenderer mr_screenBoard;
    Vector3 vec_dragOffsetForScreen;
    /// <summary>
    /// The default colour is read from the board's material at start and restored whenever the
    /// screen leaves the image band.
    /// </summary>
    Color32 col_screenBoardDefault, col_screenStandInCorrectPosition;
    string str_screen;
    /// <summary>
    /// Last screen position per tab, with the same zero-vector meaning as the candle array.
    /// </summary>
    Vector3[] vec_screenPositionsInTabs = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f) };
    /// <summary>
    /// Must match the names SwitchTab builds as "rayInTab" plus the one-based tab number.
    /// </summary>
    string str_rayInTab1 = "rayInTab1", str_rayInTab2 = "rayInTab2";
    Vector3 vec_zero = new Vector3(0f, 0f, 0f);


    /// <summary>
    /// All three share the mirror's y and z and differ only in x, with C.x &lt; Focus.x &lt; P.x
    /// for a positive focal length.
    /// </summary>
    Vector3 P, Focus, C;           //P:Pole
    Vector3 vec_screenPos, vec_worldPos, vec_imagePosition;

    /// <summary>
    /// Zero-based tab index into the two-entry per-tab arrays, so only 0 and 1 are valid.
    /// </summary>
    short currentTab;


    /// <summary>
    /// Children 0 to 2 of the ray-diagram object: principal-axis ray, parallel ray and ray through
    /// C.
    /// </summary>
    LineRenderer lr_rlr_rayThroughPrincipleAxisay1, lr_rayParallel, lr_rayThroughC;
    /// <summary>
    /// Point lists filled by the region builders, then copied into the matching line renderers.
    /// </summary>
    List<Vector3> ls_pointsForRayThroughPrincipleAxis = new List<Vector3>(), ls_pointsForParallelRay = new List<Vector3>(), ls_pointsForRayThroughC = new List<Vector3>();
    /// <summary>
    /// Pool of six arrow markers taken from children 3 to 8; each ray segment uses the next free
    /// one.
    /// </summary>
    Transform[] tr_arrows;
    RaycastHit hit;
    Vector3 direction;
    /// <summary>
    /// Number of arrows shown in the current diagram, so ClearRays hides only those before the
    /// count restarts at zero.
    /// </summary>
    short numberOfArrowsUsed;



    /// <summary>
    /// CreateUI must precede SetInitialParameters because SwitchTab reads toggle state from
    /// parameterData.
    /// </summary>
    void Start() {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    /// <summary>
    /// Removes the handlers from the static events so they are not called on a destroyed object.
    /// </summary>
    void OnDestroy() {
        UnsubscribeEvents();
    }

    void GetReferences() {
        cam_mirrorForCandle = tr_mirrorSetup.GetChild(1).GetComponent<Camera>();

        cam_candle = tr_candleCamera.GetComponent<Camera>();
        blur_camera = tr_candleCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
        go_candle = tr_candleSetup.GetChild(0).gameObject;
        tr_candleOrigin = tr_candleSetup.GetChild(1);
        tr_candleBelow = tr_candleSetup.GetChild(2);
        bc_candle = tr_candleSetup.GetComponent<BoxCollider>();
        ps_flame = tr_candleSetup.GetChild(3).GetComponent<ParticleSystem>();

        tr_screen = tr_screenSetup.GetChild(0);
        mr_screenBoard = tr_screenSetup.GetChild(2).GetChild(0).GetComponent<MeshRenderer>();

        lr_rlr_rayThroughPrincipleAxisay1 = go_rayDiagrams.transform.GetChild(0).GetComponent<LineRenderer>();
        lr_rayParallel = go_rayDiagrams.transform.GetChild(1).GetComponent<LineRenderer>();
        lr_rayThroughC = go_rayDiagrams.transform.GetChild(2).GetComponent<LineRenderer>();
        tr_arrows = new Transform[6];
        for (int i = 3; i < 9; i++) 
            tr_arrows[i - 3] = go_rayDiagrams.transform.GetChild(i);
    }

    void CreateUI() {
        UIManager.AddTab(str_beyondC);
        UIManager.AddToggle(str_beyondC, str_rayInTab1, false);

        UIManager.AddTab(str_custom);
        UIManager.AddToggle(str_custom, str_rayInTab2, false);

        // Fetched after both toggles are added, so the toggle entries SwitchTab looks up exist.
        parameterData = UIManager.GetParameterData();
    }

    void SetInitialParameters() {
        str_mirror = tr_mirrorSetup.name;
        str_candle = tr_candleSetup.name;
        str_screen = tr_screenSetup.name;

        // Reading Renderer.material gives this renderer its own material instance, so the colour
        // changes below affect only this board.
        col_screenBoardDefault = mr_screenBoard.material.color;
        col_screenStandInCorrectPosition = new Color32(0, 255, 0, 255);

        // Must run first, since the candle defaults and the indicators both read P, Focus and C.
        SetFocalPoints();
        SetBoundsForCandle();
        SetFocalPointIndicators();
        // Applies tab 0's state and draws the first diagram, because currentTab is still zero
        // here.
        SwitchTab();
    }

    void SetFocalPoints() {
        // The chained assignment copies the mirror position into all three structs; only their x
        // values are shifted below.
        Focus = C = P = tr_mirrorSetup.position;
        // Example: P.x = 0 and focalLength 2 give Focus.x = -2, then C.x = -4.
        Focus.x = P.x - focalLength;
        C.x = Focus.x - focalLength;
    }

    void SetBoundsForCandle() {
        // Default positions share the minimum bound's height and depth, so only x varies.
        float y = vec_minimumBoundOfCandle.y;
        float z = vec_minimumBoundOfCandle.z;
        Vector3 offScreen_PositionForCandle = vec_minimumBoundOfCandle - new Vector3(50f, 0f, 0f);

        //creating candle positions
        //▲ -  top       ▼ - bottom
        Vector3 pos_beyondC = new Vector3(C.x - 2f, y, z);
        Vector3 pos_atC = new Vector3(C.x, y, z);
        Vector3 pos_betweenCF = new Vector3(Mathf.Lerp(C.x, Focus.x, 0.5f), y, z);      //▲
        Vector3 pos_atF = new Vector3(Focus.x, y, z);
        Vector3 pos_betweenPF = new Vector3(Mathf.Lerp(Focus.x, P.x, 0.5f), y, z);      //▼

        // Both tabs default to two units beyond C; with C.x = -4 the candle starts at x = -6.
        vec_candlePositions = new Vector3[2];
        vec_candlePositions[1] = pos_beyondC;
        vec_candlePositions[0] = pos_beyondC;
    }

    void SetFocalPointIndicators() {
        // Keeps child 0's anchored y and overwrites only x, so all three markers share one row and
        // take the world x of P, F and C as their anchored x.
        Vector3 anchoredPostion = tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition;

        anchoredPostion.x = P.x;
        tr_indicatorsForFocalPoints.GetChild(0).GetComponent<RectTransform>().anchoredPosition = anchoredPostion;

        anchoredPostion.x = Focus.x;
        tr_indicatorsForFocalPoints.GetChild(1).GetComponent<RectTransform>().anchoredPosition = anchoredPostion;

        anchoredPostion.x = C.x;
        tr_indicatorsForFocalPoints.GetChild(2).GetComponent<RectTransform>().anchoredPosition = anchoredPostion;

    }

    void SubscribeEvents() {
        // Registered last, once references and the first diagram are ready, so no handler runs on
        // unset fields.
        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
        CameraManager.OnCameraChange += OnCameraChange;
    }

    void UnsubscribeEvents() {
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
        CameraManager.OnCameraChange -= OnCameraChange;
    }


    void OnTabChange(int _prevTab, int _currentTab) {
        // Tab 3 leaves the scene untouched; tabs arrive one-based, so tab 1 maps to index 0 and
        // tab 2 to index 1.
        if (_currentTab == 3) return;

        currentTab = (short)(_currentTab - 1);
        CameraManager.ChangeCameraWindow(tr_cameraLocation, tr_cameraTarget, 0.5f, true);

        // SwitchTab is invoked by name after 0.1 seconds, so renaming the method breaks the call
        // without a compile error.
        Invoke("SwitchTab", 0.1f);
    }

    void SwitchTab() {
        // Example: currentTab 1 builds "rayInTab2", the toggle added to the second tab.
        string str = "rayInTab" + ((currentTab + 1).ToString());
        go_rayDiagrams.SetActive(parameterData.toggle[str].isOn);

        // Restores the screen only when this tab has a saved position; otherwise it stays where it
        // is.
        if (vec_screenPositionsInTabs[currentTab] != vec_zero)
            tr_screenSetup.position = vec_screenPositionsInTabs[currentTab];

        // A saved candle position wins; otherwise the tab's default position is used.
        if (vec_candlePositionsInTabs[currentTab] != vec_zero)
            tr_candleSetup.position = vec_candlePositionsInTabs[currentTab];
        else
            tr_candleSetup.position = vec_candlePositions[currentTab];

        // The candle setup's box collider is disabled in the first tab and enabled in the second.
        switch (currentTab) {
            case 0:
                bc_candle.enabled = false;
                break;
            case 1:
                bc_candle.enabled = true;
                break;
        }

        // Redrawing also stores the restored positions back into the per-tab arrays.
        DrawRayDiagramAndImage();
    }


    void OnParameterChange(string _parameter) {
        // Every parameter change sets the visibility of the single shared ray-diagram object from
        // the changed toggle.
        go_rayDiagrams.SetActive(parameterData.toggle[_parameter].isOn);
    }

    void OnDragStart(PointerData _pointerData) {
        // Presses that hit nothing are ignored; the object is then told apart by name.
        if (_pointerData.pressingObject == null) return;
        if (_pointerData.pressingObject.name == str_candle) {
            vec_screenPos = _pointerData.screenPosition;
            // WorldToScreenPoint puts the candle's camera depth in z; copying it into the pointer
            // position makes ScreenToWorldPoint unproject at the candle's depth.
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForCandle = tr_candleSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }

        else if (_pointerData.pressingObject.name == str_screen) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffsetForScreen = tr_screenSetup.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }
    }

    void OnDrag(PointerData _pointerData) {
        if (_pointerData.pressingObject == null) return;
        if (_pointerData.pressingObject.name == str_candle) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_candleSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            // Same depth trick as at drag start, plus the stored offset so the grab point stays
            // under the pointer.
            vec_worldPos = vec_dragOffsetForCandle + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            // The result goes through Utilities.Vector3Clamp with the candle's minimum and maximum
            // bounds.
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minimumBoundOfCandle, vec_maximumBoundOfCandle);
            // Snaps within 0.1 of C or F onto them exactly, because GetRegionOfCandle tests
            // equality for regions 2 and 4. With C.x = -4, a drag to -3.95 becomes -4 and gives
            // region 2.
            if (vec_worldPos.x > C.x - 0.1f && vec_worldPos.x < C.x + 0.1f) 
                vec_worldPos.x = C.x;

            else if (vec_worldPos.x > Focus.x - 0.1f && vec_worldPos.x < Focus.x + 0.1f) 
                vec_worldPos.x = Focus.x;

            tr_candleSetup.position = vec_worldPos;

            // Only candle moves rebuild the rays; screen moves below refresh just the image.
            DrawRayDiagramAndImage();
        }

        else if (_pointerData.pressingObject.name == str_screen) {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_screenSetup.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffsetForScreen + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos, vec_minBoundOfScreen, vec_maxBoundOfScreen);

            tr_screenSetup.position = vec_worldPos;

            WhenScreenMoves();
        }
    }

    void DrawRayDiagramAndImage() {
        // Saves the candle position for the current tab before anything else can return early.
        vec_candlePositionsInTabs[(int)currentTab] = tr_candleSetup.position;
        candleOrigin = tr_candleOrigin.position;
        candleOriginBelow = tr_candleBelow.position;
        mirrorOrigin = tr_mirrorSetup.position;


        //clear rays
        ClearRays();

        regionOfCandle = GetRegionOfCandle();
        // At or past the pole nothing is drawn: the rays were already cleared, and image and
        // screen updates are skipped.
        if (regionOfCandle == -1) return;

        // Must run before the image step, because CalculateImagePosition reads the line renderer
        // positions that DrawRays writes.
        DrawRays();

        DrawImageWhenCandleMoves();

        // Refreshes blur, size, mirror camera and board colour against the new image position.
        WhenScreenMoves();
    }

    /// <summary>
    /// Empties line renderers and point lists so each redraw starts from no points and the first
    /// free arrow.
    /// </summary>
    void ClearRays() {
        lr_rlr_rayThroughPrincipleAxisay1.positionCount = 0;
        ls_pointsForRayThroughPrincipleAxis.Clear();

        lr_rayParallel.positionCount = 0;
        ls_pointsForParallelRay.Clear();

        lr_rayThroughC.positionCount = 0;
        ls_pointsForRayThroughC.Clear();

        for (int i = 0; i < numberOfArrowsUsed; i++) 
            tr_arrows[i].gameObject.SetActive(false);
        
        numberOfArrowsUsed = 0;
    }

    /// <summary>
    /// Classifies by x alone. With P.x = 0 and F.x = -2: x = -6 gives 1, -4 gives 2, -3 gives 3, -2
    /// gives 4, -1 gives 5 and 0.5 gives -1.
    /// </summary>
    short GetRegionOfCandle() {
        Vector3 candlePosition = tr_candleSetup.position;
        Vector3 screenPosition = tr_screenSetup.position;
        if (candlePosition.x < vec_minimumBoundOfCandle.x) return 0;
        else if (candlePosition.x < C.x) return 1;
        else if (candlePosition.x == C.x) return 2;
        else if (candlePosition.x > C.x && candlePosition.x < Focus.x) return 3;
        else if (candlePosition.x == Focus.x) return 4;
        else if (candlePosition.x < P.x) return 5;

        else return -1;
    }

    /// <summary>
    /// The region builder fills the parallel and C rays first, then the principal-axis ray is
    /// added, and arrows are placed before any points are trimmed.
    /// </summary>
    void DrawRays() {
        GetLineRendererPoints();
        DrawPrincipleAxisRay();

        PlaceArrowsOnLR(ls_pointsForRayThroughPrincipleAxis);
        PlaceArrowsOnLR(ls_pointsForParallelRay);
        PlaceArrowsOnLR(ls_pointsForRayThroughC);

        // Dropping the candle point leaves the drawn axis line from the mirror to x = -35, while
        // an arrow is still placed on the candle-to-mirror segment.
        ls_pointsForRayThroughPrincipleAxis.RemoveAt(0);

        lr_rlr_rayThroughPrincipleAxisay1.positionCount = ls_pointsForRayThroughPrincipleAxis.Count;
        lr_rlr_rayThroughPrincipleAxisay1.SetPositions(ls_pointsForRayThroughPrincipleAxis.ToArray());

        lr_rayParallel.positionCount = ls_pointsForParallelRay.Count;
        lr_rayParallel.SetPositions(ls_pointsForParallelRay.ToArray());

        //making the ray to C to draw till mirror
        if (ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] == C) 
            ls_pointsForRayThroughC.RemoveAt(ls_pointsForRayThroughC.Count - 1);
        else if (Mathf.Approximately(Vector3.Dot((ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] - ls_pointsForRayThroughC[1]).normalized, (ls_pointsForRayThroughC[0] - ls_pointsForRayThroughC[1]).normalized), 1f)) {
            // Otherwise, when the last point lies in the same direction from the mirror hit as the
            // start (unit dot product within Mathf.Approximately of 1), the reflected path
            // overlaps the incoming one, and dropping the start leaves only the mirror-to-end
            // part.
            ls_pointsForRayThroughC.RemoveAt(0);
        }

        lr_rayThroughC.positionCount = ls_pointsForRayThroughC.Count;
        lr_rayThroughC.SetPositions(ls_pointsForRayThroughC.ToArray());

        
    }

    /// <summary>
    /// Region -1 never gets here because DrawRayDiagramAndImage returns first, so no default case
    /// is needed.
    /// </summary>
    void GetLineRendererPoints() {
        switch (regionOfCandle) {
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
    /// Runs from the candle origin to the mirror origin, then on to a fixed x of -35 at the
    /// candle's height and depth.
    /// </summary>
    void DrawPrincipleAxisRay() {
        ls_pointsForRayThroughPrincipleAxis.Add(candleOrigin);
        ls_pointsForRayThroughPrincipleAxis.Add(mirrorOrigin);
        ls_pointsForRayThroughPrincipleAxis.Add(new Vector3(-35f, candleOrigin.y, candleOrigin.z));
    }

    /// <summary>
    /// Region 0. Both rays travel along the candle setup's right axis; a reflected ray ends at hit
    /// + 2 × (Focus − hit), as far past F as the hit is before it. Example: hit (0,1,0) and F
    /// (-2,0,0) give an end at (-4,-1,0).
    /// </summary>
    void AtInfinity() {
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add(hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 2f));
        }


        // Starts at the lower point reflected through the candle origin; with the lower point at y
        // = 0 and the origin at y = 1, the ray starts at y = 2.
        ls_pointsForRayThroughC.Add(candleOrigin + (candleOrigin - candleOriginBelow));
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForRayThroughC.Add(hit.point);
            direction = Focus - ls_pointsForRayThroughC[1];
            ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 2f));
        }
    }

    /// <summary>
    /// Region 1. The parallel ray reflects toward F and ends 20 hit-to-focus vectors past the hit.
    /// </summary>
    void BeyondC() {
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add(hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 20f));
        }

        ls_pointsForRayThroughC.Add(candleOriginBelow);
        // Aimed from the lower point at C and on to the mirror; C is added as a third point that
        // DrawRays removes, so the drawn line ends at the mirror, and the incident line itself is
        // used for the image intersection.
        direction = C - ls_pointsForRayThroughC[0];
        // A hit on any other collider adds nothing; the focal-ray fallback runs only when the
        // raycast hits nothing at all.
        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add(hit.point);
                ls_pointsForRayThroughC.Add(C);
            }
        }
        else {
            // Fallback: a ray through F that returns parallel to the axis along the mirror's
            // negative right axis for 35 units.
            direction = Focus - ls_pointsForRayThroughC[0];
            if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = -1 * tr_mirrorSetup.right;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 35f));
            }
        }
    }

    /// <summary>
    /// Region 2. The C list is built first because the parallel ray's end point,
    /// ls_pointsForRayThroughC[2], is taken from it.
    /// </summary>
    private void AtC() {
        ls_pointsForRayThroughC.Add(candleOriginBelow);

        direction = Focus - ls_pointsForRayThroughC[0];
        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForRayThroughC.Add(hit.point);
            // Reflection through F returns parallel to the axis: the hit point with x moved to the
            // candle origin's x.
            direction = ls_pointsForRayThroughC[1];
            direction.x = candleOrigin.x;
            ls_pointsForRayThroughC.Add(direction);
        }

        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add(hit.point);
            ls_pointsForParallelRay.Add(ls_pointsForRayThroughC[2]);
        }

        // Extends the last segment to 11 times its length: last += 10 × (last − previous).
        // Example: previous (0,1) and last (-4,1) give a new last of (-44,1).
        direction = ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 1] - ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 2];
        ls_pointsForParallelRay[ls_pointsForParallelRay.Count - 1] += direction * 10;

        direction = ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] - ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 2];
        ls_pointsForRayThroughC[ls_pointsForRayThroughC.Count - 1] += direction * 10;
    }

    /// <summary>
    /// Region 3. The parallel ray is built as for region 1.
    /// </summary>
    void BetweenCF() {
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add(hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 20f));
        }

        ls_pointsForRayThroughC.Add(candleOriginBelow);
        // Points from C through the lower point; with the candle right of C this aims at the
        // mirror, and the reflection goes back along the same unnormalised vector for 25 lengths,
        // so its length scales with the candle's distance from C.
        direction = ls_pointsForRayThroughC[0] - C;
        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = -direction;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 25f));

            }

        }
        else {
            // Same focal-ray fallback as BeyondC when the raycast hits nothing.
            direction = Focus - ls_pointsForRayThroughC[0];
            if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = -1 * tr_mirrorSetup.right;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 35f));
            }
        }
    }

    /// <summary>
    /// Region 4. The same construction as BetweenCF with a 24-length reflection and no fallback
    /// when the raycast misses.
    /// </summary>
    private void AtF() {
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = tr_candleSetup.right;
        if (Physics.Raycast(ls_pointsForParallelRay[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForParallelRay.Add(hit.point);
            direction = Focus - ls_pointsForParallelRay[1];
            ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 20f));
        }


        ls_pointsForRayThroughC.Add(candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer)) {
            if (hit.collider.name == str_mirror) {
                ls_pointsForRayThroughC.Add(hit.point);
                direction = -direction;
                ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 24f));
            }

        }
    }

    /// <summary>
    /// Region 5. The first ray needs no raycast: it goes from the lower point to the pole P and
    /// always gets three points.
    /// </summary>
    void BetweenPF() {
        ls_pointsForParallelRay.Add(candleOriginBelow);
        direction = P - ls_pointsForParallelRay[0];
        ls_pointsForParallelRay.Add(P);

        // Signed angle at P between the directions to the lower point and to the candle origin;
        // the outgoing direction is the unit P-to-origin vector rotated by its negative about the
        // mirror's forward axis, drawn for 35 units.
        float angle = GetAngle(ls_pointsForParallelRay[1], ls_pointsForParallelRay[0], candleOrigin);
        direction = Quaternion.AngleAxis(-angle, tr_mirrorSetup.forward) * (candleOrigin - ls_pointsForParallelRay[1]).normalized;
        ls_pointsForParallelRay.Add(ls_pointsForParallelRay[1] + (direction * 35f));



        // The second ray runs from C through the lower point and reflects back on itself for 20
        // vector lengths.
        ls_pointsForRayThroughC.Add(candleOriginBelow);
        direction = ls_pointsForRayThroughC[0] - C;
        if (Physics.Raycast(ls_pointsForRayThroughC[0], direction, out hit, raycastMaxDistance, lm_rayHitLayer) && hit.collider.name == str_mirror) {
            ls_pointsForRayThroughC.Add(hit.point);
            direction = -direction;
            ls_pointsForRayThroughC.Add(ls_pointsForRayThroughC[1] + (direction * 20f));
        }

    }

    /// <summary>
    /// Vector3.Angle gives 0 to 180 degrees, and the result is negated when point 2 is below point
    /// 1 in y.
    /// </summary>
    float GetAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2) {
        float angle = Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
        if (_point2.y < _point1.y) return -angle;
        else return angle;
    }

    /// <summary>
    /// Unsigned 0 to 180 degree angle between the two directions.
    /// </summary>
    float GetPositiveAngle(Vector3 _intersectionPoint, Vector3 _point1, Vector3 _point2) {
        return Vector3.Angle(_intersectionPoint - _point1, _intersectionPoint - _point2);
    }

    /// <summary>
    /// Puts one arrow 15% along each segment. Arrows are used in order across calls, so the three
    /// rays share the pool.
    /// </summary>
    void PlaceArrowsOnLR(List<Vector3> _lr) {
        int length = _lr.Count;

        Vector3 vec_one, vec_two, vec_mid;
        Quaternion quat;
        float angle;
        for (int i = 0; i < length - 1; i++) {
            vec_one = _lr[i];
            vec_two = _lr[i + 1];
            vec_mid = Vector3.Lerp(vec_one, vec_two, 0.15f);

            // Signed angle of the segment from +x. Example: from (0,0) to (-1,-1) the angle is
            // 135, negated to -135 because the end is lower.
            angle = GetAngle(vec_one, vec_one + new Vector3(1, 0, 0), vec_two);
            quat = Quaternion.AngleAxis(angle, tr_candleSetup.forward);

            tr_arrows[(int)numberOfArrowsUsed].position = vec_mid;
            tr_arrows[(int)numberOfArrowsUsed].rotation = quat;
            tr_arrows[(int)numberOfArrowsUsed].gameObject.SetActive(true);
            numberOfArrowsUsed++;
        }
    }

    /// <summary>
    /// The mirror camera is updated before the image position is worked out from the fresh line
    /// renderer points.
    /// </summary>
    void DrawImageWhenCandleMoves() {
        UpdateMirrorCamera();
        GetImagePosition();
        SetPositionOfImagePositionIndicator();

        if (regionOfCandle == -1) return;

        SetCameraOrthographicSize();
        SetImagePosition();
    }

    /// <summary>
    /// Also called from WhenScreenMoves, so the mirror camera follows screen moves as well as
    /// camera changes.
    /// </summary>
    void OnCameraChange() {
        UpdateMirrorCamera();
    }

    void UpdateMirrorCamera() {
        // Angle between the mirror's forward axis and the camera-to-mirror vector; the rotation is
        // set absolutely about the mirror's up axis, not added to the previous one.
        float angle = GetPositiveAngle(tr_mirrorSetup.position, tr_mirrorSetup.position - tr_mirrorSetup.forward, CameraManager.tr_mainCamera.position);
        cam_mirrorForCandle.transform.rotation = Quaternion.AngleAxis(-angle, tr_mirrorSetup.up);
        SetMirrorCameraOrthograhicSize();
    }

    void SetMirrorCameraOrthograhicSize() {
        // Uses whichever of the candle and screen has the larger x, meaning the one nearer the
        // mirror.
        Transform closestObject = (tr_candleSetup.position.x > tr_screenSetup.position.x) ? tr_candleSetup : tr_screenSetup;

        // Left of F the camera is turned 180 degrees about z, and the FOV rises from 10 at F to
        // 150 at the candle's minimum bound. Example: F = -2, bound = -10, object at -6 gives t =
        // 0.5 and FOV 80.
        if (closestObject.position.x < Focus.x) {
            cam_mirrorForCandle.transform.eulerAngles -= new Vector3(0, 0, 180);
            float t = (Focus.x - closestObject.position.x) / (Focus.x - vec_minimumBoundOfCandle.x);
            cam_mirrorForCandle.fieldOfView = Mathf.Lerp(10f, 150f, t);
        }

        else {
            // Between F and P the FOV goes from 125 at P to 3 at F; Mathf.Lerp clamps t, so an
            // object past P keeps 125. Example: P = 0, F = -2, x = -1 gives 64.
            float t = (P.x - closestObject.position.x) / (P.x - Focus.x);
            cam_mirrorForCandle.fieldOfView = Mathf.Lerp(125f, 3f, t);
        }


    }

    /// <summary>
    /// Regions 4 and 5 place the image at (10, 1, 0), outside the indicator's x range, so the
    /// indicator is hidden.
    /// </summary>
    void GetImagePosition() {
        switch (regionOfCandle) {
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
                vec_imagePosition = new Vector3(10f, 1f, 0f);     //Very far away
                break;
            case 5:
                vec_imagePosition = new Vector3(10f, 1f, 0f);     //Very far away
                break;
        }
    }

    void SetPositionOfImagePositionIndicator() {
        Vector3 imageIndicatorPosition = tr_indicatorForImagePosition.position;
        imageIndicatorPosition.x = vec_imagePosition.x;
        // Positions outside the open range from -4.6 to 4 hide the indicator instead of moving it.
        if (imageIndicatorPosition.x > -4.6f && imageIndicatorPosition.x < 4f) {
            tr_indicatorForImagePosition.position = imageIndicatorPosition;
            tr_indicatorForImagePosition.gameObject.SetActive(true);
        }
        else tr_indicatorForImagePosition.gameObject.SetActive(false);
    }

    /// <summary>
    /// Intersects the last segment of the parallel ray with the last segment of the C ray, both
    /// read from their line renderers after trimming.
    /// </summary>
    Vector3 CalculateImagePosition() {
        int index1, index2, index3, index4;
        int lengthLR11 = lr_rayParallel.positionCount;
        // A renderer with fewer than two points has no segment, so the far-away position is
        // returned.
        if (lengthLR11 <= 1) return new Vector3(10f, 1f, 0f);       //very far away: image will not form
        index2 = lengthLR11 - 1; index1 = lengthLR11 - 2;
        if (index1 < 0) index1 = 0;

        int lengthLR2 = lr_rayThroughC.positionCount;
        if (lengthLR2 <= 1) return new Vector3(10f, 1f, 0f);        //very far away: image will not form
        index4 = lengthLR2 - 1; index3 = lengthLR2 - 2;

        return CalculateIntersectingPoint(lr_rayParallel.GetPosition(index1), lr_rayParallel.GetPosition(index2), lr_rayThroughC.GetPosition(index3), lr_rayThroughC.GetPosition(index4));

    }

    /// <summary>
    /// Works in the xy plane only: each line is A·x − B·y + C = 0 and is solved by Cramer's rule.
    /// Example: lines through (0,0)-(2,2) and (0,2)-(2,0) meet at (1,1).
    /// </summary>
    Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22) {
        float A1, B1, C1;
        A1 = _point12.y - _point11.y; B1 = _point12.x - _point11.x; C1 = B1 * (_point11.y) - A1 * (_point11.x);

        float A2, B2, C2;
        A2 = _point22.y - _point21.y; B2 = _point22.x - _point21.x; C2 = B2 * (_point21.y) - A2 * (_point21.x);

        Vector3 intersectionPoint;
        float val1 = A2 * B1 - A1 * B2;
        // A zero determinant means parallel lines, and the coordinate is set to 0 instead of
        // dividing by zero.
        if (val1 == 0) intersectionPoint.x = 0;
        else intersectionPoint.x = (B2 * C1 - B1 * C2) / (A2 * B1 - A1 * B2);

        float val2 = A2 * B1 - A1 * B2;
        if (val2 == 0) intersectionPoint.y = 0;
        else intersectionPoint.y = (A2 * C1 - A1 * C2) / (A2 * B1 - A1 * B2);
        // z comes from the candle origin so the image sits in the candle's plane.
        intersectionPoint.z = candleOrigin.z;
        return intersectionPoint;
    }

    void SetCameraOrthographicSize() {

        float maxAllowableDistanceForOnePixelChange = 3f;
        // Mathf.Lerp clamps t, so distances of 3 units or more give the full change.
        float t = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / maxAllowableDistanceForOnePixelChange;
        float orthographicSize;

        // Regions 4 and 5 use a fixed size of 50.
        if (regionOfCandle > 3) orthographicSize = 50f;
        else {
            // Size grows from the diminished to the enlarged value as the candle origin moves from
            // its minimum bound to F, then shrinks by up to 0.25 with screen distance. Example: 2
            // and 6 with bound -10, F -2 and candle -6 give 4; a screen 1.5 units away gives
            // 3.875.
            float orthographicSizeAtScreenMax = Mathf.Lerp(orthographicSizeForDimishedImage, orthographicSizeForEnlargedImage, (candleOrigin.x - vec_minimumBoundOfCandle.x) / (Focus.x - vec_minimumBoundOfCandle.x));

            float orthographicSizeAtScreenZero = orthographicSizeAtScreenMax - 0.25f;
            orthographicSize = Mathf.Lerp(orthographicSizeAtScreenMax, orthographicSizeAtScreenZero, t);
        }

        cam_candle.orthographicSize = orthographicSize;
    }

    /// <summary>
    /// Moves only the screen child's y to the image height, keeping its x and z.
    /// </summary>
    private void SetImagePosition() {
        Vector3 screenPosition = tr_screen.position;
        screenPosition.y = vec_imagePosition.y;
        tr_screen.position = screenPosition;
    }

    /// <summary>
    /// Saves the screen position for the tab, then updates the mirror camera, blur, size and board
    /// colour in that order.
    /// </summary>
    void WhenScreenMoves() {
        vec_screenPositionsInTabs[(int)currentTab] = tr_screenSetup.position;
        OnCameraChange();
        DrawImageWhenScreenMoves();
        CheckWheatherScreenEnteredImageArea();
    }

    void DrawImageWhenScreenMoves() {
        MakeImageBlur();
        SetCameraOrthographicSize();
    }

    private void MakeImageBlur() {
        float maximumDistanceForNoBlur = 1f;
        // With a one-unit scale and a clamped lerp, blur goes from 1 at the image to 15 at one
        // unit or more. Example: a 0.4 gap gives 6.6.
        float t = Mathf.Abs(vec_imagePosition.x - tr_screenSetup.position.x) / maximumDistanceForNoBlur;

        float minimuBlurValue = 1;
        float maximumBlurValue = 15;

        float blurValue = Mathf.Lerp(minimuBlurValue, maximumBlurValue, t);

        blur_camera.blurIterations = blurValue;
    }

    void CheckWheatherScreenEnteredImageArea() {
        float distanceOfScreenFromOrigin = tr_screenSetup.position.x;
        float imagePositionX = vec_imagePosition.x;

        // The board turns green only when the screen's x is within 0.05 of the image x. Example:
        // with the image at -6, x must lie between -6.05 and -5.95.
        if (distanceOfScreenFromOrigin > imagePositionX - 0.05f && distanceOfScreenFromOrigin < imagePositionX + 0.05f) {
            //Screen is at image position
            mr_screenBoard.material.color = col_screenStandInCorrectPosition;
        }
        else {
            mr_screenBoard.material.color = col_screenBoardDefault;
        }
    }
}
