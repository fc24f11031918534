// Stand-in for the Star Dynasties engine: the codex topics the actions point to (topics of Engine.Parameters).
namespace Telmetra.StarDynasties.Engine.Codex
{
    internal static class CodexTopics
    {
        public const string Military = "military";
        public const string Tax = "tax";
        public const string Diplomacy = "diplomacy";
        public const string Happiness = "happiness";
    }
}
