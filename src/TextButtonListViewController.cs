using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// Shows a list of text buttons backed by ItemList. Rows are taken from the global object pool and
/// reused, and RowClicked reports the index of the clicked item in ItemList.
/// </summary>
internal class TextButtonListViewController : ExtendedBehaviour, IListViewController
{
    #region Constants

    /// <summary>
    /// Added to the pixel-adjusted width of this object. For example, a 300-wide rect gives
    /// 280-wide buttons.
    /// </summary>
    public const float CellWidthDelta = -20f;

    /// <summary>
    /// Added to the height only in CellSizeWithSpacing. For example, a button height of 24 gives a
    /// 28 row pitch while each button stays 24 tall.
    /// </summary>
    public const float CellSpacing = 4f;

    #endregion

    #region Private fields

    /// <summary>
    /// The view controller.
    /// </summary>
    private ListViewController ListViewController;

    /// <summary>
    /// The height of each button.
    /// </summary>
    private float ButtonHeight;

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
    /// List of backing data. The ListViewController will call back to us for it's view setup.
    /// </summary>
    private List<TextButtonListItemData> ItemList = new List<TextButtonListItemData>();

    /// <summary>
    /// List of button rows that have been created. (For cleanup during resizes)
    /// </summary>
    private List<TextButtonListRowItem> ButtonRowList = new List<TextButtonListRowItem>();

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
        name = "Text Button List";

        ListViewController = ListViewController.Create(gameObject);
        ListViewController.InitializeListViewController(this);

        UIFactory.SetCustomStretch(ListViewController.gameObject, 0f, 0f, 1f, 1f);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Initializes the list.
	/// </summary>
	public void InitializeTextButtonListViewController(float buttonHeight = 24f)
    {
        ButtonHeight = buttonHeight;

        // The cell sizes depend on ButtonHeight, so it must be set first. Until this runs,
        // ButtonHeight is 0 and the cells have no height.
        OnRectTransformDimensionsChange();
    }

    /// <summary>
    /// Sets the items for the list.
    /// </summary>
    /// <param name="itemList">New Item list</param>
    public void Set(IList<TextButtonListItemData> itemList)
    {
        if (itemList == null)
        {
            throw new ArgumentNullException("itemList");
        }

        ItemList.Clear();
        ItemList.AddFromList(itemList);

        // Reloading after the copy means the controller's callbacks see the new count and the new
        // items together.
        ListViewController.ReloadData();
    }

    #endregion

    #region Event handlers

    private void OnRectTransformDimensionsChange()
    {
        // Adjust for pixel grid
        Rect adjusted = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());

        // Recalculate the sizes
        CellSize = new Vector2(adjusted.size.x + CellWidthDelta, ButtonHeight);
        // Only the height gets the spacing; the width stays the same as CellSize.
        CellSizeWithSpacing = new Vector2(CellSize.x, CellSize.y + CellSpacing);

        // Reload to recreate the cells
        ListViewController.ReloadData();
    }

    #endregion

    #region IListViewController methods

    /// <summary>
    /// Creates a new button row.
	/// </summary>
	ExtendedBehaviour IListViewController.CreateCell(string cellType)
    {
        // A pooled row may have been used before, so its size is set again here in case CellSize
        // has changed since then.
        TextButtonListRowItem button = MainManager.GlobalObjectPool.Get<TextButtonListRowItem>();
        // The row sends its clicks to OnRowClicked through this reference.
        button.ParentController = this;

        UIFactory.SetSize(button.gameObject, CellSize);
        // DestroyCell removes the row again, so this list holds only the rows that are currently
        // handed out.
        ButtonRowList.Add(button);

        return button;
    }

    /// <summary>
    /// Destroys an existing row.
    /// </summary>
    /// <param name="cell">Row to destroy</param>
    void IListViewController.DestroyCell(ExtendedBehaviour cell)
    {
        ButtonRowList.Remove(cell as TextButtonListRowItem);
        // The row goes back to the pool instead of being destroyed. Its Button and the Clicked
        // subscription made in Awake stay with it for the next use.
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <summary>
    /// Gets the cell width and height.
    /// </summary>
    /// <returns>Cell size</returns>
    Vector2 IListViewController.GetCellSize()
    {
        // The controller lays rows out at the spaced size while each button is sized to CellSize,
        // which leaves a CellSpacing gap between rows.
        return this.CellSizeWithSpacing;
    }

    /// <summary>
    /// Gets the cell type to create.
    /// </summary>
    /// <param name="index">Index of item</param>
    /// <returns>Cell type</returns>
    string IListViewController.GetCellType(int index)
    {
        // There is only one cell type, so any created row can show any item.
        return "default";
    }

    /// <summary>
    /// Gets the number of items to display.
    /// </summary>
    /// <returns>Number of items</returns>
    int IListViewController.GetNumItems()
    {
        return ItemList.Count;
    }

    /// <summary>
    /// Updates all the cells. (this can get called all the time, just put logic in here to only update dirty items)
    /// </summary>
    /// <param name="index">Index of item to update</param>
    /// <param name="cell">Cell to update for</param>
    void IListViewController.UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as TextButtonListRowItem).Button.LazyText = ItemList[index].Text;
        (cell as TextButtonListRowItem).Index = index;

        (cell as TextButtonListRowItem).Button.IsButtonEnabled = ItemList[index].IsButtonEnabled;
        (cell as TextButtonListRowItem).Button.DisabledColor = ItemList[index].DisabledColor;
        (cell as TextButtonListRowItem).Button.HighlightType = ItemList[index].HighlightType;
        (cell as TextButtonListRowItem).Button.FilmColor = ItemList[index].FilmColor;
    }

    /// <summary>
    /// A row was clicked.
    /// </summary>
    /// <param name="index">Index of item that was clicked</param>
    private void OnRowClicked(int index)
    {
        // With no subscribers, a click is ignored.
        if (RowClicked != null)
        {
            RowClicked(index);
        }
    }

    #endregion

    #region Helper structs and classes

    /// <summary>
    /// This structure is used to hold the information for one row view.
    /// </summary>
    public class TextButtonListItemData : DisposablePooledObject
    {
        #region Private fields

        public LazyText Text { get; private set; }

        public Color DisabledColor;

        public bool IsButtonEnabled;

        public StyledButtonControllerBase.HighlightTypes HighlightType;

        public Color FilmColor;

        #endregion

        private TextButtonListItemData() { }

        /// <summary>
        /// Every field is set here because a pooled item may still carry the values from its
        /// previous use. The defaults are enabled, a half-transparent black disabled color, a
        /// top-and-bottom highlight and a fully transparent film.
        /// </summary>
        public static TextButtonListItemData Get(LazyText text)
        {
            var item = DisposablePooledObject.Get(() => new TextButtonListItemData(), 128);

            item.Text = text;
            item.DisabledColor = new Color(0f, 0f, 0f, 1f / 2f);
            item.IsButtonEnabled = true;
            item.HighlightType = StyledButtonControllerBase.HighlightTypes.TopAndBottom;
            item.FilmColor = new Color(0f, 0f, 0f, 0f);

            return item;
        }

        #region Protected methods

        /// <summary>
        /// Only Text is cleared on release; the other fields are reset the next time Get runs.
        /// </summary>
        protected override void OnRelease()
        {
            Text = null;
        }

        #endregion
    }


    /// <summary>
    /// This structure is used to hold the information for one row view.
    /// </summary>
    private class TextButtonListRowItem : PooledBehaviour
    {
        #region Private fields

        public TextStyledButtonController Button;
        public int Index;
        public TextButtonListViewController ParentController;

        #endregion

        #region MonoBehaviour methods

        /// <summary>
        /// Runs once for each pooled object, so the Button and its Clicked handler persist across
        /// reuse.
        /// </summary>
        private void Awake()
        {
            name = "Text Button Row";
            gameObject.GetAddComponent<RectTransform>();

            Button = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
            UIFactory.SetCustomStretch(Button.gameObject, 0f, 0f, 1f, 1f);
            Button.Clicked += Button_Clicked;
        }

        private void Button_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Index is rewritten on every UpdateCell, so the reported index follows the item the
            // row currently shows.
            ParentController.OnRowClicked(Index);
        }
        #endregion
    }
    #endregion
}
