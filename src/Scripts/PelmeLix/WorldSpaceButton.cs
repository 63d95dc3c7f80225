using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace PelmeLix
{
    public class WorldSpaceButton : Parameters
    {
        /// <summary>
        /// Represents a collection of data for a world space button.
        /// </summary>
        /// <remarks>Use this class to create instances of <see cref="WorldSpaceButton"/> with predefined
        /// text or image displays.</remarks>
        public class WorldSpaceButtonData
        {
            /// <summary>
            /// The UI tab containing this button.
            /// </summary>
            public string tab;
            public string nameKey;
            public string[] str_displayText;
            public Sprite[] spr_displayImage;

            public Vector3 initialPosition;
            public Vector3 followTargetOffset;
            public Transform tr_followTarget;

            /// <summary>
            /// Initializes a new instance of the <see cref="WorldSpaceButtonData"/> class.
            /// </summary>
            /// <remarks>Use this constructor to create a data instance that defines the display content and
            /// behavior for a world space button in the user interface.</remarks>
            /// <param name="_tab">The UI tab to which the button belongs.</param>
            /// <param name="_nameKey">Localization key used to identify the button; also shown when no display texts or images are given.</param>
            /// <param name="_displayTexts">An array of localization keys for the displayed text, toggled on each press. May be null.</param>
            /// <param name="_displayImage">An array of sprites for the displayed image, toggled on each press. May be null.</param>
            /// <param name="_initialPosition">The initial local position of the button, used when there is no follow target.</param>
            /// <param name="_followTarget">The transform the button follows. May be null.</param>
            /// <param name="_followTargetOffset">The positional offset applied to the follow target's location.</param>
            public WorldSpaceButtonData(string _tab, string _nameKey, string[] _displayTexts, Sprite[] _displayImage, Vector3 _initialPosition, Transform _followTarget, Vector3 _followTargetOffset)
            {
                tab = _tab;
                nameKey = _nameKey;
                str_displayText = _displayTexts;
                spr_displayImage = _displayImage;
                initialPosition = _initialPosition;
                followTargetOffset = _followTargetOffset;
                tr_followTarget = _followTarget;
            }
        }

        public Parameter parameter = new Parameter();

        private string[] str_displayText;
        private Sprite[] spr_displayImage;

        private int currentDisplayIndex;

        private IEnumerator enableCoroutine;
        private IEnumerator disableCoroutine;

        public WorldSpaceButton(WorldSpaceButtonData _worldSpaceButtonData, Transform _transform)
        {
            // Applying script properties   
            nameKey = _worldSpaceButtonData.nameKey;

            transform = _transform;
            transform.name = nameKey;
            transform.gameObject.SetActive(true);

            currentDisplayIndex = 0;

            // Sprites take precedence over texts. With neither, the name key is shown as the text.
            if (_worldSpaceButtonData.spr_displayImage == null)
            {
                if (_worldSpaceButtonData.str_displayText != null)
                {
                    // Only the array in use is stored, so Reset and OnClick later change either
                    // the image or the text, never both.
                    str_displayText = _worldSpaceButtonData.str_displayText;
                    // The text array needs at least one entry, or indexing 0 throws.
                    transform.Find("Text").GetComponent<LocalizedText>().key = _worldSpaceButtonData.str_displayText[currentDisplayIndex];
                }
                else
                    transform.Find("Text").GetComponent<LocalizedText>().key = _worldSpaceButtonData.nameKey;

                transform.Find("Text").gameObject.SetActive(true);
            }
            else
            {
                spr_displayImage = _worldSpaceButtonData.spr_displayImage;
                transform.Find("Image").GetComponent<Image>().sprite = spr_displayImage[currentDisplayIndex];
                transform.Find("Image").gameObject.SetActive(true);
            }

            // With a follow target, FollowTarget places the button and initialPosition is ignored.
            if (_worldSpaceButtonData.tr_followTarget != null)
            {
                transform.GetComponent<FollowTarget>().enabled = true;
                transform.GetComponent<FollowTarget>().SetFollowTarget(_worldSpaceButtonData.tr_followTarget, _worldSpaceButtonData.followTargetOffset);
            }
            else
            {
                transform.localPosition = _worldSpaceButtonData.initialPosition;
            }

            transform.GetComponent<Button>().onClick.AddListener(() => { OnClick(); });

            parameter.key = nameKey;
            parameter.type = ParameterType.WorldSpaceButton;
            parameter.worldSpaceButton = this;
        }

        /// <summary>
        /// Sets new color for the button's outer circle
        /// </summary>
        /// <param name="_colorGroup"></param>
        public override void SetColorGroup(ColorGroups _colorGroup)
        {
            transform.Find("OuterCircle").GetComponent<Image>().color = _colorGroup.worldSpaceUIColor.buttons;
        }

        public override void SetTextSize(float _fontSize)
        {
            // The button stays square, and its side is derived from the font size.
            float _sizeDelta = GetLinearValue(12, 16, 50, 65, _fontSize);
            transform.GetComponent<RectTransform>().sizeDelta = new Vector2(_sizeDelta, _sizeDelta);
        }

        /// <summary>
        /// Returns the display to its first entry without raising a parameter change.
        /// </summary>
        public void Reset()
        {
            currentDisplayIndex = 0;

            if (spr_displayImage != null)
                transform.Find("Image").GetComponent<Image>().sprite = spr_displayImage[currentDisplayIndex];
            else if (str_displayText != null)
                transform.Find("Text").GetComponent<LocalizedText>().key = str_displayText[currentDisplayIndex];
        }

        public void Enable()
        {
            // Stops a running shrink so it cannot hide the button after this enable starts.
            if (disableCoroutine != null)
                MasterScript.instance.StopCoroutine(disableCoroutine);

            enableCoroutine = EnableTransition();
            MasterScript.instance.StartCoroutine(enableCoroutine);
        }

        IEnumerator EnableTransition()
        {
            // A Disable during this half-second wait stops the coroutine, so the button stays
            // hidden.
            yield return new WaitForSeconds(.5f);

            transform.gameObject.SetActive(true);

            // Grows to 1.1, dips to 0.9, then settles at 1, 0.2 s in all. Each wait matches its
            // tween's duration, so the steps run one after another. The start is the current
            // scale, which is 0 after a finished Disable.
            float _scale = 1.1f;
            Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1f), .1f);
            yield return new WaitForSeconds(.1f);

            _scale = .9f;
            Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1f), .05f);
            yield return new WaitForSeconds(.05f);

            _scale = 1f;
            Utilities.ScaleObject(transform, new Vector3(_scale, _scale, 1f), .05f);
            yield return new WaitForSeconds(.05f);

            // Clicks are accepted again only after the pop animation ends.
            transform.GetComponent<Button>().interactable = true;

            // Null marks that no enable transition is running.
            enableCoroutine = null;
        }

        public void Disable()
        {
            if (enableCoroutine != null)
                MasterScript.instance.StopCoroutine(enableCoroutine);

            disableCoroutine = DisableTransition();

            // Input is blocked at once, before the shrink starts.
            transform.GetComponent<Button>().interactable = false;
            MasterScript.instance.StartCoroutine(disableCoroutine);
        }

        IEnumerator DisableTransition()
        {
            Utilities.ScaleObject(transform, new Vector3(0f, 0f, 0f), .15f);
            yield return new WaitForSeconds(.15f);

            transform.gameObject.SetActive(false);
            // Interactable is set back to true while the object is inactive, so the flag is true
            // whenever the object is next activated.
            transform.GetComponent<Button>().interactable = true;

            disableCoroutine = null;
        }
     
        /// <summary>
        /// Trigger when button is pressed
        /// </summary>
        private void OnClick()
        {
            // The index only flips between 0 and 1, so entries past the second are never shown.
            currentDisplayIndex = currentDisplayIndex == 0 ? 1 : 0;

            // A single-entry array keeps showing its one entry, but the index still flips and the
            // change is still raised.
            if (spr_displayImage != null && spr_displayImage.Length > 1)
                transform.Find("Image").GetComponent<Image>().sprite = spr_displayImage[currentDisplayIndex];
            else if (str_displayText != null && str_displayText.Length > 1)
                transform.Find("Text").GetComponent<LocalizedText>().key = str_displayText[currentDisplayIndex];

            ParameterChangedTrigger(parameter);
        }

        public void SetButtonState(bool _wasPressed)
        {
            // Updates the display to match an outside state without raising a parameter change.
            currentDisplayIndex = _wasPressed ? 1 : 0;

            if (spr_displayImage != null && spr_displayImage.Length > 1)
                transform.Find("Image").GetComponent<Image>().sprite = spr_displayImage[currentDisplayIndex];
            else if (str_displayText != null && str_displayText.Length > 1)
                transform.Find("Text").GetComponent<LocalizedText>().key = str_displayText[currentDisplayIndex];
        }

        public void ChangeButtonKey(string _newKey)
        {
            // Does not touch currentDisplayIndex. With display texts, a later click, Reset or
            // SetButtonState replaces this key.
            transform.Find("Text").GetComponent<LocalizedText>().key = _newKey;
        }
    }
}
