// Stand-in for the Star Dynasties engine: the state's part for combat: each system's military strength
// (less the losses it has not yet recovered), the buildups and battles going on, and conquest.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.CalculatedDataObjects.Data.Stars;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;
using Telmetra.StarDynasties.Engine.Simulation.House;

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
            var full = StarMilitary.Full(system);
            return SystemLosses.TryGetValue(system, out var lost) ? full - lost : full;
        }

        internal void AddSystemLosses(StarSystemView system, FleetStrength lost) =>
            SystemLosses[system] = (SystemLosses.TryGetValue(system, out var old) ? old : FleetStrength.Zero) + lost;

        /// <summary>Each turn a system wins back part of its full strength.</summary>
        internal void RecoverSystemLosses()
        {
            foreach (var system in SystemLosses.Keys.ToList())
            {
                var left = SystemLosses[system] - StarMilitary.Full(system) * (1f / Periods.LossRecovery);
                if (left.Total <= 0.01f) SystemLosses.Remove(system); else SystemLosses[system] = left;
            }
        }

        /// <summary>Steps along lanes between the two systems; int.MaxValue when not connected.</summary>
        internal int LaneDistance(StarSystemView from, StarSystemView to) => Geometry.LaneGeometry.Distance(from, to);

        /// <summary>A battle is prepared (its commander still to be chosen by the player, or its buildup) or fought.</summary>
        internal bool IsBattleUnderway => CombatBuildup.Current != null || CombatResolution.Current != null ||
            PlayerQueue.Any(q => q.Update.Name == Updates.UpdateNames.CommanderDecision && q.Decision?.Chosen == null);

        internal bool IsInAnyFleet(StarSystemView system)
        {
            var buildup = CombatBuildup.Current;
            return buildup != null && (buildup.AttackingFleetView.IsMember(system) || buildup.DefendingFleetView.IsMember(system));
        }

        internal FleetView NewFleet(CharacterView leader, StarSystemView location) => HouseFleets.Raise(this, leader, location);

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
