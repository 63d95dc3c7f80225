using System;
using UnityEngine;
using PelmeLix;

/// <summary>
/// On the main camera: orbits it around a pivot, at a radius, with a pan offset. Simulations move it
/// (ChangeCameraTarget / Location / Window, MoveCameraTo, ZoomCameraTo, ResetCamera), and the user orbits,
/// zooms and pans it through InputManager's events, within orbitAngle, orbitRadius and pan. Each frame the
/// camera is placed from that view (blended in over a change's time) and OnCameraChange is raised when it moved.
/// Global, as some simulations name it without using PelmeLix.
/// </summary>
public class CameraManager : MonoBehaviour
{
    #region Types

    public enum Projection { Perspective, Orthographic }

    /// <summary>A minimum and a maximum.</summary>
    [Serializable]
    public class Range
    {
        public float minimum;
        public float maximum;

        public Range(float _minimum, float _maximum)
        {
            minimum = _minimum;
            maximum = _maximum;
        }
    }

    /// <summary>Ranges for x (horizontal: the orbit's yaw, or pan across) and y (vertical: the orbit's pitch, or pan up).</summary>
    [Serializable]
    public class Vec2_Range
    {
        public Range x;
        public Range y;

        public Vec2_Range(float _xMinimum, float _xMaximum, float _yMinimum, float _yMaximum)
        {
            x = new Range(_xMinimum, _xMaximum);
            y = new Range(_yMinimum, _yMaximum);
        }
    }

    /// <summary>The orbit's distance from its pivot: current, and the range the user may zoom within.</summary>
    [Serializable]
    public class Radius
    {
        public float minimum;
        public float maximum;
        public float current;

        public Radius(float _minimum, float _maximum, float _current)
        {
            minimum = _minimum;
            maximum = _maximum;
            current = _current;
        }
    }

    #endregion

    #region Public Static Fields

    public static Camera mainCamera;
    public static Transform tr_mainCamera;

    public static event EventManager.eventHandler OnCameraChange;

    // False: the simulation drives the camera itself, and the manager leaves it alone.
    public static bool isCameraManagerRequired = true;
    // The user orbits the camera by dragging.
    public static bool isManualRotationNeeded = true;
    // After a drag, the orbit runs on with the drag's speed and slows down.
    public static bool isAutoRotationNeeded = true;
    // The user pans the camera (right button drag, two fingers).
    public static bool isPanRequired = false;
    // The user zooms the camera (scroll wheel, pinch).
    public static bool isZoomRequired = true;

    // Degrees: x the yaw (around world up), y the pitch (positive looks down).
    public static Vec2_Range orbitAngle = DefaultOrbitAngle();
    public static Radius orbitRadius = DefaultOrbitRadius();
    // World units along the camera's right (x) and up (y).
    public static Vec2_Range pan = DefaultPan();

    #endregion

    #region Private Static Fields

    private static CameraManager instance;

    private const float rotationSpeed = 0.25f;          // degrees per pixel of drag
    private const float panSpeed = 0.05f;               // of the orbit radius, per unit of pan input
    private const float autoRotationDamping = 8f;       // per second
    private const float autoRotationStopSpeed = 1f;     // degrees per second
    private const float defaultChangeTime = 0.5f;

    // The view the camera is placed from
    private static Vector3 vec_pivot;
    private static float yaw;
    private static float pitch;
    private static Vector2 vec2_panOffset;

    // The view of the last placement, which ResetCamera and Views.Perspective return to
    private static Vector3 vec_homePivot;
    private static float homeYaw;
    private static float homePitch;
    private static float homeRadius;

    // Blending from where the camera was to the view
    private static bool isChanging;
    private static bool isChangeEased;
    private static float changeTime;
    private static float changeProgress;
    private static Vector3 vec_changeStartPosition;
    private static Quaternion qt_changeStartRotation;

    // The transform the pivot moves with
    private static Transform tr_follow;
    private static Vector3 vec_lastFollowPosition;

    // Dragging and the orbit that runs on after it
    private static Vector2 vec2_lastPointerPosition;
    private static Vector2 vec2_orbitSpeed;
    private static float lastDragTime;
    private static bool isAutoRotating;

    // Field of view and projection changes
    private static bool isFovChanging;
    private static float fovStart, fovTarget, fovTime, fovProgress;
    private static bool isProjectionChanging;
    private static Projection targetProjection;
    private static float sizeStart, sizeTarget, sizeTime, sizeProgress;

    #endregion

    #region Mono Behaviour Methods

    private void Awake()
    {
        instance = this;
        if (!TryGetComponent(out mainCamera))
        {
            mainCamera = Camera.main;
            if (mainCamera == null) mainCamera = GetComponent<Camera>();
        }
        tr_mainCamera = mainCamera.transform;

        // A new scene starts with the manager's defaults, not the last simulation's settings
        isCameraManagerRequired = true;
        isManualRotationNeeded = true;
        isAutoRotationNeeded = true;
        isPanRequired = false;
        isZoomRequired = true;
        orbitAngle = DefaultOrbitAngle();
        orbitRadius = DefaultOrbitRadius();
        pan = DefaultPan();

        isChanging = isFovChanging = isProjectionChanging = isAutoRotating = false;
        tr_follow = null;
        vec2_panOffset = Vector2.zero;

        // The view the scene's camera already has
        Vector3 _forward = tr_mainCamera.forward;
        SetView(tr_mainCamera.position + _forward * orbitRadius.current, tr_mainCamera.position, _forward);
        SetHome();
    }

    private void OnEnable()
    {
        InputManager.OnPrimaryInputDown += OnPrimaryInputDown;
        InputManager.OnPrimaryInputDrag += OnPrimaryInputDrag;
        InputManager.OnPrimaryInputDragEnded += OnPrimaryInputDragEnded;
        InputManager.OnZooming += OnZooming;
        InputManager.OnPanning += OnPanning;
    }

    private void OnDisable()
    {
        InputManager.OnPrimaryInputDown -= OnPrimaryInputDown;
        InputManager.OnPrimaryInputDrag -= OnPrimaryInputDrag;
        InputManager.OnPrimaryInputDragEnded -= OnPrimaryInputDragEnded;
        InputManager.OnZooming -= OnZooming;
        InputManager.OnPanning -= OnPanning;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    private void LateUpdate()
    {
        if (!isCameraManagerRequired || tr_mainCamera == null)
            return;

        float _deltaTime = Time.deltaTime;

        RunAutoRotation(_deltaTime);

        if (tr_follow != null)
        {
            // The placement's own view moves along, for ResetCamera
            Vector3 _moved = tr_follow.position - vec_lastFollowPosition;
            vec_pivot += _moved;
            vec_homePivot += _moved;
            vec_lastFollowPosition = tr_follow.position;
        }

        Vector3 _position;
        Quaternion _rotation;
        GetViewPose(out _position, out _rotation);

        if (isChanging)
        {
            changeProgress = changeTime > 0 ? changeProgress + _deltaTime / changeTime : 1f;
            if (changeProgress >= 1f)
            {
                isChanging = false;
            }
            else
            {
                float _t = isChangeEased ? Mathf.SmoothStep(0f, 1f, changeProgress) : changeProgress;
                _position = Vector3.Lerp(vec_changeStartPosition, _position, _t);
                _rotation = Quaternion.Slerp(qt_changeStartRotation, _rotation, _t);
            }
        }

        bool _isChanged = false;
        if (tr_mainCamera.position != _position || tr_mainCamera.rotation != _rotation)
        {
            tr_mainCamera.position = _position;
            tr_mainCamera.rotation = _rotation;
            _isChanged = true;
        }

        _isChanged |= RunFovChange(_deltaTime);
        _isChanged |= RunProjectionChange(_deltaTime);

        if (_isChanged)
            EventManager.EventTrigger(OnCameraChange);
    }

    #endregion

    #region Camera Placement

    /// <summary>
    /// Moves the camera to the location's position over the time, turning it to look at the target; the target
    /// becomes the orbit's pivot and the location's distance from it the orbit radius.
    /// </summary>
    /// <param name="_isEaseNeeded">Eases in and out, or moves at an even speed.</param>
    /// <param name="_isTargetFollowed">The pivot then moves with the target, the camera keeping its offset.</param>
    public static void ChangeCameraTarget(Transform _tr_location, Transform _tr_target, float _time = 1f, bool _isEaseNeeded = true, bool _isTargetFollowed = false)
    {
        if (_tr_location == null)
            return;

        Vector3 _location = _tr_location.position;
        Vector3 _target = _tr_target != null ? _tr_target.position : _location + _tr_location.forward * orbitRadius.current;
        SetView(_target, _location, _tr_location.forward);
        vec2_panOffset = Vector2.zero;
        SetHome();
        Follow(_isTargetFollowed ? _tr_target : null);
        StartChange(_time, _isEaseNeeded);
    }

    /// <summary>
    /// Moves the camera to the location's position and direction over the time; the orbit's pivot lies ahead of it
    /// at the current orbit radius.
    /// </summary>
    /// <param name="_isEaseNeeded">Eases in and out, or moves at an even speed.</param>
    /// <param name="bIsParent">The camera then moves with the location, as if it were the camera's parent.</param>
    public static void ChangeCameraLocation(Transform _tr_location, float _time = 1f, bool _isEaseNeeded = true, bool bIsParent = false)
    {
        if (_tr_location == null)
            return;

        Vector3 _forward = _tr_location.forward;
        SetView(_tr_location.position + _forward * orbitRadius.current, _tr_location.position, _forward);
        vec2_panOffset = Vector2.zero;
        SetHome();
        Follow(bIsParent ? _tr_location : null);
        StartChange(_time, _isEaseNeeded);
    }

    /// <summary>
    /// Frames a window: moves the camera to the location over the time, looking at the target, and lets the user
    /// pan across it when asked.
    /// </summary>
    public static void ChangeCameraWindow(Transform _tr_location, Transform _tr_target, float _time = 1f, bool _isPanRequired = false)
    {
        ChangeCameraTarget(_tr_location, _tr_target, _time);
        isPanRequired = _isPanRequired;
    }

    /// <summary>Turns the orbit to look from a side of the pivot, or back to the last placement's direction.</summary>
    public static void MoveCameraTo(Views _view, float _time = defaultChangeTime)
    {
        switch (_view)
        {
            case Views.Top:
                yaw = 0f; pitch = 90f;
                break;
            case Views.Front:
                yaw = 0f; pitch = 0f;
                break;
            case Views.Left:
                yaw = 90f; pitch = 0f;
                break;
            case Views.Right:
                yaw = -90f; pitch = 0f;
                break;
            case Views.Perspective:
                yaw = homeYaw; pitch = homePitch;
                break;
        }
        StartChange(_time, true);
    }

    /// <summary>Moves the camera to the radius from the pivot over the time.</summary>
    public static void ZoomCameraTo(float _radius, float _time = defaultChangeTime)
    {
        orbitRadius.current = _radius;
        StartChange(_time, true);
    }

    public static void SetCameraOrbitRadius(float _minimum, float _maximum, float _current)
    {
        orbitRadius = new Radius(_minimum, _maximum, _current);
        StartChange(defaultChangeTime, true);
    }

    /// <summary>The range of the pan offset; the offset is kept within it.</summary>
    public static void SetCameraPan(float _xMinimum, float _xMaximum, float _yMinimum, float _yMaximum)
    {
        pan = new Vec2_Range(_xMinimum, _xMaximum, _yMinimum, _yMaximum);
        vec2_panOffset = ClampPan(vec2_panOffset);
    }

    /// <summary>Back to the last placement's view, undoing the user's orbit, zoom and pan.</summary>
    public static void ResetCamera()
    {
        vec_pivot = vec_homePivot;
        yaw = homeYaw;
        pitch = homePitch;
        orbitRadius.current = homeRadius;
        vec2_panOffset = Vector2.zero;
        StartChange(defaultChangeTime, true);
    }

    #endregion

    #region Lens

    /// <summary>Changes the perspective camera's vertical field of view to the degrees over the time.</summary>
    public static void SetCameraFOV(float _fieldOfView, float _time)
    {
        if (mainCamera == null)
            return;

        fovStart = mainCamera.fieldOfView;
        fovTarget = _fieldOfView;
        fovTime = _time;
        fovProgress = 0f;
        isFovChanging = true;
        if (instance == null) RunFovChange(0f);
    }

    /// <summary>
    /// Changes the projection over the time. To orthographic: the view first keeps the size it has at the pivot,
    /// then its half height goes to the size. To perspective: the size goes back to the perspective view's at the
    /// pivot, then the camera turns perspective.
    /// </summary>
    public static void ChangeProjectionTo(Projection _projection, float _orthographicSize, float _time)
    {
        if (mainCamera == null)
            return;

        float _perspectiveSize = orbitRadius.current * Mathf.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        targetProjection = _projection;
        if (_projection == Projection.Orthographic)
        {
            sizeStart = mainCamera.orthographic ? mainCamera.orthographicSize : _perspectiveSize;
            sizeTarget = _orthographicSize;
            mainCamera.orthographicSize = sizeStart;
            mainCamera.orthographic = true;
        }
        else
        {
            sizeStart = mainCamera.orthographic ? mainCamera.orthographicSize : _perspectiveSize;
            sizeTarget = _perspectiveSize;
        }
        sizeTime = _time;
        sizeProgress = 0f;
        isProjectionChanging = true;
        if (instance == null) RunProjectionChange(0f);
    }

    private static bool RunFovChange(float _deltaTime)
    {
        if (!isFovChanging)
            return false;

        fovProgress = fovTime > 0 ? fovProgress + _deltaTime / fovTime : 1f;
        if (fovProgress >= 1f)
        {
            fovProgress = 1f;
            isFovChanging = false;
        }
        mainCamera.fieldOfView = Mathf.Lerp(fovStart, fovTarget, fovProgress);
        return true;
    }

    private static bool RunProjectionChange(float _deltaTime)
    {
        if (!isProjectionChanging)
            return false;

        sizeProgress = sizeTime > 0 ? sizeProgress + _deltaTime / sizeTime : 1f;
        if (sizeProgress >= 1f)
        {
            sizeProgress = 1f;
            isProjectionChanging = false;
        }
        mainCamera.orthographicSize = Mathf.Lerp(sizeStart, sizeTarget, Mathf.SmoothStep(0f, 1f, sizeProgress));
        if (!isProjectionChanging && targetProjection == Projection.Perspective)
            mainCamera.orthographic = false;
        return true;
    }

    #endregion

    #region Input

    private static void OnPrimaryInputDown(PointerData _pointerData)
    {
        vec2_lastPointerPosition = _pointerData.screenPosition;
        isAutoRotating = false;
    }

    private static void OnPrimaryInputDrag(PointerData _pointerData)
    {
        Vector2 _delta = _pointerData.screenPosition - vec2_lastPointerPosition;
        vec2_lastPointerPosition = _pointerData.screenPosition;

        // A drag that holds an object moves that object, not the camera
        if (!isCameraManagerRequired || !isManualRotationNeeded || isChanging || _pointerData.pressingObject != null)
        {
            vec2_orbitSpeed = Vector2.zero;
            return;
        }

        float _previousYaw = yaw, _previousPitch = pitch;
        Orbit(_delta.x * rotationSpeed, -_delta.y * rotationSpeed);

        float _deltaTime = Mathf.Max(Time.deltaTime, 0.0001f);
        vec2_orbitSpeed = new Vector2(Mathf.DeltaAngle(_previousYaw, yaw), pitch - _previousPitch) / _deltaTime;
        lastDragTime = Time.time;
    }

    private static void OnPrimaryInputDragEnded(PointerData _pointerData)
    {
        // Only a drag still moving when released runs on
        isAutoRotating = isAutoRotationNeeded && Time.time - lastDragTime <= 0.1f && vec2_orbitSpeed.magnitude > autoRotationStopSpeed;
    }

    private static void OnZooming(float _delta)
    {
        if (!isCameraManagerRequired || !isZoomRequired || isChanging || mainCamera == null)
            return;

        if (mainCamera.orthographic)
        {
            mainCamera.orthographicSize = Mathf.Max(0.01f, mainCamera.orthographicSize * (1f - _delta));
            EventManager.EventTrigger(OnCameraChange);
        }
        else
        {
            float _range = Mathf.Max(orbitRadius.maximum - orbitRadius.minimum, 0.01f);
            orbitRadius.current = Mathf.Clamp(orbitRadius.current - _delta * _range, orbitRadius.minimum, orbitRadius.maximum);
        }
    }

    private static void OnPanning(Vector3 _delta)
    {
        if (!isCameraManagerRequired || !isPanRequired || isChanging)
            return;

        // The scene follows the pointer: the camera moves the other way
        vec2_panOffset = ClampPan(vec2_panOffset - new Vector2(_delta.x, _delta.y) * panSpeed * orbitRadius.current);
    }

    private static void RunAutoRotation(float _deltaTime)
    {
        if (!isAutoRotating)
            return;

        if (!isAutoRotationNeeded || !isManualRotationNeeded || isChanging || vec2_orbitSpeed.magnitude < autoRotationStopSpeed)
        {
            isAutoRotating = false;
            return;
        }

        Orbit(vec2_orbitSpeed.x * _deltaTime, vec2_orbitSpeed.y * _deltaTime);
        vec2_orbitSpeed *= Mathf.Exp(-autoRotationDamping * _deltaTime);
    }

    private static void Orbit(float _yawDelta, float _pitchDelta)
    {
        yaw = ClampAngle(yaw + _yawDelta, orbitAngle.x.minimum, orbitAngle.x.maximum);
        pitch = ClampAngle(pitch + _pitchDelta, orbitAngle.y.minimum, orbitAngle.y.maximum);
    }

    #endregion

    #region View

    /// <summary>The pivot, and the yaw, pitch and radius of a camera at the position looking at it.</summary>
    private static void SetView(Vector3 _pivot, Vector3 _cameraPosition, Vector3 _fallbackForward)
    {
        Vector3 _offset = _pivot - _cameraPosition;
        float _distance = _offset.magnitude;
        Vector3 _direction = _distance > 0.0001f ? _offset / _distance : _fallbackForward.normalized;
        if (_distance <= 0.0001f)
        {
            _distance = orbitRadius.current;
            _pivot = _cameraPosition + _direction * _distance;
        }

        vec_pivot = _pivot;
        yaw = Mathf.Atan2(_direction.x, _direction.z) * Mathf.Rad2Deg;
        pitch = -Mathf.Asin(Mathf.Clamp(_direction.y, -1f, 1f)) * Mathf.Rad2Deg;
        orbitRadius.current = _distance;
        isAutoRotating = false;
    }

    private static void SetHome()
    {
        vec_homePivot = vec_pivot;
        homeYaw = yaw;
        homePitch = pitch;
        homeRadius = orbitRadius.current;
    }

    private static void Follow(Transform _tr_follow)
    {
        tr_follow = _tr_follow;
        if (tr_follow != null)
            vec_lastFollowPosition = tr_follow.position;
    }

    private static void GetViewPose(out Vector3 _position, out Quaternion _rotation)
    {
        _rotation = Quaternion.Euler(pitch, yaw, 0f);
        Vector3 _pannedPivot = vec_pivot + _rotation * new Vector3(vec2_panOffset.x, vec2_panOffset.y, 0f);
        _position = _pannedPivot - _rotation * Vector3.forward * orbitRadius.current;
    }

    /// <summary>From where the camera is now to the view, over the time; at once without a manager in the scene.</summary>
    private static void StartChange(float _time, bool _isEased)
    {
        isAutoRotating = false;
        if (tr_mainCamera == null)
            return;

        if (instance == null)
        {
            Vector3 _position;
            Quaternion _rotation;
            GetViewPose(out _position, out _rotation);
            tr_mainCamera.position = _position;
            tr_mainCamera.rotation = _rotation;
            EventManager.EventTrigger(OnCameraChange);
            return;
        }

        vec_changeStartPosition = tr_mainCamera.position;
        qt_changeStartRotation = tr_mainCamera.rotation;
        changeTime = _time;
        changeProgress = 0f;
        isChangeEased = _isEased;
        isChanging = true;
    }

    private static Vector2 ClampPan(Vector2 _offset)
    {
        return new Vector2(Mathf.Clamp(_offset.x, pan.x.minimum, pan.x.maximum), Mathf.Clamp(_offset.y, pan.y.minimum, pan.y.maximum));
    }

    /// <summary>The angle within the range, taking whole turns into account; a range of a turn or more does not limit it.</summary>
    private static float ClampAngle(float _angle, float _minimum, float _maximum)
    {
        if (_maximum - _minimum >= 360f)
            return Mathf.Repeat(_angle + 180f, 360f) - 180f;

        for (int i = -2; i <= 2; i++)
        {
            float _turned = _angle + 360f * i;
            if (_turned >= _minimum && _turned <= _maximum)
                return _turned;
        }

        return Mathf.Abs(Mathf.DeltaAngle(_angle, _minimum)) < Mathf.Abs(Mathf.DeltaAngle(_angle, _maximum)) ? _minimum : _maximum;
    }

    private static Vec2_Range DefaultOrbitAngle() { return new Vec2_Range(-360f, 360f, -90f, 90f); }
    private static Radius DefaultOrbitRadius() { return new Radius(5f, 10f, 7.5f); }
    private static Vec2_Range DefaultPan() { return new Vec2_Range(-5f, 5f, -5f, 5f); }

    #endregion
}
