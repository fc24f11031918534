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
            if (Locked.Remove(tutorialLock)) LockUnlocked?.Invoke(tutorialLock);
        }

        public void UnlockAll()
        {
            foreach (var tutorialLock in Locked.ToList()) Unlock(tutorialLock);
        }

        /// <summary>In a tutorial game, the game's start cues the scenario's first message.</summary>
        public void Trigger(TutorialEvent tutorialEvent)
        {
            EventTriggered?.Invoke(tutorialEvent);
            if (tutorialEvent == TutorialEvent.GameBegun && IsTutorialGame) EventTriggered?.Invoke(TutorialEvent.Trigger_GameManagerInitialized);
        }

        public void Increment(TutorialCounter counter) => Counters[counter] = GetValue(counter) + 1;

        public int GetValue(TutorialCounter counter) => Counters.TryGetValue(counter, out int value) ? value : 0;

        public void TrackSeen<T>() => Seen.Add(typeof(T).Name);

        public bool IsSeen<T>() => Seen.Contains(typeof(T).Name);

        public EntityView GetTutorialData(TutorialDataKey key) => Data.TryGetValue(key, out var value) ? value : null;
    }
}
