/*
 * Simulates a light ray passing through a glass block, starting from a torch that can be dragged
 * and rotated. A raycast from the torch finds the entry face and Snell's law bends the direction
 * there. GetRefractedRay then keeps raycasting from each new hit until a ray escapes, adding every
 * point to ls_points. Each redraw (WhenTorchMoves) clears the line, the angle markers and the
 * normals, traces the ray again, draws the polyline and moves the ray labels. UIManager events
 * turn the torch on or off and toggle the normals, while InputManager drag events move or rotate
 * the torch and trigger a redraw.
 */
using System.Collections.Generic;
using DG.Tweening;
using PelmeLix;
using TMPro;
using UnityEngine;

public class GARNOVO101010_RefractionThroughGlassSlab : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// These keys are shared with UIManager: the same strings name the tab, buttons and toggle made
    /// in CreateUI, and they are compared with the parameter name passed to OnParameterChange.
    /// </summary>
    private string str_refraction = "refraction";
    private string str_turnOnTorch = "turnOnTorch";
    private string str_turnOffTorch = "turnOffTorch";
    private string str_showNormals = "showNormals";


    [Header("World space buttons")]
    [SerializeField] private Vector3 vec_buttonOffset;

    [Header("Label objects")]
    [SerializeField] private Transform tr_labelObjectForIncidentRay;
    [SerializeField] private Transform tr_labelObjectForRefractedRay;
    [SerializeField] private Transform tr_labelObjectForEmergentRay;
    [SerializeField] private Transform tr_labelObjectForTIRRay;

    [Header("Torch")]
    [SerializeField] private Transform tr_torchDragObject;
    [SerializeField] private Transform tr_torchRotateObject;
    /// <summary>
    /// Per-axis bounds for the dragged torch position, passed to Utilities.Vector3Clamp in OnDrag.
    /// </summary>
    [SerializeField] private Vector3 vec_minPosOfTorch;
    [SerializeField] private Vector3 vec_maxPosOfTorch;
    /// <summary>
    /// Only the y components are read, as the lower and upper limits of the torch's yaw.
    /// </summary>
    [SerializeField] private Vector3 vec_minEulerOfTorch;
    [SerializeField] private Vector3 vec_maxEulerForTorch;
    
    [Header("Ray diagrams")]
    [SerializeField] private GameObject go_rayDiagram;
    [SerializeField] private LineRenderer lr_light;
    /// <summary>
    /// Start of the traced ray and always the first entry of ls_points.
    /// </summary>
    [SerializeField] private Transform tr_lightOrigin;
    /// <summary>
    /// Only colliders on these layers stop the ray. Each must have a first child (its normal
    /// object) whose own children 0 and 1 serve as the normal's two end points in the tracing code.
    /// </summary>
    [SerializeField] private LayerMask lm_hitLayer;
    [SerializeField] private float raycastMaxdistance;
    /// <summary>
    /// All face normals. They are hidden before each trace, and only the normals on faces that were
    /// hit are shown again, if the toggle is on.
    /// </summary>
    [SerializeField] private Transform[] tr_normals;

    [Header("Angles")] 
    [SerializeField] private LineRenderer[] lr_Angles;

    [Header("Configuration")]
    [SerializeField] private float refractiveIndexOfGlass;

    private ParameterData parameterData;
    /// <summary>
    /// Traced ray vertices: the origin, the entry point, every later hit inside the glass, then a
    /// point 50 units along the ray that escapes.
    /// </summary>
    private List<Vector3> ls_points = new List<Vector3>();
    private string str_torchDragObject;
    private string str_torchRotateObject;
    private Vector3 vec_screenPos, vec_worldPos, vec_prevRotatePos;
    /// <summary>
    /// Offsets between pointer and object taken at drag start, so the object keeps its grip point
    /// instead of snapping to the pointer.
    /// </summary>
    private Vector3 vec_dragOffseForTorchDragObject, vec_dragOffseForTorchRotateObject;
    /// <summary>
    /// Current torch yaw. It starts at -24 degrees and changes by 2 degrees per rotate-drag event;
    /// it is never read back from the transform.
    /// </summary>
    private Vector3 vec_euler = new Vector3(0, -24, 0);
    private Transform tr_currentNormal;
    private Vector3 vec_origin, vec_direction, normal;
    private Vector3 tempNormal, tempIncidentRay, tempDirection;
    private RaycastHit hit;
    private string[] str_faces = new[] { "Face1", "Face2", "Face3", "Face4", "Face5", "Face6" };
    private float criticalAngle;
    /// <summary>
    /// These hold the values from the most recent face hit, and the final angle markers read them
    /// after the trace ends.
    /// </summary>
    private float incidentAngle, refractionAngle;
    /// <summary>
    /// Signed rotation in degrees applied to a normal vector to get the next ray direction.
    /// </summary>
    private float rotateBy;
    /// <summary>
    /// Sideways push given to the two middle points of a 4-point angle marker, which bends it.
    /// </summary>
    private float offset=0.12f;
    private TextMeshPro[] tm_angles;
    /// <summary>
    /// isRefractionAngleDrawn makes sure only the first hit inside the glass gets a refraction
    /// marker.
    /// </summary>
    private bool isTorchOn, isShowNormals, isRefractionAngleDrawn;
    /// <summary>
    /// Next free index into both lr_Angles and tm_angles.
    /// </summary>
    private int numberOfAnglesUsed;

    #endregion Variables


    #region Unity Functions

    // Start is called before the first frame update
    void Start()
    {
        // The order matters. CreateUI must run before SetInitialParameters, which reads
        // parameterData, and events are subscribed last so no handler runs before setup is done.
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }
    
    private void OnDestroy()
    {
        // Removes the handlers added in Start, so a destroyed instance receives no further
        // callbacks.
        UnsubscribeEvents();
    }
    #endregion Unity Functions

    #region Init Functions

    private void GetReferences()
    {
        int lineRendererLength = lr_Angles.Length;

        tm_angles = new TextMeshPro[lineRendererLength];
        for (int i = 0; i < lineRendererLength; i++)
        {
            // Reads each marker's value text from its first child.
            tm_angles[i] = lr_Angles[i].transform.GetChild(0).GetComponent<TextMeshPro>();
        }
    }
    
    private void CreateUI()
    {
        UIManager.AddTab(str_refraction);
        // Both torch buttons use the torch as anchor with the same offset. Only one is enabled at
        // a time; OnTurnOnTorch and OnTurnOffTorch swap them.
        UIManager.AddWorldSpaceButton(str_refraction,str_turnOnTorch,tr_torchDragObject,vec_buttonOffset);
        UIManager.AddWorldSpaceButton(str_refraction,str_turnOffTorch,tr_torchDragObject,vec_buttonOffset);
        UIManager.AddToggle(str_refraction,str_showNormals,false);
        parameterData = UIManager.GetParameterData();
    }
    
    private void SetInitialParameters()
    {
        str_torchDragObject = tr_torchDragObject.name;
        str_torchRotateObject = tr_torchRotateObject.name;
        go_rayDiagram.SetActive(false);
        criticalAngle = GetCriticalAngle();
        // The normals can only be toggled while the torch is on.
        parameterData.toggle[str_showNormals].interactable = false;
        DisableButton(str_turnOffTorch);
        ShowOrHideNormals(false);
        // With the torch off and no points traced, this only hides every label.
        UpdateLabelObjects();
    }
    
    private float GetCriticalAngle()
    {
        // Critical angle from glass to air, from sin c = 1/n. For n = 1.5, Asin(0.667) gives about
        // 41.8 degrees; an n below 1 makes Asin return NaN.
        return Mathf.Asin(1/refractiveIndexOfGlass) * Mathf.Rad2Deg;
    }

    private void ShowOrHideNormals(bool _setActive)
    {
        int _normalLength = tr_normals.Length;
        
        for (int i = 0; i < _normalLength; i++)
        {
            tr_normals[i].gameObject.SetActive(_setActive);
        }
    }
    
    #endregion Init Functions
    
    #region Actions

    private void SubscribeEvents()
    {
        UIManager.OnParametersChange += OnParameterChange;
        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnParametersChange -= OnParameterChange;
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
    }
    
    private void OnParameterChange(string _parameter)
    {
        if (_parameter == str_showNormals)
        {
            // The toggle state is cached before redrawing, because tracing reads isShowNormals to
            // decide which normals and markers to show.
            isShowNormals = parameterData.toggle[str_showNormals].isOn;
            OnShowNormalsToggle();
        } 
        else if (_parameter == str_turnOnTorch)
        {
            OnTurnOnTorch();
        }
        else if (_parameter == str_turnOffTorch)
        {
            OnTurnOffTorch();
        }
    }

    private void OnTurnOnTorch()
    {
        isTorchOn = true;
        DisableButton(str_turnOnTorch);
        EnableButton(str_turnOffTorch);
        parameterData.toggle[str_showNormals].interactable = true;
        go_rayDiagram.SetActive(true);
        // Traces at once so the ray appears without waiting for a drag.
        WhenTorchMoves();
        UIManager.ShowTip(1);
        // Calls ShowTip by its name after 2 seconds, so renaming that method stops the second tip
        // without any error.
        Invoke("ShowTip",2);
    }

    private void ShowTip()
    {
        UIManager.ShowTip(2);
    }
    
    private void OnTurnOffTorch()
    {
        // Cancels a pending second tip if the torch is turned off within 2 seconds.
        CancelInvoke();
        isTorchOn = false;
        DisableButton(str_turnOffTorch);
        EnableButton(str_turnOnTorch);
        parameterData.toggle[str_showNormals].interactable = false;
        go_rayDiagram.SetActive(false);
        ShowOrHideNormals(false);
        // Empties ls_points, so UpdateLabelObjects sees fewer than 3 points and leaves every label
        // hidden.
        ClearRays();
        UpdateLabelObjects();
    }
    
    private void OnShowNormalsToggle()
    {
        // Redraws instead of only toggling visibility, because the visibility of markers and
        // normals is set during tracing.
        WhenTorchMoves();
    }
    
    private void OnDragStart(PointerData _pointerData)
    {
        // Drags that start on nothing are ignored. Objects are matched by name, so the two torch
        // objects are recognised only through their names.
        if (_pointerData.pressingObject == null) return;
        
        if (_pointerData.pressingObject.name == str_torchDragObject)
        {
            vec_screenPos = _pointerData.screenPosition;
            // Projects the object to the screen to borrow its depth, so the pointer maps back to a
            // world point at the same camera distance as the object.
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchDragObject.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffseForTorchDragObject = tr_torchDragObject.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
        }
        else if (_pointerData.pressingObject.name == str_torchRotateObject)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchRotateObject.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_dragOffseForTorchRotateObject = tr_torchRotateObject.position - CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_prevRotatePos = vec_dragOffseForTorchRotateObject;
        } 
    }
    
    private void OnDrag(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) return;
        
        if (_pointerData.pressingObject.name == str_torchDragObject)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchDragObject.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffseForTorchDragObject + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);
            vec_worldPos = Utilities.Vector3Clamp(vec_worldPos,vec_minPosOfTorch,vec_maxPosOfTorch);
            tr_torchDragObject.position = vec_worldPos;
            WhenTorchMoves();
        } 
        else if (_pointerData.pressingObject.name == str_torchRotateObject)
        {
            vec_screenPos = _pointerData.screenPosition;
            vec_worldPos = CameraManager.mainCamera.WorldToScreenPoint(tr_torchRotateObject.position);
            vec_screenPos.z = vec_worldPos.z;
            vec_worldPos = vec_dragOffseForTorchRotateObject + CameraManager.mainCamera.ScreenToWorldPoint(vec_screenPos);

            // The sign depends only on whether world z rose or fell since the last event, and only
            // when x also changed. If x or z is unchanged, sign stays 0 and the torch does not
            // turn.
            int sign = 0;
            if (vec_worldPos.z > vec_prevRotatePos.z && vec_worldPos.x > vec_prevRotatePos.x)
            {
                sign = -1;
            }
            else if (vec_worldPos.z < vec_prevRotatePos.z && vec_worldPos.x > vec_prevRotatePos.x)
            {
                sign = 1;
            }
            else if (vec_worldPos.z > vec_prevRotatePos.z && vec_worldPos.x < vec_prevRotatePos.x)
            {
                sign = -1;
            }
            else if (vec_worldPos.z < vec_prevRotatePos.z && vec_worldPos.x < vec_prevRotatePos.x)
            {
                sign = 1;
            }

            float speed = 2;
            // Steps the yaw by 2 degrees per drag event, whatever the drag distance, then clamps
            // it. For example, -24 with sign 1 becomes -26, and with sign -1 it becomes -22.
            vec_euler -= new Vector3(0, sign * speed * 1, 0);
            vec_euler.y = Mathf.Clamp(vec_euler.y,vec_minEulerOfTorch.y,vec_maxEulerForTorch.y);
            // The rotation is applied to the drag object, whose right axis sets the ray direction
            // in GetIncidentRay.
            tr_torchDragObject.localEulerAngles = vec_euler;
            // Kept so the next drag event compares against this position.
            vec_prevRotatePos = vec_worldPos;
            WhenTorchMoves();
        }
    }
    
    #endregion Actions

    #region Trace ray & Draw

    private void WhenTorchMoves()
    {
        // Clearing comes first because tracing appends to ls_points and claims markers starting
        // from index 0.
        ClearRays();
        GetIncidentRay();
        DrawRays();
        UpdateLabelObjects();
    }

    /// <summary>
    /// Clears all the drawn rays.
    /// </summary>
    private void ClearRays()
    {
        ShowOrHideNormals(false);
        ls_points.Clear();
        lr_light.positionCount = 0;
        isRefractionAngleDrawn = false;
        numberOfAnglesUsed = 0;
        int lineRendererLength = lr_Angles.Length;
        for (int i = 0; i < lineRendererLength; i++)
        {
            lr_Angles[i].gameObject.SetActive(false);
            lr_Angles[i].positionCount = 0;
        }
    }
    
    /// <summary>
    /// Gets the incident ray path.
    /// </summary>
    private void GetIncidentRay()
    {
        // ls_points is empty at this point, so the origin is index 0 and the entry hit becomes
        // index 1.
        ls_points.Add(tr_lightOrigin.position);
        vec_direction = tr_torchDragObject.right;
        if (Physics.Raycast(ls_points[0], vec_direction, out hit, raycastMaxdistance, lm_hitLayer))
        {
            // The hit face's first child is its normal object. It is moved to the hit point so
            // that angles are measured about that point.
            tr_currentNormal = hit.transform.GetChild(0);
            ls_points.Add(hit.point);
            tr_currentNormal.position = hit.point;
            tr_currentNormal.gameObject.SetActive(isShowNormals);
            // Angle at the entry point between the reversed incident ray and the direction towards
            // normal child 0.
            incidentAngle = GetAngle(ls_points[1], ls_points[0], tr_currentNormal.GetChild(0).position);
            // From air (n = 1) into glass. For example, 30 degrees incident with n = 1.5 gives
            // Asin(0.333), about 19.5 degrees.
            refractionAngle = GetRefractionAngle(incidentAngle, 1, refractiveIndexOfGlass);
            rotateBy = refractionAngle;
            // Unnormalised vector from the hit point towards child 1. The refracted direction is
            // this vector turned by rotateBy about the torch's up axis.
            normal = tr_currentNormal.GetChild(1).position - ls_points[1];
            tempNormal = (ls_points[1] - tr_currentNormal.GetChild(0).position).normalized;
            tempIncidentRay = (ls_points[1] - ls_points[0]).normalized;
            // Side test: tempNormal turned by the incident angle in the positive sense is compared
            // with the incident direction. A dot product of about 1 keeps the positive rotation
            // for the new direction, and anything else flips its sign.
            tempDirection = Quaternion.AngleAxis(incidentAngle, tr_torchDragObject.up) * tempNormal;
            if (Mathf.Approximately(Vector3.Dot(tempIncidentRay, tempDirection), 1))
            {
                rotateBy *= 1;
            }
            else
            {
                rotateBy *= -1;
            }
            vec_direction = Quaternion.AngleAxis(rotateBy, tr_torchDragObject.up) * normal;
            DrawIncidentAngle();
            GetRefractedRay();
        }
        else
        {
            // If no block is hit, the ray is drawn 50 units straight ahead, and no angles, normals
            // or refraction are shown.
            ls_points.Add(ls_points[0] + vec_direction * 50);
        }
    }

    /// <summary>
    /// Gets the angle between point0 and point2 w.r.t. point1
    /// </summary>
    private float GetAngle(Vector3 _point0, Vector3 _point1, Vector3 _point2)
    {
        // The vertex is _point0: this is the angle between the directions from _point1 to _point0
        // and from _point2 to _point0, always between 0 and 180 degrees.
        return Vector3.Angle((_point0 - _point1), (_point0 - _point2));
    }
    
    /// <summary>
    /// Gets the refraction angle from snells law.
    /// </summary>
    private float GetRefractionAngle(float _incidentAngle,float _incidentMediumIndex,float _refractedMediumIndex)
    {
        _incidentAngle *= Mathf.Deg2Rad;

        // Snell's law: sin r = sin i * n1 / n2. When the right-hand side is above 1, Asin returns
        // NaN; the glass-to-air caller avoids this by calling only at or below the critical angle.
        float r = Mathf.Asin(Mathf.Sin(_incidentAngle) * _incidentMediumIndex / _refractedMediumIndex);
        r *= Mathf.Rad2Deg;
        return r;
    }
    
    /// <summary>
    /// Draws the incident angle
    /// </summary>
    private void DrawIncidentAngle()
    {
        lr_Angles[numberOfAnglesUsed].gameObject.SetActive(isShowNormals);
        // The marker starts a third of the way from the entry point back towards the origin and
        // ends three quarters of the way towards normal child 0. q and r split it into thirds and
        // are pushed sideways so the marker bends.
        Vector3 p = Vector3.Lerp(ls_points[ls_points.Count - 1],ls_points[ls_points.Count - 2],0.33f);
        Vector3 s = Vector3.Lerp(ls_points[ls_points.Count - 1],tr_currentNormal.GetChild(0).position,0.75f);
        Vector3 q = Vector3.Lerp(p,s,0.33f);
        Vector3 r = Vector3.Lerp(p,s,0.66f);
        Vector3 l = (s - p);
        // Horizontal vector perpendicular to the marker. It is flipped when p lies beyond s in z,
        // which chooses the side the bend goes to.
        Vector3 c = Vector3.Cross(l,Vector3.up);
        if (p.z>s.z)
        {
            c = -c;
        }
        q += c * offset;
        r += c * offset;
        lr_Angles[numberOfAnglesUsed].positionCount = 4;
        lr_Angles[numberOfAnglesUsed].SetPosition(0,p);
        lr_Angles[numberOfAnglesUsed].SetPosition(1,q);
        lr_Angles[numberOfAnglesUsed].SetPosition(2,r);
        lr_Angles[numberOfAnglesUsed].SetPosition(3,s);
        // The label sits midway between a point 60 percent back along the ray and normal child 0
        // itself.
        p = Vector3.Lerp(ls_points[ls_points.Count - 1],ls_points[ls_points.Count - 2],0.6f);
        s = Vector3.Lerp(ls_points[ls_points.Count - 1],tr_currentNormal.GetChild(0).position,1f);
        tm_angles[numberOfAnglesUsed].transform.position = Vector3.Lerp(p,s,0.5f);
        // The format "00" rounds to whole degrees with at least two digits, so 7.6 becomes "08".
        tm_angles[numberOfAnglesUsed].text = incidentAngle.ToString("00") + "°";
        
        numberOfAnglesUsed += 1;
    }
    
    /// <summary>
    /// Traces every hit of the ray and adds it to the ray diagram points
    /// </summary>
    private void GetRefractedRay()
    {
        // Recurses from the latest hit. Each face hit adds a point and a new direction, and the
        // trace ends only when a raycast finds nothing.
        if (Physics.Raycast(ls_points[ls_points.Count - 1],vec_direction, out hit, raycastMaxdistance, lm_hitLayer))
        {
            ls_points.Add(hit.point);

            // This must run before tr_currentNormal is reassigned below: at this moment the last
            // two points are the entry point and this hit, and tr_currentNormal still belongs to
            // the entry face.
            if (!isRefractionAngleDrawn)
            {
                isRefractionAngleDrawn = true;
                DrawRefractionAgle();
            }
            
            tr_currentNormal = hit.transform.GetChild(0);
            tr_currentNormal.position = hit.point;
            tr_currentNormal.gameObject.SetActive(isShowNormals);
            // Inside the glass the angle is measured against normal child 1, the opposite end from
            // the entry case.
            incidentAngle = GetAngle(ls_points[ls_points.Count - 1], ls_points[ls_points.Count - 2],
                tr_currentNormal.GetChild(1).position);
            
            // At or below the critical angle the ray leaves the glass, going from glass to air;
            // for example, 30 degrees with n = 1.5 gives Asin(0.75), about 48.6 degrees. Above it,
            // turning the child-0 vector by 180 minus the incident angle sends the ray back into
            // the glass at an equal angle.
            if (incidentAngle <= criticalAngle)
            {
                refractionAngle = GetRefractionAngle(incidentAngle, refractiveIndexOfGlass, 1);
                rotateBy = refractionAngle;
            }
            else
            {
                refractionAngle = incidentAngle;
                rotateBy = 180 - incidentAngle;
            }
            
            normal = tr_currentNormal.GetChild(0).position - ls_points[ls_points.Count - 1];
            tempNormal = (ls_points[ls_points.Count - 1] - tr_currentNormal.GetChild(1).position).normalized;
            tempIncidentRay = (ls_points[ls_points.Count - 1] - ls_points[ls_points.Count - 2]).normalized;
            tempDirection = Quaternion.AngleAxis(incidentAngle, tr_torchDragObject.up) * tempNormal;
            if (Mathf.Approximately(Vector3.Dot(tempIncidentRay, tempDirection), 1))
            {
                rotateBy *= 1;
            }
            else
            {
                rotateBy *= -1;
            }
            vec_direction = Quaternion.AngleAxis(rotateBy, tr_torchDragObject.up) * normal;
            GetRefractedRay();
        }
        else
        {
            // The escaping ray is extended 50 units. Only now are the last two markers drawn,
            // using the incident and refraction angles left over from the final face hit.
            ls_points.Add(ls_points[ls_points.Count - 1] + vec_direction * 50);
            DrawSecondIncidentAngle();
            DrawEmergentAngle();
        }
    }
    
    
    /// <summary>
    /// Draws the refraction angle.
    /// </summary>
    private void DrawRefractionAgle()
    {
        lr_Angles[numberOfAnglesUsed].gameObject.SetActive(isShowNormals);
        Vector3 p = Vector3.Lerp(ls_points[ls_points.Count - 2],ls_points[ls_points.Count - 1],0.3f);
        Vector3 s = Vector3.Lerp(ls_points[ls_points.Count - 2],tr_currentNormal.GetChild(1).position,0.75f);
        Vector3 q = Vector3.Lerp(p,s,0.33f);
        Vector3 r = Vector3.Lerp(p,s,0.66f);
        Vector3 l = (s - p);
        Vector3 c = Vector3.Cross(l,Vector3.up);
        if (p.z<s.z)
        {
            c = -c;
        }
        q += c * offset;
        r += c * offset;
        // Only the two end points are used for this marker, so q and r do not affect it.
        lr_Angles[numberOfAnglesUsed].positionCount = 2;
        lr_Angles[numberOfAnglesUsed].SetPosition(0,p);
        lr_Angles[numberOfAnglesUsed].SetPosition(1,s);
        // The label is placed past s by the marker's own length and nudged 0.05 along x.
        tm_angles[numberOfAnglesUsed].transform.position = s + 1 * (s - p) + new Vector3(0.05f,0,0);
        tm_angles[numberOfAnglesUsed].text = refractionAngle.ToString("00") + "°";
        
        numberOfAnglesUsed += 1;

    }
    
    /// <summary>
    /// Draws the second incident angle inside the glass
    /// </summary>
    private void DrawSecondIncidentAngle()
    {
        lr_Angles[numberOfAnglesUsed].gameObject.SetActive(isShowNormals);
        // Points Count-2 and Count-3 are the final face hit and the point before it. The marker
        // therefore spans the ray that arrives at the exit face and that face's normal.
        Vector3 p = Vector3.Lerp(ls_points[ls_points.Count - 2],ls_points[ls_points.Count - 3],0.3f);
        Vector3 s = Vector3.Lerp(ls_points[ls_points.Count - 2],tr_currentNormal.GetChild(1).position,0.75f);
        Vector3 q = Vector3.Lerp(p,s,0.33f);
        Vector3 r = Vector3.Lerp(p,s,0.66f);
        Vector3 l = (s - p);
        Vector3 c = Vector3.Cross(l,Vector3.up);
        if (p.z>s.z)
        {
            c = -c;
        }
        q += c * offset;
        r += c * offset;
        lr_Angles[numberOfAnglesUsed].positionCount = 2;
        lr_Angles[numberOfAnglesUsed].SetPosition(0,p);
        lr_Angles[numberOfAnglesUsed].SetPosition(1,s);
        tm_angles[numberOfAnglesUsed].transform.position = s + 1 * (s - p) - new Vector3(0.05f,0,0);
        // Shows the incident angle at the final face hit, the face the ray escapes through.
        tm_angles[numberOfAnglesUsed].text = incidentAngle.ToString("00") + "°";
        
        numberOfAnglesUsed += 1;
    }
    
    /// <summary>
    /// Draws the second emergent angle after coming out of the glass.
    /// </summary>
    private void DrawEmergentAngle()
    {
        lr_Angles[numberOfAnglesUsed].gameObject.SetActive(isShowNormals);
        // Starts only 1.5 percent of the way along the outgoing segment, so the marker stays close
        // to the exit point.
        Vector3 p = Vector3.Lerp(ls_points[ls_points.Count - 2],ls_points[ls_points.Count - 1],0.015f);
        Vector3 s = Vector3.Lerp(ls_points[ls_points.Count - 2],tr_currentNormal.GetChild(0).position,0.75f);
        Vector3 q = Vector3.Lerp(p,s,0.33f);
        Vector3 r = Vector3.Lerp(p,s,0.66f);
        Vector3 l = (s - p);
        Vector3 c = Vector3.Cross(l,Vector3.up);
        if (p.z<s.z)
        {
            c = -c;
        }

        q += c * offset;
        r += c * offset;
        lr_Angles[numberOfAnglesUsed].positionCount = 4;
        lr_Angles[numberOfAnglesUsed].SetPosition(0,p);
        lr_Angles[numberOfAnglesUsed].SetPosition(1,q);
        lr_Angles[numberOfAnglesUsed].SetPosition(2,r);
        lr_Angles[numberOfAnglesUsed].SetPosition(3,s);
        p = Vector3.Lerp(ls_points[ls_points.Count - 2],ls_points[ls_points.Count - 1],0.03f);
        s = Vector3.Lerp(ls_points[ls_points.Count - 2],tr_currentNormal.GetChild(0).position,1f);
        tm_angles[numberOfAnglesUsed].transform.position = Vector3.Lerp(p,s,0.5f);
        // When the ray escapes, this is the glass-to-air refraction angle computed at the exit
        // face.
        tm_angles[numberOfAnglesUsed].text = refractionAngle.ToString("00") + "°";
        
        numberOfAnglesUsed += 1;
    }
    
    /// <summary>
    /// Draws the light ray after getting all the hit points.
    /// </summary>
    private void DrawRays()
    {
        // positionCount is set first so the line renderer takes every traced point.
        lr_light.positionCount = ls_points.Count;
        lr_light.SetPositions(ls_points.ToArray());
    }

    #endregion Trace ray & Draw
    
    #region Miscellaneous Functions

    private void UpdateLabelObjects()
    {
        DisableAllLabelObjects();
        // Any hit on the block yields at least 3 points, so fewer means the ray missed or the
        // torch is off, and no label is shown.
        if (ls_points.Count < 3 || !isTorchOn) return;
        if (ls_points.Count > 1)
        {
            tr_labelObjectForIncidentRay.position = Vector3.Lerp(ls_points[0], ls_points[1], 0.5f);
            tr_labelObjectForIncidentRay.gameObject.SetActive(true);
        }
        if (ls_points.Count > 2)
        {
            tr_labelObjectForRefractedRay.position = Vector3.Lerp(ls_points[1], ls_points[2], 0.5f);
            tr_labelObjectForRefractedRay.gameObject.SetActive(true);
        }
        // More than 4 points means at least one internal reflection; the segment after the first
        // hit inside the glass gets the TIR label.
        if (ls_points.Count > 4)
        {
            tr_labelObjectForTIRRay.position = Vector3.Lerp(ls_points[2], ls_points[3], 0.5f);
            tr_labelObjectForTIRRay.gameObject.SetActive(true);
        }
        // The emergent label goes a quarter of the way along the final, escaping segment.
        tr_labelObjectForEmergentRay.position = Vector3.Lerp(ls_points[ls_points.Count - 2], ls_points[ls_points.Count - 1],0.25f);
        tr_labelObjectForEmergentRay.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Disables all label objects.
    /// </summary>
    private void DisableAllLabelObjects()
    {
        tr_labelObjectForIncidentRay.gameObject.SetActive(false);
        tr_labelObjectForRefractedRay.gameObject.SetActive(false);
        tr_labelObjectForTIRRay.gameObject.SetActive(false);
        tr_labelObjectForEmergentRay.gameObject.SetActive(false);
    }

    private void DisableButton(string _buttonKey)
    {
        // The key must match a button registered in CreateUI.
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
    
    private void EnableButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }
    #endregion Miscellaneous Functions
}
