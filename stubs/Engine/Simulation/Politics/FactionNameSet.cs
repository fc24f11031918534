// Stand-in for the Star Dynasties engine: the endings that make a faction's name from its house's ("the Arden Realm").
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Simulation.Politics
{
    public static class FactionNameSet
    {
        public static readonly IReadOnlyList<string> FactionNameEndingList = new[] { "Realm", "Compact", "Dominion", "Hegemony", "Union", "Concord" };
    }
}
