// Stand-in for the Star Dynasties engine: the tactics of combat: each brings an effect and counters (removes)
// the enemy's effects of some kinds: assault beats barrage, hold beats assault, flank beats hold, barrage beats flank.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;

namespace Telmetra.StarDynasties.Engine.Definitions
{
    internal static class TacticDefinitions
    {
        public static readonly IList<Tactic> All = new[]
        {
            new Tactic("Combat.Tactic.Assault", new[] { TacticEffectKind.RollBonus }, new TacticEffect(TacticEffectKind.DamageBonus, 0.25f)),
            new Tactic("Combat.Tactic.Hold", new[] { TacticEffectKind.DamageBonus }, new TacticEffect(TacticEffectKind.DamageReduction, 0.25f)),
            new Tactic("Combat.Tactic.Flank", new[] { TacticEffectKind.DamageReduction }, new TacticEffect(TacticEffectKind.DirectDamage, 2f)),
            new Tactic("Combat.Tactic.Barrage", new[] { TacticEffectKind.DirectDamage }, new TacticEffect(TacticEffectKind.RollBonus, 0.1f)),
            new Tactic("Combat.Tactic.Retreat", new TacticEffectKind[0], new TacticEffect(TacticEffectKind.Withdraw, 0f)),
        };
    }
}
