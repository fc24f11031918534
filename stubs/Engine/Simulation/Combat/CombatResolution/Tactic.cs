// Stand-in for the Star Dynasties engine: the tactics of combat resolution, their effects and what they counter.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Definitions;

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

        /// <summary>The effects of a kind, as a tactic that counters them names them.</summary>
        public static string Describe(TacticEffectKind kind) => kind switch
        {
            TacticEffectKind.DamageBonus => "damage bonuses",
            TacticEffectKind.DamageReduction => "damage reductions",
            TacticEffectKind.RollBonus => "roll bonuses",
            TacticEffectKind.DirectDamage => "additional damage",
            _ => "withdrawal",
        };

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

        internal Tactic(string name, TacticEffectKind[] counters, params TacticEffect[] effects)
        {
            Name = name;
            Counters = counters;
            EffectList = effects;
        }

        internal static IList<Tactic> All => TacticDefinitions.All;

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
            if (Counters.Length > 0) text.Append(System.Environment.NewLine + "  Counters the enemy's " + string.Join(", ", System.Array.ConvertAll(Counters, TacticEffect.Describe)));
        }

        public override string ToString() => GetTitle();
    }
}
