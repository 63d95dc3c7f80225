/*
 * Wraps a Slider subtree with play and pause buttons and a label that shows the slider value as
 * minutes and seconds. Pointer, drag and button events set public flags and then send the
 * Parameter field, which refers back to this instance, to UIManager through
 * ParameterChangedTrigger, so receivers can read the flags and value. The paths "Slider",
 * "Slider/Play", "Slider/Pause" and "Slider/SliderValue", plus an EventTrigger on the slider, must
 * exist, or the constructor lookups fail.
 */
using System.Xml.Schema;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UIController;

namespace PelmeLix
{
    public class SeekBar : Parameters
    {
        private Slider slider;
        private TextMeshProUGUI displayValue;
        private Button playButton;
        private Button pauseButton;
        public float minValue;
        public float maxValue;

        /// <summary>
        /// Set by each drag event and cleared at drag end.
        /// </summary>
        public bool isDragging;
        public bool isPointerDown;
        /// <summary>
        /// Set by either button and cleared on the next pointer release over the slider, so it
        /// marks a button press since the last release.
        /// </summary>
        public bool playButtonClicked;
        /// <summary>
        /// Follows the last button pressed: true after Play, false after Pause.
        /// </summary>
        public bool isPlaying;

        /// <summary>
        /// Filled at the end of each constructor with the key, type Sliders and this instance, and
        /// passed with every change notification.
        /// </summary>
        public Parameter parameter = new Parameter();

        public SeekBar(Transform _tr_Slider, float _minValue, float _maxValue)
        {
            transform = _tr_Slider;
            playButton = transform.Find("Slider/Play").GetComponent<Button>();
            pauseButton = transform.Find("Slider/Pause").GetComponent<Button>();
            displayValue = transform.Find("Slider/SliderValue").GetComponent<TextMeshProUGUI>();
            slider = transform.Find("Slider").GetComponent<Slider>();
            // Sets the range on the Slider and keeps a copy in the public fields.
            slider.minValue = minValue = _minValue;
            slider.maxValue = maxValue = _maxValue;

            slider.onValueChanged.AddListener((value) => { OnValueChange(value); });

            EventTrigger eventTrigger = slider.GetComponent<EventTrigger>();

            EventTrigger.Entry eventTrigger_PointerDrag = new EventTrigger.Entry();
            eventTrigger_PointerDrag.eventID = EventTriggerType.Drag;
            eventTrigger_PointerDrag.callback.AddListener((eventData) => { OnDrag(); });
            eventTrigger.triggers.Add(eventTrigger_PointerDrag);

            EventTrigger.Entry eventTrigger_EndDrag = new EventTrigger.Entry();
            eventTrigger_EndDrag.eventID = EventTriggerType.EndDrag;
            eventTrigger_EndDrag.callback.AddListener((eventData) => { OnDragEnd(); });
            eventTrigger.triggers.Add(eventTrigger_EndDrag);

            EventTrigger.Entry eventTrigger_PointerDown = new EventTrigger.Entry();
            eventTrigger_PointerDown.eventID = EventTriggerType.PointerDown;
            eventTrigger_PointerDown.callback.AddListener((eventData) => { OnPointerDown(); });
            eventTrigger.triggers.Add(eventTrigger_PointerDown);

            EventTrigger.Entry eventTrigger_PointerUp = new EventTrigger.Entry();
            eventTrigger_PointerUp.eventID = EventTriggerType.PointerUp;
            eventTrigger_PointerUp.callback.AddListener((eventData) => { OnPointerUp(); });
            eventTrigger.triggers.Add(eventTrigger_PointerUp);

            playButton.onClick.AddListener(() => { OnPlayOrPause(true); });
            pauseButton.onClick.AddListener(() => { OnPlayOrPause(false); });

            // Guided simulations use a 13.5 font for the value label.
            if (MasterScript.instance.simulationType == SimulationType.Guided)
            {
                SetTextSize(13.5f);
            }

            // Links the Parameter to this seek bar, so handlers of UpdateTrigger can reach it.
            parameter.key = nameKey;
            parameter.type = ParameterType.Sliders;
            parameter.seekBar = this;
        }

        public SeekBar(Transform _tr_Slider, string _link)
        {
            transform = _tr_Slider;
            playButton = transform.Find("Slider/Play").GetComponent<Button>();
            pauseButton = transform.Find("Slider/Pause").GetComponent<Button>();
            displayValue = transform.Find("Slider/SliderValue").GetComponent<TextMeshProUGUI>();
            slider = transform.Find("Slider").GetComponent<Slider>();
            // This form uses a fixed range of 0 to 10, which the label shows as 0:00 to 0:10.
            slider.minValue = minValue = 0f;
            slider.maxValue = maxValue = 10f;

            slider.onValueChanged.AddListener((value) => { OnValueChange(value); });

            EventTrigger eventTrigger = slider.GetComponent<EventTrigger>();

            EventTrigger.Entry eventTrigger_PointerDrag = new EventTrigger.Entry();
            eventTrigger_PointerDrag.eventID = EventTriggerType.Drag;
            eventTrigger_PointerDrag.callback.AddListener((eventData) => { OnDrag(); });
            eventTrigger.triggers.Add(eventTrigger_PointerDrag);

            EventTrigger.Entry eventTrigger_EndDrag = new EventTrigger.Entry();
            eventTrigger_EndDrag.eventID = EventTriggerType.EndDrag;
            eventTrigger_EndDrag.callback.AddListener((eventData) => { OnDragEnd(); });
            eventTrigger.triggers.Add(eventTrigger_EndDrag);

            EventTrigger.Entry eventTrigger_PointerDown = new EventTrigger.Entry();
            eventTrigger_PointerDown.eventID = EventTriggerType.PointerDown;
            eventTrigger_PointerDown.callback.AddListener((eventData) => { OnPointerDown(); });
            eventTrigger.triggers.Add(eventTrigger_PointerDown);

            EventTrigger.Entry eventTrigger_PointerUp = new EventTrigger.Entry();
            eventTrigger_PointerUp.eventID = EventTriggerType.PointerUp;
            eventTrigger_PointerUp.callback.AddListener((eventData) => { OnPointerUp(); });
            eventTrigger.triggers.Add(eventTrigger_PointerUp);

            playButton.onClick.AddListener(() => { OnPlayOrPause(true); });
            pauseButton.onClick.AddListener(() => { OnPlayOrPause(false); });

            if (MasterScript.instance.simulationType == SimulationType.Guided)
            {
                SetTextSize(13.5f);
            }

            parameter.key = nameKey;
            parameter.type = ParameterType.Sliders;
            parameter.seekBar = this;
        }

        /// <summary>
        /// Reads and writes the Slider directly; setting it raises onValueChanged, which refreshes
        /// the label.
        /// </summary>
        public float value
        {
            get
            {
                return this.slider.value;
            }
            set
            {
                this.slider.value = value;
            }
        }

        public bool interactable
        {
            get
            {
                return this.slider.interactable;
            }
            set
            {
                slider.interactable = value;
            }
        }

        /// <summary>
        /// Finds the label again by path instead of using displayValue; both refer to the same
        /// child.
        /// </summary>
        public override void SetTextSize(float _fontSize)
        {
            transform.Find("Slider/SliderValue").GetComponent<TextMeshProUGUI>().fontSize = _fontSize;
        }

        public override void SetColorGroup(ColorGroups _colorGroups)
        {
            // Each colour of the group goes to a fixed child path, and every one of these paths
            // must exist.
            transform.Find("Slider/Fill Area/Fill").GetComponent<Image>().color = _colorGroups.sliderColor.fill;
            transform.Find("Slider/Handle Slide Area/Handle/Handle").GetComponent<Image>().color = _colorGroups.sliderColor.bgRing;
            transform.Find("Slider/Handle Slide Area/Handle/Handle2").GetComponent<Image>().color = _colorGroups.sliderColor.innerRing;
            transform.Find("Slider/Handle Slide Area/Handle").GetComponent<Image>().color = _colorGroups.sliderColor.outerRing;
            transform.Find("Slider/Background").GetComponent<Image>().color = _colorGroups.sliderColor.background;
            transform.Find("Slider/SliderValue").GetComponent<TextMeshProUGUI>().color = _colorGroups.sliderColor.font;
        }

        private void OnDrag()
        {
            // Runs on every Drag event, so receivers get a notification for each drag update, not
            // only at the start.
            isDragging = true;
            ParameterChangedTrigger(parameter);
        }

        private void OnDragEnd()
        {
            isDragging = false;
            ParameterChangedTrigger(parameter);
        }

        private void OnPointerDown()
        {
            isPointerDown = true;
            ParameterChangedTrigger(parameter);
        }

        private void OnPointerUp()
        {
            isPointerDown = false;
            // Releasing the pointer over the slider also clears the button flag.
            playButtonClicked = false;
            ParameterChangedTrigger(parameter);
        }

        private void OnPlayOrPause(bool _play)
        {
            // Set before the branch, so receivers see a press of either Play or Pause.
            playButtonClicked = true;
            if (_play)
            {
                playButton.gameObject.SetActive(false);
                pauseButton.gameObject.SetActive(true);
                isPlaying = true;
            }
            else
            {
                playButton.gameObject.SetActive(true);
                pauseButton.gameObject.SetActive(false);
                isPlaying = false;
            }

            ParameterChangedTrigger(parameter);
        }

        /// <summary>
        /// Refreshes the label from the current value, for changes that raised no onValueChanged.
        /// </summary>
        public void UpdateDisplayValue()
        {
            displayValue.text = CalculateTime(value);
        }

        private void OnValueChange(float _value)
        {
            float val = Mathf.Round(_value * 10) / 10;
            // The label is built from the raw slider value.
            displayValue.text = CalculateTime(_value);
        }

        private string CalculateTime(float _time)
        {
            // Zero returns "0:00" at once; other values split into whole minutes and truncated
            // seconds, so 125.7 gives "2:05" and 59.9 gives "0:59".
            if (_time == 0f)
            {
                return "0:00";
            }
            else
            {
                int mins = (int)(_time / 60);
                int secs = (int)(_time - (mins * 60));
                return mins.ToString() + ":" + secs.ToString("00");
            }
        }
    }
}
