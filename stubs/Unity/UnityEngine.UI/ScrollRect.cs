// Stand-in for Unity (UnityEngine.UI.ScrollRect): moves its content within the viewport; the normalized
// positions (0 bottom/left, 1 top/right) are read from and written to the content's place, dragging moves
// the content (kept within the view), and position (or view and content size) changes are reported once a frame (LateUpdate)
// and mirrored on the scrollbars.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Elastic, Clamped }
        public partial class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 reported = new(-1f, -1f), dragStart, contentStart;
        Vector4 reportedSizes;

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

        void LateUpdate()
        {
            var now = new Vector2(Get(0), Get(1));
            // As Unity's, a change of the view's or the content's size is reported too.
            var sizes = content == null ? default : new Vector4(Extent(View, 0).size, Extent(View, 1).size, Extent(content, 0).size, Extent(content, 1).size);
            if (now == reported && sizes == reportedSizes) return;
            (reported, reportedSizes) = (now, sizes);
            horizontalScrollbar?.Set(now.x, false);
            verticalScrollbar?.Set(now.y, false);
            onValueChanged?.Invoke(now);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragStart = eventData.position;
            contentStart = content != null ? content.anchoredPosition : default;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            var delta = eventData.position - dragStart;
            content.anchoredPosition = contentStart + new Vector2(horizontal ? delta.x : 0f, vertical ? delta.y : 0f);
            for (var axis = 0; axis < 2; axis++)
            {
                var p = Get(axis);
                if (p < 0f || p > 1f) Set(axis, Mathf.Clamp01(p));
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
