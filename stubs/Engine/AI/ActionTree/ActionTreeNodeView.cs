// Stand-in for the Star Dynasties engine: the tree of an AI's choice: the character, the kinds of action,
// and each possible action with its utility calculation; the best one is what the AI would do.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.AI.CalculationTree;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.AI.ActionTree
{
    public sealed partial class ActionTreeNodeView
    {
        private readonly string key;
        private readonly List<ActionTreeNodeView> next;

        internal ActionTreeNodeView(string key, LazyText name, string analysis, CalculationNodeView utility, IEnumerable<ActionTreeNodeView> next,
            CharacterActionView action = null, EntityView target = null)
        {
            this.key = key;
            Name = name;
            Analysis = analysis;
            Utility = utility;
            this.next = next?.ToList() ?? new List<ActionTreeNodeView>();
            Action = action;
            Target = target;
        }

        public LazyText Name { get; }
        public string Analysis { get; }
        public CalculationNodeView Utility { get; }
        public IEnumerable<ActionTreeNodeView> NextNodes => next;
        internal CharacterActionView Action { get; }
        internal EntityView Target { get; }

        /// <summary>Nodes are rebuilt from the state each time; the same node has the same place in the tree.</summary>
        public override bool Equals(object obj) => obj is ActionTreeNodeView other && other.key == key;

        public override int GetHashCode() => key.GetHashCode();
    }
}
