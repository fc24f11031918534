/*
 * Keeps one instance of every tutorial message and decides which one the tutorial window shows as
 * tutorial events arrive. Each message is indexed three ways: by its own type, by the event that
 * triggers it, and by the message type it follows. Events from the tutorial state manager are
 * handled on the front-end thread. A direct trigger wins; otherwise the open message receives the
 * event; otherwise a follow-up is picked from the last closed message, the pending update's name,
 * the turn and usage counters. Showing a message closes the open one and records its type in the
 * state manager. Rectangles, arrows and border glow belong to the open message and are cleared on
 * every close. Update, ClearAnnotations and OnDestroy all use BorderGlow, which only
 * InitializeTutorialDisplayManager assigns.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Vectrosity;

internal partial class TutorialDisplayManager : ExtendedBehaviour
{
    public const float ArrowWidth = 24f;

    public const float RectangleWidth = 8f;

    /// <summary>
    /// Colour of the rectangle outlines drawn by ShowRectangle.
    /// </summary>
    private static readonly Color HighlightsColor = Color.yellow;

    private const float VectorVibrationDistance = 10f;

    private const float VectorVibrationFrequency = 1f;

    /// <summary>
    /// Static, so it outlives instances: the "Arrow" end cap and the shared VectorLine canvas
    /// sorting order are set only by the first instance to run InitializeTutorialDisplayManager.
    /// </summary>
    private static bool IsVectorLineInitialized;

    private TutorialWindow TutorialWindow;

    private GameManager GameManager;

    /// <summary>
    /// Null whenever the window is hidden. It is kept in step with
    /// TutorialStateManager.CurrentlyShownMessageType, which is set on show and nulled on every
    /// close.
    /// </summary>
    private TutorialMessage CurrentlyShownMessage;

    /// <summary>
    /// The most recently closed or replaced message. Nothing here resets it to null, so once set it
    /// keeps steering the follow-up rules in TutorialStateManager_EventTriggered.
    /// </summary>
    private TutorialMessage PreviouslyShownMessage;

    /// <summary>
    /// Filled by AddMessage with exactly one instance per concrete message type.
    /// ShowMessage&lt;T&gt; and the type-based restores look messages up here.
    /// </summary>
    private Dictionary<Type, TutorialMessage> MessageTypeMap = new Dictionary<Type, TutorialMessage>();

    /// <summary>
    /// At most one message per event; AddMessage throws if a second message claims the same
    /// trigger.
    /// </summary>
    private Dictionary<TutorialEvent, TutorialMessage> MessageTriggerMap = new Dictionary<TutorialEvent, TutorialMessage>();

    /// <summary>
    /// Key is the type a message follows; value is the message queued when a message of that type
    /// is closed through CloseMessage.
    /// </summary>
    private Dictionary<Type, TutorialMessage> MessageChainedFromMap = new Dictionary<Type, TutorialMessage>();

    /// <summary>
    /// The three annotation lists are filled by the Show* methods and emptied only by
    /// ClearAnnotations.
    /// </summary>
    private List<VectorLine> VectorLineList = new List<VectorLine>();

    private List<AnchoredArrow> AnchoredArrowList = new List<AnchoredArrow>();

    private List<FixedArrow> FixedArrowList = new List<FixedArrow>();

    private BorderGlow BorderGlow;

    private void Awake()
    {
        // The window starts hidden; ShowMessage activates it and CloseMessage hides it again.
        TutorialWindow = UIFactory.CreateWithComponent<TutorialWindow>(base.gameObject);
        TutorialWindow.gameObject.SetActive(false);
        TutorialWindow.OKClicked += TutorialWindow_OKClicked;
        // Removed in OnDestroy, so the scale manager does not keep calling a destroyed component.
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
    }

    public void InitializeTutorialDisplayManager(GameManager gameManager)
    {
        GameManager = gameManager;
        // Built over the map overlay canvas and the region controllers, so border glow can outline
        // map regions.
        BorderGlow = global::BorderGlow.Get(GameManager.MapOverlayCanvas, GameManager.MapManager.RegionControllerList);
        if (!IsVectorLineInitialized)
        {
            VectorLine.SetEndCap("Arrow", EndCap.Both, -1f, MainManager.ResourceManager.GetTexture("arrowMiddle"), MainManager.ResourceManager.GetTexture("arrowStart"), MainManager.ResourceManager.GetTexture("arrowEnd"));
            // Puts arrow lines on the same sorting order as this object's Canvas;
            // GetComponent<Canvas>() must find one on this game object.
            VectorLine.canvas.sortingOrder = base.gameObject.GetComponent<Canvas>().sortingOrder;
            IsVectorLineInitialized = true;
        }
        // Runs before the event subscription below, so all three maps are full before the first
        // event can arrive.
        InitializeMessages();

        // Events may be raised on any thread. On the front-end thread they are handled at once;
        // from any other thread the call is queued on MainManager.ActionQueue, so UI objects are
        // only touched from the front end.
        GameManager.Game.TutorialStateManager.EventTriggered += e => {
            if (MainManager.FrontEndThread == Thread.CurrentThread)
            {
                this.TutorialStateManager_EventTriggered(e);
            }
            else
            {
                MainManager.ActionQueue.Add(() => this.TutorialStateManager_EventTriggered(e));
            }
        };
    }

    private void OnDestroy()
    {
        // Annotations are cleared before the glow is disposed, because ClearAnnotations itself
        // calls BorderGlow.Clear.
        ClearAnnotations();
        BorderGlow.Dispose();
        BorderGlow = null;
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    }

    private void Update()
    {
        // Arrows are refreshed every frame; the lists are emptied by ClearAnnotations, so only the
        // open message's arrows are updated.
        for (int i = 0; i < AnchoredArrowList.Count; i++)
        {
            AnchoredArrowList[i].Update();
        }
        for (int j = 0; j < FixedArrowList.Count; j++)
        {
            FixedArrowList[j].Update();
        }
        BorderGlow.Update();
    }

    private void TutorialWindow_OKClicked(object sender, PointerEventData eventData)
    {
        CloseMessage();
    }

    /// <summary>
    /// Annotation coordinates are multiplied by the scale when they are created. After a scale
    /// change the open message is therefore rebuilt from scratch so that its rectangles and arrows
    /// are redrawn at the new size.
    /// </summary>
    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        if (CurrentlyShownMessage != null)
        {
            ClearAnnotations();
            // The type is read before it is nulled two lines below, since it is the only link back
            // to the instance in MessageTypeMap.
            Type type = GameManager.Game.TutorialStateManager.CurrentlyShownMessageType;
            // Both the field and the state type are nulled first, so ShowMessage takes its
            // fresh-show path. It skips OnClose and leaves PreviouslyShownMessage untouched, so
            // the follow-up rules are not affected by a rescale.
            CurrentlyShownMessage = null;
            GameManager.Game.TutorialStateManager.CurrentlyShownMessageType = null;
            TutorialMessage value;
            if (MessageTypeMap.TryGetValue(type, out value))
            {
                ShowMessage(value);
            }
        }
    }

    private void TutorialStateManager_EventTriggered(TutorialEvent tutEvent)
    {
        // The HistoryTabClicked counter only grows when the left panel can hold sub-tabs and its
        // last chosen tab is "History". The HistoryMessage hint later in this method depends on
        // that count.
        if (tutEvent == TutorialEvent.ClickedHistoryTab)
        {
            ISubTabbableEntityPanel subTabbableEntityPanel = GameManager.PanelManager.LeftPanelController as ISubTabbableEntityPanel;
            if (subTabbableEntityPanel != null && subTabbableEntityPanel.LastSelectedTab == "History")
            {
                GameManager.Game.TutorialStateManager.Increment(TutorialCounter.HistoryTabClicked);
            }
        }
        // Priority order: a message triggered directly by this event; else the open message
        // handles the event; else, with nothing open, a follow-up is chosen from the last closed
        // message.
        TutorialMessage value;
        if (MessageTriggerMap.TryGetValue(tutEvent, out value))
        {
            ShowMessage(value);
        }
        else if (CurrentlyShownMessage != null)
        {
            CurrentlyShownMessage.OnTutorialEvent(tutEvent);
        }
        else if (PreviouslyShownMessage != null)
        {
            // After either grievances message, the next UpdateShown event brings up
            // RecentEventsMessage.
            if (tutEvent == TutorialEvent.UpdateShown && (PreviouslyShownMessage.GetType() == typeof(GrievancesCrimeMessage) || PreviouslyShownMessage.GetType() == typeof(GrievancesNoCrimeMessage)))
            {
                ShowMessage<RecentEventsMessage>();
            }
            else if (tutEvent == TutorialEvent.EventClosed)
            {
                if (PreviouslyShownMessage.GetType() == typeof(MarriageActionsMessage) && (GameManager.UpdatePanelsManager.PendingUpdate.Name == "MoralitySys.Charging.ChargedUpdate.Single" || GameManager.UpdatePanelsManager.PendingUpdate.Name == "MoralitySys.Charging.ChargedUpdate"))
                {
                    ShowMessage<JusticeMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(CountersMessage) && GameManager.UpdatePanelsManager.PendingUpdate.Name == "Politics.Wars.SystemConquered.DetermineRulerDecisionUpdate")
                {
                    ShowMessage<PickRulerMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(ClaimsMessage) && GameManager.UpdatePanelsManager.PendingUpdate.Name == "Politics.Wars.SystemConquered.UnjustifiedAnnexationUpdate")
                {
                    ShowMessage<AnnexationMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(ActiveAssignmentsMessage) && GameManager.UpdatePanelsManager.PendingUpdate.Name == "General.VisitorReportUpdate")
                {
                    ShowMessage<ArrestsMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(IncomeMessage) && GameManager.UpdatePanelsManager.PendingUpdate.Name == "EconomySys.EconomicCollapseUpdate")
                {
                    ShowMessage<RebuildColonyMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(SystemRebellionMessage) && GameManager.UpdatePanelsManager.PendingUpdate.Name == "SecuritySys.SecretBecomeAwareUpdate")
                {
                    ShowMessage<SecretsMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(IntrigueMessage) && GameManager.UpdatePanelsManager.PendingUpdate.Name == "HealthSys.BecameIllUpdate")
                {
                    ShowMessage<HealthMessage>();
                }
            }
            else if (tutEvent == TutorialEvent.WarAttackSystemSelected && (PreviouslyShownMessage.GetType() == typeof(ClaimsMessage) || PreviouslyShownMessage.GetType() == typeof(AnnexationMessage)))
            {
                ShowMessage<WarActionsMessage>();
            }
            else if (CurrentlyShownMessage == null && (tutEvent == TutorialEvent.HistoryEvent || tutEvent == TutorialEvent.WarAttackSystemSelected || tutEvent == TutorialEvent.PointsAllocated))
            {
                if (PreviouslyShownMessage.GetType() == typeof(UnlockingActionsMessage))
                {
                    ShowMessage<IncomeMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(CouncilActionsMessage))
                {
                    ShowMessage<FamilyMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(RebuildColonyMessage))
                {
                    ShowMessage<PoliticsMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(PoliticsMessage))
                {
                    ShowMessage<OtherMilitaryMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(OtherMilitaryMessage))
                {
                    ShowMessage<DiplomacyMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(DiplomacyMessage))
                {
                    ShowMessage<AcquiringClaimsMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(AcquiringClaimsMessage))
                {
                    ShowMessage<SystemRebellionMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(HealthMessage))
                {
                    ShowMessage<VassalLimitMessage>();
                }
                else if (PreviouslyShownMessage.GetType() == typeof(VassalLimitMessage))
                {
                    ShowMessage<SuggestionsMessage>();
                }
            }
        }
        // Optional hints unlocked once HaveFunMessage has been seen. This runs after the routing
        // above, so nothing happens if a message was just opened. The else-if chain opens at most
        // one hint per history event, and the first rule that matches wins.
        if (CurrentlyShownMessage == null && tutEvent == TutorialEvent.HistoryEvent && GameManager.Game.TutorialStateManager.IsSeen<HaveFunMessage>())
        {
            if (GameManager.Game.GalaxyView.Turn == 10)
            {
                // Set on every history event that lands exactly on turn 10, not on later turns.
                SteamManager.Wrapper.SetStat(SteamStatBoolKey.TENTURNTUTORIALFINISHED, true);
            }
            // Each hint needs three things: it has not been seen yet, the turn has reached its
            // minimum, and its counter is still below a limit. For example, MiddleClickMessage
            // needs turn 4 or later and fewer than 4 middle clicks.
            if (!GameManager.Game.TutorialStateManager.IsSeen<MiddleClickMessage>() && GameManager.Game.GalaxyView.Turn >= 4 && GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.TimesMiddleClicked) < 4)
            {
                ShowMessage<MiddleClickMessage>();
            }
            else if (!GameManager.Game.TutorialStateManager.IsSeen<MapModesMessage>() && GameManager.Game.GalaxyView.Turn >= 5 && GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.MapModesUsed) < 2)
            {
                ShowMessage<MapModesMessage>();
            }
            else if (!GameManager.Game.TutorialStateManager.IsSeen<QuickbarMessage>() && GameManager.Game.GalaxyView.Turn >= 6 && GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.QuickbarIncomeIconClicked) < 2)
            {
                ShowMessage<QuickbarMessage>();
            }
            else if (!GameManager.Game.TutorialStateManager.IsSeen<ImportanceMessage>() && GameManager.Game.GalaxyView.Turn >= 8 && GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.TimesFlagTabClicked) < 2)
            {
                ShowMessage<ImportanceMessage>();
            }
            else if (!GameManager.Game.TutorialStateManager.IsSeen<HistoryMessage>() && GameManager.Game.GalaxyView.Turn >= 9 && GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.HistoryTabClicked) < 3)
            {
                ShowMessage<HistoryMessage>();
            }
            else if (!GameManager.Game.TutorialStateManager.IsSeen<CodexMessage>() && GameManager.Game.GalaxyView.Turn >= 10 && GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.CodexPopupClosed) < 2)
            {
                ShowMessage<CodexMessage>();
            }
            else if (!GameManager.Game.TutorialStateManager.IsSeen<ActionTriggeringMessage>())
            {
                int value2 = GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.StarDynastiesActionsTriggered);
                int value3 = GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.StarDynastiesActionsNotTriggered);
                // The hint fires only after more than 20 recorded actions, with a trigger share
                // above 85%. For example, 18 triggered and 3 not gives 21 > 20 and 18/21 ≈ 0.857,
                // so it is shown. 17 triggered and 3 not gives exactly 20, which fails the first
                // test.
                if (value2 + value3 > 20 && (float)value2 / (float)(value2 + value3) > 0.85f)
                {
                    ShowMessage<ActionTriggeringMessage>();
                }
            }
        }
        // EventModesMessage appears at most once, from turn 7 on, when an event closes. It needs
        // event modes never used, and it is skipped when the pending update and decision count as
        // bubble tier.
        if (CurrentlyShownMessage == null && tutEvent == TutorialEvent.EventClosed && GameManager.Game.TutorialStateManager.IsSeen<HaveFunMessage>() && !GameManager.Game.TutorialStateManager.IsSeen<EventModesMessage>() && GameManager.Game.GalaxyView.Turn >= 7 && GameManager.Game.TutorialStateManager.GetValue(TutorialCounter.EventModesUsed) < 1 && !GameManager.UpdatePanelsManager.IsBubbleTier(GameManager.UpdatePanelsManager.PendingUpdate, GameManager.UpdatePanelsManager.PendingDecision))
        {
            ShowMessage<EventModesMessage>();
        }
    }

    /// <summary>
    /// Reopens the message whose type the state manager still holds while this manager shows
    /// nothing. A stored type that MessageTypeMap lacks is ignored.
    /// </summary>
    public void ContinueTutorial()
    {
        TutorialMessage value;
        if (CurrentlyShownMessage == null && GameManager.Game.TutorialStateManager.CurrentlyShownMessageType != null && MessageTypeMap.TryGetValue(GameManager.Game.TutorialStateManager.CurrentlyShownMessageType, out value))
        {
            ShowMessage(value);
            // When RecentEventsMessage is restored and the turn summary has entries, the turn
            // summary window opens alongside it.
            if (value.GetType() == typeof(RecentEventsMessage) && GameManager.Game.GetTurnSummary().Count > 0)
            {
                GameManager.TopLevelWindowsManager.Show(GameManager.TurnSummaryController);
            }
        }
    }

    /// <summary>
    /// The rectangle is given in unscaled units. Position, size and line width are all multiplied
    /// by ScaleMultiplier. At scale 1.5, a rect at (10,20) of size 100×50 becomes (15,30) of size
    /// 150×75, drawn with width 12.
    /// </summary>
    public void ShowRectangle(Rect rect)
    {
        VectorLine vectorLine = new VectorLine("Rectangle", new List<Vector2>(8), 8f * MainManager.UIScaleManager.ScaleMultiplier);
        vectorLine.color = HighlightsColor;
        vectorLine.joins = Joins.Weld;
        vectorLine.MakeRect(new Rect(rect.position * MainManager.UIScaleManager.ScaleMultiplier, rect.size * MainManager.UIScaleManager.ScaleMultiplier));
        vectorLine.SetCanvas(GameManager.TutorialUIAnnotationsCanvas);
        vectorLine.Draw();
        VectorLineList.Add(vectorLine);
    }

    public void ShowFixedArrow(Vector2 startPoint, Vector2 endPoint)
    {
        // The FixedArrow constructor takes the end point before the start point. Both points are
        // scaled to UI units before being passed in.
        FixedArrowList.Add(new FixedArrow(GameManager.TutorialUIAnnotationsCanvas, endPoint * MainManager.UIScaleManager.ScaleMultiplier, startPoint * MainManager.UIScaleManager.ScaleMultiplier));
    }

    public void ShowAnchoredArrow(Vector3 endPointAnchor, Vector2 startPointOffset)
    {
        // Anchored arrows live on the map overlay canvas. Only the start offset is scaled; the
        // anchor is passed through unchanged.
        AnchoredArrowList.Add(new AnchoredArrow(GameManager.MapOverlayCanvas, endPointAnchor, startPointOffset * MainManager.UIScaleManager.ScaleMultiplier));
    }

    public void ShowFactionGlow(FactionView faction)
    {
        BorderGlow.Set(faction);
    }

    public void ShowLeagueGlow(LeagueView league)
    {
        BorderGlow.Set(league);
    }

    /// <summary>
    /// Does nothing if T was never registered in InitializeMessages.
    /// </summary>
    public void ShowMessage<T>() where T : TutorialMessage
    {
        TutorialMessage value;
        if (MessageTypeMap.TryGetValue(typeof(T), out value))
        {
            ShowMessage(value);
        }
    }

    /// <summary>
    /// CurrentlyShownMessage must be non-null, because its type is read first. A chained follow-up
    /// is queued rather than shown at once, so it opens only after this close has finished and
    /// OnClose has run.
    /// </summary>
    public void CloseMessage()
    {
        TutorialMessage nextMessage;
        if (MessageChainedFromMap.TryGetValue(CurrentlyShownMessage.GetType(), out nextMessage))
        {
            MainManager.ActionQueue.Add(delegate
            {
                ShowMessage(nextMessage);
            });
        }
        ClearAnnotations();
        TutorialWindow.gameObject.SetActive(false);
        // PreviouslyShownMessage is set before OnClose, so the follow-up rules see the message
        // that just closed even if OnClose raises further events.
        PreviouslyShownMessage = CurrentlyShownMessage;
        CurrentlyShownMessage = null;
        GameManager.Game.TutorialStateManager.CurrentlyShownMessageType = null;
        PreviouslyShownMessage.OnClose();
    }

    /// <summary>
    /// Removes every annotation of the open message: vector lines, both kinds of arrows and the
    /// border glow. The lists are cleared so Update stops touching destroyed objects.
    /// </summary>
    public void ClearAnnotations()
    {
        VectorLine.Destroy(VectorLineList);
        VectorLineList.Clear();
        for (int i = 0; i < AnchoredArrowList.Count; i++)
        {
            AnchoredArrowList[i].Destroy();
        }
        AnchoredArrowList.Clear();
        for (int j = 0; j < FixedArrowList.Count; j++)
        {
            FixedArrowList[j].Destroy();
        }
        FixedArrowList.Clear();
        BorderGlow.Clear();
    }

    private void ShowMessage(TutorialMessage triggeredMessage)
    {
        // Replacing an open message runs the same close steps as CloseMessage, minus the chained
        // follow-up and hiding the window. A replaced message therefore never queues its chained
        // successor.
        if (CurrentlyShownMessage != null)
        {
            ClearAnnotations();
            PreviouslyShownMessage = CurrentlyShownMessage;
            CurrentlyShownMessage = null;
            GameManager.Game.TutorialStateManager.CurrentlyShownMessageType = null;
            PreviouslyShownMessage.OnClose();
        }
        CurrentlyShownMessage = triggeredMessage;
        // Recording the type in the state manager is what ContinueTutorial and
        // UIScaleManager_ScaleChanged use to rebuild the message later.
        GameManager.Game.TutorialStateManager.CurrentlyShownMessageType = CurrentlyShownMessage.GetType();
        TutorialWindow.gameObject.SetActive(true);
        TutorialWindow.InitializeRevisedTutorialWindow(GameManager, CurrentlyShownMessage);
        // OnShow runs after the window is set up, so the message can add its rectangles and arrows
        // to an already visible window.
        CurrentlyShownMessage.OnShow();
    }

    /// <summary>
    /// Each message gets the GameManager. Registering them all here fills the three lookup maps,
    /// and a clash of triggers or chain sources throws during initialization.
    /// </summary>
    private void InitializeMessages()
    {
        AddMessage(new WelcomeMessage(GameManager));
        AddMessage(new BackToMenuMessage(GameManager));
        AddMessage(new MapMessage(GameManager));
        AddMessage(new YourCharacterMessage(GameManager));
        AddMessage(new CharacterPanelMessage(GameManager));
        AddMessage(new TraitsMessage(GameManager));
        AddMessage(new SkillsMessage(GameManager));
        AddMessage(new TabPanelsMessage(GameManager));
        AddMessage(new ColoniesMessage(GameManager));
        AddMessage(new FactionsMessage(GameManager));
        AddMessage(new IndependenceMessage(GameManager));
        AddMessage(new LeaguesMessage(GameManager));
        AddMessage(new VassalageMessage(GameManager));
        AddMessage(new UncolonizedMessage(GameManager));
        AddMessage(new HousesMessage(GameManager));
        AddMessage(new MembersMessage(GameManager));
        AddMessage(new InheritanceMessage(GameManager));
        AddMessage(new VictoryMessage(GameManager));
        AddMessage(new EndTurnMessage(GameManager));
        AddMessage(new EventMessage(GameManager));
        AddMessage(new ReactionsMessage(GameManager));
        AddMessage(new HappinessMessage(GameManager));
        AddMessage(new OpinionsMessage(GameManager));
        AddMessage(new OpinionDetailsMessage(GameManager));
        AddMessage(new DecisionsMessage(GameManager));
        AddMessage(new ReputationMessage(GameManager));
        AddMessage(new HonorMessage(GameManager));
        AddMessage(new GrievancesCrimeMessage(GameManager));
        AddMessage(new GrievancesNoCrimeMessage(GameManager));
        AddMessage(new RecentEventsMessage(GameManager));
        AddMessage(new ActionsMessage(GameManager));
        AddMessage(new RightClickMessage(GameManager));
        AddMessage(new ActionsTabMessage(GameManager));
        AddMessage(new MoneyMessage(GameManager));
        AddMessage(new HouseAreasMessage(GameManager));
        AddMessage(new CouncilMessage(GameManager));
        AddMessage(new CouncilActionsMessage(GameManager));
        AddMessage(new FamilyMessage(GameManager));
        AddMessage(new MarriageMessage(GameManager));
        AddMessage(new FindingPartnerMessage(GameManager));
        AddMessage(new HouseLimitMessage(GameManager));
        AddMessage(new MarriageActionsMessage(GameManager));
        AddMessage(new JusticeMessage(GameManager));
        AddMessage(new ExecutorMessage(GameManager));
        AddMessage(new MilitaryMessage(GameManager));
        AddMessage(new ProjectionMessage(GameManager));
        AddMessage(new WarMessage(GameManager));
        AddMessage(new AttackSystemMessage(GameManager));
        AddMessage(new ChooseCommanderMessage(GameManager));
        AddMessage(new BuildupMessage(GameManager));
        AddMessage(new VassalJoinedMessage(GameManager));
        AddMessage(new LaunchAttackMessage(GameManager));
        AddMessage(new ResolutionMessage(GameManager));
        AddMessage(new CountersMessage(GameManager));
        AddMessage(new PickRulerMessage(GameManager));
        AddMessage(new ClaimsMessage(GameManager));
        AddMessage(new AnnexationMessage(GameManager));
        AddMessage(new WarActionsMessage(GameManager));
        AddMessage(new AssignmentsMessage(GameManager));
        AddMessage(new ChooseCharacterMessage(GameManager));
        AddMessage(new TravelNormalMessage(GameManager));
        AddMessage(new TravelCouncillorMessage(GameManager));
        AddMessage(new ActiveAssignmentsMessage(GameManager));
        AddMessage(new ArrestsMessage(GameManager));
        AddMessage(new UnlockingActionsMessage(GameManager));
        AddMessage(new IncomeMessage(GameManager));
        AddMessage(new RebuildColonyMessage(GameManager));
        AddMessage(new PoliticsMessage(GameManager));
        AddMessage(new OtherMilitaryMessage(GameManager));
        AddMessage(new DiplomacyMessage(GameManager));
        AddMessage(new AcquiringClaimsMessage(GameManager));
        AddMessage(new SystemRebellionMessage(GameManager));
        AddMessage(new SecretsMessage(GameManager));
        AddMessage(new IntrigueMessage(GameManager));
        AddMessage(new HealthMessage(GameManager));
        AddMessage(new VassalLimitMessage(GameManager));
        AddMessage(new SuggestionsMessage(GameManager));
        AddMessage(new HaveFunMessage(GameManager));
        AddMessage(new MiddleClickMessage(GameManager));
        AddMessage(new MapModesMessage(GameManager));
        AddMessage(new QuickbarMessage(GameManager));
        AddMessage(new EventModesMessage(GameManager));
        AddMessage(new ImportanceMessage(GameManager));
        AddMessage(new CharacterImportanceMessage(GameManager));
        AddMessage(new HistoryMessage(GameManager));
        AddMessage(new CodexMessage(GameManager));
        AddMessage(new ActionTriggeringMessage(GameManager));
    }

    private void AddMessage(TutorialMessage message)
    {
        // Plain indexer assignment, so registering a type twice keeps only the later instance.
        // Duplicate triggers or chain sources throw instead.
        MessageTypeMap[message.GetType()] = message;
        if (message.EventTrigger.HasValue)
        {
            TutorialEvent value = message.EventTrigger.Value;
            if (MessageTriggerMap.ContainsKey(value))
            {
                // Each event may show only one message directly, so a second claimant is rejected
                // instead of silently replacing the first.
                throw new InvalidOperationException("There are multiple messages that want to be triggered on " + value);
            }
            MessageTriggerMap[value] = message;
        }
        if (message.ChainedFromMessageType != null)
        {
            if (MessageChainedFromMap.ContainsKey(message.ChainedFromMessageType))
            {
                // Closing a message can queue only one chained successor, so two messages
                // following the same type are rejected.
                throw new InvalidOperationException("There are multiple messages that want to be chained off " + message.ChainedFromMessageType.Name);
            }
            MessageChainedFromMap[message.ChainedFromMessageType] = message;
        }
    }
}
