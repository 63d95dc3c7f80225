/*
 * Drives a ratchet wound by the swipe gestures of a CircularRotateOnSwipe. Clockwise swipes wind
 * it up with a loose spring and a sound, and anticlockwise ones tighten the spring. When a swipe
 * ends, a coroutine turns it back for 100 frames before freezing it. Once the wound amount reaches
 * maxTurns, it either waits for the user to select the pawl and then plays a drop, or reports the
 * drop as finished straight away. Reset returns the ratchet, pawl and flags to the start state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using PelmeLix;
using EventManager = PelmeLix.EventManager;

public class RatchetMotion : MonoBehaviour {

    public SpringJoint spring;
    public Transform tr_pawl;
    public GameObject go_touchSignifier;
    public GameObject go_spinSignifier;
    public Material mat_highlight;
    public Material mat_object;
    public CircularRotateOnSwipe scr_rotate;
    bool isTopReached;
    bool isWaitingForPawl;
    public float maxTurns;
    public bool isDropNeeded = true;

    [System.Serializable] public class FloatEvent : UnityEvent<float> { }
    public FloatEvent OnRotate;
    public UnityEvent OnRelease;
    public FloatEvent OnDropping;
    public UnityEvent OnDropEnd;

    /// <summary>
    /// Locks position and x/y rotation so the ratchet can only spin about z.
    /// </summary>
    RigidbodyConstraints Rotate = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
    /// <summary>
    /// Wind-up counter kept here; the value passed in by the swipe events is not used.
    /// </summary>
    float turns;
    int i;

    void OnEnable() {
        scr_rotate.OnSwipeEnd.AddListener(OnSwipeEnd);
        scr_rotate.OnClockwiseRotate.AddListener(OnClockwiseRotate);
        scr_rotate.OnAntiClockwiseRotate.AddListener(OnAntiClockwiseRotate);
        // OnDisable removes the pawl-selection handler, so it is re-added when the component is
        // re-enabled mid-wait.
        if (isWaitingForPawl) {
            InputManager.OnObjectSelect += OnSelect;
        }
    }

    void Start() {
        Utilities.SignifierTouch(false, Camera.main.WorldToScreenPoint(tr_pawl.GetChild(1).position), 1.53f);
    }

    void OnDisable() {
        // Removes every listener on these events, including any added by other components.
        scr_rotate.OnSwipeEnd.RemoveAllListeners();
        scr_rotate.OnClockwiseRotate.RemoveAllListeners();
        scr_rotate.OnAntiClockwiseRotate.RemoveAllListeners();
        InputManager.OnObjectSelect -= OnSelect;
    }

    public void OnAntiClockwiseRotate(float _turns) {
        if (turns < maxTurns) {
            spring.spring = 300;
            // Rewrites x and y to -180 and 0, keeping only the z angle the physics produced.
            transform.rotation = Quaternion.Euler(-180, 0, transform.rotation.eulerAngles.z);
            StopCoroutine("OnSwipeEndCoroutine");
            transform.GetComponent<Rigidbody>().constraints = Rotate;

            transform.GetComponent<AudioSource>().Stop();
        } else {
            // At the top, both swipe directions end the swipe and run the one-time top handling.
            OnSwipeEnd(0);
            OnReachingTop();
        }
    }

    public void OnClockwiseRotate(float _turns) {
        if (turns < maxTurns) {
            // Each accepted clockwise event adds 0.0085, so with maxTurns 0.85 it takes 100 events
            // to reach the top, and after 50 OnRotate reports about 0.5.
            turns += 0.0085f;
            spring.spring = 1;
            transform.rotation = Quaternion.Euler(-180, 0, transform.rotation.eulerAngles.z);
            StopCoroutine("OnSwipeEndCoroutine");
            transform.GetComponent<Rigidbody>().constraints = Rotate;

            if(!transform.GetComponent<AudioSource>().isPlaying) {
                transform.GetComponent<AudioSource>().Play();
            }

            OnRotate.Invoke(turns / maxTurns);
        } else { 
            OnSwipeEnd(0);
            OnReachingTop();
        }
    }

    public void OnSwipeEnd(float _turn) {
        spring.spring = 300;
        transform.GetComponent<AudioSource>().Stop();
        transform.rotation = Quaternion.Euler(-180, 0, transform.rotation.eulerAngles.z);
        StartCoroutine("OnSwipeEndCoroutine");
    }

    IEnumerator OnSwipeEndCoroutine() {
        // Pushes the ratchet backwards about z for 100 frames, then freezes every axis; a new
        // clockwise or anticlockwise event stops it early through StopCoroutine.
        i = 0;
        while (i < 100) {
            transform.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 2.1f);
            transform.rotation = Quaternion.Euler(-180, 0, transform.rotation.eulerAngles.z);
            yield return true;
            i++;
        }

        transform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        transform.rotation = Quaternion.Euler(-180, 0, transform.rotation.eulerAngles.z);
    }

    void OnReachingTop() {
        // Guard so the top is handled once until Reset.
        if(!isTopReached) {
            transform.GetComponent<MeshRenderer>().material = mat_object;
            spring.spring = 300;
            isTopReached = true;
            
            if(isDropNeeded) {

                InputManager.OnObjectSelect += OnSelect;
                isWaitingForPawl = true;
                Utilities.SignifierTouch(true);
                tr_pawl.GetComponent<MeshRenderer>().material = mat_highlight;
            } else {
                OnDropEnd.Invoke();
            }
        }
    }
    
    void OnSelect(PointerData _pointerData) {
        // Only an object named Pawl releases the ratchet.
        if(_pointerData.pressingObject.name == "Pawl") {
            InputManager.OnObjectSelect -= OnSelect;
            isWaitingForPawl = false;
            
            Utilities.SignifierTouch(false);
            tr_pawl.GetComponent<MeshRenderer>().material = mat_object;
            
            tr_pawl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            tr_pawl.rotation = Quaternion.Euler(0, 180, 20);
            
            OnRelease.Invoke();
            
            tr_pawl.GetComponent<AudioSource>().Play();
            StartCoroutine("Drop");
		}
    }

	IEnumerator Drop() {
		// _t grows by 4 per second, so the loop runs about 0.275 s while the ratchet turns at
		// -600° per second, roughly 165° in all; OnDropping receives _t each frame, ending at 1.1
		// or just above.
		float _t = 0;

		while(_t < 1.1f) {
			transform.Rotate(0f, 0f, -600f * Time.deltaTime);

			_t += Time.deltaTime * 4f;

			OnDropping.Invoke(_t);
			yield return true;
		}
		
		OnDropEnd.Invoke();
	}

    public void Reset() {
        isTopReached = false;
        isWaitingForPawl = false;
        InputManager.OnObjectSelect -= OnSelect;
        turns = 0;

        tr_pawl.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        tr_pawl.rotation = Quaternion.Euler(0, 180, 0);
        spring.spring = 1;
        transform.rotation = Quaternion.Euler(-180, 0, 0);

        transform.GetComponent<MeshRenderer>().material = mat_highlight;
        tr_pawl.GetComponent<MeshRenderer>().material = mat_object;

        Utilities.SignifierTouch(false);
    }
}
