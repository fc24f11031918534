/*
 * Drives the guided scenario through the tutorial display manager and the tutorial state manager.
 * Each fact runs its private method in a fresh program. GuidedScenario starts the scenario from
 * the menu, waits out loading and five frames, then returns the game manager with its tutorial
 * state. One test follows the NEXT chain of messages and the locks each one opens. The other shows
 * that only some events advance a message, and that action counters decide whether a late message
 * appears.
 */
using System;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Xunit;

namespace StarDynasties.Tests.Game
{
    /// <summary>The guided scenario's messages (src/Source/GameData/TutorialStates.cs and their neighbours) as the
    /// tutorial display manager shows them: what each opens, and what moves the tutorial on.</summary>
    [Collection("Game session")]
    public class TutorialTests
    {
        private static (GameManager, TutorialStateManager) GuidedScenario()
        {
            FreshProgram.Start("click GUIDED SCENARIO");
            FreshProgram.WhileLoading();
            FreshProgram.Type("frames 5");
            // Found after the waits above, once the loaded scene holds a GameManager.
            var gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
            return (gameManager, gameManager.Game.TutorialStateManager);
        }

        [Fact]
        public void ClosingAMessageOpensItsLocksAndShowsTheNext() => FreshProgram.Run(typeof(TutorialTests), nameof(ClosingMessages));

        private static void ClosingMessages()
        {
            var (gameManager, tutorial) = GuidedScenario();
            // Showing a message directly opens its locks straight away: both health locks, but not
            // yet Suggestions.
            gameManager.TutorialDisplayManager.ShowMessage<HealthMessage>();
            Assert.True(tutorial.IsUnlocked(TutorialLock.Health) && tutorial.IsUnlocked(TutorialLock.HealthDetails));
            Assert.False(tutorial.IsUnlocked(TutorialLock.Suggestions));

            FreshProgram.Type("click NEXT");
            Assert.Equal(typeof(VassalLimitMessage), tutorial.CurrentlyShownMessageType);
            FreshProgram.Type("click NEXT");
            Assert.Equal(typeof(SuggestionsMessage), tutorial.CurrentlyShownMessageType);
            Assert.True(tutorial.IsUnlocked(TutorialLock.Suggestions));
            // EndTurn stays closed until the last message, which opens every lock.
            Assert.False(tutorial.IsUnlocked(TutorialLock.EndTurn));

            // Suggestions chains to the last message, which opens the whole interface and is kept as seen.
            FreshProgram.Type("click NEXT", "frames 1");
            Assert.Equal(typeof(HaveFunMessage), tutorial.CurrentlyShownMessageType);
            Assert.All(Enum.GetValues<TutorialLock>(), l => Assert.True(tutorial.IsUnlocked(l)));
            FreshProgram.Type("click NEXT", "frames 1");
            // Closing the last message leaves nothing shown, and it is recorded as seen.
            Assert.Null(tutorial.CurrentlyShownMessageType);
            Assert.True(tutorial.IsSeen<HaveFunMessage>());
        }

        [Fact]
        public void EventsAndCountersMoveTheTutorialOn() => FreshProgram.Run(typeof(TutorialTests), nameof(EventsAndCounters));

        private static void EventsAndCounters()
        {
            var (gameManager, tutorial) = GuidedScenario();
            gameManager.TutorialDisplayManager.ShowMessage<MembersMessage>();
            // SystemPanel is not the event this message waits for, so the same message stays
            // shown.
            tutorial.Trigger(TutorialEvent.SystemPanel);
            Assert.Equal(typeof(MembersMessage), tutorial.CurrentlyShownMessageType);
            // SelectPanel moves the tutorial on to the next message.
            tutorial.Trigger(TutorialEvent.SelectPanel);
            Assert.Equal(typeof(InheritanceMessage), tutorial.CurrentlyShownMessageType);
            Assert.False(tutorial.IsUnlocked(TutorialLock.TerritoryTab));
            // The TerritoryTab lock opens only once the player moves past the inheritance message.
            FreshProgram.Type("click NEXT", "frames 1");
            Assert.Equal(typeof(VictoryMessage), tutorial.CurrentlyShownMessageType);
            Assert.True(tutorial.IsUnlocked(TutorialLock.TerritoryTab));

            // After the tutorial, a player who triggers nearly every action at once is told of the other ways.
            gameManager.TutorialDisplayManager.ShowMessage<HaveFunMessage>();
            FreshProgram.Type("click NEXT", "frames 1");
            // With 17 actions triggered against 4 not triggered, a history event brings up no
            // message.
            for (int i = 0; i < 17; i++) tutorial.Increment(TutorialCounter.StarDynastiesActionsTriggered);
            for (int i = 0; i < 4; i++) tutorial.Increment(TutorialCounter.StarDynastiesActionsNotTriggered);
            tutorial.Trigger(TutorialEvent.HistoryEvent);
            Assert.Null(tutorial.CurrentlyShownMessageType);
            // Eight more make it 25 against 4, and the same event now shows the action triggering
            // message.
            for (int i = 0; i < 8; i++) tutorial.Increment(TutorialCounter.StarDynastiesActionsTriggered);
            tutorial.Trigger(TutorialEvent.HistoryEvent);
            Assert.Equal(typeof(ActionTriggeringMessage), tutorial.CurrentlyShownMessageType);
        }
    }
}
