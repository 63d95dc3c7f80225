using UnityEngine;

namespace PelmeLix
{
    /// <summary>The scene's settings controls: the show-labels button turns the simulation's labels on or off.</summary>
    public class UISettings : MonoBehaviour
    {
        /// <summary>
        /// The single bool parameter lets a bool UI event, such as a Toggle's, call this directly.
        /// </summary>
        public void OnShowLabel(bool _show)
        {
            UIManager.TriggerLabel(_show);
        }
    }
}
