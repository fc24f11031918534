/*
 * Wraps a Unity UI object so callers can work with it through the engine's UI types, such as
 * UISize, UIRect and PointerData, instead of Unity types. InitializeControlController must run
 * first, since it stores the GameManager and the sub-controller that every forwarded pointer event
 * passes as its sender. The Clicked and PointerEntered events turn each caller delegate into a
 * Unity pointer callback. HandlerMap records which callback belongs to which delegate so that
 * unsubscribing can find it again. Release destroys the whole GameObject.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

internal class ControlController<TSubController> : ExtendedBehaviour, IControlController where TSubController : IControlSubController
{
    /// <summary>
    /// Maps each subscribed delegate to the wrapper lambda attached for it. Both events share this
    /// one map, and it is created lazily on the first add.
    /// </summary>
    private Dictionary<EventHandler<PointerData>, PointerEventHandler> HandlerMap;

    public ControlController()
    {
    }

    protected GameManager GameManager { get; private set; }

    public virtual UISize Size
    {
        get
        {
            // Assumes the object carries a RectTransform, which is true for UI objects.
            var rectTransform = transform as RectTransform;

            return new UISize(rectTransform.rect.width, rectTransform.rect.height);
        }
    }

    public virtual UIRect Rect
    {
        get
        {
            return (transform as RectTransform).rect.ToUIRect();
        }

        set
        {
            UIFactory.SetPositionInFixedParent(gameObject, value.ToRect());
        }
    }

    protected TSubController SubController { get; private set; }

    public virtual event EventHandler<PointerData> Clicked
    {
        add
        {
            if (HandlerMap is null)
            {
                HandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();

            }

            // The sender is replaced with SubController, so subscribers see the logical control
            // rather than the Unity component.
            PointerEventHandler pointerHandler = (o, e) =>
            {
                value(SubController, e.ToPointerData());
            };

            HandlerMap[value] = pointerHandler;

            // GetAddComponent attaches the PointerClickHandler on the first subscription and
            // reuses it on later ones.
            gameObject.GetAddComponent<PointerClickHandler>().PointerClicked += pointerHandler;
        }

        remove
        {
            // Unknown delegates are ignored, so removing the same handler twice does nothing.
            if (HandlerMap.TryGetValue(value, out var pointerHandler))
            {
                HandlerMap.Remove(value);

                gameObject.GetComponent<PointerClickHandler>().PointerClicked -= pointerHandler;
            }
        }
    }

    public event EventHandler<PointerData> PointerEntered
    {
        add
        {
            if (HandlerMap is null)
            {
                HandlerMap = new Dictionary<EventHandler<PointerData>, PointerEventHandler>();
            }

            PointerEventHandler pointerHandler = (o, e) =>
            {
                value(SubController, e.ToPointerData());
            };

            HandlerMap[value] = pointerHandler;

            gameObject.GetAddComponent<PointerEnterHandler>().PointerEntered += pointerHandler;
        }

        remove
        {
            if (HandlerMap.TryGetValue(value, out var pointerHandler))
            {
                HandlerMap.Remove(value);

                gameObject.GetComponent<PointerEnterHandler>().PointerEntered -= pointerHandler;
            }
        }
    }

    public void InitializeControlController(GameManager gameManager, TSubController subController)
    {
        GameManager = gameManager;
        SubController = subController;
    }

    public void InitializeControlController(GameManager gameManager, TSubController subController, Rect targetRect)
    {
        InitializeControlController(gameManager, subController);

        // Positioning comes after initialization, so the stored references are set before the
        // layout changes.
        UIFactory.SetPositionInFixedParent(gameObject, targetRect);
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public virtual void Release()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
