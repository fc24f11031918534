/// <summary>
/// Sizes a title-and-body tooltip through Unity's layout system rather than by measuring text
/// directly. Awake gives the root a background, a border and a vertical layout with 8-unit padding
/// and 10-unit spacing, then adds the two renderers. InitializeTextTooltip gives both renderers the
/// Title text type. SetText lets a ContentSizeFitter drive the height, then widens the box from 150
/// in 20% steps until it is at least 1.5 times as wide as tall or widening stops changing the
/// height. A result over 800 by 500 removes the fitter and clamps the size, optionally prepending a
/// click-to-expand notice.
/// </summary>
internal class TextTooltip : PooledBehaviour
{
  private TextRenderer Title;
  private TextRenderer Body;

  private void Awake()
  {
    ((UnityEngine.Object) this.gameObject).name = "Text Tooltip";
    this.gameObject.AddComponent<UnityEngine.RectTransform>();
    UIFactory.AddTooltipBackground(this.gameObject);
    UIFactory.AddTextBackground(this.gameObject);
    UIFactory.AddBorder(this.gameObject);
    UIFactory.AddLayoutGroup<UnityEngine.UI.VerticalLayoutGroup>(this.gameObject, new UnityEngine.RectOffset(8, 8, 8, 8), UnityEngine.TextAnchor.UpperLeft, true, true, true, true, 10f);
    this.Title = UIFactory.CreateWithComponent<TextRenderer>(this.gameObject);
    this.Body = UIFactory.CreateWithComponent<TextRenderer>(this.gameObject);
  }

  public void InitializeTextTooltip(GameManager gameManager)
  {
    this.Title.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.Title, TMPro.TextAlignmentOptions.TopLeft);
    this.Body.InitializeTextRenderer(gameManager, Telmetra.StarDynasties.Engine.UI.TextType.Title, TMPro.TextAlignmentOptions.TopLeft);
  }

  public void SetText(Telmetra.StarDynasties.Engine.Text.LazyText title, Telmetra.StarDynasties.Engine.Text.LazyText body, bool canClickToExpand)
  {
    // The fitter controls only the height, so the loop below can set the width by hand and read
    // back the resulting height.
    UIFactory.AddContentSizeFitter(this.gameObject, UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained, UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize);
    ((UnityEngine.Object) this.gameObject).name = "Text Tooltip" + (title == null ? string.Empty : " (" + title.ToString() + ")");
    // A title whose text is empty is treated the same as a missing one and hides its renderer.
    if (title == null || title.ToString().Length == 0)
    {
      ((UnityEngine.Component) this.Title).gameObject.SetActive(false);
    }
    else
    {
      ((UnityEngine.Component) this.Title).gameObject.SetActive(true);
      this.Title.SetText(title);
    }
    if (body == null || body.ToString().Length == 0)
    {
      ((UnityEngine.Component) this.Body).gameObject.SetActive(false);
    }
    else
    {
      ((UnityEngine.Component) this.Body).gameObject.SetActive(true);
      this.Body.SetText(body);
    }
    UnityEngine.RectTransform transform = (UnityEngine.RectTransform) this.gameObject.transform;
    // Each call starts from 150 by 150, and the rebuild makes the fitter apply the preferred
    // height before the ratio is read.
    UIFactory.SetSize(this.gameObject, 150f, 150f);
    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(transform);
    bool heightChanged = true;
    // Widths grow as 150, 180, 216, 259.2 and so on. The loop sets no upper width limit, so large
    // text is clamped afterwards.
    while (heightChanged && (double) transform.rect.width / (double) transform.rect.height < 1.5)
    {
      float height = transform.rect.height;
      transform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, transform.rect.width * 1.2f);
      UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(transform);
      // An unchanged height means extra width no longer changes the line wrapping, so further
      // widening would never reach the ratio.
      heightChanged = transform.rect.height != height;
    }
    // A fitted size within 800 by 500 is kept as it is.
    if ((double) transform.rect.height <= 500.0 && (double) transform.rect.width <= 800.0)
      return;
    if (canClickToExpand)
      this.Body.SetText(Telmetra.StarDynasties.Engine.Text.LazyTextAppendFormattedExtensions.AppendNegative(Telmetra.StarDynasties.Engine.Text.LazyText.Get((object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null, (object) null), "CLICK TO SEE THE FULL TOOLTIP TEXT" + System.Environment.NewLine + System.Environment.NewLine).Append(body));
    // Without the fitter the height is no longer pulled back to the preferred size, so the clamp
    // below holds.
    UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject.GetComponent<UnityEngine.UI.ContentSizeFitter>());
    // Each axis is clamped on its own to 800 wide and 500 tall.
    UIFactory.SetSize(this.gameObject, UnityEngine.Mathf.Min(transform.rect.width, 800f), UnityEngine.Mathf.Min(transform.rect.height, 500f));
    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(transform);
  }
}
