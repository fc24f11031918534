// Stand-in for the Star Dynasties engine: the hair and eye colours a portrait can have.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Appearance
{
    public static partial class HairColorSet
    {
        public static readonly IList<RGBColor> ColorList = new List<RGBColor>
        {
            new RGBColor(20, 15, 10), new RGBColor(70, 45, 25), new RGBColor(120, 80, 40), new RGBColor(190, 140, 70),
            new RGBColor(230, 200, 130), new RGBColor(150, 50, 20), new RGBColor(160, 160, 160), new RGBColor(235, 235, 235),
        }.AsReadOnly();
    }

    public static partial class EyeColorSet
    {
        public static readonly IList<RGBColor> ColorList = new List<RGBColor>
        {
            new RGBColor(60, 35, 20), new RGBColor(110, 70, 30), new RGBColor(60, 110, 50), new RGBColor(60, 100, 170),
            new RGBColor(120, 150, 170), new RGBColor(130, 120, 60),
        }.AsReadOnly();
    }
}
