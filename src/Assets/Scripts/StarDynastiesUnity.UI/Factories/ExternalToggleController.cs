/*
 * Wraps an inner toggle controller, created in Awake on the same game object, so it can be used as
 * a control under a sub-controller. Checked state and text pass straight through to the inner
 * toggle. Setting the rect or initializing resizes the inner toggle to fill the wrapper. Value
 * changes are relayed to this wrapper's own subscribers.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ExternalToggleController : ControlController<IToggleSubController>, IToggleController
{
	#region Public Properties

	public override UIRect Rect
	{
		get => base.Rect;
		set
		{
			base.Rect = value;
			// The inner toggle sits at the origin with the wrapper's size, so a 120x30 rect gives
			// Rect(0, 0, 120, 30).
			UIFactory.SetPositionInFixedParent(ToggleController.gameObject, new Rect(0, 0, value.Width, value.Height));
		}
	}

	#endregion Public Properties

	#region Private Fields

	private ToggleController ToggleController;
	private List<EventHandler<ToggleValueChangedEventArgs>> HandlerList;

	#endregion Private Fields

	#region Public Events

	public event EventHandler<ToggleValueChangedEventArgs> ValueChanged
	{
		add
		{
			if (HandlerList == null)
			{
				HandlerList = new List<EventHandler<ToggleValueChangedEventArgs>>();
				// Subscribes to the inner event only when the first handler is added, so the relay
				// is hooked once; removing handlers leaves it hooked.
				ToggleController.ValueChanged += ToggleController_ValueChanged;
			}
			HandlerList.Add(value);

		}

		remove
		{
			if (HandlerList != null)
				HandlerList.Remove(value);
		}
	}



	public bool IsChecked { get => ToggleController.IsChecked; set => ToggleController.IsChecked = value; }

	#endregion Public Events

	#region Private Methods

	private void Awake()
	{
		name = "Toggle Controller Wrapper (Uninitialized)";
		ToggleController = ToggleController.Create(gameObject);
	}

	public void InitializeExternalToggleController(GameManager gameManager, IToggleSubController subController,
		Rect targetRect)
	{
		InitializeControlController(gameManager, subController, targetRect);
		if(Settings.UIType == Settings.UITypeSetting.Prototype)
			ToggleController.Restyle();
		UIFactory.SetPositionInFixedParent(ToggleController.gameObject, new Rect(0, 0, targetRect.width, targetRect.height));
		name = "Toggle Controller Wrapper (Initialized)";
	}

	public void SetText(LazyText text) => ToggleController.SetText(text);

	#endregion Private Methods

	#region Event Handlers

	private void ToggleController_ValueChanged(object sender, bool isOn)
	{
		// All handlers share one args object, and the sender is the wrapper rather than the inner
		// toggle.
		var args = new ToggleValueChangedEventArgs(isOn);
		foreach(var handler in HandlerList)
			handler(this, args);
	}

	#endregion Event Handlers
}
