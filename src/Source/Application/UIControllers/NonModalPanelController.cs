/*
 * Builds a draggable, bordered window with a title, a content area and an OK button. Unlike the
 * modal version, it has no screen-covering overlay. Awake creates the children, takes the body
 * from the virtual GetContents, and then calls Resize to lay everything out around the body's
 * size. SetSize lets subclasses change the inner size later, and InitializeNonModalPanelController
 * fills in the title. Clicking OK raises Closed once and destroys the window.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;

/// <summary> Manages a UI window with a standard border and title bar. </summary>
internal class NonModalPanelController : PooledBehaviour {

	/// <summary>
	/// Margin around the content and size of the OK button, in pixels. Both feed Resize.
	/// </summary>
	private static readonly Vector2 Spacing = new Vector2(8, 8);
	private static readonly Vector2 ButtonSize = new Vector2(100, 24);

	public delegate void ClosedEventHandler(object sender);

	protected GameManager GameManager { get; private set; }

	public event ClosedEventHandler Closed;

    private GameObject Contents;
    private GameObject VisiblePanel;

    private TextRenderer TitleText;

    /// <summary>
    /// Offset from the root position to the pointer at drag start, kept so the window does not jump
    /// to the pointer.
    /// </summary>
    private Vector3 DragOffset;

    private ButtonController CloseButton;

	void Awake () {

		// For debugging only, replaced when object initialized
		name = "Non Modal Panel (Uninitialized)";

		// Rect Transform contains the modal region
		if ( gameObject.GetComponent<RectTransform> () == null) {
			gameObject.AddComponent<RectTransform> ();
		}
		UIFactory.SetCustomStretch (gameObject, 0, 0, 1, 1 );

		// Handler for dragging the panel around by its title bar
		BeginDragHandler bdh = gameObject.AddComponent<BeginDragHandler> ();
		bdh.BeginDrag += PanelBeginDrag;

		DragHandler dh = gameObject.AddComponent<DragHandler> ();
		dh.Dragged += PanelDragged;

		// Main body of the visible panel containing title & content
		VisiblePanel = UIFactory.CreateEmpty ("Visible Panel", gameObject);
		UIFactory.AddTooltipBackground (VisiblePanel);
		UIFactory.AddBorder (VisiblePanel);

        // Content
        Contents = GetContents();
        Contents.SetParent(VisiblePanel);

        // Title
        TitleText = TextRenderer.CreateWithinContainer(VisiblePanel);

		// Close Button
		CloseButton = UIFactory.CreateWithComponent<ButtonController>(VisiblePanel);
        CloseButton.SetText("OK");
		CloseButton.Clicked += CloseButton_Clicked;

        // Must come after the title and button are created, because Resize positions both of them.
        Resize();
	}

    /// <summary>
    /// Call after Awake. Sets the bold, centred title and renames the object to the title text.
    /// </summary>
    public void InitializeNonModalPanelController(GameManager gameManager, LazyText title) {

        this.GameManager = gameManager;

        TitleText.InitializeTextRenderer(gameManager, TextType.Bold, TextAlignmentOptions.Center, title, TextLinkMode.Active);

        name = title.ToString();
    }

    protected virtual void Start() {

		UIFactory.SetAtMidpoint (VisiblePanel, 0, 0);
    }

    /// <summary>
    /// Subclasses override this to supply the body. It is called once from Awake, before
    /// InitializeNonModalPanelController.
    /// </summary>
    protected virtual GameObject GetContents() {

        GameObject contents = UIFactory.CreateEmpty(null);
        UIFactory.SetSize(contents, 240, 0);
        return contents;
    }

    /// <summary>
    /// Sizes the content area and then calls Resize, so that the frame, title and button follow the
    /// new size.
    /// </summary>
    protected void SetSize(Vector2 innerSize) {

        UIFactory.SetSizeNew(Contents, innerSize.x, innerSize.y);
        Resize();
    }

    private void Resize() {

        RectTransform rtContent = Contents.GetComponent<RectTransform>();
        // The panel is the content plus margins, title and button. For example, 940x520 content
        // gives 956 by _TitleHeight + 520 + 24 + 16.
        UIFactory.SetSize(VisiblePanel, rtContent.rect.width + Spacing.x * 2, UIFactory._TitleHeight + rtContent.rect.height + ButtonSize.y + Spacing.y * 2);

        // Resizing also centres the window again, so any position set by dragging is lost.
        UIFactory.SetAtMidpoint(VisiblePanel, 0, 0);

        Rect visiblePanelInnerRect = new Rect(0, 0,
            rtContent.rect.width + Spacing.x * 2, UIFactory._TitleHeight + rtContent.rect.height + ButtonSize.y + Spacing.y * 2);
        // Stacks the button at y 8, the content at y 32, and the title above the content at 32
        // plus the content height.
        Rect stretchInnerRect = new Rect(
            Spacing.x, Spacing.y + ButtonSize.y,
            rtContent.rect.width, rtContent.rect.height);

        UIFactory.SetCustomStretch(Contents, visiblePanelInnerRect, stretchInnerRect);

        UIFactory.SetCustomStretch(TitleText.ContainerObject, visiblePanelInnerRect, new Rect(Spacing.x, Spacing.y + ButtonSize.y + stretchInnerRect.height, rtContent.rect.width, UIFactory._TitleHeight));

        UIFactory.SetCustomStretch(CloseButton.gameObject, visiblePanelInnerRect, new Rect(visiblePanelInnerRect.width * 0.5f - ButtonSize.x * 0.5f, Spacing.y, ButtonSize.x, ButtonSize.y));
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
		// Moves the root object so the pointer keeps the offset it had when the drag began.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle( eventData.pointerDrag.transform as RectTransform, eventData.position, eventData.pressEventCamera, out globalMousePos)) {
			trans.position = globalMousePos - DragOffset;
		}
	}

	void CloseButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData) {
		Close();
	}

	/// <summary>
	/// Listeners are notified once and then cleared before the object is destroyed. This is reached
	/// only through the OK button.
	/// </summary>
	void Close() {

		if (Closed != null) {
            Closed(this);
			Closed = null;
		}

		GameObject.Destroy( gameObject );
	}
}
