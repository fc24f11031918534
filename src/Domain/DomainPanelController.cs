/*
 * Shows a house's domain in a 400-wide window panel that stops 120 short of the scaled screen
 * height. Set records the house, derives its domain and calls UpdateContents, which titles the
 * window, fills the summary and then stacks the summary, a one-unit separator and the tabbed
 * sub-panels inside the window. The window's close, back and forward buttons are routed to the
 * entity view manager's focus and navigation, and the tabs are cleared when the panel goes back to
 * its pool.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Calculators;
using Telmetra.StarDynasties.Engine.Views.Components;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using UnityEngine;
using UnityEngine.UI;

internal class DomainPanelController : FixedEntityPanel, ISubTabbableEntityPanel
{
    public HouseView House { get; private set; }
    public EntityView Domain { get; private set; }

    private WindowController Window;
    private DomainSummaryController DomainSummary;
    private Image Seperator;
    private TabbedSubPanelsController TabbedSubPanels;

    /// <summary>
    /// Recomputed on every read, so it follows the current scaled screen height; a scaled height of
    /// 1080 gives 400 by 960.
    /// </summary>
    private Vector2 Size { get { return new Vector2(400f, MainManager.UIScaleManager.ScaledScreenHeight - 120f); } }
    /// <summary>
    /// Only the left and right values are used, to inset the separator.
    /// </summary>
    private static readonly Vector4 Margin = new Vector4(10f, 10f, 10f, 0f);

    public string LastSelectedTab { get { return TabbedSubPanels.LastSelectedTab; } }

    protected override void Awake()
    {
        base.name = "Domain Panel";

        // Add rect transform
        if (gameObject.GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }

        // Add canvas
        gameObject.AddComponent<Canvas>();
        // The panel gets its own canvas and raycaster, so its UI elements render and receive
        // pointer events through them.
        gameObject.AddComponent<GraphicRaycaster>();

        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

        UIFactory.SetPositionInFixedParent(gameObject, new Rect(0f, 0f, Size.x, Size.y));

        #region Window

        Window = gameObject.AddComponent<WindowController>();
        Window.Closed += Window_Closed;
        Window.BackClicked += Window_BackClicked;
        Window.ForwardClicked += Window_ForwardClicked;

        DomainSummary = UIFactory.CreateWithComponent<DomainSummaryController>(Window.Content);

        Seperator = UIFactory.CreateWithComponent<Image>("Seperator", Window.Content)
            .SetConcise(ColorManager.HighlightSecondary);

        TabbedSubPanels = UIFactory.CreateWithComponent<TabbedSubPanelsController>(Window.Content);

        #endregion
    }

    public void InitializeDomainPanelController(GameManager gameManager)
    {
        InitializeFixedEntityPanel(gameManager);

        Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.NoDownwardShadow, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, true);
        DomainSummary.InitializeDomainSummaryController(GameManager);
        TabbedSubPanels.InitializeTabbedSubPanelsController(GameManager, true);
    }

    public override void OnDestroy()
    {
        // Removes the handler added in Awake so scale changes no longer reach this destroyed
        // panel.
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;

        base.OnDestroy();
    }

    public override void OnPoolRelease()
    {
        base.OnPoolRelease();

        // Drops the sub-panel tabs so a reused panel does not show the previous house's tabs.
        TabbedSubPanels.Clear();
    }

    public override void UpdateContents()
    {
        base.UpdateContents();

        Window.Set(Telmetra.StarDynasties.Engine.Utility.FrameworkExtensions.UpperFirst(Domain.GetName()), GameManager.EntityViewManager.CanNavigateBackward, GameManager.EntityViewManager.CanNavigateForward);

        // This must come before the layout below, because the summary's Size is only computed
        // inside its Set.
        DomainSummary.Set(House);

        // The summary ends HeaderHeight short of the panel height, so it sits against the window
        // header; with height 960, header H and the summary's height of 195, its y is 765 - H.
        var domainSummaryRect = new Rect(0f, Size.y - WindowController.HeaderHeight - DomainSummary.Size.y, DomainSummary.Size.x, DomainSummary.Size.y);
        UIFactory.SetPositionInFixedParent(DomainSummary.gameObject, domainSummaryRect);

        var seperatorRect = new Rect(Margin.x, domainSummaryRect.yMin - 1f, Size.x - Margin.x - Margin.z, 1f);
        UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);

        // The tabs fill everything from 0 up to the separator.
        var tabbedSubPanelsRect = new Rect(0f, 0f, Size.x, seperatorRect.yMin);
        UIFactory.SetPositionInFixedParent(TabbedSubPanels.gameObject, tabbedSubPanelsRect);
        TabbedSubPanels.Set(new Vector2(Size.x, seperatorRect.yMax), House, null, null, null, false);
    }

    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        // Only the root is resized; the children keep their rects until UpdateContents lays them
        // out again.
        UIFactory.SetSize(gameObject, Size.x, Size.y);
    }

    public void SetSubPanel(Type subPanelType)
    {
        TabbedSubPanels.SetTab(subPanelType);
    }

    public void SetSubPanel(string buttonName)
    {
        TabbedSubPanels.SetTab(buttonName);
    }

    public void Set(HouseView house)
    {
        // Logs NULL in place of a session id when no game manager is set.
        Debug.Log("Setting house = " + house + " on domain panel controller that is using GameManager session = " + (GameManager == null ? "NULL" : (object)GameManager.Game.ObjectID));

        House = house;
        // The domain drives the window title, while the house feeds the summary and the tabs.
        Domain = House.GetDomain();

        UpdateContents();
    }

    private void Window_Closed()
    {
        GameManager.EntityViewManager.ClearFocused();
    }

    private void Window_BackClicked()
    {
        GameManager.EntityViewManager.NavigateBackward();
    }

    private void Window_ForwardClicked()
    {
        GameManager.EntityViewManager.NavigateForward();
    }
}
