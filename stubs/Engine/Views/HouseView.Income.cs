// Stand-in for the Star Dynasties engine: a house's income: each star system it rules brings 10 a turn,
// paid to the head of the house.
using System.Linq;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class HouseView
    {
        internal const float IncomePerSystem = 10f;

        public float FinalIncomeThisTick => Systems.Count() * IncomePerSystem;
    }
}
