// Stand-in for the Star Dynasties engine: distances along the lanes between star systems.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Geometry
{
    internal static class LaneGeometry
    {
        /// <summary>Steps along lanes between the two systems; int.MaxValue when not connected.</summary>
        public static int Distance(StarSystemView from, StarSystemView to)
        {
            if (from == to) return 0;
            var seen = new HashSet<StarSystemView> { from };
            var frontier = new List<StarSystemView> { from };
            for (int steps = 1; frontier.Count > 0; steps++)
            {
                frontier = frontier.SelectMany(s => s.LaneList).Where(seen.Add).ToList();
                if (frontier.Contains(to)) return steps;
            }
            return int.MaxValue;
        }
    }
}
