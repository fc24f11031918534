using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Vectrosity;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Text = Telmetra.StarDynasties.Engine.Text.LazyText;
using Telmetra.StarDynasties.Engine.UI;

/// <summary>
/// Shows read-only text rows with optional per-row tooltips. Rows are pooled, and a click plays a
/// sound and raises RowClicked with the item index.
/// </summary>
internal class TextListViewController : ExtendedBehaviour, IListViewController
{
    #region Constants

    public const float CellWidthDelta = -20f;

	/// <summary>
	/// For example, a text height of 24 gives a 26 row pitch.
	/// </summary>
	public const float CellSpacing = 2f;

    #endregion

    #region Private fields

    private GameManager GameManager;

    /// <summary>
    /// The view controller.
    /// </summary>
    private ListViewController ListViewController;

    /// <summary>
    /// The size that cells will be displayed as, including the buffer.
    /// You would think this would be the size minus the buffer, but this is what ListViewController sees.
    /// </summary>
    private Vector2 CellSize;

    /// <summary>
    /// The cell dimensions including the buffer.
    /// </summary>
    private Vector2 CellSizeWithSpacing;

    /// <summary>
    /// Text mode.
    /// </summary>
    private TextLinkMode TextLinkMode;

    /// <summary>
    /// The height of the text.
    /// </summary>
    private float TextHeight;

    /// <summary>
    /// List of backing text. The ListViewController will call back to us for it's view setup.
    /// </summary>
    private List<Text> TextList = new List<Text>();

    /// <summary>
    /// List of Tooltip Text.
    /// </summary>
    private List<Text> TooltipTextList = new List<Text>();

    #endregion

    #region Events and delegates

    /// <summary>
    /// Fired when a row is clicked.
    /// </summary>
    public event Action<int> RowClicked;

    #endregion

    #region MonoBehaviour methods

    private void Awake()
    {
        name = "Text List";

        ListViewController = ListViewController.Create(gameObject);
        ListViewController.InitializeListViewController(this);

        UIFactory.SetCustomStretch(ListViewController.gameObject, 0f, 0f, 1f, 1f);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Initializes the list.
	/// </summary>
	public void InitializeTextListViewController(GameManager gameManager, float textHeight = 24f, TextLinkMode linkMode = TextLinkMode.Inactive)
    {
		GameManager = gameManager;
		TextHeight = textHeight;
        TextLinkMode = linkMode;

        // Applies TextHeight right away instead of waiting for a resize. Until this runs,
        // TextHeight is 0.
        OnRectTransformDimensionsChange();
    }

    /// <summary>
    /// Sets the items for the list.
    /// </summary>
    /// <param name="textList">New List of items</param>
    public void Set(IList<Text> textList)
    {
		// This overload leaves TooltipTextList untouched, so tooltips from an earlier two-list Set
		// stay paired by index with the new text.
		TextList.Clear();
		TextList.AddFromList(textList);

		ListViewController.ReloadData();
    }

    /// <summary>
    /// Sets the items for the list.
    /// </summary>
    /// <param name="textList">New List of items</param>
    /// <param name="tooltipTextList">Tooltip List for items.</param>
    public void Set(IList<Text> textList, IList<Text> tooltipTextList)
    {
        TextList.Clear();
        TextList.AddFromList(textList);

        TooltipTextList.Clear();
        // The tooltip list may be shorter than the text list. Rows past its end get a null tooltip
        // and show none on hover.
        TooltipTextList.AddFromList(tooltipTextList);

        ListViewController.ReloadData();
    }

    #endregion

    #region Event handlers

    private void OnRectTransformDimensionsChange()
    {
        // Adjust for pixel grid
        Rect adjusted = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());

        // Recalculate the sizes
        CellSize = new Vector2(adjusted.size.x + CellWidthDelta, TextHeight);
        CellSizeWithSpacing = new Vector2(CellSize.x, CellSize.y + CellSpacing);

        // Reload to recreate the cells
        ListViewController.ReloadData();
    }

    #endregion

    #region IListViewController methods

    /// <summary>
    /// Creates a new text row.
	/// </summary>
	ExtendedBehaviour IListViewController.CreateCell(string cellType)
    {
        // The size, parent and index are not set here. InitializeTextListRowItem applies them on
        // each UpdateCell.
        TextListRowItem row = MainManager.GlobalObjectPool.Get<TextListRowItem>();
        
        return row;
    }

    /// <summary>
    /// Destroys an existing row.
    /// </summary>
    /// <param name="cell">Row to destroy</param>
    void IListViewController.DestroyCell(ExtendedBehaviour cell)
    {
        // This controller keeps no list of live rows, so releasing the row to the pool is the only
        // bookkeeping.
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <summary>
    /// Gets the cell width and height.
    /// </summary>
    /// <returns>Cell size</returns>
    Vector2 IListViewController.GetCellSize()
    {
        return CellSizeWithSpacing;
    }

    /// <summary>
    /// Gets the cell type to create.
    /// </summary>
    /// <param name="index">Index of item</param>
    /// <returns>Cell type</returns>
    string IListViewController.GetCellType(int index)
    {
        // There is only one cell type, so every row is interchangeable.
        return "Default";
    }

    /// <summary>
    /// Gets the number of items to display.
    /// </summary>
    /// <returns>Number of items</returns>
    int IListViewController.GetNumItems()
    {
        return TextList.Count;
    }

    /// <summary>
    /// Updates all the cells. (this can get called all the time, just put logic in here to only update dirty items)
    /// </summary>
    /// <param name="index">Index of item to update</param>
    /// <param name="cell">Cell to update for</param>
    void IListViewController.UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as TextListRowItem).InitializeTextListRowItem(GameManager, this, index, CellSize, TextList[index], TooltipTextList != null && TooltipTextList.Count > index ? TooltipTextList[index] : null, TextLinkMode);
    }

    /// <summary>
    /// A row was clicked.
    /// </summary>
    /// <param name="index">Index of item that was clicked</param>
    private void OnRowClicked(int index)
    {
        // The click sound plays only when someone listens, so a click with no subscribers stays
        // silent.
        if (RowClicked != null)
        {
            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
            RowClicked(index);
        }
    }

    #endregion

    #region Helper structs and classes

    /// <summary>
    /// This structure is used to hold the information for one row view.
    /// </summary>
    private class TextListRowItem : PooledBehaviour
    {
        #region Private fields

        /// <summary>
        /// Text rendering.
        /// </summary>
        private TextRenderer TextRenderer;

		/// <summary>
		/// Parent controller.
		/// </summary>
		private TextListViewController ParentController;

		/// <summary>
		/// Index of item.
		/// </summary>
		private int Index;

        /// <summary>
        /// Cached version of the tooltip for this row.
        /// </summary>
        private Text Tooltip;

        /// <summary>
        /// Cached version of the TooltipController.
        /// </summary>
        private TooltipController TooltipController;

        #endregion

        #region MonoBehaviour methods

        /// <summary>
        /// Runs once for each pooled object. The handlers read ParentController, Index and Tooltip,
        /// which are refreshed on every initialize.
        /// </summary>
        private void Awake()
        {
            name = "Text Row";
            gameObject.GetAddComponent<RectTransform>();

            TooltipController = gameObject.AddComponent<TooltipController>();

            TextRenderer = global::TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.TextBox.ToColor());
            UIFactory.SetCustomStretch(TextRenderer.ContainerObject, 0f, 0f, 1f, 1f);
            TextRenderer.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += TextListRowItem_PointerClicked;
            TextRenderer.ContainerObject.AddComponent<PointerEnterHandler>().PointerEntered += TextListRowItem_PointerEntered;
            TextRenderer.ContainerObject.AddComponent<PointerExitHandler>().PointerExited += TextListRowItem_PointerExited;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the row item.
        /// </summary>
        /// <param name="gameManager">Game manager</param>
        /// <param name="parentController">Parent controller</param>
        /// <param name="index">Index for this item</param>
        /// <param name="cellSize">Size of the row</param>
        /// <param name="text">Text of item</param>
        /// <param name="tooltip">Tooltip of item</param>
        /// <param name="linkMode">Text link mode</param>
        public void InitializeTextListRowItem(GameManager gameManager, TextListViewController parentController, int index, Vector2 cellSize, Text text, Text tooltip, TextLinkMode linkMode)
        {
			// These fields are overwritten on each update because a reused row may now stand for a
			// different item.
			ParentController = parentController;
			Index = index;
            Tooltip = tooltip;

            // The row itself gets CellSize, without the spacing; the gap comes from the pitch
            // reported by GetCellSize.
            UIFactory.SetSize(gameObject, cellSize);

            TooltipController.InitializeTooltipController(gameManager);
            TextRenderer.InitializeTextRenderer(gameManager, TextType.Content, TextAlignmentOptions.Left, text, linkMode);
        }
        #endregion

        #region Event handlers

        private void TextListRowItem_PointerClicked(object sender, PointerEventData eventData)
        {
			ParentController.OnRowClicked(Index);
        }

        private void TextListRowItem_PointerEntered(object sender, PointerEventData eventData)
        {
            // A null tooltip means hovering shows nothing.
            if(Tooltip != null)
            {
                TooltipController.Show(Tooltip, false);
            }
        }

        private void TextListRowItem_PointerExited(object sender, PointerEventData eventData)
        {
            // Hide is called even when no tooltip was shown.
            TooltipController.Hide();
        }

        #endregion
    }
    #endregion
}
