// Stand-in for the Star Dynasties engine: a house's income this turn (see Orders.Economy.Income).
using Telmetra.StarDynasties.Engine.Orders.Economy;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class HouseView
    {
        public float FinalIncomeThisTick => Income.Of(this);
    }
}
