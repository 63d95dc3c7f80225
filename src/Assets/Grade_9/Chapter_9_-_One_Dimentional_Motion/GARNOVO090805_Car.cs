/*
 * Drives a car along the x axis using the constant-acceleration equations. The
 * GARNOVO090805_VelocityAndAcceleration script sets the initial velocity and acceleration through
 * OnInitialVelocityChange and OnAccelerationChange. Start caches child references and localized
 * unit words, and it must run before any public method is called, because those methods use the
 * cached references. Move starts the motion, and each Update then advances the elapsed time,
 * recomputes velocity and distance from the start point, places the car, spins the wheels and
 * resizes the velocity and acceleration arrows. When the car reaches rightDeadEndOfCar it stops,
 * fills both summary panels and calls back the controller, and Reset returns everything to the
 * start pose.
 */
using UnityEngine;
using TMPro;
using PelmeLix;
using UnityEngine.SceneManagement;

public class GARNOVO090805_Car : MonoBehaviour
{
    // Car
    [Header("Car")]
    [SerializeField] private float rightDeadEndOfCar;

    // Wheels
    [Header("Wheels")]
    [SerializeField] private Transform[] tr_frontWheels;
    [SerializeField] private Transform[] tr_rearwheels;
    /// <summary>
    /// Degrees of wheel rotation per unit of distance travelled.
    /// </summary>
    [SerializeField] private float speedOfWheels;

    // Velocity
    [Header("Velocity")]
    [SerializeField] private Transform tr_velocityArrow;
    [SerializeField] private Transform tr_velocityText;

    // Acceleration
    [Header("Acceleration")]
    [SerializeField] private Transform tr_accelerationArrow;
    [SerializeField] private Transform tr_accelerationText;

    // Scirpts
    [Header("Scripts")]
    [SerializeField] private GARNOVO090805_VelocityAndAcceleration scr_velocityAndAcceleration;



    // Car
    private Transform tr_carRefPointForArrowTail;
    private Vector3 vec_previousPositionOfCar;
    private Vector3 vec_currentPositionOfCar;
    /// <summary>
    /// Captured once in Start. Every frame's position is this value plus the total distance along
    /// x, so small per-frame errors never add up.
    /// </summary>
    private Vector3 vec_initialPositionOfCar;

    /// <summary>
    /// initialVelocity and acceleration survive Reset; only the controller's change calls overwrite
    /// them.
    /// </summary>
    private float initialVelocity;
    private float velocity;
    private float acceleration;
    private float totalDistanceCovered;
    private float totalTimeTaken;
    private float distanceCoveredInThisFrame;

    private int numberOfFrontWheels;
    private int numberOfRearWheels;



    // Velocity
    private GameObject go_velocityArrow;
    private Transform tr_velocityArrowHead;
    private Transform tr_velocityArrowTail;
    private Transform tr_velocityArrowText;
    private TextMeshPro tmpro_velocityArrowText;
    /// <summary>
    /// Toggle choice remembered while the car is idle and applied when Move is called.
    /// </summary>
    private bool shouldShowVelocityArrow;

    // Acceleration
    private GameObject go_accelrationArrow;
    private Transform tr_accelerationArrowHead;
    private Transform tr_accelerationArrowTail;
    private Transform tr_accelerationArrowText;
    private TextMeshPro tmpro_accelerationArrowText;
    private bool shouldShowAccelerationArrow;

    // Final Texts
    private GameObject go_velocityText;
    private TextMeshPro tmpro_initialVelocityInVelocityText;
    private TextMeshPro tmpro_finalVelocityInVelocityText;
    private TextMeshPro tmpro_totalTimeInVelocityText;
    private TextMeshPro tmpro_averageSpeedInVelocityText;
    private string str_velocityUnit;

    private GameObject go_accelerationText;
    private TextMeshPro tmpro_initialVelocityInAccelerationText;
    private TextMeshPro tmpro_finalVelocityInAccelerationText;
    private TextMeshPro tmpro_totalTimeInAccelerationText;
    private TextMeshPro tmpro_accelerationInAccelerationText;
    private string str_accelerationUnit;

    /// <summary>
    /// Localized word for seconds, appended to the total time.
    /// </summary>
    private string str_s;



    // Condition
    private bool shouldMove;
    private bool isDestinationReached;



    // Method: Unity methods
    private void Start()
    {
        GetReferences();
        SetInitialParameters();
        SubscribeEvents();
    }



    // Method: Utility methods
    private void GetReferences()
    {
        GetCarReferences();
        GetVelocityArrowReferences();
        GetAccelerationArrowReferences();
        GetVelocityTextReferences();
        GetAccelerationTextReferences();
    }

    private void GetCarReferences()
    {
        // Depends on child order: the sixth child of the car is taken as the arrow tail reference
        // point.
        tr_carRefPointForArrowTail = transform.GetChild(5);
        vec_initialPositionOfCar = transform.position;

        numberOfFrontWheels = tr_frontWheels.Length;
        numberOfRearWheels = tr_rearwheels.Length;
    }

    private void GetVelocityArrowReferences()
    {
        go_velocityArrow = tr_velocityArrow.gameObject;
        // The arrow object must keep head, tail and label as its first three children, in that
        // order.
        tr_velocityArrowHead = tr_velocityArrow.GetChild(0);
        tr_velocityArrowTail = tr_velocityArrow.GetChild(1);
        tr_velocityArrowText = tr_velocityArrow.GetChild(2);
        tmpro_velocityArrowText = tr_velocityArrowText.GetComponent<TextMeshPro>();
    }

    private void GetAccelerationArrowReferences()
    {
        go_accelrationArrow = tr_accelerationArrow.gameObject;
        tr_accelerationArrowHead = tr_accelerationArrow.GetChild(0);
        tr_accelerationArrowTail = tr_accelerationArrow.GetChild(1);
        tr_accelerationArrowText = tr_accelerationArrow.GetChild(2);
        tmpro_accelerationArrowText = tr_accelerationArrowText.GetComponent<TextMeshPro>();
    }

    private void GetVelocityTextReferences()
    {
        go_velocityText = tr_velocityText.gameObject;
        // The value labels sit at fixed child indices 8, 10, 12 and 14 of the panel, so reordering
        // the panel's children breaks these lookups.
        tmpro_initialVelocityInVelocityText = tr_velocityText.GetChild(8).GetComponent<TextMeshPro>();
        tmpro_finalVelocityInVelocityText = tr_velocityText.GetChild(10).GetComponent<TextMeshPro>();
        tmpro_totalTimeInVelocityText = tr_velocityText.GetChild(12).GetComponent<TextMeshPro>();
        tmpro_averageSpeedInVelocityText = tr_velocityText.GetChild(14).GetComponent<TextMeshPro>();
    }

    private void GetAccelerationTextReferences()
    {
        go_accelerationText = tr_accelerationText.gameObject;
        // In the acceleration panel the final-velocity label is child 8 and the initial-velocity
        // label is child 10, the reverse of the velocity panel.
        tmpro_finalVelocityInAccelerationText = tr_accelerationText.GetChild(8).GetComponent<TextMeshPro>();
        tmpro_initialVelocityInAccelerationText = tr_accelerationText.GetChild(10).GetComponent<TextMeshPro>();
        tmpro_totalTimeInAccelerationText = tr_accelerationText.GetChild(12).GetComponent<TextMeshPro>();
        tmpro_accelerationInAccelerationText = tr_accelerationText.GetChild(14).GetComponent<TextMeshPro>();
    }

    private void SetInitialParameters()
    {
        // Arrows and summary panels stay hidden until Move or arrival.
        go_velocityArrow.SetActive(false);
        go_accelrationArrow.SetActive(false);
        go_velocityText.SetActive(false);
        go_accelerationText.SetActive(false);
        GetWordsFromLanguageManager();
    }

    /// <summary>
    /// Runs at Start and again on every language reload, so later strings use the current
    /// language's units; text already written is not refreshed.
    /// </summary>
    private void GetWordsFromLanguageManager()
    {
        string _sceneName = SceneManager.GetActiveScene().name;
        str_velocityUnit = LanguageManager.GetWord("velocityUnit", _sceneName);
        str_accelerationUnit = LanguageManager.GetWord("accelerationUnit", _sceneName);
        str_s = LanguageManager.GetWord("s", _sceneName);
    }

    private void SubscribeEvents()
    {
        // Paired with the unsubscribe in OnDestroy, so the static event does not keep calling a
        // destroyed object.
        LanguageManager.OnLoadLanguage += GetWordsFromLanguageManager;
    }

    private void OnDestroy()
    {
        LanguageManager.OnLoadLanguage -= GetWordsFromLanguageManager;
    }

    // Method: Utility methods
    private void Update()
    {
        // Nothing happens until Move is called. After arrival shouldMove is false again, so
        // OnReachingDestination runs only once.
        if (!shouldMove)
            return;

        // Order matters: the new position is computed, then applied, then used for the wheel spin.
        // On the arrival frame the summary replaces the arrow update.
        CalculateParameters();
        MoveCar();
        RotateWheels();

        if (isDestinationReached)
        {
            OnReachingDestination();
        }
        else
        {
            UpdateVelocityArrow();
            UpdateAccelerationArrow();
        }
    }

    private void CalculateParameters()
    {
        vec_previousPositionOfCar = transform.position;
        float _previousTotalDistanceCovered = totalDistanceCovered;

        // Time accumulates from zero after each Reset, and velocity and distance are computed from
        // this total rather than integrated step by step. Example: with u = 2 and a = 2, after 1.5
        // s v = 2 + 2·1.5 = 5 and s = 2·1.5 + 0.5·2·1.5² = 5.25.
        totalTimeTaken += Time.deltaTime;
        velocity = initialVelocity + acceleration * totalTimeTaken;
        totalDistanceCovered = GetDistance(totalTimeTaken);
        // The difference between this frame's total and the previous total drives the wheel spin.
        distanceCoveredInThisFrame = totalDistanceCovered - _previousTotalDistanceCovered;
        vec_currentPositionOfCar = vec_initialPositionOfCar + new Vector3(totalDistanceCovered, 0f, 0f);

        // Any overshoot past the end is clamped. Setting both flags here makes this Update finish
        // with OnReachingDestination and return early on every later frame.
        if(vec_currentPositionOfCar.x >= rightDeadEndOfCar)
        {
            vec_currentPositionOfCar.x = rightDeadEndOfCar;
            shouldMove = false;
            isDestinationReached = true;
        }
    }

    private float GetDistance(float _time)
    {
        // s = u·t + ½·a·t², measured from the starting position.
        return (initialVelocity * _time) + (0.5f * acceleration * _time * _time);
    }

    private void MoveCar()
    {
        transform.position = vec_currentPositionOfCar;
    }

    private void RotateWheels()
    {
        // Each wheel rotates about −z by speedOfWheels times the distance just covered, so the
        // spin follows the ground distance. For example, 100 degrees per unit over 0.05 units
        // gives 5 degrees this frame.
        for(int i = 0; i < numberOfFrontWheels; i++)
            tr_frontWheels[i].Rotate(new Vector3(0f, 0f, -1f), speedOfWheels * distanceCoveredInThisFrame);
        for (int i = 0; i < numberOfRearWheels; i++)
            tr_rearwheels[i].Rotate(new Vector3(0f, 0f, -1f), speedOfWheels * distanceCoveredInThisFrame);
    }

    private void OnReachingDestination()
    {
        // The final velocity is recomputed from the rounded u and t rather than taken from the
        // per-frame velocity, so the displayed numbers agree with v = u + a·t. The average (u + v)
        // / 2 holds for constant acceleration, and the acceleration itself is shown unrounded.
        float _t = Utilities.GetRoundedTo(totalTimeTaken, 1);
        float _a = acceleration;
        float _u = Utilities.GetRoundedTo(initialVelocity, 1);
        float _v = _u + (_a * _t);
        _v = Utilities.GetRoundedTo(_v, 1);
        float _average = (_u + _v) / 2f;
        _average = Utilities.GetRoundedTo(_average, 1);

        // Both panels receive the same strings; scr_velocityAndAcceleration.OnReachingDestination
        // then activates the panel for its current tab.
        string _initialVelocity = string.Format("{0} {1}", _u, str_velocityUnit);
        string _finalVelocity = string.Format("{0} {1}", _v, str_velocityUnit);
        string _totalTime = string.Format("{0} {1}", _t, str_s);
        string _averageSpeed = string.Format("{0} {1}", _average, str_velocityUnit);
        string _acceleration = string.Format("{0} {1}", _a, str_accelerationUnit);

        ShowVelocityArrowText(_v);
        tmpro_initialVelocityInVelocityText.text = _initialVelocity;
        tmpro_finalVelocityInVelocityText.text = _finalVelocity;
        tmpro_totalTimeInVelocityText.text = _totalTime;
        tmpro_averageSpeedInVelocityText.text = _averageSpeed;
        tmpro_initialVelocityInAccelerationText.text = _initialVelocity;
        tmpro_finalVelocityInAccelerationText.text = _finalVelocity;
        tmpro_totalTimeInAccelerationText.text = _totalTime;
        tmpro_accelerationInAccelerationText.text = _acceleration;

        scr_velocityAndAcceleration.OnReachingDestination();
    }

    private void ShowVelocityArrowText(float _velocity)
    {
        // The "0.0" format always shows one decimal place.
        tmpro_velocityArrowText.text = string.Format("{0} {1}", _velocity.ToString("0.0"), str_velocityUnit);
    }

    private void UpdateVelocityArrow()
    {
        Vector3 _tailPosition = tr_velocityArrowTail.localPosition;
        Vector3 _tailScale = tr_velocityArrowTail.localScale;
        // The tail's x scale is velocity × 1.5, and the head is placed that far toward negative
        // local x from the tail. For example, velocity 5 gives a scale of 7.5 with the head at
        // tail.x − 7.5, and the label is centred halfway between them.
        _tailScale.x = velocity * 1.5f;
        tr_velocityArrowTail.localScale = _tailScale;

        Vector3 _headPosition = tr_velocityArrowHead.localPosition;
        _headPosition.x = _tailPosition.x - _tailScale.x;
        tr_velocityArrowHead.localPosition = _headPosition;

        ShowVelocityArrowText(velocity);
        Vector3 _textPosition = tr_velocityArrowText.localPosition;
        _textPosition.x = (_headPosition.x + _tailPosition.x) / 2f;
        tr_velocityArrowText.localPosition = _textPosition;
    }

    private void UpdateAccelerationArrow()
    {
        Vector3 _tailPosition = tr_accelerationArrowTail.localPosition;
        Vector3 _tailScale = tr_accelerationArrowTail.localScale;
        // Same layout as the velocity arrow but with a factor of 8, so acceleration 2 gives a tail
        // 16 long; the acceleration is constant, so the arrow does not change during a run.
        _tailScale.x = acceleration * 8f;
        tr_accelerationArrowTail.localScale = _tailScale;

        Vector3 _headPosition = tr_accelerationArrowHead.localPosition;
        _headPosition.x = _tailPosition.x - _tailScale.x;
        tr_accelerationArrowHead.localPosition = _headPosition;

        tmpro_accelerationArrowText.text = string.Format("{0} {1}", acceleration.ToString("0.0"), str_accelerationUnit);
        Vector3 _textPosition = tr_accelerationArrowText.localPosition;
        _textPosition.x = (_headPosition.x + _tailPosition.x) / 2f;
        tr_accelerationArrowText.localPosition = _textPosition;
    }

    public void OnInitialVelocityChange(float _initialVelocity)
    {
        // CalculateParameters reads this every frame, so a change mid-run would alter the motion;
        // the controller makes its sliders non-interactable during a run.
        initialVelocity = _initialVelocity;
    }

    public void OnAccelerationChange(float _acceleration)
    {
        acceleration = _acceleration;
    }

    public void OnShowAccelerationArrowToggle(bool _isOn)
    {
        shouldShowAccelerationArrow = _isOn;
        // The arrow is visible only while moving or after arrival; before Move the choice is only
        // stored.
        go_accelrationArrow.SetActive( (shouldMove || isDestinationReached) && _isOn);
    }

    public void OnShowVelocityArrowToggle(bool _isOn)
    {
        shouldShowVelocityArrow = _isOn;
        go_velocityArrow.SetActive( (shouldMove || isDestinationReached) && _isOn);
    }

    public void Move()
    {
        // Applies the stored toggle states; the controller sets them through its toggle handlers
        // just before calling this.
        go_velocityArrow.SetActive(shouldShowVelocityArrow);
        go_accelrationArrow.SetActive(shouldShowAccelerationArrow);
        shouldMove = true;
    }

    public void Reset()
    {
        ResetParameters();
        ResetCar();
        ResetvelocityArrow();
        ResetAcceleration();
    }

    private void ResetParameters()
    {
        // The toggle flags are cleared too, so the controller must resend toggle states before the
        // next Move. initialVelocity and acceleration are kept.
        shouldMove = shouldShowAccelerationArrow = shouldShowVelocityArrow = isDestinationReached = false;
        velocity = totalTimeTaken = totalDistanceCovered = distanceCoveredInThisFrame = 0f;
    }

    private void ResetCar()
    {
        transform.position = vec_previousPositionOfCar = vec_initialPositionOfCar;
    }

    private void ResetvelocityArrow()
    {
        go_velocityArrow.SetActive(false);
        go_velocityText.SetActive(false);
    }

    private void ResetAcceleration()
    {
        go_accelrationArrow.SetActive(false);
        go_accelerationText.SetActive(false);
    }
}
