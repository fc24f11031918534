// Stand-in for the Star Dynasties engine: maths helpers the front-end uses for fading and picking.
using System;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public static partial class ExtraMath
    {
        /// <summary>Maps the value from [fromMin, fromMax] onto [toMin, toMax], clamped to that range.</summary>
        public static float LinearMapClamp(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            if (fromMax == fromMin) return value < fromMin ? toMin : toMax;
            float t = Math.Clamp((value - fromMin) / (fromMax - fromMin), 0f, 1f);
            return toMin + (toMax - toMin) * t;
        }

        /// <summary>The remainder of value / modulus, in [0, modulus) even for negative values.</summary>
        public static int Mod(int value, int modulus) => ((value % modulus) + modulus) % modulus;
    }
}
