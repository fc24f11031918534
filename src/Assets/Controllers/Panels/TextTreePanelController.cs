/*
 * Shows a forest of text nodes as a flat, indented list view whose rows expand and collapse on
 * click. TreeList holds the root nodes, and VisibleList holds one NodeData per shown row in
 * display order, with its depth and expanded state. Every expand or retract edits VisibleList in
 * place and then reloads the list view. The list view reads rows back through the
 * IListViewController methods, and each pooled row forwards its clicks to Expand, ExpandAll or
 * Retract.
 */
using Telmetra.StarDynasties.Engine.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class TextTreePanelController : NonModalPanelController, IListViewController
{
	/// <summary>
	/// The panel is 40 units wider than a row.
	/// </summary>
	private static readonly float PanelWidth = TextTreeItemController.Size.x + 40f;
	private static readonly Rect ContentsRect = new Rect(0f, 0f, PanelWidth, 520f);
	/// <summary>
	/// Root nodes from InitializeTextTreePanelController; ReloadData re-reads only these.
	/// </summary>
	private List<ITextTreeNode> TreeList;
	/// <summary>
	/// Flattened display order: a node's visible descendants come right after it, which Retract
	/// depends on.
	/// </summary>
	private List<NodeData> VisibleList;
	private ListViewController NodeListView;

	protected override GameObject GetContents()
	{
		GameObject contentsHolder = UIFactory.CreateEmpty();
		UIFactory.SetSize(contentsHolder, ContentsRect.width, ContentsRect.height);
		this.NodeListView = ListViewController.Create(contentsHolder);
		UIFactory.SetPositionInFixedParent(this.NodeListView.gameObject, ContentsRect);
		this.NodeListView.InitializeListViewController(this);
		return contentsHolder;
	}

	public void InitializeTextTreePanelController(GameManager gameManager, LazyText title, List<ITextTreeNode> treeList, bool startExpanded)
	{
		this.InitializeNonModalPanelController(gameManager, title);
		this.TreeList = treeList;
		this.ReloadData();

		if (startExpanded)
			this.ExpandAll();
	}

	public void ReloadData()
	{
		// The first load shows only the roots, all collapsed.
		if (VisibleList == null)
			VisibleList = this.TreeList.Select(n => new NodeData(null, n, 0)).ToList();
		else
		{
			// Rebuilds from the roots and reapplies expansion from the old list. Each node that
			// matches an expanded old node by Equals gets its children inserted after it, and the
			// loop then visits those children too, so expansion is restored at every depth.
			List<NodeData> previousList = VisibleList;

			VisibleList = this.TreeList.Select(n => new NodeData(null, n, 0)).ToList();

			for (int i = 0; i < VisibleList.Count; i++)
			{
				foreach (var previousNode in previousList)
				{
					if (previousNode.Node.Equals(VisibleList[i].Node) && previousNode.IsExpanded)
					{
						// Inserting each child at i + 1 in reverse order leaves the children in
						// their original order. Leaves start flagged expanded, so they show "-"
						// and are never expanded again.
						foreach (ITextTreeNode childNode in VisibleList[i].Node.ChildNodes.Reverse())
							VisibleList.Insert(i + 1, new NodeData(VisibleList[i], childNode, VisibleList[i].Depth + 1, !childNode.ChildNodes.Any()));

						VisibleList[i].IsExpanded = true;
						break;
					}
				}
			}
		}
		this.NodeListView.ReloadData();
	}

	private void Expand(NodeData node)
	{
		// IndexOf compares by reference, so node must be the instance held in VisibleList.
		int parentIndex = VisibleList.IndexOf(node);

		foreach (ITextTreeNode childNode in node.Node.ChildNodes.Reverse())
			VisibleList.Insert(parentIndex + 1, new NodeData(node, childNode, VisibleList[parentIndex].Depth + 1, !childNode.ChildNodes.Any()));
		VisibleList[parentIndex].IsExpanded = true;
		this.NodeListView.ReloadData();
	}

	private void ExpandAll(NodeData node)
	{
		int parentIndex = VisibleList.IndexOf(node);
		ExpandAll(parentIndex, parentIndex);
	}

	/// <summary>
	/// Each inserted child raises endIndex, so the loop also visits new rows and expands whole
	/// subtrees. Example: start = end = 3 with two children gives end 5, so rows 4 and 5 are
	/// processed next.
	/// </summary>
	private void ExpandAll(int startIndex, int endIndex)
	{
		for (int i = startIndex; i <= endIndex; i++)
		{
			if (!VisibleList[i].IsExpanded)
			{
				foreach(ITextTreeNode childNode in VisibleList[i].Node.ChildNodes.Reverse())
				{
					VisibleList.Insert(i + 1, new NodeData(VisibleList[i], childNode, VisibleList[i].Depth + 1, !childNode.ChildNodes.Any()));
					endIndex++;
				}
				VisibleList[i].IsExpanded = true;
			}
		}
		this.NodeListView.ReloadData();
	}

	private void ExpandAll() => this.ExpandAll(0, this.VisibleList.Count - 1);

	private void Retract(NodeData node)
	{
		// Leaves have nothing below them, so they stay flagged expanded.
		if (node.Node.ChildNodes.Any())
		{
			int parentIndex = this.VisibleList.IndexOf(node);
			// Removes the following rows while they descend from the node. The first row outside
			// the subtree ends the loop.
			while (parentIndex < this.VisibleList.Count - 1 && this.IsInSubtree(this.VisibleList[parentIndex + 1], this.VisibleList[parentIndex]))
				this.VisibleList.RemoveAt(parentIndex + 1);

			this.VisibleList[parentIndex].IsExpanded = false;
			this.NodeListView.ReloadData(); 
		}
	}

	/// <summary>
	/// Walks up the Parent links comparing by reference; a root's null Parent ends the walk with
	/// false.
	/// </summary>
	private bool IsInSubtree(NodeData child, NodeData parent)
	{
		while (true)
		{
			if (child == null) return false;
			if (child.Parent == parent) return true;
			child = child.Parent;
		}
	}

	public int GetNumItems() => VisibleList.Count;

	public Vector2 GetCellSize() => TextTreeItemController.Size;

	public string GetCellType(int index) => "Default";

	/// <summary>
	/// Rows are taken from the global object pool and DestroyCell returns them to it.
	/// </summary>
	public ExtendedBehaviour CreateCell(string cellType) => MainManager.GlobalObjectPool.Get<TextTreeItemController>();

	public void UpdateCell(int index, ExtendedBehaviour cell) => (cell as TextTreeItemController).InitializeTextTreeItemController(this.GameManager, this, VisibleList[index]);

	public void DestroyCell(ExtendedBehaviour cell) => MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);

	private class TextTreeItemController : PooledBehaviour
	{
		public static readonly Vector2 Size = new Vector2(940f, 20f);
		private static readonly Rect TextRect = new Rect(0f, 0f, Size.x, Size.y);
		private TextTreePanelController ListController;
		private NodeData NodeData;
		private TextRenderer Text;

		private void Awake()
		{
			this.name = "Action Tree List List View Item (Uninitialized)";

			if (this.gameObject.GetComponent<RectTransform>() == null)
				this.gameObject.AddComponent<RectTransform>();

			UIFactory.SetSize(this.gameObject, Size.x, Size.y);

			this.gameObject.AddComponent<Image>().SetConcise(new Color(0.25f, 0.25f, 0.25f, 0.5f), MainManager.ResourceManager.GetImage("bottomborder1px"));

			this.Text = TextRenderer.CreateWithinContainer(this.gameObject);
			this.Text.margin = new Vector4(2f, 2f, 2f, 2f);
			this.Text.gameObject.AddComponent<PointerClickHandler>().PointerClicked += TextTreeItemController_PointerClicked;

			UIFactory.SetPositionInFixedParent(this.Text.ContainerObject, TextRect);
		}

		public void InitializeTextTreeItemController(GameManager gameManager, TextTreePanelController listController, NodeData nodeData)
		{
			this.ListController = listController;
			this.NodeData = nodeData;

			// Indents four spaces per depth, then adds "- " for expanded rows and "+ " for
			// collapsed ones. Example: a collapsed node at depth 2 reads eight spaces, then "+ ",
			// then its text.
			LazyText lazyText = LazyText.Get();

			for (int i = 0; i < nodeData.Depth; i++)
				lazyText.Append("    ");

			if (nodeData.IsExpanded)
				lazyText.Append("- ");
			else
				lazyText.Append("+ ");

			lazyText.Append(nodeData.Node.Text);

			Text.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.UI, TMPro.TextAlignmentOptions.Left, lazyText, TextLinkMode.Active);
		}

		private void TextTreeItemController_PointerClicked(object sender, PointerEventData eventData)
		{
			// An expanded row collapses. A collapsed row expands one level, or its whole subtree
			// while either Shift key is held.
			if (this.NodeData.IsExpanded)
				this.ListController.Retract(this.NodeData);
			else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				this.ListController.ExpandAll(this.NodeData);
			else
				this.ListController.Expand(this.NodeData);
		}
	}

	private class NodeData
	{
		/// <summary>
		/// Null for roots.
		/// </summary>
		public NodeData Parent;
		public ITextTreeNode Node;
		public int Depth;
		public bool IsExpanded;

		public NodeData(NodeData parent, ITextTreeNode node, int depth, bool isExpanded = false)
		{
			Parent = parent;
			Node = node;
			Depth = depth;
			IsExpanded = isExpanded;
		}
	}
}
