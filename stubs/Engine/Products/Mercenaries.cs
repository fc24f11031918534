// Stand-in for the Star Dynasties engine: mercenaries, bought by the unit during a combat buildup.
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Currencies;

namespace Telmetra.StarDynasties.Engine.Products
{
    internal static class Mercenaries
    {
        public static readonly FleetStrength UnitStrength = new FleetStrength(2f, 1f, 0.5f);

        public static Cost Price(int units) => new Cost(units * 25f, 0);
    }
}
