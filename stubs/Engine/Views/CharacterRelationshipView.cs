// Stand-in for the Star Dynasties engine: what one character thinks of another: the approval and the
// feelings it is made of, computed from the state when asked.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterRelationshipView
    {
        internal CharacterRelationshipView(CharacterView from, CharacterView to)
        {
            From = from;
            To = to;
        }

        internal CharacterView From { get; }

        internal CharacterView To { get; }

        public float Approval => From.ApprovalTo(To);

        /// <summary>The feelings behind the approval; with details, each carries the feelings it is made of.</summary>
        public IEnumerable<Feeling> GetOpinionHierarchy(bool withDetails = true) => From.OpinionFeelings(To, withDetails);
    }
}
