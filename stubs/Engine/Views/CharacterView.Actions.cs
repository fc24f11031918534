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

        public LazyText ActionPointsBreakdown => LazyText.Get("Action points: <v>", ActionPoints, "</v> of ", Allowance.ActionPoints,
            System.Environment.NewLine, "Every character has ", Allowance.ActionPoints, " action points each turn; actions spend them.");
    }
}
