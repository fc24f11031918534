// Stand-in for the Star Dynasties engine: what every character starts with, and the action points given back each turn.
namespace Telmetra.StarDynasties.Engine.GameplayComponents.IndividualGroups
{
    internal static class Allowance
    {
        public const float StartingWealth = 100f;
        public const int ActionPoints = 3;
        public const int HeadBonus = 1;
    }
}
