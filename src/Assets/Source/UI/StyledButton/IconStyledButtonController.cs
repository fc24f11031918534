/*
 * Shows an image inside a styled button. The icon image is put on the base class's Content object
 * and inset from every edge. Margin reads and sets that inset as a fraction of the button's size.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class IconStyledButtonController : StyledButtonControllerBase
{
	public Image Icon { get; private set; }

	/// <summary>
	/// Clamped to 0 to 1 and applied as the same anchor inset on every side. For example, 0.2
	/// places the icon from 0.2 to 0.8 on each axis. The getter reads the left anchor only.
	/// </summary>
	public float Margin
	{
		get { return Icon.gameObject.GetComponent<RectTransform>().anchorMin.x; }
		set
		{
			value = System.Math.Max(0, System.Math.Min(1, value));
			UIFactory.SetCustomStretch(Icon.gameObject, value, value, 1 - value, 1 - value);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Icon = Content.AddComponent<Image>();
		UIFactory.SetCustomStretch(Icon.gameObject, 0.1f, 0.1f, 0.9f, 0.9f);
	}
}
