/*
 * Acts as the data source of a ListViewController and fills it from a tree of ActionTreeNode built
 * from the galaxy view's actions. Without a focus entity, Refresh nests actions under group nodes
 * that follow each action's Hierarchy path, and Trim collapses chains of single children; the user
 * then drills into groups and back out with DrillUp. With a focus entity, actions are sorted by
 * category and title into one flat list, with a header row wherever the category changes. ShowNode
 * picks the list on screen and reloads the view. Pooled GroupNameItem and ActionListItem cells
 * draw the rows and send button clicks to ActionNodeClicked, which either opens a group or
 * performs the action and raises ActionSelected. CurrentActionList stays null until Refresh calls
 * ShowNode, so the list callbacks depend on InitializeRevisedActionListController having run
 * first.
 */
using Telmetra.StarDynasties.Engine.Relations;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>
/// Main
/// </summary>
internal class RevisedActionListController :
    ExtendedBehaviour,
    IListViewController
{
    #region Constants (2) 

    /// <summary>
    /// Height of each row. CellSpacing is added below it in GetCellSize and ListHeight.
    /// </summary>
    public const float CellHeight = 44f;

    public const float CellSpacing = 8f;

    #endregion Constants 

    #region Fields (7)

    private GameManager GameManager;
    private EntityView Focus;
    private Vector2 CellSize;
    /// <summary>
    /// Points at RootActionList or at a node's ChildList rather than holding a copy, so the sort in
    /// ShowNode reorders the tree's own list.
    /// </summary>
    private List<ActionTreeNode> CurrentActionList;
    /// <summary>
    /// Null means the root level is shown.
    /// </summary>
    private ActionTreeNode CurrentNode;
    private ListViewController ActionListView;
    /// <summary>
    /// Cleared and rebuilt on every Refresh.
    /// </summary>
    private List<ActionTreeNode> RootActionList = new List<ActionTreeNode>();

    #endregion Fields

    #region Fields (5) 

    private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(RevisedActionListController));

    /// <summary>
    /// Order of categories in focused mode. A category missing from this list has IndexOf -1, so it
    /// sorts before the listed ones; for example "Trade" against "Negotiate" gives -1 - 0 = -1.
    /// </summary>
    private static List<string> CardinalOrdering = new List<string>()
    {
        "Negotiate",
        "Assign Task",
        "Military",
        "Political",
        "Subject",
    };

    #endregion Fields 

    #region Classes (2) 

    /// <summary>
    /// Header row used in focused mode for category nodes, which have no action.
    /// </summary>
    private class GroupNameItem :
        PooledBehaviour
    {
        #region Fields (4) 

        private Image Background;
        private TextRenderer SummaryText;

        private GameManager GameManager;
        private RevisedActionListController ActionListController;
        private ActionTreeNode ActionNode;

        #endregion Fields 

        #region Methods (4) 

        // Private Methods (2) 

        /// <inheritdoc/>
        private void Awake()
        {
            base.name = "Header Item";

            if (base.gameObject.GetComponent<RectTransform>() == null)
            {
                base.gameObject.AddComponent<RectTransform>();
            }

            UIFactory.SetSize(base.gameObject, 100f, CellHeight);

            this.Background = UIFactory.CreateWithComponent<Image>("Background", base.gameObject);
            this.Background.color = ColorLibrary.TextBox.ToColor().Darken(0.5f);
            this.Background.raycastTarget = false;

            this.SummaryText = TextRenderer.CreateWithinContainer(base.gameObject);
            this.SummaryText.margin = new Vector4(6f, 4f, 6f, 4f);
        }

        private Rect SetBackground(Vector2 cellSize)
        {
            // The background is cellSize.x - 16 wide with or without indent; a 306-wide cell gives
            // 290, starting at 0 or at 16.
            Rect rect = new Rect(this.ActionNode.Indent ? 16f : 0f, 0f, cellSize.x - 16f, CellHeight);
            UIFactory.SetPositionInFixedParent(this.Background.gameObject, rect);

            // Set again on every initialization because pooled cells are reused.
            this.Background.color = ColorLibrary.TextBox.ToColor().Darken(0.5f);
            return rect;
        }

        // Public Methods (2) 

        public void InitializeGroupNameItem(
            GameManager gameManager,
            RevisedActionListController actionListController,
            ActionTreeNode actionNode,
            Vector2 cellSize)
        {
            this.GameManager = gameManager;
            this.ActionListController = actionListController;
            this.ActionNode = actionNode;

            Rect buttonContainerRect = this.SetBackground(cellSize);
            this.SetSummary(gameManager, this.ActionNode, buttonContainerRect);
        }

        private void SetSummary(GameManager gameManager, ActionTreeNode actionNode, Rect backRect)
        {
            Rect rect = backRect;
            UIFactory.SetPositionInFixedParent(this.SummaryText.ContainerObject, rect);

            LazyText title = LazyText.Get(actionNode.GroupName.ToUpper());
            this.SummaryText.InitializeTextRenderer(gameManager, TextType.TextButton, TextAlignmentOptions.Left, title, TextLinkMode.Active, ColorLibrary.Header.ToColor());
        }

        /// <inheritdoc/>
        public override void OnPoolRelease()
        {
            // Drops the node and game manager so a pooled cell holds no stale row.
            this.GameManager = null;
            this.ActionNode = null;
        }

        #endregion Methods 
    }

    /// <summary>
    /// Row for an action node, or in unfocused mode for a group node, which shows a drill button in
    /// place of ACT.
    /// </summary>
    private class ActionListItem :
        PooledBehaviour
    {
        #region Constants (3) 

        public const float TextHeight = 44f;

        public const float CellHeight = 44f;

        private static readonly Vector2 Spacing = new Vector2(2f, 2f);

        private static readonly Vector2 CostTextSize = new Vector2(64f, 26f);
        /// <summary>
        /// Fills the space left above the cost text in the 44-high row: 44 - 26 - 2 = 16 high and
        /// 64 wide.
        /// </summary>
        private static readonly Vector2 OutcomesSize = new Vector2(CostTextSize.x, 44f - CostTextSize.y - Spacing.y);
        private static readonly Vector2 ButtonSize = new Vector2(48f, 44f);

        #endregion Constants 

        #region Fields (10) 

        private Image Background;
        private TextRenderer SummaryText;
        private SimpleOutcomeControl SimpleOutcomeControl;
        private TextRenderer CostText;
        private TextStyledButtonController DoButton;
        private IconStyledButtonController DrillButton;

        private TooltipController TooltipController;

        private GameManager GameManager;
        private RevisedActionListController ActionListController;
        private ActionTreeNode ActionNode;

        #endregion Fields 

        #region Methods (7) 

        // Private Methods (4) 

        /// <inheritdoc/>
        private void Awake()
        {
            base.name = "Action List Item";

            if (base.gameObject.GetComponent<RectTransform>() == null)
            {
                base.gameObject.AddComponent<RectTransform>();
            }

            UIFactory.SetSize(base.gameObject, 100f, CellHeight);

            this.Background = UIFactory.CreateWithComponent<Image>("Background", base.gameObject);
            this.Background.color = ColorLibrary.TextBox.ToColor();
            this.Background.raycastTarget = false;

            this.SummaryText = TextRenderer.CreateWithinContainer(base.gameObject);
            this.SummaryText.margin = new Vector4(6f, 4f, 6f, 4f);
            // Clicking the title opens the action's help topic in the codex, but only when help
            // tooltips are enabled and the action has a topic.
            this.SummaryText.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += this.ActionListItem_PointerClicked;

            this.SimpleOutcomeControl = UIFactory.CreateWithComponent<SimpleOutcomeControl>(base.gameObject);

            this.CostText = TextRenderer.CreateWithinContainer(base.gameObject);
            this.CostText.margin = new Vector4(4f, 3f, 4f, 3f);

            this.DoButton = UIFactory.CreateWithComponent<TextStyledButtonController>(base.gameObject);
            this.DoButton.HighlightType = StyledButtonControllerBase.HighlightTypes.TopAndBottom;
            this.DoButton.Text = "ACT";
            this.DoButton.Clicked += this.DoButton_Clicked;

            this.DrillButton = UIFactory.CreateWithComponent<IconStyledButtonController>(base.gameObject);
            this.DrillButton.HighlightType = StyledButtonControllerBase.HighlightTypes.TopAndBottom;
            this.DrillButton.Icon.sprite = MainManager.ResourceManager.GetImage("righttrianglemarker");
            // Shares the ACT handler because ActionNodeClicked treats a node without an action as
            // a group to open.
            this.DrillButton.Clicked += this.DoButton_Clicked;

            this.TooltipController = base.gameObject.AddComponent<TooltipController>();
        }

        private void ActionListItem_PointerClicked(object sender, PointerEventData eventData)
        {
            CharacterActionView action = this.ActionNode.Action;
            HelpTopic helpTopic = action?.HelpTopic;
            if (helpTopic != null && Settings.ShowHelpTooltips)
            {
                this.GameManager.Codex.NavigateTo(helpTopic);
                MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
            }
        }

        private Rect SetBackground(Vector2 cellSize)
        {
            // Leaves room for the button, spacing and cost column: a 306-wide cell gives 306 - 48
            // - 2 - 64 = 192, or 176 starting at 16 when indented.
            float width = cellSize.x - ButtonSize.x - Spacing.x - CostTextSize.x - (this.ActionNode.Indent ? 16f : 0f);
            Rect rect = new Rect(this.ActionNode.Indent ? 16f : 0f, 0, width, CellHeight);
            UIFactory.SetPositionInFixedParent(this.Background.gameObject, rect);

            this.Background.color = ColorLibrary.TextBox.ToColor();

            return rect;
        }

        private bool SetSummary(GameManager gameManager, ActionTreeNode actionNode, bool hasOutcomes, ref Rect backRect)
        {
            Rect rect = backRect;
            UIFactory.SetPositionInFixedParent(this.SummaryText.ContainerObject, rect);

            LazyText title;
            // A group node in unfocused mode shows its upper-cased group name.
            if (actionNode.Action == null)
            {
                title = LazyText.Get(actionNode.GroupName.ToUpper());
            }
            else
            {
                title = LazyText.Get(actionNode.Action.GetTitle(this.ActionListController.Focus));
                if (!actionNode.Action.IsValid)
                {
                    title.Append(" <nv>(Invalid)</nv>");
                }
            }
            // Disabled means invalid or unaffordable, as the IsDisabled extension defines it.
            bool isDisabled = actionNode.Action != null && actionNode.Action.IsDisabled();
            if (isDisabled)
            {
                // Dims the background set by SetBackground, so SetBackground has to run first, as
                // it does in InitializeActionListItem.
                this.Background.color = ColorLibrary.TextBox.ToColor().SetAlpha(0.5f);
            }

            if (actionNode.Action == null)
            {
                this.SummaryText.InitializeTextRenderer(gameManager, TextType.TextButton, TextAlignmentOptions.Left, title, TextLinkMode.Active, ColorLibrary.Header.ToColor());
            }
            else
            {
                // Top-left alignment is used in focused mode. Disabled rows are greyed, and other
                // rows pass no color.
                this.SummaryText.InitializeTextRenderer(gameManager, TextType.PanelText, this.ActionListController.Focus == null ? TextAlignmentOptions.Left : TextAlignmentOptions.TopLeft, null, TextLinkMode.Active, isDisabled ? new Color(0.5f, 0.5f, 0.5f, 1f) : (Color?)null);
                this.SummaryText.FixTruncatedLinks = true;
                this.SummaryText.SetText(title);
            }

            return isDisabled;
        }

        private void SetCostText(Vector2 cellSize)
        {
            // Cost sits in the 64 x 26 column just left of the button and below the outcomes; for
            // a 306-wide cell that is at (192, 18).
            Rect costRect = new Rect(cellSize.x - ButtonSize.x - Spacing.x - CostTextSize.x, CellHeight - CostTextSize.y, CostTextSize.x, CostTextSize.y);
            UIFactory.SetPositionInFixedParent(this.CostText.ContainerObject, costRect);

            LazyText costText = LazyText.Get();
            if (this.ActionNode.Action != null)
            {
                if (!this.ActionNode.Action.CanPayCost)
                {
                    // Unaffordable costs are wrapped in the same <nv> tag used for the invalid
                    // marker.
                    costText.Append("<nv>");
                }

                costText.Append(this.ActionNode.Action.Cost);
                if (!this.ActionNode.Action.CanPayCost)
                {
                    costText.Append("</nv>");
                }
            }

            this.CostText.InitializeTextRenderer(this.GameManager, TextType.PanelText, TextAlignmentOptions.Right, costText);
        }

        private void SetOutcomes(GameManager gameManager, CharacterActionView charAction, bool hasOutcomes, Rect backRect, Vector2 cellSize)
        {
            if (hasOutcomes)
            {
                // For a 306-wide cell the outcomes go at (194, 2) with a size of 60 x 16, above
                // the cost text.
                Rect outcomeRect = new Rect(cellSize.x - ButtonSize.x - OutcomesSize.x, Spacing.x, OutcomesSize.x - Spacing.x * 2, OutcomesSize.y);
                UIFactory.SetPositionInFixedParent(this.SimpleOutcomeControl.gameObject, outcomeRect);
                this.SimpleOutcomeControl.InitializeSimpleOutcomeControl(gameManager, new Vector2(outcomeRect.width, outcomeRect.height), outcomeRect.height / 2f, true, false);
                this.SimpleOutcomeControl.Set(charAction.BestMoralActOutcomes.ToList());
                this.SimpleOutcomeControl.gameObject.SetActive(true);
            }
            else
            {
                this.SimpleOutcomeControl.gameObject.SetActive(false);
            }
        }

        private void SetButton(Vector2 cellSize, bool isDisabled)
        {
            // The button always takes the right-most 48 x 44 of the row.
            Rect buttonRect = new Rect(cellSize.x - ButtonSize.x, 0, ButtonSize.x, ButtonSize.y);

            if (this.ActionNode.Action == null)
            {
                this.DoButton.gameObject.SetActive(false);
                this.DrillButton.gameObject.SetActive(true);
                UIFactory.SetPositionInFixedParent(this.DrillButton.gameObject, buttonRect);
            }
            else
            {
                this.DoButton.gameObject.SetActive(true);
                this.DrillButton.gameObject.SetActive(false);
                UIFactory.SetPositionInFixedParent(this.DoButton.gameObject, buttonRect);
                // Disables ACT for invalid or unaffordable actions; ActionNodeClicked checks the
                // same conditions again before acting.
                this.DoButton.IsButtonEnabled = !isDisabled;
            }
        }

        // Public Methods (3) 

        public void InitializeActionListItem(
            GameManager gameManager,
            RevisedActionListController actionListController,
            ActionTreeNode actionNode,
            Vector2 cellSize)
        {
            this.GameManager = gameManager;
            this.ActionListController = actionListController;
            this.ActionNode = actionNode;

            // Always false for group nodes, which hide the outcome control.
            bool hasOutcomes = this.ActionNode.Action != null && this.ActionNode.Action.BestMoralActOutcomes.Any();

            // Sets the background color and size
            Rect buttonContainerRect = this.SetBackground(cellSize);

            // SetBackground must run before this, because SetSummary may replace the color
            // SetBackground just reset.
            bool isDisabled = this.SetSummary(gameManager, this.ActionNode, hasOutcomes, ref buttonContainerRect);
            this.SetCostText(cellSize);
            this.SetOutcomes(gameManager, this.ActionNode.Action, hasOutcomes, buttonContainerRect, cellSize);
            this.SetButton(cellSize, isDisabled);

            this.TooltipController.InitializeTooltipController(this.GameManager);
            if (this.ActionNode.Action == null)
            {
                this.TooltipController.ClearTooltip(this.SummaryText.ContainerObject);
            }
            else
            {
                // The lambda reads ActionNode when the tooltip is shown, so it always uses the
                // node currently bound to this cell.
                this.TooltipController.SetTooltipText(this.SummaryText.ContainerObject, () => this.ActionNode.Action.TooltipText());
            }
        }

        /// <inheritdoc/>
        public override void OnPoolRelease()
        {
            // Hides any open tooltip so a reused cell does not keep showing text for its previous
            // row.
            this.TooltipController.Hide();
            this.GameManager = null;
            this.ActionNode = null;
        }

        #endregion Methods 

        #region Handlers (1) 

        private void DoButton_Clicked(object sender, PointerEventData eventData)
        {
            this.ActionListController.ActionNodeClicked(this.ActionNode, true);
        }

        #endregion Handlers 
    }

    #endregion Classes 

    #region Properties (1) 

    /// <summary>
    /// Row count times 52; for example 5 rows give 260, and the height is 0 before the list exists.
    /// </summary>
    public float ListHeight => this.CurrentActionList == null ? 0f : this.CurrentActionList.Count * (CellHeight + CellSpacing);

    #endregion Properties 

    #region Methods (15) 

    // Private Methods (5) 

    private void Awake()
    {
        // The list view fills this object and uses this controller as its data source for cell
        // counts, types and contents.
        this.ActionListView = ListViewController.Create(base.gameObject);
        UIFactory.SetCustomStretch(this.ActionListView.gameObject, 0f, 0f, 1f, 1f);
        this.ActionListView.InitializeListViewController(this);
    }

    /// <summary>
    /// Collapses chains of single children into their parent. A group "Military" whose only child
    /// is group "Fleet" with two actions becomes "Fleet" holding those two actions. A group whose
    /// only child is an action becomes that action, with an empty child list. The remaining
    /// children are then trimmed recursively; RootActionList itself is not collapsed.
    /// </summary>
    private void Trim(ActionTreeNode node)
    {
        while (node.ChildList.Count == 1)
        {
            node.GroupName = node.ChildList[0].GroupName;
            node.Action = node.ChildList[0].Action;
            node.ChildList = node.ChildList[0].ChildList;
            // Re-links the adopted children so DrillUp from them returns to the collapsed node.
            foreach (ActionTreeNode grandChild in node.ChildList)
            {
                grandChild.Parent = node;
            }
        }

        foreach (ActionTreeNode child in node.ChildList)
        {
            this.Trim(child);
        }
    }

    private void ShowNode(ActionTreeNode node)
    {
        this.CurrentNode = node;
        if (this.CurrentNode == null)
        {
            this.CurrentActionList = this.RootActionList;
        }
        else
        {
            this.CurrentActionList = this.CurrentNode.ChildList;
        }

        // Sorting is done only in unfocused mode, because the focused list is already ordered with
        // its headers. Enabled rows come before disabled ones, groups come before actions, and the
        // rest are ordered by name. Groups are never disabled, so Political, Bribe (enabled) and
        // Attack (disabled) end up as Political, Bribe, Attack.
        if (this.Focus == null)
        {
            this.CurrentActionList.Sort((a1, a2) =>
            {
                if (a1.IsDisabled && !a2.IsDisabled)
                {
                    return 1;
                }

                if (!a1.IsDisabled && a2.IsDisabled)
                {
                    return -1;
                }

                if (a1.Action == null && a2.Action != null)
                {
                    return -1;
                }

                if (a1.Action != null && a2.Action == null)
                {
                    return 1;
                }

                return string.Compare(
                    a1.Action == null ? a1.GroupName : a1.Action.Title.ToString(),
                    a2.Action == null ? a2.GroupName : a2.Action.Title.ToString());
            });
        }

        this.ActionListView.ReloadData();
        this.ActionListView.ScrollToTop();
    }

    private void ActionNodeClicked(ActionTreeNode node, bool skipConfirmation)
    {
        // The click sound plays even when the action is not performed.
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        // A group row opens that group, in either mode.
        if (node.Action == null)
        {
            this.ShowNode(node);
        }
        else if (this.GameManager.Game.IsStatic && node.Action.IsValid && node.Action.CanPayCost)
        {
            // Reaching this point needs a static game and a valid, affordable action. The counters
            // record which panel triggered the action, chosen by whether there is a focus entity.
            if (this.Focus == null)
            {
                this.GameManager.ActionManager.IncrementNumActionsTriggeredFromAllActionsPanel();
                this.GameManager.Game.TutorialStateManager.Increment(TutorialCounter.ActionsTriggeredFromAllActionsPanel);
            }
            else
            {
                this.GameManager.ActionManager.IncrementNumActionsTriggeredFromContextualActionsControl();
                this.GameManager.Game.TutorialStateManager.Increment(TutorialCounter.ActionsTriggeredFromContextualActionsControl);
            }

            this.GameManager.ActionManager.DoAction(node.Action);
            // Raised only after an action is performed, not when a group is opened.
            this.ActionSelected?.Invoke();
        }
    }

    // Public Methods (10) 

    public void InitializeRevisedActionListController(GameManager gameManager, EntityView focus, float cellWidth)
    {
        this.GameManager = gameManager;
        this.Focus = focus;
        // Cells take the given width and the fixed row height.
        this.CellSize = new Vector2(cellWidth, CellHeight);
        this.Refresh();
    }

    public void Refresh()
    {
        Log.Debug("Refreshing action list");
        // When acting is disabled the list stays empty, so the view shows no rows.
        this.RootActionList.Clear();

        if (this.GameManager.ActionManager.IsActingEnabled)
        {
            if (this.Focus == null)
            {
                foreach (CharacterActionView actionView in this.GameManager.Game.GalaxyView.GetActions(null))
                {
                    ActionTreeNode parent = null;
                    List<ActionTreeNode> siblings = this.RootActionList;
                    // Each path entry is matched by name among the current siblings and created if
                    // it is missing. ["Military", "Fleet"] puts the action under Military/Fleet,
                    // and a null Hierarchy puts it at the root.
                    if (actionView.Hierarchy != null)
                    {
                        for (int i = 0; i < actionView.Hierarchy.Length; i++)
                        {
                            string groupName = actionView.Hierarchy[i];
                            ActionTreeNode groupNode = siblings.FirstOrDefault(n => n.GroupName == groupName);
                            if (groupNode == null)
                            {
                                groupNode = new ActionTreeNode
                                {
                                    Parent = parent,
                                    GroupName = groupName,
                                    ChildList = new List<ActionTreeNode>(),
                                };
                                siblings.Add(groupNode);
                            }

                            parent = groupNode;
                            siblings = groupNode.ChildList;
                        }
                    }

                    siblings.Add(new ActionTreeNode
                    {
                        Parent = parent,
                        Action = actionView,
                        ChildList = new List<ActionTreeNode>(),
                    });
                }

                // Collapses single-child chains below each root node before display.
                foreach (ActionTreeNode node in this.RootActionList)
                {
                    this.Trim(node);
                }
            }
            else
            {
                // Disposing the pooled list at the end of the using block releases it.
                using (PooledList<CharacterActionView> actions = PooledListHelper.ToPooledList(this.GameManager.Game.GalaxyView.GetActions(this.Focus)))
                {
                    // Equal categories sort by title with the default string comparer. Two
                    // non-empty categories sort by their CardinalOrdering index. Otherwise the
                    // empty or null category comes first, so uncategorized actions lead the list.
                    Sorting.QuickSort<CharacterActionView>(actions, (a1, a2) =>
                    {
                        string category1 = a1.GetCategory(this.Focus);
                        string category2 = a2.GetCategory(this.Focus);
                        if (category1 == category2)
                        {
                            string title1 = a1.GetTitle(this.Focus).ToString();
                            string title2 = a2.GetTitle(this.Focus).ToString();
                            return Comparer<string>.Default.Compare(title1, title2);
                        }

                        if (!string.IsNullOrEmpty(category1) && !string.IsNullOrEmpty(category2))
                        {
                            return CardinalOrdering.IndexOf(category1) - CardinalOrdering.IndexOf(category2);
                        }

                        return string.IsNullOrEmpty(category1) ? -1 : 1;
                    });

                    // Starts as empty so leading actions with an empty category get no header row.
                    string currentCategory = string.Empty;
                    for (int i = 0; i < actions.Count; i++)
                    {
                        if (actions[i].GetCategory(this.Focus) != currentCategory)
                        {
                            // Header nodes have no action, so GetCellType shows them as GroupName
                            // cells.
                            this.RootActionList.Add(new ActionTreeNode
                            {
                                Parent = null,
                                GroupName = actions[i].GetCategory(this.Focus),
                                ChildList = new List<ActionTreeNode>(),
                            });
                            currentCategory = actions[i].GetCategory(this.Focus);
                        }

                        // Indent shifts the row right by 16 under its header.
                        this.RootActionList.Add(new ActionTreeNode
                        {
                            Parent = null,
                            Action = actions[i],
                            Indent = true,
                            ChildList = new List<ActionTreeNode>(),
                        });
                    }
                }
            }
        }

        // Every refresh returns to the root level, leaving any group the user had opened.
        this.ShowNode(null);
        Log.Debug("Action list refreshed");
    }

    public bool IsRootLevel()
    {
        return this.CurrentNode == null;
    }

    public void DrillUp()
    {
        if (this.CurrentNode != null)
        {
            // Does nothing at the root level.
            this.ShowNode(this.CurrentNode.Parent);
        }
    }

    /// <inheritdoc/>
    public ExtendedBehaviour CreateCell(string cellType)
    {
        // "Default" gives an action row; any other type gives a header row.
        if (cellType == "Default")
        {
            return MainManager.GlobalObjectPool.Get<ActionListItem>(null);
        }

        return MainManager.GlobalObjectPool.Get<GroupNameItem>(null);
    }

    /// <inheritdoc/>
    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <inheritdoc/>
    public Vector2 GetCellSize()
    {
        // Each cell is 44 + 8 = 52 high, so the spacing is part of the cell.
        return new Vector2(this.CellSize.x, this.CellSize.y + CellSpacing);
    }

    /// <inheritdoc/>
    public string GetCellType(int index)
    {
        // In unfocused mode every node, groups included, uses the action row; in focused mode only
        // header nodes use GroupName.
        if (this.Focus == null || this.CurrentActionList[index].Action != null)
        {
            return "Default";
        }

        return "GroupName";
    }

    /// <inheritdoc/>
    public int GetNumItems()
    {
        return this.CurrentActionList.Count;
    }

    /// <inheritdoc/>
    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        // Must match GetCellType so that the cast gives the cell type the pool handed out.
        if (this.Focus == null || this.CurrentActionList[index].Action != null)
        {
            (cell as ActionListItem).InitializeActionListItem(this.GameManager, this, this.CurrentActionList[index], this.CellSize);
        }
        else
        {
            (cell as GroupNameItem).InitializeGroupNameItem(this.GameManager, this, this.CurrentActionList[index], this.CellSize);
        }
    }

    #endregion Methods 

    #region Structs (1) 

    /// <summary>
    /// A node with no action is a group, named by GroupName, or a header in focused mode.
    /// </summary>
    private class ActionTreeNode
    {
        #region Fields (5) 

        public ActionTreeNode Parent;

        public string GroupName;
        public CharacterActionView Action;
        public List<ActionTreeNode> ChildList;

        /// <summary>
        /// Set only for action rows in focused mode.
        /// </summary>
        public bool Indent;

        #endregion Fields 

        #region Properties (1) 

        /// <summary>
        /// Same rule as the IsDisabled extension, and false for group nodes.
        /// </summary>
        public bool IsDisabled => this.Action != null && (!this.Action.IsValid || !this.Action.CanPayCost);

        #endregion Properties 
    }

    #endregion Structs 

    #region Delegates and Events (1) 

    // Events (1) 

    public event Action ActionSelected;

    #endregion Delegates and Events 
}
