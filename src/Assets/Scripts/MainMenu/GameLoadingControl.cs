/*
 * Shows a loading panel made of a text line and a progress bar. It drives a GameLoader either to
 * create a new game or to load a saved game, depending on which initializer overload is called.
 * Progress events set the bar's value. When the game is ready, three queued steps run in order:
 * create a GameManager, initialize it, then pass it to MainMenuController. The bar is borrowed
 * from the global pool and given back in OnDestroy.
 */
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Text.Mokens;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine.UI;

class GameLoadingControl : ExtendedBehaviour
{
    static ILog Log = LogManager.GetLogger(typeof(GameLoadingControl));

    GameManager GameManager;
    MainMenuController MainMenuController;

    BarController LoadingBar;
    TextRenderer LoadingText;

    Game Game;
    private void Awake()
    {
        if(gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }
        // Each value is divided by the UI scale, so with a 1920-wide screen and a multiplier of 1
        // the panel starts at x = 480 and is 960 wide, which centres it horizontally with its
        // bottom a quarter of the way up the screen.
        gameObject.SetPositionFromBottomLeft(Screen.width / (4.0f * MainManager.UIScaleManager.ScaleMultiplier), Screen.height / (4.0f * MainManager.UIScaleManager.ScaleMultiplier));
        gameObject.SetSize(Screen.width / (2.0f * MainManager.UIScaleManager.ScaleMultiplier), 64.0f);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, childAlignment: TextAnchor.UpperLeft, spacing: 0);

        LoadingText = TextRenderer.CreateWithinContainer(gameObject);
        LoadingText.ContainerLayoutElement.minHeight = 32;
        LoadingText.InitializeTextRenderer(null, Telmetra.StarDynasties.Engine.UI.TextType.BigNonBold, TMPro.TextAlignmentOptions.Center, LazyText.Get("LOADING..."));
        // Depends on MainManager.Awake having created the pool; Get returns null otherwise, and
        // the colour assignments below would then throw.
        LoadingBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
        LoadingBar.Color = new Color(1.0f, 0.5f, 0.0f, 0.5f);
        LoadingBar.BorderColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);
        LoadingBar.BorderColorIfZero = new Color(1.0f, 0.5f, 0.0f, 1.0f);
    }

    /// <summary>
    /// New-game path: copies the menu choices into a GameConfig and starts creation, with progress
    /// and completion reported through the two subscribed events.
    /// </summary>
    public void InitializeGameLoadingControl(
        MainMenuController mainMenuController,
        Telmetra.StarDynasties.Engine.Difficulty difficulty,
        bool isDebugLoad,
        HouseFlag flag,
        string houseName,
        string factionName,
        IPortrait portrait,
        string charName,
        IList<IStartingTrait> traitList,
        HouseRole skill,
        bool isUsingTutorial = false)
    {
        this.MainMenuController = mainMenuController;

        var gameLoader = new GameLoader();
        gameLoader.GameCreationProgressed += GameLoader_GameCreationProgressed;
        gameLoader.GameCreated += GameLoader_GameCreated;

        var gameConfig = new GameConfig();
        Log.Debug("gameConfig.Seed = " + gameConfig.Seed);
        gameConfig.ShowTutorial = isUsingTutorial;
        gameConfig.AgeOfGalaxyInYears = 0;
        gameConfig.Difficulty = difficulty;
        gameConfig.Flag = flag;
        gameConfig.CharacterName = charName;
        gameConfig.HouseName = houseName;
        gameConfig.FactionName = factionName;
        gameConfig.PlayerPortrait = portrait;
        gameConfig.PlayerSkillStrength = skill;

        // Hands over the delegate itself rather than calling it, so the loader decides when maps
        // are checked.
        gameConfig.ValidateMap = MapManager.ValidateMap;
        // Add All Starting Traits
        if(traitList != null)
            gameConfig.ChosenStartingTraitList.AddFromList(traitList);

        gameLoader.CreateGame(gameConfig);
        // Set right after CreateGame is called, not after the GameCreated event arrives.
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TestMainIsGameInProgress, true);
    }
    /// <summary>
    /// Load path: the same panel, driven by the loading events instead, plus a failure event.
    /// </summary>
    public void InitializeGameLoadingControl(MainMenuController mainMenuController, string filename)
    {
        this.MainMenuController = mainMenuController;

        var gameLoader = new GameLoader();
        gameLoader.GameLoadingProgressed += GameLoader_GameLoadingProgressed;
        gameLoader.GameLoaded += GameLoader_GameLoaded;
        gameLoader.GameLoadFailed += GameLoader_GameLoadFailed;

        gameLoader.LoadGame(filename);
    }

    private void GameLoader_GameLoadFailed(object sender, GameLoadFailedEventArgs e)
    {
        // Only logs the failure, so the loading bar is still shown afterwards.
        LoggingHelper.ErrorPause(Log, $"Game Load Failed: {e.Message}, Exception: {e.Exception}");
    }

    void OnDestroy()
    {
        MainManager.GlobalObjectPool.Release(LoadingBar);
    }

    private void GameLoader_GameCreationProgressed(object sender, GameCreationProgressedEventArgs e)
    {
        // Progress is scaled by 0.009, so 100 percent fills the bar to 0.9 and leaves the last
        // tenth for the two GameManager steps, which set 0.95 and then 1.0.
        MainManager.ActionQueue.Add(() => LoadingBar.Value = e.PercentComplete * (float)0.009);
    }
    private void GameLoader_GameLoadingProgressed(object sender, GameLoadingProgressedEventArgs e)
    {
        MainManager.ActionQueue.Add(() => LoadingBar.Value = e.PercentComplete * (float)0.009);
    }

    private void GameLoader_GameCreated(object sender, GameCreatedEventArgs e)
    {
        Game = e.Game;
        // The three actions depend on their order: Initialize reads the GameManager field set by
        // the first action, and GameLoaded receives it once it is initialized. The lambdas read
        // the Game and GameManager fields when they run, not when they are queued.
        MainManager.ActionQueue.Add(() => { GameManager = GameManager.Create(); LoadingBar.Value = 0.95f; });
        MainManager.ActionQueue.Add(() => { GameManager.Initialize(Game, MainMenuController, true); LoadingBar.Value = 1.0f; });
        MainManager.ActionQueue.Add(() => MainMenuController.GameLoaded(this, GameManager));
    }
    private void GameLoader_GameLoaded(object sender, GameLoadedEventArgs e)
    {
        Game = e.Game;
        MainManager.ActionQueue.Add(() => { GameManager = GameManager.Create(); LoadingBar.Value = 0.95f; });
        // Same sequence as creation, except the flag passed to Initialize is false for a loaded
        // save.
        MainManager.ActionQueue.Add(() => { GameManager.Initialize(Game, MainMenuController, false); LoadingBar.Value = 1.0f; });
        MainManager.ActionQueue.Add(() => MainMenuController.GameLoaded(this, GameManager));
    }
}
