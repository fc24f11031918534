/*
 * Wraps a SliderController child and passes its range, whole-number and value properties straight
 * through. It re-raises the child's float value changes as
 * EventHandler<SliderValueChangedEventArgs> events with this wrapper as sender. The wrapper
 * subscribes to the child only when the first handler is added, and keeps its own handler list.
 * Removing handlers only edits that list, so the child subscription stays in place.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ExternalSliderController : ControlController<ISliderSubController>, ISliderController
{
    private SliderController SliderController;
    private List<EventHandler<SliderValueChangedEventArgs>> HandlerList;

    public ExternalSliderController()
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
            SliderController.gameObject.SetPositionInFixedParent(new Rect(0.0f, 0.0f, value.Width, value.Height));
        }
    }

    public bool WholeNumbers
    {
        get
        {
            return SliderController.WholeNumbers;
        }

        set
        {
            SliderController.WholeNumbers = value;
        }
    }

    public float MaxValue
    {
        get
        {
            return SliderController.MaxValue;;
        }

        set
        {
            SliderController.MaxValue = value;
        }
    }

    public float MinValue
    {
        get
        {
            return SliderController.MinValue; ;
        }

        set
        {
            SliderController.MinValue = value;
        }
    }

    public float Value
    {
        get
        {
            return SliderController.Value;
        }

        set
        {
            SliderController.Value = value;
        }
    }

    public event EventHandler<SliderValueChangedEventArgs> ValueChanged
    {
        add
        {
            if (HandlerList is null)
            {
                HandlerList = new List<EventHandler<SliderValueChangedEventArgs>>();
                // Runs only once, because the list is non-null afterwards, so the child notifies
                // this wrapper through a single subscription.
                SliderController.ValueChanged += SliderController_ValueChanged;
            }

            HandlerList.Add(value);
        }

        remove
        {
            if (HandlerList != null)
            {
                // Removing before any add does nothing. List.Remove drops only the first matching
                // entry, so a handler added twice stays once.
                HandlerList.Remove(value);
            }
        }
    }

    private void Awake()
    {
        name = "Slider Controller Wrapper (Uninitialized)";
        // global:: is needed because the field named SliderController hides the type of the same
        // name.
        SliderController = global::SliderController.Create(gameObject);
    }

    public void InitializeExternalSliderController(GameManager gameManager, ISliderSubController subController, Rect targetRect)
    {
        InitializeControlController(gameManager, subController, targetRect);

        SliderController.gameObject.SetPositionInFixedParent(new Rect(0.0f, 0.0f, targetRect.width, targetRect.height));
        name = "Slider Controller Wrapper (Initialized)";
    }

    /// <summary>
    /// Wraps the child's raw float in event args once and shares them among all handlers.
    /// </summary>
    private void SliderController_ValueChanged(object sender, float value)
    {
        var arg = new SliderValueChangedEventArgs(value);

        // Calls handlers in the order they were added, once per add.
        for (int i = 0; i < HandlerList.Count; i++)
        {
            HandlerList[i]( this, arg );
        }
    }
}
