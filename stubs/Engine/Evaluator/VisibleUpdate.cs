// Stand-in for the Star Dynasties engine: an update, something that happened in the galaxy as the player
// sees it: when and where, who was involved and how they feel about it, the moral judgements and status
// changes it brought, and the chain of updates (graph) it belongs to.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Messages;
using Telmetra.StarDynasties.Engine.Graphs.Story;

namespace Telmetra.StarDynasties.Engine.Evaluator
{
    public sealed partial class VisibleUpdate
    {
        public sealed class CharacterEmotionalImpact
        {
            internal CharacterEmotionalImpact(CharacterView character, float happiness)
            {
                Character = character;
                AggregateHappiness = happiness;
            }

            public CharacterView Character { get; }
            /// <summary>The change of happiness the update brought the character (-1 to 1).</summary>
            public float AggregateHappiness { get; }
            public IEnumerable<Feeling> InitialEmotions => Enumerable.Empty<Feeling>();
        }

        private readonly object[] title, summary, description;
        private readonly string[] parameters;
        internal readonly List<VisibleUpdate> Children = new List<VisibleUpdate>();

        internal VisibleUpdate(string name, WorldTime time, StarSystemView location, int importance,
            object[] title, object[] summary, object[] description, VisibleUpdate cause, params string[] parameters)
        {
            Name = name;
            TimeOccurred = time;
            Location = location;
            Importance = importance;
            this.title = title;
            this.summary = summary;
            this.description = description;
            this.parameters = parameters;
            Graph = cause?.Graph ?? new VisibleUpdateGraph();
            if (cause == null) Graph.Roots.Add(this); else cause.Children.Add(this);
            Graph.Count++;
        }

        public string Name { get; }
        public WorldTime TimeOccurred { get; }
        public StarSystemView Location { get; }
        /// <summary>1 (trivial) to 5 (momentous).</summary>
        public int Importance { get; }
        public VisibleUpdateGraph Graph { get; }
        public IList<VisibleUpdate> ChildList => Children;
        public bool HasContext => Graph.Count > 1;

        public LazyText Title => LazyText.Get(title);
        public LazyText Summary => LazyText.Get(summary);
        public LazyText Description => LazyText.Get(description);

        public IList<CharacterView> RelatedCharacterViewList { get; } = new List<CharacterView>();
        public IList<CharacterEmotionalImpact> RelatedCharacterEmotionalImpactList { get; } = new List<CharacterEmotionalImpact>();
        public IList<MoralActOutcomeView> MoralActOutcomeList { get; } = new List<MoralActOutcomeView>();
        public IList<SocialStatusEventView> StatusEventList { get; } = new List<SocialStatusEventView>();

        public bool IsRelatedToPC => RelatedCharacterViewList.Any(c => c.IsPlayerCharacter);

        public bool HasParameter(string parameter) => parameters.Contains(parameter);

        /// <summary>Why the player was shown it: set when it concerns the player's house.</summary>
        internal string ShownBecause { get; set; }

        public bool HasShownExplanation => ShownBecause != null;

        public void AppendShownExplanation(LazyText text) => UpdateMessages.AppendShownExplanation(text, ShownBecause);

        /// <summary>Adds an involved character with the change of happiness the update brings them.</summary>
        internal VisibleUpdate Involve(CharacterView character, float happiness)
        {
            if (character == null || RelatedCharacterViewList.Contains(character)) return this;
            RelatedCharacterViewList.Add(character);
            RelatedCharacterEmotionalImpactList.Add(new CharacterEmotionalImpact(character, happiness));
            return this;
        }

        public override string ToString() => Summary.ToString();
    }

    /// <summary>The updates that follow from one another (a cause and what came of it).</summary>
    public sealed partial class VisibleUpdateGraph
    {
        public int ID { get; } = StoryGraphs.NextId();
        internal readonly List<VisibleUpdate> Roots = new List<VisibleUpdate>();
        internal int Count;

        public IList<VisibleUpdate> UpdateTreeList => Roots;
    }
}
