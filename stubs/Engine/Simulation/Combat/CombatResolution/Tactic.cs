// Stand-in for the Star Dynasties engine: the tactics of combat resolution, their effects and what they counter.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution
{
    public interface ITacticEffect
    {
        void AppendOutOfContextTo(LazyText text, TextContext context);
    }

    internal enum TacticEffectKind { DamageBonus, DamageReduction, RollBonus, DirectDamage, Withdraw }

    /// <summary>One effect of a tactic: a kind and an amount (a fraction, roll points or strength).</summary>
    internal sealed class TacticEffect : ITacticEffect
    {
        public readonly TacticEffectKind Kind;
        public readonly float Amount;

        public TacticEffect(TacticEffectKind kind, float amount)
        {
            Kind = kind;
            Amount = amount;
        }

        public void AppendOutOfContextTo(LazyText text, TextContext context) => text.Append(ToString());

        public override string ToString() => Kind switch
        {
            TacticEffectKind.DamageBonus => $"+{Amount * 100:n0}% damage dealt",
            TacticEffectKind.DamageReduction => $"-{Amount * 100:n0}% damage taken",
            TacticEffectKind.RollBonus => $"+{Amount * 100:n0} effectiveness roll",
            TacticEffectKind.DirectDamage => $"{Amount:n1} additional damage",
            _ => "Withdraws from the battle",
        };
    }

    public sealed partial class Tactic
    {
        public string Name { get; }
        public IList<ITacticEffect> EffectList { get; }
        internal readonly TacticEffectKind[] Counters;

        private Tactic(string name, TacticEffectKind[] counters, params TacticEffect[] effects)
        {
            Name = name;
            Counters = counters;
            EffectList = effects;
        }

        /// <summary>The tactics every side can pick; each counters (removes) some kinds of the enemy's effects.</summary>
        internal static readonly IList<Tactic> All = new[]
        {
            new Tactic("Combat.Tactic.Assault", new[] { TacticEffectKind.RollBonus },
                new TacticEffect(TacticEffectKind.DamageBonus, 0.25f)),
            new Tactic("Combat.Tactic.Hold", new[] { TacticEffectKind.DamageBonus },
                new TacticEffect(TacticEffectKind.DamageReduction, 0.25f)),
            new Tactic("Combat.Tactic.Flank", new[] { TacticEffectKind.DamageReduction },
                new TacticEffect(TacticEffectKind.DirectDamage, 2f)),
            new Tactic("Combat.Tactic.Barrage", new[] { TacticEffectKind.DirectDamage },
                new TacticEffect(TacticEffectKind.RollBonus, 0.1f)),
            new Tactic("Combat.Tactic.Retreat", new TacticEffectKind[0],
                new TacticEffect(TacticEffectKind.Withdraw, 0f)),
        };

        internal bool IsRetreat => Name == "Combat.Tactic.Retreat";

        internal bool CountersTactic(Tactic other)
        {
            foreach (TacticEffect effect in other.EffectList)
                if (System.Array.IndexOf(Counters, effect.Kind) >= 0) return true;
            return false;
        }

        public string GetTitle() => Name.Substring(Name.LastIndexOf('.') + 1);

        public void AppendEffectList(LazyText text)
        {
            foreach (var effect in EffectList) text.Append(System.Environment.NewLine + "  ", effect.ToString());
            if (Counters.Length > 0) text.Append(System.Environment.NewLine + "  Counters: " + string.Join(", ", Counters));
        }

        public override string ToString() => GetTitle();
    }
}
