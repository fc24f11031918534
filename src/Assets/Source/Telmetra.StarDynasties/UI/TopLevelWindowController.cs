/*
 * Base behaviour for top-level popup windows. It wraps a WindowController child and adds up to
 * three bottom buttons, and it lays out a content area above the button row. It also moves the
 * window by dragging, clamped to the scaled screen. Awake builds the window and the buttons, with
 * only OK visible, and InitializeTopLevelWindowController must run after it to parent the window
 * and set up the inner WindowController. On enable or resize, the layout method recomputes
 * WindowSize and ContentSize from the fixed margins, a 37-unit header allowance and the button
 * row, then places the buttons. Each button click passes through an overridable veto hook, then
 * goes either to its public event or, with no subscriber, to OnClosed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

internal class TopLevelWindowController : GalaxyUpdateLinkedBehaviour
{
    public TopLevelWindowController()
    {
    }

    /// <summary>
    /// Works out the content area for a given window size, always subtracting a button row. For
    /// example, 400x300 gives 400-10-10 = 380 wide and 300-37-20-10-32 = 201 high.
    /// </summary>
    protected static Vector2 GetContentsSize(Vector2 size)
    {
        return new Vector2(size.x - Margin.x - Margin.z, size.y - 37.0f - Margin.y * 2 - Margin.w - OKButtonSize.y);
    }

    public bool SuppressesOtherTopWindows { get; protected set; }

    /// <summary>
    /// The inner window's full content area. Content is a child of it, inset by the margins and
    /// raised above the button row.
    /// </summary>
    protected GameObject UnMarginedContent { get; private set; }

    protected GameObject Content { get; private set; }

    protected Vector2 WindowSize { get; private set; }

    protected Vector2 ContentSize { get; private set; }

    /// <summary>
    /// Accumulated drag distance from the screen midpoint, in scaled UI units.
    /// InitializeTopLevelWindowController resets it to zero.
    /// </summary>
    protected Vector2 DragOffset { get; private set; }

    protected bool HandleDrag { get; private set; }

    protected bool HasHeaderCloseButton
    {
        get { return Window.HasCloseButton; }
        set
        {
            Window.HasCloseButton = value;
        }
    }

    protected bool IsDarkBackground
    {
        get { return Window.IsDarkBackground; }
        set
        {
            Window.IsDarkBackground = value;
        }
    }

    /// <summary>
    /// The setter resizes the window through SetSize(ContentSize), so the content keeps its size
    /// and the window height changes by the button row. Hiding the last visible button removes
    /// Margin.y + 32 = 42 units.
    /// </summary>
    protected bool HasOKButton
    {
        get { return OKButton.gameObject.activeSelf; }
        set
        {
            OKButton.gameObject.SetActive(value);
            SetSize(ContentSize);
        }
    }

    protected string OKButtonText
    {
        get { return OKButton.Text; }
        set
        {
            OKButton.Text = value;
        }
    }

    protected bool HasCloseButton
    {
        get { return CloseButton.gameObject.activeSelf; }
        set
        {
            CloseButton.gameObject.SetActive(value);
            SetSize(ContentSize);
        }
    }

    protected string CloseButtonText
    {
        get { return CloseButton.Text; }
        set
        {
            CloseButton.Text = value;
        }
    }

    protected bool HasMoreButton
    {
        get { return MoreButton.gameObject.activeSelf; }
        set
        {
            MoreButton.gameObject.SetActive(value);
            SetSize(ContentSize);
        }
    }

    protected string MoreButtonText
    {
        get { return MoreButton.Text; }
        set
        {
            MoreButton.Text = value;
        }
    }
    
    public event Action<object, PointerEventData> OKClicked;
    public event Action<object, PointerEventData> CloseClicked;
    public event Action<object, PointerEventData> MoreClicked;

    /// <summary>
    /// The window is created first because Content and all three buttons are parented to
    /// Window.Content. Close and More start hidden, so a fresh window shows only OK.
    /// </summary>
    protected virtual void Awake()
    {
        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);
        Window.Closed += OnClosed;
        Window.Dragged += OnDragged;

        UnMarginedContent = Window.Content;
        Content = UIFactory.CreateEmpty("Content", Window.Content);

        OKButton = UIFactory.CreateWithComponent<TextStyledButtonController>(Window.Content);
        OKButton.Text = "OK";
        OKButton.Clicked += OKButton_Clicked;

        CloseButton = UIFactory.CreateWithComponent<TextStyledButtonController>(Window.Content);
        CloseButton.Text = "CLOSE";
        CloseButton.Clicked += CloseButton_Clicked;
        CloseButton.gameObject.SetActive(false);

        MoreButton = UIFactory.CreateWithComponent<TextStyledButtonController>(Window.Content);
        MoreButton.Text = "MORE";
        MoreButton.Clicked += MoreButton_Clicked;
        MoreButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Depends on Awake having created Window. Without parentObject, the window goes under
    /// GameManager.TopLevelWindowsCanvas. The header close button and the header type are passed on
    /// to the inner WindowController.
    /// </summary>
    public void InitializeTopLevelWindowController(GameManager gameManager, GameObject parentObject = null, WindowBackgroundController.ShadowType shadowType = WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType sigilType = WindowBackgroundController.SigilType.Normal, bool hasCloseButton = true, WindowController.HeaderType headerType = WindowController.HeaderType.Window, bool hasBottomBar = true, bool hasNavigationButtons = false)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

        DragOffset = Vector2.zero;

        gameObject.SetParent(parentObject == null ? GameManager.TopLevelWindowsCanvas : parentObject);
        Window.InitializeWindowController (GameManager, shadowType, sigilType, hasCloseButton, headerType, hasBottomBar, hasNavigationButtons);
    }

    protected virtual void OnEnable()
    {
        // Moving the window to the end of its sibling list draws it above the other windows on the
        // same canvas. The layout is then recomputed for the current size.
        transform.SetAsLastSibling();
        OnRectTransformDimensionsChange();
    }

    /// <summary>
    /// PixelAdjustRect gives the window's rect in its canvas's space. With buttons, a 400x300
    /// window places content at (10, 52) with size 380x201. Without buttons, content sits at (10,
    /// 10) with height 300-37-10-10 = 243.
    /// </summary>
    protected virtual void OnRectTransformDimensionsChange()
    {
        Rect windowRect = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());
        WindowSize = windowRect.size;

        if (GetNumButtons() > 0)
        {
            ContentSize = new Vector2(WindowSize.x - Margin.x - Margin.z, WindowSize.y - 37.0f - Margin.y * 2 - Margin.w - OKButtonSize.y);
            UIFactory.SetPositionInFixedParent(Content.gameObject, new Rect(Margin.x, Margin.y * 2 + OKButtonSize.y, ContentSize.x, ContentSize.y));
        }
        else
        {
            ContentSize = new Vector2(WindowSize.x - Margin.x - Margin.z, WindowSize.y - 37.0f - Margin.y - Margin.w);
            UIFactory.SetPositionInFixedParent(Content.gameObject, new Rect(Margin.x, Margin.y, ContentSize.x, ContentSize.y));
        }

        UpdateButtonPositions();
    }

    protected virtual void OnClosed()
    {
        GameManager.TopLevelWindowsManager.Hide(this);
    }

    /// <summary>
    /// If OnOKButtonClicked returns false, nothing else happens. If the returned value is true and
    /// OKClicked has subscribers, closing is left to them. Otherwise the window hides itself
    /// through OnClosed.
    /// </summary>
    void OKButton_Clicked(object sender, PointerEventData eventData)
    {
        if (OnOKButtonClicked())
        {
            if (OKClicked != null)
            {
                OKClicked(this, eventData);
            }
            else
            {
                OnClosed();
            }
        }
    }

    /// <summary>
    /// Follows the same veto, event, then close order as the OK button.
    /// </summary>
    void CloseButton_Clicked(object sender, PointerEventData eventData)
    {
        if (OnCloseButtonClicked())
        {
            if (CloseClicked != null)
            {
                CloseClicked(this, eventData);
            }
            else
            {
                OnClosed();
            }
        }
    }

    /// <summary>
    /// Follows the same order again. With no MoreClicked subscriber, the More button closes the
    /// window.
    /// </summary>
    void MoreButton_Clicked(object sender, PointerEventData eventData)
    {
        if (OnMoreButtonClicked())
        {
            if (MoreClicked != null)
            {
                MoreClicked(this, eventData);
            }
            else
            {
                OnClosed();
            }
        }
    }

    /// <summary>
    /// Subclasses override these hooks to validate or act on a click, and return false to stop the
    /// event and the default close.
    /// </summary>
    protected virtual bool OnOKButtonClicked()
    {
        return true;
    }

    protected virtual bool OnCloseButtonClicked()
    {
        return true;
    }

    protected virtual bool OnMoreButtonClicked()
    {
        return true;
    }

    protected virtual void OnDragged(PointerEventData eventData)
    {
        // The pointer delta is in screen pixels, so dividing by ScaleMultiplier converts it to
        // scaled UI units. A 20-pixel drag at multiplier 2 adds 10.
        DragOffset = new Vector2(DragOffset.x + eventData.delta.x / MainManager.UIScaleManager.ScaleMultiplier, DragOffset.y + eventData.delta.y / MainManager.UIScaleManager.ScaleMultiplier);
        SetAtMidpointClamped(DragOffset.x, DragOffset.y);
    }

    public void DisableOKButton()
    {
        OKButton.IsButtonEnabled = false;
    }

    public void EnableOKButton()
    {
        OKButton.IsButtonEnabled = true;
    }

    public void DisableCloseButton()
    {
        CloseButton.IsButtonEnabled = false;
    }

    public void EnableCloseButton()
    {
        CloseButton.IsButtonEnabled = true;
    }

    protected void SetTitle(string title)
    {
        // Also renames the GameObject. For example, the title "Fleet" gives the name "Fleet
        // Window".
        Window.Set(title);
        name = title + " Window";
    }

    /// <summary>
    /// The inverse of the layout arithmetic. Content of 380x201 with buttons gives a 400x300
    /// window, and without buttons it gives 400x258.
    /// </summary>
    protected void SetSize(Vector2 contentSize)
    {
        if (GetNumButtons() > 0)
        {
            UIFactory.SetSize(gameObject, new Vector2(contentSize.x + Margin.x + Margin.z, contentSize.y + 37.0f + Margin.y * 2 + Margin.w + OKButtonSize.y));
        }
        else
        {
            UIFactory.SetSize(gameObject, new Vector2(contentSize.x + Margin.x + Margin.z, contentSize.y + 37.0f + Margin.y + Margin.w));
        }
    }
    
    /// <summary>
    /// The window may leave the screen sideways, but at least ClampingMargin.x of it stays visible.
    /// Vertically, the top edge is kept on screen and ClampingMargin.y is kept visible at the
    /// bottom. On a 1920-wide screen, a 400-wide window allows x from -1150 to 1150.
    /// </summary>
    protected void SetAtMidpointClamped(float x, float y)
    {
        x = Math.Max(x, -MainManager.UIScaleManager.ScaledScreenWidth * 0.5f - WindowSize.x * 0.5f + ClampingMargin.x);
        x = Math.Min(x, MainManager.UIScaleManager.ScaledScreenWidth * 0.5f + WindowSize.x * 0.5f - ClampingMargin.x);
        y = Math.Min(y, MainManager.UIScaleManager.ScaledScreenHeight * 0.5f - WindowSize.y * 0.5f);
        y = Math.Max(y, -MainManager.UIScaleManager.ScaledScreenHeight * 0.5f - WindowSize.y * 0.5f + ClampingMargin.y);
        UIFactory.SetAtMidpoint(gameObject, x, y);
    }

    protected void SetPositionFromTopLeftClamped(float x, float y)
    {
        // x may go as far as -WindowSize.x + 10, which leaves 10 units of the window's right side
        // on screen.
        x = Math.Max(x, -WindowSize.x + ClampingMargin.x);
        x = Math.Min(x, MainManager.UIScaleManager.ScaledScreenWidth - ClampingMargin.x);
        // The top edge may not rise above the top of the screen, and the lower bound keeps a strip
        // in view at the bottom.
        y = Math.Min(y, 0);
        y = Math.Max(y, -MainManager.UIScaleManager.ScaledScreenHeight + ClampingMargin.y);
        UIFactory.SetPositionFromTopLeft(gameObject, x, y, -1f, -1f);
    }

    protected void SetPositionFromTopRightClamped(float x, float y)
    {
        // The horizontal bounds here are the ones the code uses for a top-right anchor, so they
        // are asymmetric compared with the top-left version.
        x = Math.Max(x, -MainManager.UIScaleManager.ScaledScreenWidth + ClampingMargin.x);
        x = Math.Min(x, WindowSize.x - ClampingMargin.x);
        y = Math.Min(y, 0);
        y = Math.Max(y, -MainManager.UIScaleManager.ScaledScreenHeight + ClampingMargin.y);
        UIFactory.SetPositionFromTopRight(gameObject, x, y, -1f, -1f);
    }

    protected void SetPositionFromBottomLeftClamped(float x, float y)
    {
        x = Math.Max(x, -WindowSize.x + ClampingMargin.x);
        x = Math.Min(x, MainManager.UIScaleManager.ScaledScreenWidth - ClampingMargin.x);
        // The upper bound stops the window's top edge from passing the top of the screen. The
        // lower bound lets it sink until only ClampingMargin.y remains visible.
        y = Math.Min(y, MainManager.UIScaleManager.ScaledScreenHeight - WindowSize.y);
        y = Math.Max(y, -WindowSize.y + ClampingMargin.y);
        UIFactory.SetPositionFromBottomLeft(gameObject, x, y);
    }

    protected void SetPositionFromBottomRightClamped(float x, float y)
    {
        // The horizontal limits match those in the top-right version, and the vertical limits
        // match those in the bottom-left version.
        x = Math.Max(x, -MainManager.UIScaleManager.ScaledScreenWidth + ClampingMargin.x);
        x = Math.Min(x, WindowSize.x - ClampingMargin.x);
        y = Math.Min(y, MainManager.UIScaleManager.ScaledScreenHeight - WindowSize.y);
        y = Math.Max(y, -WindowSize.y + ClampingMargin.y);
        UIFactory.SetPositionFromBottomRight(gameObject, x, y);
    }

    void UpdateButtonPositions()
    {
        // Buttons are laid out on a row Margin.y above the bottom. They all use OKButtonSize and
        // are centred on WindowSize.x / 2.
        int numButtons = GetNumButtons();

        if (numButtons == 3)
        {
            // With three buttons, Close is centred, OK sits to its left and More to its right,
            // with a 16-unit gap between neighbours. A 400-wide window puts them at x = 40, 152
            // and 264.
            UIFactory.SetPositionInFixedParent(OKButton.gameObject, new Rect(WindowSize.x / 2 - OKButtonSize.x * 1.5f - ButtonSpacing, Margin.y, OKButtonSize.x, OKButtonSize.y));
            UIFactory.SetPositionInFixedParent(CloseButton.gameObject, new Rect(WindowSize.x / 2 - OKButtonSize.x * 0.5f, Margin.y, OKButtonSize.x, OKButtonSize.y));
            UIFactory.SetPositionInFixedParent(MoreButton.gameObject, new Rect(WindowSize.x / 2 + OKButtonSize.x * 0.5f + ButtonSpacing, Margin.y, OKButtonSize.x, OKButtonSize.y));
        }
        else if (numButtons == 2)
        {
            // With two buttons, the pair is split 8 units either side of the centre. OK takes the
            // left slot unless it is hidden, and More takes the right slot unless it is hidden.
            // Close fills whichever slot is missing.
            TextStyledButtonController left = OKButton.gameObject.activeSelf ? OKButton : CloseButton;
            TextStyledButtonController right = MoreButton.gameObject.activeSelf ? MoreButton : CloseButton;
            UIFactory.SetPositionInFixedParent(left.gameObject, new Rect(WindowSize.x / 2 - OKButtonSize.x - 8f, Margin.y, OKButtonSize.x, OKButtonSize.y));
            UIFactory.SetPositionInFixedParent(right.gameObject, new Rect(WindowSize.x / 2 + 8f, Margin.y, OKButtonSize.x, OKButtonSize.y));
        }
        else
        {
            // This branch also runs when no button is visible. In that case it centres the hidden
            // More button, which has no visible effect.
            TextStyledButtonController center = OKButton.gameObject.activeSelf ? OKButton : CloseButton.gameObject.activeSelf ? CloseButton : MoreButton;
            UIFactory.SetPositionInFixedParent(center.gameObject, new Rect(WindowSize.x / 2 - OKButtonSize.x / 2, Margin.y, OKButtonSize.x, OKButtonSize.y));
        }
    }

    int GetNumButtons()
    {
        // Counts buttons by activeSelf, so a button hidden by one of the setters is never counted.
        int numButtons = 0;

        if (OKButton.gameObject.activeSelf)
        {
            numButtons++;
        }
        if (CloseButton.gameObject.activeSelf)
        {
            numButtons++;
        }
        if (MoreButton.gameObject.activeSelf)
        {
            numButtons++;
        }

        return numButtons;
    }

    /// <summary>
    /// The components are used as left (x), bottom and gap above the buttons (y), right (z), and
    /// top below the 37-unit header (w).
    /// </summary>
    protected static readonly Vector4 Margin = new Vector4(10f, 10f, 10f, 10f);
    protected static readonly Vector2 StandardSpacing = new Vector2(8f, 8f);
    protected static readonly Vector2 ClampingMargin = new Vector2(10f, 10f);

    /// <summary>
    /// Sets the size of all three buttons and the height of the button row.
    /// </summary>
    static readonly Vector2 OKButtonSize = new Vector2(96f, 32f);

    const float ButtonSpacing = 16f;

    /// <summary>
    /// Created in Awake. Its Content hosts this class's Content area and the buttons.
    /// </summary>
    WindowController Window;
    TextStyledButtonController OKButton;
    TextStyledButtonController CloseButton;
    TextStyledButtonController MoreButton;
}
