// Stand-in for the Star Dynasties engine: the codex topic that explains each kind of action.
using Telmetra.StarDynasties.Engine.Actions;

namespace Telmetra.StarDynasties.Engine.Codex.TopicGroups
{
    internal static class ActionTopics
    {
        public static string Of(ActionKind kind) => kind switch
        {
            ActionKind.Attack => CodexTopics.Military,
            ActionKind.LevyTax => CodexTopics.Tax,
            ActionKind.SendGift => CodexTopics.Diplomacy,
            _ => CodexTopics.Happiness,
        };
    }
}
