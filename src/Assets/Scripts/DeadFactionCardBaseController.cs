/// <summary>
/// Builds a clickable card that stands for a faction: a dimmed ankh emblem over a dark diagonal
/// background, with a highlighted border. Awake builds the visuals.
/// InitializeDeadFactionCardBaseController must run next to supply GameManager and the click and
/// tooltip flags, and Set supplies the faction that later clicks and tooltips refer to. A click
/// first raises CardClicked so subscribers can cancel it, and only then hands the faction to
/// EntityViewManager.
/// </summary>
internal class DeadFactionCardBaseController : ExtendedBehaviour, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IEventSystemHandler {
  private static readonly UnityEngine.Color BackgroundColor = new UnityEngine.Color(0.125f, 0.125f, 0.125f);
  private static readonly UnityEngine.Color EmblemColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
  private TooltipController TooltipController;
  private global::GameManager GameManager;
  private bool IsClickable;
  private bool IsTooltipped;
  private Telmetra.StarDynasties.Engine.Views.FactionView Faction;
  public DeadFactionCardBaseController () {}
  public event Telmetra.StarDynasties.Engine.Memory.DisposableEventHandler<global::EntityClickedEventArgs> CardClicked;
  private void Awake() {
    name = "Dead Faction Card Base";
    GeneralExtensions.GetAddComponent<UnityEngine.RectTransform>(gameObject);
    TooltipController = gameObject.AddComponent<TooltipController>();
    GeneralExtensions.SetConcise(gameObject.AddComponent<UnityEngine.UI.Image>(), BackgroundColor, MainManager.ResourceManager.GetImage("portrait_diagonal_background"), null, UnityEngine.UI.Image.Type.Simple);
    UnityEngine.UI.Image emblem = GeneralExtensions.SetConcise(UIFactory.CreateWithComponent<UnityEngine.UI.Image>("Emblem", gameObject), EmblemColor, MainManager.ResourceManager.GetImage("ankh"), null, UnityEngine.UI.Image.Type.Simple);
    // The emblem is taken out of raycasts so that pointer events land on the card's own Image,
    // which receives the click, enter and exit callbacks.
    emblem.raycastTarget = false;
    UIFactory.SetCustomStretch(emblem.gameObject, 0f, 0f, 1f, 1f);
    UIFactory.AddBorder(gameObject, true, ViewExtensions.ToColor(Telmetra.StarDynasties.Engine.UI.ColorLibrary.UIHighlightedDarker));
  }
  public void InitializeDeadFactionCardBaseController(global::GameManager gameManager, bool isClickable = true, bool isTooltipped = true) {
    GameManager = gameManager;
    IsClickable = isClickable;
    IsTooltipped = isTooltipped;
    // The tooltip component is added in Awake, so this call only works after Awake has run.
    TooltipController.InitializeTooltipController(gameManager);
  }
  public void Set(Telmetra.StarDynasties.Engine.Views.FactionView faction) {
    // Until this is called Faction is null, and clicks or tooltips pass null along.
    Faction = faction;
  }
  public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
    if (!IsClickable) {
      return;
    }
    // With no subscribers the click is always handled; with subscribers, any one that sets
    // CancelRequested stops the default HandleClick.
    bool handleClick = true;
    if (CardClicked != null) {
      // args is disposed when the block ends, so handlers must not keep it after they return;
      // CancelRequested is read before that happens.
      using (global::EntityClickedEventArgs args = global::EntityClickedEventArgs.Get(Faction, eventData)) {
        CardClicked(this, args);
        handleClick = !args.CancelRequested;
      }
    }
    if (handleClick) {
      GameManager.EntityViewManager.HandleClick(Faction, eventData);
    }
  }
  public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
    if (IsTooltipped) {
      TooltipController.Show((Telmetra.StarDynasties.Engine.Views.ViewBase)Faction);
    }
  }
  /// <summary>
  /// Unlike enter, exit is not gated by IsTooltipped, so a tooltip shown earlier is hidden whatever
  /// the flag's value.
  /// </summary>
  public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData) {
    TooltipController.Hide();
  }
}
