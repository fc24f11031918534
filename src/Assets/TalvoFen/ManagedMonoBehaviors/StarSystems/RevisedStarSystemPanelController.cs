using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vectrosity;
using Telmetra.StarDynasties.Engine.CalculatedDataObjects;
using Telmetra.StarDynasties.Engine.Views.Data;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.CalculatedDataObjects.Data.Stars;
using Telmetra.StarDynasties.Engine;


internal class RevisedStarSystemPanelController : FixedEntityPanel,
ISubTabbableEntityPanel
{
    //================================   Public Properties   =================================

    public StarSystemView StarSystem { get; private set; }

    // Size of the panel.
    private Vector2 Size => new Vector2(400f, MainManager.UIScaleManager.ScaledScreenHeight - 120f);

    public string LastSelectedTab => TabbedSubPanels.LastSelectedTab;


    //================================   Private Components   ================================

    private WindowController Window;                                // Window.
    private RevisedStarSystemSummaryController StarSystemSummary;   // Card with flags.
    private Image Seperator;                                        // Divider between the card and the sub panels.
    private TabbedSubPanelsController TabbedSubPanels;              // Sub panels (Details, Galaxy Power).
    private CharacterDetailsSubPanel DetailsSubPanel;               // Details.


    private static readonly Vector4 Margin = new(10f, 10f, 10f, 0f);    // Account for borders.




    //================================  Monobehavior Functions   ===================================

    protected override void Awake()
    {
        name = $"Character Panel";

        // Set RectTransform anchors to top-left.
        if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();

        // Add required RectTransforms/components.
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();

        // UI Scale Manager event subscription.
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;

        // Set the size.
        UIFactory.SetPositionInFixedParent(gameObject, new Rect(0f, 0f, Size.x, Size.y));

        //--------   Child controls   --------

        // Window
        Window = gameObject.AddComponent<WindowController>();
        Window.Closed += Window_Closed;
        Window.BackClicked += Window_BackClicked;
        Window.ForwardClicked += Window_ForwardClicked;

        // Summary portrait.
        StarSystemSummary = UIFactory.CreateWithComponent<RevisedStarSystemSummaryController>(Window.Content);

        // Seperator
        Seperator = UIFactory.CreateWithComponent<Image>("Seperator", Window.Content).SetConcise(ColorManager.HighlightSecondary);

        // Tabbed sub panel (Details, Galaxy Power).
        TabbedSubPanels = UIFactory.CreateWithComponent<TabbedSubPanelsController>(Window.Content);
    }


    public void InitializeRevisedStarSystemPanelController(GameManager gameManager)
    {
        // Call base 'FixedEntityPanel' initialization; this sets the 'GameManager' field.
        InitializeFixedEntityPanel(gameManager);

        // Child controls.
        Window.InitializeWindowController(GameManager,
            WindowBackgroundController.ShadowType.NoDownwardShadow,
            WindowBackgroundController.SigilType.Normal,
            true,
            WindowController.HeaderType.Window,
            true,
            true);

        StarSystemSummary.InitializeRevisedStarSystemSummaryController(GameManager);

        TabbedSubPanels.InitializeTabbedSubPanelsController(GameManager, true); // Lock the tabs into place.
    }


    public override void OnDestroy()
    {
        // Release event subscriptions.
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;

        base.OnDestroy();
    }

    public override void OnPoolRelease()
    {
        base.OnPoolRelease();
        TabbedSubPanels.Clear();
    }




    //================================   Public Functions   ==================================

    // Update all with current data.
    public override void UpdateContents()
    {
        base.UpdateContents();

        // Set the window header text with the star system's name.
        Window.Set(StarSystem.GetName(false),
                   GameManager.EntityViewManager.CanNavigateBackward,
                   GameManager.EntityViewManager.CanNavigateForward);

        // Set the star system card with flags.
        StarSystemSummary.Set(StarSystem);

        // Set controls.
        Rect r1 = new(0f, Size.y - WindowController.HeaderHeight - StarSystemSummary.Size.y, StarSystemSummary.Size.x, StarSystemSummary.Size.y);
        UIFactory.SetPositionInFixedParent(StarSystemSummary.gameObject, r1);

        Rect r2 = new(Margin.x, r1.yMin - 1f, Size.x - Margin.x - Margin.z, 1f);
        UIFactory.SetPositionInFixedParent(Seperator.gameObject, r2);

        Rect r3 = new(0f, 0f, Size.x, r2.yMin);
        UIFactory.SetPositionInFixedParent(TabbedSubPanels.gameObject, r3);

        TabbedSubPanels.Set(new Vector2(Size.x, r2.yMax),
                            StarSystem,
                            MainManager.GlobalObjectPool.Get<PowerProjectionSubPanelController>,
                            "icon_investigator",
                            "Panel.PowerProjection.Button.Tooltip",
                            false);
    }


    //=================================   Event Handlers   ====================================

    // Resize/rescale in response to the UI scaling setting.
    private void UIScaleManager_ScaleChanged(float scaleMultiplier) { UIFactory.SetSize(gameObject, Size.x, Size.y); }


    public void SetSubPanel(Type subPanelType)  { TabbedSubPanels.SetTab(subPanelType); }

    public void SetSubPanel(string buttonName) { TabbedSubPanels.SetTab(buttonName); }

    public void Set(StarSystemView starSystem)
    {
        StarSystem = starSystem;
        UpdateContents();
    }




    //   Window Controls
    //--------------------
    // Close; clear the chosen star system.
    private void Window_Closed() => GameManager.EntityViewManager.ClearFocused(true);

    // Previous star system.
    private void Window_BackClicked() => GameManager.EntityViewManager.NavigateBackward();

    // Next star system.
    private void Window_ForwardClicked() => GameManager.EntityViewManager.NavigateForward();


}
