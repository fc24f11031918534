/*
 * Keeps track of which entity view is focused on the left and right panel sides and turns clicks
 * on entity views into focus changes, quickbar actions, context menus or camera moves. Clicks come
 * in through the UIManager.EntityClicked event once Hook has subscribed. EntityClicked sends them
 * to the typed HandleClick overloads, and those call the typed Focus overloads, which build a
 * pooled panel controller and pass it to SetBasePanel. Shared state is LeftEntity/RightEntity, the
 * related characters per side, and a back/forward history list with its index that only the
 * Prototype UI branches write to. InitializeEntityViewManager must run before Hook and before any
 * focus or click, because those read GameManager and PanelManager. Clicks are ignored until
 * IsAcceptingClicks is set true.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.RevisedTutorial;

/// <summary>
/// Manages current focus as well as routing clicks.
/// </summary>
class EntityViewManager : GalaxyUpdateLinkedBehaviour
{
    /// <summary>
    /// Cap on the history length; when a new entry pushes the list past this count, entries are
    /// dropped from the front (oldest first).
    /// </summary>
    private const int MaxNavigationHistory = 32;

    /// <summary>
    /// Assigned only in InitializeEntityViewManager; every focus, clear and sub-panel method
    /// dereferences it, so they must not run before initialization.
    /// </summary>
    private PanelManager PanelManager;
    /// <summary>
    /// Character linked to whatever the left side shows (the character itself, a house head, a
    /// system ruler and so on). The non-Prototype character panel on the right side receives it as
    /// its second character.
    /// </summary>
    private CharacterView LeftCharacter;
    /// <summary>
    /// Right-side counterpart of LeftCharacter, handed to the left side's non-Prototype character
    /// panel.
    /// </summary>
    private CharacterView RightCharacter;

    /// <summary>
    /// Whether or not the manager should route click events to the panel manager.
    /// Meant to be enabled by the close window controller when the close window is closed.
    /// </summary>
    public bool IsAcceptingClicks = false;

    /// <summary>
    /// Whether or not hotkeys should open sub menus for everything
    /// </summary>
    public bool IsOpeningSubPanels = false;

    /// <summary>
    /// Entities recorded by TrackFocused in focus order. Only the Prototype branches of Focus add
    /// to it, and entries can be of any EntityView subtype.
    /// </summary>
    private List<EntityView> NavigationHistoryList = new List<EntityView>();
    /// <summary>
    /// Position of the current entry in NavigationHistoryList, or -1 while the list is empty;
    /// TrackFocused keeps it within the list bounds.
    /// </summary>
    private int CurrentNavigationIndex = -1;
    
    /// <summary>
    /// Null when no update panel is open; MoveCamera(StarSystemView) uses this to choose between
    /// plain centring and centring offset by the panel's height.
    /// </summary>
    private RevisedUpdatePanelController UpdatePanel
    {
        get
        {
            return GameManager.UpdatePanelsManager.CurrentUpdatePanel;
        }
    }
    /// <summary>
    /// Entity focused on the left side of the screen. Can be null.
    /// </summary>
    public EntityView LeftEntity { get; private set; }
    
    /// <summary>
    /// Entity focused on the right side of the screen. Can be null.
    /// </summary>
    public EntityView RightEntity { get; private set; }

    /// <summary>
    /// Entity currently hovered over. Can be null.
    /// </summary>
    public EntityView HoveredEntity { get; private set; }

    /// <summary>
    /// True only when an entry exists before the current one, so an index of -1 or 0 gives false.
    /// </summary>
    public bool CanNavigateBackward
    {
        get
        {
            return CurrentNavigationIndex > 0;
        }
    }
    /// <summary>
    /// With an empty list this compares -1 with -1 and gives false. With five entries and index 2
    /// it gives true, because 2 is less than 4.
    /// </summary>
    public bool CanNavigateForward
    {
        get
        {
            return CurrentNavigationIndex < NavigationHistoryList.Count - 1;
        }
    }

    /// <summary>
    /// Subscribed in Awake rather than during initialization, so scale changes reach this handler
    /// even before InitializeEntityViewManager; the handler only acts once LeftEntity is set.
    /// </summary>
    void Awake()
    {
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
    }

    /// <summary>
    /// Call anytime after the game is instantiated.
    /// </summary>
    /// <param name="gameManager">Game manager.</param>
    /// <param name="panelManager">Panel manager, to show entity panels into.</param>
    public void InitializeEntityViewManager(GameManager gameManager, PanelManager panelManager)
    {
        // Sets up the base class with the game manager, which every later GameManager access in
        // this class depends on.
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        this.PanelManager = panelManager;
        // Clicks stay ignored after initialization until another component sets this flag.
        IsAcceptingClicks = false;
    }
    /// <summary>
    /// Removes the scale handler added in Awake so the UI scale manager stops calling into a
    /// destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
        base.OnDestroy();
    }
    /// <summary>
    /// Called when the update contents change.
    /// </summary>
    public override void UpdateContents()
    {
        // Runs after a galaxy update. Any side whose entity has become invisible is cleared, so
        // panels never keep showing something the player can no longer see.
        if (LeftEntity != null && !LeftEntity.IsVisible)
        {
            ClearFocused(onLeftSide: true);
        }

        if (RightEntity != null && !RightEntity.IsVisible)
        {
            ClearFocused(onLeftSide: false);
        }
    }

    /// <summary>
    /// Called when the ui scale changes.
    /// </summary>
    /// <param name="scaleMultiplier">Scale multiplier.</param>
    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        // Rebuilds the left panel at the new scale. The entity is cleared first because each Focus
        // overload skips the rebuild when the panel on that side already shows the same entity.
        // Closing the panels first means a fresh panel is built instead. The call uses the default
        // New direction, but TrackFocused ignores an entity that is already the current history
        // entry.
        if (LeftEntity != null)
        {
            EntityView leftEntity = LeftEntity;
            ClearFocused(onLeftSide: true);
            Focus(leftEntity, true);
        }
    }

    /// <summary>
    /// Called when a lock has unlocked.
    /// </summary>
    /// <param name="tutorialLock"></param>
    private void TutorialStateManager_LockUnlocked(TutorialLock tutorialLock)
    {
        // Uses the same clear-then-refocus pattern as the scale handler, so the left panel is
        // rebuilt after a tutorial lock opens.
        if (LeftEntity != null)
        {
            EntityView leftEntiity = LeftEntity;
            ClearFocused(onLeftSide: true);
            Focus(leftEntiity, true);
        }
    }

    /// <summary>
    /// Subscribes to click and tutorial-unlock events on the game. Call it once after
    /// GameManager.Game exists, because each extra call adds another handler and each click would
    /// then be handled more than once.
    /// </summary>
    public void Hook()
    {
        GameManager.Game.UIManager.EntityClicked += EntityClicked;
        GameManager.Game.TutorialStateManager.LockUnlocked += TutorialStateManager_LockUnlocked;
    }

    /// <summary>
    /// Clears the focused entity on one side of the panel manager
    /// </summary>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    public void ClearFocused(bool onLeftSide = true)
    {
        // Does nothing at all while the game state cannot be read, so the side keeps its entity
        // and panels.
        if (GameManager.CanReadState)
        {
            // The map is refreshed only when the left side actually had an entity, so clearing an
            // empty left side does no map work.
            bool shouldRefreshMap = false;
            if (onLeftSide)
            {
                shouldRefreshMap = (LeftEntity != null);
                LeftEntity = null;
            }
            else RightEntity = null;

            // Panels on the side are closed even if no entity was recorded there. The right side
            // never triggers a map refresh.
            PanelManager.ClosePanels(onLeftSide);
            // Clearing the related character also re-sets the character panel on the opposite
            // side, because SetRelatedCharacter refreshes it.
            SetRelatedCharacter(null, onLeftSide);

            if (onLeftSide && shouldRefreshMap)
            {
                GameManager.MapManager.UpdateOnMapModeChange();
            }
        }
    }

    /// <summary>
    /// History navigation always shows the entry on the left side. For example, with history [A, B,
    /// C] at index 2, Back focuses B with direction Back, and TrackFocused then moves the index to
    /// 1. If the target can no longer be focused (it is invisible, say), TrackFocused is not
    /// reached and the index stays put. The New direction does nothing here.
    /// </summary>
    public void Focus(NavigationDirection navigation)
    {
        if (navigation == NavigationDirection.Back && CanNavigateBackward)
        {
            Focus(NavigationHistoryList[CurrentNavigationIndex - 1], onLeftSide: true, navigation: NavigationDirection.Back);
        }
        else if (navigation == NavigationDirection.Forward && CanNavigateForward)
        {
            Focus(NavigationHistoryList[CurrentNavigationIndex + 1], onLeftSide: true, navigation: NavigationDirection.Forward);
        }
    }
    /// <summary>
    /// Focuses on an entity.
    /// </summary>
    /// <param name="entity">Entity to focus.</param>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    public void Focus(EntityView entity, bool onLeftSide, NavigationDirection navigation = NavigationDirection.New)
    {
        // Unlike the typed overloads, which silently ignore null, this dispatcher throws on a null
        // entity.
        if (entity == null) throw new ArgumentNullException("entity");

        // Dispatches on runtime type to the matching typed overload; an EntityView of any other
        // type is ignored without error.
        if (entity is CharacterView)
        {
            Focus(entity as CharacterView, onLeftSide, navigation);
        }
        else if (entity is HouseView)
        {
            Focus(entity as HouseView, onLeftSide, navigation);
        }
        else if (entity is StarSystemView)
        {
            Focus(entity as StarSystemView, onLeftSide, navigation);
        }
        else if (entity is FactionView)
        {
            Focus(entity as FactionView, onLeftSide, navigation);
        }
        else if (entity is LeagueView)
        {
            Focus(entity as LeagueView, onLeftSide, navigation);
        }
    }
    /// <summary>
    /// Focuses on a character.
    /// </summary>
    /// <param name="character">Character to focus.</param>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    public void Focus(CharacterView character, bool onLeftSide, NavigationDirection navigation = NavigationDirection.New)
    {
        // Focus happens only for a non-null, visible character while state is readable; otherwise
        // the call does nothing.
        if (character != null && GameManager.CanReadState && character.IsVisible)
        {
            // Only the Prototype branch records navigation history; the other UI branch builds its
            // panel without touching history.
            if(Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                RevisedCharacterPanelController characterPanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as RevisedCharacterPanelController;
                // If the panel on the target side already shows this character, nothing is rebuilt
                // and no history entry is made.
                if (characterPanel == null || characterPanel.Character != character)
                {
                    TrackFocused(character, navigation);

                    // The panel controller comes from the global object pool and must be
                    // initialized before Set, as the following calls do.
                    var newPanel = MainManager.GlobalObjectPool.Get<RevisedCharacterPanelController>(this.gameObject);
                    newPanel.InitializeCharacterPanelController(GameManager);
                    newPanel.Set(character);

                    // The related character is stored before the base panel is set, so the
                    // opposite side's character panel is refreshed with the new pairing.
                    SetRelatedCharacter(character, onLeftSide);

                    SetBasePanel(character, onLeftSide, newPanel);
                }
            }
            else
            {
                CharacterPanelController characterPanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as CharacterPanelController;
                if (characterPanel == null || characterPanel.Character != character)
                {
                    var newPanel = MainManager.GlobalObjectPool.Get<CharacterPanelController>(this.gameObject);
                    newPanel.InitializeCharacterPanelController(GameManager, null, null);
                    // The opposite side's related character is passed along. For example, focusing
                    // on the left passes RightCharacter as the second character.
                    newPanel.SetCharacter(character, onLeftSide ? RightCharacter : LeftCharacter, onLeftSide);
                    SetRelatedCharacter(character, onLeftSide);

                    SetBasePanel(character, onLeftSide, newPanel);
                }
            }
        }
    }
    /// <summary>
    /// Focuses on a house.
    /// </summary>
    /// <param name="house">House to focus.</param>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    public void Focus(HouseView house, bool onLeftSide, NavigationDirection navigation = NavigationDirection.New)
    {
        // A house is focused only when it is non-null and visible and state is readable.
        if (house != null && GameManager.CanReadState && house.IsVisible)   
        {
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                DomainPanelController housePanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as DomainPanelController;
                if (housePanel == null || housePanel.House != house)
                {
                    TrackFocused(house, navigation);

                    var newPanel = MainManager.GlobalObjectPool.Get<DomainPanelController>(this.gameObject);
                    newPanel.InitializeDomainPanelController(GameManager);
                    newPanel.Set(house);
                    // A house's related character is its current head, which the opposite
                    // character panel then receives.
                    SetRelatedCharacter(house.CurrentHead, onLeftSide);

                    SetBasePanel(house, onLeftSide, newPanel);
                    // The tutorial event fires only for the player's own house, and only when a
                    // new panel was actually built.
                    if (house.IsPlayerHouse) GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.HouseFocused);
                }
            }
            else
            {
                HousePanelController housePanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as HousePanelController;
                if (housePanel == null || housePanel.House != house)
                {
                    var newPanel = MainManager.GlobalObjectPool.Get<HousePanelController>(this.gameObject);
                    newPanel.InitializeHousePanelController(GameManager);
                    newPanel.SetHouse(house);
                    SetRelatedCharacter(house.CurrentHead, onLeftSide);

                    SetBasePanel(house, onLeftSide, newPanel);
                }
            }
        }
    }
    /// <summary>
    /// Focuses on a star system.
    /// </summary>
    /// <param name="starSystem">Star system to focus.</param>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    public void Focus(StarSystemView starSystem, bool onLeftSide, NavigationDirection navigation = NavigationDirection.New)
    {
        // A star system also has to be colonized. Visible but uncolonized systems are never
        // focused.
        if (starSystem != null && GameManager.CanReadState && starSystem.IsVisible && starSystem.IsColonized)
        {
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                Log.Debug($"Focused on {starSystem}");
                RevisedStarSystemPanelController starSystemPanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as RevisedStarSystemPanelController;
                if (starSystemPanel == null || starSystemPanel.StarSystem != starSystem)
                {
                    TrackFocused(starSystem, navigation);

                    var newPanel = MainManager.GlobalObjectPool.Get<RevisedStarSystemPanelController>(this.gameObject);
                    newPanel.InitializeRevisedStarSystemPanelController(GameManager);
                    newPanel.Set(starSystem);
                    SetRelatedCharacter(starSystem.CurrentRuler, onLeftSide);

                    SetBasePanel(starSystem, onLeftSide, newPanel);
                }
                // This runs even when the panel already showed the system, so the choose-system
                // controller hears about every Prototype focus of a valid system.
                GameManager.ChooseSystemController.OnFocusStarSystem(starSystem);
                Log.Debug("Focus handled");
            }
            else
            {
                StarSystemPanelController starSystemPanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as StarSystemPanelController;
                if (starSystemPanel == null || starSystemPanel.StarSystem != starSystem)
                {
                    var newPanel = MainManager.GlobalObjectPool.Get<StarSystemPanelController>(this.gameObject);
                    newPanel.InitializeStarSystemPanelController(GameManager);
                    newPanel.SetStarSystem(starSystem);
                    SetRelatedCharacter(starSystem.CurrentRuler, onLeftSide);

                    SetBasePanel(starSystem, onLeftSide, newPanel);
                }
            }
        }
    }
    /// <summary>
    /// Focuses on a faction.
    /// </summary>
    /// <param name="faction">Faction to focus.</param>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    public void Focus(FactionView faction, bool onLeftSide, NavigationDirection navigation = NavigationDirection.New)
    {
        // A faction is focused only when it is non-null and visible and state is readable.
        if (faction != null && GameManager.CanReadState && faction.IsVisible)
        {
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                // In the Prototype UI a living faction shows its house instead. The call passes no
                // direction, so it always counts as New, and the house, not the faction, goes into
                // history. If GetHouse returns null, the house overload does nothing.
                if (!faction.IsDead)
                {
                    Focus(faction.GetHouse(), onLeftSide);
                }
                else
                {
                    DeadFactionPanelController factionPanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as DeadFactionPanelController;
                    if (factionPanel == null || factionPanel.Faction != faction)
                    {
                        // Only dead factions are recorded as themselves in history.
                        TrackFocused(faction, navigation);

                        var newPanel = MainManager.GlobalObjectPool.Get<DeadFactionPanelController>(this.gameObject);
                        newPanel.InitializeDeadFactionPanelController(GameManager);
                        newPanel.Set(faction);

                        // Dead factions set no related character, so this side keeps its previous
                        // related character.
                        SetBasePanel(faction, onLeftSide, newPanel);
                    }
                }
            }
            else
            {
                FactionPanelController factionPanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as FactionPanelController;
                if (factionPanel == null || factionPanel.Faction != faction)
                {
                    var newPanel = MainManager.GlobalObjectPool.Get<FactionPanelController>(this.gameObject);
                    newPanel.InitializeFactionPanelController(GameManager);
                    newPanel.SetFaction(faction);
                    // In the non-Prototype UI the faction's current leader becomes the related
                    // character.
                    SetRelatedCharacter(faction.CurrentLeader, onLeftSide);

                    SetBasePanel(faction, onLeftSide, newPanel);
                }
            }
        }
    }
    /// <summary>
    /// Focuses on a league.
    /// </summary>
    /// <param name="league">League to focus.</param>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    public void Focus(LeagueView league, bool onLeftSide, NavigationDirection navigation = NavigationDirection.New)
    {
        // A league is focused only when it is non-null and visible and state is readable.
        if (league != null && GameManager.CanReadState && league.IsVisible)
        {
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                // In the Prototype UI a league is shown through its house's domain panel. When
                // GetHouse returns null, nothing is shown.
                var playerDomain = league.GetHouse();
                if (playerDomain != null)
                {
                    DomainPanelController housePanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as DomainPanelController;
                    if (housePanel == null || housePanel.House != playerDomain)
                    {
                        // History records the league itself, yet SetBasePanel stores the house as
                        // the side's entity. Navigating back therefore goes through this league
                        // overload again.
                        TrackFocused(league, navigation);

                        var newPanel = MainManager.GlobalObjectPool.Get<DomainPanelController>(this.gameObject);
                        newPanel.InitializeDomainPanelController(GameManager);
                        newPanel.Set(playerDomain);

                        SetRelatedCharacter(playerDomain.CurrentHead, onLeftSide);

                        // Because the house is passed here, LeftEntity or RightEntity holds the
                        // house, and UpdateContents checks the house's visibility rather than the
                        // league's.
                        SetBasePanel(playerDomain, onLeftSide, newPanel);
                    }
                }
            }
            else
            {
                LeaguePanelController housePanel = (onLeftSide ? PanelManager.LeftPanelController : PanelManager.RightPanelController) as LeaguePanelController;
                if (housePanel == null || housePanel.League != league)
                {
                    var newPanel = MainManager.GlobalObjectPool.Get<LeaguePanelController>(this.gameObject);
                    newPanel.InitializeLeaguePanelController(GameManager);
                    newPanel.SetLeague(league);

                    // In the non-Prototype UI the league's current archon becomes the related
                    // character.
                    SetRelatedCharacter(league.CurrentArchon, onLeftSide);

                    SetBasePanel(league, onLeftSide, newPanel);
                }
            }
        }
    }

    /// <summary>
    /// Sets the pre-instantiated base prefabs.
    /// </summary>
    /// <param name="entityView">Entity view this panel will open with</param>
    /// <param name="onLeftSide">If set to <c>true</c>, set on left side. Otherwise, set on right side.</param>
    /// <param name="panelController">Panel controller.</param>
    private void SetBasePanel(EntityView entityView, bool onLeftSide, ExtendedBehaviour panelController)
    {
        // Records the entity for the side before the panel manager shows the panel, so LeftEntity
        // is already current when the map refresh below runs.
        if (onLeftSide)
        {
            LeftEntity = entityView;
        }
        else
        {
            RightEntity = entityView;
        }

        Log.Info("Showing " + entityView + ", " + (onLeftSide ? "left" : "right") + " side");
        PanelManager.SetBasePanel(onLeftSide, panelController);
        // This tutorial event fires on every base panel change, on either side.
        GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.EntityViewShown);
        if (onLeftSide)
        {
            // As in ClearFocused, only left-side changes refresh the map.
            GameManager.MapManager.UpdateOnMapModeChange();
        }
    }

    /// <summary>
    /// Compares exact runtime types, so a subclass of T does not count. Any base panel other than
    /// the current left controller is treated as the right side.
    /// </summary>
    public bool IsShowingPanel<T>(ExtendedBehaviour basePanel) where T : ExtendedBehaviour
    {
        IEnumerable<ExtendedBehaviour> panels;
        if (PanelManager.LeftPanelController == basePanel)
        {
            panels = PanelManager.LeftPanelControllers;
        }
        else
        {
            panels = PanelManager.RightPanelControllers;
        }
        // Any() returns false for an empty side, so nothing open means not showing.
        return panels.Any(c => c.GetType() == typeof(T));
    }

    /// <summary>
    /// Finds the first factory whose PanelType equals the given type; an unknown type makes the
    /// toggle do nothing.
    /// </summary>
    public void ToggleSubPanel(EntityView entityView, ExtendedBehaviour entityPanel, Type subPanelSubControllerType)
    {
        var subPanelFactory = GameManager.Game.UIManager.OrderedSubPanelFactoryList.FirstOrDefault(f => f.PanelType == subPanelSubControllerType);
        if (subPanelFactory != null)
        {
            ToggleSubPanel(entityView, entityPanel, subPanelFactory);
        }

    }

    public void ToggleSubPanel(EntityView entityView, ExtendedBehaviour entityPanel, EntitySubPanelFactory subPanelFactory)
    {
        // Acts only while the game is static and hotkey sub-panels are enabled. Because of
        // short-circuiting, an open sub-panel of this type is closed only when both conditions
        // hold. If one was closed, the call returns true and no new panel opens, which gives the
        // toggle-off behaviour.
        if (GameManager.Game.IsStatic && IsOpeningSubPanels && !GameManager.EntityViewManager.CloseIfShowingSubPanel(entityPanel, subPanelFactory.PanelType))
        {
                    
            Log.Info("Showing " + subPanelFactory.PanelType.Name + " panel for " + entityView);
            // Sub-panels are pooled by the pair of factory and a fixed 316 by 316 size, then bound
            // to the entity before being added beside the base panel.
            var subPanel = GameManager.PanelManager.SubPanelByFactoryPool.Get((subPanelFactory, new UISize(w: 316, h: 316)));
            subPanel.SetEntity(entityView);
            GameManager.EntityViewManager.ShowSubPanel(entityPanel, subPanel);
        }
    }

    /// <summary>
    /// Opens the sub-panel only when none of that controller type is already open on the base
    /// panel's side. Unlike ToggleSubPanel, it never closes one and does not check IsStatic or
    /// IsOpeningSubPanels.
    /// </summary>
    public void ShowSubPanel(EntityView entityView, ExtendedBehaviour entityPanel, Type subPanelSubControllerType)
    {
        IEnumerable<ExtendedBehaviour> panels;
        if (PanelManager.LeftPanelController == entityPanel)
        {
            panels = PanelManager.LeftPanelControllers;
        }
        else
        {
            panels = PanelManager.RightPanelControllers;
        }
        // Sub-panels are matched through ExternalSubPanelController.SubController, which is the
        // same test CloseIfShowingSubPanel uses.
        if (!panels.Any(c => IsExternalSubPanelController(c, subPanelSubControllerType)))
        {
            var subPanelFactory = GameManager.Game.UIManager.OrderedSubPanelFactoryList.FirstOrDefault(f => f.PanelType == subPanelSubControllerType);
            if (subPanelFactory != null)
            {
                ShowSubPanel(entityView, entityPanel, subPanelFactory);
            }
        }
    }

    /// <summary>
    /// Opens a new sub-panel with no duplicate check, so calling it twice with the same factory
    /// adds two panels.
    /// </summary>
    public void ShowSubPanel(EntityView entityView, ExtendedBehaviour entityPanel, EntitySubPanelFactory subPanelFactory)
    {
        Log.Info("Showing " + subPanelFactory.PanelType.Name + " panel for " + entityView);
        var subPanel = GameManager.PanelManager.SubPanelByFactoryPool.Get((subPanelFactory, new UISize(w: 316, h: 316)));
        subPanel.SetEntity(entityView);
        GameManager.EntityViewManager.ShowSubPanel(entityPanel, subPanel);
    }

    /// <summary>
    /// Closes at most one matching sub-panel, the first found on the base panel's side, and reports
    /// whether it closed one.
    /// </summary>
    private bool CloseIfShowingSubPanel(ExtendedBehaviour basePanel, Type subControllerType)
    {
        IEnumerable<ExtendedBehaviour> panels;
        if (PanelManager.LeftPanelController == basePanel)
        {
            panels = PanelManager.LeftPanelControllers;
        }
        else
        {
            panels = PanelManager.RightPanelControllers;
        }
        var subPanelController = panels.FirstOrDefault(c => IsExternalSubPanelController(c, subControllerType));
        if (subPanelController == null)
        {
            return false;
        }
        else
        {
            PanelManager.ClosePanel(subPanelController);
            return true;
        }
    }

    /// <summary>
    /// True only for an ExternalSubPanelController whose SubController is non-null and exactly of
    /// the given runtime type.
    /// </summary>
    private bool IsExternalSubPanelController(ExtendedBehaviour panel, Type subControllerType)
    {
        var subPanel = panel as ExternalSubPanelController;
        return subPanel != null && subPanel.SubController != null && subPanel.SubController.GetType() == subControllerType;
    }

    /// <summary>
    /// Adds the sub-panel to the left side only when the base panel is the current left controller.
    /// Every other base panel, even one no longer shown, sends it to the right side.
    /// </summary>
    public void ShowSubPanel(ExtendedBehaviour basePanel, ExtendedBehaviour subPanel)
    {
        if (PanelManager.LeftPanelController == basePanel)
        {
            PanelManager.AddPanel(onLeftSide: true, panelController: subPanel);
        }
        else
        {
            PanelManager.AddPanel(onLeftSide: false, panelController: subPanel);
        }
    }

    /// <summary>
    /// Called when an entity view is clicked.
    /// </summary>
    /// <param name="entity">Entity view object.</param>
    /// <param name="pointerData">Data of the pointer.</param>
    private void EntityClicked(ViewBase entity, PointerData pointerData)
    {
        // The pointer data is converted once and then tested against each entity type in turn. The
        // checks are independent ifs, so an object that matched several types would be handled by
        // each.
        PointerEventData eventData = pointerData.ToPointerEventData();

        CharacterView character = entity as CharacterView;
        if (character != null)
        {
            HandleClick(character, eventData);
        }

        HouseView house = entity as HouseView;
        if (house != null)
        {
            HandleClick(house, eventData);
        }

        StarSystemView starSystem = entity as StarSystemView;
        if (starSystem != null)
        {
            HandleClick(starSystem, eventData);
        }

        FactionView faction = entity as FactionView;
        if (faction != null)
        {
            HandleClick(faction, eventData);
        }

        LeagueView league = entity as LeagueView;
        if (league != null)
        {
            HandleClick(league, eventData);
        }
    }
    /// <summary>
    /// Routes a click on a context object to the matching entity view handler.
    /// </summary>
    /// <param name="contextObject">Entity view object.</param>
    /// <param name="eventData">Event data.</param>
    public void HandleClick(object contextObject, PointerEventData eventData)
    {
        // Each local has a concrete static type, so these calls bind to the typed overloads and
        // never recurse into this object overload. Other object types are ignored.
        CharacterView character = contextObject as CharacterView;
        if (character != null)
        {
            GameManager.EntityViewManager.HandleClick(character, eventData);
        }

        HouseView house = contextObject as HouseView;
        if (house != null)
        {
            GameManager.EntityViewManager.HandleClick(house, eventData);
        }

        StarSystemView starSystem = contextObject as StarSystemView;
        if (starSystem != null)
        {
            GameManager.EntityViewManager.HandleClick(starSystem, eventData);
        }

        FactionView faction = contextObject as FactionView;
        if (faction != null)
        {
            GameManager.EntityViewManager.HandleClick(faction, eventData);
        }

        LeagueView league = contextObject as LeagueView;
        if (league != null)
        {
            GameManager.EntityViewManager.HandleClick(league, eventData);
        }
    }

    /// <summary>
    /// Clicks a character view.
    /// </summary>
    /// <param name="character">Character to click.</param>
    /// <param name="eventData">Event data.</param>
    public void HandleClick(CharacterView character, PointerEventData eventData)
    {
        // All clicks are dropped while state is unreadable or IsAcceptingClicks is false,
        // including before initialization sets it.
        if (character != null && GameManager.CanReadState && IsAcceptingClicks)
        {
            // The click sound plays before the visibility check, so even a click on a hidden
            // character makes a sound.
            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

            // In debug mode, a Shift-click on a character the player cannot see asks the debug
            // tools to make the game aware of it.
            if (!character.IsVisible && GameManager.Game.Debug.IsDebugMode)
            {
                // Allow debug to show extra info
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    GameManager.Game.Debug.EnsureAwarenessOf(character);
                }
            }

            // IsVisible is read again here. If the debug awareness made the character visible, the
            // same click continues, and with Shift still held a non-right click takes the
            // middle-click branch.
            if (character.IsVisible)
            {
                // Right-click with Ctrl adds to the quickbar; without Ctrl it opens the context
                // menu, but only once the context-actions tutorial lock is unlocked, and otherwise
                // it does nothing.
                if (eventData.button == PointerEventData.InputButton.Right) // right click
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        GameManager.Quickbar.Add(character);
                    }
                    else if(GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ContextActionsManager))
                    {
                        GameManager.ContextActionsWindow.Show(character);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Middle || (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) // middle click
                {
                    if (character.Location != null)
                    {
                        MiddleClickOnLocation(character.Location);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Left) // left click
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        // Ctrl-left-click contrasts the character on the quickbar instead of
                        // focusing it.
                        GameManager.Quickbar.Contrast(character);
                    }
                    else
                    {
                        // Only left clicks reach here, so the side argument is always true and the
                        // character is focused on the left.
                        Focus(character, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                        if (character.IsPlayerCharacter) GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.CharacterFocused);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clicks a house view.
    /// </summary>
    /// <param name="house">House to click.</param>
    /// <param name="eventData">Event data.</param>
    public void HandleClick(HouseView house, PointerEventData eventData)
    {
        // A house click is dropped while state is unreadable or clicks are not accepted.
        if (house != null && GameManager.CanReadState && IsAcceptingClicks)
        {
            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

            if (!house.IsVisible && GameManager.Game.Debug.IsDebugMode)
            {
                // Allow debug to show extra info
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    GameManager.Game.Debug.EnsureAwarenessOf(house);
                }
            }

            if (house.IsVisible)
            {
                // A right double-click contrasts the head first, and then the right-click branch
                // below still runs, adding to the quickbar or opening the context menu as well.
                if (eventData.button == PointerEventData.InputButton.Right && eventData.clickCount == 2)
                {
                    GameManager.Quickbar.Contrast(house.CurrentHead);
                }
                if (eventData.button == PointerEventData.InputButton.Right) // right click
                {
                     if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        GameManager.Quickbar.Add(house);
                    }
                    else if(GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ContextActionsManager))
                    {
                        GameManager.ContextActionsWindow.Show(house);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Middle || (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) // middle click
                {
                    // Middle or Shift clicks move the camera to the house's home system, if it has
                    // one.
                    if (house.HomeSystem != null)
                    {
                        MiddleClickOnLocation(house.HomeSystem);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Left || Settings.UIType != Settings.UITypeSetting.Prototype) // left click
                {
                    // A single click focuses the house. Any other click count, such as a
                    // double-click, acts on the house's current head instead, and a house without
                    // a head then does nothing.
                    if (eventData.clickCount == 1)
                    {
                        Focus(house, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                    }
                    else
                    {
                        if (house.CurrentHead != null)
                        {
                            // On a repeated click, Ctrl contrasts the head on the quickbar;
                            // otherwise the head is focused as a character.
                            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                            {
                                GameManager.Quickbar.Contrast(house.CurrentHead);
                            }
                            else
                            {
                                Focus(house.CurrentHead, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clicks a star system view.
    /// </summary>
    /// <param name="starSystem">Star system to click.</param>
    /// <param name="eventData">Event data.</param>
    public void HandleClick(StarSystemView starSystem, PointerEventData eventData)
    {
        // A star system click is dropped while state is unreadable or clicks are not accepted.
        if (starSystem != null && GameManager.CanReadState && IsAcceptingClicks)
        {
            if (!starSystem.IsVisible && GameManager.Game.Debug.IsDebugMode)
            {
                // Allow debug to show extra info
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    GameManager.Game.Debug.EnsureAwarenessOf(starSystem);
                }
            }

            // Uncolonized systems are treated like invisible ones, and unlike the other entity
            // types the click sound plays only after this check passes.
            if (starSystem.IsVisible && starSystem.IsColonized)
            {
                MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

                if (eventData.button == PointerEventData.InputButton.Right) // right click
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        GameManager.Quickbar.Add(starSystem);
                    }
                    else if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ContextActionsManager))
                    {
                        GameManager.ContextActionsWindow.Show(starSystem);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Middle || (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) // middle click
                {
                    // No null check is needed here, since the camera target is the clicked system
                    // itself.
                    MiddleClickOnLocation(starSystem);
                }
                else if (eventData.button == PointerEventData.InputButton.Left || Settings.UIType != Settings.UITypeSetting.Prototype) // left click
                {
                    // A single click focuses the system. Repeated clicks act on its current ruler,
                    // contrasting it with Ctrl or focusing it otherwise, and do nothing when there
                    // is no ruler.
                    if (eventData.clickCount == 1)
                    {
                        Focus(starSystem, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                    }
                    else
                    {
                        if (starSystem.CurrentRuler != null)
                        {
                            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                            {
                                GameManager.Quickbar.Contrast(starSystem.CurrentRuler);
                            }
                            else
                            {
                                Focus(starSystem.CurrentRuler, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clicks a faction view.
    /// </summary>
    /// <param name="faction">Faction to click.</param>
    /// <param name="eventData">Event data.</param>
    public void HandleClick(FactionView faction, PointerEventData eventData)
    {
        // A faction click is dropped while state is unreadable or clicks are not accepted.
        if (faction != null && GameManager.CanReadState && IsAcceptingClicks)
        {
            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

            if (!faction.IsVisible && GameManager.Game.Debug.IsDebugMode)
            {
                // Allow debug to show extra info
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    GameManager.Game.Debug.EnsureAwarenessOf(faction);
                }
            }

            if (faction.IsVisible)
            {
                if (eventData.button == PointerEventData.InputButton.Right) // right click
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        GameManager.Quickbar.Add(faction);
                    }
                    else if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ContextActionsManager))
                    {
                        GameManager.ContextActionsWindow.Show(faction);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Middle || (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) // middle click
                {
                    // Middle or Shift clicks move the camera to the faction's capital system, when
                    // it has one.
                    if (faction.CapitalSystem != null)
                    {
                        MiddleClickOnLocation(faction.CapitalSystem);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Left || Settings.UIType != Settings.UITypeSetting.Prototype) // left click
                {
                    // A single click focuses the faction; in the Prototype UI a living faction
                    // then shows its house. Repeated clicks go to its current leader.
                    if (eventData.clickCount == 1)
                    {
                        Focus(faction, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                    }
                    else
                    {
                        if (faction.CurrentLeader != null)
                        {
                            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                            {
                                GameManager.Quickbar.Contrast(faction.CurrentLeader);
                            }
                            else
                            {
                                Focus(faction.CurrentLeader, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clicks a league view.
    /// </summary>
    /// <param name="league">League to click.</param>
    /// <param name="eventData">Event data.</param>
    public void HandleClick(LeagueView league, PointerEventData eventData)
    {
        // A league click is dropped while state is unreadable or clicks are not accepted.
        if (league != null && GameManager.CanReadState && IsAcceptingClicks)
        {
            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

            if (!league.IsVisible && GameManager.Game.Debug.IsDebugMode)
            {
                // Allow debug to show extra info
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    GameManager.Game.Debug.EnsureAwarenessOf(league);
                }
            }

            if (league.IsVisible)
            {
                if (eventData.button == PointerEventData.InputButton.Right) // right click
                {
                    if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                    {
                        GameManager.Quickbar.Add(league);
                    }
                    else if(GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.ContextActionsManager))
                    {
                        GameManager.ContextActionsWindow.Show(league);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Middle || (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) // middle click
                {
                    // Middle or Shift clicks move the camera to the league's capital system, when
                    // it has one.
                    if (league.CapitalSystem != null)
                    {
                        MiddleClickOnLocation(league.CapitalSystem);
                    }
                }
                else if (eventData.button == PointerEventData.InputButton.Left || Settings.UIType != Settings.UITypeSetting.Prototype) // left click
                {
                    // A single click focuses the league. Repeated clicks go to its current archon,
                    // contrasting it with Ctrl or focusing it otherwise.
                    if (eventData.clickCount == 1)
                    {
                        Focus(league, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                    }
                    else
                    {
                        if (league.CurrentArchon != null)
                        {
                            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                            {
                                GameManager.Quickbar.Contrast(league.CurrentArchon);
                            }
                            else
                            {
                                Focus(league.CurrentArchon, eventData.button == PointerEventData.InputButton.Left, NavigationDirection.New);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the related character on a side panel.
    /// </summary>
    /// <param name="character">Character to set.</param>
    /// <param name="onLeftSide">If set to <c>true</c> on left side.</param>
    private void SetRelatedCharacter(CharacterView character, bool onLeftSide)
    {
        // Stores the character for the given side, which may be null when clearing.
        if (onLeftSide)
        {
            LeftCharacter = character;
        }
        else
        {
            RightCharacter = character;
        }

        // Then re-sets the character panel on the opposite side, if one is showing, so it reflects
        // the new pair. For example, focusing house H on the left makes LeftCharacter H's head. A
        // non-Prototype character panel on the right then gets RightCharacter with H's head as its
        // other character.
        if (onLeftSide)
        {
            if(Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                RevisedCharacterPanelController otherCharacterPanel = PanelManager.RightPanelController as RevisedCharacterPanelController;
                if (otherCharacterPanel != null)
                {
                    otherCharacterPanel.Set(RightCharacter);
                }
            }
            else
            {
                CharacterPanelController otherCharacterPanel = PanelManager.RightPanelController as CharacterPanelController;
                if (otherCharacterPanel != null)
                {
                    otherCharacterPanel.SetCharacter(RightCharacter, LeftCharacter, false);
                }
            }
        }
        else
        {
            if (Settings.UIType == Settings.UITypeSetting.Prototype)
            {
                RevisedCharacterPanelController otherCharacterPanel = PanelManager.LeftPanelController as RevisedCharacterPanelController;
                if (otherCharacterPanel != null)
                {
                    otherCharacterPanel.Set(LeftCharacter);
                }
            }
            else
            {
                CharacterPanelController otherCharacterPanel = PanelManager.LeftPanelController as CharacterPanelController;
                if (otherCharacterPanel != null)
                {
                    otherCharacterPanel.SetCharacter(LeftCharacter, RightCharacter, true);
                }
            }
        }
    }

    /// <summary>
    /// Moves the camera to an entity using Prototype's algorithm. Hacky.
    /// </summary>
    /// <param name="entityView">Entity.</param>
    public void MoveCamera(object entityView)
    {
        // Maps each entity type to a star system and moves there. Locations are passed to the
        // StarSystemView overload, whose null check covers entities without a location.
        if (entityView != null)
        {
            CharacterView character = entityView as CharacterView;
            if (character != null)
            {
                MoveCamera(character.Location);
            }

            HouseView house = entityView as HouseView;
            if (house != null)
            {
                MoveCamera(house.HomeSystem);
            }

            StarSystemView starSystem = entityView as StarSystemView;
            if (starSystem != null)
            {
                MoveCamera(starSystem);
            }

            FactionView faction = entityView as FactionView;
            if (faction != null)
            {
                MoveCamera(faction.CapitalSystem);
            }

            LeagueView league = entityView as LeagueView;
            if (league != null)
            {
                MoveCamera(league.CapitalSystem);
            }
        }
    }

    /// <summary>
    /// Moves the camera to a star system using Prototype's algorithm.
    /// </summary>
    /// <param name="starSystem">Star system.</param>
    public void MoveCamera(StarSystemView starSystem)
    {
        if (starSystem != null)
        {
            // With no update panel open, the camera moves to the system's position. The second
            // argument is 8 when IsSlowMapMove is set and 0.5 otherwise.
            if (UpdatePanel == null)
            {
                GameManager.MapCameraMovement.MoveParallelTo(starSystem.GetPosition(), Settings.IsSlowMapMove ? 8 : 0.5f);
            }
            else
            {
                // Builds the screen point the system should land on: horizontally the middle of
                // the scaled screen, vertically half the scaled height, minus half of 360 scaled,
                // plus half the update panel's rect height. At scale 1 with a 1080-pixel screen
                // and a 200-unit-tall panel, y is 540 - 180 + 100 = 460.
                Vector2 center = new Vector2((MainManager.UIScaleManager.ScaledScreenWidth / 2), Screen.height / (MainManager.UIScaleManager.ScaleMultiplier * 2) - 360 / MainManager.UIScaleManager.ScaleMultiplier / 2 + ((RectTransform)UpdatePanel.transform).rect.height / 2);

                GameManager.MapCameraMovement.MoveParallelTo((Vector2)starSystem.GetPosition(), center, 0.5f);
            }
        }
    }

    /// <summary>
    /// Moves the camera to a star system update using Prototype's algorithm.
    /// </summary>
    /// <param name="update">Update.</param>
    public void MoveCamera(VisibleUpdate update)
    {
        // Builds a screen rectangle inset from every edge by fixed margins plus the update bubble
        // size, all multiplied by the UI scale. The aim is to move the camera only as much as it
        // takes to bring the update's location inside that rectangle.
        Rect bounds = new Rect((320 + UpdateBubbleController.Size.x / 2) * MainManager.UIScaleManager.ScaleMultiplier, 360 * MainManager.UIScaleManager.ScaleMultiplier, Screen.width - (640 + UpdateBubbleController.Size.x) * MainManager.UIScaleManager.ScaleMultiplier, Screen.height - (360 + UpdateBubbleController.Size.y) * MainManager.UIScaleManager.ScaleMultiplier);

        // The depth is the negated camera z, so ScreenToWorldPoint projects the corner onto the
        // plane at z = 0.
        Vector3 topLeftBoundsPoint = new Vector3(bounds.x, bounds.y, -1 * GameManager.MapCameraMovement.Camera.transform.position.z);
        Vector3 topLeftWorldPoint = GameManager.MapCameraMovement.Camera.ScreenToWorldPoint(topLeftBoundsPoint);

        Vector3 bottomRightBoundsPoint = new Vector3(bounds.x + bounds.width, bounds.y + bounds.height, -1 * GameManager.MapCameraMovement.Camera.transform.position.z);
        Vector3 bottomRightWorldPoint = GameManager.MapCameraMovement.Camera.ScreenToWorldPoint(bottomRightBoundsPoint);

        // Converts the screen rectangle into a world-space rectangle from the two projected
        // corners.
        Rect worldBounds = new Rect(topLeftWorldPoint.x, topLeftWorldPoint.y, bottomRightWorldPoint.x - topLeftWorldPoint.x, bottomRightWorldPoint.y - topLeftWorldPoint.y);

        Vector3 localPosition = update.Location.GetPosition();
        float xDist;
        // Finds how far the location lies outside the rectangle on x: negative to the left,
        // positive to the right, zero inside. For example, with world x from 10 to 50 and a
        // location at 60, the distance is 10.
        if (localPosition.x < worldBounds.x)
        {
            xDist = localPosition.x - worldBounds.x;
        }
        else if (localPosition.x > worldBounds.x + worldBounds.width)
        {
            xDist = localPosition.x - (worldBounds.x + worldBounds.width);
        }
        else
        {
            xDist = 0;
        }

        // The same overshoot is computed on y; a location already inside the rectangle gives zero
        // on both axes.
        float yDist;
        if (localPosition.y < worldBounds.y)
        {
            yDist = localPosition.y - worldBounds.y;
        }
        else if (localPosition.y > worldBounds.y + worldBounds.height)
        {
            yDist = localPosition.y - (worldBounds.y + worldBounds.height);
        }
        else
        {
            yDist = 0;
        }

        // Shifts the camera by the overshoot from its current position, so the location ends up
        // just on the rectangle's edge. With both distances zero, it is asked to move to where it
        // already is.
        GameManager.MapCameraMovement.MoveParallelTo(new Vector3(xDist + GameManager.MapCameraMovement.Camera.transform.position.x, yDist + GameManager.MapCameraMovement.Camera.transform.position.y, 0), 1.5f);
    }

    /// <summary>
    /// Moves the camera to a star system update using Prototype's algorithm.
    /// </summary>
    /// <param name="update">Update.</param>
    public void MoveCameraCentral(VisibleUpdate update)
    {
        // Uses the same centring formula as MoveCamera(StarSystemView), but reads UpdatePanel's
        // transform without a null check, so it must only be called while an update panel is open.
        // An update without a location does nothing.
        if (update.Location != null)
        {
            Vector2 center = new Vector2((MainManager.UIScaleManager.ScaledScreenWidth / 2), Screen.height / (MainManager.UIScaleManager.ScaleMultiplier * 2) - 360 / MainManager.UIScaleManager.ScaleMultiplier / 2 + ((RectTransform)UpdatePanel.transform).rect.height / 2);
            GameManager.MapCameraMovement.MoveParallelTo((Vector2)update.Location.GetPosition(), center, 1.5f);
        }
    }

    /// <summary>
    /// Goes one history entry back on the left side when one exists; otherwise it does nothing.
    /// </summary>
    public void NavigateBackward()
    {
        if (CanNavigateBackward)
        {
            Focus(NavigationDirection.Back);
        }
    }

    /// <summary>
    /// Goes one history entry forward on the left side when one exists; otherwise it does nothing.
    /// </summary>
    public void NavigateForward()
    {
        if (CanNavigateForward)
        {
            Focus(NavigationDirection.Forward);
        }
    }

    /// <summary>
    /// Updates the history for a Prototype focus. When the list is empty, the short-circuit skips
    /// the index lookup, since the index is -1 then.
    /// </summary>
    private void TrackFocused(EntityView entity, NavigationDirection navigation)
    {
        if (entity != null)
        {
            // Re-focusing the current entry changes nothing, which keeps refreshes and repeated
            // clicks from adding duplicates.
            if (NavigationHistoryList.Count == 0 || entity != NavigationHistoryList[CurrentNavigationIndex])
            {
                // A new focus drops every entry after the current one, appends the entity, trims
                // the oldest entries above the cap and points at the end. For example, with [A, B,
                // C, D] at index 1, focusing E gives [A, B, E] at index 2.
                if (navigation == NavigationDirection.New)
                {
                    while (NavigationHistoryList.Count > CurrentNavigationIndex + 1)
                    {
                        NavigationHistoryList.RemoveAt(CurrentNavigationIndex + 1);
                    }
                    NavigationHistoryList.Add(entity);
                    // When appending would make 33 entries, the first is removed, leaving 32 with
                    // the index at 31.
                    while (NavigationHistoryList.Count > MaxNavigationHistory)
                    {
                        NavigationHistoryList.RemoveAt(0);
                    }
                    CurrentNavigationIndex = NavigationHistoryList.Count - 1;
                }
                else if (navigation == NavigationDirection.Back)
                {
                    // Back is accepted only when the entity matches the previous entry. Otherwise
                    // an error is logged and the index stays, although the panel has already been
                    // built by the caller.
                    if (CurrentNavigationIndex == 0 || NavigationHistoryList[CurrentNavigationIndex - 1] != entity)
                    {
                        Debug.LogError("Cannot navigate backward");
                    }
                    else
                    {
                        CurrentNavigationIndex -= 1;
                    }
                }
                else if (navigation == NavigationDirection.Forward)
                {
                    // Forward is accepted only when the entity matches the next entry. Otherwise
                    // an error is logged and the index is left unchanged.
                    if (CurrentNavigationIndex == NavigationHistoryList.Count - 1 || NavigationHistoryList[CurrentNavigationIndex + 1] != entity)
                    {
                        Debug.LogError("Cannot navigate forward");
                    }
                    else
                    {
                        CurrentNavigationIndex += 1;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Counts the map click for the tutorial even when the location is null, then moves the camera;
    /// MoveCamera ignores a null system.
    /// </summary>
    private void MiddleClickOnLocation(StarSystemView location)
    {
        GameManager.Game.TutorialStateManager.Increment(TutorialCounter.MapClicks);
        MoveCamera(location);
    }

    /// <summary>
    /// One log4net logger is shared by all instances and used for the focus and sub-panel messages.
    /// </summary>
    private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(EntityViewManager));
    /// <summary>
    /// New appends to the history after dropping any forward entries; Back and Forward only move
    /// the index onto an existing neighbouring entry.
    /// </summary>
    public enum NavigationDirection
    {
        New, Back, Forward
    }
}
