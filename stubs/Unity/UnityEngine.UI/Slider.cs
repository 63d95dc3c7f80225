// Stand-in for UnityEngine.UI's Slider, Scrollbar and ScrollRect (Unity is not rebuilt here): a slider keeps
// min, max, whole numbers and a value clamped into them, and fires onValueChanged only when the value changes;
// a scrollbar keeps a value in [0, 1]; a scroll rect keeps its normalized position (read through its scrollbars).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect;
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }

        // Changing a bound or wholeNumbers re-clamps the value (and fires if that changes it), as in Unity.
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); UpdateVisuals(); } }

        public virtual float value { get => wholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        int Axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
        bool Reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        // The fill and handle anchors follow the normalized value along the slider's axis.
        void UpdateVisuals()
        {
            float n = normalizedValue;
            if (m_FillRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                if (Reverse) min[Axis] = 1 - n; else max[Axis] = n;
                m_FillRect.anchorMin = min; m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                min[Axis] = max[Axis] = Reverse ? 1 - n : n;
                m_HandleRect.anchorMin = min; m_HandleRect.anchorMax = max;
            }
        }

        bool MayDrag(PointerEventData e) => IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left;

        // A press or drag sets the value from the pointer's place along the handle's (or fill's) area.
        void UpdateDrag(PointerEventData e, Camera cam)
        {
            var area = (m_HandleRect != null ? m_HandleRect.parentTransform : m_FillRect != null ? m_FillRect.parentTransform : null) as RectTransform;
            if (area == null) return;
            var r = area.rect;
            float size = Axis == 0 ? r.width : r.height;
            // Unlike Unity, a press on the handle records no grab offset, so the value jumps to
            // the pointer's place instead of keeping where the handle was taken.
            if (size <= 0 || !RectTransformUtility.ScreenPointToLocalPointInRectangle(area, e.position, cam, out var local)) return;
            float along = Axis == 0 ? local.x - r.x : local.y - r.y;
            float t = Mathf.Clamp01(along / size);
            normalizedValue = Reverse ? 1 - t : t;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData, eventData.pressEventCamera);
        }
        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData, eventData.pressEventCamera); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    public class Scrollbar : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public Direction direction { get; set; } = Direction.LeftToRight;
        /// <summary>In [0, 1]; with more than one step, rounded to the nearest step.</summary>
        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set => Set(value, true);
        }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        void Set(float input, bool sendCallback)
        {
            float old = value;
            m_Value = Mathf.Clamp01(input);
            if (old == value) return;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        /// <summary>
        /// Empty in this stub, so dragging a scrollbar never changes its value; Unity moves the
        /// value with the pointer along the handle's area.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        /// <summary>
        /// Stands in for the content and viewport, which this stub lacks; Unity computes the
        /// normalized position from the content's bounds within the viewport.
        /// </summary>
        Vector2 position;

        public bool inertia { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // A scene's scroll rect holds its scrollbars: on a scene object a missing one is made as its child.
        public Scrollbar horizontalScrollbar { get => SceneBar(ref m_HorizontalScrollbar, "Scrollbar Horizontal", Scrollbar.Direction.LeftToRight); set => m_HorizontalScrollbar = value; }

        Scrollbar SceneBar(ref Scrollbar bar, string childName, Scrollbar.Direction dir)
        {
            if (bar == null && gameObject != null && gameObject.isSceneObject)
            {
                bar = transform.Find(childName).gameObject.GetComponent<Scrollbar>();
                bar.direction = dir;
                bar.SetValueWithoutNotify(dir == Scrollbar.Direction.LeftToRight ? position.x : position.y);
            }
            return bar;
        }

        // The normalized position is read from the scrollbars when there are any, as Unity keeps them in step.
        public float horizontalNormalizedPosition
        {
            get => m_HorizontalScrollbar != null ? m_HorizontalScrollbar.value : position.x;
            set => SetNormalizedPosition(value, 0);
        }
        public float verticalNormalizedPosition
        {
            get => m_VerticalScrollbar != null ? m_VerticalScrollbar.value : position.y;
            set => SetNormalizedPosition(value, 1);
        }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            var before = normalizedPosition;
            position[axis] = value;
            var bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null) bar.SetValueWithoutNotify(value);
            // Fired at once here; Unity sends onValueChanged from LateUpdate, once the content has
            // actually moved.
            if (normalizedPosition != before) m_OnValueChanged.Invoke(normalizedPosition);
        }

        /// <summary>
        /// Unity resets the velocity only for the left button; here any button resets it.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// Empty in this stub, like OnBeginDrag, OnEndDrag and OnScroll, so neither dragging nor
        /// the scroll wheel moves the position; Unity moves the content by the pointer's delta.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) { }
    }
}
