// Stand-in for the Star Dynasties engine: a fleet, the ships a leader brings to a system (one side of a
// combat); combat adds what it needs in its own part of the class.
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Military
{
    public partial class FleetView
    {
        internal readonly GameState State;

        internal FleetView(GameState state, CharacterView leader, StarSystemView location)
        {
            State = state;
            Leader = leader;
            Location = location;
        }

        /// <summary>The character whose fleet this is.</summary>
        public CharacterView Leader { get; }

        /// <summary>Where the fleet is.</summary>
        internal StarSystemView Location { get; }
    }
}
