using UnityEngine;
using TMPro;

namespace PelmeLix
{
    /// <summary>Shows Utilities' on-screen log (Utilities.debugText, newest first) in a text of its own on the UI canvas.</summary>
    public class Log : MonoBehaviour
    {
        public Color32 textColor = new Color32(255, 255, 255, 255);

        private TextMeshProUGUI txt_log;

        private void Awake()
        {
            GameObject _go_text = new GameObject("Log");
            _go_text.transform.SetParent(UIManager.go_UICanvas != null ? UIManager.go_UICanvas.transform : transform, false);
            txt_log = _go_text.AddComponent<TextMeshProUGUI>();
        }

        private void Update()
        {
            txt_log.text = Utilities.debugText;
            txt_log.color = textColor;
        }

        private void OnDestroy()
        {
            if (txt_log != null)
                Destroy(txt_log.gameObject);
        }
    }
}
