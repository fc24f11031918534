// Stand-in for the Vectrosity asset-store package (Vectrosity.VectorLine): a line is a list of points (2D or 3D)
// with a width, colours, a texture and an end cap, held by an object with a RectTransform. Nothing is rendered:
// Draw puts the object on its canvas (the shared vector canvas unless SetCanvas chose another), Draw3D puts it in the world.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    /// <summary>
    /// Holds only two line types, with Discrete first, so the numeric values differ from
    /// Vectrosity's, where Continuous is 0 and a third type follows Discrete.
    /// </summary>
    public enum LineType { Discrete, Continuous }

    /// <summary>
    /// Holds two joins with None first, so None is 0 here, unlike Vectrosity, whose first join is
    /// Fill.
    /// </summary>
    public enum Joins { None, Weld }

    public enum EndCap { Both, Mirror }

    public partial class VectorLine
    {
        static Canvas vectorCanvas;
        static readonly Dictionary<string, (EndCap type, float offset, Texture2D[] textures)> endCaps = new();

        readonly GameObject gameObject;
        Canvas lineCanvas;
        string cap;
        Color32 lineColor = new(255, 255, 255, 255);
        readonly List<Color32> segmentColors = new();

        public List<Vector2> points2 { get; }
        public List<Vector3> points3 { get; }
        public float lineWidth { get; set; }
        public Texture texture { get; set; }
        public float textureScale { get; set; }
        public LineType lineType { get; set; } = LineType.Discrete;
        public Joins joins { get; set; }
        public bool smoothColor { get; set; }
        public RectTransform rectTransform => (RectTransform)gameObject.transform;

        public VectorLine(string name, List<Vector2> points, float width) : this(name, width, null) => points2 = points;
        public VectorLine(string name, List<Vector3> points, float width) : this(name, width, null) => points3 = points;
        public VectorLine(string name, List<Vector3> points, Texture texture, float width) : this(name, width, texture) => points3 = points;

        VectorLine(string name, float width, Texture texture)
        {
            gameObject = new GameObject(name, typeof(RectTransform));
            lineWidth = width;
            this.texture = texture;
        }

        // The shared canvas that 2D lines are drawn on.
        public static Canvas canvas
        {
            get
            {
                if (vectorCanvas == null) vectorCanvas = new GameObject("VectorCanvas").AddComponent<Canvas>();
                return vectorCanvas;
            }
        }

        public Color32 color
        {
            get => segmentColors.Count > 0 ? segmentColors[0] : lineColor;
            set
            {
                lineColor = value;
                segmentColors.Clear();
            }
        }

        public bool active
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }

        public string endCap
        {
            get => cap;
            set
            {
                if (value != null && !endCaps.ContainsKey(value)) Debug.LogError("VectorLine: no end cap named " + value);
                else cap = value;
            }
        }

        int SegmentCount
        {
            get
            {
                int count = points2?.Count ?? points3.Count;
                return lineType == LineType.Discrete ? count / 2 : System.Math.Max(0, count - 1);
            }
        }

        public static void SetEndCap(string name, EndCap capType, params Texture2D[] textures) => SetEndCap(name, capType, 0f, textures);
        public static void SetEndCap(string name, EndCap capType, float offset, params Texture2D[] textures) => endCaps[name] = (capType, offset, textures);

        // One colour per segment.
        public void SetColors(List<Color32> colors)
        {
            if (colors.Count != SegmentCount)
            {
                Debug.LogError($"VectorLine.SetColors: {colors.Count} colours for {SegmentCount} segments of {gameObject.name}");
                return;
            }
            segmentColors.Clear();
            segmentColors.AddRange(colors);
        }

        public void SetCanvas(Canvas canvas)
        {
            lineCanvas = canvas;
            rectTransform.SetParent(canvas.transform, false);
        }

        // Replaces the points by the outline of the rectangle.
        public void MakeRect(Rect rect)
        {
            Vector2 a = new(rect.xMin, rect.yMin), b = new(rect.xMax, rect.yMin), c = new(rect.xMax, rect.yMax), d = new(rect.xMin, rect.yMax);
            var corners = lineType == LineType.Discrete ? new[] { a, b, b, c, c, d, d, a } : new[] { a, b, c, d, a };
            // Clears and refills the list, so it ends with 8 points for a discrete line or 5 for a
            // continuous one. Vectrosity instead writes into the existing points and logs an error
            // when there are too few.
            if (points2 != null)
            {
                points2.Clear();
                points2.AddRange(corners);
            }
            else
            {
                points3.Clear();
                foreach (var p in corners) points3.Add(p);
            }
        }

        public void Draw()
        {
            var target = (lineCanvas != null ? lineCanvas : canvas).transform;
            if (rectTransform.parent != target) rectTransform.SetParent(target, false);
        }

        public void Draw3D()
        {
            if (rectTransform.parent != null && rectTransform.parent.GetComponent<Canvas>() != null) rectTransform.SetParent(null, true);
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            Object.Destroy(line.gameObject);
            line = null;
        }

        public static void Destroy(List<VectorLine> lines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                Destroy(ref line);
            }
        }
    }
}
