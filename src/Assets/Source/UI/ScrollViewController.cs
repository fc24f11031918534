/*
 * Wraps a scroll view prefab in a controller that styles it and gives callers simple methods to
 * set its colours, contents and scroll position. Create loads the "UI/Scroll View" prefab under a
 * parent and adds this component. Awake then caches the viewport, ScrollRect and both scrollbars,
 * and applies the styling. The styling depends on Settings.UIType. Callers should use SetContents
 * to supply the scrolled object, and the position setters only have an effect after that.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ScrollViewController : ExtendedBehaviour
{
	public const float VerticalScrollbarWidth = 20f;

	private Image BorderImage;

	public GameObject Viewport { get; private set; }
	protected ScrollRect ScrollRect { get; private set; }
	protected Scrollbar HorizontalScrollbar { get; private set; }
	protected Scrollbar VerticalScrollbar { get; private set; }

	/// <summary>
	/// Normalized vertical scroll position: 1 is the top of the content and 0 is the bottom.
	/// </summary>
	public float VerticalPosition { get { return ScrollRect.verticalNormalizedPosition; } }

	public static ScrollViewController Create(GameObject parent)
	{
		var gameObject = Instantiate(Resources.Load<GameObject>("UI/Scroll View"), parent.transform);
		var scrollView = gameObject.AddComponent<ScrollViewController>();
		return scrollView;
	}

	protected virtual void Awake()
	{
		// The viewport is looked up by name anywhere below this object, so the prefab's child must
		// be named "Viewport".
		Viewport = transform.FindChildInHierarchy("Viewport").gameObject;
		ScrollRect = gameObject.GetComponent<ScrollRect>();
		ScrollRect.scrollSensitivity = 32;
		// Clamped movement stops the content at its edges, with no elastic overscroll.
		ScrollRect.movementType = ScrollRect.MovementType.Clamped;

		gameObject.GetComponent<Image>().sprite = null;
		
		var scrollRect = gameObject.GetComponent<ScrollRect>();
		// Each scrollbar's own Image is its track, drawn opaque black. Its targetGraphic is the
		// handle, drawn white with the same sprite, so the colour block set below tints the
		// handle.
		scrollRect.horizontalScrollbar.gameObject.GetComponent<Image>().sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
		scrollRect.horizontalScrollbar.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 1);
		(scrollRect.horizontalScrollbar.targetGraphic as Image).sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
		(scrollRect.horizontalScrollbar.targetGraphic as Image).color = new Color(1, 1, 1, 1);
		scrollRect.verticalScrollbar.gameObject.GetComponent<Image>().sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
		scrollRect.verticalScrollbar.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 1);
		(scrollRect.verticalScrollbar.targetGraphic as Image).sprite = MainManager.ResourceManager.GetImage("scrollbar_background");
		(scrollRect.verticalScrollbar.targetGraphic as Image).color = new Color(1, 1, 1, 1);

		ScrollRect.viewport.gameObject.GetComponent<Image>().sprite = null;

		// The scrollbars are found by their child object names, so renaming them in the prefab
		// breaks every later call that uses them.
		VerticalScrollbar = this.GetComponentInTree<Scrollbar>("Scrollbar Vertical");
		HorizontalScrollbar = this.GetComponentInTree<Scrollbar>("Scrollbar Horizontal");
		// A freshly constructed ColorBlock has every field at zero, including colorMultiplier and
		// fadeDuration. That is why colorMultiplier is set to 1 further down; without it the tints
		// would multiply to transparent black. fadeDuration stays 0, so state changes happen
		// instantly.
		var backgroundTransitionColors = new ColorBlock();
		if (Settings.UIType == Settings.UITypeSetting.Prototype)
		{
			backgroundTransitionColors.normalColor = ColorManager.HighlightSecondary;
			backgroundTransitionColors.highlightedColor = ColorManager.HighlightSecondary;
			backgroundTransitionColors.pressedColor = ColorManager.HighlightSecondary.Darken(0.5f);
			backgroundTransitionColors.disabledColor = ColorManager.Disabled;

			VerticalScrollbar.GetComponent<Image>().color = new Color(0, 0, 0, 1);
			HorizontalScrollbar.GetComponent<Image>().color = new Color(0, 0, 0, 1);
		}
		else
		{
			backgroundTransitionColors.normalColor = UIFactory._ButtonColorNormal;
			backgroundTransitionColors.highlightedColor = UIFactory._ButtonColorHighlighted;
			backgroundTransitionColors.pressedColor = UIFactory._ButtonColorPressed;
			backgroundTransitionColors.disabledColor = UIFactory._ButtonColorDisabled;

			// In the non-prototype style, each track is the button's normal colour at 20% alpha.
			VerticalScrollbar.GetComponent<Image>().color = backgroundTransitionColors.normalColor.SetAlpha(0.2f);
			HorizontalScrollbar.GetComponent<Image>().color = backgroundTransitionColors.normalColor.SetAlpha(0.2f);
		}
		backgroundTransitionColors.colorMultiplier = 1;
		VerticalScrollbar.colors = backgroundTransitionColors;
		HorizontalScrollbar.colors = backgroundTransitionColors;

		var BorderObject = UIFactory.AddBorder(gameObject);
		// Making the border the first sibling draws it before, and so behind, the viewport and
		// scrollbars.
		BorderObject.transform.SetAsFirstSibling();
		BorderImage = BorderObject.GetComponent<Image>();
		// The prototype style has an invisible border. SetBorderColor can still change it later.
		if (Settings.UIType == Settings.UITypeSetting.Prototype) { BorderImage.color = new Color(0, 0, 0, 0); }
	}
	
	public void SetBorderColor(Color color)
	{
		BorderImage.color = color;
	}

	/// <summary>
	/// Replaces the handle tint block and the track colour on both scrollbars at once. This
	/// overrides the style that Awake chose.
	/// </summary>
	public void SetScrollBarColors(ColorBlock block, Color scrollBarBackground)
	{
		VerticalScrollbar.colors = block;
		VerticalScrollbar.GetComponent<Image>().color = scrollBarBackground;
		HorizontalScrollbar.colors = block;
		HorizontalScrollbar.GetComponent<Image>().color = scrollBarBackground;
	}

	public void SetBackgroundColor(Color color)
	{
		ScrollRect.gameObject.GetComponent<Image>().color = color;
	}

	/// <summary>
	/// These switch scrolling along an axis on or off in the ScrollRect. Content can still be
	/// taller or wider than the view; it just won't scroll on that axis.
	/// </summary>
	public void ShowHorizontalScrollBar(bool value)
	{
		ScrollRect.horizontal = value;
	}

	public void ShowVerticalScrollBar(bool value)
	{
		ScrollRect.vertical = value;
	}

	/// <summary>
	/// Destroys everything already under the viewport, so only one contents object exists at a
	/// time. The new object is anchored and pivoted at its top-left corner so it grows right and
	/// down from the view's top-left. It then becomes the ScrollRect content and the view is reset
	/// to the top-left.
	/// </summary>
	public void SetContents(GameObject contents)
	{
		Viewport.DestroyAllChildren();

		var rectTransform = contents.GetComponent<RectTransform>();
		rectTransform.anchorMin = new Vector2(0, 1);
		rectTransform.anchorMax = new Vector2(0, 1);
		rectTransform.pivot = new Vector2(0, 1);

		contents.SetParent(Viewport);

		ScrollRect.content = contents.transform as RectTransform;

		ScrollRect.horizontalNormalizedPosition = 0;
		ScrollRect.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// Both values are normalized from 0 to 1. Horizontal 0 is the left edge; vertical 1 is the top
	/// and 0 is the bottom.
	/// </summary>
	public void SetPosition(float horizontal, float vertical)
	{
		ScrollRect.horizontalNormalizedPosition = horizontal;
		ScrollRect.verticalNormalizedPosition = vertical;
	}

	public void SetPositionTopLeft()
	{
		SetPosition(0, 1);
	}

	public void SetPositionBottomLeft()
	{
		SetPosition(0, 0);
	}
}
