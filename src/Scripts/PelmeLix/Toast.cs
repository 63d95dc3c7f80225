/*
 * Drives a pop-up text box that pops in with a short scale bounce and shrinks away. The work runs
 * as coroutines on MasterScript.instance. The box is sized to fit its text, and its LocalizedText
 * key can be swapped by hiding, updating, resizing and optionally showing again. Coroutine handles
 * are kept so Show, Hide and key changes cancel each other's pending work, and a
 * UIManager.OnTabChange event cancels all of them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

namespace PelmeLix
{
    public class Toast : Parameters
    {
        public class ToastData
        {
            public string tabName;
            public string toastKey;
            public Vector3 position;

            public ToastData(string _tab, string _toastKey)
            {
                this.tabName = _tab;
                this.toastKey = _toastKey;
                // The default anchored position is (0, 65, 0). The leading zero in 065 does not
                // change the value.
                this.position = new Vector3(0, 065, 0);
            }
        }

        private Transform tr_textBox;
        private RectTransform rt_textBox;
        private TextMeshProUGUI tmProUGUI_textBox;

        private LocalizedText localizedText;

        private string toastKey;

        /// <summary>
        /// Handles of running transitions, kept so Utilities.CancelExecution can stop them.
        /// </summary>
        private Coroutine cr_enableTransition;
        private Coroutine cr_disableTransition;
        private Coroutine cr_scaleObject;

        private Coroutine cr_changeToastKeyCoroutine;

        public Toast(ToastData _toastData, Transform _transform)
        {
            transform = _transform;
            toastKey = _toastData.toastKey;

            tr_textBox = transform.Find("PelmeLix-Text Box");
            rt_textBox = tr_textBox.GetComponent<RectTransform>();
            tmProUGUI_textBox = tr_textBox.GetComponent<TextMeshProUGUI>();
            localizedText = tr_textBox.GetComponent<LocalizedText>();

            // Without a key the LocalizedText component is destroyed. The box then keeps its
            // existing text, and ChangeToastKey finds no component and does nothing.
            if (toastKey == null)
            {
                GameObject.DestroyImmediate(localizedText);
            }
            else
            {
                localizedText.key = toastKey;
            }

            SetToastSize();
            transform.GetComponent<RectTransform>().anchoredPosition = _toastData.position;

            UIManager.OnTabChange += StopCoroutines;
        }

        /// <summary>
        /// Temporarily activates the object while measuring, then restores its earlier state. The
        /// size is the text's preferred size plus 50 wide and 10 high, applied to both the text box
        /// and the root.
        /// </summary>
        public void SetToastSize()
        {
            bool _wasActive = transform.gameObject.activeSelf;
            transform.gameObject.SetActive(true);

            Vector2 _vec2_size = rt_textBox.sizeDelta;
            _vec2_size.x = tmProUGUI_textBox.preferredWidth + 50;
            _vec2_size.y = tmProUGUI_textBox.preferredHeight + 10;
            rt_textBox.sizeDelta = _vec2_size;

            transform.GetComponent<RectTransform>().sizeDelta = _vec2_size;

            transform.gameObject.SetActive(_wasActive);
        }

        private void StopCoroutines(int _prevTab, int _currentTab)
        {
            Utilities.CancelExecution(cr_enableTransition);
            Utilities.CancelExecution(cr_disableTransition);
            Utilities.CancelExecution(cr_scaleObject);
            Utilities.CancelExecution(cr_changeToastKeyCoroutine);
        }

        ~Toast()
        {
            UIManager.OnTabChange -= StopCoroutines;
        }

        /// <summary>
        /// Cancels a pending key change and both transitions, so an earlier Hide cannot deactivate
        /// the toast partway through showing it.
        /// </summary>
        public void Show()
        {
            Utilities.CancelExecution(cr_changeToastKeyCoroutine);
            Utilities.CancelExecution(cr_disableTransition);
            Utilities.CancelExecution(cr_enableTransition);
            cr_enableTransition = MasterScript.instance.StartCoroutine(EnableTransition());
        }

        /// <summary>
        /// Scales to 1.1 over 0.1 s, then to 0.9 over 0.05 s, then back to 1 over 0.05 s, about 0.2
        /// s in total.
        /// </summary>
        private IEnumerator EnableTransition()
        {
            transform.gameObject.SetActive(true);

            float _scale = 1.1f;
            cr_scaleObject = Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1), 0.1f);
            yield return new WaitForSeconds(0.1f);

            _scale = 0.9f;
            cr_scaleObject = Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1), 0.05f);
            yield return new WaitForSeconds(0.05f);

            _scale = 1;
            cr_scaleObject = Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1), 0.05f);
            yield return new WaitForSeconds(0.05f);
        }

        public void Hide()
        {
            Utilities.CancelExecution(cr_changeToastKeyCoroutine);
            Utilities.CancelExecution(cr_disableTransition);
            Utilities.CancelExecution(cr_enableTransition);
            cr_disableTransition = MasterScript.instance.StartCoroutine(DisableTransition());
        }

        /// <summary>
        /// Shrinks to zero over 0.15 s, and only then deactivates the object.
        /// </summary>
        private IEnumerator DisableTransition()
        {
            cr_scaleObject = Utilities.ScaleObject(transform, new Vector3(0, 0, 0), 0.15f);
            yield return new WaitForSeconds(0.15f);

            transform.gameObject.SetActive(false);
        }

        public override void SetTextSize(float _fontSize)
        {

        }

        public override void SetColorGroup(ColorGroups _colorGroup)
        {

        }

        public void ChangeToastKey(string _newKey, bool _showOnChanging = true)
        {
            if (localizedText != null)
            {
                cr_changeToastKeyCoroutine = MasterScript.instance.StartCoroutine(ChangeToastKeyCoroutine(_newKey, _showOnChanging));
            }
        }

        /// <summary>
        /// Yielding a started Coroutine waits for it to finish. The key therefore changes only once
        /// the toast is hidden, and the box is resized for the new text before the optional
        /// re-show.
        /// </summary>
        private IEnumerator ChangeToastKeyCoroutine(string _newKey, bool _showOnChanging)
        {
            cr_disableTransition = MasterScript.instance.StartCoroutine(DisableTransition());

            yield return cr_disableTransition;

            localizedText.key = _newKey;
            SetToastSize();
            SetToastSize();

            if (_showOnChanging)
            {
                cr_enableTransition = MasterScript.instance.StartCoroutine(EnableTransition());
                yield return cr_enableTransition;
            }
        }
    }
}
