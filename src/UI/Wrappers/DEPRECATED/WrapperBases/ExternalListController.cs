/*
 * Adapts an IListSubController into the data source of a ListViewController. It passes itself to
 * the list view during initialization, and the list view then calls back for the item count, cell
 * size, cell types and cell creation, update and destruction. GetCellType and CreateCell share
 * TypeMap: GetCellType records each cell Type under its short name, and CreateCell looks that name
 * up. A cell type name must therefore have been returned by GetCellType before CreateCell receives
 * it, or the dictionary lookup throws.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ExternalListController : ControlController<IListSubController>, IListController, IListViewController
{
    private ListViewController ListView;
    private float Margin;
    /// <summary>
    /// Maps a Type's Name to the Type. A later type with the same Name replaces the earlier entry.
    /// </summary>
    private Dictionary<string, Type> TypeMap = new Dictionary<string, Type>();

    public ExternalListController()
    {
    }

    public override UIRect Rect
    {
        get
        {
            return base.Rect;
        }

        set
        {
            base.Rect = value;
            ListView.gameObject.SetPositionInFixedParent(new Rect(0.0f, 0.0f, value.Width, value.Height));
        }
    }

    private void Awake()
    {
        name = "List View Wrapper (Uninitialized)";
        ListView = ListViewController.Create(gameObject);
    }

    public void InitializeExternalListController(GameManager gameManager, IListSubController subController, Rect targetRect, float margin)
    {
        InitializeControlController(gameManager, subController, targetRect);
        Margin = margin;

        ListView.gameObject.SetPositionInFixedParent(new Rect(0.0f, 0.0f, targetRect.width, targetRect.height));
        ListView.InitializeListViewController(this);

        name = "List View Wrapper (Initialized)";
    }

    public void ReloadData()
    {
        ListView.ReloadData();
    }

    public float GetIndexOfTopRow()
    {
        return ListView.GetIndexOfTopRow();
    }

    public void ScrollToRow(float index)
    {
        ListView.ScrollToRow(index);
    }

    public int GetNumItems()
    {
        return SubController.NumItems;
    }

    public Vector2 GetCellSize()
    {
        // Only the row slot includes Margin. The cell itself is created at the bare CellSize, so
        // the margin shows as space between rows. With CellSize 200×30 and margin 4, each slot is
        // 200×34 and each cell is 200×30.
        return new Vector2(SubController.CellSize.Width, SubController.CellSize.Height + Margin);
    }

    public string GetCellType(int index)
    {
        var type = SubController.GetCellType(index);
        TypeMap[type.Name] = type;
        return type.Name;
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        // Created with no parent.
        var cell = UIFactory.CreateWithComponent<ListItemController>(null);

        // The item sub-controller comes from the UIManager by the recorded Type and is cast with
        // as, so a type that is not an IListItemSubController is passed on as null.
        cell.InitializeListItemController(GameManager, GameManager.Game.UIManager.GetSubController(TypeMap[cellType], cell) as IListItemSubController, new Vector2(SubController.CellSize.Width, SubController.CellSize.Height));

        return cell;
    }

    /// <summary>
    /// Assumes every cell came from CreateCell and is therefore a ListItemController.
    /// </summary>
    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ListItemController).UpdateCell(SubController, index);
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        UnityEngine.Object.Destroy(cell.gameObject);
    }
}
