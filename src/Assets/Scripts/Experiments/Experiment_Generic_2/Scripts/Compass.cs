/*
 * Lets the user drag a compass across a "Plane" layer surface around a fixed target. The "Needle"
 * child turns by the serialized interaction type: toward a bar magnet, around a straight
 * conductor, or to a fixed north or south heading. Update reads mouse input, updates a clamped
 * goal position, eases the compass toward it, then aims the needle each frame. In NeedleDeflection
 * mode Update does nothing, and the needle moves only through NeedDeflection, which plays a damped
 * swing. The target position is read once in OnEnable, so a target that moves later is not
 * followed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelmeLix;

public class Compass : MonoBehaviour 
{
    private Transform tr_needle;
    [SerializeField]
    private MovementBounds movementBounds;
    [SerializeField]
    private TargetType interactionType;
    [SerializeField]
    private Transform tr_target;

    private Vector3 vec_compassPosition;
    /// <summary>
    /// Every needle rotation reuses this X and Z, so only the yaw ever changes.
    /// </summary>
    private Vector3 vec_initialAngleOfNeedle;
    private Vector3 vec_targetPosition;
    private Vector3 vec_offset;
    private float angle;
    /// <summary>
    /// True from a press on this compass until any release or SetPosition. Drags move the compass
    /// only while it is set.
    /// </summary>
    private bool selfSelected;
    private string str_nameOfThis;
    private UISignifiers uisignifier;
    /// <summary>
    /// Checked before the interaction type. While true, the needle eases to yaw 180 and the
    /// selected behaviour is skipped.
    /// </summary>
    public bool pointToMagneticNorth;
    /// <summary>
    /// Flips the headings used in the straight-conductor and north-or-south modes.
    /// </summary>
    [HideInInspector]
    public bool isDirectionReversed;

    private void OnEnable()
    {
        str_nameOfThis = transform.name;
        // Seeds the goal position, so MoveCompass holds the compass still until a drag sets a new
        // one. The goal's height is never changed afterwards.
        vec_compassPosition = transform.position;

        if(tr_target != null)
        {
            vec_targetPosition = tr_target.position;
        }
    }

    private void OnDisable()
    {
        // Gives camera rotation back if the compass is disabled mid-drag, when OnPointerUp would
        // no longer run.
        CameraManager.isManualRotationNeeded = true;
    }

    private void Start () 
	{
        uisignifier = GetComponent<UISignifiers>();
        tr_needle = transform.Find("Needle");
        vec_initialAngleOfNeedle = tr_needle.rotation.eulerAngles;
        // Shows the signifier after half a second; any drag frame stops it.
        Invoke("ShowSignifier", 0.5f);
    }

    private void ShowSignifier()
    {
        if(uisignifier != null)
        {
            uisignifier.Show();
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void Update () 
	{
        if(interactionType != TargetType.NeedleDeflection)
        {
            // Down, up and held are checked in that order, and GetMouseButton is also true on the
            // press frame. A press therefore selects and drags the compass in the same frame.
            if(Input.GetMouseButtonDown(0))
            {
                OnPointerDown(Input.mousePosition);
            }
            
            if(Input.GetMouseButtonUp(0))
            {
                OnPointerUp(Input.mousePosition);
            }

            if(Input.GetMouseButton(0))
            {
                OnDrag(Input.mousePosition);
            }

            if(pointToMagneticNorth)
            {
                PointToMagneticNorth();
            }
            else
            {
                PerformSeletedBehaviour();
            }
        }
    }

    private void OnPointerDown(Vector3 _screenPosition)
    {
        Ray _ray = Camera.main.ScreenPointToRay(_screenPosition);
        RaycastHit _hit;

        // Casts up to 100 units against the Plane layer only, so the compass needs a collider on
        // that layer. The compass is picked when the hit object's name equals its own.
        if (Physics.Raycast (_ray, out _hit, 100, 1 << LayerMask.NameToLayer("Plane")))
        {
            if (_hit.transform != null && _hit.transform.name == str_nameOfThis)
            {
                selfSelected = true;
                // The offset from the hit point to the compass centre keeps the grab point under
                // the cursor while dragging.
                vec_offset = this.transform.position - _hit.point;
            }
        }
    }

    private void OnPointerUp(Vector3 _screenPosition)
    {
        // Any release, over the compass or not, ends selection and restores camera rotation.
        CameraManager.isManualRotationNeeded = true;
        selfSelected = false;
    }

    private void OnDrag(Vector3 _screenPosition)
    {
        if (selfSelected)
        {
            if(uisignifier != null)
            {
                uisignifier.Stop();
            }

            CalculateCompassPosition(_screenPosition);
            MoveCompass();
        }
    }

    private void CalculateCompassPosition(Vector3 _screenPosition)
    {
        Ray _ray = Camera.main.ScreenPointToRay(_screenPosition);
        Vector2 _mouseWorldPosition = Camera.main.ScreenToWorldPoint(_screenPosition);
        RaycastHit _hit;

        if (Physics.Raycast(_ray, out _hit, 100, 1 << LayerMask.NameToLayer("Plane")))
        {
            if (_hit.transform != null)
            {
                // Holds the camera still while the compass is dragged.
                CameraManager.isManualRotationNeeded = false;

                // If the cursor's hit point lies in the rectangle of half-sizes targetSize around
                // the target (x on world X, y on world Z), the goal is left unchanged. This keeps
                // the compass from being dragged onto the target.
                if(_hit.point.x < vec_targetPosition.x + movementBounds.targetSize.x && _hit.point.x > vec_targetPosition.x - movementBounds.targetSize.x &&
                        _hit.point.z < vec_targetPosition.z + movementBounds.targetSize.y && _hit.point.z > vec_targetPosition.z - movementBounds.targetSize.y)
                {
                    return;
                }

                // Otherwise the goal is clamped to the rectangle of half-sizes outerBounds. For a
                // target at x 0 with outerBounds.x 2, a hit plus offset at x 3 gives 2.
                vec_compassPosition.x = Mathf.Clamp(_hit.point.x + vec_offset.x, vec_targetPosition.x - movementBounds.outerBounds.x, vec_targetPosition.x + movementBounds.outerBounds.x);
                vec_compassPosition.z = Mathf.Clamp(_hit.point.z + vec_offset.z, vec_targetPosition.z - movementBounds.outerBounds.y, vec_targetPosition.z + movementBounds.outerBounds.y);

            }
        }
    }

    private void MoveCompass()
    {
        // The factor 30 times frame time closes about half the remaining gap per frame at 60
        // frames per second.
        transform.position = Vector3.Lerp(transform.position, vec_compassPosition, 30.0f * Time.deltaTime);
    }

    private void PointToMagneticNorth()
    {
        tr_needle.rotation = Quaternion.Lerp(tr_needle.rotation, Quaternion.Euler(vec_initialAngleOfNeedle.x, 180, vec_initialAngleOfNeedle.z), 7.0f * Time.deltaTime);
    }

    private void PerformSeletedBehaviour()
    {
        switch(interactionType)
        {
            case TargetType.BarMagnet:
                PointToBarMagnet();
                break;

            case TargetType.StraightMagneticField:
                PointToStraightConductor(vec_targetPosition);
                break;

            case TargetType.NeedleDeflection:
                PointToNorthOrSouth();
                break;
        }
    }

    private void PointToBarMagnet()
    {
        // Skipped only when the compass is beyond effectorBounds on both axes at once. Being
        // within range on either axis keeps the needle updating.
        if(Mathf.Abs(transform.position.x - vec_targetPosition.x) > movementBounds.effectorBounds.x && Mathf.Abs(transform.position.z - vec_targetPosition.z) > movementBounds.effectorBounds.y)
        {
            return;
        }
        
        // Direction from the target to the needle in degrees, from -180 to 180, with 0 along world
        // +X and 90 along +Z.
        float _angle = Mathf.Atan2(tr_needle.position.z - vec_targetPosition.z, tr_needle.position.x - vec_targetPosition.x) * Mathf.Rad2Deg;

        _angle = AngleCorrection(_angle);

        Quaternion _rotation = tr_needle.rotation;
        // The corrected angle is doubled and offset by 90 before negation, so a corrected 45
        // degrees gives yaw -180.
        _rotation = Quaternion.Euler(vec_initialAngleOfNeedle.x, -(_angle * 2 + 90), vec_initialAngleOfNeedle.z);

        tr_needle.rotation = Quaternion.Lerp(tr_needle.rotation, _rotation, 7.0f * Time.deltaTime);
    }

    /// <summary>
    /// Remaps the angle band by band through Utilities.GetLinearValue. The breakpoints 0, 35, 90,
    /// 140 and 180 are paired with 0, 70, 90, 110 and 180. Negative angles use the mirrored bands,
    /// and every value atan2 can return falls in exactly one band.
    /// </summary>
    private float AngleCorrection(float _angle)
    {
        if (_angle <= 180 && _angle >= 140)
            _angle = Utilities.GetLinearValue(180, 140, 180, 110, _angle);
        else if (_angle < 140 && _angle >= 90)
            _angle = Utilities.GetLinearValue(140, 90, 110, 90, _angle);
        else if (_angle < 90 && _angle >= 35)
            _angle = Utilities.GetLinearValue(90, 35, 90, 70, _angle);
        else if (_angle < 35 && _angle >= 0)
            _angle = Utilities.GetLinearValue(35, 0, 70, 0, _angle);
        else if (_angle <= -140 && _angle >= -180)
            _angle = Utilities.GetLinearValue(-180, -140, -180, -110, _angle);
        else if (_angle < -90 && _angle >= -140)
            _angle = Utilities.GetLinearValue(-140, -90, -110, -90, _angle);
        else if (_angle < -35 && _angle >= -90)
            _angle = Utilities.GetLinearValue(-90, -35, -90, -70, _angle);
        else if (_angle < 0 && _angle >= -35)
            _angle = Utilities.GetLinearValue(-35, 0, -70, 0, _angle);

        return _angle;
    }

    private void PointToStraightConductor(Vector3 _targetPos)
    {
        if(Mathf.Abs(transform.position.x - _targetPos.x) > movementBounds.effectorBounds.x && Mathf.Abs(transform.position.z - _targetPos.z) > movementBounds.effectorBounds.y)
        {
            return;
        }
        
        float _angle = Mathf.Atan2(tr_needle.position.z - _targetPos.z, tr_needle.position.x - _targetPos.x) * Mathf.Rad2Deg;

        // Shifts the angle into 0 to 360, so -90 becomes 270.
        _angle = _angle < 0 ? _angle + 360 : _angle;

        Quaternion _rotation = tr_needle.rotation;
        // With the needle on the +Z side of the conductor the angle is 90. That gives yaw -270, or
        // -90 when isDirectionReversed is set.
        _rotation = Quaternion.Euler(vec_initialAngleOfNeedle.x, isDirectionReversed? -_angle : -(_angle + 180), vec_initialAngleOfNeedle.z);

        tr_needle.rotation = Quaternion.Lerp(tr_needle.rotation, _rotation, 7.0f * Time.deltaTime);
    }

    private void PointToNorthOrSouth()
    {
        Quaternion _rotation = tr_needle.rotation;
        // A fixed heading of yaw 180, or 0 when isDirectionReversed is set.
        _rotation = Quaternion.Euler(vec_initialAngleOfNeedle.x, isDirectionReversed? 0 : 180, vec_initialAngleOfNeedle.z);

        tr_needle.rotation = Quaternion.Lerp(tr_needle.rotation, _rotation, 7.0f * Time.deltaTime);
    }

    public void NeedDeflection(float _angle)
    {
        // Started and stopped by name, so a new call cancels the swing in progress and restarts
        // from wherever the needle is.
        StopCoroutine("RotateNeedle");
        StartCoroutine("RotateNeedle", _angle);
    }

    /// <summary>
    /// _angle is an absolute world yaw. The needle first moves to _angle plus 10 in 0.15 seconds.
    /// It then swings alternately to a lower and an upper bound, each moving one degree toward
    /// _angle after use, and each swing takes 0.1 seconds.
    /// </summary>
    private IEnumerator RotateNeedle(float _angle)
    {
        float _maxAngle = _angle + 10;  //Anticlockwise rotation for positive angle //Clockwise rotation for negative angle
        float _minAngle = _angle - 10;
        
        float _t = 0;

        Quaternion _startRotation = tr_needle.rotation;
        Quaternion _endRotation = Quaternion.Euler(vec_initialAngleOfNeedle.x, _maxAngle, vec_initialAngleOfNeedle.z);

        while(_t < 1.0f)
        {
            _t += Time.deltaTime / 0.15f;

            tr_needle.rotation = Quaternion.Lerp(_startRotation, _endRotation, _t);
            yield return null;
        }

        // For _angle 30 the needle visits 40, then 20, 40, 21, 39, 22, 38 and so on up to 29, 31
        // and finally 30. That last value ends the loop after 21 swings.
        float _currentAngle = _maxAngle;
        for(int i = 0; _angle != _currentAngle; i++)
        {
            if(i % 2 == 0)
            {
                _currentAngle = _minAngle;
                _minAngle ++;

                // Clamping keeps each bound from passing _angle, so _currentAngle eventually
                // equals it exactly and the inequality test ends the loop.
                if(_minAngle > _angle)
                {
                    _minAngle = _angle;
                }
            }
            else
            {
                _currentAngle = _maxAngle;
                _maxAngle --;

                if(_maxAngle < _angle)
                {
                    _maxAngle = _angle;
                }
            }

            _startRotation = tr_needle.rotation;
            _endRotation = Quaternion.Euler(vec_initialAngleOfNeedle.x, _currentAngle, vec_initialAngleOfNeedle.z);

            _t = 0;

            while(_t < 1.0f)
            {
                _t += Time.deltaTime / 0.1f;
                tr_needle.rotation = Quaternion.Lerp(_startRotation, _endRotation, _t);
                yield return null;
            }
        }
    }

    public void SetPosition(Vector3 _position)
    {
        // Setting both the goal and the transform places the compass at once; setting only the
        // transform would let MoveCompass pull it back to the old goal. Clearing selfSelected also
        // cancels any drag.
        selfSelected = false;
        vec_compassPosition = _position;
        transform.position = _position;
    }

    /// <summary>
    /// Serialized half-sizes, with x on world X and y on world Z. targetSize is the zone the
    /// compass cannot enter, outerBounds the limit it is clamped to, and effectorBounds the range
    /// within which the needle follows the target.
    /// </summary>
    [System.Serializable]
    private struct MovementBounds
    {
        public Vector2 targetSize;
        public Vector2 outerBounds;
        public Vector2 effectorBounds;
    }

    private enum TargetType
    {
        BarMagnet,
        StraightMagneticField,
        NeedleDeflection
    }
}
