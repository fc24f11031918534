// Stand-in for the Star Dynasties engine: whether a character concerns the player: of the player's house or faction.
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Character
{
    internal static class Concern
    {
        public static bool OfPlayer(GameState state, CharacterView c) =>
            c != null && (c.House == state.PlayerHouse || state.PlayerFaction != null && c.Faction == state.PlayerFaction);
    }
}
