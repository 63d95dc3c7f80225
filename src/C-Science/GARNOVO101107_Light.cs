/*
 * Traces a light ray from a draggable torch through glass each frame and draws it with a
 * LineRenderer. Update casts physics rays surface by surface, recognises the colliders named
 * Collider0 to Collider2, then hands over to HitToSecondPrism once the ray reaches Collider3,
 * which does the same for Collider4 and Collider5. At each surface it applies Snell's law or, past
 * the critical angle, reflection, and turns the ray around that surface's normal marker. Both
 * methods share the raycastHit field and grow the line's point count as the ray goes. Static
 * events on GARNOVO101107_RecombinationOfSpectrumOfWhiteLight switch the torch and the normal
 * markers on and off, and every frame ends by asking that component to update its labels.
 */
using UnityEngine;
using PelmeLix;

/// <summary>
/// Expects a LineRenderer on the same GameObject and a
/// GARNOVO101107_RecombinationOfSpectrumOfWhiteLight three levels up the hierarchy. isTorchOn
/// starts false, so nothing is traced until the OnLight event passes true.
/// </summary>
public class GARNOVO101107_Light : MonoBehaviour
{
    [Header("Light data")]
    public float refractiveIndexOfGlass;
    /// <summary>
    /// Copied into each normal marker's active state at every surface the ray hits. The
    /// OnShowNormals event overwrites it.
    /// </summary>
    public bool isShowNormals;

    [Header("3D elements")]
    public Transform tr_torchDragObject;
    /// <summary>
    /// Supplies only the first point of the line. The raycast itself starts at the torch drag
    /// object.
    /// </summary>
    public Transform tr_lightOrigin;
    /// <summary>
    /// Needs at least six children, taken in order as the normal markers for Collider0 to
    /// Collider5. Each marker needs two children whose positions serve as reference points along
    /// the normal.
    /// </summary>
    public Transform tr_normals;

    [Header("Line renderer")]
    public Gradient colorGradient_light;
    /// <summary>
    /// LineRenderer widths apply to the whole line, so whichever pair is assigned last in a frame
    /// is the one drawn. endWidth survives only on some branches where the ray leaves without
    /// another hit.
    /// </summary>
    public float startWidth,endWidth;


    /// <summary>
    /// Found in SetInitialParameters and used only to refresh labels after each frame's trace.
    /// </summary>
    private GARNOVO101107_RecombinationOfSpectrumOfWhiteLight scr_prism;
    private LineRenderer lr_light;
    /// <summary>
    /// Shared between Update and HitToSecondPrism. The caller's last cast leaves the Collider3 hit
    /// here, and HitToSecondPrism reads it before casting again.
    /// </summary>
    private RaycastHit raycastHit;
    /// <summary>
    /// Cached children of tr_normals, one for each collider from Collider0 to Collider5.
    /// </summary>
    private Transform tr_normalZero, tr_normalOne, tr_normalTwo, tr_normalThree, tr_normalFour, tr_normalFive;
    /// <summary>
    /// When false, markers are still shown but stay where they were placed in the scene instead of
    /// moving to the hit point.
    /// </summary>
    public bool changePositionOfNormals = true;
    private bool
        isTorchOn;
    private float
        criticalAngle,
        lengthOfLR;


    // Use this for initialization
    void Start()
    {
        // Runs before SubscribeEvents, so lr_light and the markers exist before any toggle handler
        // uses them.
        SetInitialParameters();
        SubscribeEvents();
    }

    void OnDestroy()
    {
        // The events are static; if the handlers stayed attached they would still point at this
        // destroyed component.
        UnsubscrieEvents();
    }
    private void SubscribeEvents()
    {
        GARNOVO101107_RecombinationOfSpectrumOfWhiteLight.OnLight += OnLightToggleChange;
        GARNOVO101107_RecombinationOfSpectrumOfWhiteLight.OnShowNormals += OnShowNormalsToggle;

    }
    private void UnsubscrieEvents()
    {
        GARNOVO101107_RecombinationOfSpectrumOfWhiteLight.OnLight -= OnLightToggleChange;
        GARNOVO101107_RecombinationOfSpectrumOfWhiteLight.OnShowNormals -= OnShowNormalsToggle;
    }

    private void SetInitialParameters()
    {
        // Requires the component exactly three parents up, so the hierarchy depth is fixed by this
        // line.
        scr_prism = transform.parent.parent.parent.GetComponent<GARNOVO101107_RecombinationOfSpectrumOfWhiteLight>();

        lr_light = GetComponent<LineRenderer>();
        // The line begins as a single point at the light origin.
        lr_light.positionCount = 1;
        lr_light.SetPosition(0, tr_lightOrigin.position);
        tr_normalZero = tr_normals.GetChild(0);
        tr_normalOne = tr_normals.GetChild(1);
        tr_normalTwo = tr_normals.GetChild(2);
        tr_normalThree = tr_normals.GetChild(3);
        tr_normalFour = tr_normals.GetChild(4);
        tr_normalFive = tr_normals.GetChild(5);
        criticalAngle = GetCriticalAngle();
        lr_light.colorGradient = colorGradient_light;
    }

    // Update is called once per frame
    void Update()
    {

        //Disable normals—
        tr_normalZero.gameObject.SetActive(false);
        // All markers are hidden first, so only the surfaces hit this frame are shown again below.
        tr_normalOne.gameObject.SetActive(false);
        tr_normalTwo.gameObject.SetActive(false);
        tr_normalThree.gameObject.SetActive(false);
        tr_normalFour.gameObject.SetActive(false);
        tr_normalFive.gameObject.SetActive(false);


        // With the torch off, the line is left as OnLightToggleChange set it, but the labels still
        // refresh.
        if (!isTorchOn)
        {
            AfterDrawing();
            return;
        }

        criticalAngle = GetCriticalAngle();

        // Default two-point line. Point 1 is overwritten below once the cast result is known.
        lr_light.positionCount = 2;
        lr_light.SetPosition(0, tr_lightOrigin.position);
        lr_light.startWidth = startWidth;
        lr_light.endWidth = startWidth;


        // The ray starts at the drag object, not at tr_lightOrigin, so the first drawn point and
        // the cast origin can differ.
        Vector3 directionOfRay = tr_torchDragObject.up;
        Vector3 raycastStartPoint = tr_torchDragObject.position;

        // Each nested Raycast below follows the ray to one more surface. At every level, hitting
        // another collider or nothing stops the trace, ending either with a 100-unit open segment
        // or at the last hit point.
        if (Physics.Raycast(raycastStartPoint, directionOfRay, out raycastHit))
        {
            // Only a hit on Collider0 lets the ray into the glass. Any other first hit draws a
            // straight segment in the else branch below.
            if (raycastHit.collider.name == "Collider0")
            {
                lr_light.positionCount = 2;
                lr_light.SetPosition(1, raycastHit.point);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;
                tr_normalZero.gameObject.SetActive(isShowNormals);
                if (changePositionOfNormals)
                {
                    tr_normalZero.position = raycastHit.point;
                }


                float
                    incidentAngle,
                    refractionAngle;
                float
                    rotateBy;

                // Angle of incidence in degrees, from 0 to 180, between the ray's travel direction
                // and the line from the marker's child 0 to the hit point.
                incidentAngle = GetAngle(raycastHit.point, tr_normalZero.GetChild(0).position, raycastStartPoint);
                // Air to glass, with index 1 on the incident side. For example, 30 degrees with an
                // index of 1.5 gives asin(0.5 / 1.5), about 19.47 degrees.
                refractionAngle = GetRefractionAngle(incidentAngle, 1, refractiveIndexOfGlass);
                rotateBy =  refractionAngle;

                // The new direction is made by rotating this vector, from the hit toward child 1,
                // by the refraction angle. It is not normalized, so its length is the distance to
                // child 1, and it scales the 0.01 and 100 steps below.
                Vector3 vector = tr_normalZero.GetChild(1).position - raycastHit.point;

                Vector3 vector_StartToPoint = (raycastHit.point - tr_normalZero.GetChild(0).position).normalized;
                Vector3 vector_StartToPoint_1 = (raycastHit.point - raycastStartPoint).normalized;
                // Sign test: the direction from child 0 to the hit is turned by +incidentAngle
                // about the torch's forward axis. If the result lines up with the real ray
                // direction (dot product about 1), rotateBy keeps its sign; otherwise it is
                // negated so the ray bends to the matching side. Mathf.Approximately needs a
                // near-exact match, so any other result takes the negated branch.
                Vector3 rotated = Quaternion.AngleAxis(incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                {
                    rotateBy *= 1;
                }
                else
                {
                    rotateBy *= -1;
                }
                directionOfRay = Quaternion.AngleAxis(rotateBy, tr_torchDragObject.forward) * vector;
                // Starting a small step along the new direction moves off the surface just hit, so
                // the next cast finds the following surface.
                raycastStartPoint = raycastHit.point + directionOfRay * 0.01f;


                if (Physics.Raycast(raycastStartPoint, directionOfRay, out raycastHit))
                {
                    // Inside the glass the ray can reach Collider1 or Collider2. The two paths
                    // mirror each other, each with its own marker.
                    if (raycastHit.collider.name == "Collider1")
                    {
                        lr_light.positionCount = 3;

                        lr_light.SetPosition(2, raycastHit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                        tr_normalOne.gameObject.SetActive(isShowNormals);
                        if (changePositionOfNormals)
                        {
                            tr_normalOne.position = raycastHit.point;
                        }

                        // Incidence here is taken as 60 minus the entry refraction angle.
                        // Continuing the example, 60 − 19.47 = 40.53 degrees, which is below the
                        // 41.81-degree critical angle for index 1.5. The ray therefore leaves at
                        // asin(1.5 · sin 40.53°), about 77.1 degrees.
                        incidentAngle = 60 - refractionAngle;
                        // Refraction from glass to air is computed only up to the critical angle,
                        // because beyond it the arcsine argument in GetRefractionAngle would pass
                        // 1. Beyond it the ray is reflected: rotateBy becomes 180 minus the
                        // incidence (50 gives 130), and refractionAngle keeps the incidence so the
                        // next surface's 60-minus rule still has an input.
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


                        // The sign test repeats with the marker's children swapped: here child 1
                        // is the reference on the incoming side and child 0 the base of the
                        // outgoing direction.
                        vector_StartToPoint = (raycastHit.point - tr_normalOne.GetChild(1).position).normalized;
                        vector_StartToPoint_1 = (raycastHit.point - raycastStartPoint).normalized;
                        rotated = Quaternion.AngleAxis(incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                        if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                        {
                            rotateBy *= 1;
                        }
                        else
                        {
                            rotateBy *= -1;
                        }

                        vector = tr_normalOne.GetChild(0).position - raycastHit.point;
                        directionOfRay = Quaternion.AngleAxis(rotateBy, tr_torchDragObject.forward) * vector;

                        raycastStartPoint = raycastHit.point + directionOfRay * 0.01f;
                        lr_light.positionCount = 4;
                        // Provisional open end, 100 direction-lengths past the hit. It is kept
                        // only if the next cast hits nothing; every hit below replaces it.
                        lr_light.SetPosition(3, raycastHit.point + directionOfRay * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = endWidth;


                        if (Physics.Raycast(raycastStartPoint, directionOfRay, out raycastHit))
                        {
                            // Reaching Collider2 after Collider1 ends the trace with a final
                            // 100-unit segment and no further cast.
                            if (raycastHit.collider.name == "Collider2")
                            {

                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, raycastHit.point);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;
                                tr_normalTwo.gameObject.SetActive(isShowNormals);
                                if (changePositionOfNormals)
                                {
                                    tr_normalTwo.position = raycastHit.point;
                                }

                                // Same 60-minus rule, using the angle stored at Collider1, which
                                // after a reflection is the incidence itself.
                                incidentAngle = 60 - refractionAngle;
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


                                vector_StartToPoint = (raycastHit.point - tr_normalTwo.GetChild(1).position).normalized;
                                vector_StartToPoint_1 = (raycastHit.point - raycastStartPoint).normalized;
                                rotated = Quaternion.AngleAxis(incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                                if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                                {
                                    rotateBy *= 1;
                                }
                                else
                                {
                                    rotateBy *= -1;
                                }


                                vector = tr_normalTwo.GetChild(0).position - raycastHit.point;
                                directionOfRay = Quaternion.AngleAxis(rotateBy, tr_torchDragObject.forward) * vector;

                                lr_light.positionCount = 5;
                                lr_light.SetPosition(4, raycastHit.point + directionOfRay * 100);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;


                            }
                            else if (raycastHit.collider.name == "Collider3")
                            {
                                // The ray reached Collider3, so the trace continues in
                                // HitToSecondPrism from point index 4. The last exit angle is
                                // passed in as refractionAngle.
                                HitToSecondPrism(raycastStartPoint, directionOfRay, incidentAngle, refractionAngle, rotateBy, 4);
                            }
                            else
                            {
                                // Any other collider ends the line with an open 100-unit segment
                                // starting just past the exit point.
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, raycastStartPoint + directionOfRay * 100);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = endWidth;
                            }
                        }
                    }
                    else if (raycastHit.collider.name == "Collider2")
                    {
                        // The ray went from Collider0 straight to Collider2, giving a three-point
                        // line so far.
                        lr_light.positionCount = 3;
                        lr_light.SetPosition(2, raycastHit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                        tr_normalTwo.gameObject.SetActive(isShowNormals);

                        if (changePositionOfNormals)
                        {
                            tr_normalTwo.position = raycastHit.point;
                        }

                        // Here the incidence depends on which way the entry refraction turned. A
                        // negative rotateBy gives 60 minus the refraction angle, a positive one 60
                        // plus it; a 19.47-degree refraction gives 40.53 or 79.47 degrees, and the
                        // second is above the critical angle, so it reflects.
                        if (rotateBy < 0)
                        {
                            incidentAngle = 60 - refractionAngle;
                        }
                        else
                        {
                            incidentAngle = 60 + refractionAngle;
                        }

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


                        vector_StartToPoint = (raycastHit.point - tr_normalTwo.GetChild(1).position).normalized;
                        vector_StartToPoint_1 = (raycastHit.point - raycastStartPoint).normalized;
                        rotated = Quaternion.AngleAxis(incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                        if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                        {
                            rotateBy *= 1;
                        }
                        else
                        {
                            rotateBy *= -1;
                        }


                        vector = tr_normalTwo.GetChild(0).position - raycastHit.point;
                        directionOfRay = Quaternion.AngleAxis(rotateBy, tr_torchDragObject.forward) * vector;

                        // As on the Collider1 path, the 100-unit point set next is kept only if
                        // the following cast misses.
                        raycastStartPoint = raycastHit.point + directionOfRay * 0.01f;
                        lr_light.positionCount = 4;
                        lr_light.SetPosition(3, raycastHit.point + directionOfRay * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = endWidth;


                        if (Physics.Raycast(raycastStartPoint, directionOfRay, out raycastHit))
                        {
                            // After Collider2 the ray may reach Collider1. Only from there can it
                            // go on to Collider3 and HitToSecondPrism, starting at point index 5.
                            if (raycastHit.collider.name == "Collider1")
                            {

                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, raycastHit.point);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;
                                tr_normalOne.gameObject.SetActive(isShowNormals);
                                if (changePositionOfNormals)
                                {
                                    tr_normalOne.position = raycastHit.point;
                                }

                                incidentAngle = 60 - refractionAngle;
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


                                vector_StartToPoint = (raycastHit.point - tr_normalOne.GetChild(1).position).normalized;
                                vector_StartToPoint_1 = (raycastHit.point - raycastStartPoint).normalized;
                                rotated = Quaternion.AngleAxis(incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                                if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                                {
                                    rotateBy *= 1;
                                }
                                else
                                {
                                    rotateBy *= -1;
                                }


                                vector = tr_normalOne.GetChild(0).position - raycastHit.point;
                                directionOfRay = Quaternion.AngleAxis(rotateBy, tr_torchDragObject.forward) * vector;

                                raycastStartPoint = raycastHit.point + directionOfRay * 0.01f;
                                lr_light.positionCount = 5;
                                lr_light.SetPosition(4, raycastHit.point + directionOfRay * 100);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;


                                // If this cast misses, or hits anything but Collider3, the line
                                // keeps the open end set just above.
                                if (Physics.Raycast(raycastStartPoint, directionOfRay, out raycastHit))
                                {
                                    if (raycastHit.collider.name == "Collider3")
                                    {
                                        HitToSecondPrism(raycastStartPoint, directionOfRay, incidentAngle, refractionAngle, rotateBy, 5);

                                    }
                                }
                            }
                            else
                            {
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, raycastStartPoint + directionOfRay * 100);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = endWidth;
                            }
                        }




                    }
                }
            }
            else
            {
                // The first hit was not Collider0, so a straight 100-unit segment is drawn from
                // the drag object.
                lr_light.SetPosition(1, raycastStartPoint + directionOfRay * 100);
            }
        }
        else
        {
            // Nothing was hit, so the same straight segment is drawn along the torch's up axis.
            lr_light.SetPosition(1, raycastStartPoint + directionOfRay * 100);
        }
        // Labels refresh every frame, whether or not the ray entered the glass.
        AfterDrawing();
    }

    /// <summary>
    /// Continues the trace from the Collider3 hit left in raycastHit. After Collider3 the ray can
    /// reach Collider4 or Collider5 first and then possibly the other, in the same pattern as
    /// Collider1 and Collider2 in Update. Each surface adds one point to the line.
    /// </summary>
    void HitToSecondPrism(Vector3 _raycastStartPoint, Vector3 _directionOfRay, float _incidentAngle, float _refractionAngle, float _rotateBy, int _startIndex)
    {
        // Resetting the count to _startIndex drops the caller's provisional open end, so the
        // Collider3 hit becomes the last point.
        lr_light.positionCount = _startIndex;
        lr_light.SetPosition(_startIndex - 1, raycastHit.point);
        lr_light.startWidth = startWidth;
        lr_light.endWidth = endWidth;
        tr_normalThree.gameObject.SetActive(isShowNormals);
        if (changePositionOfNormals)
        {
            tr_normalThree.position = raycastHit.point;
        }

        // The magnitude of the passed angle is the incidence on Collider3, and an air-to-glass
        // refraction follows.
        _incidentAngle = Mathf.Abs(_refractionAngle);
        _refractionAngle = GetRefractionAngle(_incidentAngle, 1, refractiveIndexOfGlass);
        _rotateBy = _refractionAngle;


        // As at Collider0, child 0 of this marker is the incoming-side reference and child 1 the
        // base of the refracted direction.
        Vector3 vector_StartToPoint = (raycastHit.point - tr_normalThree.GetChild(0).position).normalized;
        Vector3 vector_StartToPoint_1 = (raycastHit.point - _raycastStartPoint).normalized;
        Vector3 rotated = Quaternion.AngleAxis(_incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
        if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
        {
            _rotateBy *= 1;
        }
        else
        {
            _rotateBy *= -1;
        }

        Vector3 vector = tr_normalThree.GetChild(1).position - raycastHit.point;
        _directionOfRay = Quaternion.AngleAxis(_rotateBy, tr_torchDragObject.forward) * vector;

        _raycastStartPoint = raycastHit.point + _directionOfRay * 0.01f;
        // Each new surface first appends a provisional point 100 direction-lengths ahead. A later
        // hit moves that point onto the hit instead of adding another.
        lr_light.positionCount++;
        lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point + _directionOfRay * 100);
        lr_light.startWidth = startWidth;
        lr_light.endWidth = startWidth;


        if (Physics.Raycast(_raycastStartPoint, _directionOfRay, out raycastHit))
        {
            if (raycastHit.collider.name == "Collider4")
            {
                lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;
                tr_normalFour.gameObject.SetActive(isShowNormals);
                if (changePositionOfNormals)
                {
                    tr_normalFour.position = raycastHit.point;
                }

                // Same 60-minus rule and critical-angle test as the surfaces in Update.
                _incidentAngle = 60 - _refractionAngle;
                if (_incidentAngle <= criticalAngle)
                {
                    _refractionAngle = GetRefractionAngle(_incidentAngle, refractiveIndexOfGlass, 1);
                    _rotateBy = _refractionAngle;
                }
                else
                {
                    _refractionAngle = _incidentAngle;
                    _rotateBy = 180 - _incidentAngle;
                }


                vector_StartToPoint = (raycastHit.point - tr_normalFour.GetChild(1).position).normalized;
                vector_StartToPoint_1 = (raycastHit.point - _raycastStartPoint).normalized;
                rotated = Quaternion.AngleAxis(_incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                {
                    _rotateBy *= 1;
                }
                else
                {
                    _rotateBy *= -1;
                }

                vector = tr_normalFour.GetChild(0).position - raycastHit.point;
                _directionOfRay = Quaternion.AngleAxis(_rotateBy, tr_torchDragObject.forward) * vector;

                _raycastStartPoint = raycastHit.point + _directionOfRay * 0.01f;
                lr_light.positionCount++;
                lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point + _directionOfRay * 100);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;


                if (Physics.Raycast(_raycastStartPoint, _directionOfRay, out raycastHit))
                {
                    if (raycastHit.collider.name == "Collider5")
                    {
                        lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                        tr_normalFive.gameObject.SetActive(isShowNormals);
                        if (changePositionOfNormals)
                        {
                            tr_normalFive.position = raycastHit.point;
                        }

                        _incidentAngle = 60 - _refractionAngle;
                        if (_incidentAngle <= criticalAngle)
                        {
                            _refractionAngle = GetRefractionAngle(_incidentAngle, refractiveIndexOfGlass, 1);
                            _rotateBy = _refractionAngle;
                        }
                        else
                        {
                            _refractionAngle = _incidentAngle;
                            _rotateBy = 180 - _incidentAngle;
                        }


                        vector_StartToPoint = (raycastHit.point - tr_normalFive.GetChild(1).position).normalized;
                        vector_StartToPoint_1 = (raycastHit.point - _raycastStartPoint).normalized;
                        rotated = Quaternion.AngleAxis(_incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                        if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                        {
                            _rotateBy *= 1;
                        }
                        else
                        {
                            _rotateBy *= -1;
                        }


                        vector = tr_normalFive.GetChild(0).position - raycastHit.point;
                        _directionOfRay = Quaternion.AngleAxis(_rotateBy, tr_torchDragObject.forward) * vector;

                        // Final exit segment; no further cast follows.
                        lr_light.positionCount += 1;
                        lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point + _directionOfRay * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                    }
                    else
                    {
                        // A miss on Collider5 redraws the provisional end from the cast start,
                        // which sits only 0.01 direction-lengths past the hit.
                        lr_light.SetPosition(lr_light.positionCount - 1, _raycastStartPoint + _directionOfRay * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                    }
                }
            }
            else if (raycastHit.collider.name == "Collider5")
            {
                lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;
                tr_normalFive.gameObject.SetActive(isShowNormals);
                if (changePositionOfNormals)
                {
                    tr_normalFive.position = raycastHit.point;
                }

                // As on the Collider2 path in Update, the sign of the entry rotation chooses 60
                // minus or 60 plus the refraction angle.
                if (_rotateBy < 0)
                {
                    _incidentAngle = 60 - _refractionAngle;
                }
                else
                {
                    _incidentAngle = 60 + _refractionAngle;
                }

                if (_incidentAngle <= criticalAngle)
                {
                    _refractionAngle = GetRefractionAngle(_incidentAngle, refractiveIndexOfGlass, 1);
                    _rotateBy = _refractionAngle;
                }
                else
                {
                    _refractionAngle = _incidentAngle;
                    _rotateBy = 180 - _incidentAngle;
                }


                vector_StartToPoint = (raycastHit.point - tr_normalFive.GetChild(1).position).normalized;
                vector_StartToPoint_1 = (raycastHit.point - _raycastStartPoint).normalized;
                rotated = Quaternion.AngleAxis(_incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                {
                    _rotateBy *= 1;
                }
                else
                {
                    _rotateBy *= -1;
                }


                vector = tr_normalFive.GetChild(0).position - raycastHit.point;
                _directionOfRay = Quaternion.AngleAxis(_rotateBy, tr_torchDragObject.forward) * vector;

                _raycastStartPoint = raycastHit.point + _directionOfRay * 0.01f;
                lr_light.positionCount++;
                lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point + _directionOfRay * 100);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;


                // From Collider5 the ray may still reach Collider4, which ends the trace with a
                // final open segment.
                if (Physics.Raycast(_raycastStartPoint, _directionOfRay, out raycastHit))
                {
                    if (raycastHit.collider.name == "Collider4")
                    {
                        lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                        tr_normalFour.gameObject.SetActive(isShowNormals);
                        if (changePositionOfNormals)
                        {
                            tr_normalFour.position = raycastHit.point;
                        }

                        _incidentAngle = 60 - _refractionAngle;
                        if (_incidentAngle <= criticalAngle)
                        {
                            _refractionAngle = GetRefractionAngle(_incidentAngle, refractiveIndexOfGlass, 1);
                            _rotateBy = _refractionAngle;
                        }
                        else
                        {
                            _refractionAngle = _incidentAngle;
                            _rotateBy = 180 - _incidentAngle;
                        }


                        vector_StartToPoint = (raycastHit.point - tr_normalFour.GetChild(1).position).normalized;
                        vector_StartToPoint_1 = (raycastHit.point - _raycastStartPoint).normalized;
                        rotated = Quaternion.AngleAxis(_incidentAngle, tr_torchDragObject.forward) * vector_StartToPoint;
                        if (Mathf.Approximately(Vector3.Dot(vector_StartToPoint_1, rotated), 1))
                        {
                            _rotateBy *= 1;
                        }
                        else
                        {
                            _rotateBy *= -1;
                        }

                        vector = tr_normalFour.GetChild(0).position - raycastHit.point;
                        _directionOfRay = Quaternion.AngleAxis(_rotateBy, tr_torchDragObject.forward) * vector;

                        lr_light.positionCount += 1;
                        lr_light.SetPosition(lr_light.positionCount - 1, raycastHit.point + _directionOfRay * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                    }
                    else
                    {
                        lr_light.SetPosition(lr_light.positionCount - 1, _raycastStartPoint + _directionOfRay * 100);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;
                    }
                }

            }
            else
            {
                // Neither Collider4 nor Collider5 was hit, so the provisional end stays, redrawn
                // from the cast start.
                lr_light.SetPosition(lr_light.positionCount - 1, _raycastStartPoint + _directionOfRay * 100);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;
            }
        }
    }

    /// <summary>
    /// Arcsine of 1/n, in degrees; for n = 1.5 this is about 41.81. A value of n below 1 pushes the
    /// argument past 1, and Mathf.Asin then returns NaN, which makes every incidence &lt;=
    /// criticalAngle test false.
    /// </summary>
    float GetCriticalAngle()
    {
        float angle = Mathf.Asin(1 / refractiveIndexOfGlass);
        angle *= Mathf.Rad2Deg;
        return angle;
    }
    //Get angle in degrees
    float GetRefractionAngle(float _incidentAngle, float _incidentMediumIndex, float _refractedMediumIndex)
    {
        _incidentAngle = _incidentAngle * Mathf.Deg2Rad; //To convert it to radians
        // Snell's law n1 sin θ1 = n2 sin θ2, solved for θ2 and returned in degrees between −90 and
        // 90. Going from a higher to a lower index the argument can pass 1, which is why the
        // callers check the critical angle first.
        float refractedAngle = Mathf.Asin((Mathf.Sin(_incidentAngle) * _incidentMediumIndex) / _refractedMediumIndex);
        refractedAngle = refractedAngle * Mathf.Rad2Deg;
        return refractedAngle;
    }

    float GetAngle(Vector3 _point0, Vector3 _point1, Vector3 _point2)
    {
        // Unsigned angle in degrees, from 0 to 180, at _point0 between the directions from _point1
        // and from _point2 toward it.
        return Vector3.Angle(_point0 - _point1, _point0 - _point2);
    }


    void AfterDrawing()
    {
        scr_prism.UpdateLabelObjects();
    }


    void OnLightToggleChange(bool _isOn)
    {
        // Turning the torch on resets the line to the origin point, and Update rebuilds the rest
        // on the next frame. Turning it off clears all points, and Update stops drawing.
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

    void OnShowNormalsToggle(bool _isOn)
    {
        // Takes effect on the next Update, which shows markers again only for the surfaces hit.
        isShowNormals = _isOn;
    }
}
