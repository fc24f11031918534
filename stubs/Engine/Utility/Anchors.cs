// Stand-in for the Star Dynasties engine: anchor presets for placing a rectangle in its parent.
namespace Telmetra.StarDynasties.Engine.Utility
{
    public enum HorizontalAnchor { Left, Center, Right, Stretch }

    public enum VerticalAnchor { Top, Middle, Bottom, Stretch }
}
