// Stand-in for Unity (UnityEngine.Rect): a rectangle by position and size, y up.
using System;

namespace UnityEngine
{
    public partial struct Rect : IEquatable<Rect>
    {
        float xPos, yPos, w, h;

        public Rect(float x, float y, float width, float height) { xPos = x; yPos = y; w = width; h = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public static Rect zero => new(0f, 0f, 0f, 0f);
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new(xmin, ymin, xmax - xmin, ymax - ymin);

        public float x { get => xPos; set => xPos = value; }
        public float y { get => yPos; set => yPos = value; }
        public float width { get => w; set => w = value; }
        public float height { get => h; set => h = value; }
        public Vector2 position { get => new(xPos, yPos); set { xPos = value.x; yPos = value.y; } }
        public Vector2 size { get => new(w, h); set { w = value.x; h = value.y; } }
        public Vector2 center { get => new(xPos + w / 2f, yPos + h / 2f); set { xPos = value.x - w / 2f; yPos = value.y - h / 2f; } }
        public Vector2 min { get => new(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
        public float xMin { get => xPos; set { var m = xMax; xPos = value; w = m - xPos; } }
        public float yMin { get => yPos; set { var m = yMax; yPos = value; h = m - yPos; } }
        public float xMax { get => xPos + w; set => w = value - xPos; }
        public float yMax { get => yPos + h; set => h = value - yPos; }

        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Contains(Vector3 p) => Contains((Vector2)p);
        public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;

        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
        /// <summary>
        /// Compares each field with ==, so a rectangle holding a NaN is not Equal to itself here,
        /// unlike Unity, whose Equals compares with float.Equals and so finds NaN equal to NaN.
        /// </summary>
        public bool Equals(Rect o) => xPos == o.xPos && yPos == o.yPos && w == o.w && h == o.h;
        public override bool Equals(object obj) => obj is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(xPos, yPos, w, h);
        public override string ToString() => $"(x:{xPos:F2}, y:{yPos:F2}, width:{w:F2}, height:{h:F2})";
    }
}
