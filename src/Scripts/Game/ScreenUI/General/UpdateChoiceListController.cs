/*
 * Supplies the choices of a DecisionView to a ListViewController as its data source, and draws
 * each choice with a pooled nested item control. InitializeChoiceListController stores the game
 * and panel references, sets the cell sizes, filters the choices, then reloads the list. Reloading
 * calls back into GetNumItems, GetCellSize, CreateCell and UpdateCell, so Awake must already have
 * created and bound the list view. Each item lays out its cost-prefixed title, outcome control,
 * first related character and suggested-info icon from its choice. Clicks and delayed hovers pass
 * from an item through this controller to the IUpdatePanelController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using static Telmetra.StarDynasties.Engine.Views.DecisionView;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class UpdateChoiceListController : ExtendedBehaviour, IListViewController
{
    #region Fields

    //State
    private ListViewController ChoiceListView;

    /// <summary>
    /// Holds the choices actually shown. Indexes from the list view refer to this list, not to the
    /// decision's full choice set.
    /// </summary>
    private List<ChoiceView> ChoiceList;
    private GameManager GameManager;

    private IUpdatePanelController UpdatePanelController;

    private Vector2 CellSize;
    /// <summary>
    /// Replaces CellSize when there are more than four choices; it is 20 units narrower, so 300 by
    /// 60 becomes 280 by 60.
    /// </summary>
    private Vector2 ReducedCellSize;
    #endregion

    #region Lifecycle

    private void Awake()
    {
        name = "Choice List";

        if (gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }

        // The list view is created and bound to this controller once. The transparent border and
        // full stretch make it fill this object.
        ChoiceListView = ListViewController.Create(gameObject);
        ChoiceListView.SetBorderColor(new Color(0, 0, 0, 0));
        UIFactory.SetCustomStretch(ChoiceListView.gameObject, 0, 0, 1, 1);
        ChoiceListView.InitializeListViewController(this);
    }

    public void InitializeChoiceListController(GameManager gameManager, IUpdatePanelController updatePanelController,
        DecisionView decision, Vector2 cellSize)
    {
        GameManager = gameManager;
        UpdatePanelController = updatePanelController;

        // CellSize, ReducedCellSize and ChoiceList must all be set before ReloadData, which
        // queries them. In story mode only choices whose cost can be paid are listed, so
        // ChoiceList can be shorter than the decision's choices.
        CellSize = cellSize;
        ReducedCellSize = new Vector2(CellSize.x - 20, CellSize.y);

        //dont show disabled choices in story mode
        if (GameManager.Game.IsInStoryMode) ChoiceList = decision.GetChoices().Where(c => c.CanPayCost).ToList();
        else ChoiceList = decision.GetChoices().ToList();

        // Scrolling to the top before reloading means a reused list does not keep the offset it
        // had for an earlier decision.
        ChoiceListView.ScrollToTop();
        ChoiceListView.ReloadData();
    }

    #endregion

    #region UIEvents

    /// <summary>
    /// Called by items; forwards to the panel controller and changes no list state.
    /// </summary>
    private void ChoiceSelected(ChoiceView choice)
    {
        UpdatePanelController.Choice_Selected(choice);
    }

    private void ChoiceMousedOver(ChoiceView choice)
    {
        UpdatePanelController.Choice_MousedOver(choice);
    }

    #endregion

    #region IListViewController

    public int GetNumItems()
    {
        return ChoiceList.Count;
    }

    public Vector2 GetCellSize()
    {
        // Uses the same four-choice threshold as UpdateCell, so the list view's cell bounds match
        // the size each item lays itself out for.
        return ChoiceList.Count <= 4 ? CellSize : ReducedCellSize;
    }

    public string GetCellType(int index)
    {
        // There is only one cell type, so any pooled item can be reused for any index.
        return "Default";
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        // Items come from the global pool and go back to it in DestroyCell.
        return MainManager.GlobalObjectPool.Get<ChoiceListItemController>();
    }

    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ChoiceListItemController).InitializeChoiceListItemController(GameManager,
            this,
            ChoiceList[index],
            ChoiceList.Count <= 4 ? CellSize : ReducedCellSize);
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    #endregion

    #region ChoiceList Item
    /// <summary>
    /// One pooled row: a button whose replaced contents hold the text, a character card and an
    /// outcome control, plus a suggested-info icon placed beside the button rather than inside it.
    /// All content is reapplied in InitializeChoiceListItemController, because one instance serves
    /// different choices over time.
    /// </summary>
    private class ChoiceListItemController : PooledBehaviour
    {
        #region Fields
        static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ChoiceListItemController));
        
        /// <summary>
        /// Read as left 2 and bottom 2, then a total of 4 horizontally and 2 vertically trimmed
        /// from the cell.
        /// </summary>
        private static readonly Rect ButtonMargin = new Rect(2, 2, 4, 2);
        private const float InnerMargin = 3;
        private const float ControlSpacing = 2;

        //State Variables
        private GameManager GameManager;

        private UpdateChoiceListController ChoiceListController;

        private ChoiceView Choice;

        //Components
        private ButtonController ChoiceButton;
        private GameObject ChoiceButtonDetails;
        private TextRenderer ChoiceText;

        private CombinedOutcomeStatusEventControl SimpleOutcomeControl;
        private CharacterCardController RelatedCharacterCard;
        private Image SuggestedInfoImage;

        /// <summary>
        /// True from pointer entry until the delayed hover fires or the pointer leaves; it stops a
        /// second hover from being scheduled meanwhile.
        /// </summary>
        private bool TriggerMouseOver;

        #endregion

        #region Lifecycle

        private void Awake()
        {
            name = "Choice List Item (Uninitialized)";

            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            GameObject buttonBoundsObject = UIFactory.CreateEmpty(gameObject);
            ChoiceButton = buttonBoundsObject.AddComponent<ButtonController>();
            ChoiceButton.SetColors(UIFactory._ChoiceColorNormal, 
                UIFactory._ChoiceColorHighlighted, 
                UIFactory._ChoiceColorPressed, 
                UIFactory._ChoiceColorDisabled);
            ChoiceButton.Clicked += ChoiceButton_Clicked;
            ChoiceButton.PointerEntered += ChoiceButton_PointerEntered;
            ChoiceButton.PointerExited += ChoiceButton_PointerExited;

            ChoiceButtonDetails = UIFactory.CreateEmpty("Choice");
            ChoiceButton.ReplaceContents(ChoiceButtonDetails);

            ChoiceText = TextRenderer.CreateWithinContainer(ChoiceButtonDetails);

            RelatedCharacterCard = UIFactory.CreateWithComponent<CharacterCardController>(ChoiceButtonDetails);

            SimpleOutcomeControl = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(ChoiceButtonDetails);

            // The icon is a child of the item, not of the button, so its clicks go to
            // SuggestedInfoImage_Clicked and do not raise the button's Clicked.
            SuggestedInfoImage = UIFactory.CreateWithComponent<Image>(gameObject);
            SuggestedInfoImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("transform"));
            SuggestedInfoImage.gameObject.AddComponent<PointerClickHandler>().PointerClicked += SuggestedInfoImage_Clicked;
        }

        /// <summary>
        /// Reconfigures a reused item for one choice. Example: a 300 by 60 cell gives a 296 by 58
        /// button at (2, 2).
        /// </summary>
        public void InitializeChoiceListItemController(GameManager gameManager,
            UpdateChoiceListController choiceListController, ChoiceView choice, Vector2 cellSize)
        {
            GameManager = gameManager;
            ChoiceListController = choiceListController;
            Choice = choice;

            var buttonSize = new Vector2(cellSize.x - ButtonMargin.width,
                    cellSize.y - ButtonMargin.height);
  
            Rect rect = new Rect(ButtonMargin.x, 
                ButtonMargin.y,
                buttonSize.x,
                buttonSize.y);
            UIFactory.SetSize(
                gameObject,
                cellSize);
            UIFactory.SetPositionInFixedParent(ChoiceButton.gameObject,
                rect);

            //Suggested info image
            var setting = Settings.AutoFocusOnDecisions;
            // The icon is hidden when auto focus on decisions is On, or OnlyInStoryMode while the
            // game is in story mode.
            if (setting == Settings.AutoFocusOnDecisionsSetting.On ||
                (setting == Settings.AutoFocusOnDecisionsSetting.OnlyInStoryMode &&
                 GameManager.Game.IsInStoryMode)){
                SuggestedInfoImage.gameObject.SetActive(false);
            }
            else
            {
                // Make visible if this suggested info doesn't exist for all other choices [0,1] [0,1,2] [0,1,2,3]...
                bool makeVisible = false;
                // Only choices with suggested info can show the icon, and the first listed choice
                // shows it whenever it has any. Any other choice shows it when some choice from
                // the second onward has an entry that the first choice lacks; entries match on the
                // same EntityView and an equal InfoSequence. Example: two choices that both
                // suggest only X leave the second icon hidden.
                if (choice.SuggestedInfo.Any()){
                    if (choice == ChoiceListController.ChoiceList[0]){
                        makeVisible = true;
                    }
                    else
                    {
                        for (int idxA = 1; idxA < ChoiceListController.ChoiceList.Count && !makeVisible; idxA++) // iterate over other choices
                        {
                            foreach (var aInfo in ChoiceListController.ChoiceList[idxA].SuggestedInfo) // iterate over A's suggestedInfo
                            {
                                bool found = false;
                                
                                foreach (var bInfo in ChoiceListController.ChoiceList[0].SuggestedInfo) // iterate over B's suggestedInfo
                                {
                                    if (aInfo.EntityView == bInfo.EntityView && aInfo.InfoSequence.SequenceEqual(bInfo.InfoSequence)){
                                        found = true; // already exists, dont make visible
                                        break;
                                    }
                                }
                                if (!found){
                                    makeVisible = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (makeVisible){
                        SuggestedInfoImage.gameObject.SetActive(true);
                        // A 24-unit square at x = cell width - 4 - 24, for example 272 in a
                        // 300-wide cell, and y = 2.
                        UIFactory.SetPositionInFixedParent(SuggestedInfoImage.gameObject,
                            new Rect(cellSize.x - ButtonMargin.width - 24, ButtonMargin.height, 24, 24));
                    }
                    else{
                        SuggestedInfoImage.gameObject.SetActive(false);
                    }
                }
                else{
                    SuggestedInfoImage.gameObject.SetActive(false);
                }

            }


            SimpleOutcomeControl.InitializeCombinedOutcomeStatusEventControl(gameManager, new Vector2(64, 32));

            var moralActData = choice.MoralActOutcomes.ToList();
            var statusData = choice.SocialStatusEvents.ToList();
            
            Debug.Log($"Choice '{choice.Title}' has {moralActData.Count} outcomes and {statusData.Count} status events");

            Rect simpleOutcomeControlRect = new Rect(0, 0, 0, 0);
            // The 64 by 32 outcome control is placed, centred horizontally at y = InnerMargin (3),
            // only when there are outcomes or status events; for a 296-wide button x = 148 - 32 =
            // 116. Otherwise its rect stays zero, which later tells the text layout not to make
            // room for it.
            if (moralActData.Count > 0 || statusData.Count > 0)
            {
                float simpleOutcomeControlWidth = 64;
                simpleOutcomeControlRect = new Rect(rect.width * 0.5f - (simpleOutcomeControlWidth * 0.5f), 
                    InnerMargin, 
                    simpleOutcomeControlWidth,
                    32);
                UIFactory.SetPositionInFixedParent(SimpleOutcomeControl.gameObject,
                    simpleOutcomeControlRect);
            }

            SimpleOutcomeControl.Set(moralActData, statusData);


            Rect characterCardRect = new Rect(0, 0, 0, 0);
            // Only the first related character gets a card.
            if (choice.RelatedCharacters.Any())
            {
                CharacterView characterView = choice.RelatedCharacters.First();

                RelatedCharacterCard.gameObject.SetActive(true);

                RelatedCharacterCard.InitializeCharacterCardController(gameManager,
                    true,
                    true, true, true);
                RelatedCharacterCard.SetCharacter(characterView);
                // With no moral act outcomes the 32-high card is centred vertically at y = h/2 -
                // 16. Otherwise it is centred in the height left beyond the outcome control.
                // Example with h = 58: excess = 58 - 32 - 3 = 23, so y = 35 + 11.5 - 16 = 30.5.
                if (moralActData.Count == 0)
                {

                    characterCardRect = new Rect(
                        InnerMargin,
                        (rect.height * 0.5f) - 16,
                        44,
                        32);
                }
                else
                {
                    float excessHeight = rect.height - simpleOutcomeControlRect.height - simpleOutcomeControlRect.y;
                    characterCardRect = new Rect(
                        InnerMargin,
                        (simpleOutcomeControlRect.y + simpleOutcomeControlRect.height) +
                        (excessHeight * 0.5f) - 16,
                        44,
                        32);
                }
                UIFactory.SetPositionInFixedParent(RelatedCharacterCard.gameObject, characterCardRect);
            }
            else
            {
                RelatedCharacterCard.gameObject.SetActive(false);
            }

            // The text fills the button inside a 3-unit margin, then moves aside for whichever of
            // the card and the outcome control was placed; a zero-size rect means that control was
            // not placed. Example: a 296 by 58 button with both placed gives x = 3 + 44 + 2 = 49,
            // width = 296 - 47 - 3 - 2 = 244, y = 3 + 32 + 2 = 37, height = 58 - 35 - 3 - 2 = 18.
            Rect layoutRect = new Rect(
                InnerMargin,
                InnerMargin,
                rect.width - (InnerMargin * 2),
                rect.height - (InnerMargin * 2));
            if (characterCardRect.width != 0)
            {
                layoutRect.x = characterCardRect.x + characterCardRect.width + ControlSpacing;
                layoutRect.width = rect.width - (characterCardRect.x + characterCardRect.width) - InnerMargin -
                                   ControlSpacing;
            }

            if (simpleOutcomeControlRect.height != 0)
            {
                layoutRect.y = simpleOutcomeControlRect.y + simpleOutcomeControlRect.height + ControlSpacing;
                layoutRect.height = rect.height - (simpleOutcomeControlRect.y + simpleOutcomeControlRect.height) -
                                    InnerMargin - ControlSpacing;
            }

            UIFactory.SetPositionInFixedParent(ChoiceText.ContainerObject,
                layoutRect);

            LazyText lazyText;
            // Free choices, and every choice in story mode, show only the title. Otherwise the
            // text reads "cost: title", with the cost wrapped in red rich-text colour tags when it
            // cannot be paid.
            if (Choice.IsFree || gameManager.Game.IsInStoryMode)
            {
                lazyText = choice.Title;
            }
            else
            {
                lazyText = LazyText.Get();

                if (!Choice.CanPayCost)
                {
                    lazyText.Append("<color=#ff0000>");
                }
                lazyText.Append(Choice.Cost);
                if (!Choice.CanPayCost)
                {
                    lazyText.Append("</color>");
                }

                lazyText.Append(": ");
                lazyText.Append(choice.Title);
            }

            ChoiceText.InitializeTextRenderer(gameManager,
                TextType.ChoiceListItem,
                TextAlignmentOptions.Center, 
                lazyText, 
                TextLinkMode.Active,
                null, 
                choice.TooltipText());

            // The button is clickable only when the cost can be paid and the choice is not
            // disabled.
            ChoiceButton.SetStatus(Choice.CanPayCost && !Choice.IsDisabled);
        }

        /// <summary>
        /// Sends a pointer exit to the button when the item returns to the pool, so the reused
        /// button does not carry over a hover state from its previous choice.
        /// </summary>
        public override void OnPoolRelease()
        {
            ChoiceButton.OnPointerExit(null);
        }
        #endregion

        #region UIEvents

        private void ChoiceButton_Clicked(object sender, PointerEventData eventData)
        {
            ChoiceListController.ChoiceSelected(Choice);
        }

        /// <summary>
        /// A hover is reported only after the pointer stays 0.25 seconds. Entry schedules
        /// TriggerChoiceMousedOverDelayed by name through Invoke, and an exit before then clears
        /// the flag so the delayed call does nothing. Renaming that method would break the Invoke
        /// string.
        /// </summary>
        private void ChoiceButton_PointerEntered(object sender, PointerEventData eventData)
        {
            if (!TriggerMouseOver)
            {
                TriggerMouseOver = true;
                Invoke("TriggerChoiceMousedOverDelayed", 0.25f);
            }
        }

        private void ChoiceButton_PointerExited(object sender, PointerEventData eventData)
        {
            TriggerMouseOver = false;
        }

        /// <summary>
        /// Plays the click sound for any mouse button. A left click dispatches this choice's
        /// suggested info; a right click calls ClearFocused on the entity view manager once with
        /// each flag value.
        /// </summary>
        private void SuggestedInfoImage_Clicked(object sender, PointerEventData eventData)
        {
            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Log.Info("Showing suggested panels for " + Choice);
                GameManager.SuggestedInfoDispatcher.Dispatch(Choice.SuggestedInfo.ToList());
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                GameManager.EntityViewManager.ClearFocused(true);
                GameManager.EntityViewManager.ClearFocused(false);
            }
        }

        /// <summary>
        /// Clears the flag after reporting, so a later pointer entry can schedule a new hover.
        /// </summary>
        private void TriggerChoiceMousedOverDelayed()
        {
            if (TriggerMouseOver)
            {
                ChoiceListController.ChoiceMousedOver(Choice);
                TriggerMouseOver = false;
            }
        }

        #endregion
    }

    #endregion
}
