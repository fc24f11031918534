internal class RevisedTextTooltip : PooledBehaviour
{
  private const float Margin = 8f;
  private const float WidthSearchMultiplier = 0.9375f;
  private const float MinWidth = 160f;
  private static readonly UnityEngine.Vector2 MaxSize = new UnityEngine.Vector2(1000f, 650f);
  private WindowController Window;
  private TextRenderer TitleText;
  private TextRenderer BodyText;

  private void Awake()
  {
    ((UnityEngine.Object) this.gameObject).name = "Text Tooltip";
    this.gameObject.AddComponent<UnityEngine.RectTransform>();
    this.Window = UIFactory.CreateWithComponent<WindowController>(this.gameObject);
    UIFactory.SetCustomStretch(((UnityEngine.Component) this.Window).gameObject, 0.0f, 0.0f, 1f, 1f);
    this.Window.Content.AddComponent<UnityEngine.UI.Image>().SetConcise(new UnityEngine.Color(0.0f, 0.0f, 0.0f, 0.5f), (UnityEngine.Sprite) null, (UnityEngine.Material) null, UnityEngine.UI.Image.Type.Simple);
    this.TitleText = UIFactory.CreateWithComponent<TextRenderer>(this.Window.Content);
    this.BodyText = UIFactory.CreateWithComponent<TextRenderer>(this.Window.Content);
  }

  public void InitializeRevisedTextTooltip(GameManager gameManager)
  {
    this.Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Simple, true, false);
    this.TitleText.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.WindowTitle, TMPro.TextAlignmentOptions.TopLeft);
    this.TitleText.margin = new UnityEngine.Vector4(8f, 8f, 8f, 8f);
    this.BodyText.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.Normal, TMPro.TextAlignmentOptions.TopLeft);
    this.BodyText.margin = new UnityEngine.Vector4(8f, 8f, 8f, 8f);
  }

  public void SetText(Telmetra.StarDynasties.Engine.Text.LazyText title, Telmetra.StarDynasties.Engine.Text.LazyText body, bool canClickToExpand)
  {
    ((UnityEngine.Object) this.gameObject).name = string.Format("Text Tooltip ({0})", (object) ((object) title == null ? string.Empty : ((object) title).ToString()));
    bool flag1 = title != null && !title.IsEmpty;
    ((UnityEngine.Component) this.TitleText).gameObject.SetActive(flag1);
    if (flag1)
      this.TitleText.SetText(title);
    bool flag2 = body != null && !body.IsEmpty;
    ((UnityEngine.Component) this.BodyText).gameObject.SetActive(flag2);
    if (flag2)
      this.BodyText.SetText(body);
    float x = MaxSize.x / 0.9375f;
    float preferredHeight;
    UnityEngine.Vector2 vector2_1;
    UnityEngine.Vector2 vector2_2;
    do
    {
      x *= 0.9375f;
      vector2_1 = flag1 ? this.TitleText.GetPreferredValues(x, 24f) : new UnityEngine.Vector2(0.0f, 0.0f);
      vector2_2 = flag2 ? this.BodyText.GetPreferredValues(x, 24f) : new UnityEngine.Vector2(0.0f, 0.0f);
      preferredHeight = vector2_1.y + vector2_2.y;
    }
    while (preferredHeight <= MaxSize.y && x / preferredHeight > 1.78f && x > MinWidth);
    if ((double) preferredHeight <= (double) MaxSize.y)
    {
      float width = x + 16f;
      float height1 = flag1 ? vector2_1.y : 0.0f;
      float height2 = flag2 ? vector2_2.y : 0.0f;
      UIFactory.SetSize(this.gameObject, width, height1 + height2);
      UIFactory.SetSize(((UnityEngine.Component) this.TitleText).gameObject, width, height1);
      UIFactory.SetSize(((UnityEngine.Component) this.BodyText).gameObject, width, height2);
    }
    else
    {
      if (canClickToExpand)
      {
        this.BodyText.SetText(Telmetra.StarDynasties.Engine.Text.LazyText.Get((object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null).AppendInColor(UnityEngine.Color.white, (object) ("CLICK TO SEE THE FULL TOOLTIP TEXT" + System.Environment.NewLine + System.Environment.NewLine)).Append(body));
      }
      UIFactory.SetSize(this.gameObject, MaxSize);
      float height1 = System.Math.Min(vector2_1.y + 8f, MaxSize.y - 24f);
      float height2 = System.Math.Min(vector2_2.y + 8f, MaxSize.y - height1);
      UIFactory.SetSize(((UnityEngine.Component) this.TitleText).gameObject, MaxSize.x, height1);
      UIFactory.SetSize(((UnityEngine.Component) this.BodyText).gameObject, MaxSize.x, height2);
    }
  }
}
