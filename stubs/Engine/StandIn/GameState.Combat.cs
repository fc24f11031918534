// Stand-in for the Star Dynasties engine: the state's part for combat: each system's military strength
// (from its lanes and whether it is a capital, less the losses it has not yet recovered), the buildups
// and battles going on, and conquest.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        internal readonly Dictionary<StarSystemView, FleetStrength> SystemLosses = new Dictionary<StarSystemView, FleetStrength>();
        private CombatBuildup combatBuildup;
        private CombatResolution combatResolution;

        internal CombatBuildup CombatBuildup => combatBuildup ??= new CombatBuildup(this);
        internal CombatResolution CombatResolution => combatResolution ??= new CombatResolution(this);

        internal FleetStrength SystemStrength(StarSystemView system)
        {
            if (!system.IsColonized) return FleetStrength.Zero;
            var full = new FleetStrength(2f + system.LaneList.Count, 1f + system.LaneList.Count * 0.5f, system.IsCapitalSystem ? 2f : 0.5f);
            return SystemLosses.TryGetValue(system, out var lost) ? full - lost : full;
        }

        internal void AddSystemLosses(StarSystemView system, FleetStrength lost) =>
            SystemLosses[system] = (SystemLosses.TryGetValue(system, out var old) ? old : FleetStrength.Zero) + lost;

        /// <summary>Each turn a system wins back a fifth of its strength.</summary>
        internal void RecoverSystemLosses()
        {
            foreach (var system in SystemLosses.Keys.ToList())
            {
                var full = new FleetStrength(2f + system.LaneList.Count, 1f + system.LaneList.Count * 0.5f, system.IsCapitalSystem ? 2f : 0.5f);
                var left = SystemLosses[system] - full * 0.2f;
                if (left.Total <= 0.01f) SystemLosses.Remove(system); else SystemLosses[system] = left;
            }
        }

        /// <summary>Steps along lanes between the two systems; int.MaxValue when not connected.</summary>
        internal int LaneDistance(StarSystemView from, StarSystemView to)
        {
            if (from == to) return 0;
            var seen = new HashSet<StarSystemView> { from };
            var frontier = new List<StarSystemView> { from };
            for (int steps = 1; frontier.Count > 0; steps++)
            {
                frontier = frontier.SelectMany(s => s.LaneList).Where(seen.Add).ToList();
                if (frontier.Contains(to)) return steps;
            }
            return int.MaxValue;
        }

        internal bool IsInAnyFleet(StarSystemView system)
        {
            var buildup = CombatBuildup.Current;
            return buildup != null && (buildup.AttackingFleetView.IsMember(system) || buildup.DefendingFleetView.IsMember(system));
        }

        /// <summary>A fleet for the leader at the battle's location, holding the systems of the leader's house.</summary>
        internal FleetView NewFleet(CharacterView leader, StarSystemView location)
        {
            var fleet = new FleetView(this, leader, location);
            foreach (var system in StarSystems.Where(s => s.RulingHouse == leader.House)) fleet.Join(system);
            if (location.RulingHouse != null && location.RulingHouse.Faction == leader.Faction) fleet.Join(location);
            return fleet;
        }

        /// <summary>The system passes to the winner's house.</summary>
        internal void Conquer(StarSystemView system, CharacterView winner)
        {
            var loser = system.CurrentRuler;
            system.RulingHouse = winner.House;
            SystemLosses.Remove(system);
            Conquered(system, winner, loser);
        }
    }
}
