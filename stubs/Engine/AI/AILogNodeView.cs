// Stand-in for the Star Dynasties engine: an entry of a character's AI log: what the AI chose on a turn,
// the alternatives it weighed, and the calculation behind each.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.AI
{
    public sealed partial class AILogNodeView
    {
        internal readonly List<AILogNodeView> Children = new List<AILogNodeView>();

        internal AILogNodeView(LazyText text, ITextTreeNode utilityTextTree)
        {
            Text = text;
            UtilityTextTree = utilityTextTree;
        }

        public LazyText Text { get; }
        public ITextTreeNode UtilityTextTree { get; }
        public IEnumerable<AILogNodeView> ChildNodes => Children;
    }
}
