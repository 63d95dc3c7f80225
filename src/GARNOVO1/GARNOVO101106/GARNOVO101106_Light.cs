/*
 * Traces one light ray from a torch through a prism each frame and draws it with a LineRenderer.
 * While the torch is on, Update raycasts along the torch's up axis, and at each collider named
 * Collider0, Collider1 or Collider2 it applies Snell's law or total internal reflection, turns the
 * ray about the torch's forward axis, and appends the hit to the line, moving and showing that
 * face's normal marker. The on and show-normals flags come from static events of
 * GARNOVO101106_RefractionOfWhiteLightThroughPrism, and each frame ends by calling
 * UpdateLabelObjects on that component, found three parents up.
 */
using UnityEngine;
using PelmeLix;

public class GARNOVO101106_Light : MonoBehaviour
{
    #region VARIABLES

    [Header("Light data")]
    public float refractiveIndexOfGlass;
    public bool isShowNormals;
    /// <summary>
    /// When false, the normal markers keep their placed positions, and the refraction maths reads
    /// their child points from there rather than from the hit.
    /// </summary>
    public bool changePositionOfNormals = true;

    [Header("3D elements")]
    public Transform tr_torchDragObject;
    public Transform tr_lightOrigin;
    public Transform tr_normalZero;
    public Transform tr_normalOne;
    public Transform tr_normalTwo;

    [Header("Line renderer")]
    public Gradient     colorGradient_light;
    /// <summary>
    /// Every segment uses startWidth at both ends, except a path that ends in a ray sent 100 units
    /// past the prism, which narrows to endWidth.
    /// </summary>
    public float        startWidth;
    public float        endWidth;

    private GARNOVO101106_RefractionOfWhiteLightThroughPrism scr_prism;

    private LineRenderer    lr_light;
    private RaycastHit      raycastHit;

    private bool isTorchOn;

    private float criticalAngle;
    private float lengthOfLR;

    #endregion // VARIABLES


    #region BASE_FUNCTIONS

    void Start()
    {
        SetInitialParameters();
        SubscribeEvents();
    }
    private void OnDestroy()
    {
        UnsubscrieEvents();
    }

    #endregion // BASE_FUNCTIONS


    #region CUSTOM_FUNCTIONS
    private void SubscribeEvents()
    {
        GARNOVO101106_RefractionOfWhiteLightThroughPrism.OnLight += OnLightToggleChange;
        GARNOVO101106_RefractionOfWhiteLightThroughPrism.OnShowNormals += OnShowNormalsToggle;
    }
    private void UnsubscrieEvents()
    {
        GARNOVO101106_RefractionOfWhiteLightThroughPrism.OnLight -= OnLightToggleChange;
        GARNOVO101106_RefractionOfWhiteLightThroughPrism.OnShowNormals -= OnShowNormalsToggle;
    }

    private void SetInitialParameters()
    {
        // Depends on hierarchy: the component must sit on the great-grandparent, or AfterDrawing
        // fails every frame with a null reference.
        scr_prism = transform.parent.parent.parent.GetComponent<GARNOVO101106_RefractionOfWhiteLightThroughPrism>();

        lr_light = GetComponent<LineRenderer>();

        lr_light.positionCount = 1;
        lr_light.SetPosition(0, tr_lightOrigin.position);

        criticalAngle = GetCriticalAngle();

        lr_light.colorGradient = colorGradient_light;
    }

    void Update()
    {
        // All normals are hidden each frame and re-shown only for faces the ray hits this frame,
        // so markers never linger after the beam moves.
        tr_normalZero.gameObject.SetActive(false);
        tr_normalOne.gameObject.SetActive(false);
        tr_normalTwo.gameObject.SetActive(false);

        if(isTorchOn == false)
        {
            AfterDrawing();
            return;
        }

        // Recomputed each frame so changes to refractiveIndexOfGlass while running take effect.
        // Example: n = 1.5 gives asin(0.667) ≈ 41.8 degrees.
        criticalAngle = GetCriticalAngle();

        lr_light.positionCount = 2;
        lr_light.SetPosition(0, tr_lightOrigin.position);
        lr_light.startWidth = startWidth;
        lr_light.endWidth = startWidth;

        // The ray is cast from the drag object's position, while the first drawn point is
        // tr_lightOrigin, so the two start points can differ.
        Vector3 dir = tr_torchDragObject.up;
        Vector3 origin = tr_torchDragObject.position;

        if (Physics.Raycast(origin, dir, out raycastHit))
        {
            if (raycastHit.collider.name == "Collider0")
            {
                lr_light.positionCount = 2;
                lr_light.SetPosition(1, raycastHit.point);
                lr_light.startWidth = startWidth;
                lr_light.endWidth = startWidth;

                tr_normalZero.gameObject.SetActive(isShowNormals);
                if(changePositionOfNormals)
                {
                    tr_normalZero.position = raycastHit.point;
                }

                // Incidence angle at the entry face, measured between the normal's child 0 and the
                // torch position as seen from the hit; refraction goes from air, index 1, into
                // glass.
                float angleIn = GetAngle(raycastHit.point, tr_normalZero.GetChild(0).position, origin);
                float angleOut = GetRefractionAngle(angleIn, 1f, refractiveIndexOfGlass);
                float angleOutSign = angleOut;

                Vector3 prevDir = (tr_normalZero.GetChild(1).position - raycastHit.point);

                Vector3 downDir = (raycastHit.point - tr_normalZero.GetChild(0).position).normalized;
                Vector3 prevDownDir = (raycastHit.point - origin).normalized;

                // Finds which way to turn: the normal is turned by angleIn and compared with the
                // real incoming direction; if they match within Mathf.Approximately's small
                // tolerance the refraction angle keeps its sign, otherwise it is negated.
                Vector3 downDir_ = Quaternion.AngleAxis(angleIn, tr_torchDragObject.forward) * downDir;

                if (Mathf.Approximately(Vector3.Dot(prevDownDir, downDir_), 1f))
                {
                    angleOutSign *= 1f;
                }
                else
                {
                    angleOutSign *= -1f;
                }

                // The refracted direction is the normal's inward vector, from the hit toward child
                // 1, turned by the signed angle about the torch's forward axis.
                dir = Quaternion.AngleAxis(angleOutSign, tr_torchDragObject.forward) * prevDir;
                // Starting 0.01 along the new direction keeps the next raycast from hitting the
                // face it just left.
                origin = raycastHit.point + dir * 0.01f;

                if (Physics.Raycast(origin, dir, out raycastHit))
                {
                    if (raycastHit.collider.name == "Collider1")
                    {
                        lr_light.positionCount = 3;
                        lr_light.SetPosition(2, raycastHit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;

                        tr_normalOne.gameObject.SetActive(isShowNormals);
                        if(changePositionOfNormals)
                        {
                            tr_normalOne.position = raycastHit.point;
                        }

                        // Uses a 60-degree angle between the faces: the angle at the second face
                        // is 60 minus the first refraction angle. Example with n = 1.5 and 30
                        // degrees in: refraction 19.47, so 40.53 here, below the 41.8 critical
                        // angle, and the ray leaves at about 77.1 degrees.
                        angleIn = 60f - angleOut;
                        if(angleIn <= criticalAngle)
                        {
                            angleOut = GetRefractionAngle(angleIn, refractiveIndexOfGlass, 1f);
                            angleOutSign = angleOut;
                        }
                        else
                        {
                            // Past the critical angle the ray is reflected: the angle stays the
                            // same and the turn is 180 minus angleIn, which sends it back into the
                            // glass instead of out.
                            angleOut = angleIn;
                            angleOutSign = 180f - angleIn;
                        }

                        downDir = (raycastHit.point - tr_normalOne.GetChild(1).position).normalized;
                        prevDownDir = (raycastHit.point - origin).normalized;

                        downDir_ = Quaternion.AngleAxis(angleIn, tr_torchDragObject.forward) * downDir;

                        if (Mathf.Approximately(Vector3.Dot(prevDownDir, downDir_), 1f))
                        {
                            angleOutSign *= 1f;
                        }
                        else
                        {
                            angleOutSign *= -1f;
                        }

                        prevDir = (tr_normalOne.GetChild(0).position - raycastHit.point);
                        dir = Quaternion.AngleAxis(angleOutSign, tr_torchDragObject.forward) * prevDir;

                        lr_light.positionCount = 4;
                        // A far point 100 units along the new direction; it is replaced by the
                        // next hit if the ray meets Collider2 from inside.
                        lr_light.SetPosition(3, raycastHit.point + dir * 100f);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = endWidth;

                        origin = raycastHit.point + dir * 0.01f;
                        if(Physics.Raycast(origin, dir, out raycastHit))
                        {
                            if(raycastHit.collider.name == "Collider2")
                            {
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, raycastHit.point);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;

                                tr_normalTwo.gameObject.SetActive(isShowNormals);
                                if(changePositionOfNormals)
                                {
                                    tr_normalTwo.position = raycastHit.point;
                                }

                                // Reached only after Collider1, so this is the exit after a
                                // reflection at Collider1, and it adds a fifth point.
                                angleIn = 60f - angleOut;
                                if(angleIn <= criticalAngle)
                                {
                                    angleOut = GetRefractionAngle(angleIn, refractiveIndexOfGlass, 1f);
                                    angleOutSign = angleOut;
                                }
                                else
                                {
                                    angleOut = angleIn;
                                    angleOutSign = 180f - angleIn;
                                }

                                downDir = (raycastHit.point - tr_normalTwo.GetChild(1).position).normalized;
                                prevDownDir = (raycastHit.point - origin).normalized;

                                downDir_ = Quaternion.AngleAxis(angleIn, tr_torchDragObject.forward) * downDir;

                                if (Mathf.Approximately(Vector3.Dot(prevDownDir, downDir_), 1f))
                                {
                                    angleOutSign *= 1f;
                                }
                                else
                                {
                                    angleOutSign *= -1f;
                                }

                                prevDir = (tr_normalTwo.GetChild(0).position - raycastHit.point);
                                dir = Quaternion.AngleAxis(angleOutSign, tr_torchDragObject.forward) * prevDir;

                                lr_light.positionCount = 5;
                                lr_light.SetPosition(4, raycastHit.point + dir * 100f);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;
                            }
                            else
                            {
                                // Same far point as before; if the ray misses or hits anything
                                // other than Collider2, the path stays at four points.
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, origin + dir * 100f);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = endWidth;
                            }
                        }
                    }
                    else if (raycastHit.collider.name == "Collider2")
                    {
                        lr_light.positionCount = 3;
                        lr_light.SetPosition(2, raycastHit.point);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = startWidth;

                        tr_normalTwo.gameObject.SetActive(isShowNormals);
                        if(changePositionOfNormals)
                        {
                            tr_normalTwo.position = raycastHit.point;
                        }

                        // Entering through Collider2 directly, the sign of the first refraction
                        // picks whether the angle at that face is 60 minus or 60 plus the
                        // refraction angle.
                        if(angleOutSign < 0)
                        {
                            angleIn = 60f - angleOut;
                        }
                        else
                        {
                            angleIn = 60f + angleOut;
                        }
                        if(angleIn <= criticalAngle)
                        {
                            angleOut = GetRefractionAngle(angleIn, refractiveIndexOfGlass, 1f);
                            angleOutSign = angleOut;
                        }
                        else
                        {
                            angleOut = angleIn;
                            angleOutSign = 180f - angleIn;
                        }

                        downDir = (raycastHit.point - tr_normalTwo.GetChild(1).position).normalized;
                        prevDownDir = (raycastHit.point - origin).normalized;

                        downDir_ = Quaternion.AngleAxis(angleIn, tr_torchDragObject.forward) * downDir;

                        if (Mathf.Approximately(Vector3.Dot(prevDownDir, downDir_), 1f))
                        {
                            angleOutSign *= 1f;
                        }
                        else
                        {
                            angleOutSign *= -1f;
                        }

                        prevDir = (tr_normalTwo.GetChild(0).position - raycastHit.point);
                        dir = Quaternion.AngleAxis(angleOutSign, tr_torchDragObject.forward) * prevDir;

                        lr_light.positionCount = 4;
                        lr_light.SetPosition(3, raycastHit.point + dir * 100f);
                        lr_light.startWidth = startWidth;
                        lr_light.endWidth = endWidth;

                        origin = raycastHit.point + dir * 0.01f;
                        // Mirrors the Collider1 branch with the faces swapped: a reflected ray
                        // that reaches Collider1 gets a fifth point beyond it.
                        if(Physics.Raycast(origin, dir, out raycastHit))
                        {
                            if(raycastHit.collider.name == "Collider1")
                            {
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, raycastHit.point);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;

                                tr_normalOne.gameObject.SetActive(isShowNormals);
                                if(changePositionOfNormals)
                                {
                                    tr_normalOne.position = raycastHit.point;
                                }

                                angleIn = 60f - angleOut;
                                if(angleIn <= criticalAngle)
                                {
                                    angleOut = GetRefractionAngle(angleIn, refractiveIndexOfGlass, 1f);
                                    angleOutSign = angleOut;
                                }
                                else
                                {
                                    angleOut = angleIn;
                                    angleOutSign = 180f - angleIn;
                                }

                                downDir = (raycastHit.point - tr_normalOne.GetChild(1).position).normalized;
                                prevDownDir = (raycastHit.point - origin).normalized;

                                downDir_ = Quaternion.AngleAxis(angleIn, tr_torchDragObject.forward) * downDir;

                                if (Mathf.Approximately(Vector3.Dot(prevDownDir, downDir_), 1f))
                                {
                                    angleOutSign *= 1f;
                                }
                                else
                                {
                                    angleOutSign *= -1f;
                                }

                                prevDir = (tr_normalOne.GetChild(0).position - raycastHit.point);
                                dir = Quaternion.AngleAxis(angleOutSign, tr_torchDragObject.forward) * prevDir;

                                lr_light.positionCount = 5;
                                lr_light.SetPosition(4, raycastHit.point + dir * 100f);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = startWidth;
                            }
                            else
                            {
                                lr_light.positionCount = 4;
                                lr_light.SetPosition(3, origin + dir * 100f);
                                lr_light.startWidth = startWidth;
                                lr_light.endWidth = endWidth;
                            }
                        }
                    }
                }
            }
            else
            {
                // The ray hit something other than the entry face, or missed; either way the beam
                // is drawn straight for 100 units.
                lr_light.SetPosition(1, origin + dir * 100f);
            }
        }
        else
        {
            lr_light.SetPosition(1, origin + dir * 100f);
        }

        AfterDrawing();
    }

    private float GetCriticalAngle()
    {
        float criticalAngle;

        // Critical angle in degrees from asin(1/n), the limit past which the exit faces reflect
        // instead of refracting.
        criticalAngle = Mathf.Asin(1f / refractiveIndexOfGlass) * Mathf.Rad2Deg;

        return criticalAngle;
    }

    /// <summary>
    /// Snell's law n1 sin i = n2 sin r, in degrees; from glass to air, sin(i) times n above 1
    /// returns NaN, which is why the callers check the critical angle first.
    /// </summary>
    private float GetRefractionAngle(float _incidentAngle, float _incidentMediumIndex, float _refractedMediumIndex)
    {
        float refractedAngle;

        _incidentAngle *= Mathf.Deg2Rad;

        refractedAngle = Mathf.Asin(Mathf.Sin(_incidentAngle) * _incidentMediumIndex / _refractedMediumIndex);

        refractedAngle *= Mathf.Rad2Deg;

        return refractedAngle;
    }

    private float GetAngle(Vector3 _point0, Vector3 _point1, Vector3 _point2)
    {
        float angle;

        // The unsigned angle at _point0 between the directions to the other two points, from 0 to
        // 180 degrees.
        angle = Vector3.Angle(_point0 - _point1, _point0 - _point2);

        return angle;
    }

    private void AfterDrawing()
    {
        // Called each frame even with the torch off, so the labels follow the path's current
        // number of points.
        scr_prism.UpdateLabelObjects();
    }

    private void OnLightToggleChange(bool _isOn)
    {
        isTorchOn = _isOn;

        if(isTorchOn)
        {
            // Turning on leaves one point at the origin until the next Update draws the path;
            // turning off clears the line completely.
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

    #endregion // CUSTOM_FUNCTIONS
}
