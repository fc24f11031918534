/*
 * Builds and runs the galaxy screen's bottom-right toolbar: a map-mode panel, a one-pixel
 * separator, a grid of buttons that open top-level panels, an End Turn button, a date readout and
 * three small icon buttons. Awake creates every child object and wires the click handlers.
 * InitializeBottomRightToolbarController must be called afterwards: it sizes and places each
 * child, initializes and registers the panels, and subscribes to action-manager and tutorial
 * events. From then on, those events and the tutorial locks decide which buttons are enabled, and
 * UpdateContents refreshes the date text.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.GameData;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.UI;

internal class BottomRightToolbarController : GalaxyUpdateLinkedBehaviour {
	public const float Height = 120f;
	public const float TextHeight = 26f;
	private static readonly Vector2 Margin = new Vector2(10f, 10f);
	private static readonly Vector2 Spacing = new Vector2(6f, 6f);
	/// <summary>
	/// Two button rows plus the date row fill the fixed height: (120 - 2*10 margin - 2*6 spacing -
	/// 26 text row) / 2 = 31, so each grid button is 112 by 31.
	/// </summary>
	private static readonly Vector2 ButtonSize = new Vector2(112f, (Height - Margin.y * 2f - Spacing.y * 2f - TextHeight) / 2f);
	private static readonly Vector2 CodexButtonSize = new Vector2(26f, 26f);

	private WindowController Window;
	private RevisedMapModePanelController MapModePanel;
	private Image Seperator;
	private TextStyledButtonController SecretsButton;
	private TextStyledButtonController ActionsButton;
	private TextStyledButtonController VictoryButton;
	private TextStyledButtonController ContactsButton;
	private TextStyledButtonController EventsButton;
	private TextStyledButtonController EndTurnButton;
	private IconStyledButtonController UpdatePopupSettingsButton;
	private IconStyledButtonController FeedbackButton;
	private TextStyledButtonController CodexButton;
	private TextRenderer DateTextRenderer;
	private RevisedVictoryPanelController VictoryPanel;
	private AllKnownSecretsPanelController SecretsPanel;
	private ContactsPanelController ContactsPanel;
	private ActionsPanelController ActionsPanel;
	private UpdatePopupsSettingsWindowController UpdatePanel;
	private TooltipController TooltipController;

	public Vector2 Size { get; private set; }

	/// <summary>
	/// Only creates the children and hooks up their handlers; sizes, positions and anything that
	/// needs the GameManager are left to the initialize method.
	/// </summary>
	private void Awake() {
		name = "Bottom Right Toolbar";
		TooltipController = gameObject.AddComponent<TooltipController>();

		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);

		var darken = UIFactory.CreateWithComponent<Image>("Darken", gameObject);
		darken.color = new Color(0f, 0f, 0f, 0.5f);
		UIFactory.SetCustomStretch(darken.gameObject, 0f, 0f, 1f, 1f);

		MapModePanel = UIFactory.CreateWithComponent<RevisedMapModePanelController>(gameObject);

		Seperator = UIFactory.CreateWithComponent<Image>("Seperator", gameObject);
		Seperator.color = ColorLibrary.Seperator.ToColor();

		// Each panel is created with no parent and stays separate from the toolbar; it is
		// initialized and registered with the top-level windows manager later and is shown only
		// through that manager.
		SecretsPanel = UIFactory.CreateWithComponent<AllKnownSecretsPanelController>((GameObject)null);
		SecretsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		SecretsButton.Text = "SECRETS";
		SecretsButton.Clicked += SecretsButton_Clicked;

		ActionsPanel = UIFactory.CreateWithComponent<ActionsPanelController>((GameObject)null);
		ActionsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		ActionsButton.Text = "ACTIONS";
		ActionsButton.Clicked += ActionsButton_Clicked;

		VictoryPanel = UIFactory.CreateWithComponent<RevisedVictoryPanelController>((GameObject)null);
		VictoryButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		VictoryButton.Text = "VICTORY";
		VictoryButton.Clicked += VictoryButton_Clicked;

		ContactsPanel = UIFactory.CreateWithComponent<ContactsPanelController>((GameObject)null);
		ContactsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		ContactsButton.Text = "CONTACTS";
		ContactsButton.Clicked += ContactsButton_Clicked;

		EventsButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		EventsButton.Text = "EVENTS";
		EventsButton.Clicked += EventsButton_Clicked;

		UpdatePanel = UIFactory.CreateWithComponent<UpdatePopupsSettingsWindowController>((GameObject)null);
		UpdatePopupSettingsButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
		UpdatePopupSettingsButton.Icon.sprite = MainManager.ResourceManager.GetImage("icon_importanceconcept");
		UpdatePopupSettingsButton.Clicked += UpdatePopupSettingsButton_Clicked;

		FeedbackButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
		FeedbackButton.Icon.sprite = MainManager.ResourceManager.GetImage("icon_feedback");
		// Looks up a scene object named "UserReporting" at click time and asks its
		// UserReportingScript to start a user report.
		FeedbackButton.Clicked += (s, e) => {
			var userReporting = GameObject.Find("UserReporting");
			var script = userReporting.GetComponent<UserReportingScript>();
			script.CreateUserReport();
		};

		CodexButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		CodexButton.Text = "?";
		CodexButton.Clicked += CodexButton_Clicked;

		EndTurnButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
		EndTurnButton.Text = "END TURN";
		EndTurnButton.HighlightColor = ColorLibrary.Negative.ToColor();
		EndTurnButton.SetTextType(TextType.Header);
		EndTurnButton.Clicked += EndTurnButton_Clicked;

		DateTextRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0f, 0f, 0f, 0.5f));
	}

	/// <summary>
	/// Must run after Awake, because it initializes and positions the children Awake created.
	/// </summary>
	new public void InitializeBottomRightToolbarController(GameManager gameManager) {
		InitializeGalaxyUpdateLinkedBehaviour(gameManager);
		TooltipController.InitializeTooltipController(GameManager);

		Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal,
			WindowBackgroundController.SigilType.FloralLarge,
			false, WindowController.HeaderType.None, false, false);
        DateTextRenderer.InitializeTextRenderer(GameManager, TextType.MinorTableValue, TextAlignmentOptions.Left,
			null, TextLinkMode.Inactive);
		DateTextRenderer.margin = new Vector4(4f, 4f, 4f, 4f);

		MapModePanel.InitializeRevisedMapModePanelController(GameManager);

		// The width is the two 10-pixel margins, six 6-pixel spacings (two on each side of the
		// separator and two between the three button columns), three 112-pixel columns, the
		// map-mode panel's width and one pixel for the separator. That gives 393 plus the panel
		// width. MapModePanel must be initialized before this line so that its Size is known.
		Size = new Vector2(
			Margin.x * 2f + Spacing.x * 6f + ButtonSize.x * 3f + MapModePanel.Size.x +
			1f, Height);
		UIFactory.SetSize(gameObject, Size);
		UIFactory.SetPositionFromBottomRight(gameObject, 0f, 0f);

		var mapModeRect = new Rect(Margin.x, Margin.y, MapModePanel.Size.x, MapModePanel.Size.y);
		UIFactory.SetPositionInFixedParent(MapModePanel.gameObject, mapModeRect);
		var seperatorRect = new Rect(
			mapModeRect.xMax + Spacing.x * 2f, Margin.y,
			1f, Size.y - Margin.y * 2f);
		UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);

		// The first button row starts two spacings past the separator at y = 10. Its three columns
		// begin 6 pixels after the previous column's right edge.
		var secretsRect = new Rect(seperatorRect.xMax + Spacing.x * 2f,
			Margin.y, ButtonSize.x, ButtonSize.y);
		UIFactory.SetPositionInFixedParent(SecretsButton.gameObject, secretsRect);
		var actionsRect = new Rect(secretsRect.xMax + Spacing.x,
			Margin.y, ButtonSize.x, ButtonSize.y);
		UIFactory.SetPositionInFixedParent(ActionsButton.gameObject, actionsRect);
		var victoryRect = new Rect(actionsRect.xMax + Spacing.x,
			Margin.y, ButtonSize.x, ButtonSize.y);
		UIFactory.SetPositionInFixedParent(VictoryButton.gameObject, victoryRect);

		// The second row sits one spacing past the first: y = 10 + 31 + 6 = 47.
		var contactsRect = new Rect(seperatorRect.xMax + Spacing.x * 2f, secretsRect.yMax + Spacing.y,
			ButtonSize.x, ButtonSize.y);
		UIFactory.SetPositionInFixedParent(ContactsButton.gameObject, contactsRect);
		var eventsRect = new Rect(contactsRect.xMax + Spacing.x, actionsRect.yMax + Spacing.y,
			ButtonSize.x, ButtonSize.y);
		UIFactory.SetPositionInFixedParent(EventsButton.gameObject, eventsRect);
		// End Turn takes the third column of the second row and extends down through the date row.
		// Its height is 31 + 6 + 26 = 63, so it runs from y 47 to y 110, level with the bottom of
		// the date row.
		var endTurnRect = new Rect(eventsRect.xMax + Spacing.x, victoryRect.yMax + Spacing.y,
			ButtonSize.x, ButtonSize.y + Spacing.y + TextHeight);
		UIFactory.SetPositionInFixedParent(EndTurnButton.gameObject, endTurnRect);

		// The date row starts at y = 84. The date text is 2*112 - 3*26 - 2*6 = 134 wide. The three
		// 26-pixel icon buttons and their three 6-pixel gaps then bring the row to 230, the same
		// width as two button columns plus the gap between them.
		var dateRect = new Rect(seperatorRect.xMax + Spacing.x * 2f, contactsRect.yMax + Spacing.y,
			ButtonSize.x * 2f - CodexButtonSize.x * 3f - Spacing.x * 2f, TextHeight);
		UIFactory.SetPositionInFixedParent(DateTextRenderer.ContainerObject, dateRect);
		var updatePopupSettingsRect = new Rect(dateRect.xMax + Spacing.x,
			contactsRect.yMax + Spacing.y,
			CodexButtonSize.x, CodexButtonSize.y);
		UIFactory.SetPositionInFixedParent(UpdatePopupSettingsButton.gameObject, updatePopupSettingsRect);
		var feedbackButtonRect = new Rect(updatePopupSettingsRect.xMax + Spacing.x,
			contactsRect.yMax + Spacing.y,
			CodexButtonSize.x, CodexButtonSize.y);
		UIFactory.SetPositionInFixedParent(FeedbackButton.gameObject, feedbackButtonRect);
		var codexRect = new Rect(feedbackButtonRect.xMax + Spacing.x,
			contactsRect.yMax + Spacing.y,
			CodexButtonSize.x, CodexButtonSize.y);
		UIFactory.SetPositionInFixedParent(CodexButton.gameObject, codexRect);

		// Each panel is initialized and then registered, so it can later be shown through
		// TopLevelWindowsManager.Show.
		VictoryPanel.InitializeRevisedVictoryPanelController(gameManager);
		GameManager.TopLevelWindowsManager.Register(VictoryPanel);
		SecretsPanel.InitializeAllKnownSecretsPanelController(gameManager);
		GameManager.TopLevelWindowsManager.Register(SecretsPanel);
		ContactsPanel.InitializeContactsPanelController(gameManager);
		GameManager.TopLevelWindowsManager.Register(ContactsPanel);
		ActionsPanel.InitializeActionsPanelController(gameManager);
		GameManager.TopLevelWindowsManager.Register(ActionsPanel);
		UpdatePanel.InitializeUpdatePopupsSettingsWindowController(gameManager);
		GameManager.TopLevelWindowsManager.Register(UpdatePanel);

		// These handlers enable or disable the buttons whenever the action manager allows or
		// blocks interaction. OnDestroy removes them again.
		GameManager.ActionManager.InteractionEnabled += ActionManager_InteractionEnabled;
        GameManager.ActionManager.InteractionDisabled += ActionManager_InteractionDisabled;

        TooltipController.SetTooltipText(DateTextRenderer.gameObject, LazyText.Get("The current date. Each turn is six months."));
		TooltipController.SetTooltipText(CodexButton.gameObject, LazyText.Get("Codex" + Environment.NewLine + Environment.NewLine + "More information on game mechanics"));
		TooltipController.SetTooltipText(UpdatePopupSettingsButton.gameObject, LazyText.Get("Event Popups Settings" + Environment.NewLine + Environment.NewLine + "Configure the volume of event popups generated"));
		TooltipController.SetTooltipText(FeedbackButton.gameObject, LazyText.Get("Feedback Report" + Environment.NewLine + Environment.NewLine + "Send us some feedback or report a bug"));

		// Actions and End Turn start out locked until the matching tutorial locks open. The
		// LockUnlocked handler then enables them one at a time.
		ActionsButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Actions);
		GameManager.Game.TutorialStateManager.LockUnlocked += TutorialStateManager_LockUnlocked;
		EndTurnButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Phases);
	}

    /// <summary>
    /// IntelView reveals the whole bottom-right control, and Phases enables End Turn. Actions is
    /// enabled only during the player's turn; outside it, the button waits for EnableWindows, which
    /// checks the same lock again.
    /// </summary>
    private void TutorialStateManager_LockUnlocked(TutorialLock tutorialLock)
    {
        if (tutorialLock == TutorialLock.IntelView) {
            GameManager.ShowBottomRightControl();
        }
        if (tutorialLock == TutorialLock.Phases) {
            EndTurnButton.IsButtonEnabled = true; 
        }
        if (tutorialLock == TutorialLock.Actions && GameManager.Game.IsInPlayerTurn) {
            ActionsButton.IsButtonEnabled = true; 
        }
    }
    protected override void OnDestroy() {
		GameManager.ActionManager.InteractionEnabled -= ActionManager_InteractionEnabled;
        GameManager.ActionManager.InteractionDisabled -= ActionManager_InteractionDisabled;
        base.OnDestroy();
	}

   /// <summary>
   /// Reads the galaxy view's date on each update and shows it at half-year steps, matching the
   /// six-month turns in the tooltip.
   /// </summary>
   public override void UpdateContents() {
		base.UpdateContents();
        var date = GameManager.Game.GalaxyView.DateTime;
        // Months below 6 read as "Early" and the rest as "Late": month 5 gives "Early ", month 6
        // gives "Late ". The year follows, inside the "<pv>" and "</pv>" markers.
        DateTextRenderer.SetText(LazyText.Get("Date: <pv>",
			date.Month < 6 ? "Early " : "Late ", date.Year, "</pv>"));
	}
	
	/// <summary>
	/// This button, and the Actions, Victory, Contacts and popup-settings buttons, opens its panel
	/// only while GameManager.Game.IsStatic is true. Otherwise the click does nothing.
	/// </summary>
	private void SecretsButton_Clicked(object sender, PointerEventData eventData) {
        if (GameManager.Game.IsStatic) {
            GameManager.TopLevelWindowsManager.Show(SecretsPanel);
        }
	}

	private void ActionsButton_Clicked(object sender, PointerEventData eventData) {
        if (GameManager.Game.IsStatic) {
            GameManager.TopLevelWindowsManager.Show(ActionsPanel);
        }
	}

	private void VictoryButton_Clicked(object sender, PointerEventData eventData) {
        if (GameManager.Game.IsStatic) {
            GameManager.TopLevelWindowsManager.Show(VictoryPanel);
        }
	}

	private void ContactsButton_Clicked(object sender, PointerEventData eventData) {
        if (GameManager.Game.IsStatic) {
            GameManager.TopLevelWindowsManager.Show(ContactsPanel);
        }
	}

	/// <summary>
	/// Events, Codex and End Turn have no IsStatic check, so they act on every click that reaches
	/// them.
	/// </summary>
	private void EventsButton_Clicked(object sender, PointerEventData eventData) {
        GameManager.TopLevelWindowsManager.Show(GameManager.TurnSummaryController);
	}

	private void UpdatePopupSettingsButton_Clicked(object sender, PointerEventData eventData) {
        if (GameManager.Game.IsStatic) {
            GameManager.Game.TutorialStateManager.Increment(TutorialCounter.Settings);
            GameManager.TopLevelWindowsManager.Show(UpdatePanel);
        }
	}

	/// <summary>
	/// Records a codex visit in the tutorial counters before opening the codex.
	/// </summary>
	private void CodexButton_Clicked(object sender, PointerEventData eventData) {
		GameManager.Game.TutorialStateManager.Increment(TutorialCounter.VisitCodex);
		GameManager.Codex.Open();
	}

    private void EndTurnButton_Clicked(object sender, PointerEventData eventData) {
        GameManager.ActionManager.EndTurn();
	}

	/// <summary>
	/// Disables the panel buttons when interaction stops. End Turn is set separately by the
	/// interaction handlers, and the Codex and Feedback buttons are never disabled here.
	/// </summary>
	public void DisableWindows() {
		SecretsButton.IsButtonEnabled = false;
		ActionsButton.IsButtonEnabled = false;
		VictoryButton.IsButtonEnabled = false;
		ContactsButton.IsButtonEnabled = false;
		EventsButton.IsButtonEnabled = false;
		UpdatePopupSettingsButton.IsButtonEnabled = false;
	}

	/// <summary>
	/// Re-enables the panel buttons, except that Actions follows the tutorial lock, so ending a
	/// blocked phase cannot unlock it early.
	/// </summary>
	public void EnableWindows() {
		SecretsButton.IsButtonEnabled = true;
        ActionsButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Actions);
        VictoryButton.IsButtonEnabled = true;
		ContactsButton.IsButtonEnabled = true;
		EventsButton.IsButtonEnabled = true;
		UpdatePopupSettingsButton.IsButtonEnabled = true;
	}

	public void SwitchToDefaultMapMode() {
		MapModePanel.SwitchToDefaultMapMode();
	}

    /// <summary>
    /// End Turn is enabled again only if the Phases lock is already open.
    /// </summary>
    private void ActionManager_InteractionEnabled() {
        EndTurnButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.Phases);
        EnableWindows();
    }
    private void ActionManager_InteractionDisabled() {
        EndTurnButton.IsButtonEnabled = false;
        DisableWindows();
	}
}
