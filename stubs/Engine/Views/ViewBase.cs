// Stand-in for the Star Dynasties engine: the base of the views the front-end shows panels and tooltips for.
namespace Telmetra.StarDynasties.Engine.Views
{
    public abstract partial class ViewBase
    {
    }
}
