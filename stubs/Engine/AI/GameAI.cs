// Stand-in for the Star Dynasties engine: the AI of the characters: the actions each could take, the
// utility of each (gain less risk less cost, weighted), the choice of the best one each turn by the heads
// of the other houses, and the log of those choices.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.AI.ActionTree;
using Telmetra.StarDynasties.Engine.AI.CalculationTree;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.GameplayComponents.RiskGroups;

namespace Telmetra.StarDynasties.Engine.AI
{
    public sealed partial class GameAI
    {
        /// <summary>The AI acts only on a utility above this.</summary>
        internal const float ActThreshold = 1f;

        private readonly Game game;

        internal GameAI(Game game) => this.game = game;

        /// <summary>Does the node's action, if the node is an action (developer tools).</summary>
        public void ExecuteIfAction(ActionTreeNodeView node)
        {
            if (node?.Action != null && node.Action.Execute(node.Target)) game.Debug.Triggered();
        }

        public void ExecuteIfAction(CharacterView.ActionStub stub)
        {
            if (stub?.Action != null && stub.Action.Execute(stub.Target)) game.Debug.Triggered();
        }

        public void ExecuteOnCurrentThreadIfAction(CharacterView.ActionStub stub) => ExecuteIfAction(stub);

        internal static IEnumerable<(CharacterActionView Action, EntityView Target)> PossibleActions(CharacterView actor)
        {
            var state = actor.State;
            var kinds = new[] { ActionKind.Attack, ActionKind.LevyTax, ActionKind.SendGift, ActionKind.HoldFeast };
            foreach (var kind in kinds)
            {
                var action = new CharacterActionView(kind, actor, null);
                IEnumerable<EntityView> targets = kind switch
                {
                    ActionKind.HoldFeast => new EntityView[] { null },
                    ActionKind.SendGift => state.Houses.Where(h => h != actor.House && h.Faction == actor.Faction).Select(h => (EntityView)h.CurrentHead),
                    _ => state.StarSystems,
                };
                foreach (var target in targets.Where(t => action.WhyNot(t) == null)) yield return (action, target);
            }
        }

        /// <summary>Utility = gain × gain weight − risk × risk weight − cost × cost weight.</summary>
        internal static CalculationNodeView Utility(CharacterActionView action, EntityView target)
        {
            var targetCharacter = CharacterActionView.TargetCharacter(target);
            float gain = action.Kind switch
            {
                ActionKind.Attack => 10f,
                ActionKind.LevyTax => System.Math.Min(CharacterActionView.TaxAmount, targetCharacter?.Wealth ?? 0f) / 3f,
                ActionKind.SendGift => 2f,
                _ => 3f,
            };
            float risk = Risk.Of(action, targetCharacter);
            var cost = action.Cost;
            var parameters = new ICalculationParam[] { new CalculationParam("Gain weight", 1f), new CalculationParam("Risk weight", 1f), new CalculationParam("Cost weight", 0.05f) };
            return new CalculationNodeView("Utility", n => n.Child(0) * n.Param(0) - n.Child(1) * n.Param(1) - n.Child(2) * n.Param(2), parameters,
                CalculationNodeView.Constant("Gain", gain), CalculationNodeView.Constant("Risk", risk),
                CalculationNodeView.Constant("Cost", cost.Money + 10f * cost.ActionPoints));
        }

        private static string Key(CharacterActionView action, EntityView target) => action.Kind + ":" + (target?.ID ?? 0);

        private static LazyText Title(CharacterActionView action, EntityView target) =>
            LazyText.Get(target == null ? action.GetTitle(null) : action.GetTitle(null).TrimEnd('.') + " " + target.GetName());

        /// <summary>The character's AI as a tree: kinds of action, then each possible action with its utility.</summary>
        internal static ActionTreeNodeView Tree(CharacterView actor)
        {
            var options = PossibleActions(actor).Select(o => (o.Action, o.Target, Utility: Utility(o.Action, o.Target))).ToList();
            var groups = options.GroupBy(o => o.Action.Kind).Select(g =>
            {
                var leaves = g.OrderByDescending(o => o.Utility.Value).Select(o => new ActionTreeNodeView(actor.ID + "/" + Key(o.Action, o.Target),
                    Title(o.Action, o.Target), "Utility " + o.Utility.Value.ToString("n2"), o.Utility, null, o.Action, o.Target)).ToList();
                return new ActionTreeNodeView(actor.ID + "/" + g.Key, LazyText.Get(g.First().Action.GetCategory(null)),
                    leaves.Count + " possible", null, leaves);
            }).ToList();
            var best = Best(options);
            return new ActionTreeNodeView(actor.ID.ToString(), LazyText.Get("AI of ", actor), best.Action == null ? "Would wait" : "Would " + Title(best.Action, best.Target),
                null, groups);
        }

        private static (CharacterActionView Action, EntityView Target, CalculationNodeView Utility) Best(
            IEnumerable<(CharacterActionView Action, EntityView Target, CalculationNodeView Utility)> options) =>
            options.Where(o => o.Action.CanPayCost && o.Utility.Value > ActThreshold).OrderByDescending(o => o.Utility.Value).FirstOrDefault();

        /// <summary>The turn's AI: each head of another house does its best action, if worth it, and logs why.</summary>
        internal static void RunTurn(GameState state)
        {
            foreach (var head in state.Houses.Select(h => h.CurrentHead).Where(c => c != null && c.IsAlive && c != state.PlayerCharacter).ToList())
            {
                var options = PossibleActions(head)
                    // The houses of the player's realm start no war of their own (their fleet would be the player's side to lead);
                    // the others attack the player's systems as any other.
                    .Where(o => !(o.Action.Kind == ActionKind.Attack && state.ConcernsPlayer(head)))
                    .Select(o => (o.Action, o.Target, Utility: Utility(o.Action, o.Target))).ToList();
                var best = Best(options);
                var log = new AILogNodeView(LazyText.Get(state.CurrentTime, ": ", best.Action == null ? (object)"waits" : Title(best.Action, best.Target)),
                    best.Utility?.ToTextTree());
                foreach (var option in options.OrderByDescending(o => o.Utility.Value).Take(5))
                    log.Children.Add(new AILogNodeView(LazyText.Get(Title(option.Action, option.Target), " (", option.Utility.Value.ToString("n2"), ")"), option.Utility.ToTextTree()));
                head.AILogList.Add(log);
                best.Action?.Execute(best.Target);
            }
        }
    }
}
