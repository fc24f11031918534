// Stand-in for the Star Dynasties engine: an intensity (-1 to 1) as the whole points the interface shows (-100 to 100).
using System;

namespace Telmetra.StarDynasties.Engine.Simulation.Emotion
{
    public static class IntensityExtensions
    {
        public static int IntensityToInt(this float intensity) => (int)Math.Round(intensity * 100f);
    }
}
