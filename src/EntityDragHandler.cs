/*
 * Passes left-button drag events for one entity to the game's DragController and tracks whether a
 * drag is in progress. Set swaps the entity and clears this handler's drag state, and OnDisable
 * does the same, so a recycled object starts clean. DraggedAway is raised through OnDraggedAway.
 */
using System;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine.EventSystems;

internal class EntityDragHandler : ExtendedBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public event Action DraggedAway;

	private GameManager GameManager;
	private EntityView Entity;

	public bool IsDragging { get; private set; }

	public void InitializeEntityDragHandler(GameManager gameManager)
	{
		GameManager = gameManager;
	}

	void OnDisable()
	{
		// Make sure we clean up anything to do with this recycled control.
		IsDragging = false;
		if (GameManager != null)
		{
			GameManager.DragController.Clear(this);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Without an entity, or for any button but the left one, the event is ignored.
		if (Entity != null && eventData.button == PointerEventData.InputButton.Left)
		{
			GameManager.DragController.OnBeginDrag(eventData, this, Entity);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (Entity != null && eventData.button == PointerEventData.InputButton.Left)
		{
			IsDragging = true;
			GameManager.DragController.OnDrag(eventData, this);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// IsDragging is cleared before the check, so a drag ended by any button resets it.
		IsDragging = false;
		if (Entity != null && eventData.button == PointerEventData.InputButton.Left)
		{
			GameManager.DragController.OnEndDrag(eventData, this);
		}
	}

	public void Set(EntityView entity)
	{
		if (entity != Entity)
		{
			IsDragging = false;
			// Only a changed entity clears the drag state; setting the same entity again leaves a
			// drag in progress alone.
			GameManager.DragController.Clear(this);

			Entity = entity;
		}
	}

	public void OnDraggedAway()
	{
		if (DraggedAway != null)
		{
			DraggedAway();
		}
	}

	public void ClearSubscribers()
	{
		DraggedAway = null;
	}
}
