/*
 * Builds and refreshes the bottom-left HUD panel, which shows the player's character card,
 * happiness and reputation text with bars, and money, vassal and action-point counters. Each
 * element has a tooltip and opens a codex topic when clicked. Awake creates every child object and
 * places it using static rects derived from Size, Margin, ControlSpacing and CardRect.
 * InitializeBottomLeftToolbarController must run afterwards: it passes the game manager to those
 * children and subscribes to tutorial unlocks. UpdateContents reads the player's character view
 * and faction and rewrites all texts, bar values and tooltips, and OnDestroy returns the two
 * pooled bars.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utils;
using Telmetra.StarDynasties.Engine.Views;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Engine = Telmetra.StarDynasties.Engine;

internal class BottomLeftToolbarController : GalaxyUpdateLinkedBehaviour {

	/// <summary>
	/// Every field used here is assigned in Awake, so this must run after Awake. The money, vassal
	/// and AP renderers get a right margin of ReputationTextRect.height (about 29.3). Their icons
	/// occupy the band from 0.8 to 0.2 heights in from the right edge, so right-aligned numbers end
	/// before the icon.
	/// </summary>
	public void InitializeBottomLeftToolbarController(GameManager gameManager) {
		InitializeGalaxyUpdateLinkedBehaviour(gameManager);
		this.TooltipController.InitializeTooltipController(this.GameManager);
		Window.InitializeWindowController(this.GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.FloralLarge, false, WindowController.HeaderType.None);
		Card.InitializeRevisedCharacterCardController(this.GameManager, false, true, true, true, true);
		HappinessTextRenderer.InitializeTextRenderer(GameManager, Engine.UI.TextType.UIGeneric, TextAlignmentOptions.TopLeft, null, TextLinkMode.Inactive, null, null, true);
		HappinessTextRenderer.margin = new Vector4(4, 3, 4, 3);
		ReputationTextRenderer.InitializeTextRenderer(GameManager, Engine.UI.TextType.UIGeneric, TextAlignmentOptions.TopLeft, null, TextLinkMode.Inactive, null, null, true);
		ReputationTextRenderer.margin = new Vector4(4, 3, 4, 3);
		MoneyTextRenderer.InitializeTextRenderer(GameManager, Engine.UI.TextType.HelpText, TextAlignmentOptions.Right, null, TextLinkMode.Inactive, null, null, true);
		MoneyTextRenderer.margin = new Vector4(4, 3, ReputationTextRect.height, 3);
		VassalTextRenderer.InitializeTextRenderer(GameManager, Engine.UI.TextType.HelpText, TextAlignmentOptions.Right, null, TextLinkMode.Inactive, null, null, true);
		VassalTextRenderer.margin = new Vector4(4, 3, ReputationTextRect.height, 3);
		APTextRenderer.InitializeTextRenderer(GameManager, Engine.UI.TextType.HelpText, TextAlignmentOptions.Right, null, TextLinkMode.Inactive, null, null, true);
		APTextRenderer.margin = new Vector4(4, 3, ReputationTextRect.height, 3);

		// The suggestion panel starts hidden and only appears through ShowSuggestions.
		SuggestionPanel.InitializeRevisedSuggestionPanelController(GameManager);
		SuggestionPanel.gameObject.SetActive(false);

		GameManager.Game.TutorialStateManager.LockUnlocked += TutorialStateManager_LockUnlocked;
	}

	/// <summary>
	/// Unlocking Actions reveals this toolbar and the quickbar. Unlocking Strengthen reveals the
	/// suggestion panel that was hidden during initialization.
	/// </summary>
	private void TutorialStateManager_LockUnlocked(Engine.RevisedTutorial.TutorialLock tutorialLock) {
		if (tutorialLock == Engine.RevisedTutorial.TutorialLock.Actions) {
			GameManager.ShowBottomLeftControl();
			GameManager.Quickbar.gameObject.SetActive(true);
		}

		if (tutorialLock == Engine.RevisedTutorial.TutorialLock.Strengthen) {
			ShowSuggestions();
		}
	}

	/// <summary>
	/// Both bars were taken from the global pool in Awake, so they go back to it here rather than
	/// being destroyed with this object.
	/// </summary>
	protected override void OnDestroy() {
		MainManager.GlobalObjectPool.Release(HappinessBar);
		MainManager.GlobalObjectPool.Release(ReputationBar);

		base.OnDestroy();
	}

	public override void UpdateContents() {
		base.UpdateContents();

		var playerView = GameManager.Game.GalaxyView.PlayerCharacter;
		// The card receives the same player view that every indicator below reads.
		Card.Set(playerView);

		// Order of checks matters: the ±0.5 bands are tested before the sign tests. For example,
		// 0.7 gives Loved, 0.3 gives Liked, -0.2 gives Disliked, and only exactly 0 gives Neutral.
		var reputationPhrase = LazyText.Get("Reputation: ");
		if (playerView.GeneralOpinion >= 0.5f) {
			reputationPhrase.AppendPositive("Loved");
		}
		else if (playerView.GeneralOpinion <= -0.5f) {
			reputationPhrase.AppendNegative("Despised");
		}
		else if (playerView.GeneralOpinion > 0f) {
			reputationPhrase.AppendPositive("Liked");
		}
		else if (playerView.GeneralOpinion < 0f) {
			reputationPhrase.AppendNegative("Disliked");
		}
		else {
			reputationPhrase.AppendNeutral("Neutral");
		}
		ReputationTextRenderer.SetText(reputationPhrase);
		// The bar takes the raw opinion. The tooltip scales it by 100 and rounds, so 0.347 shows
		// as 35.
		ReputationBar.Value = playerView.GeneralOpinion;
		TooltipController.SetTooltipText(ReputationIndicator, LazyText.Get(string.Format(Parameters.GetString("UITooltip.BottomLeftToolbar.Reputation"), (int)Math.Round(playerView.GeneralOpinion * 100))).AppendClickForTopic("opinion"), false);

		var happinessPhrase = LazyText.Get("Happiness: ");
		// Thresholds on the mapped value are exclusive lower bounds. For example, 61 gives
		// Thrilled, 60 gives Happy, 20 gives Pleased, 0 gives Neutral, -20 gives Troubled, and -60
		// gives Miserable.
		if (playerView.MappedHappiness() > 60) {
			happinessPhrase.AppendPositive("Thrilled");
		}
		else if (playerView.MappedHappiness() > 20) {
			happinessPhrase.AppendPositive("Happy");
		}
		else if (playerView.MappedHappiness() > 0) {
			happinessPhrase.AppendPositive("Pleased");
		}
		else if (playerView.MappedHappiness() == 0) {
			happinessPhrase.AppendNeutral("Neutral");
		}
		else if (playerView.MappedHappiness() > -20) {
			happinessPhrase.AppendNegative("Worried");
		}
		else if (playerView.MappedHappiness() > -60) {
			happinessPhrase.AppendNegative("Troubled");
		}
		else {
			happinessPhrase.AppendNegative("Miserable");
		}
		HappinessTextRenderer.SetText(happinessPhrase);
		// The bar uses raw Happiness, whereas the label and tooltip use MappedHappiness().
		HappinessBar.Value = playerView.Happiness;

		var toolTipText = LazyText.Get(string.Format(Parameters.GetString("UITooltip.BottomLeftToolbar.Happiness"), playerView.MappedHappiness()));
		toolTipText.Append(Environment.NewLine);
		toolTipText.Append(Environment.NewLine);
		toolTipText.Append("Effects of ");
		toolTipText.AppendColorCoded(playerView.LastTickHappiness);
		toolTipText.Append(" happiness last turn:");

		toolTipText.Append(Environment.NewLine);
		toolTipText.AppendColorCodedSigned(playerView.LastReputationHappinessModifier);
		toolTipText.Append(" to Reputation this turn");

		toolTipText.Append(Environment.NewLine);
		// Multipliers are turned into a signed percentage change: 1.15 shows as +15%, and 0.9
		// shows as -10%.
		toolTipText.AppendColorCodedSigned((playerView.LastHappinessSkillMultiplier - 1) * 100, suffix: "%");
		toolTipText.Append(" to Skills Increase on start of turn");

		toolTipText.Append(Environment.NewLine);
		toolTipText.AppendColorCodedSigned(playerView.LastAPHappinessBonus);
		toolTipText.Append(" to AP this turn");

		// The house-score line only appears when the player is the head or a council member.
		if (playerView.IsHead || playerView.IsCouncilMember) {
			toolTipText.Append(Environment.NewLine);
			toolTipText.AppendColorCodedSigned((playerView.LastHappinessScoreMultiplier - 1) * 100, suffix: "%");
			toolTipText.Append(" contribution to house scores this turn");
		}
		toolTipText.AppendClickForTopic("happiness");

		TooltipController.SetTooltipText(HappinessIndicator, toolTipText, false);

		SetMoneyIndicator(playerView);
		SetVassalsIndicator();

		SetAPIndicator(playerView);
	}

	/// <summary>
	/// These handlers are attached to PointerClickHandler components in Awake. Each opens the same
	/// codex topic that the matching tooltip's AppendClickForTopic names.
	/// </summary>
	private void ReputationIndicator_PointerClicked(object sender, PointerEventData eventData) {
		this.GameManager.Codex.NavigateToLoud("opinion");
	}
	private void HappinessIndicator_PointerClicked(object sender, PointerEventData eventData) {
		this.GameManager.Codex.NavigateToLoud("happiness");
	}
	private void MoneyTextRenderer_PointerClicked(object sender, PointerEventData eventData) {
		this.GameManager.Codex.NavigateToLoud("houseincome");
	}
	private void VassalTextRenderer_PointerClicked(object sender, PointerEventData eventData) {
		this.GameManager.Codex.NavigateToLoud("vassallimit");
	}
	private void APTextRenderer_PointerClicked(object sender, PointerEventData eventData) {
		this.GameManager.Codex.NavigateToLoud("ap");
	}

	/// <summary>
	/// Activating the panel before UpdateContents ensures the refresh runs on a visible object.
	/// </summary>
	public void ShowSuggestions() {
		SuggestionPanel.gameObject.SetActive(true);
		SuggestionPanel.UpdateContents();
	}

	private void SetMoneyIndicator(CharacterView character) {
		// Wealth is floored, so 12.9 shows as 12. Income is formatted with "n1", giving one
		// decimal and group separators, so 1234.56 becomes "1,234.6" in an English culture.
		var money = (int)Math.Floor(character.Wealth);
		var income = character.House.FinalIncomeThisTick.ToString("n1");
		MoneyTextRenderer.SetText(LazyText.Get("<cv>").Append(money).Append("</cv>"));

		TooltipController.SetTooltipText(MoneyTextRenderer.ContainerObject, LazyText.Get(String.Format(Parameters.GetString("UITooltip.BottomLeftToolbar.Money"), money, income)).AppendClickForTopic("houseincome"), false);
	}

	/// <summary>
	/// When there is no player faction, nothing is set, so the vassal text and tooltip keep
	/// whatever they last showed.
	/// </summary>
	private void SetVassalsIndicator() {
		if (GameManager.Game.GalaxyView.PlayerFaction != null) {
			var vassals = GameManager.Game.GalaxyView.PlayerFaction.NumVassals;
			var vassalLimit = GameManager.Game.GalaxyView.PlayerFaction.MaxVassals;
			string colorCode;
			// The tag is chosen by comparing count to limit. For example, 3 of 5 uses pv, 6 of 5
			// uses nv, and 5 of 5 uses v; the same tag wraps both the toolbar text and the tooltip
			// figure.
			if (vassals < vassalLimit) {
				colorCode = "pv";
			}
			else if (vassals > vassalLimit) {
				colorCode = "nv";
			}
			else {
				colorCode = "v";
			}

			VassalTextRenderer.SetText(LazyText.Get("<", colorCode, ">").Append(vassals).Append(" / ").Append(vassalLimit).Append("</", colorCode, ">"));

			var vassalToolTipText = LazyText.Get("Vassals: <" + colorCode + ">" + vassals + "/" + vassalLimit + "</" + colorCode + ">");
			vassalToolTipText.Append(Environment.NewLine);
			vassalToolTipText.Append(GameManager.Game.GalaxyView.PlayerFaction.VassalLimitDesc);
			vassalToolTipText.AppendClickForTopic("vassallimit");
			TooltipController.SetTooltipText(VassalTextRenderer.ContainerObject, vassalToolTipText, false);
		}
	}

	/// <summary>
	/// The character argument is the galaxy view's PlayerCharacter passed from UpdateContents, so
	/// the modifier and breakdown read below describe the same character.
	/// </summary>
	private void SetAPIndicator(CharacterView character) {
		LazyText text = LazyText.Get("<cv>").Append(character.ActionPoints).Append("</cv> ");

		var modifiers = GameManager.Game.GalaxyView.PlayerCharacter.APModifierThisTurn ;
		// The parenthesised modifier is shown only when nonzero. For example, 5 AP with a modifier
		// of -2 renders as "5 (-2)" inside its tags, while a modifier of 0 leaves just "5 ".
		if (modifiers != 0) {
			text.Append("(<av>").Append(modifiers).Append("</av>)");
		}

		APTextRenderer.SetText(text);

		var tooltip = LazyText.Get(GameManager.Game.GalaxyView.PlayerCharacter.ActionPointsBreakdown).AppendClickForTopic("ap");
		TooltipController.SetTooltipText(APTextRenderer.ContainerObject, tooltip, false);
	}

	/// <summary>
	/// The whole toolbar is 880 by 120, and every rect below is laid out inside this box.
	/// </summary>
	public static readonly Vector2 Size = new Vector2(880, 120);
	static readonly Vector2 Margin = new Vector2(10, 10);
	static readonly Vector2 ControlSpacing = new Vector2(6, 6);

	/// <summary>
	/// The card sits 416 units from the left and one margin from the top. Its size comes from the
	/// card controller's reference size, and the text column to its right fills whatever width
	/// remains.
	/// </summary>
	public static readonly Rect CardRect = new Rect(416, Margin.y, RevisedCharacterCardController.RefSize.x, RevisedCharacterCardController.RefSize.y);
	/// <summary>
	/// The shadow extends 10 units past the card's top, bottom and right edges but starts 6 units
	/// inside its left edge.
	/// </summary>
	static readonly Rect CardShadowRect = new Rect(
		CardRect.x - 10 + 16,
		CardRect.y - 10,
		CardRect.width + 20 - 16,
		CardRect.height + 20
	);

	/// <summary>
	/// The y value equals the toolbar height, so positioning from the bottom-left places the
	/// suggestion panel on the toolbar's top edge, 10 units right of the card.
	/// </summary>
	public static readonly Vector2 SuggestionsPanelPos = new Vector2(CardRect.xMax + 10, Size.y);

	/// <summary>
	/// The three rows share the height left after two margins and two spacings: (120 - 20 - 12) / 3
	/// ≈ 29.33. Rows therefore start at y = 10, 45.33 and 80.67, and the last ends at 110, leaving
	/// a 10-unit bottom margin.
	/// </summary>
	static readonly Rect HappinessTextRect = new Rect(CardRect.xMax + Margin.x, Margin.y, Size.x - CardRect.xMax - Margin.x * 2, (Size.y - Margin.y * 2 - ControlSpacing.y * 2) / 3);
	/// <summary>
	/// The bars take the row's full width but only 8 units of height, across the top of their
	/// indicator.
	/// </summary>
	static readonly Rect HappinessBarRect = new Rect(HappinessTextRect.x, HappinessTextRect.y, HappinessTextRect.width, 8);
	static readonly Rect ReputationTextRect = new Rect(HappinessTextRect.x, HappinessTextRect.yMax + ControlSpacing.y, HappinessTextRect.width, HappinessTextRect.height);
	static readonly Rect ReputationBarRect = new Rect(ReputationTextRect.x, ReputationTextRect.y, ReputationTextRect.width, 8);

	/// <summary>
	/// Icons are 0.6 of a row height (about 17.6). They are offset 0.2 row heights down, which
	/// centers them vertically in the row.
	/// </summary>
	static readonly Vector2 IconSize = new Vector2(ReputationTextRect.height * 0.6f, ReputationTextRect.height * 0.6f);
	/// <summary>
	/// The bottom row splits the reputation row's width into three equal cells with two spacings
	/// between them: (width - 12) / 3 each.
	/// </summary>
	public static readonly Rect MoneyTextRect = new Rect(ReputationTextRect.x, ReputationTextRect.yMax + ControlSpacing.y, (ReputationTextRect.width - ControlSpacing.x * (2)) / 3, ReputationTextRect.height);
	static readonly Rect MoneyIconRect = new Rect(MoneyTextRect.xMax - ReputationTextRect.height * 0.8f, MoneyTextRect.y + ReputationTextRect.height * 0.2f, IconSize.x, IconSize.y);
	public static readonly Rect VassalTextRect = new Rect(MoneyTextRect.xMax + ControlSpacing.x, ReputationTextRect.yMax + ControlSpacing.y, (ReputationTextRect.width - ControlSpacing.x * (2)) / 3, ReputationTextRect.height);
	static readonly Rect VassalIconRect = new Rect(VassalTextRect.xMax - ReputationTextRect.height * 0.8f, VassalTextRect.y + ReputationTextRect.height * 0.2f, IconSize.x, IconSize.y);
	public static readonly Rect APTextRect = new Rect(VassalTextRect.xMax + ControlSpacing.x, ReputationTextRect.yMax + ControlSpacing.y, (ReputationTextRect.width - ControlSpacing.x * (2)) / 3, ReputationTextRect.height);
	static readonly Rect APIconRect = new Rect(APTextRect.xMax - APTextRect.height * 0.8f, VassalTextRect.y + ReputationTextRect.height * 0.2f, IconSize.x, IconSize.y);

	TooltipController TooltipController;

	WindowController Window;
	RevisedCharacterCardController Card;

	GameObject HappinessIndicator;
	TextRenderer HappinessTextRenderer;
	BarController HappinessBar;

	GameObject ReputationIndicator;
	TextRenderer ReputationTextRenderer;
	BarController ReputationBar;

	TextRenderer MoneyTextRenderer;

	TextRenderer VassalTextRenderer;

	TextRenderer APTextRenderer;

	RevisedSuggestionPanelController SuggestionPanel;

	/// <summary>
	/// Children are created in draw order, since later siblings render on top. The shadow goes
	/// first, then the window background, a half-black darken layer over the whole panel, the card,
	/// and finally the indicators and icons.
	/// </summary>
	void Awake() {
		this.name = "Bottom Left Toolbar";

		gameObject.SetSize(Size);
		gameObject.SetPositionFromBottomLeft(0, 0);

		// The tooltip controller lives on this object and is used for every indicator's tooltip.
		TooltipController = this.gameObject.AddComponent<TooltipController>();

		SuggestionPanel = gameObject.CreateWithComponent<RevisedSuggestionPanelController>();
		SuggestionPanel.gameObject.SetPositionFromBottomLeft(SuggestionsPanelPos.x, SuggestionsPanelPos.y);

		var cardShadow = gameObject.CreateWithComponent<Image>();
		cardShadow.gameObject.SetPositionInFixedParent(CardShadowRect);
		cardShadow.sprite = MainManager.ResourceManager.GetImage("WindowBackgroundShadow_NoDownward");
		cardShadow.color = WindowBackgroundController.DropshadowColor.SetAlpha(0.25f);
		cardShadow.type = Image.Type.Sliced;

		Window = gameObject.CreateWithComponent<WindowController>();
		Window.IsFloralLargeSigilAlignedRight = true;
		Window.gameObject.SetCustomStretch(0, 0, 1, 1);

		var darken = UIFactory.CreateWithComponent<Image>("Darken", gameObject);
		darken.color = new Color(0, 0, 0, 0.5f);
		darken.gameObject.SetCustomStretch(0, 0, 1, 1);

		Card = gameObject.CreateWithComponent<RevisedCharacterCardController>();
		Card.gameObject.SetPositionInFixedParent(CardRect);

		HappinessIndicator = UIFactory.CreateEmpty("Happiness Indicator", this.gameObject);
		HappinessIndicator.AddComponent<PointerClickHandler>().PointerClicked += HappinessIndicator_PointerClicked;
		HappinessIndicator.SetPositionInFixedParent(HappinessTextRect);

		HappinessTextRenderer = TextRenderer.CreateWithinContainer(HappinessIndicator, new Color(0, 0, 0, 0.5f));
		HappinessTextRenderer.ContainerObject.SetCustomStretch(0, 0, 1, 1);

		// Each bar is taken from the global object pool and parented to its indicator, so it sits
		// inside the indicator's rect; OnDestroy releases it.
		HappinessBar = MainManager.GlobalObjectPool.Get<BarController>(HappinessIndicator);
		HappinessBar.IsShowingBorder = false;
		HappinessBar.gameObject.SetPositionInFixedParent(new Rect(0, 0, HappinessBarRect.width, HappinessBarRect.height));

		ReputationIndicator = UIFactory.CreateEmpty("Reputation Indicator", this.gameObject);
		ReputationIndicator.AddComponent<PointerClickHandler>().PointerClicked += ReputationIndicator_PointerClicked;
		ReputationIndicator.SetPositionInFixedParent(ReputationTextRect);

		ReputationTextRenderer = TextRenderer.CreateWithinContainer(ReputationIndicator, new Color(0, 0, 0, 0.5f));
		ReputationTextRenderer.ContainerObject.SetCustomStretch(0, 0, 1, 1);

		ReputationBar = MainManager.GlobalObjectPool.Get<BarController>(ReputationIndicator);
		ReputationBar.IsShowingBorder = false;
		ReputationBar.gameObject.SetPositionInFixedParent(new Rect(0, 0, ReputationBarRect.width, ReputationBarRect.height));

		MoneyTextRenderer = TextRenderer.CreateWithinContainer(this.gameObject, new Color(0, 0, 0, 0.5f));
		MoneyTextRenderer.ContainerObject.SetPositionInFixedParent(MoneyTextRect);
		MoneyTextRenderer.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += MoneyTextRenderer_PointerClicked;

		var moneyIconContainer = UIFactory.CreateWithComponent<Image>("Money Icon", gameObject);
		moneyIconContainer.gameObject.SetPositionInFixedParent(MoneyIconRect);
		moneyIconContainer.SetConcise(Engine.Views.GalaxyView.MoneyIcon);
		// The icon overlaps the right end of the money cell and is created after it, so it is on
		// top. Turning off raycasts lets clicks on it reach the cell's click handler.
		moneyIconContainer.raycastTarget = false;

		VassalTextRenderer = TextRenderer.CreateWithinContainer(this.gameObject, new Color(0, 0, 0, 0.5f));
		VassalTextRenderer.ContainerObject.SetPositionInFixedParent(VassalTextRect);
		// Unlike the money container, this uses GetAddComponent, which presumably reuses an
		// existing click handler instead of adding a second one.
		VassalTextRenderer.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += VassalTextRenderer_PointerClicked;

		var vassalIconContainer = UIFactory.CreateWithComponent<Image>("Vassal Icon", gameObject);
		vassalIconContainer.gameObject.SetPositionInFixedParent(VassalIconRect);

		vassalIconContainer.sprite = MainManager.ResourceManager.GetImage("icon_vassals");
		// Unlike the money and AP icons, the vassal icon sets its sprite and color directly rather
		// than through SetConcise.
		vassalIconContainer.color = Engine.UI.ColorLibrary.Purple.ToColor();
		vassalIconContainer.raycastTarget = false;

		APTextRenderer = TextRenderer.CreateWithinContainer(this.gameObject, new Color(0, 0, 0, 0.5f));
		APTextRenderer.ContainerObject.SetPositionInFixedParent(APTextRect);
		APTextRenderer.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += APTextRenderer_PointerClicked;

		var apIconContainer = UIFactory.CreateWithComponent<Image>("AP Icon", gameObject);
		apIconContainer.gameObject.SetPositionInFixedParent(APIconRect);
		apIconContainer.SetConcise(Engine.Views.GalaxyView.APIcon);
		apIconContainer.raycastTarget = false;
	}
}
