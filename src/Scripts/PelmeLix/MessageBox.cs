/*
 * Builds a text bubble from a MessageBoxData and a UI object with a child named "PelmeLix-Text
 * Box". The text is either localised through a key or set directly, and the background is sized to
 * the measured text. The bubble is either placed at a fixed anchored position or handed to a
 * FollowTarget component. Show and Hide play the scale-in and scale-out animations through
 * MasterScript.instance, because this class is not a MonoBehaviour.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using static UIController;

namespace PelmeLix
{
    public class MessageBox : Parameters
    {
        private Transform tr_textBox;
        private RectTransform rt_textBox;
        private TextMeshProUGUI tmProUGUI_textBox;
        private LocalizedText localizedText;
        private string messageKey;

        public MessageBox(MessageBoxData _messageBoxData, Transform _transform)
        {
            nameKey = _messageBoxData.nameKey;
            transform = _transform;
            messageKey = _messageBoxData.messageKey;
            tr_textBox = transform.Find("PelmeLix-Text Box");
            rt_textBox = tr_textBox.GetComponent<RectTransform>();
            tmProUGUI_textBox = tr_textBox.GetComponent<TextMeshProUGUI>();
            localizedText = tr_textBox.GetComponent<LocalizedText>();

            // With no key the LocalizedText component is removed, so text comes only from
            // SetMessage; ChangeMessageKey then does nothing, because a destroyed component
            // compares equal to null.
            if (messageKey == null)
            {
                MonoBehaviour.DestroyImmediate(localizedText);
            }
            else
            {
                localizedText.key = messageKey;
            }
            SetMessageBoxSize();
            // A follow target takes priority and the fixed position is ignored; otherwise the
            // Vector3 position becomes the anchored position, dropping z.
            if (_messageBoxData.tr_followTarget != null)
            {
                transform.GetComponent<FollowTarget>().enabled = true;
                transform.GetComponent<FollowTarget>().SetFollowTarget(_messageBoxData.tr_followTarget, _messageBoxData.followTargetOffset);
            }
            else
            {
                transform.GetComponent<RectTransform>().anchoredPosition = _messageBoxData.position;
            }

        }

        private void SetMessageBoxSize()
        {
            // The object is made active for the measurement and then put back in its earlier
            // state, so a hidden bubble stays hidden.
            bool enabled = transform.gameObject.activeSelf;
            transform.gameObject.SetActive(true);
            RectTransform rt_mainImage = transform.GetComponent<RectTransform>();
            float preferredWidth = tmProUGUI_textBox.preferredWidth;
            float preferredHeight = tmProUGUI_textBox.preferredHeight;
            Vector2 textBoxSize = new Vector2(preferredWidth, preferredHeight);
            // The background is the text width plus 20 and at least 35 high: text 180 by 20 gives
            // 200 by 35, and text 180 by 50 gives 200 by 50.
            rt_mainImage.sizeDelta = new Vector2(textBoxSize.x + 20f, Mathf.Clamp(textBoxSize.y, 35f, float.MaxValue));
            rt_textBox.sizeDelta = textBoxSize;
            transform.gameObject.SetActive(enabled);
        }

        public void Show()
        {
            MasterScript.instance.StartCoroutine(EnableTransition());
        }

        private IEnumerator EnableTransition()
        {
            transform.gameObject.SetActive(true);

            float scale = 1.1f;
            Utilities.ScaleObject(transform, new Vector3(scale, scale, 1f), 0.1f);

            yield return new WaitForSeconds(0.1f);

            scale = 0.9f;
            Utilities.ScaleObject(transform, new Vector3(scale, scale, 1f), 0.05f);

            yield return new WaitForSeconds(0.05f);

            scale = 1f;
            Utilities.ScaleObject(transform, new Vector3(scale, scale, 1f), 0.05f);

            yield return new WaitForSeconds(0.05f);
        }

        public void Hide()
        {
            MasterScript.instance.StartCoroutine(DisableTransition());
        }

        private IEnumerator DisableTransition()
        {
            Utilities.ScaleObject(transform, new Vector3(0f, 0f, 0f), 0.15f);

            yield return new WaitForSeconds(0.15f);

            transform.gameObject.SetActive(false);
        }

        public override void SetTextSize(float _fontSize)
        {
            
        }

        public override void SetColorGroup(ColorGroups _colorGroup)
        {
           
        }

        public void ChangeMessageKey(string _newKey)
        {
            // Only changes the key; unlike SetMessage, it does not measure the box again.
            if (localizedText != null)
            {
                localizedText.key = _newKey;
            }
        }

        public void SetMessage(string _message)
        {
            // Writes the text straight into the TextMeshPro component and measures again, so the
            // box follows the new message's size.
            tmProUGUI_textBox.text = _message;
            SetMessageBoxSize();
        }

        public class MessageBoxData
        {
            public string tabName;
            public string nameKey;
            public string messageKey;
            public Vector3 position;
            public Vector3 followTargetOffset;
            public Transform tr_followTarget;

            public MessageBoxData(string _tab, string _nameKey, string _messageKey, Vector3 _position, Transform _tr_followTarget, Vector3 _followTargetOffset)
            {
                tabName = _tab;
                nameKey = _nameKey;
                messageKey = _messageKey;
                position = _position;
                followTargetOffset = _followTargetOffset;
                tr_followTarget = _tr_followTarget;
            }
        }
    }
}
