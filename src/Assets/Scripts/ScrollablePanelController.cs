/// <summary>
/// Puts a panel's children inside a scrollable area. Awake builds a Contents GameObject holding an
/// inner PanelController and makes that object the content of a transparent, full-size scroll view.
/// Every Add*, border, background and tooltip call is forwarded to the inner panel, so new controls
/// are created under Contents. Callers size Contents through SetContentSize and control the scroll
/// bars and position. InitializeScrollablePanelController must run before any Add* call.
/// </summary>
internal class ScrollablePanelController : ControlController<Telmetra.StarDynasties.Engine.UI.Interfaces.IScrollablePanelSubController>, Telmetra.StarDynasties.Engine.UI.Interfaces.IScrollablePanelController, Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelController, Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController {
  private ScrollViewController ScrollViewController;
  private PanelController Panel;
  /// <summary>
  /// The scroll content and parent of every control added through this panel; its size is set only
  /// by SetContentSize.
  /// </summary>
  private UnityEngine.GameObject Contents;
  /// <summary>
  /// Held here, but PanelController.SetBorder creates the image under the inner panel's Contents
  /// object.
  /// </summary>
  private UnityEngine.UI.Image BorderImage;
  public ScrollablePanelController () {}
  private void Awake() {
    name = "Scrollable Panel (Uninitialized)";
    Contents = new UnityEngine.GameObject("Contents");
    GeneralExtensions.SetParent(Contents, gameObject);
    Panel = Contents.AddComponent<PanelController>();
    ScrollViewController = global::ScrollViewController.Create(gameObject);
    // Background and border are fully transparent, so only what SetBackgroundColor puts on the
    // root shows behind the content.
    ScrollViewController.SetBackgroundColor(new UnityEngine.Color(0f, 0f, 0f, 0f));
    ScrollViewController.SetBorderColor(new UnityEngine.Color(0f, 0f, 0f, 0f));
    ScrollViewController.SetContents(Contents);
    // The scroll view is given the full 0 to 1 span of the root, so it covers the whole panel.
    UIFactory.SetCustomStretch(ScrollViewController.gameObject, 0f, 0f, 1f, 1f);
  }
  public void InitializeScrollablePanelController(global::GameManager gameManager, Telmetra.StarDynasties.Engine.UI.Interfaces.IScrollablePanelSubController subController, UnityEngine.Rect targetRect) {
    InitializeControlController(gameManager, subController, targetRect);
    // The same sub-controller serves the inner panel, so it must also implement
    // IPanelSubController or the cast throws InvalidCastException. No rectangle is passed, because
    // Contents is sized through SetContentSize instead.
    Panel.InitializePanelController(gameManager, (Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelSubController)subController);
    name = "Scrollable Panel (Initialized)";
  }
  /// <summary>
  /// The Add* methods forward to the inner panel, so each new control is created under Contents
  /// rather than the root.
  /// </summary>
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterCardController AddCharacterCard(Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterCardSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddCharacterCard(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IEntityCardController AddEntityCard(Telmetra.StarDynasties.Engine.UI.Interfaces.IEntityCardSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddEntityCard(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterRibbonController AddCharacterRibbon(Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterRibbonSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddCharacterRibbon(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IImageController AddImage(Telmetra.StarDynasties.Engine.UI.Interfaces.IImageSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddImage(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ILabelController AddLabel(Telmetra.StarDynasties.Engine.UI.Interfaces.ILabelSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect, Telmetra.StarDynasties.Engine.UI.TextType type, Telmetra.StarDynasties.Engine.UI.TextAdjustment adjustment) {
    return Panel.AddLabel(subController, rect, type, adjustment);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IListController AddList(Telmetra.StarDynasties.Engine.UI.Interfaces.IListSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect, float margin) {
    return Panel.AddList(subController, rect, margin);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelController AddPanel(Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddPanel(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IScrollablePanelController AddScrollablePanel(Telmetra.StarDynasties.Engine.UI.Interfaces.IScrollablePanelSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddScrollablePanel(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IToggleController AddToggle(Telmetra.StarDynasties.Engine.UI.Interfaces.IToggleSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddToggle(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ISliderController AddSlider(Telmetra.StarDynasties.Engine.UI.Interfaces.ISliderSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddSlider(subController, rect);
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IButtonController AddButton(Telmetra.StarDynasties.Engine.UI.Interfaces.IButtonSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    return Panel.AddButton(subController, rect);
  }
  public void SetBorder(int width, Telmetra.StarDynasties.Engine.Utility.RGBColor color) {
    // Uses this class's own BorderImage field by ref, while the image itself is created under
    // Contents.
    Panel.SetBorder(ref BorderImage, width, color);
  }
  public void SetBackgroundColor(Telmetra.StarDynasties.Engine.Utility.RGBColor color) {
    // Colours this root object, not Contents.
    Panel.SetBackgroundColor(gameObject, color);
  }
  public void SetTooltip(Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController control, Telmetra.StarDynasties.Engine.Views.ViewBase entity) {
    Panel.SetTooltip(control, entity);
  }
  public void SetTooltip(Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController control, Telmetra.StarDynasties.Engine.Text.LazyText tooltipText) {
    Panel.SetTooltip(control, tooltipText);
  }
  public void ClearTooltip(Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController control) {
    Panel.ClearTooltip(control);
  }
  public void SetContentSize(Telmetra.StarDynasties.Engine.UI.UISize size) {
    // Converts the engine size and applies it to Contents; this is the only place its size is set.
    UIFactory.SetSize(Contents, ViewExtensions.ToVector2(size));
  }
  public void ShowHorizontalScrollBar(bool value) {
    ScrollViewController.ShowHorizontalScrollBar(value);
  }
  public void ShowVerticalScrollBar(bool value) {
    ScrollViewController.ShowVerticalScrollBar(value);
  }
  public void SetPosition(float horizontal, float vertical) {
    ScrollViewController.SetPosition(horizontal, vertical);
  }
}
