/*
 * Shows an on-screen hint for an object and hides it once the user drags or taps that object. The
 * hint is either a drag hint that repeatedly slides and fades between two world points, or a tap
 * hint pinned over one point. Start clones the chosen hint from the MasterCanvas/Signifiers UI,
 * shows it if autoStart is set, and subscribes to camera and input events. World positions are
 * projected with the main camera and used directly as UI positions. Stop hides the hint for good,
 * while disabling the component only hides it until it is enabled again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using EventManager = PelmeLix.EventManager;

namespace PelmeLix {
    // DragSignifier, TapSignifier.
    public class UISignifiers : MonoBehaviour
    {
        #region all the signifier variables
        public Signifier signifierTye;

        private Transform signifiers;
        public Color color = new Color(1f, 1f, 1f, 1f);    // Initial signifier color.
        public float timeToCompleteOneIteration = 1.0f;
        public bool autoStart = true;
        public bool autoDisable = true;

        Transform tr_dragPrefab;
        Transform tr_drag;
        Image img_drag;
        CanvasGroup cg_drag;
        public Transform tr_dragStartPosition;
        public Transform tr_dragEndPosition;

        Transform tr_tapPrefab;
        Transform tr_tap;
        Image img_tap;
        public Transform tr_tapPosition;
        #endregion

        /// <summary>
        /// Set at the end of Start; until then OnEnable must not call Show, because OnEnable runs
        /// before Start and the clones do not exist yet.
        /// </summary>
        bool isReferencesTaken;
        /// <summary>
        /// Once true, the user has performed the hinted action and OnEnable no longer brings the
        /// hint back.
        /// </summary>
        bool isSignifierActionPerformed;
        bool isShow;        // Is signifier currently visible.

        void OnEnable() {
            if(isReferencesTaken && autoStart && !isSignifierActionPerformed) {
                Show();
            }
        }

        void OnDisable() {
            // try catch is added for object destroyed time exceptions.
            try {
                Disable();
            } catch {}
        }

        /// <summary>
        /// Order matters: Show and OnCameraChange use the clones that GetReferences creates.
        /// </summary>
        void Start() {
            GetReferences();
            SetInitialParameters();
            SubscribeEvents();
            OnCameraChange();

            isReferencesTaken = true;
        }

        void GetReferences() {
            signifiers = GameObject.Find("MasterCanvas/Signifiers").transform;

            if(signifierTye == Signifier.Drag) {
                GetDragReferences();
            } else if(signifierTye == Signifier.Tap) {
                GetTapReferences();
            }
        }

        void GetDragReferences() {
            tr_dragPrefab = signifiers.Find("Drag");
            // Each component gets its own copy beside the template, named after its object, so
            // several hints can be visible at once.
            tr_drag = Instantiate(tr_dragPrefab, tr_dragPrefab.parent) as Transform;
            tr_drag.name = "Drag_" + gameObject.name;

            cg_drag = tr_drag.GetComponent<CanvasGroup>();
            img_drag = tr_drag.GetChild(0).GetComponent<Image>();
        }

        void GetTapReferences() {
            tr_tapPrefab = signifiers.Find("Tap");
            tr_tap = Instantiate(tr_tapPrefab, tr_tapPrefab.parent) as Transform;
            tr_tap.name = "Tap_" + gameObject.name;

            img_tap = tr_tap.GetChild(0).GetComponent<Image>();
        }

        void SetInitialParameters() {
            if(autoStart) {
                Show();
            }
        }

        void SubscribeEvents() {
            CameraManager.OnCameraChange += OnCameraChange;
            InputManager.OnPrimaryInputDrag += OnDrag;
            InputManager.OnTapObject += OnTap;
        }

        void OnDestroy() {
            UnSubscribeEvents();
        }

        void UnSubscribeEvents() {
            CameraManager.OnCameraChange -= OnCameraChange;
            InputManager.OnPrimaryInputDrag -= OnDrag;
            InputManager.OnTapObject -= OnTap;
        }

        public void Show() {
            if(signifierTye == Signifier.Drag) {
                tr_drag.position = CameraManager.mainCamera.WorldToScreenPoint(tr_dragStartPosition.position);
                img_drag.color = color;
                cg_drag.alpha = 1;

                // Stopping first keeps a single MoveDrag loop running when Show is called again;
                // the string form is needed so StopCoroutine by name matches it.
                StopCoroutine("MoveDrag");
                tr_drag.gameObject.SetActive(true);

                isShow = true;

                StartCoroutine("MoveDrag");
            } else if(signifierTye == Signifier.Tap) {
                tr_tap.position = CameraManager.mainCamera.WorldToScreenPoint(tr_tapPosition.position);
                img_tap.color = color;
                tr_tap.gameObject.SetActive(true);

                isShow = true;
                
                tr_tap.gameObject.SetActive(true);   
            }
        }

        IEnumerator MoveDrag() {
            while(isShow) {
                Vector2 _start;
                Vector2 _end;
                float _t;

                // Endpoints are reprojected on each pass, so the sweep follows camera moves
                // between passes but not within one.
                _start = CameraManager.mainCamera.WorldToScreenPoint(tr_dragStartPosition.position);
                _end = CameraManager.mainCamera.WorldToScreenPoint(tr_dragEndPosition.position);

                _t = 0;

                while(_t < 1)  {
                    // With timeToCompleteOneIteration 1, _t reaches 1 after about one second of
                    // frames; the hint moves from start to end while its alpha falls from 1 to 0,
                    // then the pass restarts.
                    _t += Time.deltaTime / timeToCompleteOneIteration;
                    tr_drag.position = Vector3.Lerp(_start, _end, _t);
                    cg_drag.alpha = Mathf.Lerp(1, 0, _t);
                    yield return null;
                }
            }
        }

        void OnCameraChange() {
            // Only the tap hint is repositioned here; the drag hint is repositioned by MoveDrag.
            if(signifierTye == Signifier.Tap) {
                UpdateTapSignifier();
            }
        }

        void UpdateTapSignifier() {
            tr_tap.position = CameraManager.mainCamera.WorldToScreenPoint(tr_tapPosition.position);
        }

        void OnDrag(PointerData _pointerData) {
            if(signifierTye != Signifier.Drag) {
                return;
            }

            if(!isShow) {
                return;
            }

            // Drag hints check pressingObject here, whereas OnTap checks pressedObject.
            if(_pointerData.pressingObject == null) {
                return;
            }

            if(_pointerData.pressingObject == gameObject) {
                if(autoDisable) {
                    Stop();
                }
            }
        }

        public void Stop() {
            // Unlike Disable alone, also clears isShow, which ends MoveDrag's outer loop, and
            // blocks re-showing from OnEnable; calling Show directly still works.
            Disable();

            isShow = false;
            isSignifierActionPerformed = true;
        }

        void Disable() {
            if(signifierTye == Signifier.Drag) {
                StopCoroutine("MoveDrag");
                tr_drag.gameObject.SetActive(false);
            } else if(signifierTye == Signifier.Tap) {
                tr_tap.gameObject.SetActive(false);
            }
        }

        void OnTap(PointerData _pointerData) {
            if(signifierTye != Signifier.Tap) {
                return;
            }

            if(!isShow) {
                return;
            }

            if(_pointerData.pressedObject == null) {
                return;
            }

            if(_pointerData.pressedObject == gameObject) {
                if(autoDisable) {
                    Stop();
                }
            }
        }
    }
}
