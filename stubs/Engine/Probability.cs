// Stand-in for the Star Dynasties engine: random outcomes drawn from a given random source.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telmetra.StarDynasties.Engine
{
    public partial class Probability
    {
        private readonly Random Random;

        public Probability(Random random) { Random = random; }

        /// <summary>An index drawn with chances in proportion to the weights.</summary>
        public int WeightedOutcome(IList<double> weights)
        {
            double roll = Random.NextDouble() * weights.Sum();
            for (int i = 0; i < weights.Count; i++)
            {
                roll -= weights[i];
                if (roll < 0) return i;
            }
            return weights.Count - 1;
        }
    }
}
