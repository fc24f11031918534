// Stand-in for the Star Dynasties engine: a house's flag, its colour and emblem.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine
{
    public partial class HouseFlag
    {
        /// <summary>The image names of the emblems a flag can show.</summary>
        public static readonly IList<string> EmblemIDList = Enumerable.Range(1, 24).Select(i => "emblem_" + i.ToString("00")).ToList().AsReadOnly();

        /// <summary>The colours of the houses the galaxy starts with.</summary>
        internal static readonly RGBColor[] Palette =
        {
            new RGBColor(200, 40, 40), new RGBColor(40, 120, 200), new RGBColor(40, 170, 70), new RGBColor(220, 180, 30),
            new RGBColor(150, 60, 190), new RGBColor(230, 120, 30), new RGBColor(30, 180, 180), new RGBColor(200, 60, 140),
            new RGBColor(120, 160, 40), new RGBColor(90, 90, 210), new RGBColor(170, 110, 60), new RGBColor(220, 220, 220),
        };

        public HouseFlag(RGBColor primaryColor, int emblemIndex)
        {
            PrimaryColor = primaryColor;
            EmblemIndex = System.Math.Max(0, System.Math.Min(EmblemIDList.Count - 1, emblemIndex));
        }

        public RGBColor PrimaryColor { get; }

        internal int EmblemIndex { get; }

        public string EmblemID => EmblemIDList[EmblemIndex];
    }
}
