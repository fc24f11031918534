// Stand-in for the Star Dynasties engine: what the galaxy view tells the player about progress: suggestions,
// known secrets, and the history of the progress measures.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.ModProviders;
using Telmetra.StarDynasties.Engine.Views.Calculators;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class GalaxyView
    {
        public IEnumerable<IPlayerSuggestion> Suggestions => SuggestionProvider.For(State).ToList();

        public IEnumerable<SecretView> KnownSecrets => State.Secrets.Where(s =>
            s.Perpetrators.Concat(s.Victims).Any(c => c.House == State.PlayerHouse || c.Faction != null && c.Faction == State.PlayerFaction)).ToList();

        /// <summary>The measure at the end of each past turn, then now.</summary>
        public PooledList<float> GetStats(ProgressStatType type)
        {
            var list = PooledList<float>.Get();
            if (State.StatHistory.TryGetValue(type, out var history)) list.AddRange(history);
            list.Add(ProgressCalculator.Stat(State, type));
            return list;
        }
    }
}
