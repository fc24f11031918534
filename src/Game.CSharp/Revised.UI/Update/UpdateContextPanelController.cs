/*
 * Shows a pop-up panel that lists an update graph as an indented tree, with one row per update and
 * the update it was opened for highlighted. InitializeUpdateContextPanelController flattens the
 * graph's trees depth-first into RowList. It sizes the panel for at most ten rows plus the title
 * and reloads the list view, which then calls back through the IListViewController methods for the
 * row count, cell size and pooled row cells. The panel fades in over 0.2 seconds. It destroys
 * itself when the pointer leaves, but waits while any on-screen row is being dragged. Clicking a
 * row asks the update panels manager to show that row's update.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class UpdateContextPanelController : ExtendedBehaviour, IListViewController
{
	/// <summary>
	/// Holds one flattened row: the update, its depth in the tree (0 for a root), and whether it is
	/// the update the panel was opened for.
	/// </summary>
	private class UpdateRowData
	{
		public VisibleUpdate Update;
		public int Indentation;
		public bool Highlighted;

		public UpdateRowData(VisibleUpdate update, int indentation, bool highlighted)
		{
			Update = update;
			Indentation = indentation;
			Highlighted = highlighted;
		}
	}

	/// <summary>
	/// Each row view is built once in Awake and then reinitialized for each index by UpdateCell, so
	/// InitializeUpdateRowView must set every piece of per-row state.
	/// </summary>
	private class UpdateRowViewController : PooledBehaviour, IPointerClickHandler, IEventSystemHandler
	{
		public const float IndentationWidth = 16f;

		public const float LeftMargin = 4f;

		public const float BottomMargin = 0f;

		public const float RightMargin = 2f;

		public static readonly Vector2 Size = new Vector2(380f, 44f);

		public static readonly Color BorderColor = new Color(0f, 0f, 0f, 1f);

		public static readonly Color NonHighlightColor = new Color(0f, 0f, 0f, 0f);

		public static readonly Color HighlightColor = ColorLibrary.TextBox.ToColor();

		private GameManager GameManager;

		private TextRenderer TitleText;

		private Image HighlightImage;

		private UpdateRowData CurrentRow;

		public EntityDragHandler DragHandler => TitleText.DragHandler;

		private void Awake()
		{
			base.name = "Update Row";
			base.gameObject.GetAddComponent<RectTransform>();
			UIFactory.SetSize(base.gameObject, Size);
			HighlightImage = UIFactory.CreateWithComponent<Image>(base.gameObject);
			UIFactory.SetCustomStretch(HighlightImage.gameObject, 0f, 0f, 1f, 1f);
			TitleText = TextRenderer.CreateWithinContainer(base.gameObject);
		}

		public void InitializeUpdateRowView(GameManager gameManager, UpdateRowData rowData, int index)
		{
			GameManager = gameManager;
			CurrentRow = rowData;
			// The highlight takes precedence over striping. Other rows at odd indices get the
			// highlight color at 35% alpha, and even rows are clear; for example, an unhighlighted
			// row at index 3 is striped.
			if (rowData.Highlighted)
			{
				HighlightImage.color = HighlightColor;
			}
			else if (index % 2 == 1)
			{
				HighlightImage.color = HighlightColor.SetAlpha(0.35f);
			}
			else
			{
				HighlightImage.color = NonHighlightColor;
			}
			// Each depth level shifts the text 16 units right. At depth 2 the indent is 32, so the
			// text starts at x = 36 and is 380 - 32 - 4 - 2 = 342 wide. These literals repeat
			// IndentationWidth, LeftMargin and RightMargin, so change them together.
			float indent = rowData.Indentation * 16f;
			UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, new Rect(indent + 4f, 0f, Size.x - indent - 4f - 2f, Size.y));
			TitleText.InitializeTextRenderer(gameManager, TextType.Normal, TMPro.TextAlignmentOptions.TopLeft, rowData.Update.Summary, TextLinkMode.Active, null, null, true);
			TitleText.margin = new Vector4(4f, 4f, 4f, 4f);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Depends on InitializeUpdateRowView having set GameManager and CurrentRow.
			GameManager.UpdatePanelsManager.Show(CurrentRow.Update);
		}
	}

	public const float FadeInTime = 0.2f;

	public const float PanelWidth = 400f;

	public const float TitleHeight = 37f;

	public const int MaxRows = 10;

	/// <summary>
	/// Cells are exactly the row size, so the list view's layout matches
	/// UpdateRowViewController.Size.
	/// </summary>
	private static readonly Vector2 CellSize = new Vector2(UpdateRowViewController.Size.x, UpdateRowViewController.Size.y);

	private RectTransform RectTransform;

	private ListViewController UpdateListView;

	private Image BackImage;

	private CanvasGroup CanvasGroup;

	private WindowController Window;

	/// <summary>
	/// Set when the pointer leaves during a row drag; Update polls it and destroys the panel once
	/// no drag remains.
	/// </summary>
	private bool DestroyOnEndDrag;

	private GameManager GameManager;

	private List<UpdateRowData> RowList;

	/// <summary>
	/// Start time of the fade-in that Update computes.
	/// </summary>
	private float InitializedTime;

	/// <summary>
	/// Set during initialization; UpdatePanelsManager.ShowContext reads it to keep the panel on
	/// screen.
	/// </summary>
	public Vector2 ActualSize { get; private set; }

	private void Awake()
	{
		base.name = "Update Context Panel";
		RectTransform = base.gameObject.GetAddComponent<RectTransform>();
		// Top-left anchor and pivot make anchoredPosition place the panel's top-left corner.
		RectTransform.anchorMin = new Vector2(0f, 1f);
		RectTransform.anchorMax = new Vector2(0f, 1f);
		RectTransform.pivot = new Vector2(0f, 1f);
		Window = UIFactory.CreateWithComponent<WindowController>(base.gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);
		ExtendedPointerExitHandler extendedPointerExitHandler = base.gameObject.AddComponent<ExtendedPointerExitHandler>();
		extendedPointerExitHandler.PointerExited += UpdateContextPanelController_PointerExited;
		BackImage = UIFactory.CreateWithComponent<Image>(Window.Content);
		BackImage.color = new Color(0f, 0f, 0f, 0.5f);
		UIFactory.SetCustomStretch(BackImage.gameObject, 0f, 0f, 1f, 1f);
		UpdateListView = ListViewController.Create(Window.Content);
		UpdateListView.InitializeListViewController(this);
		CanvasGroup = base.gameObject.AddComponent<CanvasGroup>();
		// Starts invisible; Update raises the alpha to 1.
		CanvasGroup.alpha = 0f;
	}

	/// <summary>
	/// Must run after Awake and before the list view queries rows, because RowList is null until
	/// here.
	/// </summary>
	public void InitializeUpdateContextPanelController(GameManager gameManager, VisibleUpdateGraph graph, VisibleUpdate highlightedUpdate)
	{
		GameManager = gameManager;
		InitializedTime = Time.time;
		Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, headerType: WindowController.HeaderType.Window);
		Window.Set("Context");
		RowList = new List<UpdateRowData>();
		IList<VisibleUpdate> updateTreeList = graph.UpdateTreeList;
		for (int i = 0; i < updateTreeList.Count; i++)
		{
			AddUpdateTree(updateTreeList[i], 0, highlightedUpdate);
		}
		// Height is capped at ten rows. With 15 rows, 37 + 44 × 10 = 477; with 3 rows, 37 + 44 × 3
		// = 169.
		ActualSize = new Vector2(400f, 37f + CellSize.y * (float)Math.Min(10, RowList.Count));
		RectTransform.sizeDelta = ActualSize;
		// The list fills the area left after reserving the 37-unit title height.
		Rect listRect = new Rect(0f, 0f, ActualSize.x, ActualSize.y - 37f);
		UIFactory.SetPositionInFixedParent(UpdateListView.gameObject, listRect);
		UpdateListView.ReloadData();
	}

	private void Update()
	{
		// The alpha ramps linearly to 1 over 0.2 seconds; at 0.1 seconds after initialization it
		// is 0.5.
		CanvasGroup.alpha = Mathf.Min(1f, (Time.time - InitializedTime) / 0.2f);
		if (DestroyOnEndDrag && !IsDragging())
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public int GetNumItems()
	{
		return RowList.Count;
	}

	public Vector2 GetCellSize()
	{
		return CellSize;
	}

	public string GetCellType(int index)
	{
		// A single cell type, so every cell is the same pooled row view.
		return string.Empty;
	}

	public ExtendedBehaviour CreateCell(string cellType)
	{
		return MainManager.GlobalObjectPool.Get<UpdateRowViewController>(null);
	}

	/// <summary>
	/// The index also drives the odd/even striping in the row.
	/// </summary>
	public void UpdateCell(int index, ExtendedBehaviour cell)
	{
		(cell as UpdateRowViewController).InitializeUpdateRowView(GameManager, RowList[index], index);
	}

	public void DestroyCell(ExtendedBehaviour cell)
	{
		// Cells go back to the global pool, which is where CreateCell takes them from.
		MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
	}

	/// <summary>
	/// Leaving the panel closes it at once, unless a row drag is in progress; in that case Update
	/// closes it when the drag ends.
	/// </summary>
	private void UpdateContextPanelController_PointerExited(object sender, PointerEventData eventData)
	{
		if (!IsDragging())
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			DestroyOnEndDrag = true;
		}
	}

	/// <summary>
	/// Checks only the cells the list view reports as active; the pooled list is requested with the
	/// row count and disposed by the using block after the scan.
	/// </summary>
	private bool IsDragging()
	{
		bool result = false;
		using (PooledList<ExtendedBehaviour> pooledList = PooledList<ExtendedBehaviour>.Get(RowList.Count))
		{
			UpdateListView.AppendActiveCells(pooledList);
			for (int i = 0; i < pooledList.Count; i++)
			{
				UpdateRowViewController updateRowViewController = pooledList[i] as UpdateRowViewController;
				if (updateRowViewController.DragHandler.IsDragging)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Adds rows in pre-order, each parent before its children, with one more indentation per
	/// level. A root A with children B (which has child C) and D yields A 0, B 1, C 2, D 1.
	/// Highlighting compares each update with == against highlightedUpdate.
	/// </summary>
	private void AddUpdateTree(VisibleUpdate update, int indentation, VisibleUpdate highlightedUpdate)
	{
		RowList.Add(new UpdateRowData(update, indentation, update == highlightedUpdate));
		foreach (VisibleUpdate child in update.ChildList)
		{
			AddUpdateTree(child, indentation + 1, highlightedUpdate);
		}
	}
}
