// Stand-in for UnityEngine.EventSystems' input modules (Unity is not rebuilt here): a module keeps one
// PointerEventData per pointer id. The UI is not hit-tested here (its layout is not computed): the
// standalone module keeps the mouse pointer's position, delta, scroll and button current, and the player acts
// on controls through their own events.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        EventSystem m_EventSystem;
        protected EventSystem eventSystem
        {
            get
            {
                if (m_EventSystem == null && gameObject != null) m_EventSystem = (EventSystem)gameObject.GetComponentNoAdd(typeof(EventSystem));
                return m_EventSystem;
            }
        }

        public abstract void Process();
        public virtual bool IsPointerOverGameObject(int pointerId) => false;
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        /// <summary>The pointer's data; made (and true returned) when missing and <paramref name="create"/>.</summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }
        protected PointerEventData GetLastPointerEventData(int id)
        {
            GetPointerData(id, out var data, false);
            return data;
        }
        public override bool IsPointerOverGameObject(int pointerId)
        {
            var last = GetLastPointerEventData(pointerId);
            return last != null && last.pointerEnter != null;
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        public override void Process()
        {
            var buttons = new[] { (kMouseLeftId, PointerEventData.InputButton.Left), (kMouseRightId, PointerEventData.InputButton.Right), (kMouseMiddleId, PointerEventData.InputButton.Middle) };
            Vector2 pos = Input.mousePosition;
            foreach (var (id, button) in buttons)
            {
                bool made = GetPointerData(id, out var data, true);
                data.Reset();
                data.button = button;
                data.delta = made ? Vector2.zero : pos - data.position;
                data.position = pos;
                data.scrollDelta = Input.mouseScrollDelta;
                int b = (int)button;
                if (Input.GetMouseButtonDown(b)) { data.pressPosition = pos; data.eligibleForClick = true; data.clickTime = Time.unscaledTime; }
                if (Input.GetMouseButtonUp(b)) data.eligibleForClick = false;
                float threshold = eventSystem == null ? 10 : eventSystem.pixelDragThreshold;
                if (!Input.GetMouseButton(b)) data.dragging = false;
                else if (!data.dragging && (pos - data.pressPosition).sqrMagnitude >= threshold * threshold) data.dragging = true;
            }
        }
    }
}
