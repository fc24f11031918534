// Stand-in for the Star Dynasties engine: the game's part for the player's actions, updates and decisions:
// doing an action (at once, or after the player has chosen its star system), and the player's queue of
// updates and decisions ("story mode" while any is left to see).
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.GameplayComponents.GalacticCouncilGroups;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    public partial class Game
    {
        private EventHandler<PlayerUpdateSetEventArgs> playerUpdateSet;
        private EventHandler<PlayerDecisionSetEventArgs> playerDecisionSet;
        private bool isHeadShown;
        private CharacterActionView actionAwaitingSystem;

        public event EventHandler<PlayerUpdateSetEventArgs> PlayerUpdateSet
        {
            add { (State.PlayerQueueChanged, State.PlayerActionOver) = (ShowQueueHead, ActionOver); playerUpdateSet += value; }
            remove => playerUpdateSet -= value;
        }

        public event EventHandler<PlayerDecisionSetEventArgs> PlayerDecisionSet
        {
            add { (State.PlayerQueueChanged, State.PlayerActionOver) = (ShowQueueHead, ActionOver); playerDecisionSet += value; }
            remove => playerDecisionSet -= value;
        }

        public event EventHandler<PlayerActionCompletedEventArgs> PlayerActionCompleted;

        public event EventHandler<PlayerChooseStarSystemRequestEventArgs> PlayerChooseStarSystemRequested;

        /// <summary>True while updates or decisions wait for the player; the player acts when they are seen.</summary>
        public bool IsInStoryMode => State.PlayerQueue.Count > 0;

        /// <summary>Shows the player the first update or decision waiting (if it is not shown already).</summary>
        public void StartStoryModeTurn() => ShowQueueHead();

        private void ShowQueueHead()
        {
            if (isHeadShown || State.PlayerQueue.Count == 0 || !IsInPlayerTurn) return;
            isHeadShown = true;
            var (update, decision) = State.PlayerQueue[0];
            State.Tutorial.Trigger(TutorialEvent.Trigger_EventTriggered);
            State.Tutorial.Trigger(TutorialEvent.UpdateShown);
            if (decision != null) playerDecisionSet?.Invoke(this, new PlayerDecisionSetEventArgs(update, decision));
            else playerUpdateSet?.Invoke(this, new PlayerUpdateSetEventArgs(update));
        }

        /// <summary>The player has seen the shown update (a decision left open takes its first possible choice); the next one follows.</summary>
        public void CurrentUpdateOrDecisionSeen()
        {
            if (State.PlayerQueue.Count == 0) return;
            var decision = State.PlayerQueue[0].Decision;
            State.PlayerQueue.RemoveAt(0);
            isHeadShown = false;
            if (decision != null && decision.Chosen == null) decision.ChooseDefault();
            ShowQueueHead();
            ActionOver();
        }

        /// <summary>Once nothing is left to see nor any battle of the player's going on, the player may act again.</summary>
        private void ActionOver()
        {
            if (IsInPlayerTurn && !IsInStoryMode && CanSave()) PlayerActionCompleted?.Invoke(this, new PlayerActionCompletedEventArgs());
        }

        /// <summary>This turn's updates, most recent last.</summary>
        public TurnSummaryList GetTurnSummary() => new TurnSummaryList(State.TurnSummary());

        /// <summary>Does the player's action now; an action on a star system to be chosen first asks the player which.</summary>
        public void SetNextPlayerAction(CharacterActionView action)
        {
            if (!IsStatic || action == null || action.Actor != State.PlayerCharacter) return;
            if (action.Kind == ActionKind.Attack) State.Tutorial.Trigger(TutorialEvent.Trigger_StartAttackButtonPressed);
            if (action.NeedsSystemChoice)
            {
                var candidates = State.StarSystems.Where(s => action.WhyNot(s) == null).ToList();
                if (candidates.Count > 0)
                {
                    actionAwaitingSystem = action;
                    PlayerChooseStarSystemRequested?.Invoke(this, new PlayerChooseStarSystemRequestEventArgs(action, candidates,
                        LazyText.Get("Choose the star system: ", action.GetTitle(null)), true));
                    return;
                }
            }
            action.Execute(null);
            Complete();
        }

        /// <summary>The player's answer to PlayerChooseStarSystemRequested; null cancels.</summary>
        public void SetPlayerStarSystemChoice(StarSystemView system)
        {
            var action = actionAwaitingSystem;
            actionAwaitingSystem = null;
            if (action == null) return;
            if (system != null) action.Execute(system);
            Complete();
        }

        private void Complete()
        {
            PlayerActionCompleted?.Invoke(this, new PlayerActionCompletedEventArgs());
            ShowQueueHead();
        }

        partial void OnTickAdvanced()
        {
            State.Tutorial.Hold();
            Profiling.Run("Turn rules", State.RunTurnRules);
            if (Victory.HasPlayerWon(State)) End();
        }

        partial void OnPlayerTurnStarting()
        {
            State.Tutorial.Release();
            isHeadShown = false;
            ShowQueueHead();
        }
    }
}
