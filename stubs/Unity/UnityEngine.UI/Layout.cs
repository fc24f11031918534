// Stand-in for Unity (UnityEngine.UI layout: LayoutGroup, Horizontal/Vertical/GridLayoutGroup, LayoutElement,
// ContentSizeFitter, AspectRatioFitter, LayoutRebuilder): a plain layout pass, run on ForceRebuildLayoutImmediate
// and once a frame from each layout root: widths first, then heights (texts wrap at their width); groups size
// and place their children, fitters size their object to its minimum or preferred size.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>What reports a size of its own to the layout: texts.</summary>
    internal interface ILayoutSize
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    public partial class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;

        /// <summary>Called by the layout before it reads the heights.</summary>
        public virtual void CalculateLayoutInputVertical() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new();
        public TextAnchor childAlignment { get; set; }

        protected RectTransform rectTransform => transform as RectTransform;
        protected float Padding(int axis) => axis == 0 ? padding.left + padding.right : padding.top + padding.bottom;
        protected float Start(int axis) => axis == 0 ? padding.left : padding.top;
        /// <summary>Where the free space goes along an axis: 0 all after the children (left/top), 1 all before.</summary>
        protected float Align(int axis) => (axis == 0 ? (int)childAlignment % 3 : (int)childAlignment / 3) * 0.5f;

        protected List<RectTransform> Children => rectTransform.children.OfType<RectTransform>()
            .Where(c => c.gameObject.activeInHierarchy && LayoutRebuilder.Active<LayoutElement>(c) is not { ignoreLayout: true }).ToList();

        /// <summary>Minimum and preferred size of the group along an axis.</summary>
        internal abstract (float min, float preferred) Sizes(int axis);
        internal abstract void SetChildren(int axis);

        /// <summary>Places a child from the group's top left corner: position and size along one axis.</summary>
        protected static void Place(RectTransform child, int axis, float position, float size)
        {
            if (child.anchorMin != new Vector2(0f, 1f) || child.anchorMax != new Vector2(0f, 1f))
            {
                var keep = child.rect.size;
                child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = keep;
            }
            var s = child.sizeDelta;
            s[axis] = size;
            child.sizeDelta = s;
            var p = child.anchoredPosition;
            p[axis] = axis == 0 ? position + size * child.pivot.x : -(position + size * (1f - child.pivot.y));
            child.anchoredPosition = p;
        }

        /// <summary>
        /// Every frame this rebuilds its layout root, whether or not anything changed. Unity
        /// rebuilds only layouts marked dirty, before the canvas renders.
        /// </summary>
        void LateUpdate() => LayoutRebuilder.RebuildRootOnce(rectTransform);
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;

        protected abstract int MainAxis { get; }
        bool Control(int axis) => axis == 0 ? childControlWidth : childControlHeight;
        bool Expand(int axis) => axis == 0 ? childForceExpandWidth : childForceExpandHeight;

        (float min, float preferred, float flexible) Of(RectTransform child, int axis)
        {
            if (!Control(axis)) return (child.rect.size[axis], child.rect.size[axis], Expand(axis) ? 1f : 0f);
            var flexible = LayoutRebuilder.Flexible(child, axis);
            return (LayoutRebuilder.Size(child, axis, false), LayoutRebuilder.Size(child, axis, true), Expand(axis) ? Math.Max(flexible, 1f) : flexible);
        }

        internal override (float min, float preferred) Sizes(int axis)
        {
            var sizes = Children.Select(c => Of(c, axis)).ToList();
            if (axis != MainAxis)
                return (Padding(axis) + sizes.Select(s => s.min).DefaultIfEmpty().Max(), Padding(axis) + sizes.Select(s => s.preferred).DefaultIfEmpty().Max());
            var gaps = Padding(axis) + spacing * Math.Max(0, sizes.Count - 1);
            return (gaps + sizes.Sum(s => s.min), gaps + sizes.Sum(s => s.preferred));
        }

        internal override void SetChildren(int axis)
        {
            var children = Children;
            var inner = rectTransform.rect.size[axis] - Padding(axis);
            var sizes = children.Select(c => Of(c, axis)).ToList();
            if (axis != MainAxis)
            {
                for (var i = 0; i < children.Count; i++)
                {
                    var (min, preferred, flexible) = sizes[i];
                    var size = !Control(axis) ? preferred : Math.Max(min, flexible > 0f ? inner : Math.Min(inner, preferred));
                    Place(children[i], axis, Start(axis) + (inner - size) * Align(axis), size);
                }
                return;
            }
            float totalMin = sizes.Sum(s => s.min), totalPreferred = sizes.Sum(s => s.preferred), totalFlexible = sizes.Sum(s => s.flexible);
            var free = inner - spacing * Math.Max(0, children.Count - 1);
            var shrink = free < totalPreferred && totalPreferred > totalMin ? Mathf.Clamp01((free - totalMin) / (totalPreferred - totalMin)) : 1f;
            // When the group does not control child size, the free space is dropped, so
            // force-expanded children stay packed together. Unity still gives each child a cell
            // widened by its flexible share and places the child inside that cell by the
            // alignment.
            var extra = Control(axis) && totalFlexible > 0f ? Math.Max(0f, free - totalPreferred) : 0f;
            var used = sizes.Sum(s => Mathf.Lerp(s.min, s.preferred, shrink)) + extra + spacing * Math.Max(0, children.Count - 1);
            var position = Start(axis) + Math.Max(0f, inner - used) * Align(axis);
            for (var i = 0; i < children.Count; i++)
            {
                var (min, preferred, flexible) = sizes[i];
                var size = Mathf.Lerp(min, preferred, shrink) + (totalFlexible > 0f ? extra * flexible / totalFlexible : 0f);
                Place(children[i], axis, position, size);
                position += size + spacing;
            }
        }
    }

    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int MainAxis => 0; }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int MainAxis => 1; }

    public partial class GridLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Only the upper-left start corner and the horizontal start axis exist here. Unity also
        /// has the other three corners and a vertical start axis.
        /// </summary>
        public enum Corner { UpperLeft }
        public enum Axis { Horizontal }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new(100f, 100f);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        /// <summary>Cells fill rows from the upper left: as many columns as constrained (or as the rows need), else as fit the width.</summary>
        int Columns => constraint switch
        {
            Constraint.FixedColumnCount => Math.Max(1, constraintCount),
            Constraint.FixedRowCount => Math.Max(1, (Children.Count + constraintCount - 1) / Math.Max(1, constraintCount)),
            _ => Math.Max(1, (int)Math.Floor((rectTransform.rect.width - Padding(0) + spacing.x + 0.001f) / (cellSize.x + spacing.x))),
        };

        internal override (float min, float preferred) Sizes(int axis)
        {
            var n = Children.Count;
            var count = axis == 1 ? (n + Columns - 1) / Columns : constraint == Constraint.Flexible ? (int)Math.Ceiling(Math.Sqrt(n)) : Columns;
            var size = Padding(axis) + count * cellSize[axis] + Math.Max(0, count - 1) * spacing[axis];
            return (axis == 0 && constraint == Constraint.Flexible ? Padding(0) + cellSize.x : size, size);
        }

        internal override void SetChildren(int axis)
        {
            var children = Children;
            var columns = Columns;
            var lines = axis == 0 ? Math.Min(columns, children.Count) : (children.Count + columns - 1) / columns;
            var used = lines * cellSize[axis] + Math.Max(0, lines - 1) * spacing[axis];
            var start = Start(axis) + (rectTransform.rect.size[axis] - Padding(axis) - used) * Align(axis);
            for (var i = 0; i < children.Count; i++)
                Place(children[i], axis, start + (axis == 0 ? i % columns : i / columns) * (cellSize[axis] + spacing[axis]), cellSize[axis]);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class ContentSizeFitter : UIBehaviour
    {
        /// <summary>
        /// There is no MinSize mode here. Unity's ContentSizeFitter can also fit an object to its
        /// minimum size.
        /// </summary>
        public enum FitMode { Unconstrained, PreferredSize }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        internal void Fit(int axis)
        {
            var mode = axis == 0 ? horizontalFit : verticalFit;
            if (mode != FitMode.Unconstrained && transform is RectTransform rt)
                rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutRebuilder.Size(rt, axis, mode == FitMode.PreferredSize));
        }

        void LateUpdate() => LayoutRebuilder.RebuildRootOnce(transform as RectTransform);
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class AspectRatioFitter : UIBehaviour
    {
        /// <summary>
        /// FitInParent and EnvelopeParent are missing here. Unity offers both, sizing the object to
        /// fit inside or to cover its parent at the ratio.
        /// </summary>
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth }

        float ratio = 1f;
        AspectMode mode;

        public AspectMode aspectMode { get => mode; set { mode = value; Apply(); } }
        public float aspectRatio { get => ratio; set { ratio = value; Apply(); } }

        internal void Apply()
        {
            if (!IsActive() || transform is not RectTransform rt || ratio <= 0f) return;
            if (mode == AspectMode.HeightControlsWidth) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * ratio);
            else if (mode == AspectMode.WidthControlsHeight) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / ratio);
        }

        protected override void OnEnable() { base.OnEnable(); Apply(); }
        protected override void OnRectTransformDimensionsChange() => Apply();
    }

    public static partial class LayoutRebuilder
    {
        static readonly HashSet<RectTransform> rebuilt = new();
        static int rebuiltFrame = -1;

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Arrange(layoutRoot, 0);
            Arrange(layoutRoot, 1);
        }

        /// <summary>Once a frame: rebuilds from the topmost object whose parents are laid out by groups.</summary>
        internal static void RebuildRootOnce(RectTransform rt)
        {
            if (rt == null) return;
            if (rebuiltFrame != Time.frameCount) { rebuilt.Clear(); rebuiltFrame = Time.frameCount; }
            while (rt.parent is RectTransform p && Active<LayoutGroup>(p) != null) rt = p;
            if (rebuilt.Add(rt)) ForceRebuildLayoutImmediate(rt);
        }

        internal static T Active<T>(Component c) where T : Behaviour => c.GetComponents<T>().FirstOrDefault(b => b.enabled);

        static void Arrange(RectTransform rt, int axis)
        {
            if (!rt.gameObject.activeInHierarchy) return;
            Active<ContentSizeFitter>(rt)?.Fit(axis);
            Active<AspectRatioFitter>(rt)?.Apply();
            Active<LayoutGroup>(rt)?.SetChildren(axis);
            foreach (var child in rt.children.ToArray())
                if (child is RectTransform c) Arrange(c, axis);
        }

        /// <summary>An object's minimum or preferred size along an axis: its LayoutElement's, else its group's or text's.</summary>
        internal static float Size(RectTransform rt, int axis, bool preferred)
        {
            float min = 0f, pref = 0f;
            if (Active<LayoutGroup>(rt) is { } group) (min, pref) = group.Sizes(axis);
            else if (rt.GetComponents<ILayoutSize>().FirstOrDefault(t => t is not Behaviour { enabled: false }) is { } text)
                pref = axis == 0 ? text.preferredWidth : text.preferredHeight;
            if (Active<LayoutElement>(rt) is { } e)
            {
                if (axis == 1) e.CalculateLayoutInputVertical();
                var (eMin, ePref) = axis == 0 ? (e.minWidth, e.preferredWidth) : (e.minHeight, e.preferredHeight);
                if (eMin >= 0f) min = eMin;
                if (ePref >= 0f) pref = ePref;
            }
            return preferred ? Math.Max(min, pref) : min;
        }

        /// <summary>
        /// Only a LayoutElement supplies flexible size. A child that is itself a group gets 0
        /// unless it has a LayoutElement. In Unity, a group reports its children's flexible sizes,
        /// summed along its main axis and at least 1 where it force-expands.
        /// </summary>
        internal static float Flexible(RectTransform rt, int axis) =>
            Active<LayoutElement>(rt) is { } e ? Math.Max(0f, axis == 0 ? e.flexibleWidth : e.flexibleHeight) : 0f;
    }
}
