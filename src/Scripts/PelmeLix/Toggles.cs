/*
 * Wraps a Unity UI Toggle as a parameter of the Parameters base; its first child holds the ring
 * images and its second child the localized label text. The constructor binds the label key,
 * applies the default state, shows the toggle and its parent, and subscribes to value changes. On
 * each change, the code either raises the base's parameter-changed trigger with the shared
 * Parameter record or, when a callback was supplied, runs that callback only when the toggle turns
 * on. Both interactability changes and color-group changes go through SetInteractableColor, so the
 * label's alpha shows whether the toggle can be clicked.
 */
namespace PelmeLix
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using PelmeLix;
    using PelmeLix.UI.Atom;

    public class Toggles : Parameters
    {
        /// <summary>
        /// Filled at the end of the constructor with this toggle's key, its type and a reference
        /// back to it, then passed to ParameterChangedTrigger on each change when no callback is
        /// set.
        /// </summary>
        public Parameter parameter = new Parameter();

        private Toggle toggle;
        private System.Action onValueChange;
        /// <summary>
        /// Holds a tab and a name key together with an on state.
        /// </summary>
        public class ToggleData
        {
            public string tab;
            public string nameKey;
            public bool isOn;
            public ToggleData(string _tab, string _nameKey, bool _isOn)
            {
                tab = _tab;
                nameKey = _nameKey;
                isOn = _isOn;
            }
        }

        public Toggles(Transform _tr_toggle, string _key, bool _defaultValue, System.Action _onValueChange = null)
        {
            nameKey = _key;
            transform = _tr_toggle;
            transform.GetChild(1).GetComponent<LocalizedText>().key = _key;
            toggle = transform.GetComponent<Toggle>();
            // The default is written to the component here and again through the isOn property
            // below; both writes end on toggle.isOn.
            transform.GetComponent<Toggle>().isOn = _defaultValue;
            isOn = _defaultValue;
            transform.gameObject.SetActive(true);
            transform.parent.gameObject.SetActive(true);
            if (MasterScript.instance.simulationType == SimulationType.Guided)
            {
                SetTextSize(13.5f);
            }
            onValueChange = _onValueChange;
            // The listener is added after the default state is applied, so setting the default
            // never reaches OnValueChange.
            transform.GetComponent<Toggle>().onValueChanged.AddListener((bool value)=>OnValueChange(value));

            parameter.key = nameKey;
            parameter.type = ParameterType.Toggles;
            parameter.toggle = this;
        }


        public bool isOn
        {
            get
            {
                return toggle.isOn;
            }
            set
            {
                toggle.isOn = value;
            }
        }

        public bool interactable
        {
            get
            {
                return toggle.interactable;
            }
            set
            {
                SetInteractableColor(value);
                toggle.interactable = value;
            }
        }

        void SetInteractableColor(bool _value)
        {
            var fontColor = transform.Find("Label").GetComponent<TextMeshProUGUI>().color;
            if (!_value)
            {
                fontColor.a = 0.5f;
            }
            else
            {
                fontColor.a = 1;
            }
            // Color is a struct, so the edited copy must be assigned back for the new alpha to
            // take effect.
            transform.Find("Label").GetComponent<TextMeshProUGUI>().color = fontColor;
        }
        void OnValueChange(bool _isOn)
        {
            isOn = _isOn;
            if (onValueChange == null)
            {
                ParameterChangedTrigger(parameter);
            }
            else
            {
                // When a callback is set, turning the toggle off does nothing, and the base
                // trigger is not raised either.
                if (!_isOn) return;
                onValueChange();
            }
        }
        public override void SetTextSize(float _fontSize)
        {
            transform.GetChild(1).GetComponent<TextMeshProUGUI>().fontSize = _fontSize;
            // Both widths are set to the text's preferred width at the new font size, so the
            // layout reserves exactly the width of the label.
            transform.GetChild(1).GetComponent<LayoutElement>().minWidth = transform.GetChild(1).GetComponent<TextMeshProUGUI>().preferredWidth;
            transform.GetChild(1).GetComponent<LayoutElement>().preferredWidth = transform.GetChild(1).GetComponent<TextMeshProUGUI>().preferredWidth;
        }

        public override void SetColorGroup(ColorGroups _colorGroups)
        {
            transform.GetChild(0).GetComponent<Image>().color = _colorGroups.toggleColor.outerRing;
            transform.GetChild(0).GetChild(0).GetComponent<Image>().color = _colorGroups.toggleColor.innerRing;
            transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = _colorGroups.toggleColor.font;
            // Reapplies the 0.5 or 1 alpha to the Label text, because the group's font color was
            // just assigned to child 1.
            SetInteractableColor(interactable);
        }
    }
}
