// Stand-in for the Star Dynasties engine: how strong one house's systems are against another's.
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.CalculatedDataObjects
{
    internal static class StrengthRatio
    {
        public static float HouseStrength(GameState state, HouseView house) => house == null ? 0f : house.Systems.Sum(s => state.SystemStrength(s).Total);

        /// <summary>The other house's strength over this one's (this one counted as at least 1).</summary>
        public static float Of(GameState state, HouseView own, HouseView other) => HouseStrength(state, other) / Math.Max(1f, HouseStrength(state, own));
    }
}
