// Stand-in for the Star Dynasties engine: the codex topics the engine's texts point to.
namespace Telmetra.StarDynasties.Engine.Codex
{
    internal static class CodexTopics
    {
        public const string Tax = "tax";
        public const string Opinion = "opinion";
        public const string Happiness = "happiness";
    }
}
