/// <summary>
/// Shows a fixed side panel describing one faction: a window titled with the faction's name, a
/// summary block at the top, a one-unit separator, and tabbed sub-panels filling the rest. Awake
/// builds the components, InitializeDeadFactionPanelController wires them to GameManager, and Set
/// stores the faction and lays everything out through UpdateContents. The window's back, forward
/// and close buttons drive EntityViewManager navigation, and UI scale changes resize the panel.
/// </summary>
internal class DeadFactionPanelController : FixedEntityPanel, ISubTabbableEntityPanel {
  /// <summary>
  /// Only x (left inset) and z (right inset) are read, both for the separator.
  /// </summary>
  private static readonly UnityEngine.Vector4 Margin = new UnityEngine.Vector4(10f, 10f, 10f, 0f);
  private WindowController Window;
  private DeadFactionSummaryController Summary;
  private UnityEngine.UI.Image Seperator;
  private TabbedSubPanelsController TabbedSubPanels;
  public Telmetra.StarDynasties.Engine.Views.FactionView Faction { get; private set; }
  private UnityEngine.Vector2 Size {
    // Height follows the scaled screen minus 120 units; e.g. a scaled height of 1080 gives a
    // 400×960 panel. The value is recomputed on every read.
    get { return new UnityEngine.Vector2(400f, MainManager.UIScaleManager.ScaledScreenHeight - 120f); }
  }
  public DeadFactionPanelController () {}
  public string LastSelectedTab {
    get { return TabbedSubPanels.LastSelectedTab; }
  }
  protected override void Awake() {
    name = "Dead Faction Panel";
    if (gameObject.GetComponent<UnityEngine.RectTransform>() == null) {
      gameObject.AddComponent<UnityEngine.RectTransform>();
    }
    gameObject.AddComponent<UnityEngine.Canvas>();
    gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
    // Balanced by the unsubscribe in OnDestroy.
    MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
    UIFactory.SetPositionInFixedParent(gameObject, new UnityEngine.Rect(0f, 0f, Size.x, Size.y));
    Window = gameObject.AddComponent<WindowController>();
    Window.Closed += Window_Closed;
    Window.BackClicked += Window_BackClicked;
    Window.ForwardClicked += Window_ForwardClicked;
    Summary = UIFactory.CreateWithComponent<DeadFactionSummaryController>(Window.Content);
    Seperator = GeneralExtensions.SetConcise(UIFactory.CreateWithComponent<UnityEngine.UI.Image>("Seperator", Window.Content), ColorManager.HighlightSecondary, null, null, UnityEngine.UI.Image.Type.Simple);
    TabbedSubPanels = UIFactory.CreateWithComponent<TabbedSubPanelsController>(Window.Content);
  }
  public void InitializeDeadFactionPanelController(global::GameManager gameManager) {
    // Runs before the child initializers, which all read GameManager.
    InitializeFixedEntityPanel(gameManager);
    Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.NoDownwardShadow, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, true);
    Summary.InitializeDeadFactionSummaryController(GameManager);
    TabbedSubPanels.InitializeTabbedSubPanelsController(GameManager, false);
  }
  public override void OnDestroy() {
    MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    base.OnDestroy();
  }
  public override void OnPoolRelease() {
    base.OnPoolRelease();
    // The sub-panels are cleared after the base release, so a released panel does not carry them
    // into its next use.
    TabbedSubPanels.Clear();
  }
  public override void UpdateContents() {
    base.UpdateContents();
    // The title is the faction's name with its first letter upper-cased; the navigation flags come
    // from EntityViewManager's current history.
    Window.Set(Telmetra.StarDynasties.Engine.Utility.FrameworkExtensions.UpperFirst(((Telmetra.StarDynasties.Engine.Views.Views.EntityView)Faction).GetName(false)), GameManager.EntityViewManager.CanNavigateBackward, GameManager.EntityViewManager.CanNavigateForward);
    Summary.Set(Faction);
    // Layout works down from the panel height: the summary's top sits HeaderHeight below the top
    // edge. E.g. with Size.y 960, a header of 40 and a summary 200 high, summaryRect.y = 960 - 40
    // - 200 = 720.
    UnityEngine.Rect summaryRect = new UnityEngine.Rect(0f, Size.y - WindowController.HeaderHeight - Summary.Size.y, Summary.Size.x, Summary.Size.y);
    UIFactory.SetPositionInFixedParent(Summary.gameObject, summaryRect);
    // The separator sits 1 unit below the summary and is inset 10 on each side, so it is 400 - 10
    // - 10 = 380 wide; in the example its y is 719.
    UnityEngine.Rect seperatorRect = new UnityEngine.Rect(Margin.x, summaryRect.yMin - 1f, Size.x - Margin.x - Margin.z, 1f);
    UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);
    // The tabs take everything from the bottom up to the separator, 719 high in the example.
    UnityEngine.Rect tabsRect = new UnityEngine.Rect(0f, 0f, Size.x, seperatorRect.yMin);
    UIFactory.SetPositionInFixedParent(TabbedSubPanels.gameObject, tabsRect);
    // The size passed uses seperatorRect.yMax, which is the summary's lower edge, 720 in the
    // example.
    TabbedSubPanels.Set(new UnityEngine.Vector2(Size.x, seperatorRect.yMax), Faction, null, null, null, false);
  }
  private void UIScaleManager_ScaleChanged(float scaleMultiplier) {
    // Only the root's size is reapplied; the children keep the rectangles from the last
    // UpdateContents.
    UIFactory.SetSize(gameObject, Size.x, Size.y);
  }
  public void SetSubPanel(System.Type subPanelType) {
    TabbedSubPanels.SetTab(subPanelType);
  }
  public void SetSubPanel(string buttonName) {
    TabbedSubPanels.SetTab(buttonName);
  }
  public void Set(Telmetra.StarDynasties.Engine.Views.FactionView faction) {
    Faction = faction;
    // UpdateContents reads Faction, so the faction has to be stored first.
    UpdateContents();
  }
  private void Window_Closed() {
    GameManager.EntityViewManager.ClearFocused(true);
  }
  private void Window_BackClicked() {
    GameManager.EntityViewManager.NavigateBackward();
  }
  private void Window_ForwardClicked() {
    GameManager.EntityViewManager.NavigateForward();
  }
}
