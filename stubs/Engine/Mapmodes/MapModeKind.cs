// Stand-in for the Star Dynasties engine: the kinds of map mode, in the order the map mode panel shows them.
namespace Telmetra.StarDynasties.Engine.Mapmodes
{
    internal enum MapModeKind { Realms, Expansion, Military, Wealth, Diplomacy }
}
