/// <summary>
/// Builds child UI controls under its own GameObject and gives each one GameManager, its
/// sub-controller and a rectangle. Each Add* method creates the component through UIFactory,
/// initializes it and returns it through an engine interface. Only child panels and lists are also
/// recorded, so that EntitySet can reset them. Borders, backgrounds and tooltips are created on
/// first use. InitializePanelController must run before any Add*, SetTooltip or EntitySet call,
/// since those pass GameManager on.
/// </summary>
internal class PanelController<TSubController> : ControlController<TSubController>, Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelController, Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController where TSubController : Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelSubController{
  private UnityEngine.UI.Image BorderImage;
  private TooltipController TooltipController;
  /// <summary>
  /// Child panels from AddPanel; EntitySet recurses into them.
  /// </summary>
  private System.Collections.Generic.List<PanelController> PanelControllerList = new System.Collections.Generic.List<PanelController>();
  /// <summary>
  /// Lists from AddList; EntitySet scrolls each one back to row 0.
  /// </summary>
  private System.Collections.Generic.List<ExternalListController> ExternalListControllerList = new System.Collections.Generic.List<ExternalListController>();
  public PanelController () {}
  protected virtual void Awake() {
    // The name changes in InitializePanelController, so a panel that was never initialized shows
    // up by name in the hierarchy.
    name = "Panel (Uninitialized)";
    if (gameObject.GetComponent<UnityEngine.RectTransform>() == null) {
      gameObject.AddComponent<UnityEngine.RectTransform>();
    }
  }
  /// <summary>
  /// This overload takes no rectangle; ScrollablePanelController uses it for its inner content
  /// panel.
  /// </summary>
  public void InitializePanelController(global::GameManager gameManager, TSubController subController) {
    InitializeControlController(gameManager, subController);
    name = "Panel (Initialized)";
  }
  public void InitializePanelController(global::GameManager gameManager, TSubController subController, UnityEngine.Rect targetRect) {
    InitializeControlController(gameManager, subController, targetRect);
    name = "Panel (Initialized)";
  }
  public void SetBorder(int width, Telmetra.StarDynasties.Engine.Utility.RGBColor color) {
    SetBorder(ref BorderImage, width, color);
  }
  /// <summary>
  /// The image field is taken by ref so ScrollablePanelController can keep its own border field and
  /// still reuse this logic; the border is created under this panel's GameObject.
  /// </summary>
  public void SetBorder(ref UnityEngine.UI.Image borderImage, int width, Telmetra.StarDynasties.Engine.Utility.RGBColor color) {
    // A width of zero hides any existing border but keeps it for later reuse; if there is no
    // border yet, there is nothing to do.
    if (width == 0) {
      if (borderImage != null) {
        borderImage.gameObject.SetActive(false);
      }
      return;
    }
    // The border is created once and stretched over the whole panel; later calls reactivate or
    // restyle it.
    if (borderImage == null) {
      borderImage = UIFactory.CreateWithComponent<UnityEngine.UI.Image>(gameObject);
      borderImage.gameObject.name = "Border";
      UIFactory.SetCustomStretch(borderImage.gameObject, 0f, 0f, 1f, 1f);
    } else if (!borderImage.gameObject.activeSelf) {
      borderImage.gameObject.SetActive(true);
    }
    // Width 1 picks the thin sprite, and any other non-zero value (e.g. 3 or -1) picks the regular
    // one; the value sets no thickness beyond this choice.
    UnityEngine.Sprite borderSprite = width == 1 ? UIFactory.Instance.TooltipBorderSpriteThin : UIFactory.Instance.TooltipBorderSprite;
    // The Sliced type keeps the sprite's edges unstretched while the border fills the panel.
    GeneralExtensions.SetConcise(borderImage, ViewExtensions.ToColor(color), borderSprite, null, UnityEngine.UI.Image.Type.Sliced);
    // The border is not a raycast target, so the overlay does not block clicks on the controls
    // beneath it.
    borderImage.raycastTarget = false;
  }
  public void SetBackgroundColor(Telmetra.StarDynasties.Engine.Utility.RGBColor color) {
    SetBackgroundColor(gameObject, color);
  }
  /// <summary>
  /// The Image is given no sprite, so the colour fills the object's rectangle flat.
  /// </summary>
  public void SetBackgroundColor(UnityEngine.GameObject gameObj, Telmetra.StarDynasties.Engine.Utility.RGBColor color) {
    GeneralExtensions.SetConcise(GeneralExtensions.GetAddComponent<UnityEngine.UI.Image>(gameObj), ViewExtensions.ToColor(color), null, null, UnityEngine.UI.Image.Type.Simple);
  }
  /// <summary>
  /// Adds the tooltip component on first use; it needs GameManager, so the panel must already be
  /// initialized.
  /// </summary>
  private void EnsureTooltipController() {
    if (TooltipController == null) {
      TooltipController = gameObject.AddComponent<TooltipController>();
      TooltipController.InitializeTooltipController(GameManager);
    }
  }
  /// <summary>
  /// control must be an ExtendedBehaviour or the cast throws InvalidCastException; the tooltip is
  /// keyed by that control's GameObject.
  /// </summary>
  public void SetTooltip(Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController control, Telmetra.StarDynasties.Engine.Views.ViewBase entity) {
    EnsureTooltipController();
    TooltipController.SetTooltip(((ExtendedBehaviour)control).gameObject, entity);
  }
  public void SetTooltip(Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController control, Telmetra.StarDynasties.Engine.Text.LazyText tooltipText) {
    EnsureTooltipController();
    TooltipController.SetTooltipText(((ExtendedBehaviour)control).gameObject, tooltipText, false);
  }
  public void ClearTooltip(Telmetra.StarDynasties.Engine.UI.Interfaces.IControlController control) {
    // If no tooltip was ever set, there is nothing to clear.
    if (TooltipController != null) {
      TooltipController.ClearTooltip(((ExtendedBehaviour)control).gameObject);
    }
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelController AddPanel(Telmetra.StarDynasties.Engine.UI.Interfaces.IPanelSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    PanelController panel = UIFactory.CreateWithComponent<PanelController>(gameObject);
    // The panel is recorded before it is initialized, so EntitySet reaches it.
    PanelControllerList.Add(panel);
    panel.InitializePanelController(GameManager, subController, ViewExtensions.ToRect(rect));
    return panel;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IScrollablePanelController AddScrollablePanel(Telmetra.StarDynasties.Engine.UI.Interfaces.IScrollablePanelSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    // Not recorded in PanelControllerList, so EntitySet does not reach into scrollable panels.
    ScrollablePanelController panel = UIFactory.CreateWithComponent<ScrollablePanelController>(gameObject);
    panel.InitializeScrollablePanelController(GameManager, subController, ViewExtensions.ToRect(rect));
    return panel;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterCardController AddCharacterCard(Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterCardSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    ExternalCharacterCardController card = UIFactory.CreateWithComponent<ExternalCharacterCardController>(gameObject);
    card.InitializeExternalCharacterCardController(GameManager, subController, ViewExtensions.ToRect(rect));
    return card;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IEntityCardController AddEntityCard(Telmetra.StarDynasties.Engine.UI.Interfaces.IEntityCardSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    ExternalEntityCardController card = UIFactory.CreateWithComponent<ExternalEntityCardController>(gameObject);
    card.InitializeExternalEntityCardController(GameManager, subController, ViewExtensions.ToRect(rect));
    return card;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterRibbonController AddCharacterRibbon(Telmetra.StarDynasties.Engine.UI.Interfaces.ICharacterRibbonSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    ExternalCharacterRibbonController ribbon = UIFactory.CreateWithComponent<ExternalCharacterRibbonController>(gameObject);
    ribbon.InitializeExternalCharacterRibbonController(GameManager, subController, ViewExtensions.ToRect(rect));
    return ribbon;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ILabelController AddLabel(Telmetra.StarDynasties.Engine.UI.Interfaces.ILabelSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect, Telmetra.StarDynasties.Engine.UI.TextType type, Telmetra.StarDynasties.Engine.UI.TextAdjustment adjustment) {
    ExternalTextRenderer label = UIFactory.CreateWithComponent<ExternalTextRenderer>(gameObject);
    label.InitializeExternalTextRenderer(GameManager, subController, ViewExtensions.ToRect(rect), type, adjustment);
    return label;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IImageController AddImage(Telmetra.StarDynasties.Engine.UI.Interfaces.IImageSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    ImageController image = UIFactory.CreateWithComponent<ImageController>(gameObject);
    image.InitializeImageController(GameManager, subController, ViewExtensions.ToRect(rect));
    return image;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IListController AddList(Telmetra.StarDynasties.Engine.UI.Interfaces.IListSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect, float margin) {
    ExternalListController list = UIFactory.CreateWithComponent<ExternalListController>(gameObject);
    // Recorded so EntitySet can scroll it back to the top.
    ExternalListControllerList.Add(list);
    list.InitializeExternalListController(GameManager, subController, ViewExtensions.ToRect(rect), margin);
    return list;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IToggleController AddToggle(Telmetra.StarDynasties.Engine.UI.Interfaces.IToggleSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    ExternalToggleController toggle = UIFactory.CreateWithComponent<ExternalToggleController>(gameObject);
    toggle.InitializeExternalToggleController(GameManager, subController, ViewExtensions.ToRect(rect));
    return toggle;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.ISliderController AddSlider(Telmetra.StarDynasties.Engine.UI.Interfaces.ISliderSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    ExternalSliderController slider = UIFactory.CreateWithComponent<ExternalSliderController>(gameObject);
    slider.InitializeExternalSliderController(GameManager, subController, ViewExtensions.ToRect(rect));
    return slider;
  }
  public Telmetra.StarDynasties.Engine.UI.Interfaces.IButtonController AddButton(Telmetra.StarDynasties.Engine.UI.Interfaces.IButtonSubController subController, Telmetra.StarDynasties.Engine.UI.UIRect rect) {
    ExternalButtonController button = UIFactory.CreateWithComponent<ExternalButtonController>(gameObject);
    button.InitializeExternalButtonController(GameManager, subController, ViewExtensions.ToRect(rect));
    return button;
  }
  /// <summary>
  /// Resets the panel for a newly set entity: each tracked list scrolls to row 0, then each child
  /// panel does the same, so a tree of nested panels is reset depth-first.
  /// </summary>
  public void EntitySet() {
    foreach (ExternalListController list in ExternalListControllerList) {
      list.ScrollToRow(0f);
    }
    foreach (PanelController panel in PanelControllerList) {
      panel.EntitySet();
    }
  }
}
