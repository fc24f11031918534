// Stand-in for the Star Dynasties engine: the arguments of the game's events about the player's updates,
// decisions, actions and star system choices.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    public sealed partial class PlayerUpdateSetEventArgs : EventArgs
    {
        internal PlayerUpdateSetEventArgs(VisibleUpdate update) => PlayerUpdate = update;

        public VisibleUpdate PlayerUpdate { get; }
    }

    public sealed partial class PlayerDecisionSetEventArgs : EventArgs
    {
        internal PlayerDecisionSetEventArgs(VisibleUpdate update, DecisionView decision)
        {
            DecisionUpdate = update;
            Decision = decision;
        }

        public VisibleUpdate DecisionUpdate { get; }
        public DecisionView Decision { get; }
    }

    public sealed partial class PlayerActionCompletedEventArgs : EventArgs
    {
    }

    public sealed partial class PlayerChooseStarSystemRequestEventArgs : EventArgs
    {
        internal PlayerChooseStarSystemRequestEventArgs(IList<StarSystemView> candidates, LazyText text, bool canCancel)
        {
            CandidateList = candidates;
            Text = text;
            CanCancel = canCancel;
        }

        public IList<StarSystemView> CandidateList { get; }
        public LazyText Text { get; }
        public bool CanCancel { get; }
    }
}
