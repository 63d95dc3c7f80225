/*
 * Makes a rigidbody float or sink in a liquid and can let the user drag it with the mouse inside a
 * box. The first OnEnable records the starting pose, and each later enable restores that pose,
 * makes the body kinematic and clears its drag. When the body is non-kinematic and not being
 * dragged, Update compares liquidDensity with objectDensity. It then either pushes upward with a
 * capped force at an offset point, or raises the drag once the body passes below waterLevel.
 * Dragging runs on InputManager events, gated by isObjectDraggable and by SetDraggingTo.
 */
using PelmeLix;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class GARNOVO091006_FloatingObject : MonoBehaviour
{
    #region Serialized Fields

    [Header("Object")]

    [SerializeField]
    private float objectDensity = 0.5f;

    [SerializeField]
    private float damp = 1f;

    /// <summary>
    /// Local-space offset from the object's position to the point where buoyancy is applied; an
    /// off-centre point adds torque as well as lift.
    /// </summary>
    [SerializeField]
    private Vector3 direction = new Vector3(0.5f, 0.0f, 0.5f);

    [SerializeField]
    private float maximumUpwardForce = 10f;

    /// <summary>
    /// Float divides by this value, so it must be non-zero.
    /// </summary>
    [SerializeField]
    private float floatHeight;

    [SerializeField]
    private float waterLevel;

    [Header("Liquid")]

    [SerializeField]
    private float liquidDensity = 1f;

    [Header("Drag")]

    [SerializeField]
    private bool isObjectDraggable;

    [SerializeField]
    private Texture2D tex_cursorHover;

    [SerializeField]
    private Texture2D tex_cursorDrag;

    [SerializeField]
    private LayerMask lm_hitLayer;

    [SerializeField]
    private float minX;

    [SerializeField]
    private float maxX;

    [SerializeField]
    private float minY;

    [SerializeField]
    private float maxY;

    [SerializeField]
    private float minZ;

    [SerializeField]
    private float maxZ;

    [SerializeField]
    private Transform tr_dragEndPosition;

    #endregion

    #region Internal Variables

    private Vector2 vec2_cursorHotSpot = new Vector2(0f, 0f);
    private Rigidbody rb_object;
    private UISignifiers scr_uiSignifier;

    private Vector3 vec_forceApplyingPoint;
    /// <summary>
    /// Cleared while the object is dragged so the float and sink behaviour pauses.
    /// </summary>
    private bool isUpdate = true;
    /// <summary>
    /// Latch that lets Sink change the drag only once per enable.
    /// </summary>
    private bool isForceApplied;

    private Vector3 vec_intialPosition;
    private Quaternion qt_intialRotation;
    private bool isInitialParametersSet;

    #endregion

    #region Drag Variables

    private bool isDraggable;
    private bool isDragStarted;

    private Vector3 vec_dragStartPosition;
    private Vector3 vec_dragOffset;
    private Quaternion qt_dragStartRotation;

    #endregion

    #region Unity Functions

    /// <summary>
    /// The first enable captures the pose set in the scene. Later enables, such as when the
    /// buoyancy controller reselects this object with SetActive, reset the object to that pose.
    /// </summary>
    private void OnEnable()
    {
        if (isInitialParametersSet)
        {
            Initialize();
        }
        else
        {
            GetReferences();
            SetInitialParameters();
            isInitialParametersSet = true;
        }
    }

    private void Initialize()
    {
        // Kinematic again so the object waits for the next drop, and drag goes back to 0 to undo
        // the 25 set by Sink.
        rb_object.isKinematic = true;
        rb_object.drag = 0.0f;
        SetDraggingTo(false);
        transform.position = vec_intialPosition;
        transform.rotation = qt_intialRotation;
        isForceApplied = false;
    }

    private void GetReferences()
    {
        rb_object = GetComponent<Rigidbody>();
        scr_uiSignifier = GetComponent<UISignifiers>();
    }

    private void SetInitialParameters()
    {
        vec_intialPosition = transform.position;
        qt_intialRotation = transform.rotation;
    }

    /// <summary>
    /// Subscribes only when isObjectDraggable is set, and OnDestroy checks the same flag, so the
    /// flag must not change at runtime or the subscriptions become unbalanced.
    /// </summary>
    private void Start()
    {
        if (isObjectDraggable)
        {
            SubscribeEvents();
        }
    }

    private void SubscribeEvents()
    {
        InputManager.OnPrimaryInputDragStarted += OnDragStart;
        InputManager.OnPrimaryInputDrag += OnDrag;
        InputManager.OnPrimaryInputDragEnded += OnDragEnd;
    }

    private void OnDestroy()
    {
        if (isObjectDraggable)
        {
            UnsubscribeEvents();
        }
    }

    private void UnsubscribeEvents()
    {
        InputManager.OnPrimaryInputDragStarted -= OnDragStart;
        InputManager.OnPrimaryInputDrag -= OnDrag;
        InputManager.OnPrimaryInputDragEnded -= OnDragEnd;
    }

    private void OnDragStart(PointerData _pointerData)
    {
        if (!isDraggable)
        {
            return;
        }

        Ray _ray = CameraManager.mainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit _hit;

        // The ray only needs to hit some collider on lm_hitLayer within 100 units; it is not
        // checked against this object.
        if (Physics.Raycast(_ray, out _hit, 100, lm_hitLayer))
        {
            isDragStarted = true;
            OnDragStart();
        }
    }

    private void OnDragStart()
    {
        Vector3 _mousePosition = Input.mousePosition;
        // Setting z to the camera distance makes ScreenToWorldPoint return a point at the object's
        // depth. The stored offset keeps the grab point under the cursor instead of snapping the
        // centre to it.
        _mousePosition.z = Vector3.Distance(transform.position, CameraManager.tr_mainCamera.position);
        vec_dragOffset = transform.position - CameraManager.mainCamera.ScreenToWorldPoint(_mousePosition);
        qt_dragStartRotation = transform.rotation;

        // Camera rotation is switched off and physics is frozen for the drag; OnDragEnd restores
        // both.
        CameraManager.isManualRotationNeeded = false;
        isUpdate = false;
        rb_object.isKinematic = true;
    }

    private void OnDrag(PointerData _pointerData)
    {
        if (isDragStarted)
        {
            if (scr_uiSignifier != null)
                scr_uiSignifier.Stop();
            OnDrag();
        }
    }

    private void OnDrag()
    {
        Vector3 _mousePosition = Input.mousePosition;
        _mousePosition.z = Vector3.Distance(transform.position, CameraManager.tr_mainCamera.position);
        Vector3 _newPosition = CameraManager.mainCamera.ScreenToWorldPoint(_mousePosition) + vec_dragOffset;
        // The rotation is pinned to the value at drag start on every frame.
        transform.rotation = qt_dragStartRotation;
        transform.position = Clamp(_newPosition);
        Debug.Log(transform.position);
    }

    /// <summary>
    /// Clamps each axis on its own. For example, with minY 0.5, maxY 2 and y = 3, the y value
    /// becomes 2.
    /// </summary>
    private Vector3 Clamp(Vector3 _position)
    {
        _position.x = Mathf.Clamp(_position.x, minX, maxX);
        _position.y = Mathf.Clamp(_position.y, minY, maxY);
        _position.z = Mathf.Clamp(_position.z, minZ, maxZ);

        return _position;
    }

    private void OnDragEnd(PointerData _pointerData)
    {
        if (isDragStarted)
        {
            OnDragEnd();
            isDragStarted = false;
        }
    }

    private void OnDragEnd()
    {
        CameraManager.isManualRotationNeeded = true;
        // Physics and buoyancy resume on release. isForceApplied is left unchanged, so a sinking
        // object keeps its raised drag.
        rb_object.isKinematic = false;
        isUpdate = true;
    }

    private void Update()
    {
        // The cursor and the drag-end marker update only while dragging is both enabled for this
        // object and currently allowed.
        if (isDraggable && isObjectDraggable)
        {
            HandleCursor();
            UpdateDragEndPosition();
        }

        if (isUpdate && !rb_object.isKinematic)
        {
            PerformObjectbehavior();
        }
    }

    private void HandleCursor()
    {
        Ray _ray = CameraManager.mainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit _hit;

        if (Physics.Raycast(_ray, out _hit, 100, lm_hitLayer))
        {
            if (Input.GetMouseButton(0))
            {
                Cursor.SetCursor(tex_cursorDrag, vec2_cursorHotSpot, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(tex_cursorHover, vec2_cursorHotSpot, CursorMode.Auto);
            }
        }
        else
        {
            // A null texture restores the default cursor.
            Cursor.SetCursor(null, vec2_cursorHotSpot, CursorMode.Auto);
        }
    }

    private void PerformObjectbehavior()
    {
        vec_forceApplyingPoint = transform.position + transform.TransformDirection(direction);

        // Equal densities take the sink branch.
        if (liquidDensity > objectDensity)
        {
            Float();
        }
        else
        {
            if (!isForceApplied)
            {
                Sink();
            }
        }
    }

    private void Float()
    {
        // The factor is 1 at the water level, falls to 0 at floatHeight above it, and grows below
        // it. For example, with waterLevel 0, floatHeight 2 and the point at y = 1, the factor is
        // 1 - 0.5 = 0.5, and at y ≥ 2 no force is applied.
        float _forceFactor = 1.0f - ((vec_forceApplyingPoint.y - waterLevel) / floatHeight);
        // Upward velocity is subtracted from the factor below, damping bobbing.
        float _damp = rb_object.velocity.y * damp;

        if (_forceFactor > 0.0f)
        {
            // With the default gravity, this example gives an uplift of 9.81 × (0.5 - 0) ≈ 4.9 on
            // y. Only the upward y component is capped.
            Vector3 _uplift = -Physics.gravity * (_forceFactor - _damp);

            if (_uplift.y > maximumUpwardForce)
            {
                _uplift.y = maximumUpwardForce;
            }

            rb_object.AddForceAtPosition(_uplift, vec_forceApplyingPoint);
        }
    }

    private void Sink()
    {
        // Once the force point is under the liquid, a drag of 25 slows the descent, and the latch
        // stops this from running again.
        if (vec_forceApplyingPoint.y < waterLevel)
        {
            isForceApplied = true;
            rb_object.drag = 25;
        }
    }

    private void UpdateDragEndPosition()
    {
        if (tr_dragEndPosition == null)
        {
            return;
        }

        // Keeps the marker 0.75 units below the object.
        tr_dragEndPosition.position = (transform.position - new Vector3(0, 0.75f, 0));
    }

    #endregion

    #region Public Function

    /// <summary>
    /// Passing true also shows the UI signifier if present; passing false does not hide it.
    /// </summary>
    public void SetDraggingTo(bool _isDraggable)
    {
        isDraggable = _isDraggable;

        if (isDraggable && scr_uiSignifier != null)
        {
            scr_uiSignifier.Show();
        }
    }

    #endregion
}
