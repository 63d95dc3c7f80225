/*
 * Turns screen swipes made near an object into rotation. Each swipe event from InputManager that
 * lands within windowSize pixels of the object's screen position is classified as clockwise or
 * anticlockwise, from where the pointer sits relative to the object and which way it moves. An
 * accepted event spins the Rigidbody about z, adds or subtracts a fixed step from a running turns
 * total and raises the matching event with that total. The end of a primary drag raises OnSwipeEnd
 * with the total, and turns is never reset here, so it accumulates across drags.
 */
using UnityEngine;
using UnityEngine.Events;
using PelmeLix;
using EventManager = PelmeLix.EventManager;
using System;

public class CircularRotateOnSwipe : MonoBehaviour {

    public int windowSize;
    [Serializable] public class FloatEvent : UnityEvent<float> {}
    public FloatEvent OnClockwiseRotate;
    public FloatEvent OnAntiClockwiseRotate;
    public FloatEvent OnSwipeEnd;

    bool isClockwise;
    bool isDiscard;
    float turns;
    Vector3 screenPos;
    private float _yDistence;
    private float _xDistence;

    void Start() {
        InputManager.OnSwipe += OnSwipe;
        InputManager.OnPrimaryInputDragEnded += OnDragEnd;
    }

    private void OnDestroy() {
        InputManager.OnSwipe -= OnSwipe;
        InputManager.OnPrimaryInputDragEnded -= OnDragEnd;
    }

    private void OnDragEnd(PointerData _pointerData) {
        OnSwipeEnd.Invoke(turns);
    }

    private void OnSwipe(SwipeData _swipeData) {
        screenPos = Camera.main.WorldToScreenPoint(transform.position);

        // The test is a square, not a circle: with windowSize 50, a pointer 40 px right and 40 px
        // up still counts.
        if ((_swipeData._currentPosition.x > (screenPos.x - windowSize)) &&
           (_swipeData._currentPosition.x < (screenPos.x + windowSize)) &&
           (_swipeData._currentPosition.y > (screenPos.y - windowSize)) &&
           (_swipeData._currentPosition.y < (screenPos.y + windowSize))) {

            // Cleared on every accepted event, so a discard only skips the current one.
            isDiscard = false;
            _yDistence = Mathf.Abs(_swipeData._currentPosition.y - screenPos.y);
            _xDistence = _swipeData._currentPosition.x - screenPos.x;

            if (_swipeData._currentPosition.y < screenPos.y) {
                // A pointer mostly to the right of the centre, e.g. 30 px right and 10 px below
                // (30 > 10), is on the side, where only vertical swipes count: UP is anticlockwise
                // and DOWN is clockwise.
                if (_xDistence > _yDistence) {
                    if (_swipeData._direction == "UP") {
                        isClockwise = false;
                    } else if(_swipeData._direction == "DOWN") {
                        isClockwise = true;
                    } else {
                        isDiscard = true;
                    }
                } else if (_xDistence * -1 > _yDistence) {
                    if (_swipeData._direction == "UP") {
                        isClockwise = true;
                    } else if(_swipeData._direction == "DOWN") {
                        isClockwise = false;
                    } else {
                        isDiscard = true;
                    }
                } else {
                    // Pointer mostly below the centre: only horizontal swipes count, LEFT being
                    // clockwise; the matching branch above the centre reverses this, while the
                    // side branches are the same in both halves.
                    if (_swipeData._direction == "RIGHT") {
                        isClockwise = false;
                    } else if (_swipeData._direction == "LEFT") {
                        isClockwise = true;
                    } else {
                        isDiscard = true;
                    }
                }
            } else {
                if (_xDistence > _yDistence) {
                    if (_swipeData._direction == "UP") {
                        isClockwise = false;
                    } else if(_swipeData._direction == "DOWN") {
                        isClockwise = true;
                    } else {
                        isDiscard = true;
                    }
                } else if (_xDistence * -1 > _yDistence) {
                    if (_swipeData._direction == "UP") {
                        isClockwise = true;
                    } else if(_swipeData._direction == "DOWN") {
                        isClockwise = false;
                    } else {
                        isDiscard = true;
                    }
                } else {
                    if (_swipeData._direction == "RIGHT") {
                        isClockwise = true;
                    } else if (_swipeData._direction == "LEFT") {
                        isClockwise = false;
                    } else {
                        isDiscard = true;
                    }
                }
            }

            if (!isDiscard) {
                // Anticlockwise sets z angular velocity 1 and clockwise sets -2; both move turns
                // by 0.0115 per event, so the total counts accepted events rather than the
                // measured angle.
                if (!isClockwise) {
                    transform.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 1);
                    turns -= 0.0115f;

                    OnAntiClockwiseRotate.Invoke(turns);
                } else {
                    transform.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, -2);
                    turns += 0.0115f;

                    OnClockwiseRotate.Invoke(turns);
                }
            }
        }
    }
}
