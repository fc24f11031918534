// Stand-in for the Star Dynasties engine: a decision the player must take, its choices with their costs
// and consequences; choosing one applies its outcome to the state.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Currencies;
using Telmetra.StarDynasties.Engine.Decisions;

namespace Telmetra.StarDynasties.Engine.Views
{
    public sealed partial class DecisionView
    {
        public sealed class ChoiceView
        {
            private readonly object[] title, description;
            internal readonly Action Apply;
            internal readonly CharacterView Chooser;

            internal ChoiceView(CharacterView chooser, object[] title, object[] description, Cost cost, Action apply)
            {
                Chooser = chooser;
                this.title = title;
                this.description = description;
                Cost = cost;
                Apply = apply;
            }

            public LazyText Title => LazyText.Get(title);
            public LazyText Description => LazyText.Get(description);
            public Cost Cost { get; }
            public bool IsFree => Cost.IsFree;
            public bool CanPayCost => Cost.CanPay(Chooser);
            /// <summary>Set when the choice cannot be taken whatever the cost.</summary>
            public bool IsDisabled { get; internal set; }
            public IEnumerable<MoralActOutcomeView> MoralActOutcomes => Outcomes;
            public IEnumerable<SocialStatusEventView> SocialStatusEvents => StatusEvents;
            public IEnumerable<CharacterView> RelatedCharacters => Related;
            public IEnumerable<SuggestedInfoView> SuggestedInfo => Related.Select(c => new SuggestedInfoView(c));
            internal readonly List<MoralActOutcomeView> Outcomes = new List<MoralActOutcomeView>();
            internal readonly List<SocialStatusEventView> StatusEvents = new List<SocialStatusEventView>();
            internal readonly List<CharacterView> Related = new List<CharacterView>();

            public override string ToString() => Title.ToString();
        }

        internal readonly List<ChoiceView> Choices = new List<ChoiceView>();

        internal DecisionView(VisibleUpdate update) => Update = update;

        internal VisibleUpdate Update { get; }
        internal ChoiceView Chosen { get; private set; }

        public IEnumerable<ChoiceView> GetChoices() => Choices;

        /// <summary>Takes the choice: pays its cost and applies its outcome (once).</summary>
        public void SetChoice(ChoiceView choice)
        {
            if (Chosen != null || choice == null || !Choices.Contains(choice) || choice.IsDisabled || !choice.CanPayCost) return;
            Chosen = choice;
            choice.Cost.Pay(choice.Chooser);
            foreach (var outcome in choice.Outcomes) Update.MoralActOutcomeList.Add(outcome);
            foreach (var status in choice.StatusEvents) Update.StatusEventList.Add(status);
            choice.Apply();
            choice.Chooser.State.Tutorial.Trigger(RevisedTutorial.TutorialEvent.Resolved);
        }

        /// <summary>Used when the player moves on without choosing: the first choice that can be taken.</summary>
        internal void ChooseDefault() => SetChoice(DecisionRules.DefaultChoice(this));
    }
}
