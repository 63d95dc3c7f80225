/*
 * Turns Unity mouse, touch and microphone input into static events that other scripts subscribe
 * to. ManualUpdate is the entry point. It picks the mouse path or the touch path by whether any
 * touch is active. Both paths share OnPointerClick, the drag handlers and OnPointerRelease, which
 * fill the shared _worldPointerData, _uiPointerData and swipeData before firing events. The
 * isEligibleForAction flag links a press to later drags: a press that lands on UI blocks drag
 * handling until release. Zoom and pan come from the scroll wheel and right button, or from
 * two-finger gestures; blow input is polled only once something subscribes to OnBlowing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

namespace PelmeLix
{
    public class InputManager : MonoBehaviour
    {
        #region BooleanStates

        /// <summary>
        /// When true, IsPointerOnUI always answers false and presses and taps are judged by the UI
        /// object under the pointer instead of a physics raycast.
        /// </summary>
        public static bool is2DScene = false;

        /// <summary>
        /// Set false by a press or scroll over UI, which makes both drag handlers do nothing;
        /// OnPointerRelease sets it back to true and fires OnUIRelease.
        /// </summary>
        private static bool isEligibleForAction = true;

        #endregion BooleanStates

        /// <summary>
        /// Shared, mutable payloads: the same swipeData is passed to every OnSwipe and OnSwipeEnd
        /// call and rewritten between them.
        /// </summary>
        public static SwipeData swipeData;
        public static BlowData blowData;

        #region EventListeners

        public static event EventManager.eventHandler OnUIClick;
        public static event EventManager.eventHandler OnUIRelease;
        public static event EventManager.eventHandler OnEscapeRequest;

        /// <summary>
        /// Raised on press when the pointer is over a selectable object: the UI object in 2D
        /// scenes, the first physics hit otherwise.
        /// </summary>
        public static event EventManager.eventHandlerWithOneArg<PointerData> OnObjectSelect;

        /// <summary>
        /// Raised on press over UI or over empty space, always paired with OnPrimaryInputDown.
        /// </summary>
        public static event EventManager.eventHandlerWithOneArg<PointerData> OnNoObjectSelect;

        public static event EventManager.eventHandlerWithOneArg<PointerData> OnObjectRelease;

        /// <summary>
        /// Raised on release only when no drag happened during the press and an object was under
        /// the pointer at press time.
        /// </summary>
        public static event EventManager.eventHandlerWithOneArg<PointerData> OnTapObject;

        public static event EventManager.eventHandlerWithOneArg<PointerData> OnPrimaryInputDrag;

        public static event EventManager.eventHandlerWithOneArg<PointerData> OnPrimaryInputDragStarted;

        public static event EventManager.eventHandlerWithOneArg<PointerData> OnPrimaryInputDragEnded;

        public static event EventManager.eventHandlerWithOneArg<PointerData> OnPrimaryInputDown;

        public static event EventManager.eventHandlerWithOneArg<PointerData> OnPrimaryInputUp;

        public static event EventManager.eventHandler OnZoomStart;

        public static event EventManager.eventHandler OnZoomEnd;

        public static event EventManager.eventHandlerWithOneArg<float> OnZooming;

        public static event EventManager.eventHandlerWithOneArg<Vector3> OnPanning;

        public static event EventManager.eventHandler OnPannStart;

        public static event EventManager.eventHandler OnPannEnd;

        public static event EventManager.eventHandlerWithOneArg<SwipeData> OnSwipe;

        public static event EventManager.eventHandlerWithOneArg<SwipeData> OnSwipeEnd;
        public static event EventManager.eventHandler DisableSignifiers;

        public static bool isBlowWanted = false;
        /// <summary>
        /// Every subscription runs BlowActionsInitialize, which adds another AudioSource to the
        /// canvas object, then sets isBlowWanted so ManualUpdate starts polling.
        /// </summary>
        public static event EventManager.eventHandlerWithOneArg<float> OnBlowing
        {
            add
            {
                OnBlowingCustom += value;
                BlowActionsInitialize();
                isBlowWanted = true;
            }
            remove
            {
                OnBlowingCustom -= value;
                // isBlowWanted stays true while any handler remains; it becomes false only when
                // the last one is removed.
                isBlowWanted = OnBlowingCustom != null;
            }
        }

        /// <summary>
        /// Backing delegate for OnBlowing; only BlowAction raises it, and ClearEvents can null it
        /// without going through the remove accessor.
        /// </summary>
        private static event EventManager.eventHandlerWithOneArg<float> OnBlowingCustom;

        public static void BlowActionsInitialize()
        {
            // GameObject.Find looks the canvas up by name, so this needs an active object with
            // exactly that name in the scene or the call chain fails.
            AudioSource _as = GameObject.Find("PelmeLix-Canvas").AddComponent<AudioSource>();
            _as.outputAudioMixerGroup = MasterScript.instance.amg_blow;
            // Stores the source and three four-element arrays in blowData; GetMultibandAmplitude
            // reads the source, crossovers and bandGain from there.
            blowData.SetBlowData(_as, new int[] { 10, 80, 150, 300 }, new float[] { 250, 2500, 8000, 15000 }, new float[] { 0, 0, 0, 0 });
        }

        public static event EventManager.eventHandler OnBlowingStop;

        #endregion EventListeners

        /// <summary>
        /// Used for clearing events created for use withing a subscript between scene transitions.
        /// </summary>
        public static void ClearEvents()
        {
            // Only the listed events are nulled; OnEscapeRequest, DisableSignifiers and
            // isBlowWanted are left as they are.
            OnUIClick = null;
            OnUIRelease = null;

            OnObjectSelect = null;
            OnNoObjectSelect = null;

            OnObjectRelease = null;

            OnPrimaryInputDrag = null;
            OnPrimaryInputDragStarted = null;
            OnPrimaryInputDragEnded = null;
            OnPrimaryInputDown = null;
            OnPrimaryInputUp = null;

            OnZoomStart = null;
            OnZoomEnd = null;
            OnZooming = null;

            OnPanning = null;
            OnPannStart = null;
            OnPannEnd = null;
            OnBlowingCustom = null;
            OnBlowingStop = null;

            OnTapObject = null;

            OnSwipe = null;
            OnSwipeEnd = null;
        }
        private static WorldPointerData _worldPointerData;
        // Holds info about all key pointers irrespecive if its touch or mouse used for devices like laptops with touch screens/mouse.
        // All variables set by world pointer handler if data is available or UI pointer handler.
        // Does not hold info about other pointer id's since we can use UI or WORLD info itself.
        /// <summary>
        ///  Returns object of type Worldpointerdata that has some misc info about pointer.
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns></returns>
        public static WorldPointerData GetWorldPointerData(int pointerId = -1)
        {
            // pointerId is not used; every caller gets the single shared pointer record.
            return _worldPointerData;
        }

        private static UIPointerData _uiPointerData = new UIPointerData();

        /// <summary>
        ///  Returns object of type UIpointerData that has info about all pointer events that happened on UI.
        /// </summary>
        /// <param name="pointerId"></param>
        /// <returns></returns>
        public static UIPointerData GetUIPointerData(int pointerId = -1)
        {
            // pointerId is not used; this returns the one shared UI record that OnPointerClick,
            // OnPointerRelease and TypecastUIPointerData write to.
            return _uiPointerData;
        }

        /// <summary>
        /// Copies fields from an EventSystem PointerEventData into the shared UI record, but takes
        /// isdragging and both screen positions from _worldPointerData, so those match the
        /// world-side tracking rather than the event.
        /// </summary>
        public static void TypecastUIPointerData(PointerEventData _data)
        {
            _uiPointerData.pressEventCamera = _data.pressEventCamera;
            _uiPointerData.enterEventCamera = _data.enterEventCamera;
            _uiPointerData.button = _data.button;
            _uiPointerData.isdragging = _worldPointerData.isdragging;

            // PointerEventData PointerData holds info about scroll delta what need to added in our custom class.
            _uiPointerData.scrollDelta = _data.scrollDelta;

            _uiPointerData.clickCount = _data.clickCount;
            _uiPointerData.clickTime = _data.clickTime;
            _uiPointerData.pressPosition = _data.pressPosition;
            _uiPointerData.delta = _data.delta;
            _uiPointerData.screenPosition = _worldPointerData.screenPosition;
            _uiPointerData.LastScreenPosition = _worldPointerData.screenPosition;
            _uiPointerData.pointerId = _data.pointerId;
            _uiPointerData.eligibleForClick = _data.eligibleForClick;
            _uiPointerData.pointerPressRaycast = _data.pointerPressRaycast;
            _uiPointerData.pointerCurrentRaycast = _data.pointerCurrentRaycast;

            _uiPointerData.draggedObject = _data.pointerDrag;
            _uiPointerData.selectedObject = _data.rawPointerPress;
            _uiPointerData.enteredObject = _data.pointerEnter;

            // Refills pointerPressRaycastAll with every UI raycast hit for this event's position,
            // on top of the single press and current raycasts copied above.
            EventSystem.current.RaycastAll(_data, _uiPointerData.pointerPressRaycastAll);
            // PointerEventData holds info about raycast gameobject in pointerPressRaycast which we need to manually update or by checking for a full cast.
        }

        #region Unity Callbacks

        /// <summary>
        /// Reads per-frame Input state such as GetMouseButtonDown and touch phases, so its caller
        /// has to run it once per frame for the down and up edges to be seen.
        /// </summary>
        public static void ManualUpdate()
        {
            switch (GetCurrentInputDevice())
            {
                case ("MOUSE"):
                    MouseActions();
                    break;

                case ("TOUCH"):
                    TouchActions();
                    break;

                default:
                    break;
            }

            // The microphone path runs regardless of which pointer device was chosen above.
            if (isBlowWanted)
            {
                BlowAction();
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            { EventManager.EventTrigger(OnEscapeRequest); }
        }

        #endregion Unity Callbacks

        #region InputDeviceDetect

        /// <summary>
        /// Any active touch wins over the mouse for that frame.
        /// </summary>
        private static string GetCurrentInputDevice()
        {
            // return device string type "MOUSE" or "TOUCH"
            // -- will be used by best fit managers to detect touch events --
            if ((Input.touchCount > 0))
            {
                return "TOUCH";
            }
            else
            {
                // Reaching the mouse path means no finger is down, which is the only place a
                // cancelled two-finger gesture is cleared so single-touch handling can resume.
                isGestureCancelled = false;

                return "MOUSE";
            }
        }

        #endregion InputDeviceDetect

        #region MouseInput
        /// <summary>
        /// Left-button down, held and up take priority in one else-if chain, so right-button pan
        /// start and panning are ignored while the left button is involved; right release and
        /// scroll are checked separately and still fire.
        /// </summary>
        private static void MouseActions()
        {
            //PointerClick
            if (Input.GetMouseButtonDown(0))
            {
                _worldPointerData.screenPosition = Input.mousePosition;
                OnPointerClick();
            }
            //PointerDrag
            else if (Input.GetMouseButton(0))
            {
                // Drag fires only when the cursor has moved since the last stored screenPosition,
                // so holding still produces no drag events.
                if (_worldPointerData.screenPosition.x != Input.mousePosition.x || _worldPointerData.screenPosition.y != Input.mousePosition.y)
                {
                    OnMousePointerDrag();
                }
            }
            //PointerRelease
            else if (Input.GetMouseButtonUp(0))
            {
                _worldPointerData.screenPosition = Input.mousePosition;
                OnPointerRelease();
            }

            //PanShortCut
            else if (Input.GetMouseButtonDown(1))
            {
                EventManager.EventTrigger(OnPannStart);
            }
            else if (Input.GetMouseButton(1))
            {
                OnMouseRightDown();
            }
            // Checked outside the chain so OnPannEnd fires even on a frame where the left button
            // is also active.
            if (Input.GetMouseButtonUp(1))
            {
                EventManager.EventTrigger(OnPannEnd);
            }

            //ZoomShortCut3
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                _worldPointerData.screenPosition = Input.mousePosition;
                OnMouseScroll();
            }
            else if (isScrollZooming)
            {
                isScrollZooming = false;
                EventManager.EventTrigger(OnZoomEnd);
            }
        }


        // Methods for redirecting mouse events using mouse button clicks.
        private static void OnPointerClick() // Mouse Click
        {
            // Reads the UI object under the mouse pointer (id -1) from the extended input module;
            // in 2D scenes this decides select versus no-select.
            _uiPointerData.pressingObject = ExtendedStandaloneInputModule.GetPointerEventData(-1).selectedObject;

            // clear last memory when system handles new input. It needs to be reassigned now
            _uiPointerData.lastPressedObject = _uiPointerData.pressedObject;
            _uiPointerData.pressedObject = null;
            _worldPointerData.lastPressedObject = _worldPointerData.pressedObject;
            _worldPointerData.pressedObject = null;

            // A UI press still fires OnNoObjectSelect and OnPrimaryInputDown, so world listeners
            // learn that the press happened without an object.
            if (IsPointerOnUI())
            {
                isEligibleForAction = false;
                EventManager.EventTrigger(OnUIClick);

                EventManager.EventTrigger(OnNoObjectSelect, EventData.GetPointerData());
                EventManager.EventTrigger(OnPrimaryInputDown, EventData.GetPointerData());
            }
            else
            {
                isEligibleForAction = true;

                if (is2DScene)
                {
                    // Trigger for UI layer objects in 2D
                    if (_uiPointerData.pressingObject != null)
                    {
                        EventManager.EventTrigger(OnObjectSelect, EventData.GetPointerData());
                        EventManager.EventTrigger(OnPrimaryInputDown, EventData.GetPointerData());
                    }
                    else
                    {
                        EventManager.EventTrigger(OnNoObjectSelect, EventData.GetPointerData());
                        EventManager.EventTrigger(OnPrimaryInputDown, EventData.GetPointerData());
                    }
                }
                else
                {
                    // Trigger for world space objects in 2.5D and 3D scenes.
                    _worldPointerData.pointerCurrentRayCastAll = Physics.RaycastAll(CameraManager.mainCamera.ScreenPointToRay(_worldPointerData.screenPosition), 1000);
                    if (_worldPointerData.pointerCurrentRayCastAll.Length != 0)
                    {
                        _worldPointerData.pointerPressRaycast = _worldPointerData.pointerCurrentRayCastAll[0];
                        _worldPointerData.pressingObject = _worldPointerData.pointerCurrentRayCastAll[0].collider.gameObject;

                        EventManager.EventTrigger(OnObjectSelect, EventData.GetPointerData());
                        EventManager.EventTrigger(OnPrimaryInputDown, EventData.GetPointerData());
                    }
                    else
                    {
                        EventManager.EventTrigger(OnNoObjectSelect, EventData.GetPointerData());
                        EventManager.EventTrigger(OnPrimaryInputDown, EventData.GetPointerData());
                    }
                }
            }
        }

        /// <summary>
        /// In 2D scenes UI objects are the scene's selectable objects, so they are never treated as
        /// blocking UI here; otherwise any selected object under the mouse pointer counts as UI.
        /// </summary>
        private static bool IsPointerOnUI()
        {
            if (is2DScene == true)
            {
                return false;
            }
            else
            {
                if (ExtendedStandaloneInputModule.GetPointerEventData(-1).selectedObject == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Does nothing after a UI press, so UI drags never produce world drag or swipe events.
        /// </summary>
        private static void OnMousePointerDrag()
        {
            if (isEligibleForAction)
            {
                _worldPointerData.screenPosition = Input.mousePosition;

                // Start Drag
                if (!_worldPointerData.isdragging)
                {
                    swipeData._startPosition = _worldPointerData.screenPosition;
                    EventManager.EventTrigger(OnPrimaryInputDragStarted, EventData.GetPointerData());
                    _worldPointerData.isdragging = true;
                }

                // The swipe delta is measured against lastscreenPosition, which OnPointerRelease
                // resets to zero and which is updated only after the drag events fire.
                SwipeCalculatons(_worldPointerData.screenPosition - _worldPointerData.lastscreenPosition);

                EventManager.EventTrigger(OnPrimaryInputDrag, EventData.GetPointerData());
                _worldPointerData.lastscreenPosition = _worldPointerData.screenPosition;

                // End drag triggerd by release.
            }
        }

        /// <summary>
        /// Picks the dominant axis of the delta, e.g. (5, -3) gives RIGHT because |5| &gt; |3|;
        /// ties go to the vertical branch, so (3, 3) is UP and (0, 0) is DOWN.
        /// </summary>
        private static void SwipeCalculatons(Vector2 _deltaPosition)
        {
            if (Mathf.Abs(_deltaPosition.x) > Mathf.Abs(_deltaPosition.y))
            {
                if (_deltaPosition.x > 0)
                {
                    swipeData._direction = "RIGHT";
                }
                else
                {
                    swipeData._direction = "LEFT";
                }
            }
            else
            {
                if (_deltaPosition.y > 0)
                {
                    swipeData._direction = "UP";
                }
                else
                {
                    swipeData._direction = "DOWN";
                }
            }
            swipeData._currentPosition = _worldPointerData.screenPosition;

            EventManager.EventTrigger(OnSwipe, swipeData);
        }

        /// <summary>
        /// Moves the press-time objects into pressed so taps and releases can see them, then clears
        /// pressing for the next press.
        /// </summary>
        private static void OnPointerRelease()
        {
            _worldPointerData.pressedObject = _worldPointerData.pressingObject;
            _worldPointerData.pressingObject = null;

            _uiPointerData.pressedObject = _uiPointerData.pressingObject;
            _uiPointerData.pressingObject = null;

            // A drag and a tap exclude each other: a press that dragged reports swipe end and drag
            // end but no OnTapObject.
            if (_worldPointerData.isdragging) //  EndOfDragEvent
            {
                SwipeEnd();
                EventManager.EventTrigger(OnPrimaryInputDragEnded, EventData.GetPointerData());
                _worldPointerData.isdragging = false;

            }
            else if (_worldPointerData.pressedObject != null && !is2DScene)
            {
                EventManager.EventTrigger(OnTapObject, EventData.GetPointerData());
            }
            else if (_uiPointerData.pressedObject != null && is2DScene)
            {
                EventManager.EventTrigger(OnTapObject, EventData.GetPointerData());
            }

            // OnObjectRelease is independent of dragging, so a dragged object still gets its
            // release event.
            if (_worldPointerData.pressedObject != null && !is2DScene)
            {
                EventManager.EventTrigger(OnObjectRelease, EventData.GetPointerData());
            }
            else if (_uiPointerData.pressedObject != null && is2DScene)
            {
                EventManager.EventTrigger(OnObjectRelease, EventData.GetPointerData());
            }


            // Closes a press that began on UI and re-enables drag handling for the next press.
            if (!isEligibleForAction)
            {
                isEligibleForAction = true;
                EventManager.EventTrigger(OnUIRelease);
            }

            EventManager.EventTrigger(OnPrimaryInputUp, EventData.GetPointerData());

            // Both positions are zeroed after every release; the next press sets screenPosition
            // again before any drag check uses it.
            _worldPointerData.screenPosition = Vector2.zero;
            _worldPointerData.lastscreenPosition = Vector2.zero;
        }

        /// <summary>
        /// Called only while a drag is active and before OnPrimaryInputDragEnded, so listeners see
        /// the start position from drag start and the position at release.
        /// </summary>
        private static void SwipeEnd()
        {
            swipeData._currentPosition = _worldPointerData.screenPosition;
            swipeData._direction = "NOT_IMPLEMENTED";

            EventManager.EventTrigger(OnSwipeEnd, swipeData);
        }

        static Vector3 vec_deltaPanning;
        /// <summary>
        /// Uses Unity's Mouse X and Mouse Y axis deltas for this frame as the pan vector, with z
        /// fixed at 0.
        /// </summary>
        private static void OnMouseRightDown()
        {
            vec_deltaPanning = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0);
            EventManager.EventTrigger(OnPanning, vec_deltaPanning);
        }
        private static bool isScrollZooming = false;
        /// <summary>
        /// Scrolling over UI never starts a zoom; otherwise the first scroll frame fires
        /// OnZoomStart and every scroll frame sends the axis times two, e.g. 0.1 becomes 0.2.
        /// </summary>
        private static void OnMouseScroll()
        {
            if (!CheckScrollOnUI())
            {
                if (!isScrollZooming)
                {
                    EventManager.EventTrigger(OnZoomStart);
                    isScrollZooming = true;
                }
                EventManager.EventTrigger(OnZooming, Input.GetAxis("Mouse ScrollWheel") * 2);
            }
        }

        // Scroll is triggered on scroll down when pointer is not above any UI element
        // so we need to do reverse check and prevent scroll event to trigger OnZoom event in CC class.
        private static bool CheckScrollOnUI()
        {
            // Runs on every scroll frame, so scrolling also fires OnUIClick or OnUIRelease and
            // sets isEligibleForAction each time.
            if (IsPointerOnUI())
            {
                isEligibleForAction = false;
                EventManager.EventTrigger(OnUIClick);
                return true;
            }
            else
            {
                isEligibleForAction = true;
                EventManager.EventTrigger(OnUIRelease);
                return false;
            }
        }
        #endregion MouseInput

        #region TouchInPuts

        private static bool isZooming = false;
        /// <summary>
        /// Set when one finger of a two-finger gesture lifts; it stops the remaining finger from
        /// being handled as a fresh single touch until every touch is gone.
        /// </summary>
        private static bool isGestureCancelled = false;

        /// <summary>
        /// Only one or two touches are handled; three or more touches produce no events.
        /// </summary>
        private static void TouchActions()
        {
            // Single Touch
            if (Input.touchCount == 1 && !isGestureCancelled)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    _worldPointerData.screenPosition = Input.GetTouch(0).position;
                    OnPointerClick();
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    OnTouchPointerDrag();
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    _worldPointerData.screenPosition = Input.GetTouch(0).position;
                    OnPointerRelease();
                }
            }

            // Multi Touch - Cannot cancel existing 2 fingered pan, can only cancel another touch phase replacing a 2nd touch as touch 2 - 2020
            else if (Input.touchCount == 2)
            {
                // When either finger ends or is cancelled, zoom and pan are closed only if a zoom
                // had started, and the gesture is marked cancelled.
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(1).phase == TouchPhase.Canceled)
                {
                    isGestureCancelled = true;
                    if (isZooming)
                    {
                        isZooming = false;
                        EventManager.EventTrigger(OnPannEnd);
                        EventManager.EventTrigger(OnZoomEnd);
                    }
                }
                else
                {
                    TwoFingerGestures();
                }
            }
        }

        /// <summary>
        /// Unlike the mouse path, the swipe delta comes straight from the touch's deltaPosition,
        /// and lastscreenPosition is not updated.
        /// </summary>
        private static void OnTouchPointerDrag()
        {
            if (isEligibleForAction)
            {
                _worldPointerData.screenPosition = Input.GetTouch(0).position;

                // Start Drag
                if (!_worldPointerData.isdragging)
                {
                    swipeData._startPosition = _worldPointerData.screenPosition;
                    EventManager.EventTrigger(OnPrimaryInputDragStarted, EventData.GetPointerData());
                    _worldPointerData.isdragging = true;
                }

                SwipeCalculatons(Input.GetTouch(0).deltaPosition);
                EventManager.EventTrigger(OnPrimaryInputDrag, EventData.GetPointerData());

                // End Touch trigger usually occours through post drag event or on touch release.
            }
        }

        /// <summary>
        /// A second finger ends any single-finger drag first, without an OnSwipeEnd.
        /// </summary>
        private static void TwoFingerGestures()
        {
            //Cancel fetures
            if (_worldPointerData.isdragging)
            {
                EventManager.EventTrigger(OnPrimaryInputDragEnded, EventData.GetPointerData());
                _worldPointerData.isdragging = false;
            }

            // Zoom and pan need at least one finger moving; a frame with both fingers still goes
            // to the else branch.
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                if (!isZooming)
                {
                    // The first moving two-finger frame closes the single-touch press through
                    // OnPointerRelease, which can fire tap, release and up events, before zoom and
                    // pan start together.
                    OnPointerRelease();
                    EventManager.EventTrigger(OnZoomStart);
                    EventManager.EventTrigger(OnPannStart);
                    isZooming = true;

                    if (_worldPointerData.isdragging)
                    {
                        EventManager.EventTrigger(OnPrimaryInputDragEnded, EventData.GetPointerData());
                        _worldPointerData.isdragging = false;
                    }
                }

                // Zoom and pan
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // method for checking if fingers are apart pinch or close together - commands for zooming and panning
                // triggered only if fingers are moved 
                float touchZeroDeltaX = touchZero.deltaPosition.x;
                float touchZeroDeltaY = touchZero.deltaPosition.y;
                float touchOneDeltaX = touchOne.deltaPosition.x;
                float touchOneDeltaY = touchOne.deltaPosition.y;

                // Pan fires only when both fingers move in the same direction on some axis; like
                // the mouse path it sends the Mouse X and Mouse Y axis values, not the touch
                // deltas.
                if (((touchZeroDeltaX < 0) && (touchOneDeltaX < 0))
                    || ((touchZeroDeltaY < 0) && (touchOneDeltaY < 0))
                    || ((touchZeroDeltaX > 0) && (touchOneDeltaX > 0))
                    || ((touchZeroDeltaY > 0) && (touchOneDeltaY > 0)))
                {
                    Vector3 vec_deltaPanning = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0);
                    EventManager.EventTrigger(OnPanning, vec_deltaPanning);
                }

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;

                // The dead zone grows with the cube of dpi / 320: at 320 dpi it is 1.05 pixels, at
                // 640 dpi it is 1.05 × 8 = 8.4 pixels.
                float screenDPI = Screen.dpi / 320;
                float deltaMagnitude = 1.05f * screenDPI * screenDPI * screenDPI;

                if (Mathf.Abs(deltaMagnitudeDiff) > deltaMagnitude)
                {
                    // Scaled down by 700, so a 14-pixel spread sends 0.02 and a 14-pixel pinch
                    // sends -0.02.
                    EventManager.EventTrigger(OnZooming, deltaMagnitudeDiff / (float)700);
                }
            }
            else
            {
                // Runs on every frame where neither finger moved, so OnZoomEnd and OnPannEnd can
                // fire repeatedly and even when no zoom had started.
                isZooming = false;
                EventManager.EventTrigger(OnZoomEnd);
                EventManager.EventTrigger(OnPannEnd);
            }
        }
        #endregion TouchInPuts

        #region BlowInputs

        private static float _timeForMicUpdate = Time.time;
        /// <summary>
        /// Time of the last OnBlowingCustom dispatch; BlowAction compares Time.time against it.
        /// </summary>
        private static float _timeForValueUpdate = Time.deltaTime;

        /// <summary>
        /// The amplitude is computed on every call, but listeners get a value only when more than
        /// half a second has passed since the last dispatch.
        /// </summary>
        private static void BlowAction()
        {
            float f = GetMultibandAmplitude();

            if (Time.time - _timeForValueUpdate > .5f)
            {
                EventManager.EventTrigger(OnBlowingCustom, f);

                _timeForValueUpdate = Time.time;
            }
        }

        private static float GetMultibandAmplitude()
        {
            // Fills the shared freqData array with channel 0's spectrum from the blow AudioSource,
            // using a Hamming window.
            blowData.as_blow.GetSpectrumData(BlowData.freqData, 0, FFTWindow.Hamming);

            int __crosstargeter = 0;

            float __average_for_all_bands = 0;

            float[] __freqlength = new float[4];

            // Each band's width is its crossover minus the previous one, starting from 0; for
            // example, crossovers of 10 and 80 give widths 10 and 70, used to average the summed
            // bins.
            for (int i = 0; i < 4; i++)
            {
                float start = i > 0 ? blowData.crossovers[(i - 1)] : 0;
                __freqlength[i] = blowData.crossovers[i] - start;
                blowData.band[i] = 0;
            }

            // Walks the spectrum bins and stops once four crossovers have been passed; each bin is
            // added into band[1].
            for (int i = 0; i < BlowData.freqData.Length; i++)
            {
                if (__crosstargeter > 3) { break; }

                blowData.band[1] += BlowData.freqData[i];

                // Passing a crossover closes the current band: its sum is divided by the band
                // width and multiplied by the band gain, then the next crossover becomes the
                // target.
                if (i > blowData.crossovers[__crosstargeter])
                {
                    if (blowData.easeAmplitude)
                    {
                        float addValue = Mathf.Abs(blowData.band[__crosstargeter] / __freqlength[__crosstargeter]) * blowData.bandGain[__crosstargeter];
                        // With easing, output moves toward the new value by a step of addValue
                        // times climbRate when rising or fallRate when falling; Mathf.Lerp clamps
                        // that step to the range 0 to 1.
                        BlowData.output[__crosstargeter] = Mathf.Lerp(BlowData.output[__crosstargeter], addValue * BlowData.masterGain, addValue * (addValue > BlowData.output[__crosstargeter] ? blowData.climbRate : blowData.fallRate));
                    }
                    else
                        BlowData.output[__crosstargeter] = Mathf.Abs(blowData.band[__crosstargeter] / __freqlength[__crosstargeter]) * blowData.bandGain[__crosstargeter] * BlowData.masterGain;
                    __crosstargeter++;
                }
                // Adds output[1] for every bin visited, so the returned value is that running sum
                // divided by the full spectrum length.
                __average_for_all_bands += BlowData.output[1];
            }

            return __average_for_all_bands / BlowData.freqData.Length;
        }

        #endregion BlowInputs
    }
}
