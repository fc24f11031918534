/// <summary>
/// A pooled UI bar whose fill covers a fraction of its rect, set by a value clamped to [-1, 1],
/// growing from the left or bottom edge or from the middle. Awake builds the background, border and
/// bar images and a layout element, then applies defaults through OnPoolGet. Every property setter
/// stores its field and reruns SetValue, so the fill and colors redraw at once. Pointer enter and
/// exit are forwarded as events, with the game object as sender.
/// </summary>
internal class BarController : PooledBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IEventSystemHandler
{
  private UnityEngine.UI.Image BackgroundImage;
  private UnityEngine.UI.Image BorderImage;
  private UnityEngine.GameObject Bar;
  private UnityEngine.UI.Image BarImage;
  /// <summary>
  /// Always held clamped to [-1, 1] by SetValue.
  /// </summary>
  private float _Value;
  private bool _IsVertical;
  private bool _IsShowingBorder;
  private UnityEngine.Color _Color;
  private UnityEngine.Color _BackgroundColor;
  private UnityEngine.Color _BorderColor;
  private UnityEngine.Color _ColorIfNegative;
  private UnityEngine.Color _BorderColorIfNegative;
  private UnityEngine.Color _BorderColorIfZero;
  private BarController.ZeroPointEnum _ZeroPoint;

  public UnityEngine.UI.LayoutElement LayoutElement { get; private set; }

  public float Value
  {
    get
    {
      return this._Value;
    }
    set
    {
      this.SetValue(value);
    }
  }

  public bool IsVertical
  {
    get
    {
      return this._IsVertical;
    }
    set
    {
      this._IsVertical = value;
      this.SetValue(this._Value);
    }
  }

  public bool IsShowingBorder
  {
    get
    {
      return this._IsShowingBorder;
    }
    set
    {
      this._IsShowingBorder = value;
      this.SetValue(this._Value);
    }
  }

  public BarController.ZeroPointEnum ZeroPoint
  {
    get
    {
      return this._ZeroPoint;
    }
    set
    {
      this._ZeroPoint = value;
      this.SetValue(this._Value);
    }
  }

  public UnityEngine.Color Color
  {
    get
    {
      return this._Color;
    }
    set
    {
      this._Color = value;
      this.SetValue(this._Value);
    }
  }

  public UnityEngine.Color BackgroundColor
  {
    get
    {
      return this._BackgroundColor;
    }
    set
    {
      this._BackgroundColor = value;
      this.SetValue(this._Value);
    }
  }

  public UnityEngine.Color BorderColor
  {
    get
    {
      return this._BorderColor;
    }
    set
    {
      this._BorderColor = value;
      this.SetValue(this._Value);
    }
  }

  public UnityEngine.Color ColorIfNegative
  {
    get
    {
      return this._ColorIfNegative;
    }
    set
    {
      this._ColorIfNegative = value;
      this.SetValue(this._Value);
    }
  }

  public UnityEngine.Color BorderColorIfNegative
  {
    get
    {
      return this._BorderColorIfNegative;
    }
    set
    {
      this._BorderColorIfNegative = value;
      this.SetValue(this._Value);
    }
  }

  public UnityEngine.Color BorderColorIfZero
  {
    get
    {
      return this._BorderColorIfZero;
    }
    set
    {
      this._BorderColorIfZero = value;
      this.SetValue(this._Value);
    }
  }

  public event PointerEventHandler PointerEntered;

  public event PointerEventHandler PointerExited;

  private void Awake()
  {
    if ((UnityEngine.Object) this.gameObject.GetComponent<UnityEngine.RectTransform>() == (UnityEngine.Object) null)
      this.gameObject.AddComponent<UnityEngine.RectTransform>();
    this.BackgroundImage = this.gameObject.AddComponent<UnityEngine.UI.Image>();
    UnityEngine.GameObject gameObject = UIFactory.CreateEmpty("Border", this.gameObject);
    this.BorderImage = gameObject.AddComponent<UnityEngine.UI.Image>();
    // The sliced border sprite is stretched over the whole rect.
    this.BorderImage.SetConcise(UnityEngine.Color.white, MainManager.ResourceManager.GetImage("border1px"), (UnityEngine.Material) null, UnityEngine.UI.Image.Type.Sliced);
    UIFactory.SetCustomStretch(gameObject, 0.0f, 0.0f, 1f, 1f);
    this.Bar = UIFactory.CreateEmpty("Bar", this.gameObject);
    this.BarImage = this.Bar.AddComponent<UnityEngine.UI.Image>();
    this.LayoutElement = this.gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
    // Reusing OnPoolGet makes a new bar and a reused bar start the same. The components above must
    // exist first, because SetValue uses them.
    this.OnPoolGet();
  }

  public override void OnPoolGet()
  {
    base.OnPoolGet();
    // Fields are set directly rather than through the properties, avoiding a redraw per
    // assignment. The single SetValue(0) below redraws once.
    this._IsVertical = false;
    this._IsShowingBorder = true;
    this._ZeroPoint = BarController.ZeroPointEnum.LeftBottom;
    this._Color = ColorManager.Highlight;
    this._BackgroundColor = UnityEngine.Color.black;
    this._BorderColor = ColorManager.Highlight.Darken(0.5f);
    this._ColorIfNegative = ColorManager.HighlightNegative;
    this._BorderColorIfNegative = ColorManager.HighlightNegative.Darken(0.5f);
    this._BorderColorIfZero = ColorManager.Highlight.Darken(0.5f);
    this.SetValue(0.0f);
    this.LayoutElement.minWidth = 0.0f;
    this.LayoutElement.minHeight = 0.0f;
    this.LayoutElement.preferredWidth = 0.0f;
    this.LayoutElement.preferredHeight = 0.0f;
    // Maximum flexibility lets the bar take all spare space in its layout group.
    this.LayoutElement.flexibleWidth = float.MaxValue;
    this.LayoutElement.flexibleHeight = float.MaxValue;
    this.BackgroundImage.enabled = true;
    this.LayoutElement.enabled = true;
  }

  private void SetValue(float value)
  {
    this.BackgroundImage.SetConcise(this._BackgroundColor, (UnityEngine.Sprite) null, (UnityEngine.Material) null, UnityEngine.UI.Image.Type.Simple);
    // For example, 1.7 becomes 1 and -3 becomes -1.
    this._Value = System.Math.Max(-1f, System.Math.Min(1f, value));
    // In LeftBottom mode the fill runs from the edge over |value|, so -0.3 and 0.3 fill 30% and
    // differ only in color. In Middle mode value*0.5+0.5 marks one end and 0.5 the other: 0.4
    // spans 0.5 to 0.7, and -0.4 spans 0.3 to 0.5.
    if (this._ZeroPoint == BarController.ZeroPointEnum.LeftBottom)
    {
      if (this._IsVertical)
        UIFactory.SetCustomStretch(this.Bar, 0.0f, 0.0f, 1f, System.Math.Abs(this._Value));
      else
        UIFactory.SetCustomStretch(this.Bar, 0.0f, 0.0f, System.Math.Abs(this._Value), 1f);
    }
    else if (this._IsVertical)
      UIFactory.SetCustomStretch(this.Bar, 0.0f, System.Math.Min(0.5f, (float) ((double) this._Value * 0.5 + 0.5)), 1f, System.Math.Max(0.5f, (float) ((double) this._Value * 0.5 + 0.5)));
    else
      UIFactory.SetCustomStretch(this.Bar, System.Math.Min(0.5f, (float) ((double) this._Value * 0.5 + 0.5)), 0.0f, System.Math.Max(0.5f, (float) ((double) this._Value * 0.5 + 0.5)), 1f);
    ((UnityEngine.Component) this.BorderImage).gameObject.SetActive(this._IsShowingBorder);
    // At zero the fill has no width in either mode, so only the border color changes there.
    if ((double) this._Value > 0.0)
    {
      this.BarImage.color = this._Color;
      // A hidden border keeps its old color. Showing it again reruns SetValue, which recolors it.
      if (!this._IsShowingBorder)
        return;
      this.BorderImage.color = this._BorderColor;
    }
    else if ((double) this._Value < 0.0)
    {
      this.BarImage.color = this._ColorIfNegative;
      if (!this._IsShowingBorder)
        return;
      this.BorderImage.color = this._BorderColorIfNegative;
    }
    else
    {
      if (!this._IsShowingBorder)
        return;
      this.BorderImage.color = this._BorderColorIfZero;
    }
  }

  public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
  {
    // Nothing is raised when no handler is subscribed.
    if (this.PointerEntered == null)
      return;
    this.PointerEntered((object) this.gameObject, eventData);
  }

  public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
  {
    if (this.PointerExited == null)
      return;
    this.PointerExited((object) this.gameObject, eventData);
  }

  public enum ZeroPointEnum
  {
    /// <summary>
    /// Fills from the left edge, or from the bottom when vertical.
    /// </summary>
    LeftBottom,
    /// <summary>
    /// Fills from the center toward the right or top for positive values, and toward the left or
    /// bottom for negative ones.
    /// </summary>
    Middle,
  }
}
