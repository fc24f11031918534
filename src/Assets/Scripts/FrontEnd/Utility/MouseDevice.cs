using System;
using UnityEngine;

internal class MouseDevice : MonoBehaviour
{
	private static readonly log4net.ILog Log = 
		log4net.LogManager.GetLogger(typeof(MouseDevice));

	public enum ButtonState
	{
		Released = 0,
		Pressed = 1
	}

	public class MouseEventArgs : EventArgs
	{
		public readonly MouseDevice Mouse;

		/// <summary>
		/// The button properties read the device live, so stored args report current states, not
		/// those at event time.
		/// </summary>
		public MouseEventArgs(MouseDevice mouse)
		{
			Mouse = mouse;
		}

		public ButtonState LeftButton
		{
			get { return Mouse.LeftButton; }
		}
		public ButtonState RightButton
		{
			get { return Mouse.RightButton; }
		}
		public ButtonState MiddleButton
		{
			get { return Mouse.MiddleButton; }
		}
	}

	public class MouseWheelEventArgs : MouseEventArgs
	{
		public readonly float Delta;
		public MouseWheelEventArgs(MouseDevice mouse, float delta)
			: base(mouse)
		{
			Delta = delta;
		}
	}

	public event EventHandler<MouseEventArgs> MouseDown;
	public event EventHandler<MouseEventArgs> MouseUp;
	public event EventHandler<MouseEventArgs> MouseMove;
	public event EventHandler<MouseWheelEventArgs> MouseWheel;

	public bool LogButtonEvents;
	public bool LogMovementEvents;

	public ButtonState LeftButton
	{
		get;
		private set;
	}
	public ButtonState RightButton
	{
		get;
		private set;
	}
	public ButtonState MiddleButton
	{
		get;
		private set;
	}

	public Vector3 PositionLastFrame
	{
		get;
		private set;
	}
	public Vector3 Position
	{
		get;
		private set;
	}

	/// <summary>
	/// Nothing runs while the app is unfocused, so no events fire and button states stay as they
	/// were until OnApplicationFocus resyncs them.
	/// </summary>
	private void Update()
	{
		// If the app has focus...
		if (Application.isFocused)
		{
			// Down is checked before Up for each button, so a press and release in the same frame
			// fire both events and leave the state Released.
			if (Input.GetMouseButtonDown(0))
			{
				// State is set before raising MouseDown because the args carry no button; handlers
				// read the states to tell which one changed.
				LeftButton = ButtonState.Pressed;
				Log.Debug("Left Button Pressed");
				// If any delegates are subscribed to the event...
				if (MouseDown != null)
				{
					MouseDown(this, new MouseEventArgs(this));
				}
			}
			if (Input.GetMouseButtonDown(1))
			{
				RightButton = ButtonState.Pressed;
				Log.Debug("Right Button Pressed");
				// If any delegates are subscribed to the event...
				if (MouseDown != null)
				{
					MouseDown(this, new MouseEventArgs(this));
				}
			}
			if (Input.GetMouseButtonDown(2))
			{
				MiddleButton = ButtonState.Pressed;
				Log.Debug("Middle Button Pressed");
				// If any delegates are subscribed to the event...
				if (MouseDown != null)
				{
					MouseDown(this, new MouseEventArgs(this));
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				LeftButton = ButtonState.Released;
				Log.Debug("Left Button Released");
				// If any delegates are subscribed to the event...
				if (MouseUp != null)
				{
					MouseUp(this, new MouseEventArgs(this));
				}
			}
			if (Input.GetMouseButtonUp(1))
			{
				RightButton = ButtonState.Released;
				Log.Debug("Right Button Released");
				// If any delegates are subscribed to the event...
				if (MouseUp != null)
				{
					MouseUp(this, new MouseEventArgs(this));
				}
			}
			if (Input.GetMouseButtonUp(2))
			{
				MiddleButton = ButtonState.Released;
				Log.Debug("Middle Button Released");
				// If any delegates are subscribed to the event...
				if (MouseUp != null)
				{
					MouseUp(this, new MouseEventArgs(this));
				}
			}

			Position = Input.mousePosition;
			// Clamps the pointer to the screen and drops z, e.g. x = -20 becomes 0 and x = 2000 on
			// a 1920-wide screen becomes 1920.
			Position = new Vector3(Math.Max(0, Math.Min(Input.mousePosition.x, Screen.width)),
				Math.Max(0, Math.Min(Input.mousePosition.y, Screen.height)), 0);

			// If the position isn't the same as last frame...
			if (PositionLastFrame != Position)
			{
				// If any delegates are subscribed to the event...
 				if (MouseMove != null)
				{
					MouseMove(this, new MouseEventArgs(this));
				}
			}
			// Updated only after MouseMove fires, so handlers can compare PositionLastFrame with
			// Position.
			PositionLastFrame = Position;

			// If the mouse is within the game bounds...
			if (
				Input.mousePosition.x >= 0 &&
				Input.mousePosition.x <= Screen.width &&
				Input.mousePosition.y >= 0 &&
				Input.mousePosition.y <= Screen.height
				)
			{
				// Bounds are tested on the raw position, not the clamped one, so wheel movement
				// outside the screen is ignored.
				var scrolly = Input.GetAxis("Mouse ScrollWheel");
				// If the mouse wheel moved...
				if (scrolly != 0)
				{
					Log.Debug("Mouse Wheel moved by " + scrolly);
					// If any delegates are subscribed to the event...
					if (MouseWheel != null)
					{
						MouseWheel(this, new MouseWheelEventArgs(this, scrolly));
					}
				}
			}
		}
	}

	/// <summary>
	/// Called to initialize the mouse button states when the game first starts.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
		// Runs on every focus change, gained or lost, since hasFocus is not checked.
		LeftButton = Input.GetMouseButton(0) ? ButtonState.Pressed : ButtonState.Released;
		RightButton = Input.GetMouseButton(1) ? ButtonState.Pressed : ButtonState.Released;
		MiddleButton = Input.GetMouseButton(2) ? ButtonState.Pressed : ButtonState.Released;
	}
}
