/*
 * Pooled tooltip that wraps the dead faction summary in a window without a close button, scaled to
 * 7/8. Awake builds the window and the summary, and InitializeDeadFactionTooltipController
 * initializes both. Set fills them, then sizes the tooltip to the summary's height plus the window
 * header.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

internal class DeadFactionTooltipController : PooledBehaviour
{
    private const float Width = 400f;

    /// <summary>
    /// Shrinks the whole tooltip uniformly, so the 400-unit width shows as 350.
    /// </summary>
    private const float Scale = 7f / 8f;

    private WindowController Window;

    private DeadFactionSummaryController Summary;

    private void Awake()
    {
        this.gameObject.name = "Dead Faction Tooltip";

        RectTransform rectTransform = this.gameObject.AddComponent<RectTransform>();
        this.Window = UIFactory.CreateWithComponent<WindowController>(this.gameObject);
        UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);
        this.Summary = UIFactory.CreateWithComponent<DeadFactionSummaryController>(this.Window.Content);

        // The scale applies to the tooltip root, so the window and summary inside keep their
        // unscaled 400-wide geometry.
        rectTransform.localScale = new Vector3(Scale, Scale, 1f);
    }

    public void InitializeDeadFactionTooltipController(GameManager gameManager)
    {
        this.Window.InitializeWindowController(gameManager,
            WindowBackgroundController.ShadowType.Normal,
            WindowBackgroundController.SigilType.None,
            hasCloseButton: false,
            headerType: WindowController.HeaderType.Window);

        this.Summary.InitializeDeadFactionSummaryController(gameManager);
    }

    public void Set(FactionView faction)
    {
        this.name = "Dead Faction Tooltip (" + faction.GetName() + ")";

        this.Window.Set(faction.GetName().UpperFirst());
        this.Summary.Set(faction);

        // Summary.Set must run first, since Size is only computed there. With the current
        // constants the height is 195 plus the header height.
        UIFactory.SetSize(this.gameObject, Width, Summary.Size.y + WindowController.HeaderHeight);

        Rect summaryRect = new Rect(0f, 0f, Summary.Size.x, Summary.Size.y);
        UIFactory.SetPositionInFixedParent(Summary.gameObject, summaryRect);
    }
}
