// Stand-in for the Star Dynasties engine: an item of the player's story mode queue: an update, and the decision that goes with it if any.
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Modes.Main
{
    internal readonly record struct QueuedItem(VisibleUpdate Update, DecisionView Decision);
}
