// Stand-in for the Star Dynasties engine: the cost of an action or a purchase, in money and action points,
// paid by the character from its wealth and action points.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Currencies
{
    public sealed partial class Cost
    {
        internal readonly float Money;
        internal readonly int ActionPoints;

        public Cost(float money, int actionPoints)
        {
            Money = money;
            ActionPoints = actionPoints;
        }

        public bool IsFree => Money <= 0 && ActionPoints <= 0;

        public bool CanPay(CharacterView payer) =>
            payer != null && payer.Wealth >= Money && payer.ActionPoints >= ActionPoints;

        internal void Pay(CharacterView payer)
        {
            payer.Wealth -= Money;
            payer.ActionPoints -= ActionPoints;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Money > 0) parts.Add("$" + Money.ToString("n0"));
            if (ActionPoints > 0) parts.Add(ActionPoints + " AP");
            return parts.Count == 0 ? "Free" : string.Join(", ", parts);
        }
    }
}
