// Stand-in for the Star Dynasties engine: whether a star system belongs to a character's realm (house or faction).
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Relations
{
    internal static class Realm
    {
        public static bool Contains(CharacterView character, StarSystemView system) =>
            system.RulingHouse == character.House || character.Faction != null && system.Faction == character.Faction;
    }
}
