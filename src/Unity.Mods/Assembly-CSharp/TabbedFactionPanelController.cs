/*
 * Builds the fixed side panel for one faction. Its top holds a summary block, contextual action
 * buttons are pinned at the top-left, and below sits a tab area whose 'Details' tab is a nested
 * sub panel showing heir and legal head. InitializeTabbedFactionPanelController passes the game
 * manager into the base panel and the children once. SetFaction then binds a faction, registers
 * the Details tab, refreshes, and selects the first tab. UpdateContents resizes the panel for the
 * bound faction and hides it when none is bound.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Definitions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class TabbedFactionPanelController : FixedEntityPanel
{
	/// <summary>
	/// Content of the 'Details' tab, handed to the tab controller in SetFaction.
	/// InitializeInternalPanel both initializes its widgets and fills them from the given entity.
	/// </summary>
	private class DetailsSubPanel : ExtendedBehaviour, EntitySubPanelTabController.IInternalSubPanel
	{
		private GameManager GameManager;

		private FactionView Faction;

		private CharacterCardController Heir;

		private TextRenderer HeirName;

		private CharacterCardController LegalLeader;

		private TextRenderer LegalLeaderName;

		private GameObject LegalLeaderControl;

		private GameObject LegalLeaderReplacementControl;

		private void Awake()
		{
			// The sub panel has a fixed 320 by 316 size. Its child stretches across it through the
			// custom stretch below.
			UIFactory.SetSize(base.gameObject, new Vector2(320f, 316f));
			GameObject gameObject = UIFactory.CreateEmpty("Heir & Legal Head", base.gameObject);
			UIFactory.SetCustomStretch(gameObject, 0f, 0f, 1f, 1f);
			UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, true, true, true, 4f);
			gameObject.AddComponent<LayoutElement>();
			GameObject gameObject2 = UIFactory.CreateEmpty("Heir Section", gameObject);
			gameObject2.AddComponent<LayoutElement>().preferredWidth = 200f;
			UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject2, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2f;
			TextRenderer textRenderer = TextRenderer.CreateWithinContainer(gameObject2);
			textRenderer.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, 100f);
			textRenderer.InitializeTextRenderer(null, TextType.SmallTitle, TextAlignmentOptions.Left, LazyText.Get("Heir"));
			GameObject gameObject3 = UIFactory.CreateEmpty("Heir", gameObject2);
			UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject3, null, TextAnchor.UpperLeft, true, true, true, true);
			Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject3);
			Heir.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
			HeirName = TextRenderer.CreateWithinContainer(gameObject3, UIFactory._TextBackgroundColor);
			HeirName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
			LegalLeaderControl = UIFactory.CreateEmpty("Legal Head Section", gameObject);
			LegalLeaderControl.AddComponent<LayoutElement>().preferredWidth = 200f;
			UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalLeaderControl, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2f;
			TextRenderer textRenderer2 = TextRenderer.CreateWithinContainer(LegalLeaderControl);
			textRenderer2.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, 100f);
			textRenderer2.InitializeTextRenderer(null, TextType.SmallTitle, TextAlignmentOptions.Left, LazyText.Get("Legal Head"));
			GameObject gameObject4 = UIFactory.CreateEmpty("Legal Head", LegalLeaderControl);
			UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject4, null, TextAnchor.UpperLeft, true, true, true, true);
			LegalLeader = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject4);
			LegalLeader.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
			LegalLeaderName = TextRenderer.CreateWithinContainer(gameObject4, UIFactory._TextBackgroundColor);
			LegalLeaderName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
			LegalLeaderReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", gameObject);
			// This control holds only a layout element and no text. When it is shown instead of
			// the legal-head section, it reserves empty space.
			LegalLeaderReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 90f, 0f, 0f);
		}

		/// <summary>
		/// Requires entity to be a FactionView, because the 'as' cast yields null for anything else
		/// and the first Faction access below would then throw. Each call reinitializes both cards
		/// and both name renderers before refilling them.
		/// </summary>
		public void InitializeInternalPanel(GameManager gameManager, ViewBase entity)
		{
			GameManager = gameManager;
			Faction = entity as FactionView;
			Heir.InitializeCharacterCardController(GameManager, true, true, true, true);
			LegalLeader.InitializeCharacterCardController(GameManager, true, true, true, true);
			HeirName.InitializeTextRenderer(GameManager, TextType.SmallText, TextAlignmentOptions.Center);
			LegalLeaderName.InitializeTextRenderer(GameManager, TextType.SmallText, TextAlignmentOptions.Center);
			Heir.SetCharacter(Faction.Heir, Faction.CurrentLeader);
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
			// As in the tooltip, the choice depends on ActingLeader: with no acting leader, the
			// replacement control is shown and the legal-head section is hidden.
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
	}

	/// <summary>
	/// Heights of the two stacked regions. The panel's base height is their sum, 170 + 360 = 530,
	/// and both regions share the 320 width.
	/// </summary>
	private static readonly Vector2 FactionSummarySize = new Vector2(320f, 170f);

	private static readonly Vector2 AreasAndRestSize = new Vector2(320f, 360f);

	/// <summary>
	/// Bound by SetFaction. UpdateContents hides the whole panel while it is null.
	/// </summary>
	public FactionView Faction { get; private set; }

	private FactionSummaryController SummaryController { get; set; }

	private ContextualActionsControl ContextualActions { get; set; }

	/// <summary>
	/// These heir and legal-head widgets belong to the panel itself, separate from the Details sub
	/// panel's copies. UpdateContents deactivates them on each refresh with a faction bound.
	/// </summary>
	private CharacterCardController Heir { get; set; }

	private TextRenderer HeirName { get; set; }

	private CharacterCardController LegalLeader { get; set; }

	private TextRenderer LegalLeaderName { get; set; }

	private GameObject AreasInfo { get; set; }

	private GameObject LegalLeaderControl { get; set; }

	private GameObject LegalLeaderReplacementControl { get; set; }

	private EntitySubPanelTabController EntitySubPanelTabController { get; set; }

	private DetailsSubPanel DetailsPanel { get; set; }

	protected override void Awake()
	{
		// Runs FixedEntityPanel.Awake first to add the canvas, raycaster and blurred background.
		// The name it sets is overwritten just below.
		base.Awake();
		UIFactory.SetSize(base.gameObject, new Vector2(320f, FactionSummarySize.y + AreasAndRestSize.y));
		((UnityEngine.Object)base.gameObject).name = "Faction Panel (Uninitialized)";
		SummaryController = UIFactory.CreateWithComponent<FactionSummaryController>(base.gameObject);
		// The summary rect starts at y = 360, which is the areas height, and the areas rect spans
		// 0 to 360. The two regions therefore stack without overlap inside the 530-high panel.
		UIFactory.SetPositionInFixedParent(SummaryController.gameObject, new Rect(0f, AreasAndRestSize.y, FactionSummarySize.x, FactionSummarySize.y));
		ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(base.gameObject);
		// ignoreLayout keeps the action control out of any parent layout group, so the explicit
		// top-left position below takes effect.
		ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
		UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2f, -2f);
		AreasInfo = UIFactory.CreateEmpty("Areas & The Rest", base.gameObject);
		UIFactory.SetPositionInFixedParent(AreasInfo, new Rect(0f, 0f, AreasAndRestSize.x, AreasAndRestSize.y));
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasInfo, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 4f);
		EntitySubPanelTabController = UIFactory.CreateWithComponent<EntitySubPanelTabController>(AreasInfo);
		UIFactory.AddLayoutElement(EntitySubPanelTabController.gameObject, 0f, 0f, 320f, 0f, 0f, 1000f);
		GameObject gameObject = UIFactory.CreateEmpty("Heir & Legal Head", AreasInfo);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, true, true, true, 4f);
		gameObject.AddComponent<LayoutElement>();
		GameObject gameObject2 = UIFactory.CreateEmpty("Heir Section", gameObject);
		gameObject2.AddComponent<LayoutElement>().preferredWidth = 200f;
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject2, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2f;
		TextRenderer textRenderer = TextRenderer.CreateWithinContainer(gameObject2);
		textRenderer.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, 100f);
		textRenderer.InitializeTextRenderer(null, TextType.SmallTitle, TextAlignmentOptions.Left, LazyText.Get("Heir"));
		// The section titles are created on this panel but deactivated straight away.
		textRenderer.ContainerObject.SetActive(false);
		GameObject gameObject3 = UIFactory.CreateEmpty("Heir", gameObject2);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject3, null, TextAnchor.UpperLeft, true, true, true, true);
		Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject3);
		Heir.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
		HeirName = TextRenderer.CreateWithinContainer(gameObject3, UIFactory._TextBackgroundColor);
		HeirName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
		LegalLeaderControl = UIFactory.CreateEmpty("Legal Head Section", gameObject);
		LegalLeaderControl.AddComponent<LayoutElement>().preferredWidth = 200f;
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalLeaderControl, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2f;
		TextRenderer textRenderer2 = TextRenderer.CreateWithinContainer(LegalLeaderControl);
		textRenderer2.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallTitle].MinimumPixelHeight, 0f, 100f);
		textRenderer2.InitializeTextRenderer(null, TextType.SmallTitle, TextAlignmentOptions.Left, LazyText.Get("Legal Head"));
		textRenderer2.ContainerObject.SetActive(false);
		GameObject gameObject4 = UIFactory.CreateEmpty("Legal Head", LegalLeaderControl);
		UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject4, null, TextAnchor.UpperLeft, true, true, true, true);
		LegalLeader = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject4);
		LegalLeader.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
		LegalLeaderName = TextRenderer.CreateWithinContainer(gameObject4, UIFactory._TextBackgroundColor);
		LegalLeaderName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
		LegalLeaderReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", gameObject);
		LegalLeaderReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 90f, 0f, 0f);
		// Created as a child of the panel. SetFaction passes it to the tab controller as the
		// 'Details' tab.
		DetailsPanel = UIFactory.CreateWithComponent<DetailsSubPanel>("Details Sub Panel", base.gameObject);
	}

	public override void OnDestroy()
	{
		// Returns the two pooled cards taken in Awake before the base teardown runs.
		MainManager.GlobalObjectPool.Release(Heir);
		MainManager.GlobalObjectPool.Release(LegalLeader);
		base.OnDestroy();
	}

	public void InitializeTabbedFactionPanelController(GameManager gameManager)
	{
		// Base setup comes first. The summary call below passes the inherited GameManager member
		// rather than the parameter, so it depends on this call having run.
		InitializeFixedEntityPanel(gameManager);
		SummaryController.InitializeFactionSummaryController(GameManager, TextLinkMode.Active, true);
		// The tab area is given 316 by 360. The 316 equals the 320 panel width minus AreasInfo's
		// 2-unit left and right padding.
		EntitySubPanelTabController.InitializeEntitySubPanelTabController(gameManager, this, null, new Vector2(316f, 360f));
		Heir.InitializeCharacterCardController(gameManager, true, true, true, true);
		LegalLeader.InitializeCharacterCardController(gameManager, true, true, true, true);
		HeirName.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center);
		LegalLeaderName.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center);
		((UnityEngine.Object)base.gameObject).name = "Faction Panel (Initialized)";
	}

	public void SetFaction(FactionView faction)
	{
		// Order matters here. The Details tab is registered before UpdateContents refreshes the
		// tab controller, and SetFirstTab runs last. ContextualActions reads GameManager, so
		// initialization must precede this method.
		Faction = faction;
		SummaryController.SetFaction(faction);
		EntitySubPanelTabController.SetEntityView(faction, "Details", DetailsPanel);
		ContextualActions.InitializeContextualActionsControl(GameManager, Faction);
		UpdateContents();
		EntitySubPanelTabController.SetFirstTab();
		((UnityEngine.Object)base.gameObject).name = "Faction Panel (" + faction.GetName(true) + ")";
	}

	public override void UpdateContents()
	{
		// With no faction bound, the panel is hidden and nothing else is refreshed.
		if (Faction == null)
		{
			base.gameObject.SetActive(false);
			return;
		}
		base.gameObject.SetActive(true);
		// The extra 40 is added only for a living faction with at least one state. For example,
		// 170 + 40 + 360 = 570, versus 530 for a dead faction or one with no states.
		UIFactory.SetSize(base.gameObject, new Vector2(320f, FactionSummarySize.y + ((!Faction.IsDead && Faction.States.Any()) ? 40f : 0f) + AreasAndRestSize.y));
		ContextualActions.Refresh();
		EntitySubPanelTabController.UpdateContents();
		// Makes Unity recompute the areas layout immediately, so sizes reflect the refreshed tab
		// contents in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(AreasInfo.GetComponent<RectTransform>());
		// The panel-level heir and legal-head widgets are switched off here. SetFaction never
		// fills them.
		Heir.gameObject.SetActive(false);
		HeirName.ContainerObject.SetActive(false);
		LegalLeader.gameObject.SetActive(false);
		LegalLeaderName.ContainerObject.SetActive(false);
		LegalLeaderControl.SetActive(false);
	}

	/// <summary>
	/// Selects the tab registered for the given sub panel type. The tab controller does the
	/// matching.
	/// </summary>
	public void SetSubPanel(Type subPanelType)
	{
		EntitySubPanelTabController.SetTab(subPanelType);
	}
}
