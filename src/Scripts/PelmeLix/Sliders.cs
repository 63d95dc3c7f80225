/*
 * Builds one labelled UI slider row from a SliderData description and a row transform. It sets the
 * Unity Slider's range, whole-number mode and start value, and keeps a readout beside the slider
 * in step with it. Each change goes through OnValueChange, which rounds to the configured decimal
 * places and swaps the icon when icons are given. It then shows either the number with units or a
 * text key chosen by range band, and reports the row's Parameter through ParameterChangedTrigger.
 * Text size, colours and the interactable state work on child objects found by name under the row.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PelmeLix
{
    public class Sliders : Parameters
    {
        /// <summary>
        /// Description of one slider. A null iconsList or displayTextKeys turns that feature off in
        /// the Sliders constructor, and a null unitKey becomes an empty string there.
        /// </summary>
        public class SliderData
        {
            public string tab;
            public string nameKey;
            public string unitKey;
            public float minValue;
            public float maxValue;
            public float defaultValue;
            public int decimalPlaces;
            public List<Sprite> iconsList;
            public List<string> displayTextKeys;

            public SliderData(string _tab, string _nameKey, string _unitKey, float _minValue, float _maxValue, float _defaultValue, int _decimalPlaces, List<Sprite> _iconsList, List<string> _displayText)
            {
                this.tab = _tab;
                this.nameKey = _nameKey;
                this.unitKey = _unitKey;
                this.minValue = _minValue;
                this.maxValue = _maxValue;
                this.defaultValue = _defaultValue;
                this.decimalPlaces = _decimalPlaces;
                this.iconsList = _iconsList;
                this.displayTextKeys = _displayText;
            }
        }

        public float minValue;
        public float maxValue;

        /// <summary>
        /// Width of the value range covered by each icon. For example, a range of 0 to 10 with 5
        /// icons gives 2.
        /// </summary>
        private float logoChangeRate;
        /// <summary>
        /// Same banding as logoChangeRate, applied to displayTextKeys.
        /// </summary>
        private float displayTextChangeRate;
        private string unitKey;

        private LocalizedText displayValue;
        private Image displayImage;
        private Slider slider;
        private List<Sprite> logoList;
        private List<string> displayTextKeys;
        private int decimalPlace;

        /// <summary>
        /// Passed to ParameterChangedTrigger on every change. Its key, type and slider reference
        /// are filled at the end of the constructor.
        /// </summary>
        public Parameter parameter = new Parameter();

        public Sliders(SliderData _sliderData, Transform _tr_Slider)
        {
            nameKey = _sliderData.nameKey;
            transform = _tr_Slider;

            slider = transform.Find("Slider").GetComponent<Slider>();
            _tr_Slider.Find("SliderInfo").GetComponent<LocalizedText>().key = nameKey;
            displayValue = _tr_Slider.Find("SliderValue").GetComponent<LocalizedText>();
            displayImage = _tr_Slider.Find("Image").GetComponent<Image>();
            unitKey = _sliderData.unitKey == null ? string.Empty : _sliderData.unitKey;
            decimalPlace = _sliderData.decimalPlaces;

            // The range is set before the value, so the default is not clamped to the slider's
            // previous range. A decimalPlaces of 0 makes the slider snap to whole numbers.
            slider.minValue = this.minValue = _sliderData.minValue;
            slider.maxValue = this.maxValue = _sliderData.maxValue;
            slider.wholeNumbers = _sliderData.decimalPlaces == 0 ? true : false;
            slider.value = _sliderData.defaultValue;
            this.value = _sliderData.defaultValue;

            logoList = _sliderData.iconsList;
            displayTextKeys = _sliderData.displayTextKeys;

            transform.gameObject.SetActive(true);
            transform.parent.gameObject.SetActive(true);
            // The row and its parent are both activated. The listener is added after the default
            // value is assigned, so the setup assignments above do not run OnValueChange.
            slider.onValueChanged.AddListener(delegate (float value) { OnValueChange(value); });

            // Banding needs the range set above. The icon is chosen from the default value
            // straight away so the row starts in step.
            if (logoList != null)
            {
                logoChangeRate = (maxValue - minValue) / logoList.Count;
                displayImage.gameObject.SetActive(true);
                SetLogo(value);
            }

            // A key list replaces the numeric readout: the label shows one key per band instead of
            // the value with units.
            if(displayTextKeys != null)
            {
                displayTextChangeRate = (maxValue - minValue) / displayTextKeys.Count;
                SetDisplayText(value);
            }
            else
            {
                displayValue.SetValueWithUnits(value, unitKey);
            }

            // Guided simulations use a fixed font size of 13.5, which also recomputes the layout
            // widths.
            if (MasterScript.instance.simulationType == SimulationType.Guided)
            {
                SetTextSize(13.5f);
            }

            parameter.key = nameKey;
            parameter.type = ParameterType.Sliders;
            parameter.slider = this;
        }

        /// <summary>
        /// The setter updates the CanvasGroup fade first, then the Slider's own interactable flag.
        /// </summary>
        public bool interactable
        {
            get
            {
                return slider.interactable;
            }

            set
            {
                SetInteractableColor(value);
                slider.interactable = value;
            }
        }

        /// <summary>
        /// Backed by the Slider component, so reads reflect its clamping and whole-number snapping.
        /// </summary>
        public float value
        {
            get
            {
                return slider.value;
            }

            set
            {
                slider.value = value;
            }
        }

        /// <summary>
        /// The label's minimum width is fitted to its text first. The value column is then sized
        /// for the widest display key or, for a numeric readout, from the text measured after the
        /// current value is written back, plus 8 units of padding.
        /// </summary>
        public override void SetTextSize(float _fontSize)
        {
            transform.Find("SliderInfo").GetComponent<TextMeshProUGUI>().fontSize = _fontSize;
            transform.Find("SliderValue").GetComponent<TextMeshProUGUI>().fontSize = _fontSize;

            transform.Find("SliderInfo").GetComponent<LayoutElement>().minWidth = transform.Find("SliderInfo").GetComponent<TextMeshProUGUI>().preferredWidth;
            if(displayTextKeys != null)
            {
                SetDisplayTextSize(_fontSize);
            }
            else
            {
                // With 2 decimal places the sample becomes 100.12. It is written, then replaced by
                // the current value before any width is read.
                float maxSampleValue = GetDecimalPlace(100.12346f);

                displayValue.SetValueWithUnits(maxSampleValue, unitKey);

                displayValue.SetValueWithUnits(value, unitKey);
                transform.Find("SliderInfo").GetComponent<LayoutElement>().preferredWidth = transform.Find("SliderInfo").GetComponent<TextMeshProUGUI>().preferredWidth;
                float width = transform.Find("SliderValue").GetComponent<TextMeshProUGUI>().preferredWidth;
                transform.Find("SliderValue").GetComponent<LayoutElement>().minWidth = width + 8;
                transform.Find("SliderValue").GetComponent<LayoutElement>().preferredWidth = width + 8;
            }
        }

        /// <summary>
        /// Puts each display key on the value label in turn and keeps the one with the largest
        /// preferred width. It sizes the layout element to that width plus 8, then restores the
        /// original key so the visible text is unchanged.
        /// </summary>
        public void SetDisplayTextSize(float _fontSize)
        {
            string value = displayValue.key;
            string largestString = string.Empty;
            float maxWidth = 0;
            for (int i = 0; i < displayTextKeys.Count; i++)
            {
                displayValue.key = displayTextKeys[i];
                float newWidth = transform.Find("SliderValue").GetComponent<TextMeshProUGUI>().preferredWidth;
                if (maxWidth < newWidth)
                {
                    maxWidth = newWidth;
                    largestString = displayTextKeys[i];
                }
            }
            displayValue.key = largestString;
            transform.Find("SliderValue").GetComponent<LayoutElement>().minWidth = transform.Find("SliderValue").GetComponent<TextMeshProUGUI>().preferredWidth + 8;
            transform.Find("SliderValue").GetComponent<LayoutElement>().preferredWidth = transform.Find("SliderValue").GetComponent<TextMeshProUGUI>().preferredWidth + 8;
            displayValue.key = value;
        }

        /// <summary>
        /// Ends by reapplying the interactable state so the CanvasGroup alpha matches the current
        /// flag.
        /// </summary>
        public override void SetColorGroup(ColorGroups _colorGroups)
        {
            displayImage.color = _colorGroups.sliderColor.displayImage;
            transform.Find("SliderInfo").GetComponent<TextMeshProUGUI>().color = _colorGroups.sliderColor.font;
            transform.Find("SliderValue").GetComponent<TextMeshProUGUI>().color = _colorGroups.sliderColor.font;
            transform.Find("Slider/Fill Area/Fill").GetComponent<Image>().color = _colorGroups.sliderColor.fill;
            transform.Find("Slider/Handle Slide Area/Handle/Handle").GetComponent<Image>().color = _colorGroups.sliderColor.bgRing;
            transform.Find("Slider/Handle Slide Area/Handle/Handle2").GetComponent<Image>().color = _colorGroups.sliderColor.innerRing;
            transform.Find("Slider/Handle Slide Area/Handle").GetComponent<Image>().color = _colorGroups.sliderColor.outerRing;
            transform.Find("Slider/Background").GetComponent<Image>().color = _colorGroups.sliderColor.background;

            SetInteractableColor(interactable);
        }

        /// <summary>
        /// The icon is picked from the raw value, while the text key and the numeric readout use
        /// the rounded value. The parameter is reported only after the display is updated.
        /// </summary>
        private void OnValueChange(float _value)
        {
            value = _value;
            float finalValue = GetDecimalPlace(_value);
            if (logoList != null)
            {
                SetLogo(_value);
            }

            if(displayTextKeys == null)
            {
                displayValue.SetValueWithUnits(finalValue, unitKey);
            }
            else
            {
                SetDisplayText(finalValue);
            }

            ParameterChangedTrigger(parameter);
        }

        /// <summary>
        /// Builds 10 to the power decimalPlace by repeated multiplication, then rounds to that many
        /// places. For example, with 2 places 3.14159 * 100 = 314.159, which rounds to 314 and
        /// divides back to 3.14. Zero or negative places return the value unchanged.
        /// </summary>
        private float GetDecimalPlace(float _value)
        {
            if (decimalPlace > 0)
            {
                float divisor = 10;
                for (int i = 1; i < decimalPlace; i++)
                {
                    divisor *= 10;
                }
                _value = (Mathf.Round(_value * divisor)) / divisor;
            }
            return _value;
        }

        /// <summary>
        /// The band index is the offset from minValue divided by the band width, scaled by 0.99999
        /// so the maximum value lands in the last band. For a range of 0 to 100 with 4 icons the
        /// width is 25: value 100 gives 3.99996, index 3. A value on a boundary such as 50 gives
        /// 1.99998, index 1.
        /// </summary>
        private void SetLogo(float _value)
        {
            int index = Mathf.FloorToInt(((_value - minValue) / logoChangeRate) * 0.99999f);
            displayImage.sprite = logoList[index];
        }

        /// <summary>
        /// Same banding as SetLogo, applied to the display key list.
        /// </summary>
        private void SetDisplayText(float _value)
        {
            int index = Mathf.FloorToInt(((_value - minValue) / displayTextChangeRate) * 0.99999f);
            displayValue.key = displayTextKeys[index];
        }

        /// <summary>
        /// Non-interactable rows are shown at half alpha, and the CanvasGroup's interactable flag
        /// is switched with them.
        /// </summary>
        private void SetInteractableColor(bool _value)
        {
            transform.GetComponent<CanvasGroup>().interactable = _value;
            if(_value)
            {
                transform.GetComponent<CanvasGroup>().alpha = 1.0f;
            }
            else
            {
                transform.GetComponent<CanvasGroup>().alpha = 0.5f;
            }
        }
    }
}
