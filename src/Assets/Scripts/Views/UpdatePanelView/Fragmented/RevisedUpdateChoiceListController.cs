/*
 * Shows a decision's choices as a scrolling list of pooled cells. Each cell holds a text button
 * and, when they apply, a character card with a connector bar and two icon rows. Awake builds a
 * ListViewController and registers this object as its data source.
 * InitializeRevisedUpdateChoiceListController must then be called to set the choices and cell
 * size; it reloads the list. The list view asks for counts, sizes and cells, and UpdateCell binds
 * one choice to a pooled cell. A button click travels back through this controller to the update
 * panel controller's Choice_Selected.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class RevisedUpdateChoiceListController : ExtendedBehaviour, IListViewController
{
	// Input variables:
	private GameManager GameManager;
	private IUpdatePanelController UpdatePanelController;
	private Vector2 CellSize;
	private Vector2 ReducedCellSize;

	// State variables:
	private ListViewController ChoiceListView;
	private List<DecisionView.ChoiceView> ChoiceList;

	// Init methods
	private void Awake()
	{
		name = "Choice List";

		// ListViewController.Create and the stretch call below both work on a RectTransform, so
		// one is added when the object lacks it.
		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		ChoiceListView = ListViewController.Create(gameObject);
		ChoiceListView.SetBorderColor(new Color(0, 0, 0, 0));
		UIFactory.SetCustomStretch(ChoiceListView.gameObject, 0, 0, 1, 1);
		// From here the list view queries this object through the IListViewController methods.
		// ChoiceList stays null until the initialize method runs.
		ChoiceListView.InitializeListViewController(this);
	}

	public void InitializeRevisedUpdateChoiceListController(
		GameManager gameManager,
		IUpdatePanelController updatePanelController,
		DecisionView decision,
		Vector2 cellSize)
	{
		GameManager = gameManager;
		UpdatePanelController = updatePanelController;
		CellSize = cellSize;
		// Both widths are cut from the given width. For example, a width of 400 gives CellSize 390
		// and ReducedCellSize 380.
		ReducedCellSize = new Vector2(CellSize.x - 20, CellSize.y);
		CellSize = new Vector2(CellSize.x - 10, CellSize.y);

		// In story mode, choices whose cost cannot be paid are left out. Otherwise every choice is
		// listed, and unaffordable ones are later shown with a red cost and a disabled button.
		ChoiceList = gameManager.Game.IsInStoryMode
			? decision.GetChoices().Where(c => c.CanPayCost).ToList()
			: decision.GetChoices().ToList();

		// Scrolling before the reload makes a new decision start at its first choice.
		ChoiceListView.ScrollToTop();
		ChoiceListView.ReloadData();
	}

	private void ChoiceSelected(DecisionView.ChoiceView choice)
	{
		UpdatePanelController.Choice_Selected(choice);
	}

	private void ChoiceMousedOver(DecisionView.ChoiceView choice)
	{
		UpdatePanelController.Choice_MousedOver(choice);
	}

	public int GetNumItems()
	{
		return ChoiceList.Count;
	}

	public Vector2 GetCellSize()
	{
		// Up to four choices use CellSize and five or more use ReducedCellSize. UpdateCell applies
		// the same rule, so a cell's size matches what the list view lays out.
		return ChoiceList.Count <= 4 ? CellSize : ReducedCellSize;
	}

	public string GetCellType(int index)
	{
		// With a single type, every pooled cell can be reused for any index.
		return "Default";
	}

	public ExtendedBehaviour CreateCell(string cellType)
	{
		// A pooled cell runs its Awake only when it is first created. After that, only
		// InitializeChoiceListItemController sets its contents.
		return MainManager.GlobalObjectPool.Get<ChoiceListItemController>(null);
	}

	public void UpdateCell(int index, ExtendedBehaviour cell)
	{
		(cell as ChoiceListItemController).InitializeChoiceListItemController(
			GameManager,
			this,
			ChoiceList[index],
			ChoiceList.Count <= 4 ? CellSize : ReducedCellSize);
	}

	public void DestroyCell(ExtendedBehaviour cell)
	{
		// Returning the cell to the pool triggers its OnPoolRelease.
		MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
	}

	/// <summary>
	/// Its child controls are built once in Awake and then repositioned, shown or hidden on each
	/// initialize call. Because cells are reused, every optional child is explicitly switched on or
	/// off there.
	/// </summary>
	private class ChoiceListItemController : PooledBehaviour
	{
		const float LeftMargin = 10;
		const float VerticalSpacing = 10;
		const float InnerMargin = 3;
		const float ControlSpacing = 2;

		// Input variables:
		private GameManager GameManager;
		private RevisedUpdateChoiceListController ChoiceListController;
		private DecisionView.ChoiceView Choice;

		// State variables:
		private TextStyledButtonController ChoiceButton;
		private Image Connector;
		private CombinedOutcomeStatusEventControl OutcomeControl;
		private CombinedOutcomeStatusEventControl StatusControl;
		private RevisedCharacterCardController RelatedCharacterCard;

		// Init methods:
		private void Awake()
		{
			name = "Choice List Item (Uninitialized)";

			if (gameObject.GetComponent<RectTransform>() == null)
			{
				gameObject.AddComponent<RectTransform>();
			}

			// The Clicked handler is attached only once per instance. It reads the current Choice
			// field, so it stays correct after the cell is rebound.
			ChoiceButton = UIFactory.CreateEmpty(gameObject).AddComponent<TextStyledButtonController>();
			ChoiceButton.Clicked += ChoiceButton_Clicked;

			RelatedCharacterCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);

			Connector = UIFactory.CreateWithComponent<Image>(gameObject);
			Connector.color = ColorLibrary.Seperator.ToColor();

			OutcomeControl = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(gameObject);

			StatusControl = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(gameObject);
		}

		public void InitializeChoiceListItemController(
			GameManager gameManager,
			RevisedUpdateChoiceListController choiceListController,
			DecisionView.ChoiceView choice,
			Vector2 cellSize)
		{
			GameManager = gameManager;
			ChoiceListController = choiceListController;
			Choice = choice;

			UIFactory.SetSize(gameObject, cellSize);

			// For example, a cell height of 80 gives a controlSize of 70.
			float controlSize = cellSize.y - VerticalSpacing;

			Rect choiceButtonPosition;
			if (Choice.RelatedCharacters.Any())
			{
				// The card is shifted left in proportion to its height, and its width comes from
				// the card's aspect ratio.
				var cardPosition = new Rect(
					LeftMargin - 16 * controlSize / RevisedCharacterCardController.RefRect.height,
					VerticalSpacing,
					controlSize * RevisedCharacterCardController.AspectRatio,
					controlSize);
				UIFactory.SetPositionInFixedParent(
					RelatedCharacterCard.gameObject,
					cardPosition);
				RelatedCharacterCard.gameObject.SetActive(true);
				RelatedCharacterCard.InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
				RelatedCharacterCard.SetCharacter(Choice.RelatedCharacters.First());

				// With controlSize 70, connectorHeight is 14. The bar then sits at y = 24 with
				// height 42, covering the middle three fifths.
				var connectorHeight = (cellSize.y - VerticalSpacing) / 5;
				var connectorPosition = new Rect(
					cardPosition.xMax,
					VerticalSpacing + connectorHeight,
					6,
					connectorHeight * 3);
				UIFactory.SetPositionInFixedParent(Connector.gameObject, connectorPosition);
				Connector.gameObject.SetActive(true);

				// The button begins right after the connector and takes the rest of the cell
				// width.
				choiceButtonPosition = new Rect(
					connectorPosition.xMax,
					LeftMargin,
					cellSize.x - connectorPosition.xMax,
					cellSize.y - VerticalSpacing);
			}
			else
			{
				// A reused cell may still have these children active from an earlier choice, so
				// they are switched off here.
				Connector.gameObject.SetActive(false);
				RelatedCharacterCard.gameObject.SetActive(false);

				choiceButtonPosition = new Rect(
					LeftMargin,
					VerticalSpacing,
					cellSize.x - LeftMargin,
					cellSize.y - VerticalSpacing);
			}

			UIFactory.SetPositionInFixedParent(ChoiceButton.gameObject, choiceButtonPosition);

			// Outcome and Status
			var moralActOutcomes = choice.MoralActOutcomes.ToList();
			var socialStatusEvents = choice.SocialStatusEvents.ToList();

			var iconSize = 20f;
			// With controlSize 70, rowHeight is (70 - 40) / 3 = 10. The status row then sits at
			// button yMin + 10 and the outcome row at yMin + 40. Both are inset rowHeight from the
			// button's right edge.
			var rowHeight = (controlSize - iconSize * 2) / 3;

			// Outcome Control
			if (moralActOutcomes.Count <= 0)
			{
				OutcomeControl.gameObject.SetActive(false);
			}
			else
			{
				OutcomeControl.gameObject.SetActive(true);
				UIFactory.SetPositionInFixedParent(OutcomeControl.gameObject, new Rect(
					choiceButtonPosition.xMax - rowHeight - (iconSize * 2),
					choiceButtonPosition.yMin + (rowHeight * 2) + iconSize,
					iconSize * 2,
					iconSize));
				OutcomeControl.InitializeCombinedOutcomeStatusEventControl(GameManager, new Vector2(iconSize * 2, iconSize), iconSize / 2, false, TokenRow.AlignmentType.Right);
				// Each control shows only one kind of item, so the other kind is passed as an
				// empty list.
				OutcomeControl.Set(moralActOutcomes, MemoryHelper.EmptyList<SocialStatusEventView>());
			}

			// Status Control
			if (socialStatusEvents.Count <= 0)
			{
				StatusControl.gameObject.SetActive(false);
			}
			else
			{
				StatusControl.gameObject.SetActive(true);
				UIFactory.SetPositionInFixedParent(StatusControl.gameObject, new Rect(
					choiceButtonPosition.xMax - rowHeight - (iconSize * 2),
					choiceButtonPosition.yMin + rowHeight,
					iconSize * 2,
					iconSize));
				StatusControl.InitializeCombinedOutcomeStatusEventControl(GameManager, new Vector2(iconSize * 2, iconSize), iconSize / 2, false, TokenRow.AlignmentType.Right);
				StatusControl.Set(MemoryHelper.EmptyList<MoralActOutcomeView>(), socialStatusEvents);
			}

			Debug.Log("Choice '" + choice.Title + "' has " + moralActOutcomes.Count + " outcomes and " + socialStatusEvents.Count + " status events");

			LazyText choiceCostAndTitle;

			// Free choices and story-mode choices show only the title. Otherwise the text reads
			// "cost: title", with the cost coloured red when it cannot be paid.
			if (Choice.IsFree || gameManager.Game.IsInStoryMode)
			{
				choiceCostAndTitle = choice.Title;
			}
			else
			{
				choiceCostAndTitle = LazyText.Get();

				if (!Choice.CanPayCost)
				{
					choiceCostAndTitle.Append("<color=#ff0000>");
				}

				choiceCostAndTitle.Append(Choice.Cost);

				if (!Choice.CanPayCost)
				{
					choiceCostAndTitle.Append("</color>");
				}

				choiceCostAndTitle.Append(": ");
				choiceCostAndTitle.Append(choice.Title);
			}

			// Text
			ChoiceButton.SetTextAlignment(TMPro.TextAlignmentOptions.Left);
			ChoiceButton.SetGameManager(GameManager);

			if (moralActOutcomes.Count > 0 || socialStatusEvents.Count > 0)
			{
				// The right margin keeps the text clear of the icons. For example, 6 + 40 + 10
				// gives 56.
				ChoiceButton.SetMargin(new Vector4(6, 0, 6 + iconSize * 2 + rowHeight, 0));
			}
			else
			{
				ChoiceButton.SetMargin(new Vector4(6, 0, 6, 0));
			}

			ChoiceButton.SetTextType(TextType.HyperLink);
			ChoiceButton.SetTooltip(GameManager, Choice.TooltipText());
			ChoiceButton.LazyText = choiceCostAndTitle;
			// The button is enabled only when the cost can be paid and the choice is not disabled.
			ChoiceButton.IsButtonEnabled = Choice.CanPayCost && !Choice.IsDisabled;
		}

		public override void OnPoolRelease()
		{
			// Sending a pointer-exit on release keeps a cell returned while hovered from carrying
			// that state into its next use.
			ChoiceButton.OnPointerExit((PointerEventData)null);
		}

		private void ChoiceButton_Clicked(object sender, PointerEventData eventData)
		{
			// The list controller forwards the choice to the update panel controller.
			ChoiceListController.ChoiceSelected(Choice);
		}
	}
}
