/*
 * Moves a floating entity card under the pointer while a handle is dragged, and raycasts at each
 * step to find drop targets. A handle reports begin, drag and end through the three On methods.
 * Handler and Entity hold the one active drag, and calls from any other handler are ignored.
 * EnteredList records targets that got a hover enter, so each later gets a hover exit when the
 * pointer leaves it, the drag ends, it is cleared, or focus is lost.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class EntityDraggingController : ExtendedBehaviour {

	// Constructor

	private GameManager GameManager;

	private EntityCardController Card;

	private EntityDragHandler Handler;
	private EntityView Entity;

	/// <summary>
	/// The card is 48 units tall, with its width set by the card aspect ratio; half of each size is
	/// subtracted from the pointer position so the card is centred on it.
	/// </summary>
	private static readonly Vector2 CardSize = new Vector2(EntityCardController.AspectRatio * 48f, 48f);

	// List of listeners that have had OnEntityHoverEnter triggered but not OnEntityHoverExit triggered
	private List<IEntityDragListener> EnteredList = new List<IEntityDragListener>();

	// List of listeners that are hovered on during an OnDrag event
	private List<IEntityDragListener> CurrentList = new List<IEntityDragListener>();

	// Reused buffer for raycast results
	private List<RaycastResult> Results = new List<RaycastResult>();
	
	// Set up

	private void Awake() {
		Card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
	}

	public void InitializeEntityDraggingController(GameManager gameManager) {
		GameManager = gameManager;
		Card.InitializeEntityCardController(GameManager, false);
		Card.gameObject.SetActive(false);
	}

	private void OnApplicationFocus(bool hasFocus) {
		// On focus loss the active drag is abandoned the way Clear does it: pending hover exits
		// fire, the card hides and no handler stays active.
		if (!hasFocus) {
			for (int i = 0; i < EnteredList.Count; i++) {
				EnteredList[i].OnEntityHoverExit(Entity);
			}
			EnteredList.Clear();
			Card.gameObject.SetActive(false);
			Handler = null;
			Entity = null;
		}
	}

	// Methods

		// coordinates the dragging of a card when a handle is dragged

	public void OnBeginDrag(PointerEventData eventData, EntityDragHandler handler, EntityView entity) {
		// Nothing starts while the game state cannot be read, and the new handler is not recorded
		// as the active one.
		if (GameManager.CanReadState) {
			Debug.Log("Beginning drag of " + entity + " at time " + Time.time);

			// Passing the current Handler always matches, so any unfinished earlier drag is ended
			// first and its hovered targets get their exit calls.
			Clear(Handler);
			Handler = handler;
			Entity = entity;

			Card.gameObject.SetActive(true);
			Card.Set(entity, null);
			Vector2 scaledPosition = MainManager.UIScaleManager.Scale(eventData.position);
			UIFactory.SetPositionInFixedParent(Card.gameObject, new Rect(scaledPosition.x - CardSize.x / 2f, scaledPosition.y - CardSize.y / 2f, CardSize.x, CardSize.y));
		}
	}

	public void OnDrag(PointerEventData eventData, EntityDragHandler handler) {
		if (handler == Handler) {
			CurrentList.Clear();

			// get hovered drag listeners
			Results.Clear();
			// Every object under the pointer is collected, so overlapping drop targets can all be
			// hovered at once.
			EventSystem.current.RaycastAll(eventData, Results);
			for (int i = 0; i < Results.Count; i++) {
				IEntityDragListener listener = Results[i].gameObject.GetComponent<IEntityDragListener>();
				if (listener != null) {
					CurrentList.Add(listener);
					if (!EnteredList.Contains(listener)) {
						EnteredList.Add(listener);
						listener.OnEntityHoverEnter(Entity);
					}
				}
			}

			// check unhovered drag listeners
			for (int i = EnteredList.Count - 1; i >= 0; i--) {
				if (!CurrentList.Contains(EnteredList[i])) {
					EnteredList[i].OnEntityHoverExit(Entity);
					EnteredList.RemoveAt(i);
				}
			}
			
			Vector2 scaledPosition = MainManager.UIScaleManager.Scale(eventData.position);
			UIFactory.SetPositionInFixedParent(Card.gameObject, new Rect(scaledPosition.x - CardSize.x / 2f, scaledPosition.y - CardSize.y / 2f, CardSize.x, CardSize.y));
		}
	}

	public void OnEndDrag(PointerEventData eventData, EntityDragHandler handler) {
		
		// triger end for whatever it was hovered
		Debug.Log("Ending drag at time " + Time.time);

		if (handler == Handler) {
			
			for (int i = 0; i < EnteredList.Count; i++) {
				EnteredList[i].OnEntityHoverExit(Entity);
			}
			EnteredList.Clear();

			Results.Clear();
			EventSystem.current.RaycastAll(eventData, Results);

			// Hover exits have already been sent, and every drop target under the pointer now gets
			// the drop, not only the topmost one.
			for (int i = 0; i < Results.Count; i++) {
				IEntityDragListener listener = Results[i].gameObject.GetComponent<IEntityDragListener>();
				if (listener != null) {
					listener.OnEntityDropped(Entity);
				}
			}

			if (Handler != null) {
				RectTransform transform = Handler.GetComponent<RectTransform>();
				// If the release point lies outside the handle's own rectangle, the handle is told
				// the entity was dragged away; a handle without a RectTransform is never told.
				if (transform != null && !RectTransformUtility.RectangleContainsScreenPoint(transform, eventData.position)) {
					Handler.OnDraggedAway();
				}
			}

			// hide card

			Card.gameObject.SetActive(false);
			Handler = null;
			Entity = null;
		}
	}

	public void Clear(EntityDragHandler handler) {
		// Only the active handler can clear, so a stale handler calling in leaves the current drag
		// untouched.
		if (handler == Handler) {
			for (int i = 0; i < EnteredList.Count; i++) {
				EnteredList[i].OnEntityHoverExit(Entity);
			}
			EnteredList.Clear();

			Card.gameObject.SetActive(false);
			Handler = null;
			Entity = null;
		}
	}
}
