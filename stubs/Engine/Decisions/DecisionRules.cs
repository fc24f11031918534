// Stand-in for the Star Dynasties engine: what happens to a decision the player moves on from without choosing.
using System.Linq;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Decisions
{
    internal static class DecisionRules
    {
        /// <summary>The first choice that can be taken.</summary>
        public static DecisionView.ChoiceView DefaultChoice(DecisionView decision) =>
            decision.Choices.FirstOrDefault(c => !c.IsDisabled && c.CanPayCost);
    }
}
