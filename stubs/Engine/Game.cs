// Stand-in for the Star Dynasties engine: a running game over the stand-in's state: the player-turn cycle,
// world time and the game's events. Events are raised on the caller's thread; the front-end queues them.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    public partial class Game
    {
        internal readonly GameState State;

        internal Game(GameState state)
        {
            State = state;
            GalaxyView = new GalaxyView(state);
        }

        /// <summary>The ID of the dynasty this game belongs to; kept across saves.</summary>
        public string ID => State.GameID;

        public int Seed => State.Seed;

        public GalaxyView GalaxyView { get; }

        public TutorialStateManager TutorialStateManager => State.Tutorial;

        internal bool IsRunning { get; private set; }

        /// <summary>True while the player's turn waits for the player (the world does not move).</summary>
        public bool IsInPlayerTurn { get; private set; }

        /// <summary>True while the world is not moving, so the front-end may read and act.</summary>
        public bool IsStatic => !IsRunning || IsInPlayerTurn;

        /// <summary>The player may save, or act, while the world waits, nothing waits in the player's queue (a save
        /// does not keep it), no action of the player waits for its star system and no battle is being prepared or fought.</summary>
        public bool CanSave() => IsStatic && !IsInStoryMode && actionAwaitingSystem == null && State.CombatBuildup.Current == null && State.CombatResolution.Current == null;

        public event EventHandler<PlayerTurnStartedEventArgs> PlayerTurnStarted;

        public event EventHandler<GameTickStartingEventArgs> GameTickStarting;

        public event EventHandler<GameEndingEventArgs> GameEnding;

        /// <summary>Runs the game from its current tick, which starts (GameTickStarting) and goes on to the player's turn.</summary>
        public void Start()
        {
            if (IsRunning) return;
            IsRunning = true;
            GameTickStarting?.Invoke(this, new GameTickStartingEventArgs(State.Tick));
            StartPlayerTurn();
        }

        public void Stop()
        {
            if (!IsRunning) return;
            IsRunning = false;
            IsInPlayerTurn = false;
        }

        /// <summary>Ends the player's turn: world time advances one tick, the rules of the turn run, and the next turn starts.</summary>
        public void EndPlayerTurn()
        {
            if (!IsInPlayerTurn) return;
            IsInPlayerTurn = false;
            Tick();
            if (!IsRunning) return;
            if (State.PlayerCharacter == null || !State.PlayerCharacter.IsAlive)
            {
                End();
                return;
            }
            StartPlayerTurn();
        }

        /// <summary>Advances world time one tick and runs the rules of the turn.</summary>
        internal void Tick()
        {
            GameTickStarting?.Invoke(this, new GameTickStartingEventArgs(State.Tick + 1));
            try
            {
                State.AdvanceTick();
                OnTickAdvanced();
            }
            catch (Exception exception)
            {
                Error.Fatal(exception);
                throw;
            }
        }

        /// <summary>Where other parts of the stand-in run their own rules of the turn.</summary>
        partial void OnTickAdvanced();

        /// <summary>Where other parts of the stand-in raise what the player meets at the start of a turn.</summary>
        partial void OnPlayerTurnStarting();

        private void StartPlayerTurn()
        {
            IsInPlayerTurn = true;
            OnPlayerTurnStarting();
            PlayerTurnStarted?.Invoke(this, new PlayerTurnStartedEventArgs());
        }

        /// <summary>Ends the game: GameEnding, then the game stops.</summary>
        internal void End()
        {
            GameEnding?.Invoke(this, new GameEndingEventArgs());
            Stop();
        }

        public void Save(string filename) => SaveFile.Write(State, filename);

        private static int nextObjectID = 1;

        /// <summary>Which game object this is, for the logs.</summary>
        public int ObjectID { get; } = nextObjectID++;

        /// <summary>True once the player's house rules no system: it cannot win any more.</summary>
        public bool IsNoLongerWinnable => State.PlayerHouse == null || !State.PlayerHouse.IsRulingHouse;

        /// <summary>The engine's text for the key, filled with the arguments ({0}, {1}...).</summary>
        public LazyText GetText(string key, params object[] args)
        {
            var text = LazyText.Empty;
            GameTexts.Append(text, key, args, null);
            return text;
        }

        /// <summary>Appends the engine's text for the key, filled with the named values.</summary>
        public void AppendText(string key, Dictionary<string, object> values, LazyText text) => GameTexts.Append(text, key, null, values);
    }
}
