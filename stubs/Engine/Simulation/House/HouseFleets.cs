// Stand-in for the Star Dynasties engine: the fleet a leader raises for a battle: the systems of the leader's
// house, and the battle's system if it is of the leader's faction.
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.House
{
    internal static class HouseFleets
    {
        public static FleetView Raise(GameState state, CharacterView leader, StarSystemView location)
        {
            var fleet = new FleetView(state, leader, location);
            foreach (var system in state.StarSystems.Where(s => s.RulingHouse == leader.House)) fleet.Join(system);
            if (location.RulingHouse != null && location.RulingHouse.Faction == leader.Faction) fleet.Join(location);
            return fleet;
        }
    }
}
