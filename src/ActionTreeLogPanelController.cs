/*
 * Shows a tree of AI log nodes as a flat, scrollable list in which each row can be expanded or
 * collapsed. VisibleList holds the rows in display order. Expanding a row inserts its children
 * directly after it, and collapsing a row removes the descendant rows that follow it. After every
 * change the list view is reloaded, and it asks this controller for the row count and then fills
 * pooled row cells from VisibleList. ReloadData rebuilds the rows from the root nodes and keeps
 * whichever rows were expanded before.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.AI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class ActionTreeLogPanelController : NonModalPanelController, IListViewController
{
    /// <summary>
    /// The row width plus 40, which is 1240 + 40 = 1280.
    /// </summary>
    private static readonly float PanelWidth = ActionTreeLogItemController.Size.x + 40f;
    private static readonly Rect ContentsRect = new Rect(0f, 0f, PanelWidth, 520f);

    private List<AILogNodeView> LogList;

    /// <summary>
    /// Rows in display order. Each row's children sit directly below it at Depth + 1.
    /// </summary>
    private List<NodeData> VisibleList;

    private ListViewController NodeListView;

    protected override GameObject GetContents()
    {
        var contentsObject = UIFactory.CreateEmpty(null);
        UIFactory.SetSize(contentsObject, ContentsRect.width, ContentsRect.height);

        // NodeListView is created here. ReloadData depends on it, so it must exist before
        // InitializeActionTreeLogPanelController reaches ReloadData.
        NodeListView = ListViewController.Create(contentsObject);
        UIFactory.SetPositionInFixedParent(NodeListView.gameObject, ContentsRect);
        NodeListView.InitializeListViewController(this);

        return contentsObject;
    }

    public void InitializeActionTreeLogPanelController(GameManager gameManager, LazyText title, List<AILogNodeView> logList)
    {
        InitializeNonModalPanelController(gameManager, title);

        LogList = logList;

        ReloadData();
    }

    public void ReloadData()
    {
        if (VisibleList == null)
        {
            VisibleList = LogList.Select(n => new NodeData(null, n, 0)).ToList();
        }
        else
        {
            // Keeps the previous rows so their IsExpanded flags can be carried over onto the
            // rebuilt list.
            IEnumerable<NodeData> oldVisibleList = VisibleList;

            VisibleList = LogList.Select(n => new NodeData(null, n, 0)).ToList();

            // Count grows as children are inserted, and the loop then visits those children too,
            // so expansion is restored at every depth. For example, with roots [A, B] and A
            // expanded before, A's children are inserted to give [A, a1, a2, B], and a1 is
            // re-expanded next if it was expanded in the old list.
            for (int visibleIndex = 0; visibleIndex < VisibleList.Count; visibleIndex++)
            {
                foreach (var expandedNode in oldVisibleList)
                {
                    // Rows are matched by Equals on their log nodes. Only the first matching
                    // expanded row counts.
                    if (expandedNode.Node.Equals(VisibleList[visibleIndex].Node) && expandedNode.IsExpanded)
                    {
                        // Each child goes in at visibleIndex + 1, so going through the children in
                        // reverse leaves them in their original order. A child with no children
                        // starts with IsExpanded set, so it is drawn with "-".
                        foreach (var child in VisibleList[visibleIndex].Node.ChildNodes.Reverse())
                        {
                            VisibleList.Insert(visibleIndex + 1, new NodeData(VisibleList[visibleIndex], child, VisibleList[visibleIndex].Depth + 1, child.ChildNodes.Any() ? false : true));
                        }
                        VisibleList[visibleIndex].IsExpanded = true;
                        break;
                    }
                }
            }
        }

        NodeListView.ReloadData();
    }

    private void ExpandAll(NodeData node)
    {
        var start = VisibleList.IndexOf(node);
        ExpandAll(start, start);
    }

    /// <summary>
    /// endIndex grows by one for each inserted child, so the loop also walks the new rows and
    /// expands the whole subtree. For example, expanding a row at index 3 that has two children
    /// sets endIndex to 5, and rows 4 and 5 are then expanded in turn.
    /// </summary>
    private void ExpandAll(int startIndex, int endIndex)
    {
        // If node isn't expanded, expand
        for (int i = startIndex; i <= endIndex; i++)
        {
            // Rows that are already expanded keep their visible children and are only stepped
            // over.
            if (VisibleList[i].IsExpanded == false)
            {
                foreach (var child in VisibleList[i].Node.ChildNodes.Reverse())
                {
                    VisibleList.Insert(i + 1, new NodeData(VisibleList[i], child, VisibleList[i].Depth + 1, child.ChildNodes.Any() ? false : true));
                    endIndex++;
                }
                VisibleList[i].IsExpanded = true;
            }
        }

        NodeListView.ReloadData();
    }

    private void ExpandAll()
    {
        ExpandAll(0, VisibleList.Count - 1);
    }

    private void Expand(NodeData node)
    {
        // IndexOf compares references, because NodeData does not override Equals. The row passed
        // in must be the same instance that is held in VisibleList.
        var nodeData = VisibleList.IndexOf(node);
        foreach (var child in node.Node.ChildNodes.Reverse())
        {
            VisibleList.Insert(nodeData + 1, new NodeData(node, child, VisibleList[nodeData].Depth + 1, child.ChildNodes.Any() ? false : true));
        }
        VisibleList[nodeData].IsExpanded = true;
        NodeListView.ReloadData();
    }

    private void Retract(NodeData node)
    {
        // Leaves are created already expanded, so clicking one ends up here. The check makes that
        // click do nothing.
        if (node.Node.ChildNodes.Any())
        {
            var index = VisibleList.IndexOf(node);
            // Removes the rows that follow this one for as long as each is a descendant of it. The
            // first row that is not a descendant marks the end of the subtree.
            while (index < VisibleList.Count - 1 && IsInSubtree(VisibleList[index + 1], VisibleList[index]))
            {
                VisibleList.RemoveAt(index + 1);
            }
            VisibleList[index].IsExpanded = false;
            NodeListView.ReloadData();
        }
    }

    /// <summary>
    /// Walks up the Parent chain of child and compares references to parent. This also matches
    /// grandchildren and deeper descendants.
    /// </summary>
    private bool IsInSubtree(NodeData child, NodeData parent)
    {
        while (child != null)
        {
            if (child.Parent == parent)
                return true;
            child = child.Parent;
        }

        return false;
    }

    /// <summary>
    /// One visible row. Parent points to the row it was expanded from, and it is null for root
    /// rows.
    /// </summary>
    private class NodeData
    {
        public NodeData Parent;
        public AILogNodeView Node;
        public int Depth;
        public bool IsExpanded;

        public NodeData(NodeData parent, AILogNodeView node, int depth, bool isExpanded = false)
        {
            Parent = parent;
            Node = node;
            Depth = depth;
            IsExpanded = isExpanded;
        }
    }


    #region List View Handlers

    public int GetNumItems()
    {
        return VisibleList.Count;
    }

    public Vector2 GetCellSize()
    {
        return ActionTreeLogItemController.Size;
    }

    public string GetCellType(int index)
    {
        return "Default";
    }

    /// <summary>
    /// Cells come from the shared object pool and go back to it in DestroyCell.
    /// </summary>
    public ExtendedBehaviour CreateCell(string cellType)
    {
        return MainManager.GlobalObjectPool.Get<ActionTreeLogItemController>();
    }

    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ActionTreeLogItemController).InitializeActionTreeListViewItemController(GameManager, this, VisibleList[index]);
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    class ActionTreeLogItemController : PooledBehaviour
    {
        /// <summary>
        /// TextRect takes the width minus 150, and the remaining 150 holds the button.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(1240, 20f);
        static readonly Rect TextRect = new Rect(0, 0, Size.x - 150f, Size.y);
        static readonly Rect AnalyzeUtilityBtnRect = new Rect(TextRect.xMax, 0, 150f, Size.y);

        GameManager GameManager;

        ActionTreeLogPanelController ListController;

        NodeData NodeData;

        TextRenderer Text;
        ButtonController AnalyzeUtilityButton;

        /// <summary>
        /// Runs once for each pooled object. The handlers added here stay attached while the cell
        /// is reused for other rows.
        /// </summary>
        void Awake()
        {
            name = "Action Tree List List View Item (Uninitialized)";

            if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();
            UIFactory.SetSize(gameObject, Size.x, Size.y);
            gameObject.AddComponent<Image>().SetConcise(new Color(0.25f, 0.25f, 0.25f, 0.5f), MainManager.ResourceManager.GetImage("bottomborder1px"), null, Image.Type.Sliced);

            Text = TextRenderer.CreateWithinContainer(gameObject);
            Text.margin = new Vector4(2f, 2f, 2f, 2f);
            Text.gameObject.AddComponent<PointerClickHandler>().PointerClicked += ActionTreeLogItemController_PointerClicked;
            UIFactory.SetPositionInFixedParent(Text.ContainerObject, TextRect);

            AnalyzeUtilityButton = UIFactory.CreateWithComponent<ButtonController>(gameObject);
            AnalyzeUtilityButton.SetText("Utility Calc Log");
            UIFactory.SetPositionInFixedParent(AnalyzeUtilityButton.gameObject, AnalyzeUtilityBtnRect);
            AnalyzeUtilityButton.Clicked += AnalyzeUtilityButton_Clicked;
        }

        /// <summary>
        /// Called for every row that a reused cell shows, so all per-row text and button state is
        /// set here.
        /// </summary>
        public void InitializeActionTreeListViewItemController(GameManager gameManager, ActionTreeLogPanelController listController, NodeData nodeData)
        {
            GameManager = gameManager;
            ListController = listController;
            NodeData = nodeData;

            var displayText = LazyText.Get();

            // Indents by four spaces for each level of Depth.
            for (int i = 0; i < nodeData.Depth; i++)
            {
                displayText.Append("    ");
            }

            if (nodeData.IsExpanded)
            {
                displayText.Append("- ");
            }
            else
            {
                displayText.Append("+ ");
            }

            displayText.Append(nodeData.Node.Text);

            Text.InitializeTextRenderer(gameManager, TextType.ListViewItemSingleLine, TextAlignmentOptions.Left, displayText);

            // The button is shown only when the node has a utility calculation tree.
            AnalyzeUtilityButton.gameObject.SetActive(nodeData.Node.UtilityTextTree != null);
        }

        private void ActionTreeLogItemController_PointerClicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (NodeData.IsExpanded)
            {
                ListController.Retract(NodeData);
            }
            else
            {
                // Shift-click expands the whole subtree. A plain click expands just one level.
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ListController.ExpandAll(NodeData);
                }
                else
                {
                    ListController.Expand(NodeData);
                }               
            }
        }

        private void AnalyzeUtilityButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            var textTreePanel = UIFactory.CreateWithComponent<TextTreePanelController>(this.GameManager.MainUICanvas);
            // Opens a new panel that has the node's utility tree as its only root.
            textTreePanel.InitializeTextTreePanelController(this.GameManager, LazyText.Get("Calculation Log for (", this.NodeData.Node.Text, ")"), new List<ITextTreeNode>() { NodeData.Node.UtilityTextTree }, true);
        }
    }
    #endregion
}
