// Stand-in for the Star Dynasties engine: an engine-side colour (components 0..1) and the named colours the front-end uses.
using System;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public readonly partial struct RGBColor : IEquatable<RGBColor>
    {
        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }
        public float Red => R;
        public float Green => G;
        public float Blue => B;

        public RGBColor(float r, float g, float b, float a = 1f)
        {
            R = Math.Clamp(r, 0f, 1f);
            G = Math.Clamp(g, 0f, 1f);
            B = Math.Clamp(b, 0f, 1f);
            A = Math.Clamp(a, 0f, 1f);
        }

        /// <summary>From byte components 0..255.</summary>
        public RGBColor(int r, int g, int b, int a = 255) : this(r / 255f, g / 255f, b / 255f, a / 255f) { }

        /// <summary>The same colour with another alpha.</summary>
        public RGBColor(RGBColor color, float alpha) : this(color.R, color.G, color.B, alpha) { }

        /// <summary>"RRGGBBAA", as rich text colour tags take it after '#'.</summary>
        public string ToHex() => $"{Byte(R):X2}{Byte(G):X2}{Byte(B):X2}{Byte(A):X2}";

        private static int Byte(float value) => (int)Math.Round(value * 255f);

        public bool Equals(RGBColor other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is RGBColor other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
        public static bool operator ==(RGBColor a, RGBColor b) => a.Equals(b);
        public static bool operator !=(RGBColor a, RGBColor b) => !a.Equals(b);
    }

    public static partial class RGBColors
    {
        public static readonly RGBColor Aqua = new RGBColor(0, 255, 255);
        public static readonly RGBColor Gold = new RGBColor(255, 215, 0);
        public static readonly RGBColor Gray = new RGBColor(128, 128, 128);
        public static readonly RGBColor Green = new RGBColor(0, 128, 0);
        public static readonly RGBColor Purple = new RGBColor(128, 0, 128);
        public static readonly RGBColor SaddleBrown = new RGBColor(139, 69, 19);
        public static readonly RGBColor Teal = new RGBColor(0, 128, 128);
        public static readonly RGBColor Transparent = new RGBColor(0, 0, 0, 0);
        public static readonly RGBColor White = new RGBColor(255, 255, 255);
    }
}
