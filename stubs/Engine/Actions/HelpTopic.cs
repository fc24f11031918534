// Stand-in for the Star Dynasties engine: a codex topic that explains something, named by its ID.
namespace Telmetra.StarDynasties.Engine.Actions
{
    public sealed partial class HelpTopic
    {
        private readonly string id;

        internal HelpTopic(string id) => this.id = id;

        public static implicit operator string(HelpTopic topic) => topic?.id;

        public override string ToString() => id;
    }
}
