/*
 * Counts frames and unscaled seconds each Update; once half a second has passed, it writes their
 * rounded ratio to a child text made in Awake and starts both counts over.
 */
using UnityEngine;
using TMPro;

namespace PelmeLix
{
    /// <summary>Shows the frames per second, counted over each half second, in a text of its own (Utilities.ShowFps).</summary>
    public class Fps : MonoBehaviour
    {
        public Color32 textColor = new Color32(255, 255, 255, 255);

        private const float countTime = 0.5f;
        private TextMeshProUGUI txt_fps;
        private float timeCounted;
        private int framesCounted;

        private void Awake()
        {
            GameObject _go_text = new GameObject("Fps");
            _go_text.transform.SetParent(transform, false);
            txt_fps = _go_text.AddComponent<TextMeshProUGUI>();
            txt_fps.text = "FPS: ";
        }

        private void Update()
        {
            framesCounted++;
            // Unscaled time keeps the reading right while the time scale is slowed or zero.
            timeCounted += Time.unscaledDeltaTime;
            if (timeCounted >= countTime)
            {
                // The window can run slightly past half a second, e.g. 31 frames over 0.51 s gives
                // 60.78, shown as "FPS: 61".
                txt_fps.text = "FPS: " + Mathf.RoundToInt(framesCounted / timeCounted);
                framesCounted = 0;
                timeCounted = 0f;
            }
            // Set every frame, so a change to textColor shows at once.
            txt_fps.color = textColor;
        }

        private void OnDestroy()
        {
            if (txt_fps != null)
                Destroy(txt_fps.gameObject);
        }
    }
}
