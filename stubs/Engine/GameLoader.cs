// Stand-in for the Star Dynasties engine: creates a game from a new game's settings, loads one from a save
// file, and reads the summary of a save. A game is made or loaded off the caller's thread (the front-end shows its
// loading screen meanwhile), which raises the events as it goes.
using System;
using System.IO;
using System.Threading.Tasks;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    public partial class GameLoader
    {
        public event EventHandler<GameCreationProgressedEventArgs> GameCreationProgressed;

        public event EventHandler<GameCreatedEventArgs> GameCreated;

        public event EventHandler<GameLoadingProgressedEventArgs> GameLoadingProgressed;

        public event EventHandler<GameLoadedEventArgs> GameLoaded;

        public event EventHandler<GameLoadFailedEventArgs> GameLoadFailed;

        public Task<Game> CreateGame(GameConfig config) => Task.Run(() => Reported(() =>
        {
            var state = new GameState();
            new GalaxyBuilder(state, config, percent => GameCreationProgressed?.Invoke(this, new GameCreationProgressedEventArgs(percent))).Build();
            state.Tutorial.IsTutorialGame = config.ShowTutorial;
            if (config.ShowTutorial) state.SetUpTutorial();
            var game = new Game(state);
            GameCreationProgressed?.Invoke(this, new GameCreationProgressedEventArgs(100));
            GameCreated?.Invoke(this, new GameCreatedEventArgs(game));
            return game;
        }));

        public Task<Game> LoadGame(string filename) => Task.Run(() => Reported(() =>
        {
            GameState state;
            try
            {
                GameLoadingProgressed?.Invoke(this, new GameLoadingProgressedEventArgs(0));
                state = SaveFile.Read(filename);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is FormatException)
            {
                GameLoadFailed?.Invoke(this, new GameLoadFailedEventArgs("Cannot read the save " + filename + ": " + exception.Message, exception));
                return null;
            }
            var game = new Game(state);
            GameLoadingProgressed?.Invoke(this, new GameLoadingProgressedEventArgs(100));
            GameLoaded?.Invoke(this, new GameLoadedEventArgs(game));
            return game;
        }));

        /// <summary>An error on the loader's thread is reported as the engine's fatal error, as a tick's is.</summary>
        private static Game Reported(Func<Game> work)
        {
            try
            {
                return work();
            }
            catch (Exception exception)
            {
                Error.Fatal(exception);
                throw;
            }
        }

        /// <summary>The summary of a save, or null when the file is not a readable save.</summary>
        public static SavedGameSummary GetSaveSummary(string filename)
        {
            try
            {
                return SaveFile.ReadSummary(filename);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is FormatException)
            {
                return null;
            }
        }

        /// <summary>What a save says of its game without loading it.</summary>
        public partial class SavedGameSummary
        {
            /// <summary>The ID of the dynasty; every save of one game has the same.</summary>
            public string ID { get; internal set; }

            public string CharacterName { get; internal set; }

            public string FactionName { get; internal set; }

            public string CapitalSystemName { get; internal set; }

            public DateTime SaveTime { get; internal set; }

            public WorldTime WorldTime { get; internal set; }

            public Version Version { get; internal set; }

            public IPortrait CharacterPortrait { get; internal set; }

            public HouseFlag FactionFlag { get; internal set; }
        }
    }
}
