// Stand-in for the Star Dynasties engine: the risk an AI sees in an action: for an attack, ten times the
// defender's strength over its own; for a tax, the anger of the vassal; none for gifts and feasts.
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.CalculatedDataObjects;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.GameplayComponents.RiskGroups
{
    internal static class Risk
    {
        public static float Of(CharacterActionView action, CharacterView target) => action.Kind switch
        {
            ActionKind.Attack => 10f * StrengthRatio.Of(action.Actor.State, action.Actor.House, target?.House),
            ActionKind.LevyTax => 4f,
            _ => 0f,
        };
    }
}
