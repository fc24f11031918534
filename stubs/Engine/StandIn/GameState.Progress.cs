// Stand-in for the Star Dynasties engine: the state's part for the player's progress: the measures recorded
// each turn, the secrets of crimes, and victory (the player's realm holding enough star systems).
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        /// <summary>The systems the player's realm must hold to win (as many as there are, if fewer).</summary>
        internal const int VictorySystems = 58;

        internal readonly Dictionary<ProgressStatType, List<float>> StatHistory = new Dictionary<ProgressStatType, List<float>>();
        internal readonly List<SecretView> Secrets = new List<SecretView>();

        internal int ControlledSystems =>
            PlayerLeague != null && PlayerLeague.ArchonHouse == PlayerHouse ? StarSystems.Count(s => s.League == PlayerLeague)
            : PlayerFaction != null ? StarSystems.Count(s => s.Faction == PlayerFaction) : StarSystems.Count(s => s.RulingHouse == PlayerHouse);

        internal bool HasPlayerWon => PlayerCharacter != null && ControlledSystems >= Math.Min(VictorySystems, StarSystems.Count(s => s.IsColonized));

        internal float CurrentStat(ProgressStatType type)
        {
            var house = PlayerHouse;
            if (house == null) return 0f;
            switch (type)
            {
                case ProgressStatType.Territory: return ControlledSystems;
                case ProgressStatType.Power: return house.Systems.Sum(s => SystemStrength(s).Total);
                case ProgressStatType.Bloodline: return house.Members.Count(m => m.IsAlive);
                case ProgressStatType.Income: return house.FinalIncomeThisTick;
                case ProgressStatType.Stability: return 100f - 10f * StarSystems.Count(s => s.Faction == PlayerFaction && SystemLosses.ContainsKey(s));
                case ProgressStatType.Happiness:
                    return 50f + 50f * UpdateLog.Where(u => u.TimeOccurred.Tick == Tick)
                        .SelectMany(u => u.RelatedCharacterEmotionalImpactList).Where(i => i.Character == PlayerCharacter).Sum(i => i.AggregateHappiness);
                default:
                    return CurrentStat(ProgressStatType.Territory) * 10f + CurrentStat(ProgressStatType.Bloodline) * 5f
                        + CurrentStat(ProgressStatType.Power) + (PlayerCharacter?.Wealth ?? 0f) / 10f;
            }
        }

        /// <summary>Records the measures of the turn that just ended.</summary>
        private void RecordStats()
        {
            foreach (ProgressStatType type in Enum.GetValues(typeof(ProgressStatType)))
            {
                if (!StatHistory.TryGetValue(type, out var history)) StatHistory[type] = history = new List<float>();
                history.Add(CurrentStat(type));
            }
        }

        /// <summary>A crime leaves a secret.</summary>
        internal void AddSecret(Views.CharacterView perpetrator, Views.CharacterView victim, object[] summary) =>
            Secrets.Add(new SecretView(perpetrator, victim, CurrentTime, summary));
    }
}
