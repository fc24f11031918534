// Stand-in for the Star Dynasties engine: the galaxy's combat resolution, which starts battles and applies their outcome.
using System;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution
{
    public partial class CombatResolution
    {
        /// <summary>
        /// The battle as the front-end names it through this class (CombatResolution.Combat); the same
        /// object is the namespace's Combat, which other callers name through a namespace alias.
        /// </summary>
        public sealed class Combat : global::Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Combat
        {
            internal Combat(CombatResolution resolution, FleetView attacker, FleetView defender, StarSystemView location)
                : base(resolution, attacker, defender, location) { }
        }

        internal readonly GameState State;

        internal CombatResolution(GameState state) => State = state;

        public event Action<Combat> CombatStarted;

        internal Combat Current { get; private set; }

        internal Combat Start(FleetView attacker, FleetView defender, StarSystemView location)
        {
            Current = new Combat(this, attacker, defender, location);
            if (Current.IsPlayerInvolved) CombatStarted?.Invoke(Current);
            else Current.StartCombat();
            return Current;
        }

        internal void Conclude(global::Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Combat combat)
        {
            if (combat != Current) return;
            Current = null;
            combat.AttackerFleet.ApplyLosses();
            combat.DefenderFleet.ApplyLosses();
            if (combat.AttackerWon == true) State.Conquer(combat.LocationView, combat.AttackerFleet.Leader);
            State.CombatConcluded(combat);
        }
    }
}
