/*
 * Fills a scrolling list with an update's description text followed by either a single OK/Details
 * button row or one row per decision choice. The outer controller is the data source for a
 * DynamicListViewController: it reports item count, cell types and heights, and fills pooled cells
 * it takes from and returns to MainManager.GlobalObjectPool.
 * InitializeUpdateBoxDescriptionController must run first, since it stores the GameManager and the
 * panel controller and links the list to this source. Set then stores the update and decision,
 * measures the rows and reloads the list. Button and choice clicks are passed up to the
 * IUpdatePanelController.
 */
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Character;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class UpdateBoxDescriptionController : ExtendedBehaviour, IDynamicListViewController {
    private class DescriptionCell : PooledBehaviour {
        private TextRenderer TextBox;

        private void Awake() {
            name = "Description Cell";

            gameObject.AddComponent<RectTransform>();

            TextBox = TextRenderer.CreateWithinContainer(gameObject);
        }

        /// <summary>
        /// The text is inset 10 units from the left and top, but its width and height are each cut
        /// by only 10. That leaves the right and bottom edges flush with the cell.
        /// </summary>
        public void InitializeDescriptionCell(GameManager gameManager, VisibleUpdate update, Vector2 cellSize) {
            TextBox.InitializeTextRenderer(gameManager, TextType.Body, TextAlignmentOptions.TopLeft, update.Description, TextLinkMode.Active, ColorLibrary.TextDarker.ToColor());
            UIFactory.SetSize(gameObject, cellSize.x, cellSize.y);
            UIFactory.SetPositionInFixedParent(TextBox.ContainerObject, new Rect(10f, 10f, cellSize.x - 10f, cellSize.y - 10f));
        }
    }

    private class ButtonsCell : PooledBehaviour {
        public static readonly Vector2 OKButtonSize = new Vector2(100f, 32f);
        private const float ButtonSpacing = 16f;
        private UpdateBoxDescriptionController ParentController;
        private TextStyledButtonController OKButton;
        private TextStyledButtonController MoreButton;

        private void Awake() {
            name = "Buttons Cell";
            gameObject.AddComponent<RectTransform>();
            OKButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
            OKButton.Text = "OK";
            OKButton.SetTextType(TextType.Body);
            OKButton.Clicked += OkButton_Clicked;
            MoreButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
            MoreButton.Text = "Details";
            MoreButton.SetTextType(TextType.Body);
            MoreButton.Clicked += MoreButton_Clicked;
        }

        /// <summary>
        /// The OK button's enabled state depends on the tutorial lock, so it is re-read every time
        /// a pooled cell is filled.
        /// </summary>
        public void InitializeButtonsCell(GameManager gameManager, UpdateBoxDescriptionController parentController, VisibleUpdate update, bool showOnlySummary, Vector2 cellSize) {
            ParentController = parentController;
            UIFactory.SetSize(gameObject, cellSize.x, cellSize.y);

            Rect okRect;
            // Details appears only in summary mode with a non-empty description, because in full
            // mode the description already has its own row. With a 400-wide cell, OK starts at
            // x=92 and Details at x=208, 8 units either side of the centre. With one button, OK is
            // centred at x=150.
            if (showOnlySummary && !update.Description.IsEmpty) {
                okRect = new Rect(cellSize.x / 2f - OKButtonSize.x - 8f, 10f, OKButtonSize.x, OKButtonSize.y);
                MoreButton.gameObject.SetActive(true);
                Rect detailRect = new Rect(cellSize.x / 2f + 8f, 10f, OKButtonSize.x, OKButtonSize.y);
                UIFactory.SetPositionInFixedParent(MoreButton.gameObject, detailRect);
            }
            else {
                okRect = new Rect(cellSize.x / 2f - OKButtonSize.x / 2f, 10f, OKButtonSize.x, OKButtonSize.y);
                MoreButton.gameObject.SetActive(false);
            }

            UIFactory.SetPositionInFixedParent(OKButton.gameObject, okRect);
            OKButton.IsButtonEnabled = gameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.InSimulation_HideUnhideGui);
        }

        private void OkButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData) {
            // Reaches the outer controller's private panel field directly, so ParentController
            // must be set by InitializeButtonsCell before any click.
            ParentController.UpdatePanelController.OkButton_Clicked();
        }

        private void MoreButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData) {
            ParentController.UpdatePanelController.DetailsButton_Clicked();
        }
    }

    private class ChoiceCell : PooledBehaviour {
        private GameManager GameManager;
        private UpdateBoxDescriptionController ParentController;
        private DecisionView.ChoiceView Choice;
        private TextStyledButtonController ChoiceButton;
        private Image Connector;
        private CombinedOutcomeStatusEventControl OutcomeControl;
        private CombinedOutcomeStatusEventControl StatusControl;
        private RevisedCharacterCardController RelatedCharacterCard;

        private void Awake() {
            name = "Choice List Item";

            gameObject.AddComponent<RectTransform>();

            ChoiceButton = UIFactory.CreateEmpty(gameObject).AddComponent<TextStyledButtonController>();
            ChoiceButton.Clicked += ChoiceButton_Clicked;

            RelatedCharacterCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);

            Connector = UIFactory.CreateWithComponent<Image>(gameObject);
            Connector.color = ColorLibrary.Seperator.ToColor();

            OutcomeControl = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(gameObject);
            StatusControl = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(gameObject);
        }

        /// <summary>
        /// Lays out an optional character card and connector at the left, the choice button over
        /// the rest, and up to two indicator controls inside the button's right end. With the usual
        /// 64-high cell, mainSize is 54.
        /// </summary>
        public void InitializeChoiceListItemController(GameManager gameManager, UpdateBoxDescriptionController parentController, DecisionView.ChoiceView choice, Vector2 cellSize) {
            GameManager = gameManager;
            ParentController = parentController;
            Choice = choice;
            UIFactory.SetSize(gameObject, cellSize);

            float mainSize = cellSize.y - 10f;

            Rect buttonRect;
            if (Choice.RelatedCharacters.Any()) {
                // The card starts left of the 10-unit margin by 16 reference-card units scaled to
                // mainSize. Its width follows the card's aspect ratio at that height.
                Rect characterBounds = new Rect(10f - 16f * mainSize / RevisedCharacterCardController.RefRect.height, 10f, mainSize * RevisedCharacterCardController.AspectRatio, mainSize);
                UIFactory.SetPositionInFixedParent(RelatedCharacterCard.gameObject, characterBounds);
                RelatedCharacterCard.gameObject.SetActive(true);
                RelatedCharacterCard.InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
                // Only the first related character is shown, however many the choice has.
                RelatedCharacterCard.SetCharacter(Choice.RelatedCharacters.First(), null, null);

                // The connector is 6 wide and covers the middle three fifths of the usable height.
                // At mainSize 54, each fifth is 10.8, so it spans y 20.8 to 53.2.
                float separatorMargin = (cellSize.y - 10f) / 5f;
                Rect connectorRect = new Rect(characterBounds.xMax, 10f + separatorMargin, 6f, separatorMargin * 3f);
                Connector.gameObject.SetActive(true);
                UIFactory.SetPositionInFixedParent(Connector.gameObject, connectorRect);

                buttonRect = new Rect(connectorRect.xMax, 10f, cellSize.x - connectorRect.xMax, cellSize.y - 10f);
            }
            else {
                Connector.gameObject.SetActive(false);
                RelatedCharacterCard.gameObject.SetActive(false);

                buttonRect = new Rect(10f, 10f, cellSize.x - 10f, cellSize.y - 10f);
            }
            UIFactory.SetPositionInFixedParent(ChoiceButton.gameObject, buttonRect);

            List<MoralActOutcomeView> outcomes = choice.MoralActOutcomes.ToList();
            List<SocialStatusEventView> statusEvents = choice.SocialStatusEvents.ToList();
            // Indicators are 40×20 (twice ScrollWidth by ScrollWidth). At mainSize 54 the margin
            // is (54-40)/3 ≈ 4.67, which spaces the two rows evenly.
            float indicatorSize = ScrollWidth;
            var statusControlMargin = (mainSize - indicatorSize * 2) / 3;
            if (outcomes.Count > 0) {
                OutcomeControl.gameObject.SetActive(true);
                // The outcome row sits below the status row: status tops at yMin+margin, outcomes
                // at yMin+2·margin+20. Both end one margin in from the button's right edge.
                UIFactory.SetPositionInFixedParent(OutcomeControl.gameObject, new Rect(buttonRect.xMax - statusControlMargin - indicatorSize * 2, buttonRect.yMin + statusControlMargin * 2 + indicatorSize, indicatorSize * 2, indicatorSize));
                OutcomeControl.InitializeCombinedOutcomeStatusEventControl(GameManager, new Vector2(indicatorSize * 2, indicatorSize), indicatorSize / 2f, false, TokenRow.AlignmentType.Right);
                // Each control is handed only its own kind of data, with an empty list for the
                // other kind, so outcomes and status events never share a row.
                OutcomeControl.Set(outcomes, MemoryHelper.EmptyList<SocialStatusEventView>());
            }
            else {
                OutcomeControl.gameObject.SetActive(false);
            }

            if (statusEvents.Count > 0) {
                StatusControl.gameObject.SetActive(true);
                UIFactory.SetPositionInFixedParent(StatusControl.gameObject, new Rect(buttonRect.xMax - statusControlMargin - indicatorSize * 2, buttonRect.yMin + statusControlMargin, indicatorSize * 2, indicatorSize));
                StatusControl.InitializeCombinedOutcomeStatusEventControl(GameManager, new Vector2(indicatorSize * 2, indicatorSize), indicatorSize / 2f, false, TokenRow.AlignmentType.Right);
                StatusControl.Set(MemoryHelper.EmptyList<MoralActOutcomeView>(), statusEvents);
            }
            else {
                StatusControl.gameObject.SetActive(false);
            }

            LazyText title;
            // Costs are prefixed only for paid choices outside story mode. An unaffordable cost is
            // wrapped in red rich-text tags, giving "<cost>: <title>".
            if (!Choice.IsFree && !gameManager.Game.IsInStoryMode) {
                title = LazyText.Get();

                if (!Choice.CanPayCost) {
                    title.Append("<color=#ff0000>");
                }

                title.Append(Choice.Cost);

                if (!Choice.CanPayCost) {
                    title.Append("</color>");
                }

                title.Append(": ");
                title.Append(choice.Title);
            }
            else {
                title = choice.Title;
            }
            ChoiceButton.SetTextAlignment(TextAlignmentOptions.Left);
            ChoiceButton.SetGameManager(GameManager);
            // When any indicator is shown, the right text margin grows by 6 + 40 + margin (≈50.7
            // at the usual size), which keeps the title clear of the indicators.
            if (outcomes.Count > 0 || statusEvents.Count > 0) {
                ChoiceButton.SetMargin(new Vector4(6f, 0f, 6f + indicatorSize * 2 + statusControlMargin, 0f));
            }
            else {
                ChoiceButton.SetMargin(new Vector4(6f, 0f, 6f, 0f));
            }
            ChoiceButton.SetTextType(TextType.Body);
            ChoiceButton.SetTooltip(GameManager, Choice.TooltipText());
            ChoiceButton.LazyText = title;
            // A choice is clickable only if it is affordable, not disabled, and the GUI tutorial
            // lock is open.
            ChoiceButton.IsButtonEnabled = Choice.CanPayCost && !Choice.IsDisabled && GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.InSimulation_HideUnhideGui);
        }

        /// <summary>
        /// Sends the button a pointer-exit with no event data as the cell goes back to the pool,
        /// before it is reused for another row.
        /// </summary>
        public override void OnPoolRelease() {
            ChoiceButton.OnPointerExit(null);
        }

        private void ChoiceButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData) {
            // The tooltip is hidden before the choice is passed up, which may lead to the list
            // being reset.
            ChoiceButton.HideTooltipHack();
            ParentController.ChoiceSelected(Choice);
        }
    }

    /// <summary>
    /// Width is the full list width. MaxHeight caps the height returned by CalculateHeight and Set.
    /// </summary>
    private const float Width = 400f;
    private const float Spacing = 10f;
    private const float LeftMargin = 10f;
    private const float ScrollWidth = 20f;
    private const float ChoiceHeight = 54f;
    private const float MaxHeight = 361f;
    private DynamicListViewController ListController;
    private TextRenderer WorkingText;
    private GameManager GameManager;
    private IUpdatePanelController UpdatePanelController;
    private VisibleUpdate Update;
    private DecisionView Decision;
    private IList<DecisionView.ChoiceView> ChoiceList;
    private bool ShowOnlySummary = false;
    private Vector2 DescriptionCellSize;
    private Vector2 ButtonsCellSize;
    private Vector2 ChoiceCellSize;

    /// <summary>
    /// One description row is counted only in full mode with a non-empty description. Then there is
    /// one buttons row without a decision, or one row per choice. For example, full mode, a
    /// description and three choices give 4 items.
    /// </summary>
    int IDynamicListViewController.NumItems => (ShowOnlySummary || Update.Description.IsEmpty ? 0 : 1) + (Decision == null ? 1 : Decision.GetChoices().Count());

    float IDynamicListViewController.CellWidth => DescriptionCellSize.x;

    private void Awake() {
        name = "Combined Description & Choices ScrollView";

        // A hidden renderer used only to measure the description's preferred height for a given
        // width.
        WorkingText = TextRenderer.CreateWithinContainer(gameObject);
        WorkingText.ContainerObject.SetActive(false);

        ListController = DynamicListViewController.Create(gameObject);
        UIFactory.SetCustomStretch(ListController.gameObject, 0, 0, 1, 1);
    }

    public void InitializeUpdateBoxDescriptionController(GameManager gameManager, IUpdatePanelController updatePanelController) {
        GameManager = gameManager;
        UpdatePanelController = updatePanelController;

        WorkingText.InitializeTextRenderer(GameManager, TextType.Body, TextAlignmentOptions.TopLeft, null, TextLinkMode.Active);

        ListController.InitializeListViewController(this);
    }

    /// <summary>
    /// Only index 0 can be the description row; every other row is the same type, chosen by whether
    /// a decision exists. The same test is repeated in GetCellHeight and UpdateCell and must stay
    /// consistent with NumItems.
    /// </summary>
    string IDynamicListViewController.GetCellType(int index) {
        if (index == 0 && !ShowOnlySummary && !Update.Description.IsEmpty) {
            return "Description";
        }
        return Decision == null ? "Buttons" : "Choice";
    }

    float IDynamicListViewController.GetCellHeight(int index) {
        if (index == 0 && !ShowOnlySummary && !Update.Description.IsEmpty) {
            return DescriptionCellSize.y;
        }
        return Decision == null ? ButtonsCellSize.y : ChoiceCellSize.y;
    }

    ExtendedBehaviour IDynamicListViewController.CreateCell(string cellType) {
        if (cellType == "Description") {
            return MainManager.GlobalObjectPool.Get<DescriptionCell>();
        }
        // The cast gives both branches of the conditional a common type.
        return Decision == null ? MainManager.GlobalObjectPool.Get<ButtonsCell>() : (ExtendedBehaviour)MainManager.GlobalObjectPool.Get<ChoiceCell>();
    }

    /// <summary>
    /// Choice rows are shifted by one when a description row takes index 0. So with a description,
    /// index 1 maps to ChoiceList[0].
    /// </summary>
    void IDynamicListViewController.UpdateCell(int index, ExtendedBehaviour cell) {
        if (index == 0 && !ShowOnlySummary && !Update.Description.IsEmpty) {
            (cell as DescriptionCell).InitializeDescriptionCell(GameManager, Update, DescriptionCellSize);
        }
        else if (Decision == null) {
            (cell as ButtonsCell).InitializeButtonsCell(GameManager, this, Update, ShowOnlySummary, ButtonsCellSize);
        }
        else {
            (cell as ChoiceCell).InitializeChoiceListItemController(GameManager, this, ChoiceList[index - (ShowOnlySummary || Update.Description.IsEmpty ? 0 : 1)], ChoiceCellSize);
        }
    }

    void IDynamicListViewController.DestroyCell(ExtendedBehaviour cell) {
        // Every cell this source creates comes from the pool, so each is released back to it here.
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <summary>
    /// Predicts the height Set would return, without storing anything except the working text. It
    /// measures only at the default 380 width and skips Set's narrower re-measure.
    /// </summary>
    public float CalculateHeight(VisibleUpdate update, DecisionView decision, bool showOnlySummary) {
        WorkingText.SetText(update.Description);
        var descriptionSize = showOnlySummary ? 0f : WorkingText.GetPreferredValues(Width - 20f, 0f).y + Spacing;
        // A result of exactly Spacing means the measured text had no height, so the row is
        // dropped. For example, no decision and text 50 high give 60 + 0 + (10+32) = 102. Two
        // choices and no description give 0 + 128 + 0 = 128.
        if (descriptionSize == 10f) {
            descriptionSize = 0f;
        }
        var choiceSize = (ChoiceHeight + Spacing) * (decision == null ? 0 : decision.GetChoices().Count());
        var baseSize = decision == null ? (Spacing + ButtonsCell.OKButtonSize.y) : 0f;
        return Math.Min(MaxHeight, descriptionSize + choiceSize + baseSize);
    }

    /// <summary>
    /// Fields are assigned before ReloadData, because the list's data-source callbacks read Update,
    /// Decision, ShowOnlySummary and the cell sizes.
    /// </summary>
    public float Set(VisibleUpdate update, DecisionView decision, bool showOnlySummary) {
        Update = update;
        Decision = decision;
        ShowOnlySummary = showOnlySummary;
        ChoiceList = Decision == null ? MemoryHelper.EmptyList<DecisionView.ChoiceView>() : Decision.GetChoices().ToList();

        WorkingText.SetText(update.Description);
        float width = Width - 20f;
        var descriptionSize = ShowOnlySummary ? 0f : WorkingText.GetPreferredValues(width, 0f).y + Spacing;
        if (descriptionSize == 10f) {
            descriptionSize = 0f;
        }
        var choiceSize = (ChoiceHeight + Spacing) * ChoiceList.Count;
        var baseSize = decision == null ? (Spacing + ButtonsCell.OKButtonSize.y) : 0f;
        // When the content would exceed 361, the description is re-measured at 370 instead of 380,
        // since that narrower width is used once the list must scroll. For example, five choices
        // (320) plus a 60 description gives 380, which triggers the narrower width.
        if (choiceSize + descriptionSize + baseSize > MaxHeight) {
            width = 370f;
            descriptionSize = ShowOnlySummary ? 0f : WorkingText.GetPreferredValues(width, 0f).y + Spacing;
            if (descriptionSize == 10f) {
                descriptionSize = 0f;
            }
        }

        // Description and choice cells are width + Spacing: 390 normally, or 380 after the
        // overflow re-measure. The buttons cell keeps the full 400. CellWidth reports the
        // description cell's width.
        DescriptionCellSize = new Vector2(width + Spacing, descriptionSize);
        ButtonsCellSize = new Vector2(Width, baseSize);
        ChoiceCellSize = new Vector2(width + Spacing, ChoiceHeight + Spacing);

        ListController.ReloadData();

        // Same capped total as CalculateHeight, except the description term may come from the
        // narrower measurement.
        return Math.Min(MaxHeight, descriptionSize + choiceSize + baseSize);
    }

    /// <summary>
    /// Relays the choice picked in a ChoiceCell to the panel controller.
    /// </summary>
    private void ChoiceSelected(DecisionView.ChoiceView choice) {
        UpdatePanelController.Choice_Selected(choice);
    }
}
