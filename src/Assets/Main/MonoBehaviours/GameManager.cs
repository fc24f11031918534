/*
 * Sets up and runs the in-game scene around one engine `Game`. When the "Game" prefab is
 * instantiated, `Awake` finds the named child canvases, creates panels and controllers, orders the
 * canvases and registers them with `MapCameraMovement` as blocking. `Initialize` must come next:
 * it binds the `Game`, seeds the map particles and nebulae, applies UI scale, initializes the
 * managers, subscribes to engine events and starts play. Engine event handlers mostly defer their
 * UI work onto `MainManager.ActionQueue`. That queued work calls `OnGalaxyUpdated` to refresh
 * every subscribed `IContentUpdater`, and at each turn start it also decides between autosave, the
 * turn summary and the next story-mode turn.
 */
using UnityEngine;
using System.Collections;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.GameView;
using Assets.Scripts.UI;
using System;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using System.Collections.Generic;
using Telmetra.StarDynasties.UnityClient.UI.ViewManagement;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.FrontEnd.Logging;

/// <summary>
/// Everything built in `Awake` exists before any `Game` is known. Members that read `Game` are only
/// usable after `Initialize` has run.
/// </summary>
internal class GameManager : ExtendedBehaviour {
    public int FamilyTreeDepth = 9;
    public Game Game { get; private set; }
    public MapManager MapManager { get; private set; }
    public GameObject MainUICanvas { get; private set; }
    public GameObject OverlayCanvas { get; private set; }
    public GameObject TopLevelWindowsCanvas { get; private set; }
    public Canvas MapOverlayCanvas { get; private set; }
    public GameObject TutorialCanvas { get; private set; }
    public Canvas TutorialUIAnnotationsCanvas { get; private set; }
    public Canvas ContextActionWindowCanvas { get; private set; }
    public PanelManager PanelManager { get; private set; }
    public EntityViewManager EntityViewManager { get; private set; }
    public HoveredEntityManager HoveredEntityManager { get; private set; }
    public ContrastedCharacterManager ContrastedCharacterManager { get; private set; }
    public SuggestedInfoDispatcher SuggestedInfoDispatcher { get; private set; }
    public MapCameraMovement MapCameraMovement { get; private set; }
    public GameObject TooltipCanvas { get; private set; }

    public MainMenuController MainMenuController { get; private set; }
    public UpdatePanelsManager UpdatePanelsManager { get; private set; }
    public ActionManager ActionManager { get; private set; }
    public DevelopmentHelper DevelopmentHelper { get; private set; }
    public PleaseWaitPanelController PleaseWait { get; private set; }
    public ChooseSystemPanelController ChooseSystemController { get; private set; }
    public MapModePanelController MapModesControl { get; private set; }
    public RevTurnSummaryController TurnSummaryController { get; private set; }
    public TopLeftPanelController TopLeftPanelController { get; private set; }
    public SuggestionPanelController SuggestionPanelController { get; private set; }
    public QuickbarController Quickbar { get; private set; }
    public EntityDraggingController DragController { get; private set; }
    public StarSystemMetadata StarData { get; private set; }
    public MapLevelContainerController MapLevelContainer { get; private set; }
    public RevisedTextBoxController MessageBox { get; private set; }
    public TopLevelWindowsManager TopLevelWindowsManager { get; private set; }
    public CodexWindowController Codex { get; private set; }
    public ContextActionsWindow ContextActionsWindow { get; private set; }
    public TutorialDisplayManager TutorialDisplayManager { get; private set; }
    public CombatWindowController CombatWindow { get; private set; }
    public CombatBuildupUIController CombatBuildupController { get; private set; }

    /// <summary>
    /// False before `Initialize` has assigned a game, and also while the engine reports the game as
    /// not static.
    /// </summary>
    public bool CanReadState { get { return Game != null && Game.IsStatic; } }
    public bool ShowHelpTooltips { get { return Settings.ShowHelpTooltips; } }

    /// <summary>
    /// Re-raised from inside queued actions after `OnGalaxyUpdated`, so listeners run after the
    /// subscribed updaters have refreshed.
    /// </summary>
    public event Action<PlayerUpdateSetEventArgs> PlayerUpdateSet;
    public event Action<PlayerDecisionSetEventArgs> PlayerDecisionSet;


    /// <summary>
    /// Kept free of duplicates by `SubscribeToGalaxyUpdated`. Null or detached entries are dropped
    /// the next time `OnGalaxyUpdated` walks the list.
    /// </summary>
    private readonly List<IContentUpdater> OnGalaxyUpdateList = new List<IContentUpdater>();
    /// <summary>
    /// Set by `StartGame` and cleared by the first `OnPlayerTurnStarted`, so that first turn skips
    /// achievements, autosave and the turn summary.
    /// </summary>
    private bool IsFirstTurn;

    private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(GameManager));

    /// <summary>
    /// Loads the "Game" prefab from Resources and returns the `GameManager` on the root of the new
    /// instance. `GetComponent` gives null if that root has none.
    /// </summary>
    public static GameManager Create() {
        var prefab = Resources.Load<GameObject>("Game");
        var newGame = GameObject.Instantiate(prefab);
        return newGame.GetComponent<GameManager>();
    }

    /// <summary>
    /// Children are looked up by exact name, so a renamed child makes the following `.gameObject`
    /// access throw. `PanelManager` is created before `EntityViewManager` because it is passed into
    /// that manager's initializer.
    /// </summary>
    private void Awake() {
        MapManager = this.GetComponentInTree<MapManager>("Map");
        MainUICanvas = this.transform.Find("Main UI Canvas").gameObject;
        DevelopmentHelper = this.transform.Find("Development Canvas").gameObject.GetComponent<DevelopmentHelper>();
        DevelopmentHelper.InitializeDevelopmentHelper(this);
        PanelManager = UIFactory.CreateWithComponent<PanelManager>(MainUICanvas);
        EntityViewManager = gameObject.AddComponent<EntityViewManager>();
        EntityViewManager.InitializeEntityViewManager(this, PanelManager);
        HoveredEntityManager = gameObject.AddComponent<HoveredEntityManager>();
        HoveredEntityManager.InitializeHoveredEntityManager(this);
        ContrastedCharacterManager = gameObject.AddComponent<ContrastedCharacterManager>();
        SuggestedInfoDispatcher = gameObject.AddComponent<SuggestedInfoDispatcher>();
        SuggestedInfoDispatcher.InitializeSuggestedInfoDispatcher(this);

        TooltipCanvas = this.transform.Find("Tooltip Canvas").gameObject;


        TutorialCanvas = this.transform.Find("Tutorial Canvas").gameObject;
        // Overwritten further down with 34, once the canvas has been moved after the top-level
        // windows.
        TutorialCanvas.GetComponent<Canvas>().sortingOrder = 32;

        OverlayCanvas = this.transform.Find("Overlay Canvas").gameObject;

        TopLevelWindowsCanvas = this.transform.Find("Top Level Window Canvas").gameObject;

        // Expects exactly one `MapCameraMovement` in the scene. If none exists, `Initialize` on
        // the next line throws.
        MapCameraMovement = FindObjectOfType<MapCameraMovement>();
        MapCameraMovement.Initialize(this);
        // Canvases registered here block map camera movement. The context-action canvas is
        // registered later, after it has been created.
        MapCameraMovement.RegisterBlockingCanvas(MainUICanvas.GetComponent<Canvas>());
        MapCameraMovement.RegisterBlockingCanvas(TutorialCanvas.GetComponent<Canvas>());
        MapCameraMovement.RegisterBlockingCanvas(OverlayCanvas.GetComponent<Canvas>());
        MapCameraMovement.RegisterBlockingCanvas(TopLevelWindowsCanvas.GetComponent<Canvas>());
        MapCameraMovement.RegisterBlockingCanvas(DevelopmentHelper.GetComponent<Canvas>());

        PleaseWait = UIFactory.CreateWithComponent<PleaseWaitPanelController>(MainUICanvas);

        ChooseSystemController = UIFactory.CreateWithComponent<ChooseSystemPanelController>(MainUICanvas);

        TopLevelWindowsManager = new TopLevelWindowsManager(this);

        MapOverlayCanvas = UIFactory.CreateWithComponent<Canvas>(gameObject);
        // Placed directly after the Map object. With sorting order 2 it draws above the map but
        // below the higher-ordered canvases set up further down.
        MapOverlayCanvas.transform.SetSiblingIndex(MapManager.transform.GetSiblingIndex() + 1);
        MapOverlayCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        MapOverlayCanvas.sortingOrder = 2;
        MapOverlayCanvas.gameObject.name = "Map Overlay Canvas";

        MapLevelContainer = UIFactory.CreateWithComponent<MapLevelContainerController>(gameObject);
        // Set in sibling order straight after the map overlay canvas.
        MapLevelContainer.transform.SetSiblingIndex(MapOverlayCanvas.transform.GetSiblingIndex() + 1);

        TutorialCanvas.transform.SetSiblingIndex(TopLevelWindowsCanvas.transform.GetSiblingIndex() + 1);
        // With 34 the tutorial canvas draws above the annotations canvas (32) and the
        // context-action canvas (33) created below.
        TutorialCanvas.GetComponent<Canvas>().sortingOrder = 34;

        TutorialUIAnnotationsCanvas = UIFactory.CreateWithComponent<Canvas>(gameObject);
        // Inserted right after the Top Level Window Canvas, which is the slot the Tutorial Canvas
        // was moved into just above, so the tutorial canvas shifts one place later.
        TutorialUIAnnotationsCanvas.transform.SetSiblingIndex(TopLevelWindowsCanvas.transform.GetSiblingIndex() + 1);
        TutorialUIAnnotationsCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        TutorialUIAnnotationsCanvas.sortingOrder = 32;
        TutorialUIAnnotationsCanvas.gameObject.name = "Tutorial UI Annotations Canvas";

        ContextActionWindowCanvas = UIFactory.CreateWithComponent<Canvas>(gameObject);
        ContextActionWindowCanvas.transform.SetSiblingIndex(TutorialUIAnnotationsCanvas.transform.GetSiblingIndex() + 1);
        ContextActionWindowCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        ContextActionWindowCanvas.sortingOrder = 33;
        ContextActionWindowCanvas.gameObject.name = "Context Action Window Canvas";
        // The `GraphicRaycaster` lets UI elements on this standalone canvas receive pointer
        // events.
        ContextActionWindowCanvas.gameObject.AddComponent<GraphicRaycaster>();
        ContextActionWindowCanvas.gameObject.AddComponent<CanvasScaler>();
        MapCameraMovement.RegisterBlockingCanvas(ContextActionWindowCanvas);


        ActionManager = UIFactory.CreateWithComponent<ActionManager>(MainUICanvas);
        UIFactory.SetCustomStretch(ActionManager.gameObject, 0, 0, 1, 1);
        // Stays inactive until `ShowActionManager` activates and initializes it.
        ActionManager.gameObject.SetActive(false);

        TurnSummaryController = UIFactory.CreateWithComponent<RevTurnSummaryController>(null);
        // Only created and registered here. Its own initialization needs a `Game` and happens in
        // `Initialize`.
        TopLevelWindowsManager.Register(TurnSummaryController);


        UpdatePanelsManager = gameObject.AddComponent<UpdatePanelsManager>();

        // Autosave notice built from a transparent stretched layer, a half-transparent background
        // and centered text. It is hidden until `AutosaveGame` shows it around the save.
        AutoSaveMessageObject = UIFactory.CreateEmpty("Saving Message", MainUICanvas);
        AutoSaveMessageObject.AddComponent<Image>().SetConcise(new Color(0f, 0f, 0f, 0f));
        UIFactory.SetCustomStretch(AutoSaveMessageObject, 0, 0, 1, 1);

        GameObject bgObj = UIFactory.CreateEmpty("Background", AutoSaveMessageObject);
        bgObj.AddComponent<Image>().SetConcise(new Color(0f, 0f, 0f, 0.5f));
        UIFactory.SetCustomStretch(bgObj, new Rect(0, 0, 100, 100), new Rect(0, 40, 100, 20));
        var control = TextRenderer.CreateWithinContainer(bgObj);
        control.InitializeTextRenderer(null, TextType.Body, TMPro.TextAlignmentOptions.Center, LazyText.Get("Autosaving..."), TextLinkMode.Inactive, null, null, true);
        UIFactory.SetCustomStretch(control.ContainerObject, 0, 0, 1, 1);
        AutoSaveMessageObject.SetActive(false);


        DragController = OverlayCanvas.AddComponent<EntityDraggingController>();
        DragController.InitializeEntityDraggingController(this);

        Quickbar = UIFactory.CreateWithComponent<QuickbarController>("Quickbar", MainUICanvas);
        UIFactory.SetPositionFromBottomLeft(Quickbar.gameObject, 0, 0);
        Quickbar.InitializeQuickbarController(this);
        // Revealed by `StartGame` when the bottom-left toolbar is unlocked, or by `ShowQuickbar`.
        Quickbar.gameObject.SetActive(false);

        MessageBox = UIFactory.CreateWithComponent<RevisedTextBoxController>(null);
        MessageBox.InitializeRevisedTextBoxController(this);
        MessageBox.gameObject.SetActive(false);

        Codex = UIFactory.CreateWithComponent<CodexWindowController>(null);
        Codex.InitializeCodexWindowController(this);
        TopLevelWindowsManager.Register(Codex);

        CombatWindow = UIFactory.CreateWithComponent<CombatWindowController>(null);
        TopLevelWindowsManager.Register(CombatWindow);

        ContextActionsWindow = UIFactory.CreateWithComponent<ContextActionsWindow>(null);
        ContextActionsWindow.InitializeContextActionsWindow(this);
    }

    /// <summary>
    /// Order matters here. Seeds and scale come first, then the managers that need `this`, then
    /// event subscriptions, an initial refresh, tutorial display setup and `StartGame`. The
    /// tutorial trigger and the queued continuation run last.
    /// </summary>
    public void Initialize(Game game, MainMenuController mainMenuController, bool isNewGame) {
        MainManager.CameraPool.ClearFlags();
        Game = game;
        MainMenuController = mainMenuController;
        // All backdrop randomness comes from this one generator seeded with the game ID's hash.
        // Particle seeds are drawn first and nebula seeds after, in child order, so adding or
        // reordering children changes which value each object receives.
        var seedRand = new System.Random(Game.ID.GetHashCode());

        var particles = MapManager.gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles) {
            particle.randomSeed = (uint) seedRand.Next();
            // Particle systems that sit on `NebulaGenerator` objects get a seed but are not played
            // here. Their generator is initialized in the next loop.
            if(particle.gameObject.GetComponent<NebulaGenerator>() == null)
                particle.Play();
        }

        var nebulaObjects = MapManager.gameObject.GetComponentsInChildren<NebulaGenerator>();
        foreach (var nebula in nebulaObjects) {
            nebula.InitializeNebulaGenerator(seedRand.Next());
        }

        StarData = new StarSystemMetadata(this);

        // This same set of six canvases is rescaled in `UIScaleManager_ScaleChanged`, so the two
        // lists must change together.
        MainUICanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        TooltipCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        OverlayCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        TopLevelWindowsCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

        TutorialCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        ContextActionWindowCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

        // Unsubscribed in `OnDestroy`.
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;




        Log.Info("Initializing Game");

        MapManager.InitializeMapManager(this);

        UpdatePanelsManager.InitializeUpdatePanelsManager(this, MainUICanvas);

        PanelManager.InitializePanelManager(this);

        ContrastedCharacterManager.InitializeContrastedCharacterManager(this);

        TurnSummaryController.InitializeRevTurnSummaryController(this);
        TurnSummaryController.gameObject.SetActive(false);


        EntityViewManager.Hook();


        ChooseSystemController.InitializeChooseSystemPanelController(this);

        MapLevelContainer.InitializeMapLevelContainerController(this);


        // These handlers run in whatever context the engine raises them. Most of them only queue
        // work on `MainManager.ActionQueue`.
        Game.PlayerTurnStarted += Game_PlayerTurnStarted;
        Game.PlayerUpdateSet += Game_CurrentPlayerUpdateSet;
        Game.PlayerDecisionSet += Game_CharacterDeciding;
        Game.Debug.DebugEventTriggered += Debug_DebugEventTriggered;
        Game.PlayerActionCompleted += Game_PlayerActionCompleted;
        Game.GameEnding += Game_GameEnding;

        CombatWindow.InitializeCombatWindowController(this);
        CombatBuildupController = new CombatBuildupUIController(this);

        // The initial refresh runs before `StartGame`, so subscribed panels hold current state and
        // the please-wait panel is hidden before play begins.
        OnGalaxyUpdated();

        TutorialDisplayManager = TutorialCanvas.AddComponent<TutorialDisplayManager>();
        TutorialDisplayManager.InitializeTutorialDisplayManager(this);

        StartGame();

        // Fires `GameBegun` only when no tutorial message is already showing and the Memorial lock
        // is still locked.
        if (Game.TutorialStateManager.CurrentlyShownMessageType == null && 
            !Game.TutorialStateManager.IsUnlocked(TutorialLock.Memorial)) {
            Game.TutorialStateManager.Trigger(TutorialEvent.GameBegun);
        }

        // Queued rather than called directly, so the tutorial continues on a later drain of the
        // action queue instead of inside `Initialize`.
        MainManager.ActionQueue.Add(() => {
            TutorialDisplayManager.ContinueTutorial();
        });
        
    }

    /// <summary>
    /// `Game` is null when this object is destroyed before `Initialize`, and so is
    /// `CombatBuildupController`. Both cases are skipped.
    /// </summary>
    void OnDestroy() {
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;

        if(Game != null) {
            Game.PlayerTurnStarted -= Game_PlayerTurnStarted;
            Game.PlayerUpdateSet -= Game_CurrentPlayerUpdateSet;
            Game.PlayerDecisionSet -= Game_CharacterDeciding;
            Game.Debug.DebugEventTriggered -= Debug_DebugEventTriggered;
            Game.PlayerActionCompleted -= Game_PlayerActionCompleted;
            Game.Stop();
        }
        if (CombatBuildupController != null) {
            CombatBuildupController.OnDestroy();
        }
    }

    void Update() {
        // Escape is checked every frame and leaves to the main menu at once.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            QuitToMenu();
        }
    }

    /// <summary>
    /// A second subscription of the same updater is ignored, so each updater is refreshed at most
    /// once per update.
    /// </summary>
    public void SubscribeToGalaxyUpdated(IContentUpdater updater) {
        if (!OnGalaxyUpdateList.Contains(updater)) {
            OnGalaxyUpdateList.Add(updater);
        }
    }

    /// <summary>
    /// Does nothing if the updater was never subscribed.
    /// </summary>
    public void UnsubscribeFromGalaxyUpdated(IContentUpdater updater) {
        OnGalaxyUpdateList.Remove(updater);
    }

    public void QuitToMenu() {
        DevelopmentHelper.gameObject.SetActive(false);
        // Passes false, while the game-ending path passes true. `ResumeGame` re-activates the
        // development helper hidden here.
        MainMenuController.BackToMenu(false);
    }
     public void ResumeGame() {
        DevelopmentHelper.gameObject.SetActive(true);
     }

    internal void ShowQuickbar() {
        Quickbar.gameObject.SetActive(true);
    }

    public void ShowBottomLeftControl() {
        ActionManager.ShowBottomLeftToolbar();
    }

    public void ShowBottomRightControl() {
        ActionManager.ShowBottomRightToolbar();
    }

    public void ShowActionManager() {
        // Activates the action manager before initializing it, and only when the reference is
        // still present.
        if (!ActionManager.IsNull()) {
            ActionManager.gameObject.SetActive(true);
            ActionManager.InitializeActionManager(this);
        }
    }

    public void ShowSuggestionPanel() {
        ActionManager.BottomLeftToolbarController.ShowSuggestions();
    }

    /// <summary>
    /// Resets `IsFirstTurn` so the next turn start is handled as the first. Each toolbar is shown
    /// only if its tutorial lock is open, and the quickbar appears together with the bottom-left
    /// toolbar. `Game.Start` is called last, after the view managers accept clicks and updates.
    /// </summary>
    private void StartGame() {
        IsFirstTurn = true;
        ShowActionManager();
        if (Game.TutorialStateManager.IsUnlocked(TutorialLock.BottomLeftToolbar)) {
            ShowBottomLeftControl();
            Quickbar.gameObject.SetActive(true);
        }
        if (Game.TutorialStateManager.IsUnlocked(TutorialLock.BottomRightToolbar)) {
            ShowBottomRightControl();
        }
        if (Game.TutorialStateManager.IsUnlocked(TutorialLock.SubsequentSuggestions)) {
            ShowSuggestionPanel();
        }
        EntityViewManager.ClearFocused(true);
        EntityViewManager.IsAcceptingClicks = true;
        EntityViewManager.IsOpeningSubPanels = true;
        UpdatePanelsManager.IsShowingUpdates = true;

        Log.Info("Starting Game");
        Game.Start();
    }

    /// <summary>
    /// Logs a heap snapshot, hides the please-wait panel, then refreshes each subscribed updater in
    /// list order.
    /// </summary>
    public void OnGalaxyUpdated() {
        var sb = "Memory Usage Snapshot > MonoHeapSize=" + UnityEngine.Profiling.Profiler.GetMonoHeapSizeLong().ToString("N0");
        sb += "; MonoUsedSize=" + UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong().ToString("N0");
        sb += "; TotalAllocatedMemory=" + UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong().ToString("N0");
        sb += "; TotalReservedMemory=" + UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong().ToString("N0");
        sb += "; TotalUnusedReservedMemory=" + UnityEngine.Profiling.Profiler.GetTotalUnusedReservedMemoryLong().ToString("N0");
        Log.Debug(sb);
        Log.Debug("Galaxy Updated UI Event");
        PleaseWait.gameObject.SetActive(false);

        for (int i = 0; i < OnGalaxyUpdateList.Count; i++) {
            if (OnGalaxyUpdateList[i] == null) {
                Log.ErrorPause("A reference in OnGalaxyUpdateList is null");
                // Decrementing `i` after `RemoveAt` keeps the loop on the element that slid into
                // this slot. For [A, null, B], at i = 1 the null is removed, i drops to 0, and the
                // loop's increment lands on B.
                OnGalaxyUpdateList.RemoveAt(i);
                i--;
            }
            else if ((OnGalaxyUpdateList[i] is MonoBehaviour) && (OnGalaxyUpdateList[i] as MonoBehaviour).gameObject == null) {
                Log.ErrorPause("A MonoBehaviour in OnGalaxyUpdateList has a null gameObject (" + OnGalaxyUpdateList[i].ToString() + ")");
                OnGalaxyUpdateList.RemoveAt(i);
                i--;
            }
            else {
                // Updaters with `AllowInactiveUpdate` are refreshed unconditionally. Any other
                // updater is refreshed only if it is a `MonoBehaviour` whose object is active in
                // the hierarchy, so non-`MonoBehaviour` updaters without that flag are never
                // refreshed.
                bool updateContent = OnGalaxyUpdateList[i].AllowInactiveUpdate;
                if (!updateContent) {
                    var mono = OnGalaxyUpdateList[i] as MonoBehaviour;
                    updateContent = mono != null && mono.gameObject.activeInHierarchy;
                }
                if (updateContent) {
                    OnGalaxyUpdateList[i].UpdateContents();
                }
            }
        }
    }

    private void Game_PlayerTurnStarted(object sender, PlayerTurnStartedEventArgs e) {
        Log.Info("Engine Event: Player Turn Started");
        MainManager.ActionQueue.Add(() => OnPlayerTurnStarted());
    }
    private void Game_PlayerActionCompleted(object sender, PlayerActionCompletedEventArgs e) {
        Log.Info("Engine Event: Player Action Completed");
        // The refresh is deferred, but the tutorial trigger below fires immediately in the raising
        // context.
        MainManager.ActionQueue.Add(() => OnGalaxyUpdated());
        Game.TutorialStateManager.Trigger(TutorialEvent.ExitedSystemMenu);
    }

    

    /// <summary>
    /// On the first turn, story mode starts its turn; otherwise a notification sound plays. On
    /// later turns exactly one branch follows: autosave, the turn summary, or a story-mode turn.
    /// The `StartTurnReached` trigger fires in every case.
    /// </summary>
    private void OnPlayerTurnStarted() {
        OnGalaxyUpdated();
        if (IsFirstTurn) {
            IsFirstTurn = false;
            if (Game.IsInStoryMode) {
                Game.StartStoryModeTurn();
            }
            else {
                MainManager.AudioManager.PlayEffectSeperately("Notification");
            }
        }
        else {
            if (!Game.TutorialStateManager.IsTutorialGame) {
                // Exact matches only. Turn 4 sets `Made4Turns`, while turn 5 or 17 sets nothing.
                // Tutorial games never record these stats.
                if (Game.GalaxyView.Turn == 4) {
                    SteamManager.Wrapper.SetStat(SteamStatBoolKey.Made4Turns, true);
                }
                else if (Game.GalaxyView.Turn == 8) {
                    SteamManager.Wrapper.SetStat(SteamStatBoolKey.Made8Turns, true);
                }
                else if (Game.GalaxyView.Turn == 16) {
                    SteamManager.Wrapper.SetStat(SteamStatBoolKey.Made16Turns, true);
                }
                else if (Game.GalaxyView.Turn == 32) {
                    SteamManager.Wrapper.SetStat(SteamStatBoolKey.Made32Turns, true);
                }
                else if (Game.GalaxyView.Turn == 64) {
                    SteamManager.Wrapper.SetStat(SteamStatBoolKey.Made64Turns, true);
                }
            }

            int autosaveFrequency = Settings.AutosaveFrequency;
            // A frequency of 0 disables autosave and also avoids a modulo by zero. For example,
            // frequency 5 at tick 10 gives 10 % 5 == 0, so it saves if the Autosave lock is open.
            // When it saves, the summary or story turn is left to `AutosaveGame`.
            if (autosaveFrequency != 0 && Game.GalaxyView.CurrentTime.Tick % autosaveFrequency == 0 &&
                Game.TutorialStateManager.IsUnlocked(TutorialLock.Autosave)) {
                StartCoroutine(AutosaveGame());
            }
            else if (Game.GetTurnSummary().Count > 0) {
                TopLevelWindowsManager.Show(TurnSummaryController);
            }
            else {
                Game.StartStoryModeTurn();
            }

        }
        // Fires before a started autosave coroutine has finished, because that coroutine yields
        // before saving.
        Game.TutorialStateManager.Trigger(TutorialEvent.StartTurnReached);
    }



    /// <summary>
    /// Created and hidden in `Awake`, and toggled only by `AutosaveGame`.
    /// </summary>
    private GameObject AutoSaveMessageObject;

    private void Game_CurrentPlayerUpdateSet(object sender, PlayerUpdateSetEventArgs e) {
        Log.Info("Engine Event: Current Player Update Set (" + e.PlayerUpdate.Summary + ")");
        // Inside the queued action the order is refresh, then the forwarded event, then the
        // tutorial trigger. Listeners therefore see updated panels, and the tutorial sees both.
        MainManager.ActionQueue.Add(() => {
            OnGalaxyUpdated();
            PlayerUpdateSet?.Invoke(e);
            Game.TutorialStateManager.Trigger(TutorialEvent.PlayerStatusUpdated);
        });
    }
    private void Game_CharacterDeciding(object sender, PlayerDecisionSetEventArgs e) {
        Log.Info("Engine Event: Character Deciding (" + e.DecisionUpdate.Summary + ")");
        MainManager.ActionQueue.Add(() => {
            OnGalaxyUpdated();
            PlayerDecisionSet?.Invoke(e);
            Game.TutorialStateManager.Trigger(TutorialEvent.PlayerStatusUpdated);
        });
    }

    private void Game_GameEnding(object sender, GameEndingEventArgs e) {
        // Detaches the engine handlers at once, so later engine events queue no more refreshes.
        // The return to the menu is itself deferred through the queue.
        Game.PlayerTurnStarted -= Game_PlayerTurnStarted;
        Game.PlayerUpdateSet -= Game_CurrentPlayerUpdateSet;
        Game.PlayerDecisionSet -= Game_CharacterDeciding;
        Game.Debug.DebugEventTriggered -= Debug_DebugEventTriggered;
        Game.PlayerActionCompleted -= Game_PlayerActionCompleted;

        Log.Info("Engine Event: Game Ending");
        MainManager.ActionQueue.Add(() => {
            MainMenuController.BackToMenu(true);
        });
    }

    private void Debug_DebugEventTriggered() {
        Log.Info("Engine Event: Debug Event Triggered");
        MainManager.ActionQueue.Add(() => OnGalaxyUpdated());
        // Queued as two separate actions: the refresh first, then the `DevDebug` tutorial trigger.
        MainManager.ActionQueue.Add(() => {
            Game.TutorialStateManager.Trigger(TutorialEvent.DevDebug);
        });
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier) {
        // Reads `ScaleMultiplier` instead of the handler argument. It rescales the same six
        // canvases that `Initialize` scales.
        MainUICanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        TooltipCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        TopLevelWindowsCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        OverlayCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

        TutorialCanvas.GetComponent<Canvas>().scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        ContextActionWindowCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
    }

    private IEnumerator AutosaveGame() {
        AutoSaveMessageObject.SetActive(true);
        // Waits a frame so the notice can render before the save call runs. The second yield gives
        // the frame back before the notice is hidden.
        yield return null;
        MainManager.ResourceManager.SaveFileManager.Autosave(Game);
        yield return null;
        AutoSaveMessageObject.SetActive(false);
        // Makes the same choice `OnPlayerTurnStarted` makes when no autosave is due: show the turn
        // summary if it has entries, otherwise start the story-mode turn.
        if (Game.GetTurnSummary().Count > 0) {
            TopLevelWindowsManager.Show(TurnSummaryController);
        }
        else {
            Game.StartStoryModeTurn();
        }
    }

}
