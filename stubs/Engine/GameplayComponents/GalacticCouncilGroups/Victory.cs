// Stand-in for the Star Dynasties engine: victory: the player's realm (the league, when the player's house
// is its archon, else the faction) holds 58 star systems, about half of a new galaxy's colonized ones.
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Engine.GameplayComponents.GalacticCouncilGroups
{
    internal static class Victory
    {
        public const int Systems = 58;

        public static int Controlled(GameState s) =>
            s.PlayerLeague != null && s.PlayerLeague.ArchonHouse == s.PlayerHouse ? s.StarSystems.Count(x => x.League == s.PlayerLeague)
            : s.PlayerFaction != null ? s.StarSystems.Count(x => x.Faction == s.PlayerFaction) : s.StarSystems.Count(x => x.RulingHouse == s.PlayerHouse);

        public static bool HasPlayerWon(GameState s) => s.PlayerCharacter != null && Controlled(s) >= Systems;
    }
}
