// Stand-in for the Star Dynasties engine: the measures of the player's progress, read from the state.
using System.Linq;
using Telmetra.StarDynasties.Engine.GameplayComponents.GalacticCouncilGroups;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Engine.Views.Calculators
{
    internal static class ProgressCalculator
    {
        public static float Stat(GameState state, ProgressStatType type)
        {
            var house = state.PlayerHouse;
            if (house == null) return 0f;
            switch (type)
            {
                case ProgressStatType.Territory: return Victory.Controlled(state);
                case ProgressStatType.Power: return house.Systems.Sum(s => state.SystemStrength(s).Total);
                case ProgressStatType.Bloodline: return house.Members.Count(m => m.IsAlive);
                case ProgressStatType.Income: return house.FinalIncomeThisTick;
                case ProgressStatType.Stability: return 100f - 10f * state.StarSystems.Count(s => s.Faction == state.PlayerFaction && state.SystemLosses.ContainsKey(s));
                case ProgressStatType.Happiness:
                    return 50f + 50f * state.UpdateLog.Where(u => u.TimeOccurred.Tick == state.Tick)
                        .SelectMany(u => u.RelatedCharacterEmotionalImpactList).Where(i => i.Character == state.PlayerCharacter).Sum(i => i.AggregateHappiness);
                default:
                    return Stat(state, ProgressStatType.Territory) * 10f + Stat(state, ProgressStatType.Bloodline) * 5f
                        + Stat(state, ProgressStatType.Power) + (state.PlayerCharacter?.Wealth ?? 0f) / 10f;
            }
        }
    }
}
