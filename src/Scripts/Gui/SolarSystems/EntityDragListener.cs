/*
 * Relays drop and hover notifications on a drop target into three events, so other components can
 * react when a dragged entity is dropped on this object or hovers over it. With no subscribers,
 * each call does nothing.
 */
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Attached to an object that responds to listener calls
internal class EntityDragListener : ExtendedBehaviour, IEntityDragListener {
	public event Action<EntityView> EntityDropped;
	public event Action<EntityView> EntityHoverEntered;
	public event Action<EntityView> EntityHoverExited;

	public void OnEntityDropped(EntityView entity) {
		EntityDropped?.Invoke(entity);
	}

	public void OnEntityHoverEnter(EntityView entity) {
		EntityHoverEntered?.Invoke(entity);
	}

	public void OnEntityHoverExit(EntityView entity) {
		EntityHoverExited?.Invoke(entity);
	}
}
