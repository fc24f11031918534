/*
 * Builds and lays out a fixed-width event window for one update. From top to bottom it stacks a
 * description box, a title with optional context and explanation icons, and a masked scene image,
 * adding each part's height to PanelHeight as it goes. CalculateDimensions repeats the same height
 * sum without touching the UI. In dynamic mode, Update re-centres the window on a world-space
 * MapAnchor every frame, and drags shift it and then rebase that anchor. In locked mode, the
 * window is pinned to the right screen edge and shifted left by a clamped LockedDragOffset.
 * InitializeUpdateBoxController must run after Awake builds the children and before SetUpdate, and
 * choice and button events are handed on to FragmentedUpdatePanelController or OKButtonClicked.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;

internal class UpdateBoxController : ExtendedBehaviour, IUpdatePanelController, IUpdateBoxFragmentSizeCalculator, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Every horizontal position in the layout is measured from the left edge of this 400-unit
    /// width.
    /// </summary>
    public const float Width = 400;
    private const float VerticalSpacing = 2;
    private const float ButtonSpacing = 16;
    private const float MaxDescHeight = 160;
    /// <summary>
    /// Visible height of the scene strip; the image itself is taller and is cropped by a mask.
    /// </summary>
    public const float TruncatedSceneImageHeight = 170;
    private const int TitleMargin = 10;

    /// <summary>
    /// Read as x = left, y = bottom, z = right, w = top, matching how SetUpdate and
    /// CalculateDimensions add Margin.w first and Margin.y last.
    /// </summary>
    public static readonly Vector4 Margin = new Vector4(10, 3, 10, 2);

    /// <summary>
    /// 400 - 10 - 10 = 380 units available to the title when no icons are shown.
    /// </summary>
    private static readonly float ContentWidth = Width - Margin.x - Margin.z;
    private static readonly Vector2 ContentPos = new Vector2(Margin.x, Margin.y);

    private static readonly float SceneImageHeight = 225;
    /// <summary>
    /// y = (170 - 225) / 2 = -27.5, so the 225-tall image is centred on the 170-tall strip and the
    /// mask crops 27.5 from the top and from the bottom.
    /// </summary>
    private static readonly Rect SceneImageRect = new Rect(0, (TruncatedSceneImageHeight - SceneImageHeight) / 2, Width, SceneImageHeight);

    private static readonly Vector2 ContextContainerSize = new Vector2(24, 24);
    private static readonly Vector2 ContextOrShownExplanationContainerMargin = new Vector2(4, 4);
    /// <summary>
    /// Insets the 20x20 icon by 2 on each side inside its 24x24 container.
    /// </summary>
    private static readonly Rect ContextIconRect = new Rect(2, 2, 20, 20);

    private static readonly Vector2 ShownExplanationContainerSize = new Vector2(24, 24);
    private static readonly Rect ShownExplanationIconRect = new Rect(2, 2, 20, 20);

    private static readonly float IconSpacing = 2;

    /// <summary>
    /// Each tooltip describes the mode that a click would switch to, so this one is shown while the
    /// window is in locked mode.
    /// </summary>
    private static readonly LazyText LockedTooltipText = LazyText.Get("Switch to Dynamic Mode" + Environment.NewLine + Environment.NewLine + "In Dynamic Mode, the event window is positioned to be close to the event's location and portraits shown on the map");
    private static readonly LazyText DynamicTooltipText = LazyText.Get("Switch to Locked Mode" + Environment.NewLine + Environment.NewLine + "In Locked Mode, the event window will be shown in the same location each time");
    
    private GameManager GameManager;
    private FragmentedUpdatePanelController FragmentedUpdatePanelController;

    private VisibleUpdate VisibleUpdate;
    private DecisionView Decision;

    /// <summary>
    /// World position that the dynamic-mode window follows; SetMapAnchor sets it and OnEndDrag
    /// rebases it.
    /// </summary>
    private Vector3 MapAnchor;
    private Vector2 StartDragPosition;
    /// <summary>
    /// Drag displacement in scaled UI units. It is only applied while a dynamic drag is in progress
    /// and is folded into MapAnchor when the drag ends.
    /// </summary>
    private Vector2 DynamicDragOffset;

    /// <summary>
    /// Horizontal shift from the right-aligned locked position. SetLockedPosition clamps it to at
    /// most 0, so it only moves the window left.
    /// </summary>
    public float LockedDragOffset { get; private set; }
    
    /// <summary>
    /// Running height built by SetUpdate, which SetLockedPosition reuses later when placing the
    /// window.
    /// </summary>
    private float PanelHeight;

    private bool IsDynamicMode;
    private bool IsShowingOnlySummary;

    private TooltipController TooltipController;

    private WindowController Window;
    private Image DarkBack;
    private TextRenderer TitleText;
    private Image ContextContainer;
    private Image ContextImage;
    private Image ShownExplanationContainer;
    private Image ShownExplanationImage;

    private GameObject SceneImageContainer;
    private Image SceneImage;

    private UpdateBoxDescriptionController UpdateDescriptionBox;
    private UpdateContextPanelController UpdateContextPanel;

    private IconStyledButtonController ToggleModeButton;

    // Used to notify OptionUpdateRendererController that the OK button was clicked
    public event Action OKButtonClicked;

    /// <summary>
    /// Creates the child hierarchy once. Children are created in stacking order, so DarkBack is the
    /// earliest sibling and is drawn beneath the title and icons.
    /// </summary>
    private void Awake()
    {
        name = "Update Box";

        TooltipController = gameObject.AddComponent<TooltipController>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);

        DarkBack = UIFactory.CreateWithComponent<Image>("Dark Portion", Window.Content);
        DarkBack.color = new Color(0, 0, 0, 0.5f);

        TitleText = TextRenderer.CreateWithinContainer(Window.Content);

        ContextContainer = UIFactory.CreateWithComponent<Image>("Context Container", Window.Content);
        ContextContainer.color = new Color(0, 0, 0, 0.5f);

        ContextImage = UIFactory.CreateWithComponent<Image>("Context image", ContextContainer.gameObject);
        ContextImage.SetConcise(ColorLibrary.Seperator.ToColor(), MainManager.ResourceManager.GetImage("contexttree"));
        // The handler reads the VisibleUpdate field when the pointer enters, so it always uses the
        // update shown most recently.
        ContextImage.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += (s, e) => ContextImage_PointerEntered(VisibleUpdate, this, s, e);
        UIFactory.SetCustomStretch(ContextImage.gameObject, new Rect(Vector2.zero, ContextContainerSize), ContextIconRect);

        ShownExplanationContainer = UIFactory.CreateWithComponent<Image>("Shown Explanation Container", Window.Content);
        ShownExplanationContainer.color = new Color(0, 0, 0, 0.5f);

        ShownExplanationImage = UIFactory.CreateWithComponent<Image>("Shown Explanation Image", ShownExplanationContainer.gameObject);
        ShownExplanationImage.SetConcise(ColorLibrary.Seperator.ToColor(), MainManager.ResourceManager.GetImage("icon_importanceconcept"));
        UIFactory.SetCustomStretch(ShownExplanationImage.gameObject, new Rect(Vector2.zero, ShownExplanationContainerSize), ShownExplanationIconRect);

        SceneImageContainer = UIFactory.CreateEmpty("Masked Scene Image", Window.Content);
        // Clips the scene image to the container, which SetUpdate sizes to
        // TruncatedSceneImageHeight.
        SceneImageContainer.AddComponent<RectMask2D>();
        SceneImage = UIFactory.CreateWithComponent<Image>(SceneImageContainer);
        UIFactory.SetPositionInFixedParent(SceneImage.gameObject, SceneImageRect);

        UpdateDescriptionBox = UIFactory.CreateWithComponent<UpdateBoxDescriptionController>(Window.Content);

        ToggleModeButton = UIFactory.CreateWithComponent<IconStyledButtonController>(Window.Content);
        ToggleModeButton.Icon.color = ColorManager.Highlight;
        ToggleModeButton.Margin = 0;
        ToggleModeButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
        ToggleModeButton.Clicked += ToggleModeButton_Clicked;
    }

    /// <summary>
    /// Wires in the game services that SetUpdate, Update and the drag handlers use. Subscribing to
    /// LockUnlocked lets a tutorial unlock trigger a fresh layout.
    /// </summary>
    public void InitializeUpdateBoxController(GameManager gameManager, FragmentedUpdatePanelController fragmentedUpdatePanelController)
    {
        GameManager = gameManager;
        FragmentedUpdatePanelController = fragmentedUpdatePanelController;

        TooltipController.InitializeTooltipController(GameManager);

        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.NoDownwardShadow, WindowBackgroundController.SigilType.Normal, false, WindowController.HeaderType.Simple, true, false);
        TitleText.InitializeTextRenderer(GameManager, TextType.H2, TMPro.TextAlignmentOptions.Left, textLinkMode: TextLinkMode.Active);

        UpdateDescriptionBox.InitializeUpdateBoxDescriptionController(GameManager, this);
        
        GameManager.Game.TutorialStateManager.LockUnlocked += TutorialStateManager_LockUnlocked;
    }

    /// <summary>
    /// Only dynamic mode moves the window here: it is centred horizontally on the anchor with its
    /// bottom at the anchor's screen y. For example, an anchor at scaled screen point (800, 300)
    /// with no drag gives a left edge of 600 and a bottom of 300.
    /// </summary>
    private void Update()
    {
        if (IsDynamicMode)
        {
            Vector2 uiAnchor = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
            UIFactory.SetPositionFromBottomLeft(gameObject,
                uiAnchor.x - (Width / 2) + DynamicDragOffset.x,
                uiAnchor.y + DynamicDragOffset.y);
            //Since this panel might be scaled down, we can't use exactly the screen dimensions but have to multiply with the scaling factor. (The scaling factor is automatically included in the WorldToScreenPoint function.
        }
    }

    /// <summary>
    /// The context panel is created lazily on the main canvas and then reused, but it is
    /// re-initialised on every hover with the current update's graph.
    /// </summary>
    private void ContextImage_PointerEntered(VisibleUpdate visibleUpdate, UpdateBoxController updateBoxController, object s, PointerEventData e)
    {
        if (UpdateContextPanel == null)
        {
            UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.MainUICanvas);
        }

        UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, VisibleUpdate.Graph, VisibleUpdate);

        Vector2 size = UpdateContextPanel.ActualSize;

        Vector3[] corners = new Vector3[4];
        (ContextImage.GetComponent<RectTransform>()).GetWorldCorners(corners);

        // corners[1] is the icon's top-left corner. x is that corner in scaled units minus 1,
        // clamped to [0, ScaledScreenWidth - size.x]; for example, a corner at 1800 on a 1920
        // screen with a 500-wide panel gives 1420. y is the corner's offset from the canvas top as
        // a negative value, clamped to [-(ScaledScreenHeight - size.y), 0] so the whole panel
        // stays on screen.
        Vector2 position = new Vector2(Math.Max(0, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - size.x, corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 1)), Math.Min(0, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1 + size.y, -1 * GameManager.MainUICanvas.transform.AsRT().rect.height + corners[1].y / MainManager.UIScaleManager.ScaleMultiplier)));
        UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = position;
    }

    /// <summary>
    /// Flips the global mode setting; FragmentedUpdatePanelController.OnModeChanged then applies
    /// the change. When the setting becomes true, the offset is chosen so the locked x (screen
    /// width - 400 + offset) equals anchor x - 200, the current dynamic left edge. Screens narrower
    /// than 1600 scaled units reset the offset to 0 instead.
    /// </summary>
    private void ToggleModeButton_Clicked(object sender, PointerEventData eventData)
    {
        Settings.Prototyping_NewEventSystem_SideEvent = !Settings.Prototyping_NewEventSystem_SideEvent;
        if (Settings.Prototyping_NewEventSystem_SideEvent)
        {
            if (MainManager.UIScaleManager.ScaledScreenWidth < (Width * 4))
            {
                LockedDragOffset = 0;
            }
            else
            {
                Vector2 uiAnchor = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
                LockedDragOffset = uiAnchor.x + (Width / 2) - MainManager.UIScaleManager.ScaledScreenWidth;
            }
        }

        GameManager.Game.TutorialStateManager.Increment(TutorialCounter.EventWindowMode);
        FragmentedUpdatePanelController.OnModeChanged();
    }

    /// <summary>
    /// Replays the last SetUpdate with its stored arguments so the layout refreshes once the
    /// mode-toggle lock opens. Nothing happens if no update has been shown yet.
    /// </summary>
    private void TutorialStateManager_LockUnlocked(TutorialLock tutorialLock)
    {
        if (tutorialLock == TutorialLock.ButtonToggleUpdateMode && VisibleUpdate != null)
        {
            SetUpdate(VisibleUpdate, Decision, IsShowingOnlySummary, IsDynamicMode);
        }
    }

    /// <summary>
    /// Must stay in step with SetUpdate's stacking: top margin 2 + description + 10 + title + 170
    /// (unless summary) + bottom margin 3. For example, a 100-tall description and a title
    /// preferring 30 give 2 + 100 + 10 + 50 + 170 + 3 = 335.
    /// </summary>
    public Vector2 CalculateDimensions(VisibleUpdate update, DecisionView decision, bool showOnlySummary)
    {
        float height = Margin.w; //top margin

        height += UpdateDescriptionBox.CalculateHeight(update, decision, showOnlySummary);
        height += TitleMargin;

        float contentWidth = ContentWidth;
        if (update.HasContext || HasShownExplanation(update))
        {
            // With any icon shown, the title extends over the right margin but leaves the
            // container margins: 380 + 10 - 8 = 382. Each icon then subtracts 24 and the spacing
            // subtracts 2, so with both icons the width is 382 - 2 - 24 - 24 = 332.
            contentWidth += Margin.z - (ContextOrShownExplanationContainerMargin.x * 2);
        }

        if (update.HasContext && HasShownExplanation(update))
        {
            contentWidth -= IconSpacing;
        }

        if (update.HasContext)
        {
            contentWidth -= ContextContainerSize.x;
        }

        if (HasShownExplanation(update))
        {
            contentWidth -= ShownExplanationContainerSize.x;
        }

        // Measures the summary text when showOnlySummary is set and the title otherwise. It adds
        // 20 padding and never goes below 40.
        height += Math.Max(40, TitleText.GetPreferredValues(showOnlySummary ? update.Summary.ToString() : update.Title.ToString(), contentWidth, 0).y + 20);

        if (!showOnlySummary)
        {
            height += TruncatedSceneImageHeight;
        }

        height += Margin.y; //bottom margin

        return new Vector2(Width, height);
    }

    /// <summary>
    /// Sets the update currently being shown
    /// Populates the panel and sets the position of the backdrop
    /// Because of the way modes act this is extremely complicated
    /// inputs:
    /// update, decision - the relevant decision and update
    /// showOnlySummary - true = we ignore all fluff elements and just show the decision text
    /// isDynamicMode - if true, set position is controlled by the update downstream rather than us doing it ourselves
    /// </summary>
    /// <param name="update"></param>
    /// <param name="decision"></param>
    public void SetUpdate(VisibleUpdate update, DecisionView decision, bool showOnlySummary, bool isDynamicMode)
    {
        // These are stored so TutorialStateManager_LockUnlocked can replay the call and so the
        // drag and hover handlers know the current state.
        VisibleUpdate = update;
        Decision = decision;
        IsShowingOnlySummary = showOnlySummary;
        IsDynamicMode = isDynamicMode;

        PanelHeight = Margin.w;

        // Set fills the description box and returns its height, which places the box directly
        // below the top margin.
        float descHeight = UpdateDescriptionBox.Set(update, decision, showOnlySummary);

        UIFactory.SetPositionInFixedParent(UpdateDescriptionBox.gameObject, new Rect(0, PanelHeight, Width, descHeight));
        PanelHeight += descHeight;

        PanelHeight += TitleMargin; //our dark backdrop will cover this anyway in dynamic mode

        if (!showOnlySummary)
        {
            Window.SetSigilType(WindowBackgroundController.SigilType.Normal);
        }
        else
        {
            Window.SetSigilType(WindowBackgroundController.SigilType.None);
        }

        // The dark backdrop spans from the panel top down to the current PanelHeight, covering the
        // top margin, the description and the title margin.
        UIFactory.SetPositionInFixedParent(DarkBack.gameObject, new Rect(0f, 0f, Width, PanelHeight));
        TitleText.SetText(showOnlySummary ? update.Summary : update.Title);

        float contentWidth = ContentWidth;
        if (update.HasContext || HasShownExplanation(update))
        {
            contentWidth += Margin.z - (ContextOrShownExplanationContainerMargin.x * 2);
        }

        if (update.HasContext && HasShownExplanation(update))
        {
            contentWidth -= IconSpacing;
        }

        if (update.HasContext)
        {
            contentWidth -= ContextContainerSize.x;
        }

        if (HasShownExplanation(update))
        {
            contentWidth -= ShownExplanationContainerSize.x;
        }
            
        // Uses the text just assigned to TitleText, with the same 40 minimum and 20 padding as
        // CalculateDimensions.
        float titleHeight = Math.Max(40, TitleText.GetPreferredValues(contentWidth, 0).y + 20);


        UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, new Rect(ContentPos.x, PanelHeight, contentWidth, titleHeight));
        PanelHeight += titleHeight;

        if (VisibleUpdate.HasContext)
        {
            ContextContainer.gameObject.SetActive(true);
            // Right-aligned 4 units from the edge and centred vertically in the title band. For
            // example, with titleHeight 50 and PanelHeight 162, y = 162 - 24 - 13 = 125, which
            // centres the icon in the band from 112 to 162.
            UIFactory.SetPositionInFixedParent(ContextContainer.gameObject, new Rect(Width - ContextOrShownExplanationContainerMargin.x - ContextContainerSize.x, PanelHeight - ContextContainerSize.y - ((titleHeight - ContextContainerSize.y) / 2), ContextContainerSize.x, ContextContainerSize.y));
        }
        else
        {
            ContextContainer.gameObject.SetActive(false);
        }

        if (HasShownExplanation(update))
        {
            ShownExplanationContainer.gameObject.SetActive(true);
            if (VisibleUpdate.HasContext)
            {
                // Placed to the left of the context icon with a 2-unit gap: x = 400 - 4 - 24 - 24
                // - 2 = 346, while the context icon sits at 372.
                UIFactory.SetPositionInFixedParent(ShownExplanationContainer.gameObject, new Rect(Width - ContextOrShownExplanationContainerMargin.x - ShownExplanationContainerSize.x - ContextContainerSize.x - IconSpacing, PanelHeight - ShownExplanationContainerSize.y - ((titleHeight - ShownExplanationContainerSize.y) / 2), ShownExplanationContainerSize.x, ShownExplanationContainerSize.y));
            }
            else 
            {
                UIFactory.SetPositionInFixedParent(ShownExplanationContainer.gameObject, new Rect(Width - ContextOrShownExplanationContainerMargin.x - ShownExplanationContainerSize.x, PanelHeight - ShownExplanationContainerSize.y - ((titleHeight - ShownExplanationContainerSize.y) / 2), ShownExplanationContainerSize.x, ShownExplanationContainerSize.y));
            }

            // The tooltip is rebuilt from the update on every call, so it never shows text from a
            // previous update.
            LazyText tooltip = LazyText.Get();
            update.AppendShownExplanation(tooltip);
            TooltipController.SetTooltipText(ShownExplanationContainer.gameObject, tooltip);
        }
        else
        {
            ShownExplanationContainer.gameObject.SetActive(false);
        }

        if (showOnlySummary)
        {
            SceneImage.gameObject.SetActive(false);
        }
        else
        {
            SceneImage.gameObject.SetActive(true);
            SceneImage.sprite = update.GetSceneSprite();

            // The strip sits below the title band, and the image inside it keeps its -27.5 offset
            // from Awake.
            UIFactory.SetPositionInFixedParent(SceneImageContainer, new Rect(0, PanelHeight, Width, TruncatedSceneImageHeight));

            PanelHeight += TruncatedSceneImageHeight;
        }

        PanelHeight += Margin.y;

        // The mode toggle is hidden in summary view.
        ToggleModeButton.gameObject.SetActive(!showOnlySummary);
        // The icon shows the mode that a click switches to, matching the tooltips.
        if (IsDynamicMode)
        {
            ToggleModeButton.Icon.sprite = MainManager.ResourceManager.GetImage("update_locked");
            TooltipController.SetTooltipText(ToggleModeButton.gameObject, DynamicTooltipText);
        }
        else
        {
            ToggleModeButton.Icon.sprite = MainManager.ResourceManager.GetImage("update_dynamic");
            TooltipController.SetTooltipText(ToggleModeButton.gameObject, LockedTooltipText);
        }
        // A 12x12 button placed near the bottom-right corner: x = 379 and 23 above the final panel
        // bottom.
        UIFactory.SetPositionInFixedParent(ToggleModeButton.gameObject, new Rect(Width - 21, PanelHeight - 23, 12, 12));

        UIFactory.SetSize(gameObject, new Vector2(Width, PanelHeight));
        //size the overall panel based on the combined size of its internals, so that we don't need to pass descHeight back up

        if (!IsDynamicMode)
        {
            // Only locked mode is positioned here; in dynamic mode Update positions the window
            // every frame.
            SetLockedPosition();
            //apply the currently saved drag offset everytime we do a set operation
            //this matters for when we go between reading and bubbling
        }
    }

    /// <summary>
    /// Clears any leftover drag and repositions at once rather than waiting a frame. Update does
    /// nothing outside dynamic mode.
    /// </summary>
    public void SetMapAnchor(Vector3 anchor)
    {
        MapAnchor = anchor;
        DynamicDragOffset = Vector2.zero;
        Update();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsDynamicMode)
        {
            // The start point is stored in scaled units so OnDrag can subtract it from later
            // scaled positions.
            StartDragPosition = eventData.position.Scale();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (IsDynamicMode)
        {
            DynamicDragOffset = eventData.position.Scale() - StartDragPosition;
            //don't need to do anything since our update call will last for the frame and move us
        }
        else if (Screen.width >= 1600)
        {
            // Locked dragging requires raw Screen.width of at least 1600, unlike the scaled check
            // in ToggleModeButton_Clicked. The pixel delta is divided by ScaleMultiplier, so a
            // 30-pixel move at scale 1.5 shifts the window by 20 units.
            LockedDragOffset += eventData.delta.x / MainManager.UIScaleManager.ScaleMultiplier; //convert back to unscaled units
            SetLockedPosition();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Turns the dragged screen point back into a world anchor and clears the offset, so the
        // next Update shows the window where it was dropped unless the bounds clamp moved it.
        if (IsDynamicMode)
        {
            //reset anchor
            //convert to screen position, add our current drag change, convert back to unscaled units, convert back to world coordinates
            Vector2 screenAnchor = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
            screenAnchor += DynamicDragOffset;
            screenAnchor = screenAnchor.Unscale();
            // The depth passed in is the camera's negated z, which puts the point on the z = 0
            // plane for a camera at negative z facing along +z.
            MapAnchor = GameManager.MapCameraMovement.Camera.ScreenToWorldPoint(new Vector3(screenAnchor.x, screenAnchor.y, -GameManager.MapCameraMovement.Camera.transform.position.z));
            //update the anchor variable to the new value, keeping within bounds
            MapAnchor = new Vector3(Math.Max(MapCameraMovement.MinBounds.x, Math.Min(MapCameraMovement.MaxBounds.x, MapAnchor.x)),
                                        Math.Max(MapCameraMovement.MinBounds.y, Math.Min(MapCameraMovement.MaxBounds.y, MapAnchor.y)),
                                        MapAnchor.z);

            DynamicDragOffset = Vector2.zero;
        }
    }

    public void Choice_Selected(DecisionView.ChoiceView choiceView)
    {
        // Choice events are forwarded unchanged to the owning fragmented panel.
        FragmentedUpdatePanelController.Choice_Selected(choiceView);
    }

    public void Choice_MousedOver(DecisionView.ChoiceView choiceView)
    {
        FragmentedUpdatePanelController.Choice_MousedOver(choiceView);
    }

    void IUpdatePanelController.OkButton_Clicked()
    {
        // Raised for subscribers such as the renderer noted on the event; the null-conditional
        // skips the call when there are none.
        OKButtonClicked?.Invoke();
    }

    void IUpdatePanelController.DetailsButton_Clicked()
    {
        // Passes the currently shown update and decision so the fragmented panel can expand them.
        FragmentedUpdatePanelController.Unbubble(VisibleUpdate, Decision);
    }

    /// <summary>
    /// Clamps the offset to [-(W - 800), 0] with W the scaled screen width. For W = 1920, x ranges
    /// from 400 to 1520. Below 800, the lower bound is positive and wins; for example, W = 700
    /// forces an offset of 100 and x = 400.
    /// </summary>
    private void SetLockedPosition()
    {
        // Don't let the player drag the update box beyond screen bounds.
        LockedDragOffset = Math.Max(-1 * (MainManager.UIScaleManager.ScaledScreenWidth - Width - Width), Math.Min(0, LockedDragOffset));

        // Traced with a scaled height of 1080: the centre value is 600, windowTop is 923, and
        // finalY is 923 - PanelHeight.
        float visibleRegionCenterY = (MainManager.UIScaleManager.ScaledScreenHeight - 120f) / 2f + 120f;
        float windowTop = visibleRegionCenterY + 323f;
        float finalY = windowTop - PanelHeight;

        if (IsShowingOnlySummary)
        {
            // In summary view, the scene strip's height is subtracted from the y as well.
            finalY -= TruncatedSceneImageHeight;
        }

        UIFactory.SetPositionInFixedParent(gameObject, new Rect(
            MainManager.UIScaleManager.ScaledScreenWidth - Width + LockedDragOffset, finalY, Width, PanelHeight
        ));
    }

    private bool HasShownExplanation(VisibleUpdate update)
    {
        // In debug mode the icon is always shown; otherwise it appears only for the update that
        // UpdatePanelsManager treats as current, and only if that update has an explanation.
        return GameManager.Game.Debug.IsDebugMode || (GameManager.UpdatePanelsManager.CurrentUpdate == update && update.HasShownExplanation);
    }
}
