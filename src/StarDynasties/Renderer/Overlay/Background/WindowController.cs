/*
 * Assembles a complete window from three stacked children: a WindowBackgroundController backdrop,
 * an empty Content root for caller layouts, and a front layer. The front layer holds the header, a
 * thin replacement top bar and a bottom bar, so the bars draw over the content.
 * InitializeWindowController configures the backdrop and picks which header form is visible. Each
 * resize recomputes the bar rects and redraws the header with the stored title. Header clicks and
 * drags are re-raised as this controller's own events.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Messages;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine.Events;

class WindowController : ExtendedBehaviour
{
	// --- Constants -------------------------------------------------------------------------------

	public static readonly float HeaderHeight = 31;

	// --- Static Methods --------------------------------------------------------------------------

	// --- Events ----------------------------------------------------------------------------------

	public event Action Closed;

	public event Action BackClicked;
	public event Action ForwardClicked;

	public event Action<PointerEventData> DragBegun;
	public event Action<PointerEventData> Dragged;
	public event Action<PointerEventData> DragEnded;

	// --- Properties ------------------------------------------------------------------------------

	public GameObject Content { get; private set; }

	public bool IsDarkBackground {
		get => Background.IsDark;
		set => Background.IsDark = value;
	}

	public bool IsFloralLargeSigilAlignedRight {
		get => Background.IsFloralLargeSigilAlignedRight;
		set => Background.IsFloralLargeSigilAlignedRight = value;
	}

	public bool HasCloseButton {
		get => Header.HasCloseButton;
		set => Header.HasCloseButton = value;
	}

	/// <summary>
	/// Fades the background and the front layer together. Content has no CanvasGroup here, so this
	/// does not fade it, and the getter reads only the background group.
	/// </summary>
	public float Alpha {
		get => BackgroundCanvasGroup.alpha;
		set {
			BackgroundCanvasGroup.alpha = value;
			FrontLayerCanvasGroup.alpha = value;
		}
	}

	// --- Variables -------------------------------------------------------------------------------

	WindowBackgroundController Background;
	CanvasGroup BackgroundCanvasGroup;

	WindowHeaderController Header;
	Image BottomBar, HeaderReplacementTopbar;

	CanvasGroup FrontLayerCanvasGroup;

	/// <summary>
	/// Pixel-adjusted size from the last layout pass. It is zero until
	/// OnRectTransformDimensionsChange first runs, and every header layout receives it.
	/// </summary>
	Vector2 WindowSize;
	/// <summary>
	/// Kept so a resize can redraw the header with the current title.
	/// </summary>
	string Title;

	// --- Methods ---------------------------------------------------------------------------------

	void Awake ()
	{
		name = "Window";

		// Sigil, background, scanline, gradient, dropshadow
		Background = UIFactory.CreateWithComponent<WindowBackgroundController> (gameObject);
		BackgroundCanvasGroup = Background.gameObject.AddComponent<CanvasGroup> ();

		// Content root - Children must have ani layout groups (Vertical, Horizontal, Grid) to be positioned!
		Content = UIFactory.CreateEmpty ("Content", gameObject);
		UIFactory.SetCustomStretch (Content, 0, 0, 1, 1);

		// Topbar and bottombar
		var frontLayer = UIFactory.CreateEmpty (gameObject);
		UIFactory.SetCustomStretch (frontLayer, 0, 0, 1, 1);
		FrontLayerCanvasGroup = frontLayer.AddComponent<CanvasGroup> ();

		Header = UIFactory.CreateWithComponent<WindowHeaderController> (frontLayer);
		Header.Closed += Header_Closed;
		Header.BackClicked += Header_BackClicked;
		Header.ForwardClicked += Header_ForwardClicked;
		// Drag events are re-raised with the same PointerEventData; nothing in this class moves
		// the window.
		Header.DragBegun += e => DragBegun?.Invoke (e);
		Header.Dragged += e => Dragged?.Invoke (e);
		Header.DragEnded += e => DragEnded?.Invoke (e);

		HeaderReplacementTopbar = UIFactory.CreateWithComponent<Image> ("Replacement Topbar", frontLayer).
			SetConcise (ColorManager.Highlight);

		BottomBar = UIFactory.CreateWithComponent<Image> ("Bottom Bar", frontLayer);
		BottomBar.SetConcise (ColorManager.WindowGoldEdge, MainManager.ResourceManager.GetImage ("window_bottombar"),
			type: Image.Type.Tiled);
	}

	/// <summary>
	/// Only the Window header type initializes the header controller. With Simple or None the
	/// header stays uninitialized, so WindowHeaderController.Set returns early for every later
	/// title or resize. Simple shows the 3-pixel highlight strip in place of the full header.
	/// </summary>
	public void InitializeWindowController (GameManager gameManager,
		WindowBackgroundController.ShadowType shadowType = WindowBackgroundController.ShadowType.Normal,
		WindowBackgroundController.SigilType sigilType = WindowBackgroundController.SigilType.Normal,
		bool hasCloseButton = true,
		HeaderType headerType = HeaderType.Window,
		bool hasBottomBar = true,
		bool hasNavigationButtons = false)
	{
		Background.InitializeWindowBackgroundController (shadowType, sigilType);

		if (headerType == HeaderType.Window) {
			HeaderReplacementTopbar.gameObject.SetActive (false);
			Header.gameObject.SetActive (true);
			Header.InitializeWindowHeaderController (gameManager, hasCloseButton, hasNavigationButtons);
		} else if (headerType == HeaderType.Simple) {
			HeaderReplacementTopbar.gameObject.SetActive (true);
			Header.gameObject.SetActive (false);
		} else if (headerType == HeaderType.None) {
			HeaderReplacementTopbar.gameObject.SetActive (false);
			Header.gameObject.SetActive (false);
		}

		if (hasBottomBar) {
			BottomBar.gameObject.SetActive (true);
		} else {
			BottomBar.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Runs the layout pass on enabling too, so the bars and header are positioned without waiting
	/// for a size change.
	/// </summary>
	void OnEnable ()
	{
		OnRectTransformDimensionsChange ();
	}

	void OnRectTransformDimensionsChange ()
	{
		// For a 400 by 300 window, the replacement top bar becomes a 400 by 3 strip at y = 297 and
		// the bottom bar a 400 by 4 strip at y = 0.
		var rtAdjustedRect = RectTransformUtility.PixelAdjustRect (gameObject.GetComponent<RectTransform> (),
			gameObject.GetComponentInParent<Canvas> ());
		WindowSize = rtAdjustedRect.size;
		UIFactory.SetPositionInFixedParent (HeaderReplacementTopbar.gameObject, new Rect (0, WindowSize.y - 3, WindowSize.x, 3));
		UIFactory.SetPositionInFixedParent (BottomBar.gameObject, new Rect (0, 0, WindowSize.x, 4));

		// Re-applies the stored title so the header is laid out for the new size; Title stays null
		// until the first Set call.
		Set (Title);
	}

	void OnDestroy ()
	{
		// Only Closed is cleared here; BackClicked, ForwardClicked and the drag events keep their
		// subscribers.
		Closed = null;
	}

	void Header_Closed ()
	{
		// Only re-raises the header's close; this class neither hides nor destroys the window.
		Closed?.Invoke ();
	}

	void Header_BackClicked ()
	{
		BackClicked?.Invoke ();
	}

	void Header_ForwardClicked ()
	{
		ForwardClicked?.Invoke ();
	}

	// --- Properties / Public Methods -------------------------------------------------------------

	public void Set (string title)
	{
		// Goes through the header overload that keeps the back and forward buttons' current
		// visibility.
		Title = title;
		Header.Set (WindowSize, Title);
	}

	public void Set (string title, bool showBackButton, bool showForwardButton)
	{
		// Resizes later redraw through the one-argument overload, which keeps whatever button
		// visibility this call left.
		Title = title;
		Header.Set (WindowSize, Title, showBackButton, showForwardButton);
	}

	public void SetSigilType (WindowBackgroundController.SigilType sigilType)
	{
		Background.SetSigilType (sigilType);
	}

	// --- Types -----------------------------------------------------------------------------------

	public enum HeaderType
	{
		Window,
		Simple,
		None
	}
}
