// Stand-in for the Star Dynasties engine: the order of the rules of a turn, once world time has advanced:
// income, action points, the tutorial scenario's happenings, recovery from losses, births and deaths, the
// heir's match, the AI, the measures.
using Telmetra.StarDynasties.Engine.AI;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;
using Telmetra.StarDynasties.Engine.Orders.Economy;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Events;
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Tempus
{
    internal static class TurnRules
    {
        public static void Run(GameState state)
        {
            Income.Pay(state);
            foreach (var character in state.Characters) character.ActionPoints = character.ActionPointsPerTurn;
            state.Tutorial.Trigger(TutorialEvent.PointsAllocated);
            TutorialScenario.TurnRules(state);
            state.RecoverSystemLosses();
            LifeEvents.Raise(state);
            if (state.Tick % Periods.MarriageSearch == 0) state.SeekMatchForHeir();
            GameAI.RunTurn(state);
            state.RecordStats();
        }
    }
}
