// Stand-in for the Star Dynasties engine: the view of the whole galaxy: the player's own entities,
// the turn, world time and the star systems, all read from the stand-in's state.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class GalaxyView
    {
        internal readonly GameState State;

        internal GalaxyView(GameState state) { State = state; }

        /// <summary>The turn number, from 1.</summary>
        public int Turn => State.Tick + 1;

        public WorldTime CurrentTime => State.CurrentTime;

        public CharacterView PlayerCharacter => State.PlayerCharacter;

        public HouseView PlayerHouse => State.PlayerHouse;

        public FactionView PlayerFaction => State.PlayerFaction;

        public LeagueView PlayerLeague => State.PlayerLeague;

        public StarSystemView PlayerHomeSystem => State.PlayerHomeSystem;

        public IReadOnlyList<StarSystemView> StarSystems => State.StarSystems;
    }
}
