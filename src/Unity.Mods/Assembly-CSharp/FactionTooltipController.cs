/*
 * Builds and fills a hover tooltip for one faction. Awake lays out a vertical stack: a faction
 * summary, a row with heir and legal-head cards, a 'No Acting Leader' block that can take the
 * legal head's place, and click help text. Callers run InitializeFactionTooltipController once to
 * pass the game manager to the child widgets. They then call SetFaction each time the tooltip
 * shows another faction; SetFaction reads GameManager, so that order is required. The two
 * character cards come from the global object pool and go back to it in OnDestroy.
 */
using System;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Definitions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled UI component. The fields keep the child widgets built in Awake, so SetFaction can refill
/// or toggle them without rebuilding the hierarchy.
/// </summary>
internal class FactionTooltipController : PooledBehaviour
{
	/// <summary>
	/// Set by InitializeFactionTooltipController. SetFaction dereferences it to read the
	/// help-tooltip setting, so it must be set before the first SetFaction call.
	/// </summary>
	private GameManager GameManager;

	private FactionView Faction;

	private FactionSummaryController FactionSummary;

	private GameObject HeirLegalRow;

	private CharacterCardController Heir;

	private TextRenderer HeirTitle;

	private TextRenderer HeirName;

	private CharacterCardController LegalLeader;

	private TextRenderer LegalLeaderName;

	private GameObject LegalLeaderControl;

	private GameObject LegalLeaderReplacementControl;

	private TextRenderer HelpText;

	private void Awake()
	{
		((UnityEngine.Object)base.gameObject).name = "Faction Tooltip";
		base.gameObject.AddComponent<RectTransform>();
		// Width is fixed at 240. The content size fitter added below uses PreferredSize
		// vertically, so the height follows the children.
		UIFactory.SetSize(base.gameObject, 240f, -1f);
		UIFactory.AddTooltipBackground(base.gameObject);
		UIFactory.AddBorder(base.gameObject);
		UIFactory.AddContentSizeFitter(base.gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(base.gameObject, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true);
		FactionSummary = UIFactory.CreateWithComponent<FactionSummaryController>(base.gameObject);
		HeirLegalRow = UIFactory.CreateEmpty("Heir & Legal Head", base.gameObject);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(HeirLegalRow, new RectOffset(2, 2, 0, 2), TextAnchor.UpperLeft, true, true, true, true, 4f);
		GameObject gameObject = UIFactory.CreateEmpty("Heir Section", HeirLegalRow);
		gameObject.AddComponent<LayoutElement>().preferredWidth = 200f;
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, true, true, true);
		HeirTitle = TextRenderer.CreateWithinContainer(gameObject);
		HeirTitle.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, 100f);
		// Section labels get a null game manager and fixed text here. The name renderers get the
		// game manager later, in InitializeFactionTooltipController.
		HeirTitle.InitializeTextRenderer(null, TextType.SmallTitle, TextAlignmentOptions.Left, LazyText.Get("Heir"), TextLinkMode.Inactive);
		GameObject gameObject2 = UIFactory.CreateEmpty("Heir", gameObject);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject2, null, TextAnchor.UpperLeft, true, true, true, true);
		// The card is taken from the shared pool rather than created. OnDestroy hands it back, so
		// each Get in Awake has a matching Release there.
		Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject2);
		Heir.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
		HeirName = TextRenderer.CreateWithinContainer(gameObject2, UIFactory._TextBackgroundColor);
		HeirName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
		LegalLeaderControl = UIFactory.CreateEmpty("Legal Head Section", HeirLegalRow);
		LegalLeaderControl.AddComponent<LayoutElement>().preferredWidth = 200f;
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalLeaderControl, null, TextAnchor.UpperLeft, true, true, true, true);
		TextRenderer textRenderer = TextRenderer.CreateWithinContainer(LegalLeaderControl);
		textRenderer.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, 100f);
		textRenderer.InitializeTextRenderer(null, TextType.SmallTitle, TextAlignmentOptions.Left, LazyText.Get("Legal Head"), TextLinkMode.Inactive);
		GameObject gameObject3 = UIFactory.CreateEmpty("Legal Head", LegalLeaderControl);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject3, null, TextAnchor.UpperLeft, true, true, true, true);
		LegalLeader = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject3);
		LegalLeader.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
		LegalLeaderName = TextRenderer.CreateWithinContainer(gameObject3, UIFactory._TextBackgroundColor);
		LegalLeaderName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
		// Sibling of the legal-head section inside the same row. SetFaction shows exactly one of
		// the two.
		LegalLeaderReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", HeirLegalRow);
		LegalLeaderReplacementControl.AddComponent<LayoutElement>().preferredWidth = 200f;
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalLeaderReplacementControl, null, TextAnchor.UpperLeft, true, true, true, true);
		// An empty spacer child sits above the text container and offsets the 'No Acting Leader'
		// message downward.
		UIFactory.AddLayoutElement(UIFactory.CreateEmpty("Empty Space", LegalLeaderReplacementControl), 0f, 12f, 0f, 0f, 0f, 0f);
		GameObject gameObject4 = UIFactory.CreateEmpty("Text Container", LegalLeaderReplacementControl);
		UIFactory.AddTextBackground(gameObject4);
		UIFactory.AddLayoutElement(gameObject4, 0f, 0f, 0f, 0f, 0f, 1000f);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject4, null, TextAnchor.UpperLeft, true, true, true, true);
		GameObject gameObject5 = UIFactory.CreateEmpty("Sub container", gameObject4);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject5, new RectOffset(8, 8, 8, 8), TextAnchor.UpperLeft, true, true, true, true);
		TextRenderer.CreateWithinContainer(gameObject5).InitializeTextRenderer(null, TextType.SmallTitle, TextAlignmentOptions.Center, LazyText.Get("No Acting Leader"), TextLinkMode.Inactive, UIFactory._TextFixedColor);
		HelpText = TextRenderer.CreateWithinContainer(base.gameObject);
		// The second SetConcise argument is 3.25 times the long-text font's minimum pixel height.
		// The help text below has three lines joined by NewLine.
		HelpText.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.LongText].MinimumPixelHeight * 3.25f, 0f, 0f, 0f, 0f);
		HelpText.margin = new Vector4(2f, 0f, 0f, 0f);
		// The help text is built once here with fixed content. SetFaction only toggles its
		// visibility.
		HelpText.InitializeTextRenderer(null, TextType.SmallText, TextAlignmentOptions.BottomLeft, LazyText.Get().AppendInColor(UIFactory._TextLinkColor, "Left or Right Click to focus on this faction", Environment.NewLine, "Middle Click to move to its capital system", Environment.NewLine, "Double Click to focus on its leader"));
	}

	public override void OnDestroy()
	{
		// Returns the two pooled cards taken in Awake before the base teardown runs.
		MainManager.GlobalObjectPool.Release(Heir);
		MainManager.GlobalObjectPool.Release(LegalLeader);
		base.OnDestroy();
	}

	/// <summary>
	/// Must run after Awake, because it initializes widgets Awake created, and before SetFaction,
	/// which reads GameManager.
	/// </summary>
	public void InitializeFactionTooltipController(GameManager gameManager)
	{
		GameManager = gameManager;
		FactionSummary.InitializeFactionSummaryController(gameManager, TextLinkMode.Inactive, false);
		Heir.InitializeCharacterCardController(gameManager, true, true, true, true);
		LegalLeader.InitializeCharacterCardController(gameManager, true, true, true, true);
		HeirName.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center);
		LegalLeaderName.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center);
	}

	public void SetFaction(FactionView faction)
	{
		Faction = faction;
		((UnityEngine.Object)base.gameObject).name = "Faction Tooltip (" + Faction.GetName() + ")";
		FactionSummary.SetFaction(Faction);
		// Heir and legal-head details appear only for a faction that is visible and not dead.
		// Otherwise the whole row is hidden, and its cards keep whatever they last showed.
		if (Faction.IsVisible && !Faction.IsDead)
		{
			HeirLegalRow.SetActive(true);
			Heir.SetCharacter(Faction.Heir, Faction.CurrentLeader);
			// A missing heir clears the name text, while the card above still receives the null
			// heir.
			if (Faction.Heir == null)
			{
				HeirName.SetText(string.Empty);
			}
			else
			{
				HeirName.SetText(Faction.Heir.GetName());
			}
			LegalLeader.SetCharacter(Faction.LegalLeader, Faction.CurrentLeader);
			if (Faction.LegalLeader != null)
			{
				LegalLeaderName.SetText(Faction.LegalLeader.GetName());
			}
			else
			{
				LegalLeaderName.SetText(string.Empty);
			}
			// The choice depends on ActingLeader, not LegalLeader. With no acting leader, the
			// replacement message replaces the legal-head section even if a legal leader was
			// filled in above.
			if (Faction.ActingLeader == null)
			{
				LegalLeaderReplacementControl.SetActive(true);
				LegalLeaderControl.SetActive(false);
			}
			else
			{
				LegalLeaderReplacementControl.SetActive(false);
				LegalLeaderControl.SetActive(true);
			}
		}
		else
		{
			HeirLegalRow.SetActive(false);
		}
		// Help text shows only when help tooltips are enabled and the faction has a current leader
		// that is visible. A hidden leader hides it even when the setting is on.
		HelpText.ContainerObject.SetActive(GameManager.ShowHelpTooltips && Faction.CurrentLeader != null && Faction.CurrentLeader.IsVisible);
	}
}
