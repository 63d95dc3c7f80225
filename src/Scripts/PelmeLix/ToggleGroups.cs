/*
 * Treats a UI transform holding a set of toggles as one parameter whose value is the index of the
 * toggle that is on. The constructor shows and keys the optional group label and links this object
 * into its Parameter. Setting selected pushes an index down to the toggles through SetValue, while
 * OnValueChange reads the toggles back and raises ParameterChangedTrigger only when the index
 * differs from the stored one. The interactable setter drives the CanvasGroup's input and opacity.
 * Indices follow the dictionary's enumeration order.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PelmeLix
{
    public class ToggleGroups : Parameters
    {
        /// <summary>
        /// Label on child 0, assigned only when the group name is non-empty, so it stays null
        /// otherwise.
        /// </summary>
        private LocalizedText txt_groupName;

        public Dictionary<string, Toggles> toggles;

        private bool isInteractable;

        /// <summary>
        /// Backing field for selected; OnValueChange writes it directly so the toggles are not
        /// rewritten.
        /// </summary>
        private int currentlySelected;

        public Parameter parameter = new Parameter();

        /// <summary>
        /// Used to store the data for each toggle group. <br/>
        /// <br/>
        /// Values can be null, for example:<br/>
        /// <br/>
        /// <paramref name="tab"/> = [tab] / null<br/>
        /// <paramref name="nameKey"/> = [group name] / null<br/>
        /// <paramref name="toggleKeys"/> = [toggle name](clone amount) / null<br/>
        /// </summary>
        public struct ToggleGroupData
        {
            public string tab;
            public string nameKey;
            public List<string> toggleKeys;

            public ToggleGroupData(string _tab, string _nameKey, List<string> _toggleKeys)
            {
                tab = _tab;
                nameKey = _nameKey;
                toggleKeys = _toggleKeys;
            }
        }

        public ToggleGroups(Transform _tr_toggleGroup, string _groupName)
        {
            transform = _tr_toggleGroup;

            toggles = new Dictionary<string, Toggles>();

            // A null or empty name leaves child 0 hidden, and SetTextSize later returns early for
            // such groups.
            if (_groupName != string.Empty && _groupName != null)
            {
                txt_groupName = _tr_toggleGroup.GetChild(0).GetComponent<LocalizedText>();
                txt_groupName.key = _groupName;
                _tr_toggleGroup.GetChild(0).gameObject.SetActive(true);

                if (MasterScript.instance.simulationType == SimulationType.Guided)
                    SetTextSize(13.5f);
            }

            nameKey = _groupName;
            // Goes through the setter so the CanvasGroup starts accepting input at full opacity.
            interactable = true;

            parameter.key = nameKey;
            parameter.type = ParameterType.ToggleGroups;
            parameter.toggleGroup = this;
        }

        public bool interactable
        {
            get { return isInteractable; }
            set
            {
                SetInteractableColor(value);
                isInteractable = value;
            }
        }

        public int selected
        {
            get { return currentlySelected; }
            set
            {
                SetValue(value);
                currentlySelected = value;
            }
        }

        public override void SetTextSize(float _fontSize)
        {

            if (nameKey == string.Empty || nameKey == null)
                return;

            transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = _fontSize;
            // After the font size changes, min and preferred width are both set to the text's
            // preferred width so the layout fits the label.
            transform.GetChild(0).GetComponent<LayoutElement>().minWidth = transform.GetChild(0).GetComponent<TextMeshProUGUI>().preferredWidth;
            transform.GetChild(0).GetComponent<LayoutElement>().preferredWidth = transform.GetChild(0).GetComponent<TextMeshProUGUI>().preferredWidth;
        }

        /// <summary>
        /// Side MENU Only
        /// </summary>
        public override void SetColorGroup(ColorGroups _colorGroup)
        {
            transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = _colorGroup.toggleColor.font;
            SetInteractableColor(interactable);
        }

        private void SetInteractableColor(bool _value)
        {
            transform.GetComponent<CanvasGroup>().interactable = _value;

            // Disabled groups are dimmed to 0.5 alpha rather than hidden.
            if (_value)
                transform.GetComponent<CanvasGroup>().alpha = 1f;
            else
                transform.GetComponent<CanvasGroup>().alpha = 0.5f;
        }

        /// <summary>
        /// Trigger if toggle Value is changed
        /// </summary>
        public void OnValueChange()
        {
            // Counting stops at the first toggle that is on; if none is on, the index ends equal
            // to toggles.Count, e.g. 3 for three toggles.
            int _selectedIndex = 0;
            foreach (KeyValuePair<string, Toggles> t in toggles)
            {
                if (t.Value.isOn)
                {
                    break;
                }
                _selectedIndex++;
            }

            // An unchanged index returns early so listeners are not notified twice for the same
            // selection.
            if (selected == _selectedIndex)
                return;

            // Written to the field, not the property, because the property would call SetValue and
            // reset every toggle.
            currentlySelected = _selectedIndex;

            ParameterChangedTrigger(parameter);
        }

        /// <summary>
        /// Set the state of all toggles (will Trigger value change)
        /// </summary>
        /// <param name="_index"></param>
        private void SetValue(int _index)
        {

            int _currentIndex = 0;

            // Clearing all first leaves at most one toggle on; an index outside 0 to Count-1
            // leaves them all off.
            foreach (KeyValuePair<string, Toggles> _t in toggles)
            {
                _t.Value.isOn = false;
            }

            foreach (KeyValuePair<string, Toggles> _t in toggles)
            {
                if (_currentIndex == _index)
                {
                    _t.Value.isOn = true;
                    break;
                }
                _currentIndex++;
            }
        }
    }
}
