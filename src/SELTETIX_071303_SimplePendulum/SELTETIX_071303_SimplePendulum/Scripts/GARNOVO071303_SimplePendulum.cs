/*
 * Runs a pendulum with two tabs. The first tab releases the bob from a fixed side position and
 * times one oscillation while drawing its path. The second tab lets the user set the string length
 * and a swing count, then times that many swings after the bob is dragged and released. Start
 * builds the controls through UIManager, caches components and subscribes to tab, parameter and
 * pointer events, and those handlers reset or start the timer. While isTimerStarted is set,
 * FixedUpdate compares the bob's x with the previous physics step to detect the start and end of
 * each oscillation. Flags such as didOscillationStart, didDirectionChange and
 * isOscillationComplete carry that state across steps, and StartTimer clears them at the start of
 * each run.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PelmeLix;

public class GARNOVO071303_SimplePendulum : MonoBehaviour
{
    [SerializeField]    private TextMesh tm_timer;
    [SerializeField]    private SpringJoint sj_clamp;
    [SerializeField]    private Transform tr_bob;
    [SerializeField]    private TextMeshProUGUI tm_oscillationCount;

    [Header("Bob path tracer")]
    [SerializeField]    private LineRenderer[] lr_bobPathTracers;
    [SerializeField]    private GameObject[] go_bobPathArrows;
    [SerializeField]    private GameObject[] go_bobPathPoints;

    /// <summary>
    /// These keys both create the UI controls and are matched in OnParameterChange and in the
    /// parameterData lookups, so each must stay the same in every place it is used.
    /// </summary>
    private string str_oscillation = "oscillation", str_oscillationMeasureType = "oscillationMeasureType", str_oscillate = "oscillate", str_resetTab1 = "resetTab1";
    /// <summary>
    /// Order matters: the toggle's selected index is stored in currentOscillationMeasureType, where
    /// 0 counts between crossings of x = 0 and 1 counts between swings that start in the same
    /// direction. It also picks the row of bobPathPointIndices and bobPathArrowIndices.
    /// </summary>
    private List<string> ls_oscillationMeasueTypes = new List<string>() { "meanToMeanPosition", "startToStartPosition" };
    private string str_simulation = "simulation", str_lengthOfString = "lengthOfString", str_maxSwingCount = "maxSwingCount";
    /// <summary>
    /// Each entry is passed to int.Parse in OnMaxSwingCountChange, so each must be an integer
    /// string. Selected index 1 gives 10 oscillations.
    /// </summary>
    private List<string> ls_maxSwingCounts = new List<string>() { "5", "10", "20" };
    private string str_lengthUnit = "lengthUnit";

    private ParameterData parameterData;
    /// <summary>
    /// Slider range in centimetres; the spring joint receives value / 100, so the default of 150
    /// becomes a maxDistance of 1.5.
    /// </summary>
    private float minLengthInCm = 50f, maxLengthInCm = 250, defaultLengthInCm = 150f;
    private float currentLengthInCm;
    private bool isSliderChanging;

    private SphereCollider sc_bob;
    private Rigidbody rb_bob;
    private UISignifiers scr_uiSignifiers;

    private string str_bob;
    private Vector3 vec_initialPositionOfBob, vec_currentPositionOfBob, vec_previousPositionOfBob;
    /// <summary>
    /// The row is chosen by measure type and the column maps a logical point or arrow index to an
    /// element of go_bobPathPoints or go_bobPathArrows. For example, type 0 with arrow index 3
    /// activates go_bobPathArrows[4], so that array needs at least five elements.
    /// </summary>
    private int[][] bobPathPointIndices = new int[][] { new int[] { 1, 0, 2 }, new int[] { 0, 1, 2 } }, bobPathArrowIndices = new int[][] { new int[] { 1, 2, 3, 4 }, new int[] { 0, 1, 2, 3 } };
    private int currentTracedPath;
    private int numberOfOscillationsToCount, numberOfOscillations;
    /// <summary>
    /// shouldTheDeltaXBeNegative is set in StartTimer from the side of x = 0 the bob is on: a
    /// positive x means the first motion is expected toward negative x.
    /// </summary>
    private bool shouldTheDeltaXBeNegative, didOscillationStart, didDirectionChange;

    private Transform tr_oscillationCount;
    private CanvasGroup cg_oscillationCount;
    private Coroutine cr_oscillationCountScale, cr_oscillationCountAlpha;

    private float startTime;
    private bool isTimerStarted, isStartTimeRecorded, isOscillationComplete;

    /// <summary>
    /// currentTab is 0 for the first tab and 1 for the second, derived from UIManager's tab number
    /// minus one.
    /// </summary>
    private short currentTab, currentOscillationMeasureType;
    private bool isTab2TipsShown;

    #region BASIC

    /// <summary>
    /// Order matters: SetInitialParameters calls ResetTab1, which reads parameterData, and
    /// parameterData only exists after CreateUI. Events are subscribed last so no handler runs
    /// before that.
    /// </summary>
    private void Start()
    {
        GetReferences();
        CreateUI();
        SetInitialParameters();
        SubscribeEvents();
    }

    private void GetReferences()
    {
        sc_bob = tr_bob.GetComponent<SphereCollider>();
        rb_bob = tr_bob.GetComponent<Rigidbody>();
        scr_uiSignifiers = tr_bob.GetComponent<UISignifiers>();

        tr_oscillationCount = tm_oscillationCount.transform;
        cg_oscillationCount = tr_oscillationCount.GetComponent<CanvasGroup>();
    }

    private void CreateUI()
    {
        UIManager.AddTab(str_oscillation);
        UIManager.AddToggleGroup(str_oscillation, str_oscillationMeasureType, ls_oscillationMeasueTypes);
        UIManager.AddWorldSpaceButton(str_oscillation, str_oscillate, tr_bob, new Vector3(0.5f, 0.5f, 0f));
        UIManager.AddWorldSpaceButton(str_oscillation, str_resetTab1, sj_clamp.transform, new Vector3(0.5f, 0.0f, 0f));

        UIManager.AddTab(str_simulation);
        UIManager.AddSlider(str_simulation, str_lengthOfString, str_lengthUnit, minLengthInCm, maxLengthInCm, defaultLengthInCm);
        UIManager.AddToggleGroup(str_simulation, str_maxSwingCount, ls_maxSwingCounts);
        // Fetched after every control is added; all later toggle, slider and button lookups index
        // its dictionaries by the keys above.
        parameterData = UIManager.GetParameterData();
    }

    private void SetInitialParameters()
    {
        str_bob = tr_bob.name;
        // Captured once. This is the position the bob snaps back to when the length jumps by more
        // than 50 cm, and the origin for path tracer offsets.
        vec_initialPositionOfBob = tr_bob.position;
        currentLengthInCm = defaultLengthInCm;
        sj_clamp.maxDistance = (currentLengthInCm / 100f);

        ResetTab1();
    }

    #endregion


    #region TAB 1

    private void ResetTab1()
    {
        ResetTimer();
        ResetBobPathTracer();

        sc_bob.enabled = false; //Bob's movemement wasn't stopping in glitching mode when sj_clamp's max distance is too large so disabling collider while initial parameter setting
        // The rigidbody is non-kinematic only while the length is restored to the default, then
        // held kinematic so the bob stays put until OnOscillate releases it.
        rb_bob.isKinematic = false;
        ChangeMaxDistanceOfSpringJoint(defaultLengthInCm);
        rb_bob.isKinematic = true;

        // A fixed release point at positive x, so StartTimer expects the first motion toward
        // negative x.
        tr_bob.position = new Vector3(0.9733f, 0.9250f, -3.377f);

        HideButton(str_resetTab1);
        // Unlocked again because OnOscillate locks the measure type for the length of a run.
        parameterData.toggleGroup[str_oscillationMeasureType].interactable = true;
        ShowButton(str_oscillate);
    }

    #endregion


    #region EVENT

    private void SubscribeEvents()
    {
        UIManager.OnTabChange += OnTabChange;
        UIManager.OnParametersChange += OnParameterChange;
        InputManager.OnPrimaryInputDown += OnPointerDown;
        InputManager.OnPrimaryInputUp += OnPointerUp;
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        UIManager.OnTabChange -= OnTabChange;
        UIManager.OnParametersChange -= OnParameterChange;
        InputManager.OnPrimaryInputDown -= OnPointerDown;
        InputManager.OnPrimaryInputUp -= OnPointerUp;
    }

    /// <summary>
    /// UIManager's tab numbers are treated as 1-based: 1 maps to 0 and 2 maps to 1. Tab 3 is
    /// ignored, leaving the current state untouched.
    /// </summary>
    private void OnTabChange(int _prevTab, int _currentTab)
    {
        if (_currentTab == 3)   return;
        currentTab = (short)(_currentTab - 1);
        SwitchTab();
    }

    private void SwitchTab()
    {
        ResetTimer();
        ResetBobPathTracer();
        // Signifiers are stopped before either reset; ResetTab2 schedules them again after 0.5 s.
        scr_uiSignifiers.Stop();
        if (currentTab == 0)    ResetTab1();
        else                    ResetTab2();
    }

    /// <summary>
    /// Setting positionCount to 0 clears each drawn line; ShowBobPath appends one point per physics
    /// step to the tracer picked by currentTracedPath.
    /// </summary>
    private void ResetBobPathTracer()
    {
        currentTracedPath = 0;

        int _length = lr_bobPathTracers.Length;
        for (int _i = 0; _i < _length; _i++)
            lr_bobPathTracers[_i].positionCount = 0;

        _length = go_bobPathArrows.Length;
        for (int _i = 0; _i < _length; _i++)
            go_bobPathArrows[_i].SetActive(false);

        _length = go_bobPathPoints.Length;
        for (int _i = 0; _i < _length; _i++)
            go_bobPathPoints[_i].SetActive(false);
    }

    /// <summary>
    /// Stops running coroutines and every pending Invoke, including the count fade-out,
    /// ShowSignifier and ShowTip4. Clearing isTimerStarted halts FixedUpdate processing, but the
    /// oscillation flags are left for StartTimer to clear.
    /// </summary>
    private void ResetTimer()
    {
        StopAllCoroutines();
        Utilities.CancelExecution(cr_oscillationCountScale);
        Utilities.CancelExecution(cr_oscillationCountAlpha);
        CancelInvoke();

        isTimerStarted = false;
        tm_timer.text = "0.00";
        tm_oscillationCount.text = string.Empty;
        cg_oscillationCount.alpha = 1f;
    }

    #endregion


    #region TAB 2

    /// <summary>
    /// Unlike tab 1, the collider is enabled here and the bob is left non-kinematic, so after being
    /// placed at x = 0 it moves under the spring joint until the user drags it.
    /// </summary>
    private void ResetTab2()
    {
        ResetTimer();

        sc_bob.enabled = true;
        rb_bob.isKinematic = true;
        tr_bob.position = new Vector3(0f, 2.103f, -3.377f);
        rb_bob.isKinematic = false;

        // Uses the current slider value rather than the default, so the chosen length survives tab
        // switches.
        ChangeMaxDistanceOfSpringJoint(parameterData.slider[str_lengthOfString].value);

        Invoke("ShowSignifier", .5f);
    }

    /// <summary>
    /// The bob is moved only on large jumps. For example, 150 to 250 cm differs by 100, so the bob
    /// is snapped to vec_initialPositionOfBob, while 150 to 180 cm leaves it where it is.
    /// </summary>
    private void ChangeMaxDistanceOfSpringJoint(float _lengthInCm)
    {
        float _previousLengthInCm = currentLengthInCm;
        currentLengthInCm = _lengthInCm;

        sj_clamp.maxDistance = (currentLengthInCm / 100f);
        if (Mathf.Abs(currentLengthInCm - _previousLengthInCm) > 50f)
            tr_bob.position = vec_initialPositionOfBob;
    }

    private void ShowSignifier()
    {
        scr_uiSignifiers.Show();
    }

    #endregion


    #region PARAMETER CHANGES

    /// <summary>
    /// Dispatches by control key. A swing-count change also calls ResetTab2, which repositions the
    /// bob and schedules the signifier again.
    /// </summary>
    private void OnParameterChange(string _parameter)
    {
        if (_parameter ==str_oscillationMeasureType)    OnOscillationMeasureTypeChange();
        else if (_parameter == str_oscillate)           OnOscillate();
        else if (_parameter == str_resetTab1)           OnResetTab1();
        else if (_parameter == str_lengthOfString)      OnLengthChange();
        else if (_parameter == str_maxSwingCount)
        {
            OnMaxSwingCountChange();
            ResetTab2();
        }
    }

    private void OnOscillationMeasureTypeChange()
    {
         currentOscillationMeasureType = (short)parameterData.toggleGroup[str_oscillationMeasureType].selected;
    }

    /// <summary>
    /// The measure type toggle is locked so it cannot change mid-run. StartTimer reads the bob's
    /// position before the rigidbody is released on the next line.
    /// </summary>
    private void OnOscillate()
    {
        HideButton(str_oscillate);
        parameterData.toggleGroup[str_oscillationMeasureType].interactable = false;

        ResetTimer();
        StartTimer();
        rb_bob.isKinematic = false;
    }

    private void StartTimer()
    {
        if (Mathf.Abs(tr_bob.position.x) < .1f)   return;//in glitch, sometime this function is called with Bob on initial position

        if (tr_bob.position.x > 0f)
            shouldTheDeltaXBeNegative = true;
        else
            shouldTheDeltaXBeNegative = false;

        // Clears the per-run detection flags so a new run does not inherit a started or completed
        // state from the last one.
        isOscillationComplete = didDirectionChange = didOscillationStart = isStartTimeRecorded = false;

        vec_previousPositionOfBob = tr_bob.position;
        numberOfOscillations = 0;

        // Tab 1 always counts one oscillation. On tab 2, OnMaxSwingCountChange calls ResetTimer,
        // which clears isTimerStarted, but the next line sets it again, so the run still starts.
        if (currentTab == 0)    numberOfOscillationsToCount = 1;
        else                    OnMaxSwingCountChange();
        
        isTimerStarted = true;
    }

    private void OnMaxSwingCountChange()
    {
        ResetTimer();//Reset timer as previous oscillation has to be measured from 0 if number of swings to which pendulum has to swing is increased

        // The selected toggle index picks the string to parse; for example, index 2 gives "20", so
        // 20 oscillations are counted.
        numberOfOscillationsToCount = int.Parse(ls_maxSwingCounts[parameterData.toggleGroup[str_maxSwingCount].selected]);
    }

    private void OnResetTab1()
    {
        HideButton(str_resetTab1);
        ResetTab1();
    }

    /// <summary>
    /// Only marks the drag here. Update restarts timing once the mouse is released, so timing is
    /// not restarted on every slider tick.
    /// </summary>
    private void OnLengthChange()//Called by uislider's event listener
    {
        isSliderChanging = true;

        ResetTimer();//Reset timer as number of oscillations have to be measured from the start as the speed of bob will be affected
        ChangeMaxDistanceOfSpringJoint(parameterData.slider[str_lengthOfString].value);
    }

    /// <summary>
    /// Pressing the bob stops timing while it is dragged; OnPointerUp restarts timing from wherever
    /// the bob is dropped.
    /// </summary>
    private void OnPointerDown(PointerData _pointerData)
    {
        if (_pointerData.pressingObject == null) return;

        if (_pointerData.pressingObject.name == str_bob)
            ResetTimer();
    }

    private void OnPointerUp(PointerData _pointerData)
    {
        if (_pointerData.pressedObject == null)  return;

        if (_pointerData.pressedObject.name == str_bob)
            StartTimer();
    }

    /// <summary>
    /// Polls the left mouse button each frame and restarts the timer only if a slider change was
    /// seen since the last release.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonUp(0) && isSliderChanging)
        {
            OnSliderPointerUp();
            isSliderChanging = false;
        }
    }

    private void OnSliderPointerUp()
    {
        ResetTimer();
        StartTimer();
    }

    #endregion


    #region UPDATE

    /// <summary>
    /// Runs once per physics step. vec_previousPositionOfBob is updated at the end even before the
    /// oscillation starts, so deltaX always spans exactly one step.
    /// </summary>
    private void FixedUpdate()
    {
        if (!isTimerStarted)
            return;

        vec_currentPositionOfBob = tr_bob.position;
        float _deltaX =vec_currentPositionOfBob.x - vec_previousPositionOfBob.x;

        CheckIfOscillaionStarted();
        RecordStartTimeIfOscillationStarted();

        if (didOscillationStart)
        {
            bool _didOscillationComplete = DidOscillationComplete(_deltaX);

            if (_didOscillationComplete)
            {
                isOscillationComplete = true;
                numberOfOscillations++;
                didDirectionChange = false;
                OnOscillationComplete(vec_currentPositionOfBob, numberOfOscillations);
            }

            // The direction change is recorded after the completion check, so a swing cannot both
            // turn and complete in the same step. A completion clears didDirectionChange, so each
            // oscillation needs a fresh turnaround.
            if (shouldTheDeltaXBeNegative && vec_currentPositionOfBob.x > vec_previousPositionOfBob.x)
                didDirectionChange = true;
            else if (!shouldTheDeltaXBeNegative && vec_currentPositionOfBob.x < vec_previousPositionOfBob.x)
                didDirectionChange = true;

            // An equality test, so the run stops after exactly N oscillations; for example, "5"
            // stops on the fifth completion.
            if (numberOfOscillations == numberOfOscillationsToCount)
            {
                isTimerStarted = false;
                OnPredefinedOscillationsComplete();
            }

            // Elapsed time is also drawn on the final step, so the shown time matches the stop
            // point.
            ShowElapsedTime();
            if (currentTab == 0)
            {
                ShowBobPath(_deltaX);
                ShowBobPathPoints(_deltaX);
                ShowBobPathArrows(_deltaX);
            }

            // isOscillationComplete is true only during the step that completes, which is the only
            // step in which ShowBobPathArrows can show arrow 3.
            isOscillationComplete = false;
        }

        vec_previousPositionOfBob = vec_currentPositionOfBob;
    }

    /// <summary>
    /// On tab 1 with type 0, counting starts when x crosses from at or above 0 to at or below 0.
    /// With type 1 it starts immediately. On tab 2 it starts once the bob moves in the expected
    /// direction.
    /// </summary>
    private void CheckIfOscillaionStarted()
    {
        float _deltaX = vec_currentPositionOfBob.x - vec_previousPositionOfBob.x;

        if (currentTab == 0)
        {
            if (currentOscillationMeasureType == 0)
            {
                if (vec_currentPositionOfBob.x <= 0f && vec_previousPositionOfBob.x >= 0f)   didOscillationStart = true;
            }
            else didOscillationStart = true;
        }
        else
        {
            if (shouldTheDeltaXBeNegative && _deltaX < 0f)  didOscillationStart = true;
            else if (!shouldTheDeltaXBeNegative && _deltaX > 0f)   didOscillationStart = true;
        }
    }

    /// <summary>
    /// startTime is taken only once per run, at the first step in which didOscillationStart is
    /// true.
    /// </summary>
    private void RecordStartTimeIfOscillationStarted()
    {
        if (!isStartTimeRecorded && didOscillationStart)
        {
            startTime = Time.time;
            isStartTimeRecorded = true;
        }
    }

    /// <summary>
    /// A turnaround must come first. Tracing type 0 from a positive release: the bob crosses 0
    /// (start), turns at the negative extreme, passes 0 moving positive (no match), turns again,
    /// then crosses 0 moving negative, which counts as complete. Otherwise, completion is the first
    /// step that moves in the starting direction after a turnaround.
    /// </summary>
    private bool DidOscillationComplete(float _deltaX)
    {
        bool _returnValue = false;

        if (didDirectionChange)
        {
            if (currentTab == 0 && currentOscillationMeasureType == 0)
                _returnValue = vec_currentPositionOfBob.x <= 0f && vec_previousPositionOfBob.x >= 0f;
            else
            {
                _returnValue = shouldTheDeltaXBeNegative && _deltaX < 0f;
                if (!_returnValue)
                    _returnValue = !shouldTheDeltaXBeNegative && _deltaX > 0f;
            }
        }
        return _returnValue;
    }

    private void OnOscillationComplete(Vector3 _bobPosition, int _numberOfOscillationsComplete)
    {
        // The text restarts from zero scale so each new count pops in, even if the previous scale
        // animation has not finished.
        Utilities.CancelExecution(cr_oscillationCountScale);
        tr_oscillationCount.localScale = new Vector3(0f, 0f, 0f);
       
        //Currently, when a new camera position is required, all the game objects should be rotated in such a way that the camera with same rotation gives the below code the desired result.Otherwise the inverse of
        //updated camera position can be used in place of cameraRotation variable.
        tr_oscillationCount.position = CameraManager.mainCamera.WorldToScreenPoint(_bobPosition + new Vector3(shouldTheDeltaXBeNegative ? .2f : -.2f, 0, 0));
        tm_oscillationCount.text = _numberOfOscillationsComplete.ToString();
        cr_oscillationCountScale = Utilities.ScaleObject(tr_oscillationCount, new Vector3(1f, 1f, 1f), .2f);
    }

    /// <summary>
    /// The total time is only logged. The count text fades out one second later, and the reset
    /// button returns only on tab 1.
    /// </summary>
    private void OnPredefinedOscillationsComplete()
    {
        float _totalTime = Time.time - startTime;
        Invoke("FadeOutOscillationCountText", 1f);
       
        if (currentTab == 0)    ShowButton(str_resetTab1);

        ShowTips();
        Debug.Log(_totalTime + "s to complete " + numberOfOscillations + " oscillations");
    }

    private void FadeOutOscillationCountText()
    {
        cr_oscillationCountAlpha = Utilities.ChangeCanvasGroupAlpha(cg_oscillationCount, 0f, .5f);
    }

    /// <summary>
    /// Tip ids are the selected index plus one: measure type 1 or 2 on tab 1, and the swing-count
    /// tip only on the first tab 2 run, followed by tip 4 every run.
    /// </summary>
    private void ShowTips()
    {
        if(currentTab == 0)   UIManager.ShowTip(parameterData.toggleGroup[str_oscillationMeasureType].selected + 1);
        else
        {
            if (!isTab2TipsShown)
            {
                UIManager.ShowTip(parameterData.toggleGroup[str_maxSwingCount].selected + 1);
                isTab2TipsShown = true;
            }
            Invoke("ShowTip4", .5f);
        }
    }

    private void ShowTip4()
    {
        UIManager.ShowTip(4);
    }

    private void ShowElapsedTime()
    {
        tm_timer.text = (Time.time - startTime).ToString("0.00");
    }

    /// <summary>
    /// Picks one of three tracers by progress through the oscillation. The offset grows with the
    /// path index, so path 0 has none and path 2 is pushed 20% further from the start point; a
    /// displacement of 0.5 on x gives path 1 an offset of 0.05.
    /// </summary>
    private void ShowBobPath(float _deltaX)
    {
        if (currentOscillationMeasureType == 0)
        {
            if(currentTracedPath == 0 && didDirectionChange)    currentTracedPath = 1;
            else if(currentTracedPath == 1 && _deltaX < 0f)
                    currentTracedPath = 2;
        }
        else
        {
            if (didDirectionChange) //lenthbased : for each oscillation, direction change happens 2 times between -x to +x and vice versa 
                currentTracedPath = 1;
            else if (!didDirectionChange && currentTracedPath == 1)
                currentTracedPath = 2;
        }

        lr_bobPathTracers[currentTracedPath].positionCount++;
        Vector3 _offset = (vec_currentPositionOfBob - vec_initialPositionOfBob) * currentTracedPath * .1f;
        lr_bobPathTracers[currentTracedPath].SetPosition((lr_bobPathTracers[currentTracedPath].positionCount - 1), vec_currentPositionOfBob + _offset);
    }

    /// <summary>
    /// Point 0 is placed on the first traced step. Later points are placed only once, because
    /// ShowBobPathPoint returns if the point is already active.
    /// </summary>
    private void ShowBobPathPoints(float _deltaX)
    {
        ShowBobPathPoint(0);
        if (currentOscillationMeasureType == 0)
        {
            if (didDirectionChange && _deltaX < 0f) 
                ShowBobPathPoint(2);
            else if (didDirectionChange) 
                ShowBobPathPoint(1);
        }
        else
        {
            if (vec_currentPositionOfBob.x <= 0f && vec_previousPositionOfBob.x >= 0f)
                ShowBobPathPoint(1);
            else if (didDirectionChange) 
                ShowBobPathPoint(2);
        }
    }

    private void ShowBobPathPoint(int _index)
    {
        int _bobPathPointIndex = bobPathPointIndices[currentOscillationMeasureType][_index];
        if (go_bobPathPoints[_bobPathPointIndex].activeSelf)    return;

        go_bobPathPoints[_bobPathPointIndex].transform.position = tr_bob.position;
        go_bobPathPoints[_bobPathPointIndex].SetActive(true);
    }

    /// <summary>
    /// At most one arrow is activated per step, chosen by the first matching condition. Arrows stay
    /// active until ResetBobPathTracer hides them.
    /// </summary>
    private void ShowBobPathArrows(float _deltaX)
    {
        if (currentOscillationMeasureType == 0)
        {
            if (didDirectionChange && vec_currentPositionOfBob.x >= 0f && vec_previousPositionOfBob.x <= 0f)
               ShowBobPathArrow(1);
            else if (didDirectionChange && _deltaX < 0f)            ShowBobPathArrow(2);
            else if (didDirectionChange)                            ShowBobPathArrow(0);
            else if (isOscillationComplete)                         ShowBobPathArrow(3);
        }
        else
        {
            if (vec_currentPositionOfBob.x <= 0f && vec_previousPositionOfBob.x >= 0f)
               ShowBobPathArrow(0);
            else if (didDirectionChange && vec_currentPositionOfBob.x >= 0f && vec_previousPositionOfBob.x <= 0f)
                ShowBobPathArrow(2);
            else if (didDirectionChange)                            ShowBobPathArrow(1);
            else if (isOscillationComplete)                         ShowBobPathArrow(3);
        }
    }

    private void ShowBobPathArrow(int _index)
    {
        int _bobPathArrowIndex = bobPathArrowIndices[currentOscillationMeasureType][_index];
        go_bobPathArrows[_bobPathArrowIndex].SetActive(true);
    }

    #endregion

    /// <summary>
    /// Buttons are looked up by the same keys used in AddWorldSpaceButton.
    /// </summary>
    private void ShowButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Enable();
    }

    private void HideButton(string _buttonKey)
    {
        parameterData.worldSpaceButton[_buttonKey].Disable();
    }
}
