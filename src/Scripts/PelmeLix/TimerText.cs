/*
 * Each Start method calls Run, which finds or adds the text, sets the mode, resets the elapsed
 * time and shows the first reading. Update then adds frame time and redraws until ShowTime finds
 * the end reached. The overloads taking a font size apply it after Run, because the text is only
 * looked up there.
 */
using UnityEngine;
using TMPro;

namespace PelmeLix
{
    /// <summary>
    /// On UIManager's timer: shows a clock (hh:mm:ss) that runs through the hours over the seconds given, as a
    /// timer counting down from them to zero, or as a stopwatch counting up from zero to them, and then stops.
    /// </summary>
    public class TimerText : MonoBehaviour
    {
        private TextMeshProUGUI txt_time;
        private float totalHours;
        private float durationInSeconds;
        private float elapsedSeconds;
        private bool isCountingDown;
        private bool isRunning;

        public void StartTime(float _timeInHours, float _durationInSeconds)
        {
            Run(_timeInHours, _durationInSeconds, true);
        }

        public void StartTime(float _timeInHours, float _durationInSeconds, float _fontSize)
        {
            Run(_timeInHours, _durationInSeconds, true);
            txt_time.fontSize = _fontSize;
        }

        public void StartStopWatch(float _timeInHours, float _durationInSeconds)
        {
            Run(_timeInHours, _durationInSeconds, false);
        }

        public void StartStopWatch(float _timeInHours, float _durationInSeconds, float _fontSize)
        {
            Run(_timeInHours, _durationInSeconds, false);
            txt_time.fontSize = _fontSize;
        }

        private void Run(float _timeInHours, float _durationInSeconds, bool _isCountingDown)
        {
            // Also searches this object itself, not only its children.
            txt_time = GetComponentInChildren<TextMeshProUGUI>();
            if (txt_time == null)
                txt_time = gameObject.AddComponent<TextMeshProUGUI>();
            totalHours = _timeInHours;
            durationInSeconds = _durationInSeconds;
            isCountingDown = _isCountingDown;
            elapsedSeconds = 0f;
            isRunning = true;
            ShowTime();
        }

        private void Update()
        {
            if (!isRunning)
                return;

            // Scaled time: a time scale of zero pauses the clock.
            elapsedSeconds += Time.deltaTime;
            ShowTime();
        }

        private void ShowTime()
        {
            // A zero or negative duration goes straight to the end: 00:00:00 for a timer, the full
            // hours for a stopwatch.
            float _progress = durationInSeconds > 0 ? Mathf.Clamp01(elapsedSeconds / durationInSeconds) : 1f;
            // The final reading is still written below before Update stops calling.
            if (_progress >= 1f)
                isRunning = false;

            // E.g. a 2-hour timer over 60 s, 15 s in: progress 0.25, 1.5 hours, 5400 s, shown as
            // 01:30:00.
            float _hours = isCountingDown ? totalHours * (1f - _progress) : totalHours * _progress;
            int _seconds = Mathf.RoundToInt(_hours * 3600f);
            // Hours are not wrapped at 24: 30 hours shows as 30:00:00.
            txt_time.text = (_seconds / 3600).ToString("00") + ":" + (_seconds / 60 % 60).ToString("00") + ":" + (_seconds % 60).ToString("00");
        }
    }
}
