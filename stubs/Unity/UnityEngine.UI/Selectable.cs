// Stand-in for Unity (UnityEngine.UI.Selectable, ColorBlock, Toggle, Slider, Scrollbar): controls that take
// pointer input when interactable (and not under a non-interactable CanvasGroup) and report value changes.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public partial struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
    }

    public partial class Selectable : UIBehaviour, IPointerDownHandler
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        /// <summary>
        /// The colors are only stored here, and nothing tints targetGraphic. Unity's default
        /// color-tint transition applies them to targetGraphic as the state changes.
        /// </summary>
        public ColorBlock colors { get; set; } = new()
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f,
        };

        protected bool IsInteractable() => interactable && !AnyGroup(this, g => !g.interactable);

        /// <summary>Whether an enabled CanvasGroup on the object or a parent matches.</summary>
        internal static bool AnyGroup(Component c, Func<CanvasGroup, bool> match)
        {
            // ignoreParentGroups is never read, so groups above one that sets it still count.
            // Unity stops the upward walk at such a group.
            for (var t = c.transform; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && match(g))) return true;
            return false;
        }

        protected bool Usable(PointerEventData eventData) => IsActive() && IsInteractable() && (eventData == null || eventData.button == PointerEventData.InputButton.Left);

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (Usable(eventData) && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }


        /// <summary>The pointer's place along an axis of this object's rectangle, 0 to 1.</summary>
        protected float Along(PointerEventData eventData, int axis)
        {
            var corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            var length = corners[2][axis] - corners[0][axis];
            return length <= 0f ? 0.5f : Mathf.Clamp01((eventData.position[axis] - corners[0][axis]) / length);
        }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        public partial class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public Graphic graphic { get; set; }
        public ToggleEvent onValueChanged { get; set; } = new();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                ShowState();
                onValueChanged?.Invoke(on);
            }
        }

        /// <summary>
        /// The state is shown by enabling or disabling the graphic. Unity keeps the graphic enabled
        /// and fades its alpha instead.
        /// </summary>
        void ShowState() { if (graphic != null) graphic.enabled = on; }

        protected override void OnEnable() { base.OnEnable(); ShowState(); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Usable(eventData)) isOn = !isOn;
        }
    }

    public partial class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public partial class SliderEvent : UnityEvent<float> { }

        float current, min, max = 1f;
        bool whole;

        public SliderEvent onValueChanged { get; set; } = new();
        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, Math.Min(min, max), Math.Max(min, max));
            if (whole) v = Mathf.Round(v);
            if (current == v) return;
            current = v;
            onValueChanged?.Invoke(v);
        }

        /// <summary>Left to right: the pointer's place along the slider sets the value.</summary>
        void FollowPointer(PointerEventData eventData) => value = Mathf.Lerp(min, max, Along(eventData, 0));

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (Usable(eventData)) FollowPointer(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) { if (Usable(eventData)) FollowPointer(eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }

    public partial class Scrollbar : Selectable, IDragHandler
    {
        public partial class ScrollEvent : UnityEvent<float> { }

        float current;

        public ScrollEvent onValueChanged { get; set; } = new();
        public float value { get => current; set => Set(value, true); }

        internal void Set(float v, bool notify)
        {
            v = Mathf.Clamp01(v);
            if (current == v) return;
            current = v;
            if (notify) onValueChanged?.Invoke(v);
        }

        /// <summary>
        /// The pointer is always read bottom to top over the whole bar. Unity's Scrollbar follows
        /// its direction setting, which is left to right by default, and drags the handle from
        /// where it was grabbed.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { if (Usable(eventData)) value = Along(eventData, 1); }
    }
}
