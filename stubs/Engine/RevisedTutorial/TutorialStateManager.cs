// Stand-in for the Star Dynasties engine: the tutorial's state in a game: locks that open the interface
// step by step, events the front-end triggers, counters, the messages seen, the scenario's entities and
// its happenings (TutorialScenario).
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    public partial class TutorialStateManager
    {
        internal readonly HashSet<TutorialLock> Locked = new HashSet<TutorialLock>();
        internal readonly Dictionary<TutorialCounter, int> Counters = new Dictionary<TutorialCounter, int>();
        internal readonly HashSet<string> Seen = new HashSet<string>();
        internal readonly Dictionary<TutorialDataKey, EntityView> Data = new Dictionary<TutorialDataKey, EntityView>();
        /// <summary>The scenario's happenings that are due, each with whether it has happened.</summary>
        internal readonly Dictionary<string, bool> Happenings = new Dictionary<string, bool>();
        internal readonly GameState State;
        /// <summary>While the world moves (a turn's rules), what the game raises waits for the player's turn.</summary>
        private List<TutorialEvent> held;

        internal TutorialStateManager(GameState state) => State = state;

        /// <summary>A tutorial game starts with every lock closed; other games with every lock open.</summary>
        public bool IsTutorialGame { get; internal set; }

        /// <summary>The type of the tutorial message on screen, kept so a loaded game shows it again.</summary>
        public Type CurrentlyShownMessageType { get; set; }

        public event Action<TutorialLock> LockUnlocked;

        public event Action<TutorialEvent> EventTriggered;

        internal void LockAll()
        {
            foreach (TutorialLock tutorialLock in Enum.GetValues(typeof(TutorialLock))) Locked.Add(tutorialLock);
        }

        public bool IsUnlocked(TutorialLock tutorialLock) => !Locked.Contains(tutorialLock);

        public void Lock(TutorialLock tutorialLock) => Locked.Add(tutorialLock);

        public void Unlock(TutorialLock tutorialLock)
        {
            if (!Locked.Remove(tutorialLock)) return;
            LockUnlocked?.Invoke(tutorialLock);
            if (IsTutorialGame) TutorialScenario.Unlocked(State, tutorialLock);
            if (Opens.TryGetValue(tutorialLock, out var opens))
                foreach (var open in opens) Unlock(open);
        }

        public void UnlockAll()
        {
            foreach (var tutorialLock in Locked.ToList()) Unlock(tutorialLock);
        }

        /// <summary>What the scenario makes of what the front-end tells it: the game's start cues the first message,
        /// a panel shown is a focus and a new panel, a panel closed is an unfocus, an update or decision set before the
        /// player changes the update state (the one before it closed), the player back from an action or event is out
        /// of the system menu, and so on.</summary>
        private static readonly Dictionary<TutorialEvent, TutorialEvent[]> Follows = new Dictionary<TutorialEvent, TutorialEvent[]>
        {
            [TutorialEvent.GameBegun] = new[] { TutorialEvent.Trigger_GameManagerInitialized },
            [TutorialEvent.EntityViewShown] = new[] { TutorialEvent.Focus, TutorialEvent.NewPanel, TutorialEvent.SelectPanel, TutorialEvent.Trigger_PanelOpened, TutorialEvent.Trigger_EntitySwitched },
            [TutorialEvent.PanelClosed] = new[] { TutorialEvent.Unfocus },
            [TutorialEvent.TabbedSubPanelsTabChanged] = new[] { TutorialEvent.SubPanel, TutorialEvent.Trigger_LeftPanelModeChanged, TutorialEvent.ClickedHistoryTab },
            [TutorialEvent.EndTurnClicked] = new[] { TutorialEvent.Trigger_UpdateStateChanged },
            [TutorialEvent.UpdateOrDeciscionOkToFirst] = new[] { TutorialEvent.Trigger_UpdateStateChanged },
            [TutorialEvent.PlayerStatusUpdated] = new[] { TutorialEvent.Trigger_UpdateStateChanged, TutorialEvent.EventClosed, TutorialEvent.CharacterPanel },
            [TutorialEvent.RecentEventsOpened] = new[] { TutorialEvent.Trigger_EventTriggered, TutorialEvent.Trigger_UpdateStateChanged },
            [TutorialEvent.ExitedSystemMenu] = new[] { TutorialEvent.SystemPanel },
            [TutorialEvent.Contrasted] = new[] { TutorialEvent.ContrastCharacter },
            [TutorialEvent.ViewVictoryPredictor] = new[] { TutorialEvent.SelectBottom },
            [TutorialEvent.PlayerInCombat] = new[] { TutorialEvent.Trigger_ActiveDukeSelected },
        };

        /// <summary>Locks that open others with them, for the same part of the screen: ending the turn needs the bottom-right
        /// toolbar and its phases, the systems the map's stars, the events the update panels' buttons, and so on. Autosave and
        /// the tutorial's tactics stay locked to the end of the scenario.</summary>
        private static readonly Dictionary<TutorialLock, TutorialLock[]> Opens = new Dictionary<TutorialLock, TutorialLock[]>
        {
            [TutorialLock.StarSystems] = new[] { TutorialLock.Systems, TutorialLock.Memorial },
            [TutorialLock.RightClickOnNonSystemSpace] = new[] { TutorialLock.ExploreGalaxy },
            [TutorialLock.RightClickOnColonizedSpace] = new[] { TutorialLock.ControllableStarSystems },
            [TutorialLock.EndTurn] = new[] { TutorialLock.IntelView, TutorialLock.Phases, TutorialLock.BottomRightToolbar },
            [TutorialLock.Events] = new[] { TutorialLock.CanCloseSandboxOption, TutorialLock.InSimulation_HideUnhideGui, TutorialLock.ButtonToggleUpdateMode },
            [TutorialLock.Actions] = new[] { TutorialLock.BottomLeftToolbar },
            [TutorialLock.Battles] = new[] { TutorialLock.CombatJoinVassals, TutorialLock.CombatAttackerLaunches_mercsShow },
            [TutorialLock.Modifiers] = new[] { TutorialLock.CombatJoin },
            [TutorialLock.WarActions] = new[] { TutorialLock.CombatMercsBought_Opens_Launch, TutorialLock.CombatDefendersMove3_Opens_Retreat_AND_unlocks_clicking },
            [TutorialLock.Suggestions] = new[] { TutorialLock.Strengthen, TutorialLock.SubsequentSuggestions },
        };

        public void Trigger(TutorialEvent tutorialEvent)
        {
            if (held != null)
            {
                if (!held.Contains(tutorialEvent)) held.Add(tutorialEvent);
                return;
            }
            EventTriggered?.Invoke(tutorialEvent);
            if (!IsTutorialGame) return;
            if (Follows.TryGetValue(tutorialEvent, out var follows))
                foreach (var follow in follows) EventTriggered?.Invoke(follow);
            TutorialScenario.Triggered(State, tutorialEvent);
        }

        /// <summary>The world moves: what the game raises is held, each event once, ...</summary>
        internal void Hold() => held ??= new List<TutorialEvent>();

        /// <summary>... until the player's turn starts.</summary>
        internal void Release()
        {
            var events = held;
            held = null;
            if (events != null)
                foreach (var tutorialEvent in events) Trigger(tutorialEvent);
        }

        public void Increment(TutorialCounter counter) => Counters[counter] = GetValue(counter) + 1;

        public int GetValue(TutorialCounter counter) => Counters.TryGetValue(counter, out int value) ? value : 0;

        public void TrackSeen<T>() => Seen.Add(typeof(T).Name);

        public bool IsSeen<T>() => Seen.Contains(typeof(T).Name);

        public EntityView GetTutorialData(TutorialDataKey key) => Data.TryGetValue(key, out var value) ? value : null;
    }
}
