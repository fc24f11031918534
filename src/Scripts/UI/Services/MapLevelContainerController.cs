/*
 * Shows a full-screen overlay holding either a feudal hierarchy or a family tree, with a title
 * strip and a back button. Awake creates the canvas and widgets;
 * InitializeMapLevelContainerController must then run to set up the windows, create both views,
 * subscribe to the show requests and hide the container. Each show request activates one view,
 * deactivates the other, rebuilds it and re-runs the layout. Dragging moves a shared DragOffset
 * within limits, and OnRectTransformDimensionsChange applies that offset whenever the screen size
 * changes or content changes.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;

internal class MapLevelContainerController : ExtendedBehaviour, IDragHandler
{
    private Canvas Canvas;
    private GameManager GameManager;
    private WindowController Window;
    private WindowController TitleWindow;
    private Image TitleBack;
    private TextRenderer TitleText;
    /// <summary>
    /// The pan offset added to the centred content position; it is reset by each hierarchy request
    /// and by family tree requests that ask for a reset.
    /// </summary>
    private Vector2 DragOffset;
    private TextStyledButtonController BackButton;

    private FeudalHierarchyController Feudal;
    private FamilyTreeController Family;

    private void Awake()
    {
        name = "Map Level Container (Canvas)";

        gameObject.GetAddComponent<RectTransform>();
        UIFactory.SetCustomStretch(gameObject, 0, 0, 1, 1);

        // Unsubscribed in OnDestroy; the handler keeps the canvas scale in step with the UI scale
        // setting.
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

        Canvas = gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<CanvasScaler>();
        gameObject.AddComponent<GraphicRaycaster>();
        Canvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        Canvas.pixelPerfect = false;
        // An overlay canvas drawn above canvases with a lower sorting order.
        Canvas.sortingOrder = 3;

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0, 0, 1, 1);
        Window.IsDarkBackground = true;

        TitleWindow = UIFactory.CreateWithComponent<WindowController>(gameObject);
        TitleWindow.IsDarkBackground = true;

        TitleBack = UIFactory.CreateWithComponent<Image>(gameObject);
        TitleBack.color = ColorLibrary.UIHighlighted.ToColor();
        TitleBack.sprite = MainManager.ResourceManager.GetImage("window_header_tab_mirrored");
        TitleBack.type = Image.Type.Sliced;

        TitleText = TextRenderer.CreateWithinContainer(gameObject);

        BackButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
        BackButton.Text = "BACK";
        BackButton.Clicked += BackButton_Clicked;
    }

    public void InitializeMapLevelContainerController(GameManager gameManager)
    {
        GameManager = gameManager;

        GameManager.MapCameraMovement.RegisterBlockingCanvas(Canvas);
        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.None, false, false);
        TitleWindow.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.FloralLarge, false, WindowController.HeaderType.Simple, false, false);
        TitleText.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.SectionHeader, TextAlignmentOptions.Center, null, TextLinkMode.Inactive, (Color?)ColorManager.TitleText);

        Feudal = UIFactory.CreateWithComponent<FeudalHierarchyController>(Window.Content);
        Feudal.Initialize(GameManager);
        GameManager.Game.UIManager.ShowHierarchyRequested += UIManager_ShowHierarchyRequested;
        Family = UIFactory.CreateWithComponent<FamilyTreeController>(Window.Content);
        Family.Initialize(GameManager);
        Family.FamilyTreeLoaded += Family_FamilyTreeLoaded;
        GameManager.Game.UIManager.ShowFamilyTreeRequested += ShowFamilyTree;

        // The container starts hidden until a show request arrives.
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    }

    /// <summary>
    /// The null checks let this run before the views exist, since stretching in Awake already
    /// changes the rect. Content is centred horizontally with its top 64 below the screen top; for
    /// a 1920-wide screen and a 600-wide tree, x = 960 - 300 = 660 before the offset.
    /// </summary>
    private void OnRectTransformDimensionsChange()
    {
        var rect = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());

        // Adjust hierarchy/family tree
        if (Feudal != null) UIFactory.SetPositionInFixedParent(Feudal.gameObject, new Rect(-Feudal.Size.x / 2 + rect.width / 2 + DragOffset.x, rect.height - Feudal.Size.y + DragOffset.y - 64, Feudal.Size.x, Feudal.Size.y));
        if (Family != null) UIFactory.SetPositionInFixedParent(Family.gameObject, new Rect(-Family.Size.x / 2 + rect.width / 2 + DragOffset.x, rect.height - Family.Size.y + DragOffset.y - 64, Family.Size.x, Family.Size.y));
        // Adjust back button
        if (BackButton != null) UIFactory.SetPositionInFixedParent(BackButton.gameObject, new Rect(rect.width - 96, rect.height - 38, 88, 32));
        // Adjust title
        if (TitleWindow != null)
        {
            // A 40-high strip across the top, with the tab and title 512 wide and centred on it.
            UIFactory.SetPositionInFixedParent(TitleWindow.gameObject, new Rect(0, rect.height - 40, rect.width, 40));
            UIFactory.SetPositionInFixedParent(TitleBack.gameObject, new Rect(rect.width / 2 - 256, rect.height - 40, 512, 40));
            UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, new Rect(rect.width / 2 - 256, rect.height - 40, 512, 40));
        }
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        Canvas.scaleFactor = scaleMultiplier;
    }

    /// <summary>
    /// Uses the size of whichever view is active. Horizontal panning reaches 500 past half the
    /// overflow each way: a 2000-wide tree on a 1000-wide screen allows -1000 to 1000, and a
    /// 400-wide tree allows -200 to 200. Vertical panning runs from -64 up to the height overflow
    /// plus 256, so a 300-high tree on a 1000-high screen allows only -64 to 0.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        var uiSize = Vector2.zero;
        if (Feudal != null && Feudal.gameObject.activeSelf) uiSize = Feudal.Size;
        else if (Family != null && Family.gameObject.activeSelf) uiSize = Family.Size;
        var screenSize = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());
        var x = Math.Min(Math.Max(0, (uiSize.x - screenSize.width) / 2 + 100 + 400), DragOffset.x + eventData.delta.x);
        x = Math.Max(Math.Min(0, (uiSize.x - screenSize.width) / -2 - 100 - 400), x);
        var y = Math.Max(-64, DragOffset.y + eventData.delta.y);
        y = Math.Min(y, Math.Max(0, uiSize.y - screenSize.height + 256));
        DragOffset = new Vector2(x, y);
        // Applies the new offset at once by re-running the layout.
        OnRectTransformDimensionsChange();
    }

    private void UIManager_ShowHierarchyRequested(HouseView house)
    {
        Feudal.gameObject.SetActive(true);
        Family.gameObject.SetActive(false);
        gameObject.SetActive(true);
        GameManager.EntityViewManager.ClearFocused();

        // A house in a league or faction is replaced by the league's archon house or the faction's
        // leading house.
        if (house.League != null) house = house.League.ArchonHouse;
        else if (house.Faction != null) house = house.Faction.LeadingHouse;

        DragOffset = Vector2.zero;
        TitleText.SetText(LazyText.Get(house.GetDomain().GetName()));
        Feudal.Set(house);
        OnRectTransformDimensionsChange();

    }

    private void Family_FamilyTreeLoaded(CharacterView character)
    {
        // Replaces the "Please Wait..." title once the tree has loaded, and re-lays out because
        // the tree's size may have changed.
        TitleText.SetText(LazyText.Get(((EntityView)character).GetName(), "'s Family Tree"));
        OnRectTransformDimensionsChange();
    }

    /// <summary>
    /// Event handler form; it always resets the pan.
    /// </summary>
    public void ShowFamilyTree(CharacterView character)
    {
        ShowFamilyTree(character, true);
    }

    /// <summary>
    /// When resetView is false, the current pan is kept, and the flag is passed through to the
    /// family tree.
    /// </summary>
    public void ShowFamilyTree(CharacterView character, bool resetView)
    {
        Feudal.gameObject.SetActive(false);
        Family.gameObject.SetActive(true);
        gameObject.SetActive(true);
        GameManager.EntityViewManager.ClearFocused();

        if (resetView) DragOffset = Vector2.zero;
        TitleText.SetText(LazyText.Get("Please Wait..."));
        Family.Set(character, resetView);
        OnRectTransformDimensionsChange();
    }

    /// <summary>
    /// Only hides the container; the built views stay until the next show request replaces them.
    /// </summary>
    public void CloseIfOpen()
    {
        gameObject.SetActive(false);
    }

    private void BackButton_Clicked(object sender, PointerEventData eventData)
    {
        gameObject.SetActive(false);
    }
}
