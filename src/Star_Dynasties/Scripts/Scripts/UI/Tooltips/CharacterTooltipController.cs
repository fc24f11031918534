/*
 * Builds a character tooltip: a panel with background, border and a vertical layout that holds a
 * character summary and a help line describing mouse clicks. Awake creates the widgets.
 * InitializeCharacterTooltipController must be called before SetCharacter, because SetCharacter
 * reads GameManager.ShowHelpTooltips. SetCharacter renames the object after the character, passes
 * the character to the summary, and shows the help line only when help tooltips are enabled and
 * the character is visible.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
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
using Telmetra.StarDynasties.Engine.GameplayComponents.ScienceProjectGroups;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.ViewMemories;
using Telmetra.StarDynasties.Engine.Meta;
using Telmetra.StarDynasties.Engine.ModProviders;
using Telmetra.StarDynasties.Engine.Orders;
using Telmetra.StarDynasties.Engine.Orders.Economy;
using Telmetra.StarDynasties.Engine.OrdersBuildMenus;
using Telmetra.StarDynasties.Engine.Ownership;
using Telmetra.StarDynasties.Engine.SaveManagement;
using Telmetra.StarDynasties.Engine.Settings;
using Telmetra.StarDynasties.Engine.Stubs;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utilities;
using Telmetra.StarDynasties.Engine.Utilities.Math;
using Telmetra.StarDynasties.Engine.Utilities.Orders;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Codex.TopicGroups;
using Telmetra.StarDynasties.Engine.Geometry;

internal class CharacterTooltipController : PooledBehaviour
{
	private GameManager GameManager;

	private CharacterView Character;

	private CharacterSummaryController CharacterSummary;

	private TextRenderer HelpText;

	private void Awake()
	{
		name = "Character Tooltip";
		gameObject.AddComponent<RectTransform>();
		gameObject.SetSize(240f);
		gameObject.AddTooltipBackground();
		gameObject.AddBorder();
		// The content size fitter lets the panel's size follow the summary and help text inside
		// it.
		gameObject.AddContentSizeFitter();
		gameObject.AddLayoutGroup<VerticalLayoutGroup>(new RectOffset(2, 2, 2, 2));
		CharacterSummary = UIFactory.CreateWithComponent<CharacterSummaryController>(gameObject);
		HelpText = TextRenderer.CreateWithinContainer(gameObject);
		// The minimum height of 2.25 body lines leaves room for the two-line help text.
		HelpText.ContainerLayoutElement.SetConcise(minHeight: TextRenderer.FontConfigMap[TextType.Body].MinimumPixelHeight * 2.25f);
		HelpText.margin = new Vector4(2, 0, 0, 0);
		// The help text is fixed, so it is initialised here with a null game manager, before any
		// manager is available.
		HelpText.InitializeTextRenderer(null, TextType.Label, TMPro.TextAlignmentOptions.BottomLeft, LazyText.Get().AppendInColor(UIFactory._TextLinkColor, "Left or Right Click to focus on this character", System.Environment.NewLine, "Middle Click to move to their home system"));
	}

	public void InitializeCharacterTooltipController(GameManager gameManager)
	{
		GameManager = gameManager;
		// The summary is initialised with TextLinkMode.Inactive.
		CharacterSummary.InitializeCharacterSummaryController(gameManager, TextLinkMode.Inactive);
	}

	public void SetCharacter(CharacterView character)
	{
		Character = character;
		// The object's name carries the character's name; Character must be non-null here, since
		// it is dereferenced at once.
		name = "Character Tooltip (" + Character.GetName() + ")";
		CharacterSummary.SetCharacter(Character);
		HelpText.ContainerObject.SetActive(GameManager.ShowHelpTooltips && Character.IsVisible);
	}
}
