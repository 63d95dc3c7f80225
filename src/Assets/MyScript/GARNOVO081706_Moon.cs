/*
 * Moves one moon body along an ellipse around its parent, spins it, and leaves a trail in its
 * LineRenderer that traces the most recent part of the path. Start reads the child mesh, the label
 * and the orbit points already in the LineRenderer, derives the ellipse size and timings, and then
 * subscribes to camera and tab events. While shouldUpdate holds, Update calls Rotate, Revolve and
 * UpdateOrbit in that order, so the trail samples the position Revolve has just set. A tab change
 * fades the orbit line and the mesh in or out, and a camera move resets the line width and decides
 * whether the label shows.
 */
using System.Collections;
using System.Collections.Generic;
using PelmeLix;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class GARNOVO081706_Moon : MonoBehaviour
{
    [Header("Tab")]
    [SerializeField] private int tab;

    #region Elliptical orbit

    [Header("Elliptical orbit")]
    [SerializeField] private bool shouldDrawOrbit = true;
    [SerializeField] public LineRenderer lr_orbit;
    /// <summary>
    /// Ratio of the ellipse's x half-width to its z half-height; the half-width itself comes from
    /// the start x position.
    /// </summary>
    [SerializeField] public float widthByHeightRatio = 1.5f;
    /// <summary>
    /// Degrees of revolution between two trail samples; it also caps the trail at ceil(330 /
    /// deltaAngle) points, which is 66 points at 5.
    /// </summary>
    [SerializeField] public float deltaAngle = 5f;
    [SerializeField] private float minThicknessOfOrbit = .6f;
    [SerializeField] private float maxThicknessOfOrbit = 5f;

    #endregion
    
    #region Rotation

    [Header("Rotation")]
    [SerializeField] private bool shouldRotate = true;
    [SerializeField] private float numberOfEarthDaysToRotate;
    /// <summary>
    /// Seconds per full spin, set in SetInitialParameters as the day count times
    /// timeToCompleteOneEarthDay.
    /// </summary>
    private float timeToCompleteOneRotation;
    
    #endregion
    
    #region Revolution

    [Header("Revolution")]
    [SerializeField] private bool shouldRevolve = true;
    [SerializeField] private float numberOfEarthDaysToRevolve;

    #endregion
    
    // It takes 27.3 Earth days to complete one rotation and 1 revolution around the Earth.
    // For us, 1 Earth day will be equal to 0.1 real seconds.
    private float timeToCompleteOneEarthDay = 0.1f;
    /// <summary>
    /// Seconds per full orbit; with 27.3 days at 0.1 s per day, one orbit takes 2.73 s.
    /// </summary>
    private float timeToCompleteOneRevolution;

    [Header("Camera")]
    [SerializeField] private float minCameraOrbitRadius = 900f;
    [SerializeField] private float maxCameraOrbitRadius = 3500f;
    [SerializeField] private float minimumDistanceToShowLabel = 100f;
    /// <summary>
    /// On tab 1 the label shows only when the camera distance is between these two values, both
    /// ends included.
    /// </summary>
    [SerializeField] private float maximumDistanceToShowLabel = 100f;

    private Transform tr_moon;
    private MeshRenderer mr_planet;
    private Vector3 startPosition;
    private float angleOfRotation;
    private float angleOfRevolution;
    private float width;
    private float height;
    /// <summary>
    /// Trail vertices with the newest first; they start as the LineRenderer's existing points and
    /// are written back to it on each new sample.
    /// </summary>
    private List<Vector3> ls_points = new();
    /// <summary>
    /// Revolution angle at which the next trail sample is taken, kept within 0–360.
    /// </summary>
    private float nextAngle;
    /// <summary>
    /// Last tab reported by UIManager.OnTabChange; it is 1 until the first event arrives.
    /// </summary>
    private short currentTab = 1;

    private GameObject go_label;

    /// <summary>
    /// Handles of the running fades, kept so a tab change can cancel them before it starts new
    /// ones.
    /// </summary>
    private Coroutine cr_makeOpaque, cr_makeTransparent, cr_fade;

    /// <summary>
    /// Cleared one second after Disable, so the moon stops moving once it has faded out; Enable
    /// sets it again.
    /// </summary>
    private bool shouldUpdate = true;

    // Start is called before the first frame update
    private void Start()
    {
        // References are read first because SetInitialParameters calls OnCameraChange, which uses
        // go_label.
        GetReferences();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void GetReferences()
    {
        tr_moon = transform.GetChild(0);
        mr_planet = tr_moon.GetComponent<MeshRenderer>();

        // The label must exist as a direct child whose name is this object's name followed by
        // "Label".
        go_label = transform.Find(gameObject.name + "Label").gameObject;
    }

    private void SetInitialParameters()
    {
        startPosition = transform.localPosition;

        timeToCompleteOneRotation = numberOfEarthDaysToRotate * timeToCompleteOneEarthDay;

        timeToCompleteOneRevolution = numberOfEarthDaysToRevolve * timeToCompleteOneEarthDay;

        // Half-width is the absolute start x and half-height is width / widthByHeightRatio; a
        // start x of 300 with a ratio of 1.5 gives an ellipse of 300 by 200.
        width = height = Mathf.Abs(startPosition.z);
        width = Mathf.Abs(startPosition.x);
        height = width / widthByHeightRatio;

        GetOrbitPoints();

        // Sets the first orbit width and label state without waiting for a camera event.
        OnCameraChange();
    }

    private void GetOrbitPoints()
    {
        // Copies the points the LineRenderer holds at start, so the trail begins with them instead
        // of starting empty.
        var _numberOfPoints = lr_orbit.positionCount;
        var _tempPoints = new Vector3[_numberOfPoints];
        lr_orbit.GetPositions(_tempPoints);
        for (var _i = 0; _i < _numberOfPoints; _i++)
            ls_points.Add(_tempPoints[_i]);
    }

    private void SubscribeEvents()
    {
        CameraManager.OnCameraChange += OnCameraChange;
        UIManager.OnTabChange += OnTabChange;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        // The events are static, so the handlers are removed here to keep them from calling this
        // destroyed component.
        CameraManager.OnCameraChange -= OnCameraChange;
        UIManager.OnTabChange -= OnTabChange;
    }

    private void OnCameraChange()
    {
        float _distanceBetweenCameraAndMoon = Vector3.Distance(transform.position, CameraManager.tr_mainCamera.position);

        // The distance goes in with the camera-radius and thickness bounds; the clamp below keeps
        // the width between minThicknessOfOrbit and maxThicknessOfOrbit even when the distance is
        // outside the radius bounds.
        float _thinknessOfOrbit = Utilities.GetLinearValue(minCameraOrbitRadius, maxCameraOrbitRadius, minThicknessOfOrbit, maxThicknessOfOrbit, _distanceBetweenCameraAndMoon);

        lr_orbit.widthMultiplier = Mathf.Clamp(_thinknessOfOrbit, minThicknessOfOrbit, maxThicknessOfOrbit);

        // On this moon's own tab the label shows whatever the distance.
        if (currentTab == tab)
        {
            go_label.SetActive(true);
            return;
        }

        // Tab 1 shows the label only inside the distance window; every other tab hides it.
        if (currentTab == 1)
        {
            if (_distanceBetweenCameraAndMoon < minimumDistanceToShowLabel || _distanceBetweenCameraAndMoon > maximumDistanceToShowLabel)
            {
                go_label.SetActive(false);
            }
            else
            {
                go_label.SetActive(true);
            }
        }
        else
        {
            go_label.SetActive(false);
        }
    }

    private void OnTabChange(int _prevTab, int _currentTab)
    {
        currentTab = (short) _currentTab;

        // Cancels an OnFadeOut still pending from an earlier Disable, which would otherwise stop
        // updates after this tab has enabled the moon again.
        CancelInvoke();

        // Running fades are stopped first, so two Fade coroutines never write the gradient at the
        // same time.
        StopFading();

        // The moon shows on its own tab and on tab 1, and fades out on every other tab.
        if (_currentTab == tab || _currentTab == 1)
        {
            Enable();
        }
        else
        {
            Disable();
        }
    }
    
    private void Enable()
    {
        OnFadeIn();

        cr_fade = StartCoroutine(Fade(1f));

        cr_makeOpaque = Utilities.MakeOpaque(new MeshRenderer[] { mr_planet }, 1f);
    }
    
    private void StopFading()
    {
        Utilities.CancelExecution(cr_fade);
        Utilities.CancelExecution(cr_makeOpaque);
        Utilities.CancelExecution(cr_makeTransparent);
    }

    private void OnFadeIn()
    {
        shouldUpdate = true;
    }

    /// <summary>
    /// Lerps the first alpha key of the orbit gradient from its current value to _finalAlpha.
    /// Because _t adds up deltaTime, the fade lasts about one second at any frame rate. The line is
    /// enabled before a fade-in so it can be seen while it fades, and it is disabled only after a
    /// fade that ends at 0.
    /// </summary>
    private IEnumerator Fade(float _finalAlpha)
    {
        var _colorGrad = lr_orbit.colorGradient;
        var _alphaKeys = _colorGrad.alphaKeys;
        // Starting from the current alpha lets a fade that StopFading cut off continue from where
        // it stopped.
        float _startAlpha = _alphaKeys[0].alpha;

        if (_finalAlpha > 0)
        {
            lr_orbit.enabled = true;
        }

        float _t = 0f;
        while (_t < 1f)
        {
            _t += Time.deltaTime;

            float _alpha = Mathf.Lerp(_startAlpha, _finalAlpha, _t);
            _alphaKeys[0].alpha = _alpha;
            // The gradient and its keys are copies, so both are assigned back each frame for the
            // change to show.
            _colorGrad.alphaKeys = _alphaKeys;
            lr_orbit.colorGradient = _colorGrad;

            yield return null;
        }

        if (_finalAlpha == 0)
        {
            lr_orbit.enabled = false;
        }
    }

    private void Disable()
    {
        cr_fade = StartCoroutine(Fade(0f));

        cr_makeTransparent = Utilities.MakeTransparent(new MeshRenderer[] { mr_planet }, 0f);

        // Runs after one second, the same length as the fade, so the moon keeps moving while it
        // fades and stops only once it is hidden.
        Invoke(nameof(OnFadeOut), 1f);
    }

    private void OnFadeOut()
    {
        shouldUpdate = false;
    }

    private void Update()
    {
        if (!shouldUpdate)
            return;

        if (shouldRotate)
        {
            Rotate();
        }

        if (shouldRevolve)
        {
            Revolve();
        }

        if (shouldDrawOrbit)
        {
            UpdateOrbit();
        }
    }

    private void Rotate()
    {
        // Degrees this frame = 360 / seconds per spin × frame time; at 2.73 s per spin and a 0.02
        // s frame that is about 2.64°.
        var _angleToRotate = 360 / timeToCompleteOneRotation * Time.deltaTime;

        angleOfRotation += _angleToRotate;

        // In Unity, we can take the angle to rotate from 0-360 only. If it is more that it will lead to undesired movement.
        if (angleOfRotation >= 360f)
        {
            angleOfRotation -= 360f;
        }

        tr_moon.localEulerAngles = new Vector3(0, -angleOfRotation, 0);
    }

    private void Revolve()
    {
        var _angleToRevolve = 360 / timeToCompleteOneRevolution * Time.deltaTime;

        angleOfRevolution += _angleToRevolve;

        // In Unity, we can take the angle to revolve from 0-360 only. If it is more that it will lead to undesired movement.
        if (angleOfRevolution >= 360f)
        {
            angleOfRevolution -= 360f;

            // After the angle wraps, nextAngle starts again at the wrapped angle so the comparison
            // in UpdateOrbit still holds within 0–360.
            nextAngle = angleOfRevolution;
        }

        // Turns the polar angle into the ellipse's parameter angle so the point lies on the ray at
        // angleOfRevolution. For example, with width 300, height 200 and 45°, atan(1.5) ≈ 56.3°
        // gives x ≈ 166.4 and z ≈ 166.4, which are equal as they should be on a 45° ray.
        var _angleInRadian = Mathf.Atan(width * Mathf.Tan(angleOfRevolution * Mathf.Deg2Rad) / height);

        var _xPos = width * Mathf.Cos(_angleInRadian);
        var _zPos = height * Mathf.Sin(_angleInRadian);

        // Atan returns only −90° to 90°, so the far half of the orbit is reached by mirroring the
        // point.
        if (angleOfRevolution > 90f && angleOfRevolution < 270f)
        {
            _xPos = -_xPos;
            _zPos = -_zPos;
        }

        // The height stays at the start y, so the orbit lies in a horizontal plane.
        transform.localPosition = new Vector3(_xPos, startPosition.y, _zPos);
    }

    private void UpdateOrbit()
    {
        int _numberOfMaxPositions = (int) Mathf.Ceil(330 / deltaAngle);

        // A sample is added only once the angle passes nextAngle, which gives one trail point for
        // every deltaAngle degrees.
        if (angleOfRevolution > nextAngle)
        {
            ls_points.Insert(0, transform.localPosition);

            var _numberOfPointsInLineRenderer = ls_points.Count;

            if (_numberOfPointsInLineRenderer > _numberOfMaxPositions)
            {
                // The oldest points at the end are dropped, so the trail covers at most about 330°
                // of the orbit.
                ls_points.RemoveRange(_numberOfMaxPositions, (_numberOfPointsInLineRenderer - _numberOfMaxPositions));
            }

            lr_orbit.positionCount = ls_points.Count;

            lr_orbit.SetPositions(ls_points.ToArray());

            nextAngle = angleOfRevolution + deltaAngle;
        }

        // Keeps nextAngle within 0–360 so it can still be compared with the wrapped revolution
        // angle.
        if (nextAngle >= 360)
        {
            nextAngle -= 360;
        }
    }
}
