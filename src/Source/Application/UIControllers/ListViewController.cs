/*
 * Runs a virtualised vertical list inside a scroll view, creating cell objects only for the rows
 * that are currently in view. An IListViewController supplies the row count, the cell size, a type
 * string for each row and the cells themselves. ReloadData reads these values and sizes the
 * content area; every scroll event then calls UpdateLayout. UpdateLayout compares the new visible
 * row range with the previous one, parks cells that left the range in pools keyed by cell type,
 * and fills rows that entered it from those pools or from new cells. InitializeListViewController
 * has to run before ReloadData, and before the object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class ListViewController : ScrollViewController {

    /// <summary>
    /// Inclusive range of rows that hold cells after the last layout pass. ReloadData sets it to an
    /// empty sentinel range (MaxValue and MinValue).
    /// </summary>
    private int FirstVisibleItem;
    private int LastVisibleItem;

    private IListViewController Controller;
    private GameObject Contents;

    private int NumItems;
    private Vector2 CellSize;

    /// <summary>
    /// One slot for each row. A slot is null when that row has no cell at the moment.
    /// </summary>
    private List<ExtendedBehaviour> CellList = new List<ExtendedBehaviour>();
    /// <summary>
    /// Parked cells, grouped by the type string they were created for, so that a row only reuses a
    /// cell of its own type.
    /// </summary>
    private Dictionary<string, Stack<ExtendedBehaviour>> PooledCells = new Dictionary<string, Stack<ExtendedBehaviour>> ();
    /// <summary>
    /// Records the type string of each cell handed out, so that ReleaseToLocalPool knows which
    /// stack to push it onto.
    /// </summary>
    private Dictionary<ExtendedBehaviour, string> CellTypeMap = new Dictionary<ExtendedBehaviour, string>();

    public static ListViewController Create(GameObject parent = null) {

        // Loads the scroll view prefab and adds this component to the new copy. With no parent the
        // copy is created at the scene root.
        GameObject obj = GameObject.Instantiate (Resources.Load<GameObject> ("UI/Scroll View"), parent == null ? null : parent.transform);
        ListViewController lvc = obj.AddComponent<ListViewController> ();

        return lvc;
    }


    protected override void Awake() {

        base.Awake ();

        name = "List View";

        SetBackgroundColor (new Color (0, 0, 0, 0));

        // Contents is anchored and pivoted at its top-left corner, so a cell's y offset of
        // -CellSize.y * i counts down from the top of the list.
        Contents = UIFactory.CreateEmpty ("Contents");
        RectTransform trans = Contents.GetComponent<RectTransform> ();
        trans.anchorMin = new Vector2 (0, 1);
        trans.anchorMax = new Vector2 (0, 1);
        trans.pivot = new Vector2 (0, 1);

        SetContents ( Contents );

        ScrollRect.onValueChanged.AddListener ( ScrollPositionChanged );
    }

    public void InitializeListViewController(IListViewController controller) {
        this.Controller = controller;
    }

    void Start() {

        ScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Hands both the cells in use and the parked cells back to Controller to be destroyed. This
    /// relies on InitializeListViewController having set Controller.
    /// </summary>
    void OnDestroy() {

        for (int i = 0; i < CellList.Count; i++) {
            if( CellList[i] != null )
                Controller.DestroyCell ( CellList[i] );
        }

        foreach( var pair in PooledCells ) {
            foreach( var cell in pair.Value ) {
                Controller.DestroyCell ( cell );
            }
        }
    }

    public void ReloadData() {

        NumItems = Controller.GetNumItems ();
        CellSize = Controller.GetCellSize ();

        // Parks every cell in use before the slot list is replaced, so that existing cells can be
        // reused instead of recreated.
        for (int i = 0; i < CellList.Count; i++) {
            if ( CellList[i] != null) {
                ReleaseToLocalPool (i);
            }
        }
        CellList = new List<ExtendedBehaviour> ();
        for (int i = 0; i < NumItems; i++) {
            CellList.Add (null);
        }

        // An empty sentinel range makes both release loops in the next UpdateLayout run zero
        // times, because the old slots are already cleared.
        FirstVisibleItem = int.MaxValue;
        LastVisibleItem = int.MinValue;

        // The content height is the row count times the cell height, for example 50 rows of 20
        // units gives 1000. This height is what UpdateLayout later reads.
        UIFactory.SetSize (Contents, CellSize.x, CellSize.y * NumItems);

        // Clamps the scroll position into 0..1 before layout, so that a position carried over from
        // the previous data cannot map to rows outside the range.
        ScrollRect.verticalNormalizedPosition = Math.Min (1, Math.Max (0, ScrollRect.verticalNormalizedPosition));
        UpdateLayout ();
    }

    public void ScrollToTop() {

        ScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Returns a fractional row index, measured from the top, that matches the current scroll
    /// position. With 50 rows, 10 rows visible and a position of 0.5, this gives (1 - 0.5) * 40 =
    /// 20. Returns 0 whenever all rows fit in view.
    /// </summary>
    public float GetIndexOfTopRow() {

        float visibleAreaHeight = ((RectTransform) transform).rect.height;
        float numRowsVisible = visibleAreaHeight / CellSize.y;

        if (NumItems <= numRowsVisible)
            return 0;

        return (1 - ScrollRect.verticalNormalizedPosition) * (NumItems - numRowsVisible);
    }

    /// <summary>
    /// Inverse of GetIndexOfTopRow. With 50 rows and 10 visible, index 20 gives 1 - 20/40 = 0.5.
    /// Indices past the end are clamped so the list stops at the bottom.
    /// </summary>
    public void ScrollToRow(float index) {

        float visibleAreaHeight = ((RectTransform)transform).rect.height;
        float numRowsVisible = visibleAreaHeight / CellSize.y;

        if (NumItems > numRowsVisible) {
            ScrollRect.verticalNormalizedPosition = 1 - Mathf.Clamp ( (index) / (NumItems - numRowsVisible), 0, 1 );
        } else {
            ScrollRect.verticalNormalizedPosition = 1;
        }
    }

    /// <summary>
    /// Adds only the cells currently placed in rows; parked cells are left out.
    /// </summary>
    public void AppendActiveCells(IList<ExtendedBehaviour> cellList) {
        for (int i = 0; i < CellList.Count; i++) {
            if (CellList [i] != null) {
                cellList.Add (CellList [i]);
            }
        }
    }

    /// <summary>
    /// Does not clear the slot; the callers either set it to null or replace the whole list. A
    /// parked cell stays under Contents and is moved to -1000,-1000 rather than deactivated.
    /// </summary>
    void ReleaseToLocalPool(int index) {

        string cellType = CellTypeMap[CellList[index]];

        Stack<ExtendedBehaviour> stack;
        if ( !PooledCells.TryGetValue ( cellType, out stack ) ) {
            stack = new Stack<ExtendedBehaviour> ();
            PooledCells.Add ( cellType, stack );
        }
        stack.Push( CellList [index] );

        UIFactory.SetPositionFromTopLeft (CellList [index].gameObject, -1000, -1000, -1, -1);
    }

    /// <summary>
    /// Pops a parked cell of the row's type, or asks Controller for a new one and places it under
    /// Contents. Either way, Controller.UpdateCell fills the cell with this row's data.
    /// </summary>
    ExtendedBehaviour GetFromLocalPool(int index) {

        string cellType = Controller.GetCellType (index);

        ExtendedBehaviour cell = null;

        Stack<ExtendedBehaviour> stack;
        if (PooledCells.TryGetValue (cellType, out stack) && stack.Count > 0) {
            cell = stack.Pop ();
        }
        if (cell == null) {
            cell = Controller.CreateCell ( cellType );
            cell.gameObject.SetParent (Contents);
        }

        CellTypeMap [cell] = cellType;

        Controller.UpdateCell (index, cell);

        return cell;
    }

    void ScrollPositionChanged(Vector2 arg0) {

        UpdateLayout ();
    }

    void UpdateLayout() {

        // Stops here when there are no rows. This also avoids the NumItems - 1 clamp below turning
        // into a -1 index.
        if (NumItems <= 0) return;

        float totalHeight = ((RectTransform)Contents.transform).rect.height;
        float visibleAreaHeight = ((RectTransform)transform).rect.height;
        // Pixel offset of the view's top edge from the top of the content, which equals (1 -
        // position) * (total - visible). For total 1000, visible 200 and position 0.5, the top is
        // at 400 and the bottom at 600. With 20-unit cells that shows rows 20 to 30.
        float regionToShow = (1 - ScrollRect.verticalNormalizedPosition) * totalHeight - (1 - ScrollRect.verticalNormalizedPosition) * visibleAreaHeight;
        float regionEndToShow = (1 - ScrollRect.verticalNormalizedPosition) * totalHeight - (1 - ScrollRect.verticalNormalizedPosition) * visibleAreaHeight + visibleAreaHeight;

        int firstItemToShow = Mathf.FloorToInt ( regionToShow / CellSize.y );
        int lastItemToShow = Mathf.FloorToInt (regionEndToShow / CellSize.y);

        // Both ends are clamped into 0..NumItems-1, so the floor of the bottom edge at the very
        // end of the list cannot index past the last row.
        firstItemToShow = Math.Max (0, Math.Min (firstItemToShow, NumItems - 1));
        lastItemToShow = Math.Max (0, Math.Min (lastItemToShow, NumItems - 1));

        // Releases rows that scrolled off the top, meaning those between the old first row and the
        // new first row.
        for (int i = FirstVisibleItem; i < firstItemToShow; i++) {
            if (CellList [i] != null) {
                ReleaseToLocalPool (i);
                CellList [i] = null;
            }
        }

        // Releases rows that scrolled off the bottom, meaning those between the new last row and
        // the old last row.
        for (int i = lastItemToShow + 1; i <= LastVisibleItem; i++) {
            if (CellList [i] != null) {
                ReleaseToLocalPool (i);
                CellList [i] = null;
            }
        }

        // Only empty slots are filled and positioned. Rows that stayed in view keep their cell as
        // it is.
        for (int i = firstItemToShow; i <= lastItemToShow; i++) {

            if (CellList [i] == null) {
                CellList [i] = GetFromLocalPool ( i );
                UIFactory.SetPositionFromTopLeft ( CellList[i].gameObject, 0, -1 * CellSize.y * i, -1, -1 );
            }
        }

        FirstVisibleItem = firstItemToShow;
        LastVisibleItem = lastItemToShow;
    }
}
