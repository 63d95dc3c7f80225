/*
 * Simulates one coloured light ray passing through a glass prism and draws its path with line
 * renderers. Each frame, Update hides the face normals. If the torch is on,
 * PerfromPrismActionOnLight raycasts from the torch against three face colliders identified by
 * name. At each face it bends the ray with Snell's law, or reflects it inside the glass past the
 * critical angle, and writes up to five points into lr_light. When the ray enters at Collider0 and
 * leaves at Collider1, ShowDeviationAngle extends the exit ray backwards to meet the unbent
 * incident ray, then draws and labels the angle between them. Static events from the prism
 * controller switch the torch, the normals and the light choice, and the light choice also sets
 * the refractive index used by all the angle maths.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using PelmeLix;

public class GARNOVO101105_Light : MonoBehaviour
{
    [Header("3D elements")]
    [SerializeField] private Transform tr_torchDragObject;
    /// <summary>
    /// Holds one normal marker per prism face as children 0, 1 and 2. Each marker has two children
    /// that mark points along that face's normal line.
    /// </summary>
    [SerializeField] private Transform tr_normals = default;
    [SerializeField] private LayerMask lm_hitLayer = default;
    [Header("Line renderer")]
    public float startWidth;
    public float endWidth;
    [Header("Angle")]
    [SerializeField] private Transform tr_angleSetup = default;

    private GARNOVO101105_MonochromaticLightThroughPrism scr_prism;
    private Transform tr_lightOrigin;
    private Transform tr_normalZero;
    private Transform tr_normalOne;
    private Transform tr_normalTwo;
    private LineRenderer lr_light;
    /// <summary>
    /// Reused by every raycast in turn, so after each cast it describes only the latest hit.
    /// </summary>
    private RaycastHit hit;
    /// <summary>
    /// OnLightChange indexes this with ids 0 to 6, the same range it maps onto the refractive
    /// index.
    /// </summary>
    private Color32[] col_lights = new Color32[] {
        new Color32(238, 130, 238, 255),
        new Color32(75, 0, 130, 255),
        new Color32(0, 0, 255, 255),
        new Color32(0, 255, 0, 255),
        new Color32(255, 255, 0, 255),
        new Color32(255, 165, 0, 255),
        new Color32(255, 0, 0, 255)
    };
    //Angle
    private LineRenderer lr_undeviatedLight;
    private LineRenderer lr_backTracedLight;
    private LineRenderer lr_deviationAngle;
    private TextMesh tm_deviationAngle;
    private string str_angleOfDeviation;
    //Internal
    private bool isTorchOn;
    /// <summary>
    /// Recomputed on every traced frame, because OnLightChange can change the refractive index at
    /// any time.
    /// </summary>
    private float criticalAngle;
    private float lengthOfLR;
    private bool isShowNormals;
    /// <summary>
    /// True only for the path Collider0 then Collider1 with no later Collider2 hit. That path
    /// guarantees lr_light holds positions 2 and 3, which ShowDeviationAngle reads.
    /// </summary>
    private bool isSuitableForShowingDeviationAngle;
    /// <summary>
    /// Sideways bulge factor for the arc's middle points. It multiplies an unnormalised cross
    /// product, so the bulge grows with the arc's chord length.
    /// </summary>
    private float offset = 0.12f;
    /// <summary>
    /// Starts at the value for light id 0. OnLightChange replaces it with a value between 1.532 and
    /// 1.513.
    /// </summary>
    private float refractiveIndexOfGlass = 1.532f;
    /// <summary>
    /// When true, each normal marker is moved onto its face's hit point before its child points are
    /// read for the angle maths.
    /// </summary>
    private bool changePositionOfNormals = true;

    /// <summary>
    /// Order matters: lr_light and tr_lightOrigin must be fetched before the initial parameters use
    /// them, and the handlers that use them are attached only after that.
    /// </summary>
    private void Start()
    {
        GetReferences();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void GetReferences()
    {
        // Looked up by exact object name. If no object has that name, GetComponent is called on
        // null and throws.
        scr_prism = GameObject.Find("GARNOVO101105_MonochromaticLightThroughPrism").GetComponent<GARNOVO101105_MonochromaticLightThroughPrism>();

        // These child indices are fixed, so reordering children in the hierarchy changes which
        // objects are used.
        tr_lightOrigin = tr_torchDragObject.GetChild(3);
        lr_undeviatedLight = tr_angleSetup.GetChild(0).GetComponent<LineRenderer>();
        lr_backTracedLight = tr_angleSetup.GetChild(1).GetComponent<LineRenderer>();
        lr_deviationAngle = tr_angleSetup.GetChild(2).GetComponent<LineRenderer>();
        tm_deviationAngle = tr_angleSetup.GetChild(3).GetComponent<TextMesh>();
        tr_normalZero = tr_normals.GetChild(0);
        tr_normalOne = tr_normals.GetChild(1);
        tr_normalTwo = tr_normals.GetChild(2);
        lr_light = GetComponent<LineRenderer>();
    }

    private void SetInitialParameters()
    {
        // A single point at the torch draws nothing until the torch is switched on and Update
        // traces the ray.
        lr_light.positionCount = 1;
        lr_light.SetPosition(0, tr_lightOrigin.position);

        criticalAngle = GetCriticalAngle();

        // Loads the label word now, so ShowDeviationAngle has it before any language-change event
        // arrives.
        OnLoadLanguage();
    }

    private void OnLoadLanguage()
    {
        str_angleOfDeviation = LanguageManager.GetWord("angleOfDeviation", SceneManager.GetActiveScene().name);
    }

    private void SubscribeEvents()
    {
        // These events are static, so each subscription must be removed in OnDestroy. Otherwise
        // the handlers keep being called after this object is destroyed.
        LanguageManager.OnLoadLanguage += OnLoadLanguage;
        GARNOVO101105_MonochromaticLightThroughPrism.OnLight += OnLightToggleChange;
        GARNOVO101105_MonochromaticLightThroughPrism.OnShowNormals += OnShowNormalsToggle;
        GARNOVO101105_MonochromaticLightThroughPrism.OnLightChange += OnLightChange;
    }

    private void OnDestroy()
    {
        UnsubscrieEvents();
    }

    private void UnsubscrieEvents()
    {
        LanguageManager.OnLoadLanguage -= OnLoadLanguage;
        GARNOVO101105_MonochromaticLightThroughPrism.OnLight -= OnLightToggleChange;
        GARNOVO101105_MonochromaticLightThroughPrism.OnShowNormals -= OnShowNormalsToggle;
        GARNOVO101105_MonochromaticLightThroughPrism.OnLightChange -= OnLightChange;
    }

    private void Update()
    {
        // All normals are hidden first, and the trace re-enables only the ones for faces it hits
        // this frame, so markers from earlier frames do not linger.
        DisableAllNormals();
        isSuitableForShowingDeviationAngle = false;
        if (isTorchOn)
        {
            PerfromPrismActionOnLight();
        }
        // Runs every frame, even with the torch off.
        AfterDrawing();

        // The flag was just set by this frame's trace, so the angle visuals always match the
        // current path.
        if (isSuitableForShowingDeviationAngle)
        {
            DrawUndeviatedRay();
            ShowDeviationAngle();
        }
        else
        {
            ClearRay(lr_undeviatedLight);
            ClearRay(lr_backTracedLight);
            ClearRay(lr_deviationAngle);
            tm_deviationAngle.gameObject.SetActive(false);
        }
    }

    private void AfterDrawing()
    {
        scr_prism.UpdateLabelObjects();
    }

    private void DisableAllNormals()
    {
        tr_normalZero.gameObject.SetActive(false);
        tr_normalOne.gameObject.SetActive(false);
        tr_normalTwo.gameObject.SetActive(false);
    }

    private void PerfromPrismActionOnLight()
    {
        isSuitableForShowingDeviationAngle = false;
        criticalAngle = GetCriticalAngle();
        // set position as original light
        lr_light.positionCount = 2;
        lr_light.SetPosition(0, tr_lightOrigin.position);
        lr_light.startWidth = startWidth;
        lr_light.endWidth = startWidth;

        // cast the original light
        Vector3 _direction = tr_torchDragObject.up;
        Vector3 _origin = tr_lightOrigin.position;

        // Any collider can stop this cast; only the collider names below decide how the ray
        // continues.
        if (Physics.Raycast(_origin, _direction, out hit))
        {
            // The ray must enter through Collider0; any other hit falls through to the
            // straight-line branch.
            if (hit.collider.name == "Collider0")
            {
                lr_light.positionCount = 2;
                lr_light.SetPosition(1, hit.point);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;
                tr_normalZero.gameObject.SetActive(isShowNormals);

                if (changePositionOfNormals)
                {
                    tr_normalZero.position = hit.point;
                }

                // check refraction from original light
                float _bearingAngle = GetAngle(hit.point, tr_normalZero.GetChild(0).position, _origin);
                // Snell's law from air (1) into glass. Example: 45° at n = 1.532 gives asin(0.7071
                // / 1.532) ≈ 27.5°.
                float _angleOfRefraction = GetRefractionAngle(_bearingAngle, 1, refractiveIndexOfGlass);
                float _verticalAngle = _angleOfRefraction;
                // Base direction for the refracted ray: from the hit point toward normal child 1.
                // The refraction angle is rotated away from this direction.
                _direction = tr_normalZero.GetChild(1).position - hit.point;
                Vector3 _verticalAxis = (hit.point - tr_normalZero.GetChild(0).position).normalized;
                Vector3 _incidentRayDirection = (hit.point - _origin).normalized;
                // Side test: rotate the normal axis by +incidence about the torch's forward axis.
                // If the result lines up with the incoming ray (dot ≈ 1), the refraction angle
                // keeps its sign; otherwise it is negated, so the bent ray lands on the correct
                // side of the normal.
                Vector3 _cross = Quaternion.AngleAxis(_bearingAngle, tr_torchDragObject.forward) * _verticalAxis;
                if (Mathf.Approximately(Vector3.Dot(_incidentRayDirection, _cross), 1))
                { // clockwise
                    _verticalAngle *= 1;
                }
                else
                { // counterclockwise
                    _verticalAngle *= -1;
                }
                _direction = Quaternion.AngleAxis(_verticalAngle, tr_torchDragObject.forward) * _direction;


                // Moves the next cast's start a small step along the new direction, so it does not
                // begin exactly on the face just hit. The step is 0.01 of _direction's length,
                // because _direction is not normalised.
                _origin = hit.point + _direction * 0.01f;
                // If this cast misses or hits another name, lr_light stays at two points and shows
                // only the incident segment.
                if (Physics.Raycast(_origin, _direction, out hit))
                {
                    // The in-at-Collider0, out-at-Collider1 route, the only one that turns on the
                    // deviation display.
                    if (hit.collider.name == "Collider1")
                    {
                        isSuitableForShowingDeviationAngle = true;
                        lr_light.positionCount = 3;
                        lr_light.SetPosition(2, hit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                        tr_normalOne.gameObject.SetActive(isShowNormals);

                        if (changePositionOfNormals)
                        {
                            tr_normalOne.position = hit.point;
                        }

                        //check refraction
                        _bearingAngle = 60 - _angleOfRefraction;
                        // At or under the critical angle the ray leaves the glass; this guard also
                        // keeps the asin argument within 1. Example: 32.5° < 40.75° at n = 1.532,
                        // so the ray exits at asin(sin 32.5° × 1.532) ≈ 55.4°, for a deviation of
                        // 45 + 55.4 − 60 ≈ 40.4°.
                        if (_bearingAngle <= criticalAngle)
                        {
                            _angleOfRefraction = GetRefractionAngle(_bearingAngle, refractiveIndexOfGlass, 1);
                            _verticalAngle = _angleOfRefraction;
                        }
                        else
                        {
                            // Internal reflection: rotating the outward normal direction by 180 −
                            // incidence turns the ray back into the glass. The incidence is stored
                            // so the next face can again use 60 minus it.
                            _angleOfRefraction = _bearingAngle;
                            _verticalAngle = (180 - _bearingAngle);
                        }
                        // For normals one and two, child 1 gives the axis and child 0 the outward
                        // direction, the reverse of normal zero's child roles.
                        _verticalAxis = (hit.point - tr_normalOne.GetChild(1).position).normalized;
                        _incidentRayDirection = (hit.point - _origin).normalized;
                        _cross = Quaternion.AngleAxis(_bearingAngle, tr_torchDragObject.forward) * _verticalAxis;
                        if (Mathf.Approximately(Vector3.Dot(_incidentRayDirection, _cross), 1))
                        { // clockwise
                            _verticalAngle *= 1;
                        }
                        else
                        { // counterclockwise
                            _verticalAngle *= -1;
                        }

                        _direction = tr_normalOne.GetChild(0).position - hit.point;
                        _direction = Quaternion.AngleAxis(_verticalAngle, tr_torchDragObject.forward) * _direction;
                        lr_light.positionCount = 4;
                        // Provisional exit ray: 100 × _direction past the hit point, tapered to
                        // endWidth. It is overwritten if the next cast hits Collider2.
                        lr_light.SetPosition(3, hit.point + _direction * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = endWidth;

                        _origin = hit.point + _direction * 0.01f;
                        // Only a Collider2 hit changes the drawing here; a miss leaves the
                        // provisional exit ray in place.
                        if (Physics.Raycast(_origin, _direction, out hit))
                        {
                            if (hit.collider.name == "Collider2")
                            {
                                // Reaching a third face means the ray was reflected inside the
                                // glass, so the deviation angle is not shown.
                                isSuitableForShowingDeviationAngle = false;
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, hit.point);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;
                                tr_normalTwo.gameObject.SetActive(isShowNormals);

                                if (changePositionOfNormals)
                                {
                                    tr_normalTwo.position = hit.point;
                                }

                                //check refraction
                                _bearingAngle = 60 - _angleOfRefraction;
                                if (_bearingAngle <= criticalAngle)
                                {
                                    _angleOfRefraction = GetRefractionAngle(_bearingAngle, refractiveIndexOfGlass, 1);
                                    _verticalAngle = _angleOfRefraction;
                                }
                                else
                                {
                                    _angleOfRefraction = _bearingAngle;
                                    _verticalAngle = (180 - _bearingAngle);
                                }
                                _verticalAxis = (hit.point - tr_normalTwo.GetChild(1).position).normalized;
                                _incidentRayDirection = (hit.point - _origin).normalized;
                                _cross = Quaternion.AngleAxis(_bearingAngle, tr_torchDragObject.forward) * _verticalAxis;
                                if (Mathf.Approximately(Vector3.Dot(_incidentRayDirection, _cross), 1))
                                { // clockwise
                                    _verticalAngle *= 1;
                                }
                                else
                                { // counterclockwise
                                    _verticalAngle *= -1;
                                }

                                _direction = tr_normalTwo.GetChild(0).position - hit.point;
                                _direction = Quaternion.AngleAxis(_verticalAngle, tr_torchDragObject.forward) * _direction;
                                lr_light.positionCount = 5;
                                lr_light.SetPosition(4, hit.point + _direction * 100);
                                lr_light.startWidth = startWidth;
                                // A ray leaving through the third face keeps full width at both
                                // ends.
                                lr_light.endWidth = startWidth;

                            }
                            else
                            {
                                // Any other collider: the exit end is redrawn from the offset
                                // origin, almost the same point as before.
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, _origin + _direction * 100);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = endWidth;
                            }
                        }

                    }
                    else if (hit.collider.name == "Collider2")
                    {
                        lr_light.positionCount = 3;
                        lr_light.SetPosition(2, hit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                        tr_normalTwo.gameObject.SetActive(isShowNormals);

                        if (changePositionOfNormals)
                        {
                            tr_normalTwo.position = hit.point;
                        }

                        //check refraction
                        if (_verticalAngle < 0)
                        {
                            _bearingAngle = 60 - _angleOfRefraction;
                        }
                        else
                        {
                            _bearingAngle = 60 + _angleOfRefraction;
                        }
                        // In the "plus" case the incidence can pass the critical angle, which
                        // reflects the ray back toward Collider1.
                        if (_bearingAngle <= criticalAngle)
                        {
                            _angleOfRefraction = GetRefractionAngle(_bearingAngle, refractiveIndexOfGlass, 1);
                            _verticalAngle = _angleOfRefraction;
                        }
                        else
                        {
                            _angleOfRefraction = _bearingAngle;
                            _verticalAngle = (180 - _bearingAngle);
                        }
                        _verticalAxis = (hit.point - tr_normalTwo.GetChild(1).position).normalized;
                        _incidentRayDirection = (hit.point - _origin).normalized;
                        _cross = Quaternion.AngleAxis(_bearingAngle, tr_torchDragObject.forward) * _verticalAxis;
                        if (Mathf.Approximately(Vector3.Dot(_incidentRayDirection, _cross), 1))
                        { // clockwise
                            _verticalAngle *= 1;
                        }
                        else
                        { // counterclockwise
                            _verticalAngle *= -1;
                        }

                        _direction = tr_normalTwo.GetChild(0).position - hit.point;
                        _direction = Quaternion.AngleAxis(_verticalAngle, tr_torchDragObject.forward) * _direction;
                        lr_light.positionCount = 4;
                        lr_light.SetPosition(3, hit.point + _direction * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = endWidth;

                        _origin = hit.point + _direction * 0.01f;
                        if (Physics.Raycast(_origin, _direction, out hit))
                        {
                            // After reflecting off Collider2, the ray can leave through Collider1
                            // with full width.
                            if (hit.collider.name == "Collider1")
                            {
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, hit.point);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;
                                tr_normalOne.gameObject.SetActive(isShowNormals);

                                if (changePositionOfNormals)
                                {
                                    tr_normalOne.position = hit.point;
                                }

                                //check refraction
                                _bearingAngle = 60 - _angleOfRefraction;
                                if (_bearingAngle <= criticalAngle)
                                {
                                    _angleOfRefraction = GetRefractionAngle(_bearingAngle, refractiveIndexOfGlass, 1);
                                    _verticalAngle = _angleOfRefraction;
                                }
                                else
                                {
                                    _angleOfRefraction = _bearingAngle;
                                    _verticalAngle = (180 - _bearingAngle);
                                }
                                _verticalAxis = (hit.point - tr_normalOne.GetChild(1).position).normalized;
                                _incidentRayDirection = (hit.point - _origin).normalized;
                                _cross = Quaternion.AngleAxis(_bearingAngle, tr_torchDragObject.forward) * _verticalAxis;
                                if (Mathf.Approximately(Vector3.Dot(_incidentRayDirection, _cross), 1))
                                { // clockwise
                                    _verticalAngle *= 1;
                                }
                                else
                                { // counterclockwise
                                    _verticalAngle *= -1;
                                }

                                _direction = tr_normalOne.GetChild(0).position - hit.point;
                                _direction = Quaternion.AngleAxis(_verticalAngle, tr_torchDragObject.forward) * _direction;
                                lr_light.positionCount = 5;
                                lr_light.SetPosition(4, hit.point + _direction * 100);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;

                            }
                            else
                            {
                                // Any other collider: keeps the tapered exit ray from the offset
                                // origin.
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, _origin + _direction * 100);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = endWidth;
                            }
                        }
                    }
                }
            }
            else
            {
                lr_light.SetPosition(1, _direction * 100);
            }
        }
        // no prism hit
        else
        {
            lr_light.SetPosition(1, _direction * 100);
        }
    }

    /// <summary>
    /// Glass-to-air critical angle, asin(1/n) in degrees: ≈ 40.75° at n = 1.532 and ≈ 41.37° at n =
    /// 1.513.
    /// </summary>
    private float GetCriticalAngle()
    {
        return Mathf.Asin(1f / refractiveIndexOfGlass) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Snell's law n1·sin i = n2·sin r, solved for r in degrees. Into glass the argument stays
    /// below 1; out of glass, callers keep it at most 1 by passing only angles at or under the
    /// critical angle.
    /// </summary>
    private float GetRefractionAngle(float _incidentAngle, float _incidentMediumIndex, float _refractedMediumIndex)
    {
        _incidentAngle = _incidentAngle * Mathf.Deg2Rad;
        float _outAngle = Mathf.Asin(Mathf.Sin(_incidentAngle) * _incidentMediumIndex / _refractedMediumIndex);
        _outAngle = _outAngle * Mathf.Rad2Deg;
        return _outAngle;
    }

    /// <summary>
    /// Unsigned angle in degrees (0 to 180) at _point0, between the directions to _point1 and
    /// _point2.
    /// </summary>
    private float GetAngle(Vector3 _point0, Vector3 _point1, Vector3 _point2)
    {
        return Vector3.Angle(_point0 - _point1, _point0 - _point2);
    }

    /// <summary>
    /// The path the ray would take without the prism: from the entry point on Collider0, 100 units
    /// along the torch direction.
    /// </summary>
    private void DrawUndeviatedRay()
    {
        lr_undeviatedLight.positionCount = 2;
        lr_undeviatedLight.SetPosition(0, lr_light.GetPosition(1));
        lr_undeviatedLight.SetPosition(1, lr_light.GetPosition(1) + tr_torchDragObject.up * 100);
    }

    private void ShowDeviationAngle()
    {
        // Position 2 is the exit point on Collider1 and position 3 is the far end of the exit ray;
        // the flag that gates this call guarantees both exist.
        Vector3 _refractedRayPointOne = lr_light.GetPosition(2);
        Vector3 _refractedRayPointTwo = lr_light.GetPosition(3);
        // Picks a point behind the exit point on the exit ray's line. Only the line's direction
        // matters to the intersection below.
        _refractedRayPointTwo = _refractedRayPointOne + (_refractedRayPointOne - _refractedRayPointTwo) * 10f;

        Vector3 _undeviatedLightPointOne = lr_undeviatedLight.GetPosition(0);
        Vector3 _undeviatedLightPointTwo = lr_undeviatedLight.GetPosition(1);

        // Where the back-traced exit ray meets the undeviated ray: the vertex of the deviation
        // angle.
        Vector3 _intersectingPoint = CalculateIntersectingPoint(_refractedRayPointOne, _refractedRayPointTwo, _undeviatedLightPointOne, _undeviatedLightPointTwo);

        lr_backTracedLight.positionCount = 2;
        lr_backTracedLight.SetPosition(0, _intersectingPoint);
        lr_backTracedLight.SetPosition(1, _refractedRayPointOne);

        // Arc ends: 70% of the way from the vertex to the exit point, and 0.04% of the way to the
        // undeviated ray's far end, which is over 100 units away.
        Vector3 _pointOne = Vector3.Lerp(_intersectingPoint, _refractedRayPointOne, 0.7f);
        Vector3 _pointFour = Vector3.Lerp(_intersectingPoint, _undeviatedLightPointTwo, 0.0004f);

        Vector3 _pointTwo = Vector3.Lerp(_pointOne, _pointFour, 0.33f);
        Vector3 _pointThree = Vector3.Lerp(_pointOne, _pointFour, 0.66f);

        // Crossing with world forward gives a vector perpendicular to the chord in the XY plane.
        // Pushing the 1/3 and 2/3 points along it bows the four-point line into an arc.
        Vector3 _angleConstraint = _pointFour - _pointOne;
        Vector3 _direction = Vector3.Cross(_angleConstraint, Vector3.forward);
        _pointTwo = _pointTwo + _direction * offset;
        _pointThree = _pointThree + _direction * offset;

        lr_deviationAngle.positionCount = 4;
        lr_deviationAngle.SetPosition(0, _pointOne);
        lr_deviationAngle.SetPosition(1, _pointTwo);
        lr_deviationAngle.SetPosition(2, _pointThree);
        lr_deviationAngle.SetPosition(3, _pointFour);

        // The angle at the vertex between the exit-ray direction and the incident direction is the
        // deviation. It is shown to one decimal, e.g. "… = 40.4 °".
        float _angle = GetAngle(_intersectingPoint, _pointOne, _pointFour);
        tm_deviationAngle.text = string.Format("{0} = {1} °", str_angleOfDeviation, _angle.ToString("0.0"));

        // The label sits midway between a point 1% toward the exit ray's far end and a point 0.05%
        // toward the undeviated ray's far end.
        _pointOne = Vector3.Lerp(_intersectingPoint, lr_light.GetPosition(3), 0.01f);
        _pointFour = Vector3.Lerp(_intersectingPoint, _undeviatedLightPointTwo, 0.0005f);
        tm_deviationAngle.transform.position = (_pointOne + _pointFour) / 2;
        tm_deviationAngle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Intersects two infinite lines in the XY plane by Cramer's rule on a·x − b·y + c = 0; input z
    /// values are ignored and z is taken from the light origin. Example: (0,0)-(1,1) and
    /// (0,2)-(1,2) give det = −1 and the point (2, 2).
    /// </summary>
    private Vector3 CalculateIntersectingPoint(Vector3 _point11, Vector3 _point12, Vector3 _point21, Vector3 _point22)
    {
        float _a1 = _point12.y - _point11.y;
        float _b1 = _point12.x - _point11.x;
        float _c1 = _b1 * _point11.y - _a1 * _point11.x;

        float _a2 = _point22.y - _point21.y;
        float _b2 = _point22.x - _point21.x;
        float _c2 = _b2 * _point21.y - _a2 * _point21.x;

        Vector3 _intersectingPoint;
        float _det1 = _a2 * _b1 - _a1 * _b2;
        // Parallel or zero-length lines make the determinant 0, and that coordinate is set to 0.
        if (_det1 == 0)
        {
            _intersectingPoint.x = 0;
        }
        else
        {
            _intersectingPoint.x = (_b2 * _c1 - _b1 * _c2) / (_a2 * _b1 - _a1 * _b2);
        }
        float _det2 = _a2 * _b1 - _a1 * _b2;
        if (_det2 == 0)
        {
            _intersectingPoint.y = 0;
        }
        else
        {
            _intersectingPoint.y = (_a2 * _c1 - _a1 * _c2) / (_a2 * _b1 - _a1 * _b2);
        }
        _intersectingPoint.z = tr_lightOrigin.position.z;

        return _intersectingPoint;
    }

    /// <summary>
    /// Zero positions removes the drawn line until points are set again.
    /// </summary>
    private void ClearRay(LineRenderer _lr)
    {
        _lr.positionCount = 0;
    }

    /// <summary>
    /// Switching off clears the ray at once. Switching on starts it as one point at the torch until
    /// the next Update traces it.
    /// </summary>
    private void OnLightToggleChange(bool _isOn)
    {
        isTorchOn = _isOn;
        if (isTorchOn)
        {
            lr_light.positionCount = 1;
            lr_light.SetPosition(0, tr_lightOrigin.position);
        }
        else
        {
            lr_light.positionCount = 0;
        }
    }

    private void OnShowNormalsToggle(bool _isOn)
    {
        isShowNormals = _isOn;
    }

    /// <summary>
    /// _lightId must be 0 to 6 to index col_lights. The refractive index is interpolated linearly
    /// by id; for example, id 3 gives 1.5225.
    /// </summary>
    private void OnLightChange(int _lightId)
    {
        ChangeColorGradientOfLineRenderer(col_lights[_lightId]);

        refractiveIndexOfGlass = Mathf.Lerp(1.532f, 1.513f, _lightId / 6f);
    }

    /// <summary>
    /// Both keys use the same colour, while alpha goes from 1 to 0, so the ray fades out toward its
    /// last point.
    /// </summary>
    private void ChangeColorGradientOfLineRenderer(Color _color)
    {
        Gradient _gradient;
        GradientColorKey[] _colorKeys;
        GradientAlphaKey[] _alphaKeys;

        _gradient = new Gradient();
        _colorKeys = new GradientColorKey[2];
        _alphaKeys = new GradientAlphaKey[2];

        _colorKeys[0].time = 0;
        _colorKeys[0].color = _color;
        _alphaKeys[0].time = 0;
        _alphaKeys[0].alpha = 1;

        _colorKeys[1].time = 1;
        _colorKeys[1].color = _color;
        _alphaKeys[1].time = 1;
        _alphaKeys[1].alpha = 0;

        _gradient.SetKeys(_colorKeys, _alphaKeys);
        lr_light.colorGradient = _gradient;
    }
}
