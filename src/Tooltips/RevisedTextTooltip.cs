/// <summary>
/// Shows an optional title and body inside a window frame and sizes it by measuring the text at
/// shrinking widths until the box is no wider than about 1.78:1, too tall, or narrow. Awake builds
/// the window and its two text renderers. InitializeRevisedTextTooltip must run before SetText,
/// because it sets up the window and the renderers' text styles and margins. SetText fills and
/// shows or hides each part, runs the width search and sizes the root and both parts. If the text
/// cannot fit within MaxSize.y, the tooltip is clamped to MaxSize and can gain a click-to-expand
/// notice.
/// </summary>
internal class RevisedTextTooltip : PooledBehaviour
{
  private const float Margin = 8f;
  /// <summary>
  /// Each search step keeps 93.75% of the width: 1000, then 937.5, then about 878.9, and so on.
  /// </summary>
  private const float WidthSearchMultiplier = 0.9375f;
  private const float MinWidth = 160f;
  private static readonly UnityEngine.Vector2 MaxSize = new UnityEngine.Vector2(1000f, 650f);
  private WindowController Window;
  private TextRenderer TitleText;
  private TextRenderer BodyText;

  private void Awake()
  {
    this.gameObject.name = "Text Tooltip";
    this.gameObject.AddComponent<UnityEngine.RectTransform>();
    this.Window = UIFactory.CreateWithComponent<WindowController>(this.gameObject);
    UIFactory.SetCustomStretch(this.Window.gameObject, 0.0f, 0.0f, 1f, 1f);
    this.Window.Content.AddComponent<UnityEngine.UI.Image>().SetConcise(new UnityEngine.Color(0.0f, 0.0f, 0.0f, 0.5f), (UnityEngine.Sprite) null, (UnityEngine.Material) null, UnityEngine.UI.Image.Type.Simple);
    this.TitleText = UIFactory.CreateWithComponent<TextRenderer>(this.Window.Content);
    this.BodyText = UIFactory.CreateWithComponent<TextRenderer>(this.Window.Content);
  }

  public void InitializeRevisedTextTooltip(GameManager gameManager)
  {
    this.Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Simple, true, false);
    this.TitleText.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.WindowTitle, TMPro.TextAlignmentOptions.TopLeft);
    this.TitleText.margin = new UnityEngine.Vector4(Margin, Margin, Margin, Margin);
    this.BodyText.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.Normal, TMPro.TextAlignmentOptions.TopLeft);
    this.BodyText.margin = new UnityEngine.Vector4(Margin, Margin, Margin, Margin);
  }

  public void SetText(Telmetra.StarDynasties.Engine.Text.LazyText title, Telmetra.StarDynasties.Engine.Text.LazyText body, bool canClickToExpand)
  {
    this.gameObject.name = string.Format("Text Tooltip ({0})", title == null ? string.Empty : title.ToString());
    bool hasTitle = title != null && !title.IsEmpty;
    this.TitleText.gameObject.SetActive(hasTitle);
    if (hasTitle)
      this.TitleText.SetText(title);
    bool hasBody = body != null && !body.IsEmpty;
    this.BodyText.gameObject.SetActive(hasBody);
    if (hasBody)
      this.BodyText.SetText(body);
    // Starting one step above MaxSize.x makes the first pass measure at exactly 1000 (1000 /
    // 0.9375 * 0.9375).
    float x = MaxSize.x / WidthSearchMultiplier;
    float preferredHeight;
    UnityEngine.Vector2 titleSize;
    UnityEngine.Vector2 bodySize;
    do
    {
      x *= WidthSearchMultiplier;
      // A hidden part measures as zero, so it adds nothing to the summed height.
      titleSize = hasTitle ? this.TitleText.GetPreferredValues(x, 24f) : new UnityEngine.Vector2(0.0f, 0.0f);
      bodySize = hasBody ? this.BodyText.GetPreferredValues(x, 24f) : new UnityEngine.Vector2(0.0f, 0.0f);
      preferredHeight = titleSize.y + bodySize.y;
    }
    while (preferredHeight <= MaxSize.y && x / preferredHeight > 1.78f && x > MinWidth);
    if (preferredHeight <= MaxSize.y)
    {
      // The extra 16 is the left and right Margin of 8 each.
      float width = x + 16f;
      float titleHeight = hasTitle ? titleSize.y : 0.0f;
      float bodyHeight = hasBody ? bodySize.y : 0.0f;
      UIFactory.SetSize(this.gameObject, width, titleHeight + bodyHeight);
      UIFactory.SetSize(this.TitleText.gameObject, width, titleHeight);
      UIFactory.SetSize(this.BodyText.gameObject, width, bodyHeight);
    }
    else
    {
      // Only the body gets the notice; the title keeps its text.
      if (canClickToExpand)
      {
        this.BodyText.SetText(Telmetra.StarDynasties.Engine.Text.LazyText.Get((object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null).AppendInColor(UnityEngine.Color.white, (object) ("CLICK TO SEE THE FULL TOOLTIP TEXT" + System.Environment.NewLine + System.Environment.NewLine)).Append(body));
      }
      UIFactory.SetSize(this.gameObject, MaxSize);
      // The title is capped so that at least 24 units of MaxSize.y stay free, and the body takes
      // whatever height is left.
      float titleHeight = System.Math.Min(titleSize.y + Margin, MaxSize.y - 24f);
      float bodyHeight = System.Math.Min(bodySize.y + Margin, MaxSize.y - titleHeight);
      UIFactory.SetSize(this.TitleText.gameObject, MaxSize.x, titleHeight);
      UIFactory.SetSize(this.BodyText.gameObject, MaxSize.x, bodyHeight);
    }
  }
}
