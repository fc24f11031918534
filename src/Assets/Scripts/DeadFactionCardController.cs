/// <summary>
/// Wraps the square faction card in a wider 144×128 reference frame and relays its click event to
/// its own subscribers. Awake creates and places the inner card and subscribes to it, OnDestroy
/// unsubscribes, and initialization and Set pass straight through.
/// </summary>
internal class DeadFactionCardController : ExtendedBehaviour {
  private static readonly UnityEngine.Vector2 RefSize = new UnityEngine.Vector2(144f, 128f);
  /// <summary>
  /// 144 / 128 = 1.125, the width-to-height ratio callers can use when sizing this card.
  /// </summary>
  public static readonly float AspectRatio = RefSize.x / RefSize.y;
  private static readonly UnityEngine.Rect RefRect = new UnityEngine.Rect(UnityEngine.Vector2.zero, RefSize);
  /// <summary>
  /// A 128×128 square starting 16 units in, so 16 + 128 = 144 leaves an equal 16-unit gap on each
  /// side.
  /// </summary>
  private static readonly UnityEngine.Rect RefBaseCardRect = new UnityEngine.Rect(16f, 0f, RefSize.y, RefSize.y);
  private DeadFactionCardBaseController BaseCard;
  public DeadFactionCardController () {}
  public event Telmetra.StarDynasties.Engine.Memory.DisposableEventHandler<global::EntityClickedEventArgs> CardClicked;
  private void Awake() {
    name = "Domain Card";
    BaseCard = UIFactory.CreateWithComponent<DeadFactionCardBaseController>(gameObject);
    UIFactory.SetCustomStretch(BaseCard.gameObject, RefRect, RefBaseCardRect);
    BaseCard.CardClicked += BaseCard_CardClicked;
  }
  public void InitializeDeadFactionCardController(global::GameManager gameManager, bool isClickable = true, bool isTooltipped = true) {
    BaseCard.InitializeDeadFactionCardBaseController(gameManager, isClickable, isTooltipped);
  }
  private void OnDestroy() {
    BaseCard.CardClicked -= BaseCard_CardClicked;
  }
  private void BaseCard_CardClicked(object sender, global::EntityClickedEventArgs eventArgs) {
    // This runs inside the inner card's invocation, so a subscriber here that sets CancelRequested
    // also stops the inner card's default click handling.
    if (!eventArgs.CancelRequested && CardClicked != null) {
      CardClicked(this, eventArgs);
    }
  }
  public void Set(Telmetra.StarDynasties.Engine.Views.FactionView faction) {
    BaseCard.Set(faction);
  }
}
