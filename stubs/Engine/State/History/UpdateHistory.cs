// Stand-in for the Star Dynasties engine: the history of updates, oldest first, and those of one turn.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;

namespace Telmetra.StarDynasties.Engine.State.History
{
    internal sealed class UpdateHistory : List<VisibleUpdate>
    {
        public List<VisibleUpdate> OfTurn(int tick) => this.Where(u => u.TimeOccurred.Tick == tick).ToList();
    }
}
