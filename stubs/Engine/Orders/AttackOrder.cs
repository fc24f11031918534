// Stand-in for the Star Dynasties engine: an order to attack a star system: the attacker's fleet (led by the
// actor, commanded by the chosen commander) against the fleet of the system's ruler (under its chosen commander,
// when the player's side defends); the buildup starts.
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Orders
{
    internal static class AttackOrder
    {
        public static void Start(GameState state, CharacterView actor, CharacterView commander, StarSystemView target, VisibleUpdate cause,
            CharacterView defenderCommander = null)
        {
            if (target.CurrentRuler == null || state.CombatBuildup.Current != null || state.CombatResolution.Current != null) return;
            state.CombatCause = cause;
            var attacker = state.NewFleet(actor, target);
            attacker.Commander = commander;
            var defender = state.NewFleet(target.CurrentRuler, target);
            defender.Commander = defenderCommander;
            state.CombatBuildup.Start(attacker, defender, target);
        }
    }
}
