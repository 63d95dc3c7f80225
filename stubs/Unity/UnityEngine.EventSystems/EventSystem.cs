// Stand-in for UnityEngine.EventSystems' EventSystem and event data (Unity is not rebuilt here): the current
// selection, the raycasters' hits under a pointer (RaycastAll), and the pointer data that input modules keep.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        GameObject selected;

        /// <summary>The active event system; a scene holds one, so one is made where none exists.</summary>
        public static EventSystem current
        {
            get
            {
                if (current_ != null && current_.isActiveAndEnabled) return current_;
                // Unity's current is the first enabled event system it has registered, or null
                // where none is enabled; this stub instead searches the scene whenever its stored
                // one is not active and enabled.
                current_ = Existing() ?? Object.FindObjectOfType<EventSystem>();
                return current_;
            }
            set => current_ = value;
        }
        internal static EventSystem Existing() =>
            current_ != null && current_.isActiveAndEnabled ? current_ : Engine.FindObjects(typeof(EventSystem), false).Cast<EventSystem>().FirstOrDefault(e => e.enabled);

        public int pixelDragThreshold { get; set; } = 10;
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject => selected;
        public BaseInputModule currentInputModule =>
            gameObject == null ? null : gameObject.components.OfType<BaseInputModule>().FirstOrDefault(m => !m.destroyed && m.isActiveAndEnabled);

        protected override void OnEnable() { if (current_ == null || !current_.isActiveAndEnabled) current_ = this; }
        protected override void OnDisable() { if (current_ == this) current_ = null; }

        // Unity's EventSystem lets its input module process the pointers each frame.
        protected virtual void Update() => currentInputModule?.Process();

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == this.selected) return;
            alreadySelecting = true;
            try
            {
                var old = this.selected;
                if (old != null) foreach (var h in old.GetComponents<IDeselectHandler>()) if (h is Behaviour b && b.isActiveAndEnabled) h.OnDeselect(pointer);
                this.selected = selected;
                if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) if (h is Behaviour b && b.isActiveAndEnabled) h.OnSelect(pointer);
            }
            finally { alreadySelecting = false; }
        }

        /// <summary>Every active raycaster's hits under the pointer, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in Engine.FindObjects(typeof(BaseRaycaster), false).Cast<BaseRaycaster>())
                if (r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
            // Across raycasters this orders only by sortOrderPriority; Unity's comparer first
            // weighs the modules' camera depths, then sortOrderPriority and renderOrderPriority,
            // and compares sortingLayer by the layer's value rather than its id.
            var sorted = raycastResults.OrderByDescending(r => r.module == null ? int.MinValue : r.module.sortOrderPriority)
                .ThenByDescending(r => r.sortingLayer).ThenByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ThenBy(r => r.distance).ThenBy(r => r.index).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(PointerInputModule.kMouseLeftId);
        public bool IsPointerOverGameObject(int pointerId) => currentInputModule != null && currentInputModule.IsPointerOverGameObject(pointerId);
        public override string ToString() => "<b>Selected:</b>" + currentSelectedGameObject;
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() => m_Used = false;
        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        EventSystem System => m_EventSystem != null ? m_EventSystem : EventSystem.current;
        public BaseInputModule currentInputModule => System.currentInputModule;
        public GameObject selectedObject
        {
            get => System.currentSelectedGameObject;
            set => System.SetSelectedGameObject(value, this);
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        GameObject pointerPressObject;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerPress
        {
            get => pointerPressObject;
            set { if (pointerPressObject == value) return; lastPress = pointerPressObject; pointerPressObject = value; }
        }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; } = InputButton.Left;
        public Camera enterEventCamera => pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera;
        public Camera pressEventCamera => pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera;

        public override string ToString() => "<b>Position</b>: " + position + "\n<b>delta</b>: " + delta + "\n<b>pointerEnter</b>: " + pointerEnter + "\n<b>pointerPress</b>: " + pointerPress;
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;
        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid => module != null && gameObject != null;
        public void Clear() => this = default;
        public override string ToString() => isValid ? "Name: " + gameObject + "\nmodule: " + module + "\ndistance: " + distance + "\ndepth: " + depth : "";
    }

    /// <summary>Finds what lies under a pointer; the event system asks each active one.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;
        public override string ToString() => "Name: " + gameObject + "\neventCamera: " + eventCamera;
    }
}
