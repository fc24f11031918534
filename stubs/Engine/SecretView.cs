// Stand-in for the Star Dynasties engine: a secret: a crime someone committed against someone, which gets
// harder to uncover as time passes; the player knows the secrets of crimes done by or to the player's realm.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;

namespace Telmetra.StarDynasties.Engine
{
    public sealed partial class SecretView
    {
        private readonly object[] summary;

        internal SecretView(CharacterView perpetrator, CharacterView victim, WorldTime time, object[] summary)
        {
            Perpetrators = new[] { perpetrator };
            Victims = victim == null ? new CharacterView[0] : new[] { victim };
            Time = time;
            this.summary = summary;
        }

        internal WorldTime Time { get; }
        public IEnumerable<CharacterView> Perpetrators { get; }
        public IEnumerable<CharacterView> Victims { get; }
        public LazyText Summary => LazyText.Get(summary);

        /// <summary>1 (easy) to 3 (hard): it gets harder every two turns.</summary>
        private int Difficulty
        {
            get
            {
                foreach (var p in Perpetrators) return System.Math.Min(3, 1 + (p.State.Tick - Time.Tick) / Periods.SecretHardening);
                return 3;
            }
        }

        public ITextElement EffectiveDiscoveryDifficulty =>
            new SimpleTextElement(Difficulty == 1 ? "Easy" : Difficulty == 2 ? "Moderate" : "Hard", LazyText.Get("Discovery difficulty ", Difficulty, " of 3"));

        public LazyText DifficultyRules => LazyText.Get("A secret starts easy to discover and gets harder every two turns.");

        public LazyText ChanceText => LazyText.Get("Chance of discovery each turn: <v>", 30 / Difficulty, "%</v>");

        public override string ToString() => Summary.ToString();
    }
}
