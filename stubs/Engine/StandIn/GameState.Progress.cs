// Stand-in for the Star Dynasties engine: the state's part for the player's progress: the measures recorded
// each turn and the secrets of crimes.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Views.Calculators;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        internal readonly Dictionary<ProgressStatType, List<float>> StatHistory = new Dictionary<ProgressStatType, List<float>>();
        internal readonly List<SecretView> Secrets = new List<SecretView>();

        /// <summary>Records the measures of the turn that just ended.</summary>
        internal void RecordStats()
        {
            foreach (ProgressStatType type in Enum.GetValues(typeof(ProgressStatType)))
            {
                if (!StatHistory.TryGetValue(type, out var history)) StatHistory[type] = history = new List<float>();
                history.Add(ProgressCalculator.Stat(this, type));
            }
            Tutorial.Trigger(RevisedTutorial.TutorialEvent.HistoryEvent);
        }

        /// <summary>A crime leaves a secret.</summary>
        internal void AddSecret(Views.CharacterView perpetrator, Views.CharacterView victim, object[] summary) =>
            Secrets.Add(new SecretView(perpetrator, victim, CurrentTime, summary));
    }
}
