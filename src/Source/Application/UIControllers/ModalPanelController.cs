/*
 * Builds a modal dialog. A translucent full-screen layer catches clicks outside the dialog, and a
 * bordered panel stacks a centred title, a content area and an OK button. Awake builds the whole
 * hierarchy, sizing the panel from the content object that the virtual GetContents returns.
 * InitializeModalPanelController must run afterwards to set the title text and the closing
 * behaviour. Dragging the panel moves the whole root object, and Close raises the Closed event
 * once before it destroys the object or hides it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;
using log4net;
using Telmetra.StarDynasties.Engine.Text;

/// <summary> Manages a UI window with a standard border and title bar. </summary>
internal class ModalPanelController : PooledBehaviour {

	static ILog Log = LogManager.GetLogger (typeof(ModalPanelController));

	/// <summary>
	/// Margin around the content and size of the OK button, in pixels. Both are used to work out
	/// the panel size and the child rectangles.
	/// </summary>
	public static readonly Vector2 Spacing = new Vector2(8, 8);
	public static readonly Vector2 ButtonSize = new Vector2(100, 24);

	public delegate void ClosedEventHandler(object sender);

	protected GameManager GameManager { get; private set; }

	public event ClosedEventHandler Closed;

    /// <summary>
    /// Both flags stay false until InitializeModalPanelController sets them.
    /// </summary>
    private bool ClickOutsideCloses;
    private bool DestroyOnClose;

    private GameObject OutsidePanelArea;
    private GameObject VisiblePanel;

    private TextRenderer TitleText;

    /// <summary>
    /// Offset from the root position to the pointer at drag start, kept so the panel does not jump
    /// to the pointer.
    /// </summary>
    private Vector3 DragOffset;

	void Awake () {

		Log.Info ("Creating modal panel (" + GetType ().Name + ")");

		// For debugging only
		name = "Modal Panel (Uninitialized)";

		// Rect Transform contains the modal region
		if ( gameObject.GetComponent<RectTransform> () == null) {
			gameObject.AddComponent<RectTransform> ();
		}
		UIFactory.SetCustomStretch (gameObject, 0, 0, 1, 1);

		// Handler for dragging the panel around by its title bar
		BeginDragHandler bdh = gameObject.AddComponent<BeginDragHandler> ();
		bdh.BeginDrag += PanelBeginDrag;

		DragHandler dh = gameObject.AddComponent<DragHandler> ();
		dh.Dragged += PanelDragged;

		// Full-screen child obj that darkens the screen and catches clicks outside the panel
		OutsidePanelArea = UIFactory.CreateEmpty ( "Outside Panel", gameObject );
		UIFactory.SetPositionInFixedParent ( OutsidePanelArea, new Rect ( -10000, -10000, 20000, 20000 ) );
		OutsidePanelArea.AddComponent<Image> ( ).color = new Color ( 0, 0, 0, 0.25f );

		// Handle click behavior
		PointerClickHandler pch = OutsidePanelArea.AddComponent<PointerClickHandler> ();
		pch.PointerClicked += OutsidePanel_PointerClicked;

		// Main body of the visible panel containing title & content
		VisiblePanel = UIFactory.CreateEmpty ("Visible Panel", gameObject);
		UIFactory.AddTooltipBackground (VisiblePanel);
		UIFactory.AddBorder (VisiblePanel);

		// Content
		GameObject goContent = GetContents ();
		RectTransform rtContent = goContent.GetComponent<RectTransform> ();
		// Panel size is the content size plus margins, title and button. The default 240x0 content
		// gives a width of 256 and a height of _TitleHeight + 0 + 24 + 16.
		UIFactory.SetSize ( VisiblePanel, rtContent.rect.width + Spacing.x * 2, UIFactory._TitleHeight + rtContent.rect.height + ButtonSize.y + Spacing.y * 2 );

		// Position panel
		UIFactory.SetAtMidpoint (VisiblePanel, 0, 0);

		goContent.SetParent (VisiblePanel);

		// The content stretches within VisiblePanel, leaving room
		// for the title string above and the close button below
		Rect visiblePanelInnerRect = new Rect ( 0, 0,
			rtContent.rect.width + Spacing.x * 2, UIFactory._TitleHeight + rtContent.rect.height + ButtonSize.y + Spacing.y * 2 );
		// Rectangles are offsets within the panel. The button sits at y 8, the content at y 8 + 24
		// = 32, and the title at 32 plus the content height.
		Rect stretchInnerRect = new Rect (
			Spacing.x, Spacing.y + ButtonSize.y,
			rtContent.rect.width, rtContent.rect.height );

		UIFactory.SetCustomStretch (goContent, visiblePanelInnerRect, stretchInnerRect );

        // Title
        TitleText = TextRenderer.CreateWithinContainer(VisiblePanel);

        UIFactory.SetCustomStretch(TitleText.ContainerObject, visiblePanelInnerRect, new Rect(Spacing.x, Spacing.y + ButtonSize.y + stretchInnerRect.height, rtContent.rect.width, UIFactory._TitleHeight));

		// Close Button
		ButtonController buttonController = UIFactory.CreateWithComponent<ButtonController>(VisiblePanel);

		UIFactory.SetCustomStretch ( buttonController.gameObject, visiblePanelInnerRect, new Rect (visiblePanelInnerRect.width * 0.5f - ButtonSize.x * 0.5f, Spacing.y, ButtonSize.x, ButtonSize.y) );

        buttonController.SetText("OK");
		buttonController.Clicked += CloseButton_Clicked;
	}

    /// <summary>
    /// Must follow Awake, because TitleText is created there. Sets the title and chooses whether
    /// outside clicks close the panel and whether Close destroys it or only hides it.
    /// </summary>
    public void InitializeModalPanelController(GameManager gameManager, LazyText title, bool clickOutsideCloses = true, bool destroyOnClose = true) {

		Log.Info ("Showing Modal Panel - " + title);

        this.GameManager = gameManager;

        ClickOutsideCloses = clickOutsideCloses;
        DestroyOnClose = destroyOnClose;

        TitleText.InitializeTextRenderer(gameManager, TextType.Bold, TextAlignmentOptions.Center, title, TextLinkMode.Active);
    }

    /// <summary>
    /// Centres the panel again on the first frame, after any later size changes.
    /// </summary>
    protected virtual void Start() {

		UIFactory.SetAtMidpoint (VisiblePanel, 0, 0);
    }

    /// <summary>
    /// Subclasses override this to supply their body. Its size at Awake time fixes the panel's
    /// size, because Awake is the only place that computes it.
    /// </summary>
    protected virtual GameObject GetContents() {

        GameObject contents = UIFactory.CreateEmpty(null);
        UIFactory.SetSize(contents, 240, 0);
        return contents;
    }

	void PanelBeginDrag(object sender, PointerEventData eventData) {

		RectTransform trans = GetComponent<RectTransform>();

		Vector3 globalMousePos;
		// If the pointer cannot be mapped onto the dragged rectangle, the previous offset is kept.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle( eventData.pointerDrag.transform as RectTransform, eventData.position, eventData.pressEventCamera, out globalMousePos)) {
			DragOffset = globalMousePos - (Vector3)trans.position;
		}
	}

	void PanelDragged(object sender, PointerEventData eventData) {

		RectTransform trans = GetComponent<RectTransform>();

		Vector3 globalMousePos;
		// Moves the root, which carries both the overlay and the panel, so that the pointer keeps
		// the offset it had when the drag began.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle( eventData.pointerDrag.transform as RectTransform, eventData.position, eventData.pressEventCamera, out globalMousePos)) {
			trans.position = globalMousePos - DragOffset;
		}
	}

	void OutsidePanel_PointerClicked(object sender, PointerEventData eventData) {

        if( ClickOutsideCloses)
		    Close();
	}

	void CloseButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData) {
		Close();
	}

	/// <summary>
	/// Runs the Closing hook first, then notifies listeners. Closed is cleared after the call, so a
	/// second Close, or a hidden panel closed again, notifies nobody unless handlers are added
	/// again.
	/// </summary>
	public void Close() {

        Closing();

        if (Closed != null) {
            Closed(this);
			Closed = null;
		}

        if(DestroyOnClose)
		    GameObject.Destroy( gameObject );
        else
            gameObject.SetActive(false);
    }

    protected virtual void Closing() { }
}
