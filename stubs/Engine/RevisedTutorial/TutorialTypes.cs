// Stand-in for the Star Dynasties engine: the names of the tutorial's locks, events, counters and data.
namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    /// <summary>A part of the interface the tutorial opens step by step.</summary>
    public enum TutorialLock
    {
        ActionTab, Actions, ActualExpenselevy, AdvanceClaimTransitionStates, AnalyzeBodies, Autosave, Battles, BottomLeftToolbar,
        BottomRightToolbar, BreakTruce, ButtonToggleUpdateMode, CanCloseSandboxOption, ChangeSquad, Claims, Colony,
        CombatAttackerLaunches_mercsShow, CombatDefendersMove3_Opens_Retreat_AND_unlocks_clicking, CombatJoin, CombatJoinVassals,
        CombatMercsBought_Opens_Launch, ContextActionsManager, ControllableStarSystems, Councillor, DemandSubmission, DemandVassalage,
        Dialogs, DukeLoyalty, DukeProfile, EndTurn, Events, ExploreGalaxy, ForceIndependence, Grievances, Health, HealthDetails,
        HistoryTooltips, Honor, InSimulation_HideUnhideGui, IntelView, Laws, Ledger, Loyalty, Memorial, Modifiers, OfferPeace, Opinion,
        OptimizeLineup, OptimizingLineups, Outcomes, Phases, PlotAndIntrigue, PoliticsPanel, PreExistingExpenses, ProposeTruce, RealmID,
        RightClickOnColonizedSpace, RightClickOnNonSystemSpace, SendMarriageReportAction, SentenceJail, StarSystems, Strengthen,
        SubsequentSuggestions, Suggestions, SystemID, Systems, TerritoryTab, Tooltips, TutorialTactics, VassalSettlement, Vassals,
        WarActions
    }

    /// <summary>Something the front-end tells the tutorial happened.</summary>
    public enum TutorialEvent
    {
        BattleFinished, CharacterFocused, CharacterPanel, ClickedHistoryTab, ClosedContextActionsWindow, ContrastCharacter,
        Contrasted, DevDebug, EndTurnClicked, EntityViewShown, EventClosed, ExitedSystemMenu, Focus, GameBegun, HistoryEvent, Honor,
        HouseFocused, NewPanel, OnSystemEngageLogViewed, PanelClosed, PlayerCombatConcluded, PlayerCombatInteraction, PlayerInCombat,
        PlayerStatusUpdated, PointsAllocated, PostCombatAlert, ProposeMarriageAction, RecentEventsOpened, Reputation, Resolved,
        SelectBottom, SelectPanel, StartTurnReached, SubPanel, SystemPanel, TabbedSubPanelsTabChanged, Trigger_ActiveDukeSelected,
        Trigger_CharactersSelectionUpdatePopped, Trigger_CommanderDecisionChanged, Trigger_EntitySwitched, Trigger_EventTriggered,
        Trigger_GameManagerInitialized, Trigger_JoinedEvent, Trigger_LeftPanelModeChanged, Trigger_PanelOpened,
        Trigger_QueueBattleUpdate, Trigger_ReactionsUnlocked, Trigger_ResolutionScreenOpened, Trigger_StartAttackButtonPressed,
        Trigger_SystemRebellionPopupClosed, Trigger_UpdateStateChanged, Unfocus, UpdateOrDeciscionOkToFirst, UpdateShown, ViewLedger,
        ViewVictoryPredictor, WarAttackSystemSelected
    }

    /// <summary>A count the tutorial keeps of what the player did.</summary>
    public enum TutorialCounter
    {
        ActionsTriggeredFromAllActionsPanel, ActionsTriggeredFromContextualActionsControl, AddedToQuickbar, CodexPopupClosed,
        EventModesUsed, EventWindowMode, HistoryTabClicked, MapClicks, MapModesUsed, QuickbarIncomeIconClicked,
        RevisedTut_SwitchToExpansionMapMode, Settings, StarDynastiesActionsNotTriggered, StarDynastiesActionsTriggered,
        TimesFlagTabClicked, TimesMiddleClicked, VisitCodex
    }

    /// <summary>An entity the tutorial scenario points at.</summary>
    public enum TutorialDataKey
    {
        CaptureSpySystem, Character, StarSystem, VassalSystem
    }
}
