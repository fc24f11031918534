/*
 * Shows a small "PLEASE WAIT" box near the top middle of the screen. It fades in over 0.2 seconds
 * each time it is enabled and does not catch clicks.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable RedundantNameQualifier
// ReSharper disable once CheckNamespace

internal class PleaseWaitPanelController : ExtendedBehaviour
{
  #region Constants

  private static readonly Vector2 Size = new Vector2(200, 48);

  #endregion

  #region Instance fields

  private CanvasGroup CanvasGroup;

  private float ActiveTime;

  #endregion

  #region Constructors and destructors

  #endregion

  #region Methods

  private void Awake()
  {
    this.name = "Please Wait Message";

    this.gameObject.SetSize(Size);
    this.gameObject.SetPositionFromTopMiddle(0, -10);
    this.CanvasGroup = this.gameObject.AddComponent<CanvasGroup>();
    // Pointer events pass through to the UI underneath while the message is shown.
    this.CanvasGroup.blocksRaycasts = false;

    var i = this.gameObject.AddComponent<Image>();
    // Halving the colour darkens it but also halves alpha, so alpha is set back to 1.
    i.color = (ColorLibrary.Background.ToColor() * 0.5f).SetAlpha(1);

    var a = UIFactory.CreateWithComponent<Image>("Drop Shadow", this.gameObject);
    var aa = a.gameObject.transform as RectTransform;
    if (aa != null)
    {
      aa.anchorMin = new Vector2(0, 0);
      aa.anchorMax = new Vector2(1, 1);
      // The shadow extends 10 pixels past every edge of the box.
      aa.offsetMin = new Vector2(-10, -10);
      aa.offsetMax = new Vector2(10, 10);
    }
    a.SetConcise(WindowBackgroundController.DropshadowColor, MainManager.ResourceManager.GetImage("WindowBackgroundShadow"), null, Image.Type.Sliced);

    var tr = TextRenderer.CreateWithinContainer(this.gameObject);
    tr.InitializeTextRenderer(null, TextType.ButtonText, TextAlignmentOptions.Center, LazyText.Get("PLEASE WAIT"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor());
    tr.ContainerObject.SetCustomStretch(0, 0, 1, 1);
  }

  private void OnEnable()
  {
    this.ActiveTime = Time.time;
    // Restarts the fade, so alpha is 0 right after enabling.
    this.CanvasGroup.alpha = Mathf.Min(1, (Time.time - this.ActiveTime) / 0.2f);
  }

  private void Update()
  {
    // Example: 0.1 seconds after enabling, alpha is 0.5; from 0.2 seconds on it stays at 1.
    this.CanvasGroup.alpha = Mathf.Min(1, (Time.time - this.ActiveTime) / 0.2f);
  }

  #endregion

}
