// Stand-in for Unity (UnityEngine.RectTransform): a Transform with a rectangle placed by anchors, pivot,
// size delta and anchored position in the parent's rectangle; tells the components when its size changes.
using System;

namespace UnityEngine
{
    public sealed partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 min = new(0.5f, 0.5f), max = new(0.5f, 0.5f), piv = new(0.5f, 0.5f), size = new(100f, 100f), anchored;

        public Vector2 anchorMin { get => min; set => Change(() => min = value); }
        public Vector2 anchorMax { get => max; set => Change(() => max = value); }
        public Vector2 pivot { get => piv; set => Change(() => piv = value); }
        public Vector2 sizeDelta { get => size; set => Change(() => size = value); }
        public Vector2 anchoredPosition { get => anchored; set => anchored = value; }

        Rect ParentRect => parentT is RectTransform p ? p.rect : default;

        public Rect rect
        {
            get
            {
                var s = Vector2.Scale(ParentRect.size, max - min) + size;
                return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
            }
        }

        Vector2 AnchorPoint
        {
            get
            {
                var p = ParentRect;
                return p.min + Vector2.Scale(p.size, new Vector2(min.x + (max.x - min.x) * piv.x, min.y + (max.y - min.y) * piv.y));
            }
        }

        internal override Vector3 localPosition
        {
            get { var a = AnchorPoint + anchored; return new Vector3(a.x, a.y, localPos.z); }
            set { anchored = (Vector2)value - AnchorPoint; localPos.z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => anchored - Vector2.Scale(size, piv);
            set
            {
                var d = value - offsetMin;
                Change(() => { size -= d; anchored += Vector2.Scale(d, Vector2.one - piv); });
            }
        }

        public Vector2 offsetMax
        {
            get => anchored + Vector2.Scale(size, Vector2.one - piv);
            set
            {
                var d = value - offsetMax;
                Change(() => { size += d; anchored += Vector2.Scale(d, piv); });
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            var i = (int)axis;
            var s = size;
            s[i] = value - ParentRect.size[i] * (max[i] - min[i]);
            sizeDelta = s;
        }

        /// <summary>The corners in world space: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // A null array, or one with fewer than four elements, throws here, unlike Unity, which
            // logs an error and returns without writing any corner.
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) (min, max, piv, size, anchored) = (r.min, r.max, r.piv, r.size, r.anchored);
        }

        void Change(Action set)
        {
            var before = rect.size;
            set();
            if (rect.size != before) DimensionsChanged();
        }

        /// <summary>Sends OnRectTransformDimensionsChange here and to the children stretched with this rectangle.</summary>
        internal void DimensionsChanged()
        {
            if (owner == null || !owner.activeInHierarchy) return;
            Lifecycle.Send(owner, "OnRectTransformDimensionsChange");
            foreach (var child in children.ToArray())
                if (child is RectTransform rt && rt.min != rt.max) rt.DimensionsChanged();
        }
    }
}
