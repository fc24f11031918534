// Stand-in for the Star Dynasties engine: what a house's technology adds to its fleets: 5% per level of its head's technology skill.
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.GameplayComponents.ScienceProjectGroups
{
    internal static class FleetTechnology
    {
        public static float Factor(HouseView house) => 1f + 0.05f * (house?.CurrentHead?.GetSkill(HouseRole.Technology) ?? 0);
    }
}
