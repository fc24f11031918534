// Stand-in for the Star Dynasties engine: what a character spends on actions: wealth (raised each turn by the
// income of the house the character heads) and action points (given back each turn).
using Telmetra.StarDynasties.Engine.GameplayComponents.IndividualGroups;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        public float Wealth { get; internal set; } = Allowance.StartingWealth;

        public int ActionPoints { get; internal set; } = Allowance.ActionPoints;

        /// <summary>The heads of houses have one more action point each turn.</summary>
        public int APModifierThisTurn => IsHead ? Allowance.HeadBonus : 0;

        internal int ActionPointsPerTurn => Allowance.ActionPoints + APModifierThisTurn;

        public LazyText ActionPointsBreakdown
        {
            get
            {
                var text = LazyText.Get("Action points left: <v>", ActionPoints, "</v>", System.Environment.NewLine, "Each turn: ", Allowance.ActionPoints);
                if (APModifierThisTurn != 0) text.Append(System.Environment.NewLine, "Head of ", House, ": +", APModifierThisTurn);
                return text;
            }
        }
    }
}
