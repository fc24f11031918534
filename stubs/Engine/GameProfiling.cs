// Stand-in for the Star Dynasties engine: profiling: the turn's rules are run as named tasks that the
// front-end may run on its main thread (to sample them); and a game without front-end to time ticks.
using System;
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Engine
{
    public sealed partial class GameProfiling
    {
        /// <summary>Asks the listener to run the task (on its main thread); with no listener the task runs at once.</summary>
        public event Action<Action, string> RunTaskInMainThreadRequested;

        internal void Run(string name, Action task)
        {
            var handler = RunTaskInMainThreadRequested;
            if (handler != null) handler(task, name); else task();
        }
    }

    /// <summary>A new game of default settings, with no front-end, whose turns can be timed.</summary>
    public sealed partial class ProfilingGame
    {
        private readonly Game game;

        public ProfilingGame()
        {
            game = new GameLoader().CreateGame(new GameConfig()).Result;
            game.Start();
        }

        public void Tick() => game.EndPlayerTurn();
    }
}
