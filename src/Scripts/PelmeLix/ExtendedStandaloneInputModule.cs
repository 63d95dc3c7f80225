using UnityEngine;
using UnityEngine.EventSystems;

namespace PelmeLix
{
    /// <summary>The event system's standalone input module, which also hands out the data it keeps for a pointer.</summary>
    public class ExtendedStandaloneInputModule : StandaloneInputModule
    {
        private static ExtendedStandaloneInputModule instance;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        /// <summary>The module's data for the pointer (-1: the mouse's left button); a scene without the module gets one on its event system.</summary>
        public static PointerEventData GetPointerEventData(int _pointerId = -1)
        {
            if (instance == null)
            {
                EventSystem _eventSystem = EventSystem.current;
                if (!_eventSystem.TryGetComponent(out instance))
                    instance = _eventSystem.gameObject.AddComponent<ExtendedStandaloneInputModule>();
            }

            PointerEventData _eventData;
            instance.GetPointerData(_pointerId, out _eventData, true);
            return _eventData;
        }
    }
}
