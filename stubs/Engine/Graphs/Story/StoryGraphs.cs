// Stand-in for the Star Dynasties engine: the numbering of the story graphs (chains of updates).
using System.Threading;

namespace Telmetra.StarDynasties.Engine.Graphs.Story
{
    internal static class StoryGraphs
    {
        private static int lastId;

        public static int NextId() => Interlocked.Increment(ref lastId);
    }
}
