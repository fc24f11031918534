// Stand-in for the Star Dynasties engine: the icons of money and action points, as images and as text elements.
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class GalaxyView
    {
        public static readonly ITextElement MoneyIconElement = new Icon("$", "icon_money", RGBColors.Gold, LazyText.Get("Wealth"), null);
        public static readonly ITextElement APIconElement = new Icon("AP", "icon_ap", RGBColors.White, LazyText.Get("Action points"), null);
        public static IImage MoneyIcon => MoneyIconElement.Image;
        public static IImage APIcon => APIconElement.Image;
    }
}
