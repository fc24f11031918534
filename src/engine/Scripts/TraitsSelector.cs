/*
 * Lets the player choose starting traits and a personal strength for the new-game screen. A list
 * of every configured starting trait sits beside a list of the chosen traits. The two lists are
 * backed by TraitItemList adapters that hold parallel lists of traits and disabled flags, drawn by
 * list views using pooled TraitItem cells. Clicking an enabled trait in the full list selects it,
 * and the remove button on a chosen trait removes it. After either change the score and disabled
 * flags are recomputed and TraitsChanged is raised. NewGame replaces the selection with a random
 * valid set and a random strength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Simulation.Roles;

class TraitsSelector : ExtendedBehaviour
{
    static readonly Vector2 FullListSize = new Vector2(366, 160);
    static readonly Vector2 SelectedListSize = new Vector2(366, 96);
    static readonly Vector2 TitleTextSize = new Vector2(366, 32);
    static readonly Vector2 SelectedTraitsSize = new Vector2(366, 24);
    static readonly Vector2 ScoreTextSize = new Vector2(96, 24);
    static readonly Vector2 DropdownSize = new Vector2(181, 32);
    static readonly Vector2 Spacing = new Vector2(6, 4);
    /// <summary>
    /// Width matches the whole new-game screen. Height is the full list, one gap and the title: 160
    /// + 4 + 32 = 196.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(
        RevisedNewGameSubMenuController.Size.x,
        FullListSize.y + Spacing.y + TitleTextSize.y);

    /// <summary>
    /// Both lists keep TraitList and IsDisabledList the same length and index-aligned, because
    /// cells read both by the same index.
    /// </summary>
    readonly TraitItemList FullList = new TraitItemList();
    readonly TraitItemList SelectedList = new TraitItemList();
    readonly global::System.Random Random = new global::System.Random();

    TextRenderer TitleTextRenderer;
    TextRenderer SelectedTraitsRenderer;
    TextRenderer ScoreTextRenderer;
    ListViewController FullListController;
    ListViewController SelectedListController;
    DropdownController StrengthDropdown;
    TooltipController TooltipController;

    public IList<IStartingTrait> TraitList { get { return SelectedList.TraitList; } }
    /// <summary>
    /// The dropdown's selected index is cast straight to HouseRole, so the order of the strings
    /// passed to SetValues decides which role each entry gives. Index 0, "Administration", becomes
    /// (HouseRole)0.
    /// </summary>
    public HouseRole StartingSkill
    {
        get
        {
            return (HouseRole)StrengthDropdown.Value;
        }
    }

    public event Action TraitsChanged;

    public void InitializeTraitsSelector(GameObject tooltipCanvasGameObject)
    {
        name = "Traits Selector";

        // add tooltip
        TooltipController = gameObject.AddComponent<TooltipController>();
        TooltipController.InitializeTooltipController(tooltipCanvasGameObject);

        FullList.TooltipCanvasGameObject = tooltipCanvasGameObject;
        SelectedList.TooltipCanvasGameObject = tooltipCanvasGameObject;

        // The full list sits at the top-left corner. The strength label and dropdown sit to its
        // right, and the selected list is placed below the label.
        FullListController = ListViewController.Create(gameObject);
        FullListController.InitializeListViewController(FullList);
        FullListController.SetBackgroundColor(new Color(0, 0, 0, 0.5f));
        Rect fullListPosition = new Rect(0, 0, FullListSize.x, FullListSize.y);
        FullListController.gameObject.SetPositionInFixedParent(fullListPosition);
        FullList.Clicked += new System.Action<TraitItem>(FullList_Clicked);

        var strengthText = TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0.5f));
        strengthText.InitializeTextRenderer(type: TextType.ButtonText, alignment: TextAlignmentOptions.Left, text: LazyText.Get((object)"Personal Strength:"));
        strengthText.margin = new Vector4(4, 0, 0, 0);
        // The label and the dropdown each take 181 units, with a 6-unit gap between them.
        Rect strengthTextPosition = new Rect(fullListPosition.xMax + Spacing.x, fullListPosition.yMin,
            DropdownSize.x, DropdownSize.y);
        strengthText.ContainerObject.SetPositionInFixedParent(strengthTextPosition);

        StrengthDropdown = gameObject.CreateWithComponent<DropdownController>();
        Rect strengthDropdownPosition = new Rect(strengthTextPosition.xMax + Spacing.x, strengthTextPosition.yMin,
            DropdownSize.x, DropdownSize.y);
        StrengthDropdown.gameObject.SetPositionInFixedParent(strengthDropdownPosition);
        StrengthDropdown.SetValues(new List<string> { "Administration", "Military", "Diplomacy", "Security", "Technology" });
        StrengthDropdown.SetColors(
            ColorLibrary.TextNormal.ToColor(),
            new Color(1, 0.5f, 0),
            new Color(0.5f, 0.25f, 0),
            new Color(0.75f, 0.375f, 0),
            new Color(0.25f, 0.125f, 0));

        SelectedListController = ListViewController.Create(gameObject);
        SelectedListController.InitializeListViewController(SelectedList);
        SelectedListController.SetBackgroundColor(new Color(0, 0, 0, 0.5f));
        Rect selectedListPosition = new Rect(strengthTextPosition.xMin, strengthTextPosition.yMax + Spacing.y,
            SelectedListSize.x, SelectedListSize.y);
        SelectedListController.gameObject.SetPositionInFixedParent(selectedListPosition);
        SelectedList.Removed += new Action<TraitItem>(SelectedList_Removed);

        SelectedTraitsRenderer = TextRenderer.CreateWithinContainer(gameObject);
        Rect selectedTraitsPosition = new Rect(fullListPosition.xMax + Spacing.x, selectedListPosition.yMax + Spacing.y,
            SelectedTraitsSize.x, SelectedTraitsSize.y);
        SelectedTraitsRenderer.ContainerObject.SetPositionInFixedParent(selectedTraitsPosition);
        SelectedTraitsRenderer.InitializeTextRenderer(type: TextType.ButtonText, alignment: TextAlignmentOptions.Left, text: LazyText.Get((object)"Selected Traits"));

        ScoreTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
        // The score text is right-aligned to the end of the "Selected Traits" label, starting 96
        // units before that label's far edge.
        Rect scoreTextPosition = new Rect(selectedTraitsPosition.xMax - ScoreTextSize.x, selectedListPosition.yMax + Spacing.y,
            ScoreTextSize.x, ScoreTextSize.y);
        ScoreTextRenderer.ContainerObject.SetPositionInFixedParent(scoreTextPosition);
        ScoreTextRenderer.InitializeTextRenderer(type: TextType.ButtonText, alignment: TextAlignmentOptions.Right);
        TooltipController.SetTooltipText(ScoreTextRenderer.ContainerObject,
            LazyText.Get((object)Parameters.GetString("CustomizeStart.Bonus.Tooltip", null)));

        TitleTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
        Rect titleTextPosition = new Rect(0, fullListPosition.yMax + Spacing.y,
            TitleTextSize.x, TitleTextSize.y);
        TitleTextRenderer.ContainerObject.SetPositionInFixedParent(titleTextPosition);
        TitleTextRenderer.InitializeTextRenderer(type: TextType.SubheadingText, alignment: TextAlignmentOptions.Left, text: LazyText.Get((object)"TRAITS"));

        // add all traits
        int count = GameConfig.StartingTraitList.Count;
        for (int i = 0; i < count; i++)
        {
            // Every configured trait starts enabled. UpdateContents then disables any trait that
            // cannot be selected.
            this.FullList.TraitList.Add(GameConfig.StartingTraitList[i]);
            this.FullList.IsDisabledList.Add(false);
        }

        UpdateContents();
    }

    /// <summary>
    /// The full-list index is found by matching the trait, so the disabled flag is read for that
    /// trait and not for the cell's position. Clicks on disabled traits do nothing and raise no
    /// event.
    /// </summary>
    void FullList_Clicked(TraitItem item)
    {
        int index = FullList.TraitList.IndexOf(item.Trait);
        if (!FullList.IsDisabledList[index])
        {
            Select(FullList.TraitList[index]);

            if (TraitsChanged != null)
                TraitsChanged();
        }
    }

    void SelectedList_Removed(TraitItem item)
    {
        Remove(item.Trait);

        if (TraitsChanged != null)
            TraitsChanged();
    }

    /// <summary>
    /// The setup is valid when the summed score is 0 or less and between 1 and 4 of the chosen
    /// traits are in the mandatory group. Traits outside the group do not count toward that limit.
    /// For example, scores +2, -1, -1 with one mandatory trait sum to 0 and pass. Scores +2, -1 sum
    /// to +1 and fail. An empty selection fails because it has no mandatory trait.
    /// </summary>
    public bool IsValid()
    {
        int score = 0;
        int traitsInGroup = 0;
        for (int i = 0; i < SelectedList.TraitList.Count; i++)
        {
            score += SelectedList.TraitList[i].Score;
            if (SelectedList.TraitList[i].IsInMandatoryGroup)
                traitsInGroup++;
        }
        return score <= 0 && traitsInGroup >= 1 && traitsInGroup <= 4;
    }

    public void NewGame()
    {
        SelectedList.TraitList.Clear();
        SelectedList.IsDisabledList.Clear();
        UpdateContents();

        // Random.Next(2) returns 0 or 1, so the target is 2 or 3 traits.
        int totalTraits = Random.Next(2) + 2;
        // Whole random sets are drawn until one passes IsValid. A draw fails, for example, when it
        // contains no mandatory-group trait.
        while (!IsValid())
        {
            // Removal runs from the end so the remaining indexes stay correct while items are
            // removed.
            for (int i = SelectedList.TraitList.Count - 1; i >= 0; i--)
                Remove(SelectedList.TraitList[i]);

            // Each round adds one trait with a score of zero or more, then adds negative traits
            // until the sum drops to 0 or below. The final count can therefore exceed the target.
            while (SelectedList.TraitList.Count < totalTraits)
            {
                // pick a positive one
                bool picked = false;
                while (!picked)
                {
                    // Candidates are drawn at random until one passes CanSelect, so traits that
                    // are already selected or incompatible are never added.
                    var t = FullList.TraitList[Random.Next(FullList.TraitList.Count)];
                    if (t.Score >= 0 && CanSelect(t))
                    {
                        Select(t);
                        picked = true;
                    }
                }

                // pick a negative one
                picked = false;
                while (SelectedList.TraitList.Sum(t => t.Score) > 0)
                {
                    var t = FullList.TraitList[Random.Next(FullList.TraitList.Count)];
                    if (t.Score < 0 && CanSelect(t))
                    {
                        Select(t);
                        picked = true;
                    }
                }
            }
        }

        // Random.Next(5) gives 0 to 4, one index for each of the five strength entries.
        StrengthDropdown.Value = Random.Next(5);

        UpdateContents();
    }

    /// <summary>
    /// Called after every change to the selection. It recalculates the bonus shown with its sign,
    /// marks each full-list trait disabled when CanSelect rejects it, and redraws both list views.
    /// </summary>
    void UpdateContents()
    {
        int score = 0;
        for (int i = 0; i < SelectedList.TraitList.Count; i++)
            score += SelectedList.TraitList[i].Score;
        ScoreTextRenderer.SetText(LazyText.Get((object)"Bonus: ")
            .AppendColorCodedSigned(score, null));

        for (int i = 0; i < FullList.TraitList.Count; i++)
            FullList.IsDisabledList[i] = !CanSelect(FullList.TraitList[i]);
        FullListController.ReloadData();

        SelectedListController.ReloadData();
    }

    void Select(IStartingTrait trait)
    {
        // The trait and its flag are added together to keep the two lists aligned. Chosen traits
        // are never shown as disabled.
        SelectedList.TraitList.Add(trait);
        SelectedList.IsDisabledList.Add(false);
        UpdateContents();
    }
    void Remove(IStartingTrait trait)
    {
        // Looks up the trait's position and removes that entry from both parallel lists.
        int index = SelectedList.TraitList.IndexOf(trait);
        SelectedList.TraitList.RemoveAt(index);
        SelectedList.IsDisabledList.RemoveAt(index);
        UpdateContents();
    }
    /// <summary>
    /// Returns false if the trait is already chosen, or if it and any chosen trait reject each
    /// other in either direction. When nothing is selected it always returns true.
    /// </summary>
    bool CanSelect(IStartingTrait trait)
    {
        for (int i = 0; i < SelectedList.TraitList.Count; i++)
        {
            if (SelectedList.TraitList[i] == trait ||
                !SelectedList.TraitList[i].IsCompatible(trait) ||
                !trait.IsCompatible(SelectedList.TraitList[i]))
                return false;
        }
        return true;
    }
    /// <summary>
    /// A pooled row showing a trait's title and signed score, an optional remove button, and a
    /// clear overlay over the text. The overlay takes clicks, shows the tooltip and greys the row
    /// when disabled.
    /// </summary>
    class TraitItem : PooledBehaviour
    {
        static readonly Vector2 TextSize = new Vector2(320, 22);
        static readonly Vector2 ButtonSize = new Vector2(22, 22);
        /// <summary>
        /// 320 + 22 wide by 22 high, that is 342 × 22.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(TextSize.x + ButtonSize.x, ButtonSize.y);

        TextRenderer TextRenderer;
        IconStyledButtonController RemoveButton;
        Image OverlayImage;
        Action<TraitItem> ClickedCallback;
        Action<TraitItem> RemoveCallback;
        TooltipController TooltipController;

        public IStartingTrait Trait { get; private set; }

        /// <summary>
        /// Runs once when the pooled object is created. The child objects built here are reused
        /// every time the row is shown again.
        /// </summary>
        void Awake()
        {
            name = "Trait Item";
            if (gameObject.GetComponent<RectTransform>() == null)
                gameObject.AddComponent<RectTransform>();

            TooltipController = gameObject.AddComponent<TooltipController>();

            TextRenderer = TextRenderer.CreateWithinContainer(gameObject);
            TextRenderer.InitializeTextRenderer(type: TextType.ButtonText, alignment: TextAlignmentOptions.Left);
            TextRenderer.margin = new Vector4(4, 0, 0, 0);
            Rect textRendererPosition = new Rect(0, 0, TextSize.x, TextSize.y);
            TextRenderer.ContainerObject.SetPositionInFixedParent(textRendererPosition);

            RemoveButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
            RemoveButton.Margin = 0;
            RemoveButton.Icon.SetConcise(new Color(1, 0.5f, 0, 0.5f),
                MainManager.ResourceManager.GetImage("window_close_button"), null, Image.Type.Simple);
            RemoveButton.HighlightColor = new Color(1, 0.5f, 0, 1);
            Rect removeButtonPosition = new Rect(textRendererPosition.xMax, 0, ButtonSize.x, ButtonSize.y);
            RemoveButton.gameObject.SetPositionInFixedParent(removeButtonPosition);
            RemoveButton.Clicked += new PointerEventHandler(RemoveButton_Clicked);

            OverlayImage = UIFactory.CreateWithComponent<Image>(gameObject);
            OverlayImage.color = new Color(0, 0, 0, 0);
            OverlayImage.gameObject.SetPositionInFixedParent(textRendererPosition);
            OverlayImage.gameObject.AddComponent<PointerClickHandler>().PointerClicked += new PointerEventHandler(TraitItem_PointerClicked);

            UIFactory.SetSize(gameObject, Size);
        }

        // Each time we show the item
        public void InitializeTraitItem(GameObject canvasGameObject, IStartingTrait trait, bool showDisabled, Action<TraitItem> clickedCallback = null, Action<TraitItem> removeCallback = null)
        {
            // Pooled rows are reused, so every per-row value is overwritten here: trait, tooltip,
            // overlay colour, callbacks and whether the remove button shows.
            this.Trait = trait;

            TooltipController.InitializeTooltipController(canvasGameObject);

            TextRenderer.SetText(
                LazyText.Get((object)trait.Title, "<indent=", trait.Score == 0 ? "98" : (trait.Score < 0 ? "97" : "96"), "em>")
                .AppendColorCodedSigned(trait.Score)
                .Append("</indent>"));

            TooltipController.SetTooltipText(OverlayImage.gameObject, trait.Description);

            // Disabled rows get a half-transparent grey overlay. Other rows get a fully clear one,
            // which still takes clicks.
            if (showDisabled)
                OverlayImage.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            else
                OverlayImage.color = new Color(0, 0, 0, 0);

            this.ClickedCallback = clickedCallback;
            this.RemoveCallback = removeCallback;
            // The remove button appears only when a remove callback is given.
            if (removeCallback == null)
                RemoveButton.gameObject.SetActive(false);
            else
                RemoveButton.gameObject.SetActive(true);
        }

        void RemoveButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (RemoveCallback != null)
                RemoveCallback(this);
        }
        void TraitItem_PointerClicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (ClickedCallback != null)
                ClickedCallback(this);
        }
    }
    /// <summary>
    /// Adapts a trait list to ListViewController. Cells come from and return to the global object
    /// pool, and every row uses the single "default" cell type.
    /// </summary>
    class TraitItemList : IListViewController
    {
        public GameObject TooltipCanvasGameObject;
        public readonly List<IStartingTrait> TraitList = new List<IStartingTrait>();
        public readonly List<bool> IsDisabledList = new List<bool>();

        public event Action<TraitItem> Clicked;
        public event Action<TraitItem> Removed;

        ExtendedBehaviour IListViewController.CreateCell(string cellType)
        {
            return MainManager.GlobalObjectPool.Get<TraitItem>() as ExtendedBehaviour;
        }
        void IListViewController.DestroyCell(ExtendedBehaviour cell)
        {
            MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
        }
        Vector2 IListViewController.GetCellSize()
        {
            // Adds 2 units of height as a gap between rows, giving 342 × 24.
            return new Vector2(TraitItem.Size.x, TraitItem.Size.y + 2);
        }
        string IListViewController.GetCellType(int index)
        {
            return "default";
        }
        int IListViewController.GetNumItems()
        {
            return TraitList.Count;
        }
        void IListViewController.UpdateCell(int index, ExtendedBehaviour cell)
        {
            TraitItem traitItem = cell as TraitItem;
            // The Clicked wrapper checks for handlers when a click happens. Removed is checked
            // when the row is filled in, and if no handler exists the row gets no remove button.
            // Here the full list only subscribes Clicked and the selected list only subscribes
            // Removed, so only selected rows show a remove button.
            traitItem.InitializeTraitItem(TooltipCanvasGameObject, TraitList[index], IsDisabledList[index],
                (t) => { if (Clicked != null) Clicked(t); }, Removed == null ? null : new Action<TraitItem>((t) => { Removed(t); }));
        }
    }
}
