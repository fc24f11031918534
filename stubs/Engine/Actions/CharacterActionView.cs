// Stand-in for the Star Dynasties engine: an action the player's character can take, on a target or (from
// the full list) on a star system to be chosen: its title and group, cost, whether it can be done and
// why not, its moral outcomes, and what doing it changes in the state.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Codex.TopicGroups;
using Telmetra.StarDynasties.Engine.Descriptions;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;
using Telmetra.StarDynasties.Engine.Currencies;
using Telmetra.StarDynasties.Engine.Relations;

namespace Telmetra.StarDynasties.Engine.Actions
{
    internal enum ActionKind { Attack, LevyTax, SendGift, HoldFeast }

    public sealed partial class CharacterActionView
    {
        internal readonly ActionKind Kind;
        internal readonly CharacterView Actor;
        /// <summary>The target; null when a star system is to be chosen when the action is done.</summary>
        internal readonly EntityView Target;

        internal CharacterActionView(ActionKind kind, CharacterView actor, EntityView target)
        {
            Kind = kind;
            Actor = actor;
            Target = target;
        }

        private GameState State => Actor.State;
        internal bool NeedsSystemChoice => Target == null && Kind != ActionKind.HoldFeast;

        private string Verb => Kind switch
        {
            ActionKind.Attack => "Attack",
            ActionKind.LevyTax => "Levy Tax on",
            ActionKind.SendGift => "Send Gift to",
            _ => "Hold Feast",
        };

        public string[] Hierarchy => new[] { GetCategory(null) };

        public string GetCategory(EntityView focus) => Kind switch
        {
            ActionKind.Attack => "War",
            ActionKind.LevyTax => "Economy",
            ActionKind.SendGift => "Diplomacy",
            _ => "Court",
        };

        public string GetTitle(EntityView focus) =>
            Kind == ActionKind.HoldFeast ? Verb : Target == null ? Verb + "..." : focus == Target ? Verb : Verb + " " + Target.GetName();

        public LazyText Title => LazyText.Get(GetTitle(null));

        public LazyText Description => ActionDescriptions.Of(Kind);

        /// <summary>Why it cannot be done, or what choosing will ask for.</summary>
        public LazyText Tooltip => InvalidReason != null ? LazyText.Get("<nv>", InvalidReason, "</nv>")
            : NeedsSystemChoice ? LazyText.Get("You will choose the star system.") : LazyText.Get();

        public HelpTopic HelpTopic => new HelpTopic(ActionTopics.Of(Kind));

        internal const float TaxAmount = 30f, GiftAmount = 25f;

        public Cost Cost => Kind switch
        {
            ActionKind.Attack => new Cost(50f, 2),
            ActionKind.LevyTax => new Cost(0f, 1),
            ActionKind.SendGift => new Cost(GiftAmount, 1),
            _ => new Cost(40f, 1),
        };

        public bool CanPayCost => Cost.CanPay(Actor);

        public bool IsValid => InvalidReason == null;

        /// <summary>Harsh actions ask for confirmation under the "confirm harsh" setting.</summary>
        public bool IsDangerous => Kind == ActionKind.Attack || Kind == ActionKind.LevyTax;

        public IEnumerable<MoralActOutcomeView> BestMoralActOutcomes => Outcomes(TargetCharacter(Target));

        internal IEnumerable<MoralActOutcomeView> Outcomes(CharacterView target)
        {
            switch (Kind)
            {
                case ActionKind.Attack: yield return new MoralActOutcomeView(Actor, target, MoralActType.Crime, -2); break;
                case ActionKind.LevyTax: yield return new MoralActOutcomeView(Actor, target, MoralActType.ThouShaltNot, -1); break;
                case ActionKind.SendGift: yield return new MoralActOutcomeView(Actor, target, MoralActType.Favour, 1); break;
                default: yield return new MoralActOutcomeView(Actor, null, MoralActType.ThouShalt, 1); break;
            }
        }

        internal static CharacterView TargetCharacter(EntityView target) => target switch
        {
            CharacterView c => c,
            StarSystemView s => s.CurrentRuler,
            HouseView h => h.CurrentHead,
            _ => null,
        };

        internal string InvalidReason => Target == null
            ? (NeedsSystemChoice && !State.StarSystems.Any(s => WhyNot(s) == null) ? "There is no star system this can be done to." : null)
            : WhyNot(Target);

        /// <summary>The rules of each action on a target; null when it can be done.</summary>
        internal string WhyNot(EntityView target)
        {
            if (!Actor.IsAlive) return "You are dead.";
            var system = target as StarSystemView;
            var character = TargetCharacter(target);
            switch (Kind)
            {
                case ActionKind.Attack:
                    if (system == null || !system.IsColonized) return "Only a colonized star system can be attacked.";
                    if (Realm.Contains(Actor, system)) return system.GetName() + " belongs to your own realm.";
                    if (!system.LaneList.Any(n => Realm.Contains(Actor, n))) return "No system of your realm has a lane to " + system.GetName() + ".";
                    if (State.IsBattleUnderway) return "A battle is already being fought.";
                    return null;
                case ActionKind.LevyTax:
                    if (Actor.Faction == null || Actor.Faction.LeadingHouse != Actor.House || !Actor.IsHead) return "Only the head of a faction's leading house levies tax.";
                    if (system == null || !system.IsColonized || system.Faction != Actor.Faction || system.RulingHouse == Actor.House)
                        return "Tax can only be levied on a house ruling a system of your faction.";
                    if (State.LastTaxed.TryGetValue(system.RulingHouse, out int taxed) && State.Tick - taxed < Periods.TaxRest)
                        return system.RulingHouse.GetName() + " was taxed less than " + Periods.TaxRest + " turns ago.";
                    if (system.CurrentRuler == null || system.CurrentRuler.Wealth < 1f) return system.GetName() + "'s ruler has no money left.";
                    return null;
                case ActionKind.SendGift:
                    if (character == null || !character.IsAlive || character.House == Actor.House) return "Gifts go to the living heads of other houses.";
                    return null;
                default:
                    return target == null || target == Actor ? null : "A feast is held at your own court.";
            }
        }

        /// <summary>Does the action on the target (a chosen system for the full list's actions); false when it cannot be done.</summary>
        internal bool Execute(EntityView target)
        {
            target ??= Target;
            if (WhyNot(target) != null || !CanPayCost) return false;
            Cost.Pay(Actor);
            State.ActionDone(this, target);
            return true;
        }

        public override string ToString() => GetTitle(null);
    }
}
