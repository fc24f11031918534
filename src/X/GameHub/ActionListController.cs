/*
 * Builds a clickable list of character actions for a list view. With no focus object it shows all
 * actions as a tree of named groups; with a focus it shows a flat list of that focus's actions.
 * ActionListController is the list view's data source: Refresh builds ActionTreeNode trees,
 * ShowNode picks and sorts the level shown, and the list view fills pooled ActionListItemView rows
 * through GetNumItems, CreateCell and UpdateCell. A click on a row comes back to
 * ActionNodeClicked, which either opens a group or runs the action through ActionManager,
 * sometimes after a confirmation panel. CurrentActionList stays null until
 * InitializeActionListController has run Refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class ActionListController : ExtendedBehaviour, IListViewController
{
    private GameManager GameManager;
    /// <summary>
    /// Null selects the grouped list of all actions; otherwise it is passed to GetActions to get a
    /// flat list for that object.
    /// </summary>
    private object Focus;
    private ListViewController ActionListView;
    private List<ActionTreeNode> RootActionList;
    /// <summary>
    /// Null means the root level is shown; DrillUp and IsRootLevel depend on this.
    /// </summary>
    private ActionTreeNode CurrentNode;
    /// <summary>
    /// Always the same list object as RootActionList or as CurrentNode.ChildList, so sorting it
    /// reorders the tree in place, and cells index into it.
    /// </summary>
    private List<ActionTreeNode> CurrentActionList;
    /// <summary>
    /// Handed to every row's text renderer.
    /// </summary>
    private TextLinkMode LinkMode;

    private void Awake()
    {
        // Creates the list view as a child stretched over this object and registers this
        // controller as its data source.
        ActionListView = ListViewController.Create(gameObject);
        UIFactory.SetCustomStretch(ActionListView.gameObject, 0f, 0f, 1f, 1f);
        ActionListView.InitializeListViewController(this);
    }

    public void InitializeActionListController(GameManager gameManager, object focus, TextLinkMode linkMode)
    {
        GameManager = gameManager;
        Focus = focus;
        LinkMode = linkMode;
        Refresh();
    }

    public void Refresh()
    {
        // Rebuilt from scratch on every call, so any earlier node references, including
        // CurrentNode, become stale until ShowNode resets them below.
        RootActionList = new List<ActionTreeNode>();

        if (Focus == null)
        {
            IEnumerable<CharacterActionView> allActions = GameManager.Game.GalaxyView.GetActions(null);
            foreach (CharacterActionView actionView in allActions)
            {
                ActionTreeNode parentNode = null;
                List<ActionTreeNode> currentNodeList = RootActionList;
                // Each step reuses the group with a matching name in the current list, or adds
                // one, then descends into it. For a Hierarchy of {"Diplomacy", "Treaties"}, the
                // action ends up under the root group Diplomacy, inside its child group Treaties.
                // An empty Hierarchy places the action directly in the root list with a null
                // parent.
                for (int i = 0; i < actionView.Hierarchy.Length; i++)
                {
                    ActionTreeNode currentNode = currentNodeList.FirstOrDefault(a => a.GroupName == actionView.Hierarchy[i]);
                    if (currentNode == null)
                    {
                        currentNode = new ActionTreeNode { Parent = parentNode, GroupName = actionView.Hierarchy[i], ChildList = new List<ActionTreeNode>() };
                        currentNodeList.Add(currentNode);
                    }
                    parentNode = currentNode;
                    currentNodeList = currentNode.ChildList; 
                }
                // Leaf node for the action; it has no GroupName.
                currentNodeList.Add(new ActionTreeNode { Parent = parentNode, Action = actionView, ChildList = new List<ActionTreeNode>() });
            }
            // Next, trim single-child paths
            foreach (ActionTreeNode actionNode in RootActionList)
            {
                // Only the root list's nodes are trimmed, so the root list itself is never
                // collapsed, even if it holds a single group.
                Trim(actionNode);
            }
        }
        else
        {
            // Flat list with no groups, so nothing is trimmed and every node's parent is null.
            RootActionList = GameManager.Game.GalaxyView.GetActions(Focus).Select(n => new ActionTreeNode { Parent = null, Action = n, ChildList = new List<ActionTreeNode>() }).ToList();
        }

        // Every refresh returns the view to the root level.
        ShowNode(null);
    }

    /// <summary>
    /// Folds a node's only child into the node and repeats while one child remains, then recurses
    /// into the children. For group A holding only group B with actions x and y, A takes B's name
    /// and children, and x and y are re-parented to A. If the only child is an action, the node
    /// becomes that action with no children, so a group holding one action is shown as the action
    /// itself.
    /// </summary>
    private void Trim(ActionTreeNode node)
    {
        while (node.ChildList.Count == 1)
        {
            node.GroupName = node.ChildList[0].GroupName;
            node.Action = node.ChildList[0].Action;
            node.ChildList = node.ChildList[0].ChildList;
            foreach (ActionTreeNode grandChildNode in node.ChildList)
            {
                grandChildNode.Parent = node;
            }
        }

        foreach (ActionTreeNode childNode in node.ChildList)
        {
            Trim(childNode);
        }
    }

    /// <summary>
    /// Holds either a group (GroupName set, Action null) or an action (Action set); the code here
    /// always gives it a non-null ChildList.
    /// </summary>
    class ActionTreeNode
    {
        public ActionTreeNode Parent;
        public string GroupName = null;
        public CharacterActionView Action = null;
        public List<ActionTreeNode> ChildList = null;

        /// <summary>
        /// Groups are never disabled; actions are disabled when invalid or unaffordable.
        /// </summary>
        public bool IsDisabled { get { return Action != null && (!Action.IsValid || !Action.CanPayCost); } }
    }

    private void ShowNode(ActionTreeNode node)
    {
        CurrentNode = node;
        if (CurrentNode == null)
        {
            CurrentActionList = RootActionList;
        }
        else
        {
            CurrentActionList = CurrentNode.ChildList;
        }
        // Sort into GroupNames first, then actions. Then put the invalid or not-cost-payable ones last.
        CurrentActionList.Sort((a1, a2) =>
        {
            // First check that a1.IsValid==a2.IsValid and a1.CanPayCost == a2.CanPayCost
            if (a1.IsDisabled != a2.IsDisabled)
            {
                // A disabled entry compares greater than an enabled one, which pushes it after
                // every enabled entry.
                if (a1.IsDisabled)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            // Otherwise entries are ordered by their shown text: a group's name, or an action's
            // title. string.Compare is culture-sensitive and ranks null before any string.
            return string.Compare(a1.Action == null ? a1.GroupName : a1.Action.Title.ToString(), a2.Action == null ? a2.GroupName : a2.Action.Title.ToString());
        });
        // Scrolls to the top after reloading, so the new level starts at its first item.
        ActionListView.ReloadData();
        ActionListView.ScrollToTop();
    }

    /// <summary>
    /// Groups open on any click. Actions run only when Game.IsStatic is true and they are valid and
    /// affordable; in every other case the click does nothing but play the sound.
    /// </summary>
    private void ActionNodeClicked(ActionTreeNode node, bool skipConfirmation)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        if (node.Action == null)
        {
            ShowNode(node);
        }
        else if (GameManager.Game.IsStatic)
        {
            if (node.Action.IsValid && node.Action.CanPayCost)
            {
                // The usage counter is bumped before confirmation, so it also counts actions later
                // declined with No.
                if (Focus == null)
                {
                    GameManager.ActionManager.IncrementNumActionsTriggeredFromAllActionsPanel();
                }
                else
                {
                    GameManager.ActionManager.IncrementNumActionsTriggeredFromContextualActionsControl();
                }
                // skipConfirmation is true only when the row's do-instantly button was clicked.
                if (!skipConfirmation && node.Action.ShouldConfirm())
                {
                    // The panel comes from the shared pool. Its Yes handler captures node.Action,
                    // so confirming runs that exact action.
                    AreYouSureModalPanelController panel = MainManager.GlobalObjectPool.Get<AreYouSureModalPanelController>(GameManager.MainUICanvas);
                    panel.InitializeAreYouSureModalPanelController(GameManager, node.Action);
                    panel.YesClicked += (p) => AreYouSurePanel_YesClicked(p, node.Action);
                    panel.NoClicked += AreYouSurePanel_NoClicked;
                }
                else
                {
                    GameManager.ActionManager.DoAction(node.Action);
                }
            }
        }
    }

    private void AreYouSurePanel_NoClicked(AreYouSureModalPanelController obj)
    {
        // Returns the panel to the pool without running anything.
        MainManager.GlobalObjectPool.Release(obj);
    }

    private void AreYouSurePanel_YesClicked(AreYouSureModalPanelController obj, CharacterActionView action)
    {
        // The panel is released before the action runs.
        MainManager.GlobalObjectPool.Release(obj);
        GameManager.ActionManager.DoAction(action);
    }

    #region IListViewController Members

    public bool IsRootLevel()
    {
        return CurrentNode == null;
    }

    public void DrillUp()
    {
        // At the root level this does nothing. A top-level group has a null Parent, so going up
        // from it returns to the root.
        if (CurrentNode != null)
        {
            ShowNode(CurrentNode.Parent);
        }
    }

    public int GetNumItems()
    {
        return CurrentActionList.Count;
    }

    /// <summary>
    /// Mirrors the row height so the list view and the rows agree.
    /// </summary>
    public static readonly float CellHeight = ActionListItemView.CellHeight;

    public Vector2 GetCellSize()
    {
        // Leave a 25px margin so the horizontal scroller can fit in
        return new Vector2(ActionListView.GetComponent<RectTransform>().rect.width - 25, ActionListItemView.CellHeight - 2);
    }

    public string GetCellType(int index)
    {
        // Every row uses the same cell type, so any pooled row can be reused for any index.
        return "Default";
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        // Taken from the shared pool with no parent; the list view is left to place it.
        return MainManager.GlobalObjectPool.Get<ActionListItemView>(null);
    }

    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ActionListItemView).InitializeActionListItemView(GameManager, this, CurrentActionList[index], ActionListView.GetComponent<RectTransform>().rect.width - 20);
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        // Returns the row to the pool, which calls OnPoolRelease.
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    #endregion

    /// <summary>
    /// A pooled row: Awake builds its child widgets once, and InitializeActionListItemView lays
    /// them out and fills them again each time the row is reused.
    /// </summary>
    private class ActionListItemView : PooledBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private Vector2 CellSize;
        /// <summary>
        /// Used only for the first layout in Awake, before the real width is known.
        /// </summary>
        private static readonly float DefaultCellWidth = 600f;
        private Rect DrillDownMarkerRect;
        private Rect TitleTextRect;
        private Vector2 OutcomeControlSize;
        private Rect OutcomeControlRect;
        private Vector2 DoInstantlyButtonSize;
        private Rect DoInstantlyButtonRect;
        private Image BackgroundImage;

        private ActionTreeNode ActionNode;
        private ActionListController ActionListController;

        private TextRenderer SummaryText;
        private Image DrillDownMarker;
        private TooltipController TooltipController;
        private SimpleOutcomeControl SimpleOutcomeControl;
        private ButtonController DoInstantlyButton;

        /// <summary>
        /// Room for two lines of the normal UI font plus 8 px. As a static readonly field it is
        /// computed when the type is first initialized, so FontConfigMap must be ready by then.
        /// </summary>
        public static readonly float CellHeight = TextRenderer.FontConfigMap[TextType.UI_NORMAL].MinimumPixelHeight * 2 + 8;

        private void Awake()
        {
            name = "Action List Item (Uninitialized)";

            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            // Sets up the first layout so the child widgets have rectangles to be placed in.
            RecalculateCellDimensions(DefaultCellWidth, false);
            UIFactory.SetSize(gameObject, CellSize.x, CellSize.y);

            BackgroundImage = gameObject.AddComponent<Image>();
            // Transparent until the pointer hovers over the row.
            BackgroundImage.color = new Color(0f, 0f, 0f, 0f);

            GameObject border = UIFactory.CreateEmpty(gameObject);
            UIFactory.SetCustomStretch(border, 0f, 0f, 1f, 1f);
            UIFactory.AddBorder(border, false);
            border.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);

            SummaryText = TextRenderer.CreateWithinContainer(gameObject);
            SummaryText.margin = new Vector4(4f, 4f, 4f, 4f);
            UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, TitleTextRect);

            DrillDownMarker = UIFactory.CreateWithComponent<Image>(gameObject);
            DrillDownMarker.sprite = MainManager.ResourceManager.GetImage("righttrianglemarker");
            UIFactory.SetPositionInFixedParent(DrillDownMarker.gameObject, DrillDownMarkerRect);

            TooltipController = gameObject.AddComponent<TooltipController>();

            SimpleOutcomeControl = UIFactory.CreateWithComponent<SimpleOutcomeControl>(gameObject);

            DoInstantlyButton = UIFactory.CreateWithComponent<ButtonController>(gameObject);
            DoInstantlyButton.SetImage(MainManager.ResourceManager.GetImage("instantaction"));
            DoInstantlyButton.SetColors(UIFactory._ButtonColorNormal + new Color(0.25f, 0.25f, 0.25f, 0), UIFactory._ButtonColorHighlighted + new Color(0.25f, 0.25f, 0.25f, 0), UIFactory._ButtonColorPressed, UIFactory._ButtonColorDisabled);
            DoInstantlyButton.Clicked += new ButtonController.ClickedEventHandler(DoInstantlyButton_Clicked);
        }

        private void RecalculateCellDimensions(float cellWidth, bool showDoInstantlyButton)
        {
            CellSize = new Vector2(cellWidth, CellHeight);
            // For a row 600 wide and 40 high, the marker is a 36 px square at x = 562, and the
            // title gets x = 2 with width 558. The outcome control is 72 by 36, and the button is
            // 36 by 36, also at x = 562; the marker shows only for groups and the button only for
            // actions. The outcome control starts at x = 490 with the button, or at x = 526
            // without it.
            DrillDownMarkerRect = new Rect(CellSize.x - 2f - (CellSize.y - 4f), 2f, CellSize.y - 4f, CellSize.y - 4f);
            TitleTextRect = new Rect(2f, 2f, CellSize.x - 4f - DrillDownMarkerRect.width - 2f, CellSize.y - 4f);
            OutcomeControlSize = new Vector2(TitleTextRect.height * 2f, TitleTextRect.height);
            DoInstantlyButtonSize = new Vector2(TitleTextRect.height, TitleTextRect.height);
            DoInstantlyButtonRect = new Rect(CellSize.x - DoInstantlyButtonSize.x - 2f, 2f, DoInstantlyButtonSize.x, DoInstantlyButtonSize.y);

            if (showDoInstantlyButton)
            {
                OutcomeControlRect = new Rect(CellSize.x - OutcomeControlSize.x - 2f - DoInstantlyButtonSize.x, 2f, OutcomeControlSize.x, OutcomeControlSize.y);
            }
            else
            {
                OutcomeControlRect = new Rect(CellSize.x - OutcomeControlSize.x - 2f, 2f, OutcomeControlSize.x, OutcomeControlSize.y);
            }
        }

        public void InitializeActionListItemView(GameManager gameManager, ActionListController actionListController, ActionTreeNode actionNode, float cellWidth)
        {
            ActionListController = actionListController;
            ActionNode = actionNode;

            // Clears any hover highlight left over from the row's earlier use.
            BackgroundImage.color = new Color(0f, 0f, 0f, 0f);

            // The layout depends on whether the do-instantly button will be shown.
            RecalculateCellDimensions(cellWidth, actionNode.Action != null && ActionNode.Action.ShouldConfirm());

            UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, TitleTextRect);
            UIFactory.SetPositionInFixedParent(DrillDownMarker.gameObject, DrillDownMarkerRect);

            TooltipController.InitializeTooltipController(gameManager);

            TooltipController.SetTooltipText(DoInstantlyButton.gameObject, LazyText.Get("Trigger action without being asked to confirm"));

            LazyText cellTitle;
            // A group shows its name. An action shows "cost: title", with the cost in red when it
            // can't be paid and an "(Invalid)" suffix when it is not valid.
            if (actionNode.Action == null)
            {
                cellTitle = LazyText.Get(actionNode.GroupName);
            }
            else
            {
                cellTitle = LazyText.Get();
                if (!actionNode.Action.CanPayCost)
                {
                    cellTitle.Append("<color=#ff0000>");
                }
                cellTitle.Append(actionNode.Action.Cost);
                if (!actionNode.Action.CanPayCost)
                {
                    cellTitle.Append("</color>");
                }
                cellTitle.Append(": ");
                cellTitle.Append(actionNode.Action.Title);
                if (!actionNode.Action.IsValid)
                {
                    cellTitle.Append(" <color=#ff0000>(Invalid)</color>");
                }
            }

            // Uses the same test as ActionTreeNode.IsDisabled; disabled actions are drawn in grey.
            bool showInDisabledColor = actionNode.Action != null && (!actionNode.Action.IsValid || !actionNode.Action.CanPayCost);
            SummaryText.InitializeTextRenderer(gameManager, TextType.UI_SMALL, TextAlignmentOptions.Left, cellTitle, ActionListController.LinkMode, showInDisabledColor ? (Color?)new Color(0.5f, 0.5f, 0.5f) : null);
            if (actionNode.Action == null)
            {
                // A transparent marker hides the drill-down arrow for actions. Groups get no
                // tooltip.
                DrillDownMarker.color = new Color(1f, 1f, 1f, 1f);
                TooltipController.ClearTooltip(SummaryText.ContainerObject);
            }
            else
            {
                DrillDownMarker.color = new Color(0f, 0f, 0f, 0f);
                TooltipController.SetTooltipText(SummaryText.ContainerObject, ActionNode.Action.TooltipText());
            }
            UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, TitleTextRect);
            // The outcome control is always set up, but it is only moved into place when there are
            // outcomes; groups get an empty list.
            SimpleOutcomeControl.InitializeSimpleOutcomeControl(gameManager, OutcomeControlSize, OutcomeControlSize.y / 2f, true, true);
            List<MoralActOutcomeView> outcomes = ActionNode.Action == null ? new List<MoralActOutcomeView>() : ActionNode.Action.BestMoralActOutcomes.ToList();
            if (outcomes.Count > 0)
            {
                UIFactory.SetPositionInFixedParent(SimpleOutcomeControl.gameObject, OutcomeControlRect);
            }
            SimpleOutcomeControl.Set(outcomes);
            // The button is shown only for actions that would ask for confirmation.
            if (ActionNode.Action != null && ActionNode.Action.ShouldConfirm())
            {
                DoInstantlyButton.gameObject.SetActive(true);
                UIFactory.SetPositionInFixedParent(DoInstantlyButton.gameObject, DoInstantlyButtonRect);
            }
            else
            {
                DoInstantlyButton.gameObject.SetActive(false);
            }
            // Narrows the title so it doesn't run under the outcome control or the button. With
            // both present in a 600-wide, 40-high row, the width is 600 - 72 - 2 - 36 = 490.
            // Groups keep TitleTextRect, which already leaves room for the marker.
            if (ActionNode.Action != null)
            {
                if (outcomes.Count > 0)
                {
                    if (ActionNode.Action.ShouldConfirm())
                    {
                        UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, new Rect(TitleTextRect.x, TitleTextRect.y, CellSize.x - OutcomeControlSize.x - TitleTextRect.x - DoInstantlyButtonSize.x, TitleTextRect.height));
                    }
                    else
                    {
                        UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, new Rect(TitleTextRect.x, TitleTextRect.y, CellSize.x - OutcomeControlSize.x - TitleTextRect.x, TitleTextRect.height));
                    }
                }
                else if (ActionNode.Action.ShouldConfirm())
                {
                    UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, new Rect(TitleTextRect.x, TitleTextRect.y, CellSize.x - DoInstantlyButtonSize.x - TitleTextRect.x, TitleTextRect.height));
                }
            }
            // Names the row in the scene hierarchy after its title.
            name = "Action List Item (" + cellTitle + ")";
        }

        public override void OnPoolRelease()
        {
            // Hides any open tooltip when the row goes back to the pool.
            TooltipController.Hide();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only left clicks run, and they go through confirmation as usual.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                ActionListController.ActionNodeClicked(ActionNode, false);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover highlight; it is cleared on exit and again when the row is reused.
            BackgroundImage.color = new Color(1f, 1f, 1f, 0.2f);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            BackgroundImage.color = new Color(0f, 0f, 0f, 0f);
        }

        private void DoInstantlyButton_Clicked(object sender, PointerEventData eventData)
        {
            // Runs the action without asking for confirmation.
            ActionListController.ActionNodeClicked(ActionNode, true);
        }
    }
}
