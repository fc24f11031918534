// Stand-in for Unity (UnityEngine.UI.ScrollRect): moves its content within the viewport; the normalized
// positions (0 bottom/left, 1 top/right) are read from and written to the content's place, dragging with the
// left button and the mouse wheel (scroll events, scrollSensitivity pixels a notch) move the content (kept within
// the view: the end of Unity's elastic return), and, as in Unity's LateUpdate, a change of the view's or the
// content's bounds or of the content's place is reported once a frame and mirrored on the scrollbars.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Elastic, Clamped }
        public partial class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 dragStart, contentStart, prevPosition;
        Rect prevViewBounds, prevContentBounds;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new();

        public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
        public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }

        RectTransform View => viewport != null ? viewport : transform as RectTransform;

        static (float min, float size) Extent(RectTransform rt, int axis)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (corners[0][axis], corners[2][axis] - corners[0][axis]);
        }

        float Get(int axis)
        {
            if (content == null) return 0f;
            var (cMin, cSize) = Extent(content, axis);
            var (vMin, vSize) = Extent(View, axis);
            var hidden = cSize - vSize;
            return hidden <= 0.001f ? (vMin > cMin + 0.001f ? 1f : 0f) : (vMin - cMin) / hidden;
        }

        void Set(int axis, float value)
        {
            if (content == null) return;
            var (cMin, cSize) = Extent(content, axis);
            var (vMin, vSize) = Extent(View, axis);
            var moved = content.anchoredPosition;
            // As Unity's, a content no larger than the view does not scroll: it sits where its pivot puts it.
            moved[axis] += (cSize <= vSize ? vMin + (vSize - cSize) * content.pivot[axis] : vMin - value * (cSize - vSize)) - cMin;
            content.anchoredPosition = moved;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            horizontalScrollbar?.onValueChanged.AddListener(SetHorizontal);
            verticalScrollbar?.onValueChanged.AddListener(SetVertical);
        }

        protected override void OnDisable()
        {
            horizontalScrollbar?.onValueChanged.RemoveListener(SetHorizontal);
            verticalScrollbar?.onValueChanged.RemoveListener(SetVertical);
            base.OnDisable();
        }

        void SetHorizontal(float value) => horizontalNormalizedPosition = value;
        void SetVertical(float value) => verticalNormalizedPosition = value;

        /// <summary>The content's rectangle in the view's space (Unity's content bounds).</summary>
        Rect ContentBounds
        {
            get
            {
                var corners = new Vector3[4];
                content.GetWorldCorners(corners);
                var (min, max) = (View.InverseTransformPoint(corners[0]), View.InverseTransformPoint(corners[2]));
                return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
            }
        }

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            var (viewBounds, contentBounds) = (View.rect, ContentBounds);
            if (viewBounds == prevViewBounds && contentBounds == prevContentBounds && content.anchoredPosition == prevPosition) return;
            (prevViewBounds, prevContentBounds, prevPosition) = (viewBounds, contentBounds, content.anchoredPosition);
            var now = new Vector2(Get(0), Get(1));
            horizontalScrollbar?.Set(now.x, false);
            verticalScrollbar?.Set(now.y, false);
            onValueChanged?.Invoke(now);
        }

        /// <summary>Moves the content by the offset on the axes that scroll, kept within the view.</summary>
        void MoveContent(Vector2 from, Vector2 offset)
        {
            content.anchoredPosition = from + new Vector2(horizontal ? offset.x : 0f, vertical ? offset.y : 0f);
            for (var axis = 0; axis < 2; axis++)
            {
                var p = Get(axis);
                if (p < 0f || p > 1f) Set(axis, Mathf.Clamp01(p));
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            dragStart = eventData.position;
            contentStart = content != null ? content.anchoredPosition : default;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || content == null) return;
            MoveContent(contentStart, eventData.position - dragStart);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>As Unity's: the wheel turned forward (positive y) brings the content's top into view; a
        /// view that scrolls one way only takes either axis for it.</summary>
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || content == null) return;
            var delta = data.scrollDelta;
            delta.y *= -1f;
            if (vertical && !horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0f;
            }
            if (horizontal && !vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0f;
            }
            MoveContent(content.anchoredPosition, delta * scrollSensitivity);
        }
    }
}
