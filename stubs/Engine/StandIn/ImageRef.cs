// Stand-in for the Star Dynasties engine: an icon by resource name and tint, and a feeling's cause shown by one.
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal sealed class ImageRef : IImage, IFeelingModifier
    {
        public ImageRef(string id, RGBColor color)
        {
            ID = id;
            Color = color;
        }

        public string ID { get; }

        public RGBColor Color { get; }

        IImage IFeelingModifier.Image => this;
    }
}
