// Stand-in for the Star Dynasties engine: who acts through the front-end: the player's character, while alive.
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Engine.Views.Actors
{
    internal static class ActionActor
    {
        public static CharacterView Of(GameState state) => state.PlayerCharacter != null && state.PlayerCharacter.IsAlive ? state.PlayerCharacter : null;
    }
}
