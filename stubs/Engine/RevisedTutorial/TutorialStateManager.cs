// Stand-in for the Star Dynasties engine: the tutorial's state in a game: locks that open the interface
// step by step, events the front-end triggers, counters, the messages seen and the scenario's entities.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    public partial class TutorialStateManager
    {
        internal readonly HashSet<TutorialLock> Locked = new HashSet<TutorialLock>();
        internal readonly Dictionary<TutorialCounter, int> Counters = new Dictionary<TutorialCounter, int>();
        internal readonly HashSet<string> Seen = new HashSet<string>();
        internal readonly Dictionary<TutorialDataKey, EntityView> Data = new Dictionary<TutorialDataKey, EntityView>();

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
            if (Opens.TryGetValue(tutorialLock, out var opens))
                foreach (var open in opens) Unlock(open);
        }

        public void UnlockAll()
        {
            foreach (var tutorialLock in Locked.ToList()) Unlock(tutorialLock);
        }

        /// <summary>What the scenario makes of what the front-end tells it: the game's start cues the first message,
        /// a panel shown is a focus and a new panel, a panel closed is an unfocus, and so on.</summary>
        private static readonly Dictionary<TutorialEvent, TutorialEvent[]> Follows = new Dictionary<TutorialEvent, TutorialEvent[]>
        {
            [TutorialEvent.GameBegun] = new[] { TutorialEvent.Trigger_GameManagerInitialized },
            [TutorialEvent.EntityViewShown] = new[] { TutorialEvent.Focus, TutorialEvent.NewPanel, TutorialEvent.SelectPanel, TutorialEvent.Trigger_PanelOpened, TutorialEvent.Trigger_EntitySwitched },
            [TutorialEvent.PanelClosed] = new[] { TutorialEvent.Unfocus },
            [TutorialEvent.TabbedSubPanelsTabChanged] = new[] { TutorialEvent.SubPanel },
            [TutorialEvent.EndTurnClicked] = new[] { TutorialEvent.Trigger_UpdateStateChanged },
            [TutorialEvent.UpdateOrDeciscionOkToFirst] = new[] { TutorialEvent.Trigger_UpdateStateChanged },
            [TutorialEvent.RecentEventsOpened] = new[] { TutorialEvent.Trigger_EventTriggered, TutorialEvent.Trigger_UpdateStateChanged },
        };

        /// <summary>Locks that open others with them: ending the turn needs the bottom-right toolbar and its phases.</summary>
        private static readonly Dictionary<TutorialLock, TutorialLock[]> Opens = new Dictionary<TutorialLock, TutorialLock[]>
        {
            [TutorialLock.EndTurn] = new[] { TutorialLock.IntelView, TutorialLock.Phases },
        };

        public void Trigger(TutorialEvent tutorialEvent)
        {
            EventTriggered?.Invoke(tutorialEvent);
            if (IsTutorialGame && Follows.TryGetValue(tutorialEvent, out var follows))
                foreach (var follow in follows) EventTriggered?.Invoke(follow);
        }

        public void Increment(TutorialCounter counter) => Counters[counter] = GetValue(counter) + 1;

        public int GetValue(TutorialCounter counter) => Counters.TryGetValue(counter, out int value) ? value : 0;

        public void TrackSeen<T>() => Seen.Add(typeof(T).Name);

        public bool IsSeen<T>() => Seen.Contains(typeof(T).Name);

        public EntityView GetTutorialData(TutorialDataKey key) => Data.TryGetValue(key, out var value) ? value : null;
    }
}
