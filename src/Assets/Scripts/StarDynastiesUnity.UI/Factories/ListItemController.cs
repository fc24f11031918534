/*
 * List cell panel. Initialization sets up the panel with its sub-controller, sizes the object to
 * the cell and then passes the same size to the sub-controller. UpdateCell has the sub-controller
 * refresh from the list at a cell index, so it needs initialization first.
 */
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;

internal class ListItemController : PanelController<IListItemSubController>, IListItemController
{
	protected override void Awake()
	{
		base.Awake();
		name = "List View Item Wrapper (Uninitialized)";
	}

	public void InitializeListItemController(GameManager gameManager,
		IListItemSubController subController, Vector2 cellSize)
	{
		InitializePanelController(gameManager, subController);
		// The object takes the cell size before the sub-controller initializes with that size.
		gameObject.SetSize(cellSize.x, cellSize.y);
		SubController.Initialize(cellSize.ToUISize());
		name = "List View Item Wrapper (Initialized)";
	}

	public void UpdateCell(IListSubController listSubController, int cellIndex)
	{
		SubController.Update(listSubController, cellIndex);
	}
}
