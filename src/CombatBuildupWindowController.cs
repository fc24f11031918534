/*
 * Runs the window for the fleet buildup phase before a battle. It shows an attacker panel and a
 * defender panel, a status line for each side, a scrolling event log, and four buttons that hire
 * mercenaries in batches of 1, 2, 4 and 8. Awake builds and lays out the widgets, and
 * InitializeCombatBuildupWindowController then initializes them. Set must supply the buildup
 * controller and both fleet views before UpdateContents or EnableInteraction runs, because both
 * read Buildup. The hire, OK and Retreat clicks are passed on to the buildup controller, and OK
 * and Retreat also disable every button until EnableInteraction is called again.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.RevisedTutorial;

internal class CombatBuildupWindowController : TopLevelWindowController {
    //------------------------------------------------------------------------
    // STATIC -> instance -> parameterless
    //------------------------------------------------------------------------
    private static readonly Vector2 Size        = new Vector2(400, 600);
    /// <summary>
    /// Static initializers run in textual order, so this must stay above SidePanelSize, which reads
    /// ContentsSize.x; declared after it, that read would see a zero vector.
    /// </summary>
    private static readonly Vector2 ContentsSize = GetContentsSize(Size);
    public  const           float   ButtonHeight = 24;
    public  const           float   LabelHeight  = 22;
    public  const           float   Spacing      = 4;
    public  const           float   MercSpacing  = 2;

    /// <summary>
    /// The card-height constants declared below are compile-time constants, so using them here
    /// before their declaration is fine. The trailing 0 matches the last argument that both panels
    /// receive in their initialization.
    /// </summary>
    private static readonly Vector2 SidePanelSize = new Vector2( ContentsSize.x,
                                                                 CombatSidePanelController.GetHeight( FleetLeaderCardHeight, CommanderCardHeight, 0 ) );

    private const           float   FleetLeaderCardHeight = 64;
    private const           float   CommanderCardHeight   = 32;
    private const           float   ParticipantCardHeight = 32;

    //----------------------------------

    private TextRenderer              AttackerLabel;
    private CombatSidePanelController AttackerPanel;
    
    private TextRenderer              DefenderLabel;
    private CombatSidePanelController DefenderPanel;

    private ScrollableTextRenderer TextLog;
    
    /// <summary>
    /// Buildup, AlliedFleet and EnemyFleet are all assigned together in Set. AlliedFleet is
    /// compared with the attacking fleet view to decide whether the player is launching or passing.
    /// </summary>
    private CombatBuildupController Buildup;
    private FleetView               AlliedFleet;
    private FleetView               EnemyFleet;

    private TextRenderer              HireMercsLabel;
    private TextStyledButtonController Buy8Btn;
    private TextStyledButtonController Buy4Btn;
    private TextStyledButtonController Buy2Btn;
    private TextStyledButtonController Buy1Btn;

    /// <summary>
    /// Accumulates every log entry for the current buildup. Set replaces it with an empty text, so
    /// each buildup starts with a fresh log.
    /// </summary>
    private LazyText LogText;
    
    //------------------------------------------------------------------------
    // CONSTRUCTOR
    //------------------------------------------------------------------------
    public CombatBuildupWindowController() : base() {}

    //------------------------------------------------------------------------
    // LIFECYCLE
    //------------------------------------------------------------------------
    protected override void Awake() {
        base.Awake();
        
        HasHeaderCloseButton      = false;
        SuppressesOtherTopWindows = true;
        SetTitle("Fleet Buildup");
        
        UIFactory.SetSize(gameObject, Size);

        // The widgets are stacked by increasing y, and each rect is placed from the previous one's
        // yMax. The merc buttons form two rows of two: 2 and 1 first, then 8 and 4. Each button is
        // half the contents width minus the gap, so a 380 contents width gives buttons 189 wide,
        // with the second column at x 191.
        Buy2Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy2Btn.SetTextAlignment(TMPro.TextAlignmentOptions.Left);
        Buy2Btn.Clicked += (s, e) => { BuyMercsBtn_Clicked(2); };
        Rect Buy2BtnRect = new Rect(0, 0, (ContentsSize.x - MercSpacing) / 2, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy2Btn.gameObject, Buy2BtnRect);

        Buy1Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy1Btn.SetTextAlignment(TMPro.TextAlignmentOptions.Left);
        Buy1Btn.Clicked += (s, e) => { BuyMercsBtn_Clicked(1); };
        Rect Buy1BtnRect = new Rect(Buy2BtnRect.xMax + MercSpacing, 0, Buy2BtnRect.width, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy1Btn.gameObject, Buy1BtnRect);

        Buy8Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy8Btn.SetTextAlignment(TMPro.TextAlignmentOptions.Left);
        Buy8Btn.Clicked += (s, e) => { BuyMercsBtn_Clicked(8); };
        // The second row starts at 24 + 2 = 26, so the buttons use the tighter MercSpacing rather
        // than Spacing.
        Rect Buy8BtnRect = new Rect(0, Buy2BtnRect.yMax + MercSpacing, Buy2BtnRect.width, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy8Btn.gameObject, Buy8BtnRect);

        Buy4Btn = UIFactory.CreateWithComponent<TextStyledButtonController>(Content);
        Buy4Btn.SetTextAlignment(TMPro.TextAlignmentOptions.Left);
        Buy4Btn.Clicked += (s, e) => { BuyMercsBtn_Clicked(4); };
        Rect Buy4BtnRect = new Rect(Buy8BtnRect.xMax + MercSpacing, Buy8BtnRect.yMin, Buy2BtnRect.width, ButtonHeight);
        UIFactory.SetPositionInFixedParent(Buy4Btn.gameObject, Buy4BtnRect);
        
        HireMercsLabel = TextRenderer.CreateWithinContainer(Content);
        // The label sits directly at the second row's yMax, with no spacing added.
        Rect HireMercsRect = new Rect(0, Buy4BtnRect.yMax, ContentsSize.x, LabelHeight);
        UIFactory.SetPositionInFixedParent(HireMercsLabel.ContainerObject, HireMercsRect);

        // The dimming image is created before its panel and given the same rect. Later siblings
        // draw on top in Unity UI, so it acts as a half-transparent backdrop behind the panel.
        Image DefenderDimming = UIFactory.CreateWithComponent<Image>(Content);
        DefenderDimming.color = new UnityEngine.Color(0, 0, 0, .5f);

        DefenderPanel = UIFactory.CreateWithComponent<CombatSidePanelController>("Defender Panel", Content);
        Rect DefenderPanelRect = new Rect(0, HireMercsRect.yMax + Spacing, SidePanelSize.x, SidePanelSize.y);
        UIFactory.SetPositionInFixedParent(DefenderPanel.gameObject, DefenderPanelRect);
        UIFactory.SetPositionInFixedParent(DefenderDimming.gameObject, DefenderPanelRect);

        DefenderLabel = TextRenderer.CreateWithinContainer(Content);
        Rect DefenderLabelRect = new Rect(0, DefenderPanelRect.yMax, ContentsSize.x, LabelHeight);
        UIFactory.SetPositionInFixedParent(DefenderLabel.ContainerObject, DefenderLabelRect);

        Image AttackerDimming = UIFactory.CreateWithComponent<Image>(Content);
        AttackerDimming.color = new UnityEngine.Color(0, 0, 0, .5f);

        AttackerPanel = UIFactory.CreateWithComponent<CombatSidePanelController>("Attacker Panel", Content);
        Rect AttackerPanelRect = new Rect(0, DefenderLabelRect.yMax + Spacing, SidePanelSize.x, SidePanelSize.y);
        UIFactory.SetPositionInFixedParent(AttackerPanel.gameObject, AttackerPanelRect);
        UIFactory.SetPositionInFixedParent(AttackerDimming.gameObject, AttackerPanelRect);

        AttackerLabel = TextRenderer.CreateWithinContainer(Content);
        Rect AttackerLabelRect = new Rect(0, AttackerPanelRect.yMax, ContentsSize.x, LabelHeight);
        UIFactory.SetPositionInFixedParent(AttackerLabel.ContainerObject, AttackerLabelRect);
        
        // The log takes whatever height is left below the attacker label, so changing any widget
        // height above shrinks or grows the log.
        Rect  EventsRect      = new Rect(0, AttackerLabelRect.yMax + Spacing, ContentsSize.x, ContentsSize.y - AttackerLabelRect.yMax - Spacing);

        TextLog = UIFactory.CreateWithComponent<ScrollableTextRenderer>(Content);
        TextLog.SetBackgroundColor(new UnityEngine.Color(0, 0, 0, .5f));
        UIFactory.SetPositionInFixedParent(TextLog.gameObject, EventsRect);
    }

    public void InitializeCombatBuildupWindowController( GameManager gameManager ) {
        InitializeTopLevelWindowController( gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true );

        // The base initialization comes first, and the child initializers then read the inherited
        // GameManager property rather than the parameter.
        AttackerLabel.InitializeTextRenderer( GameManager,
                                              TextType.LargeButton,
                                              TMPro.TextAlignmentOptions.Left,
                                              LazyText.Get( "Attacker" ),
                                              TextLinkMode.Inactive );

        AttackerPanel.InitializeCombatSidePanelController( GameManager,
                                                           true,
                                                           SidePanelSize.x,
                                                           FleetLeaderCardHeight,
                                                           CommanderCardHeight,
                                                           ParticipantCardHeight,
                                                           0 );
        
        DefenderLabel.InitializeTextRenderer( GameManager,
                                              TextType.LargeButton,
                                              TMPro.TextAlignmentOptions.Left,
                                              LazyText.Get( "Defender" ),
                                              TextLinkMode.Inactive );

        DefenderPanel.InitializeCombatSidePanelController( GameManager,
                                                           true,
                                                           SidePanelSize.x,
                                                           FleetLeaderCardHeight,
                                                           CommanderCardHeight,
                                                           ParticipantCardHeight,
                                                           0 );
        
        // The log starts with no text, and it is the only renderer here with active links; the
        // labels are all inactive.
        TextLog.InitializeScrollableTextRenderer( GameManager, TextType.ButtonSmall, TMPro.TextAlignmentOptions.TopLeft, null, TextLinkMode.Active );

        // No text is given here; UpdateContents sets the label's text each time it runs.
        HireMercsLabel.InitializeTextRenderer( GameManager,
                                                TextType.LargeButton,
                                                TMPro.TextAlignmentOptions.Left );
    }
    //------------------------------------------------------------------------
    // METHODS
    //------------------------------------------------------------------------
    override public void UpdateContents() {
        base.UpdateContents();
        // Pins the window's right edge to the screen's right edge. It centres the window
        // vertically in the space above a 120-unit bottom band; with a scaled height of 1080, y =
        // 120 + (1080 - 120 - 600) / 2 = 300.
        UIFactory.SetPositionFromBottomLeft( gameObject,
                                            MainManager.UIScaleManager.ScaledScreenWidth - Size.x,
                                            120f + ((MainManager.UIScaleManager.ScaledScreenHeight - 120f - Size.y) * 0.5f) );

        AttackerPanel.Set( Buildup.AttackingFleetView, null );
        DefenderPanel.Set( Buildup.DefendingFleetView, null );
        // Surprise takes precedence over launch, so when both flags are set only the surprise text
        // shows.
        if ( Buildup.HasAttackerSurprise ) {
            AttackerLabel.SetText( LazyText.Get( "Attacker - HAS SURPRISE" ) );
            DefenderLabel.SetText( LazyText.Get( "Defender" ) );
        }
        else if ( Buildup.HasAttackerLaunched ) {
            AttackerLabel.SetText( LazyText.Get( "Attacker - FLEET CLOSING IN" ) );
            // After a launch, the defender's label counts down the moves it has left, for example
            // "Defender - 3 Moves Remaining".
            var Text = LazyText.Get("Defender - ");
            Text.Append(Buildup.PostLaunchDefenderMovesRemaining)
                .Append(" Moves Remaining");
            DefenderLabel.SetText(Text);
        }
        else {
            AttackerLabel.SetText( LazyText.Get( "Attacker" ) );
            DefenderLabel.SetText( LazyText.Get( "Defender" ) );
        }
        TextLog.ScrollToBottomLeft();
        
        HireMercsLabel.SetText( LazyText.Get( "Hire Mercenaries" ) );
        // Each button is enabled only if the allied leader can pay the cost for that batch size.
        // Without an allied fleet the buttons keep whatever enabled state they had before, but
        // their captions below are still refreshed.
        if ( AlliedFleet != null ) {
            Buy1Btn.IsButtonEnabled = Buildup.GetMercCost( 1 ).CanPay( AlliedFleet.Leader );
            Buy2Btn.IsButtonEnabled = Buildup.GetMercCost( 2 ).CanPay( AlliedFleet.Leader );
            Buy4Btn.IsButtonEnabled = Buildup.GetMercCost( 4 ).CanPay( AlliedFleet.Leader );
            Buy8Btn.IsButtonEnabled = Buildup.GetMercCost( 8 ).CanPay( AlliedFleet.Leader );
        }
        Buy8Btn.LazyText = GetBtnText( 8 );
        Buy4Btn.LazyText = GetBtnText( 4 );
        Buy2Btn.LazyText = GetBtnText( 2 );
        Buy1Btn.LazyText = GetBtnText( 1 );
    }


    //------------------------------------------------------------
    //   E V E N T  --  L O G  --  L I S T
    //------------------------------------------------------------

    public void AddLogLine( LazyText title ) {
        // A newline is added only between entries, so the log never starts with a blank line.
        if ( LogText.IsEmpty ) {
            LogText.Append( title );
        }
        else {
            LogText.Append( Environment.NewLine, title );
        }
        // Pushes the whole accumulated text and scrolls, so the newest entry is visible.
        TextLog.SetText( LogText );
        TextLog.ScrollToBottomLeft();
    }

    /// <summary>
    /// Appends exactly as AddLogLine does but neither calls SetText nor scrolls. The entry reaches
    /// the renderer only when a later AddLogLine pushes the accumulated text.
    /// </summary>
    public void AddLogLineNonEcho( LazyText title ) {
        if ( LogText.IsEmpty ) {
            LogText.Append( title );
        }
        else {
            LogText.Append( Environment.NewLine, title );
        }
    }

    public void DisableInteraction() {
        // Disable the Buildup Controller Buttons
        DisableOKButton();
        DisableCloseButton();

        // Disable the Buy Merc Buttons
        Buy1Btn.IsButtonEnabled = false;
        Buy2Btn.IsButtonEnabled = false;
        Buy4Btn.IsButtonEnabled = false;
        Buy8Btn.IsButtonEnabled = false;
    }
    /// <summary>
    /// Only enables buttons and never disables any, so a button left off by DisableInteraction
    /// stays off if its tutorial lock is still closed.
    /// </summary>
    public void EnableInteraction() {
        // TUTORIAL: OK button can only do something if the player has units to launch (which isn't possible until they've hired mercs)
        if ( GameManager.Game.TutorialStateManager.IsUnlocked( TutorialLock.CombatMercsBought_Opens_Launch ) ) {
            // When the enemy is attacking, OK means PASS and is always allowed. When the player
            // attacks, LAUNCH needs a nonzero allied strength, which in the tutorial first comes
            // from hired mercs.
            if ( Buildup.AttackingFleetView == EnemyFleet || AlliedFleet.Strength.Total > 0 ) {
                EnableOKButton();
            }
        }

        // TUTORIAL: Retreat button will show before the OK button is unlocked, but can't be pressed until after
        if ( GameManager.Game.TutorialStateManager.IsUnlocked( TutorialLock.CombatDefendersMove3_Opens_Retreat_AND_unlocks_clicking ) ) {
            EnableCloseButton( );
        }

        // TUTORIAL: Mercenaries
        if ( GameManager.Game.TutorialStateManager.IsUnlocked( TutorialLock.CombatAttackerLaunches_mercsShow ) ) {
            // Same affordability checks as UpdateContents, but without its null guard, so
            // AlliedFleet must be set whenever this lock is open.
            Buy1Btn.IsButtonEnabled = Buildup.GetMercCost( 1 ).CanPay( AlliedFleet.Leader );
            Buy2Btn.IsButtonEnabled = Buildup.GetMercCost( 2 ).CanPay( AlliedFleet.Leader );
            Buy4Btn.IsButtonEnabled = Buildup.GetMercCost( 4 ).CanPay( AlliedFleet.Leader );
            Buy8Btn.IsButtonEnabled = Buildup.GetMercCost( 8 ).CanPay( AlliedFleet.Leader );
        }
    }
    //------------------------------------------------------------

    private LazyText GetBtnText(int units) {
        // Builds the caption as the cost, then the strength aligned at a 24em TextMeshPro indent.
        // The strength is the unit strength times the batch size, so 4 units at a unit strength of
        // 10 show 40.
        return LazyText.Get( "  "                                      ,
                              Buildup.GetMercCost( units )              ,
                             "<indent=24em>: "                          ,
                              Buildup.MercUnitStrength * ( (float) units ),
                             "</indent>"                                  );
    }

    protected override bool OnOKButtonClicked() {
        // The buildup is finished before the buttons are disabled; neither this nor the Retreat
        // handler re-enables them.
        Buildup.FinishBuildup();
        DisableInteraction();
        return false;
    }
    protected override bool OnCloseButtonClicked() {
        Buildup.Retreat();
        DisableInteraction();
        return false;
    }

    //------------------------------------------------------------------------
    // PUBLIC METHODS
    //------------------------------------------------------------------------
    public void Set( CombatBuildupController buildup, FleetView alliedFleet, FleetView enemyFleet )
    {
        Buildup     = buildup;
        AlliedFleet = alliedFleet;
        EnemyFleet  = enemyFleet;
        
        // The OK button reads LAUNCH when the player is attacking and PASS otherwise.
        OKButtonText = (buildup.AttackingFleetView == alliedFleet) ? "LAUNCH" : "PASS";
        // Retreat is offered only when the buildup says the player may retreat; the text is set
        // regardless.
        HasCloseButton = buildup.PlayerCanRetreat;
        CloseButtonText = "RETREAT";

        // Starts a new empty log and pushes it at once, clearing any text left from an earlier
        // buildup.
        LogText = LazyText.Get();
        TextLog.SetText( LogText );
        TextLog.ScrollToBottomLeft();
    }

    //------------------------------------------------------------
    //------------------------------------------------------------
    private void AppendFleet( LazyText text, string title, FleetView fleet ) {
        // Writes a multi-line summary of one fleet: its title, strength and commander, then
        // participants, mercenaries and supporters. The last three sections appear only when they
        // are non-empty.
        text.Append( title );
        text.Append( Environment.NewLine + "Strength: <v>",
                     fleet.Strength,
                     "</v>" );
        text.Append( Environment.NewLine );

        text.Append( Environment.NewLine + "Commander: ", fleet.Commander );
        text.Append( Environment.NewLine );

        // The participant collection is disposed when the block ends, so it must not be kept
        // beyond this loop.
        using ( var participants = fleet.GetParticipants( false ) ) {
            if ( participants.Count > 0 ) {
                text.Append( Environment.NewLine + "Participants:" );

                for ( int i = 0; i < participants.Count; i++ ) {
                    text.Append( Environment.NewLine );
                    // If the house head is visible it is named first, and a participant who is not
                    // the head is added in parentheses. If the head is not visible, the house is
                    // named instead, always with the participant in parentheses.
                    if ( participants[i].House.CurrentHead.IsVisible ) {
                        text.Append( participants[i].House.CurrentHead );
                        if ( participants[i] != participants[i].House.CurrentHead ) {
                            text.Append( " (", participants[i], ")" );
                        }
                    }
                    else {
                        text.Append( participants[i].House );
                        text.Append( " (", participants[i], ")" );
                    }

                    // Each participant's share of strength is looked up from its location rather
                    // than taken from the participant itself.
                    text.Append( " ", fleet.CalculateParticipationStrength( participants[i].Location ) );
                }
            }
        }

        // The mercenary line is skipped when the mercenary strength equals FleetStrength.Zero.
        if ( fleet.MercenaryStrength != FleetStrength.Zero ) {
            text.Append( Environment.NewLine + "Mercenaries: ", fleet.MercenaryStrength );
        }

        // Supporters are the fleet members that are not participants; each is listed on its own
        // line under a header.
        using ( var supporters = fleet.GetNonParticipantMembers( true ) ) {
            if ( supporters.Count > 0 ) {
                text.Append( Environment.NewLine + "Supporters:" );
                for ( var i = 0; i < supporters.Count; i++ ) {
                    text.Append( Environment.NewLine, supporters[i] );
                }
            }
        }
    }
    //------------------------------------------------------------
    //------------------------------------------------------------
    private void BuyMercsBtn_Clicked( int units ) {
        // Only forwards the request; the buttons' enabled states and captions change the next time
        // UpdateContents runs.
        Buildup.HireMercs( units );
    }
}
