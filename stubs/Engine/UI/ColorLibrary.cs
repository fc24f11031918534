// Stand-in for the Star Dynasties engine: the interface's palette (text, values, panels, ranks).
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.UI
{
    public static partial class ColorLibrary
    {
        public static readonly RGBColor Background = new RGBColor(12, 16, 24, 235);
        public static readonly RGBColor Cyan = new RGBColor(64, 224, 255);
        public static readonly RGBColor Disabled = new RGBColor(96, 96, 96);
        public static readonly RGBColor Header = new RGBColor(28, 40, 58);
        public static readonly RGBColor Negative = new RGBColor(230, 80, 70);
        public static readonly RGBColor NeutralValue = new RGBColor(240, 210, 120);
        public static readonly RGBColor Positive = new RGBColor(110, 210, 90);
        public static readonly RGBColor Purple = new RGBColor(170, 100, 220);
        public static readonly RGBColor RankArchon = new RGBColor(255, 200, 60);
        public static readonly RGBColor RankLeader = new RGBColor(200, 200, 220);
        public static readonly RGBColor RankNoble = new RGBColor(120, 170, 230);
        public static readonly RGBColor RankRuler = new RGBColor(230, 120, 60);
        public static readonly RGBColor Red = new RGBColor(220, 40, 40);
        public static readonly RGBColor Red3 = new RGBColor(170, 30, 40);
        public static readonly RGBColor Seperator = new RGBColor(70, 90, 120);
        public static readonly RGBColor TextBox = new RGBColor(20, 28, 40, 220);
        public static readonly RGBColor TextDarker = new RGBColor(150, 150, 160);
        public static readonly RGBColor TextHighlighted = new RGBColor(255, 255, 255);
        public static readonly RGBColor TextNormal = new RGBColor(210, 214, 220);
        public static readonly RGBColor TextTooltipped = new RGBColor(120, 200, 255);
        public static readonly RGBColor UIHighlighted = new RGBColor(90, 150, 220);
        public static readonly RGBColor UIHighlightedDarker = new RGBColor(50, 90, 140);
        public static readonly RGBColor Yellow = new RGBColor(250, 220, 50);
        public static readonly RGBColor Yellow2 = new RGBColor(210, 180, 40);
    }
}
