/// <summary>
/// Sets the preferred height to the current width divided by AspectRatio; for example, a width of
/// 200 and a ratio of 2 give 100.
/// </summary>
internal class AspectLayoutElement : UnityEngine.UI.LayoutElement
{
  public float AspectRatio;

  public override void CalculateLayoutInputVertical()
  {
    float width = ((UnityEngine.RectTransform) this.gameObject.transform).rect.width;
    this.minWidth = 0.0f;
    this.preferredHeight = width / this.AspectRatio;
    this.flexibleWidth = 0.0f;
  }
}
