// Stand-in for the Star Dynasties engine: the power a league, faction or house can bring to a star system:
// the strength of its systems within reach of it (as combat counts reach).
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class StarSystemView
    {
        public partial class PowerProjection
        {
            internal PowerProjection(FleetStrength strength, FleetStrength maxStrength, LazyText text)
            {
                Strength = strength;
                MaxStrength = maxStrength;
                Text = text;
            }

            public FleetStrength Strength { get; }

            /// <summary>The strength when every system in reach is whole.</summary>
            public FleetStrength MaxStrength { get; }

            public LazyText Text { get; }
        }

        public PowerProjection PowerProjectionOf(EntityView entity)
        {
            var inReach = State.StarSystems.Where(s => s.IsColonized && Owns(entity, s) && State.LaneDistance(s, this) <= FleetView.ParticipationReach).ToList();
            var strength = inReach.Aggregate(FleetStrength.Zero, (sum, s) => sum + State.SystemStrength(s));
            var max = inReach.Aggregate(FleetStrength.Zero, (sum, s) => sum + State.SystemStrength(s) + (State.SystemLosses.TryGetValue(s, out var lost) ? lost : FleetStrength.Zero));
            var text = LazyText.Get(entity, " can bring ", strength, " of ", max, " to ", this, " from ", inReach.Count, inReach.Count == 1 ? " system" : " systems",
                " within ", FleetView.ParticipationReach, " lanes.");
            return new PowerProjection(strength, max, text);
        }

        private static bool Owns(EntityView entity, StarSystemView system) => entity switch
        {
            LeagueView league => system.League == league,
            FactionView faction => system.Faction == faction,
            HouseView house => system.RulingHouse == house,
            _ => false,
        };
    }
}
