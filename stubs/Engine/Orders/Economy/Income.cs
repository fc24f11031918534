// Stand-in for the Star Dynasties engine: income: each star system a house rules brings 10 a turn, paid to its head.
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Orders.Economy
{
    internal static class Income
    {
        public const float PerSystem = 10f;

        public static float Of(HouseView house) => house.Systems.Count() * PerSystem;

        public static void Pay(GameState state)
        {
            foreach (var house in state.Houses)
                if (house.CurrentHead != null) house.CurrentHead.Wealth += Of(house);
        }
    }
}
