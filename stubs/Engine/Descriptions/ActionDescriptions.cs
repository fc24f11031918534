// Stand-in for the Star Dynasties engine: what each kind of action is described as.
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Descriptions
{
    internal static class ActionDescriptions
    {
        public static LazyText Of(ActionKind kind) => kind switch
        {
            ActionKind.Attack => LazyText.Get("Gather a fleet and take the star system by force. Its ruler's realm will defend it."),
            ActionKind.LevyTax => LazyText.Get("Demand ", CharacterActionView.TaxAmount, " from the ruler of a system of your faction."),
            ActionKind.SendGift => LazyText.Get("Give ", CharacterActionView.GiftAmount, " to the head of another house."),
            _ => LazyText.Get("Host the nobles of your realm; your house gains respect."),
        };
    }
}
