// Stand-in for the Star Dynasties engine: a house's military: the strength of the systems it rules (as combat
// counts it), what they hold when whole, what they win back next turn, and the head's bonuses.
using System.Linq;
using Telmetra.StarDynasties.Engine.CalculatedDataObjects.Data.Stars;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class HouseView
    {
        public FleetStrength MilitaryStrength => Systems.Aggregate(FleetStrength.Zero, (sum, s) => sum + State.SystemStrength(s));

        public FleetStrength MaxMilitaryStrength => Systems.Aggregate(FleetStrength.Zero, (sum, s) => sum + State.SystemStrength(s) + Lost(s));

        /// <summary>What the systems win back next turn.</summary>
        public FleetStrength MilitaryIncreaseNextTick => Systems.Aggregate(FleetStrength.Zero, (sum, s) => sum + Regained(s));

        /// <summary>What the system wins back next turn, as GameState.RecoverSystemLosses counts it.</summary>
        private FleetStrength Regained(StarSystemView system)
        {
            var lost = Lost(system);
            return lost - (lost - StarMilitary.Full(system) * (1f / Periods.LossRecovery));
        }

        private FleetStrength Lost(StarSystemView system) => State.SystemLosses.TryGetValue(system, out var lost) ? lost : FleetStrength.Zero;

        private int HeadMilitarySkill => CurrentHead?.GetSkill(HouseRole.Military) ?? 0;

        /// <summary>Always applied: two percent for each point of the head's military skill.</summary>
        public float MilitarySkillBonus => HeadMilitarySkill * 0.02f;

        /// <summary>Applied when the house leads a fleet: three percent for each point of the head's military skill.</summary>
        public float MilitaryLeadingBonus => HeadMilitarySkill * 0.03f;

        public LazyText FairPopulationLimitTooltip => LazyText.Get("A house can keep ", FairPopulationLimit, " members without strain: four, and two for each of the ",
            Systems.Count(), " systems it rules. It has ", MemberList.Count(c => c.IsAlive), ".");
    }
}
