// Stand-in for the Star Dynasties engine: a character's AI as the developer tools see it: the tree of its
// current choice, its log, and every action it could take.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.AI;
using Telmetra.StarDynasties.Engine.AI.ActionTree;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        public sealed class ActionStub
        {
            internal ActionStub(CharacterActionView action, EntityView target)
            {
                Action = action;
                Target = target;
            }

            internal CharacterActionView Action { get; }
            internal EntityView Target { get; }
            public string Name => Target == null ? Action.GetTitle(null) : Action.GetTitle(null).TrimEnd('.') + " " + Target.GetName();
        }

        internal readonly List<AILogNodeView> AILogList = new List<AILogNodeView>();

        public IEnumerable<AILogNodeView> AILogs => AILogList;

        public ActionTreeNodeView CurrentAI => GameAI.Tree(this);

        public void AppendAllPossibleActions(PooledList<ActionStub> list) =>
            list.AddRange(GameAI.PossibleActions(this).Select(o => new ActionStub(o.Action, o.Target)));

        public string GetAIPerformanceReport()
        {
            var possible = GameAI.PossibleActions(this).ToList();
            return GetName() + ": " + possible.Count + " possible actions, " + AILogList.Count + " turns logged" + System.Environment.NewLine +
                string.Join(System.Environment.NewLine, possible.Select(o => new ActionStub(o.Action, o.Target).Name + ": utility " + GameAI.Utility(o.Action, o.Target).Value.ToString("n2")));
        }
    }
}
