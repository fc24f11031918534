/*
 * Builds and refreshes a small data card about one character: a relationship-and-age line, an
 * opinion row toward a contrasted character, a reputation row and a happiness row, each of the
 * last three with a bar, a label and a tooltip. Awake creates the child widgets.
 * InitializeCharacterSummaryDataController must run next: it attaches the game manager, subscribes
 * to contrasted-character changes and lays the widgets out. Set stores the character and calls
 * UpdateContents, which rebuilds every label, bar value and tooltip. The contrast-change event
 * redraws only the opinion row, through UpdateOpinion. The three bars are borrowed from the global
 * object pool and returned in OnDestroy.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Tempus;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.GameplayComponents.ScienceProjectGroups;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Codex;
using Telmetra.StarDynasties.Engine.CultureDynasties;
using Telmetra.StarDynasties.Engine.Evaluators;
using Telmetra.StarDynasties.Engine.Events;
using Telmetra.StarDynasties.Engine.GameEvents;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.GameplayComponents.GalacticCouncilGroups;
using Telmetra.StarDynasties.Engine.GameplayComponents.IndividualGroups;
using Telmetra.StarDynasties.Engine.GameplayComponents.MessageGroups;
using Telmetra.StarDynasties.Engine.GameplayComponents.RiskGroups;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Meta;
using Telmetra.StarDynasties.Engine.ModProviders;
using Telmetra.StarDynasties.Engine.Orders;
using Telmetra.StarDynasties.Engine.Orders.Economy;
using Telmetra.StarDynasties.Engine.OrdersBuildMenus;
using Telmetra.StarDynasties.Engine.Ownership;
using Telmetra.StarDynasties.Engine.Stubs;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utilities.Math;
using Telmetra.StarDynasties.Engine.Codex.TopicGroups;
using Telmetra.StarDynasties.Engine.Geometry;
using Telmetra.StarDynasties.Engine.Memory.ViewMemories;
using Telmetra.StarDynasties.Engine.SaveManagement;
using Telmetra.StarDynasties.Engine.Settings;
using Telmetra.StarDynasties.Engine.Utilities;
using Telmetra.StarDynasties.Engine.Utilities.Orders;
using Telmetra.StarDynasties.Engine.Views.Views;

internal class CharacterSummaryDataController : GalaxyUpdateLinkedBehaviour
{
	private TooltipController TooltipController;

	private TextRenderer RelationshipAgeText;

	private Image Seperator;

	private TextRenderer OpinionText;

	private BarController OpinionBar;

	private TextRenderer ReputationText;

	private BarController ReputationBar;

	private TextRenderer HappinessText;

	private BarController HappinessBar;

	/// <summary>
	/// Stays null until Set assigns it; UpdateContents and UpdateOpinion read it without a null
	/// check, so Set must come before any refresh.
	/// </summary>
	private CharacterView Character;

	/// <summary>
	/// The bars come from the global object pool rather than being created, which is why OnDestroy
	/// has to release each of them.
	/// </summary>
	private void Awake()
	{
		gameObject.name = "Data Card";
		TooltipController = gameObject.GetAddComponent<TooltipController>();
		RelationshipAgeText = TextRenderer.CreateWithinContainer(gameObject);
		Seperator = UIFactory.CreateWithComponent<Image>(gameObject).SetConcise(ColorManager.HighlightSecondary);
		OpinionText = TextRenderer.CreateWithinContainer(gameObject);
		// The click handler sits on the text's container, so a click anywhere in that area opens
		// the codex topic.
		OpinionText.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += OpinionText_PointerClicked;
		OpinionBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
		OpinionBar.IsShowingBorder = false;
		ReputationText = TextRenderer.CreateWithinContainer(gameObject);
		ReputationText.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += ReputationText_PointerClicked;
		ReputationBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
		ReputationBar.IsShowingBorder = false;
		HappinessText = TextRenderer.CreateWithinContainer(gameObject);
		HappinessText.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += HappinessText_PointerClicked;
		HappinessBar = MainManager.GlobalObjectPool.Get<BarController>(gameObject);
		HappinessBar.IsShowingBorder = false;
	}

	public void InitializeCharacterSummaryDataController(GameManager gameManager, Vector2 size, float barHeight, float textHeight)
	{
		InitializeGalaxyUpdateLinkedBehaviour(gameManager);
		TooltipController.InitializeTooltipController(GameManager);
		GameManager.ContrastedCharacterManager.ContrastedCharacterChanged += ContrastedCharacterManager_ContrastedCharacterChanged;

		// The leftover height is split into four equal gaps: before the reputation bar, the
		// opinion bar, the separator and the relationship line. For example, size.y 100, barHeight
		// 6 and textHeight 14 give (100 - (18 + 56 + 1)) / 4 = 6.25, and the last row then ends at
		// exactly 100. The 1 is the separator's height. If size.y is smaller than the content, the
		// spacing goes negative and rows overlap.
		float oneElementSpacing = (size.y - (barHeight * 3 + textHeight * 4 + 1)) / 4;
		Rect currentRect = new Rect(0, 0, size.x, barHeight);
		((Component)HappinessBar).gameObject.SetPositionInFixedParent(currentRect);
		currentRect = new Rect(0, currentRect.yMax, size.x, textHeight);
		HappinessText.ContainerObject.SetPositionInFixedParent(currentRect);
		HappinessText.InitializeTextRenderer(GameManager, TextType.Value, TextAlignmentOptions.Left);
		currentRect = new Rect(0, currentRect.yMax + oneElementSpacing, size.x, barHeight);
		((Component)ReputationBar).gameObject.SetPositionInFixedParent(currentRect);
		currentRect = new Rect(0, currentRect.yMax, size.x, textHeight);
		ReputationText.ContainerObject.SetPositionInFixedParent(currentRect);
		ReputationText.InitializeTextRenderer(GameManager, TextType.Value, TextAlignmentOptions.Left);
		currentRect = new Rect(0, currentRect.yMax + oneElementSpacing, size.x, barHeight);
		((Component)OpinionBar).gameObject.SetPositionInFixedParent(currentRect);
		currentRect = new Rect(0, currentRect.yMax, size.x, textHeight);
		OpinionText.ContainerObject.SetPositionInFixedParent(currentRect);
		// Only the opinion text, which names the contrasted character, uses TextLinkMode.Active.
		// The relationship line below uses TooltipOnly.
		OpinionText.InitializeTextRenderer(GameManager, TextType.Value, TextAlignmentOptions.Left, null, TextLinkMode.Active);
		currentRect = new Rect(0, currentRect.yMax + oneElementSpacing, size.x, 1);
		((Component)Seperator).gameObject.SetPositionInFixedParent(currentRect);
		currentRect = new Rect(0, currentRect.yMax + oneElementSpacing, size.x, textHeight);
		RelationshipAgeText.ContainerObject.SetPositionInFixedParent(currentRect);
		RelationshipAgeText.InitializeTextRenderer(GameManager, TextType.Value, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);
	}

	protected override void OnDestroy()
	{
		// The guard covers a card destroyed before initialisation, or after the contrast manager
		// is gone, when there is nothing to unsubscribe from.
		if ((GameManager != null) && (GameManager.ContrastedCharacterManager != null))
			GameManager.ContrastedCharacterManager.ContrastedCharacterChanged -= ContrastedCharacterManager_ContrastedCharacterChanged;
		base.OnDestroy();
		// The bars are returned to the pool only after the base class has torn down.
		MainManager.GlobalObjectPool.Release(OpinionBar);
		MainManager.GlobalObjectPool.Release(ReputationBar);
		MainManager.GlobalObjectPool.Release(HappinessBar);
	}

	public override void UpdateContents()
	{
		base.UpdateContents();

		{
			// The " (dead)" suffix is added only for dead characters. The same text is also set as
			// the line's backing tooltip.
			LazyText text = LazyText.Get("<b>", Character.VerbalisedKinRelationshipFromPC, ", Age: ", Character.AgeInYears, Character.IsAlive ? "" : " (dead)", "</b>");
			RelationshipAgeText.SetText(text);
			RelationshipAgeText.SetBackingTooltipText(text);
		}

		UpdateOpinion();

		{
			LazyText text = LazyText.Get("Reputation: ");
			// GeneralOpinion bands: 0.5 and above is Loved, -0.5 and below is Despised, anything
			// else above 0 is Liked, anything else below 0 is Disliked, and exactly 0 is Neutral.
			// For example, 0.3 gives Liked.
			if (Character.GeneralOpinion >= 0.5f)
				text.AppendPositive("Loved");
			else if (Character.GeneralOpinion <= -0.5f)
				text.AppendNegative("Despised");
			else if (Character.GeneralOpinion > 0f)
				text.AppendPositive("Liked");
			else if (Character.GeneralOpinion < 0f)
				text.AppendNegative("Disliked");
			else
				text.AppendNeutral("Neutral");
			ReputationText.SetText(text);
		}
		ReputationBar.Value = Character.GeneralOpinion;
		// The tooltip shows opinion as a rounded percentage; for example, 0.456 becomes 46.
		TooltipController.SetTooltipText(ReputationText.ContainerObject, GameManager.Game.GetText("UI.CharacterSummary.Reputation", (int) Math.Round((double)(Character.GeneralOpinion * 100f)), Character).AppendClickForTopic("opinion"));

		{
			LazyText text = LazyText.Get("Happiness: ");
			// Bands on MappedHappiness run from the top down. For example, exactly 20 fails "> 20"
			// and lands on Pleased, and exactly -20 fails "> -20" and lands on Troubled.
			if(Character.MappedHappiness() > 60)
				text.AppendPositive("Thrilled");
			else if (Character.MappedHappiness() > 20)
				text.AppendPositive("Happy");
			else if (Character.MappedHappiness() > 00)
				text.AppendPositive("Pleased");
			else if (Character.MappedHappiness() == 00)
				text.AppendNeutral("Neutral");
			else if (Character.MappedHappiness() > -20)
				text.AppendNegative("Worried");
			else if (Character.MappedHappiness() > -60)
				text.AppendNegative("Troubled");
			else
				text.AppendNegative("Miserable");
			HappinessText.SetText(text);
		}
		// The bar takes the raw Happiness value, while the label bands and tooltip use
		// MappedHappiness.
		HappinessBar.Value = Character.Happiness;
		{
			LazyText text = GameManager.Game.GetText("UI.CharacterSummary.Happiness", Character, Character.MappedHappiness());

			text.Append(Environment.NewLine + Environment.NewLine + "Effects of ").AppendColorCoded(Character.LastTickHappiness).Append(" happiness last turn:");
			text.Append(Environment.NewLine).AppendColorCodedSigned(Character.LastReputationHappinessModifier).Append(" to Reputation this turn");
			// The multiplier is turned into a signed percentage; for example, 1.15 shows +15% and
			// 0.9 shows -10%.
			text.Append(Environment.NewLine).AppendColorCodedSigned((Character.LastHappinessSkillMultiplier - 1) * 100, suffix: "%").Append(" to Skills Increase on start of turn");
			text.Append(Environment.NewLine).AppendColorCodedSigned(Character.LastAPHappinessBonus).Append(" to AP this turn");
			// The house-score line is added only for heads or council members.
			if (Character.IsHead || Character.IsCouncilMember)
				text.Append(Environment.NewLine).AppendColorCodedSigned((Character.LastHappinessScoreMultiplier - 1) * 100, suffix: "%").Append(" contribution to house scores this turn");
			text.AppendClickForTopic("happiness");
		
			TooltipController.SetTooltipText(HappinessText.ContainerObject, text);
		}
	}

	/// <summary>
	/// Only the opinion row depends on the contrasted character, so only that row is redrawn.
	/// </summary>
	private void ContrastedCharacterManager_ContrastedCharacterChanged(object sender, ContrastedCharacterChangedEventArgs eventArgs)
	{
		UpdateOpinion();
	}

	private void OpinionText_PointerClicked(object sender, PointerEventData eventData)
	{
		GameManager.Codex.NavigateToLoud("opinion");
	}

	/// <summary>
	/// Reputation opens the "opinion" topic, the same topic its tooltip points to.
	/// </summary>
	private void ReputationText_PointerClicked(object sender, PointerEventData eventData)
	{
		GameManager.Codex.NavigateToLoud("opinion");
	}

	private void HappinessText_PointerClicked(object sender, PointerEventData eventData)
	{
		GameManager.Codex.NavigateToLoud("happiness");
	}
	
	public void Set(CharacterView character)
	{
		Character = character;
		UpdateContents();
	}

	/// <summary>
	/// Asks the contrast manager which character this one should be compared with. With no
	/// contrast, the opinion text is emptied and the bar hidden. Otherwise the label, the tooltip
	/// (approval as a rounded percentage, e.g. 0.72 gives 72) and the bar value are all taken from
	/// ApprovalTo.
	/// </summary>
	private void UpdateOpinion()
	{
		CharacterView contrastedCharacter = GameManager.ContrastedCharacterManager.DetermineLocalContrast(Character);
		if (contrastedCharacter == null)
		{
			OpinionText.SetText(LazyText.Get());
			((Component)OpinionBar).gameObject.SetActive(false);
		}
		else
		{
			OpinionText.SetText(LazyText.Get("Opinion of: ", contrastedCharacter));
			TooltipController.SetTooltipText(OpinionText.ContainerObject, GameManager.Game.GetText("UI.CharacterSummary.OpinionOf", Character, contrastedCharacter, (int)Math.Round(Character.ApprovalTo(contrastedCharacter) * 100)).AppendClickForTopic("opinion"));
			((Component)OpinionBar).gameObject.SetActive(true);
			OpinionBar.Value = Character.ApprovalTo(contrastedCharacter);
		}
	}
}
