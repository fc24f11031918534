// Stand-in for the Star Dynasties engine: the arguments of the events of game creation, loading and turns.
using System;

namespace Telmetra.StarDynasties.Engine
{
    public class GameCreationProgressedEventArgs : EventArgs
    {
        public GameCreationProgressedEventArgs(int percentComplete) { PercentComplete = percentComplete; }

        public int PercentComplete { get; }
    }

    public class GameLoadingProgressedEventArgs : EventArgs
    {
        public GameLoadingProgressedEventArgs(int percentComplete) { PercentComplete = percentComplete; }

        public int PercentComplete { get; }
    }

    public class GameCreatedEventArgs : EventArgs
    {
        public GameCreatedEventArgs(Game game) { Game = game; }

        public Game Game { get; }
    }

    public class GameLoadedEventArgs : EventArgs
    {
        public GameLoadedEventArgs(Game game) { Game = game; }

        public Game Game { get; }
    }

    public class GameLoadFailedEventArgs : EventArgs
    {
        public GameLoadFailedEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; }

        public Exception Exception { get; }
    }

    public class GameTickStartingEventArgs : EventArgs
    {
        public GameTickStartingEventArgs(int tick) { Tick = tick; }

        public int Tick { get; }
    }

    public class PlayerTurnStartedEventArgs : EventArgs
    {
    }

    public class GameEndingEventArgs : EventArgs
    {
    }
}
