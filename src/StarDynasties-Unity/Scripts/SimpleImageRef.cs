using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

/// <summary>An image named by its resource ID, tinted with a colour.</summary>
internal class SimpleImageRef : IImage
{
    public SimpleImageRef(string id, RGBColor color)
    {
        ID = id;
        Color = color;
    }

    public string ID { get; }
    public RGBColor Color { get; }
}
