// Stand-in for the Star Dynasties engine: a tree of texts (a calculation log) that the developer tools show.
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Text
{
    public partial interface ITextTreeNode
    {
        LazyText Text { get; }
        IEnumerable<ITextTreeNode> ChildNodes { get; }
    }
}
