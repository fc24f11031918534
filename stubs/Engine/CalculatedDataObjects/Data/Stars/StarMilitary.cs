// Stand-in for the Star Dynasties engine: the full military strength of a colonized star system: corvettes
// and frigates from its lanes (its trade), cruisers from being a capital, raised by its house's technology.
using Telmetra.StarDynasties.Engine.GameplayComponents.ScienceProjectGroups;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.CalculatedDataObjects.Data.Stars
{
    internal static class StarMilitary
    {
        public static FleetStrength Full(StarSystemView system) => !system.IsColonized ? FleetStrength.Zero
            : new FleetStrength(2f + system.LaneList.Count, 1f + system.LaneList.Count * 0.5f, system.IsCapitalSystem ? 2f : 0.5f) * FleetTechnology.Factor(system.RulingHouse);
    }
}
