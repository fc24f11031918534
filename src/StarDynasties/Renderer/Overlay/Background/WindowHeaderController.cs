/*
 * Draws and lays out a window's title strip: a masked floral backdrop, a highlight top bar, a
 * title tab whose width follows the title text, and close, back and forward icon buttons at the
 * right. Awake creates all the parts. InitializeWindowHeaderController styles the text and decides
 * which buttons may appear, and only after it do Set calls position anything. Button clicks and
 * Unity drag callbacks are re-raised as events that WindowController forwards.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Views.Messages;
using TMPro;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;

class WindowHeaderController : ExtendedBehaviour,
	IBeginDragHandler, IDragHandler, IEndDragHandler
{
	// --- Constants -------------------------------------------------------------------------------

	public const float HeaderHeight = 31;
	public const float TopbarHeight = 3;
	/// <summary>
	/// Full height of the header strip. The 31-unit tab sits 6 units up from its bottom edge, and
	/// the 3-unit top bar lies against its top.
	/// </summary>
	public const float DrawnHeaderHeight = 37;
	const float TabHeight = 31;

	// --- Static Methods --------------------------------------------------------------------------

	// --- Events ----------------------------------------------------------------------------------

	public event Action Closed;
	public event Action BackClicked;
	public event Action ForwardClicked;

	public event Action<PointerEventData> DragBegun;
	public event Action<PointerEventData> Dragged;
	public event Action<PointerEventData> DragEnded;

	// --- Properties ------------------------------------------------------------------------------

	public bool HasCloseButton {
		// Reads the button's own active flag, so it stays true even while an inactive parent hides
		// the button.
		get => CloseButton.gameObject.activeSelf;
		set => CloseButton.gameObject.SetActive (value);
	}

	// --- Variables -------------------------------------------------------------------------------

	bool IsInitialized;

	Mask Mask;
	RawImage Floral;
	Image TitleTab, Topbar;
	TextRenderer TitleText;
	Image TextCover;

	IconStyledButtonController CloseButton;

	/// <summary>
	/// Permission from initialization: back and forward appear only while this is true and Set also
	/// asks for them.
	/// </summary>
	bool IsShowingNavigationButtons;
	IconStyledButtonController BackButton;
	IconStyledButtonController ForwardButton;

	// --- Methods ---------------------------------------------------------------------------------

	void Awake ()
	{
		name = "Window Header";

		Mask = UIFactory.CreateWithComponent<Mask> (gameObject);
		UIFactory.SetCustomStretch (Mask.gameObject, 0, 0, 1, 1);
		// The mask draws its own back sprite and clips the floral child to that sprite's shape.
		Mask.showMaskGraphic = true;
		Mask.gameObject.AddComponent<Image> ().SetConcise (ColorManager.Background,
			sprite: MainManager.ResourceManager.GetImage ("window_floral_header_back"));

		Floral = UIFactory.CreateWithComponent<RawImage> ("Floral Pattern", Mask.gameObject);
		UIFactory.SetCustomStretch (Floral.gameObject, 0, 0, 1, 1);
		Floral.color = ColorManager.Highlight.SetAlpha (0.25F);
		Floral.texture = MainManager.ResourceManager.GetTexture ("window_floral_pattern");

		TitleTab = UIFactory.CreateWithComponent<Image> ("Tab", gameObject).
			SetConcise (ColorManager.Highlight, MainManager.ResourceManager.GetImage ("window_header_tab"),
				type: Image.Type.Sliced);

		Topbar = UIFactory.CreateWithComponent<Image> ("Top Bar", gameObject).SetConcise (ColorManager.Highlight);

		TitleText = TextRenderer.CreateWithinContainer (gameObject);

		TextCover = UIFactory.CreateWithComponent<Image> (gameObject);
		// Fully transparent, so it changes nothing visually; Set sizes it to match the title area.
		TextCover.color = new Color (0, 0, 0, 0);

		CloseButton = UIFactory.CreateWithComponent<IconStyledButtonController> (gameObject);
		CloseButton.Icon.SetConcise (
			ColorManager.Highlight,
			MainManager.ResourceManager.GetImage ("window_close_button")
		);
		CloseButton.Margin = 0;
		CloseButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
		CloseButton.Clicked += CloseButton_Clicked;

		BackButton = UIFactory.CreateWithComponent<IconStyledButtonController> (gameObject);
		BackButton.Icon.SetConcise (
			ColorManager.Highlight,
			MainManager.ResourceManager.GetImage ("window_back_button")
		);
		BackButton.Margin = 0;
		BackButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
		BackButton.Clicked += BackButton_Clicked;

		ForwardButton = UIFactory.CreateWithComponent<IconStyledButtonController> (gameObject);
		ForwardButton.Icon.SetConcise (
			ColorManager.Highlight,
			MainManager.ResourceManager.GetImage ("window_forward_button")
		);
		ForwardButton.Margin = 0;
		ForwardButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
		ForwardButton.Clicked += ForwardButton_Clicked;
	}

	public void InitializeWindowHeaderController (GameManager gameManager,
		bool hasCloseButton = true, bool hasNavigationButtons = false)
	{
		TitleText.InitializeTextRenderer (gameManager, Telmetra.StarDynasties.Engine.UI.TextType.WindowHeader,
			TextAlignmentOptions.Left, textColor: ColorManager.TitleText);
		TitleText.margin = new Vector4 (10, 0, 24, 0);

		// A true value does not force the button active, so an earlier HasCloseButton = false
		// survives re-initialization.
		if (!hasCloseButton) {
			CloseButton.gameObject.SetActive (false);
		}

		IsShowingNavigationButtons = hasNavigationButtons;
		BackButton.gameObject.SetActive (hasNavigationButtons);
		ForwardButton.gameObject.SetActive (hasNavigationButtons);

		IsInitialized = true;
	}

	void OnDestroy ()
	{
		// Only Closed is dropped on destroy; the other events keep their subscribers.
		Closed = null;
	}

	// --- Properties / Public Methods -------------------------------------------------------------

	public void Set (Vector2 windowSize, string title)
	{
		// Uses the buttons' current active states as the requests, so buttons hidden by an earlier
		// Set stay hidden on resize-driven redraws.
		Set (windowSize, title, BackButton.gameObject.activeSelf, ForwardButton.gameObject.activeSelf);
	}

	public void Set (Vector2 windowSize, string title, bool hasBackButton, bool hasForwardButton)
	{
		if (!IsInitialized) {
			return;
		}

		// 400 is width of window, should calculate but IDC, also it's a plane atm
		Floral.uvRect = new Rect (windowSize.x / -400, 0, windowSize.x / 400, 1);

		// Stretches the header into a strip at the top of the window: for 400 by 300 it spans y =
		// 263 to 300, and the top bar sits at y = 34 inside it.
		UIFactory.SetCustomStretch (gameObject, new Rect (0, 0, windowSize.x, windowSize.y),
			new Rect (0, windowSize.y - DrawnHeaderHeight, windowSize.x, DrawnHeaderHeight));
		UIFactory.SetCustomStretch (Topbar.gameObject, new Rect (0, 0, windowSize.x, DrawnHeaderHeight),
			new Rect (0, DrawnHeaderHeight - TopbarHeight, windowSize.x, TopbarHeight));

		// Default half-width tab and text area (200 for a 400-wide window), overwritten below when
		// the title is long.
		UIFactory.SetPositionInFixedParent (TitleTab.gameObject, new Rect (0, DrawnHeaderHeight - TabHeight,
			windowSize.x * 0.5F, TabHeight));
		UIFactory.SetPositionInFixedParent (TitleText.ContainerObject, new Rect (0, DrawnHeaderHeight - TabHeight,
			windowSize.x * 0.5F, TabHeight)); // <-- Specified slightly bigger than it needs to be (TextSize * 6 * 2 at 0.5F)
		UIFactory.SetPositionInFixedParent (TextCover.gameObject, new Rect (0, DrawnHeaderHeight - TabHeight, windowSize.x * 0.5F,
			TabHeight)); // <-- Should be at least as big as container

		// Buttons are 13 units square and vertically centred at y = 12. Close starts at width -
		// 23, forward at width - 44 and back at width - 65, so their right edges sit 10, 31 and 52
		// units from the window's right edge.
		UIFactory.SetPositionInFixedParent (CloseButton.gameObject, new Rect (windowSize.x - 23, (DrawnHeaderHeight - 13) / 2, 13, 13));

		ForwardButton.gameObject.SetActive (IsShowingNavigationButtons && hasForwardButton);
		UIFactory.SetPositionInFixedParent (ForwardButton.gameObject, new Rect (windowSize.x - 44, (DrawnHeaderHeight - 13) / 2, 13, 13));

		BackButton.gameObject.SetActive (IsShowingNavigationButtons && hasBackButton);
		UIFactory.SetPositionInFixedParent (BackButton.gameObject, new Rect (windowSize.x - 65, (DrawnHeaderHeight - 13) / 2, 13, 13));

		// Auto-sizing is turned off first, so the preferred width is measured at full font size
		// and a previous long title's shrinking does not carry over.
		TitleText.DisableAutoSizing ();
		var textPrefValues = TitleText.GetPreferredValues (title, windowSize.x, DrawnHeaderHeight);

		// Three width bands, shown for a 400-wide window. A title under 200 keeps the 200 tab, and
		// one from 200 up to 300 gets a tab exactly its width. One over 300 is capped at 300 and
		// may shrink down to font size 12. A title measuring exactly 300 matches no branch and
		// keeps the half-width layout set above.
		if (textPrefValues.x < windowSize.x * 0.5F) {
			UIFactory.SetPositionInFixedParent (TitleTab.gameObject, new Rect (0, DrawnHeaderHeight - 31,
				windowSize.x * 0.5F, 31));
			UIFactory.SetPositionInFixedParent (TitleText.ContainerObject, new Rect (0, DrawnHeaderHeight - 31,
				windowSize.x * 0.5F, 31));
		} else if (textPrefValues.x < windowSize.x * 0.75F) {
			UIFactory.SetPositionInFixedParent (TitleTab.gameObject, new Rect (0, DrawnHeaderHeight - 31,
				textPrefValues.x, 31));
			UIFactory.SetPositionInFixedParent (TitleText.ContainerObject, new Rect (0, DrawnHeaderHeight - 31,
				textPrefValues.x, 31));
		} else if (textPrefValues.x > windowSize.x * 0.75F) {
			UIFactory.SetPositionInFixedParent (TitleTab.gameObject, new Rect (0, DrawnHeaderHeight - 31,
				windowSize.x * 0.75F, 31));
			UIFactory.SetPositionInFixedParent (TitleText.ContainerObject, new Rect (0, DrawnHeaderHeight - 31,
				windowSize.x * 0.75F, 31));
			TitleText.fontSizeMin = 12;
			TitleText.enableAutoSizing = true;
		}

		TitleText.SetText (title);
	}

	private void CloseButton_Clicked (object sender, PointerEventData eventData)
	{
		Closed?.Invoke ();
	}

	private void BackButton_Clicked (object sender, PointerEventData eventData)
	{
		// WindowController subscribes to this in its Awake and re-raises it as its own
		// BackClicked.
		if (BackButton != null) {
			BackClicked.Invoke ();
		}
	}

	private void ForwardButton_Clicked (object sender, PointerEventData eventData)
	{
		// WindowController subscribes to this in its Awake and re-raises it as its own
		// ForwardClicked.
		if (ForwardButton != null) {
			ForwardClicked.Invoke ();
		}
	}

	// --- Drag Calls -----------------------

	public void OnBeginDrag (PointerEventData eventData)
	{
		// Unity's EventSystem calls these three drag handlers for drags that start on the header's
		// raycast targets. Each one passes the PointerEventData on unchanged.
		DragBegun?.Invoke (eventData);
	}

	public void OnDrag (PointerEventData eventData)
	{
		Dragged?.Invoke (eventData);
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		DragEnded?.Invoke (eventData);
	}

}
