// Stand-in for the Star Dynasties engine: the engine's maths helpers; the front-end imports them statically
// (using static) and calls none of them here.
namespace Telmetra.StarDynasties.Engine
{
    public static partial class Maths { }
}
