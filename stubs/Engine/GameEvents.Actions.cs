// Stand-in for the Star Dynasties engine: the arguments of the game's events about the player's updates,
// decisions, actions and star system choices.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Actions;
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
        private readonly CharacterActionView action;

        internal PlayerChooseStarSystemRequestEventArgs(CharacterActionView action, IList<StarSystemView> candidates, LazyText text, bool canCancel)
        {
            this.action = action;
            CandidateList = candidates;
            Text = text;
            CanCancel = canCancel;
        }

        public IList<StarSystemView> CandidateList { get; }
        public LazyText Text { get; }
        public bool CanCancel { get; }

        public bool IsValid(StarSystemView system) => action.WhyNot(system) == null;

        /// <summary>What choosing the system would mean, or why it cannot be chosen.</summary>
        public void AppendInfo(StarSystemView system, LazyText text)
        {
            var whyNot = action.WhyNot(system);
            if (whyNot != null) text.Append("<nv>", whyNot, "</nv>");
            else text.Append(action.GetTitle(null).TrimEnd('.'), " ", system, System.Environment.NewLine, "Ruler: ", system.CurrentRuler, System.Environment.NewLine, "Strength: ", action.Actor.State.SystemStrength(system));
        }
    }
}
