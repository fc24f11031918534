/*
 * Exposes Unity EventSystem pointer and drag callbacks as C# events, so other code can subscribe
 * instead of implementing the interfaces. Each handler component passes its own GameObject as the
 * sender and clears its subscribers in OnDestroy. ExtendedPointerExitHandler also checks the
 * hovered list every frame through ExtendedStandaloneInputModule and raises the exit event itself
 * when the object stops being hovered. That check needs an ExtendedStandaloneInputModule that has
 * already run Awake.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public delegate void PointerEventHandler(object sender, PointerEventData eventData);

internal class PointerEnterHandler : ExtendedBehaviour, IPointerEnterHandler {
    public event PointerEventHandler PointerEntered;

    /// <summary>
    /// Clearing the event on destroy stops it from keeping references to its listeners; every
    /// handler below does the same.
    /// </summary>
    private void OnDestroy() {
        PointerEntered = null;
    }

    /// <summary>
    /// With no subscribers the callback is simply dropped.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        if (PointerEntered != null)
            PointerEntered(gameObject, eventData);
    }
}

internal class PointerExitHandler : ExtendedBehaviour, IPointerExitHandler {
    public event PointerEventHandler PointerExited;

    private void OnDestroy() {
        PointerExited = null;
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (PointerExited != null)
            PointerExited(gameObject, eventData);
    }
}

internal class ExtendedPointerExitHandler : PointerExitHandler {
    public bool WasMouseOverLastFrame;

    /// <summary>
    /// Enabling counts as hovered, so if the pointer is off the object on the first Update, one
    /// exit event is raised.
    /// </summary>
    void OnEnable() {
        WasMouseOverLastFrame = true;
    }

    void Update() {
        // The default pointer id -1 is the left mouse button pointer in StandaloneInputModule.
        PointerEventData pData = ExtendedStandaloneInputModule.GetPointerEventData();

        if (pData.hovered.Contains(gameObject)) {
            WasMouseOverLastFrame = true;
        }
        else {
            // Only the change from hovered to not hovered raises the event; later frames off the
            // object just keep the flag false.
            if (WasMouseOverLastFrame) {
                Debug.Log("Generating event using backup method", gameObject);
                OnPointerExit(pData);
            }
                
            WasMouseOverLastFrame = false;
        }
    }
}

internal class PointerClickHandler : ExtendedBehaviour, IPointerClickHandler {
    public event PointerEventHandler PointerClicked;

    private void OnDestroy() {
        PointerClicked = null;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (PointerClicked != null)
            PointerClicked(gameObject, eventData);
    }
}


internal class PointerUpHandler : ExtendedBehaviour, IPointerUpHandler {
    public event PointerEventHandler PointerUp;

    private void OnDestroy() {
        PointerUp = null;
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (PointerUp != null)
            PointerUp(gameObject, eventData);
    }
}

internal class PointerDownHandler : ExtendedBehaviour, IPointerDownHandler {
    public event PointerEventHandler PointerDown;

    private void OnDestroy() {
        PointerDown = null;
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (PointerDown != null)
            PointerDown(gameObject, eventData);
    }
}

internal class BeginDragHandler : ExtendedBehaviour, IBeginDragHandler {
    public event PointerEventHandler BeginDrag;

    private void OnDestroy() {
        BeginDrag = null;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (BeginDrag != null)
            BeginDrag(gameObject, eventData);
    }
}

internal class DragHandler : ExtendedBehaviour, IDragHandler {
    public event PointerEventHandler Dragged;

    private void OnDestroy() {
        Dragged = null;
    }

    public void OnDrag(PointerEventData eventData) {
        if (Dragged != null)
            Dragged(gameObject, eventData);
    }
}

internal class EndDragHandler : ExtendedBehaviour, IEndDragHandler {
    public event PointerEventHandler EndDrag;

    private void OnDestroy() {
        EndDrag = null;
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (EndDrag != null)
            EndDrag(gameObject, eventData);
    }
}
