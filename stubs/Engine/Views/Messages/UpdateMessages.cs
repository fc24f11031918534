// Stand-in for the Star Dynasties engine: the message that tells why an update was shown.
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Views.Messages
{
    internal static class UpdateMessages
    {
        public static void AppendShownExplanation(LazyText text, string reason) => text.Append("Shown because ", reason ?? "it was asked for", ".");
    }
}
