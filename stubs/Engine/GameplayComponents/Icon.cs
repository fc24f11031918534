// Stand-in for the Star Dynasties engine: an icon (an image by name, tinted) with its name, its tooltip and
// the entity it is about, as map modes, suggestions and entity states show them.
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.GameplayComponents
{
    internal sealed class IconImage : IImage
    {
        public IconImage(string id, RGBColor color)
        {
            ID = id;
            Color = color;
        }

        public string ID { get; }
        public RGBColor Color { get; }
    }

    internal class Icon : ITextElement
    {
        public Icon(string text, string imageId, RGBColor color, LazyText subText, object contextObject)
        {
            Text = text;
            Image = new IconImage(imageId, color);
            SubText = subText;
            ContextObject = contextObject;
        }

        public string Text { get; }
        public IImage Image { get; }
        public LazyText SubText { get; }
        public object ContextObject { get; }

        public override string ToString() => Text;
    }
}
