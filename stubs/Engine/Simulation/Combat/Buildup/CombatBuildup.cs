// Stand-in for the Star Dynasties engine: the galaxy's combat buildups (at most one at a time).
using System;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup
{
    public partial class CombatBuildup
    {
        internal readonly GameState State;

        internal CombatBuildup(GameState state) => State = state;

        internal CombatBuildupController Current { get; private set; }

        public event Action<CombatBuildupController> CombatBuildupStarted;

        internal void Start(FleetView attacker, FleetView defender, StarSystemView target)
        {
            Current = new CombatBuildupController(this, attacker, defender, target);
            if (attacker.IsPlayerAllied || defender.IsPlayerAllied) CombatBuildupStarted?.Invoke(Current);
            else Current.StartBuildup();
        }

        internal void Ended(CombatBuildupController buildup)
        {
            if (Current == buildup) Current = null;
        }
    }
}
