/*
 * Shows a house's domain summary inside a scaled tooltip window. Awake builds a window stretched
 * over this object, places a DomainSummaryController in the window's content and scales the whole
 * object to 0.875. InitializeDomainTooltipController must run before Set. Set titles the window
 * with the domain's name, fills the summary from the house, then sizes this object and positions
 * the summary from the summary's Size.
 */
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

internal class DomainTooltipController : PooledBehaviour
{
    private const float Width = 400f;
    private const float Scale = .875f;
    private WindowController Window;
    private DomainSummaryController Summary;

    private void Awake()
    {
        gameObject.name = "Domain Tooltip";

        var rectTransform = gameObject.AddComponent<RectTransform>();

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        // Anchors 0 to 1 on both axes make the window follow this object's size, which Set assigns
        // later.
        Window.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);

        Summary = UIFactory.CreateWithComponent<DomainSummaryController>(Window.Content);

        rectTransform.localScale = new Vector3(Scale, Scale, 1f);
    }
    public void InitializeDomainTooltipController(GameManager gameManager)
    {
        Window.InitializeWindowController(gameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None);
        Summary.InitializeDomainSummaryController(gameManager);
    }
    public void Set(HouseView house)
    {
        var domain = house.GetDomain();
        name = "Domain Tooltip (" + domain.GetName(false) + ")";
        Window.Set(domain.GetName(false).UpperFirst());
        Summary.Set(house);

        // The width is a fixed 400 whatever the summary's width. The height is the summary height
        // plus the window header, read after Summary.Set has run.
        gameObject.SetSize(Width, Summary.Size.y + WindowController.HeaderHeight);

        var summaryRect = new Rect(0, 0, Summary.Size.x, Summary.Size.y);
        Summary.gameObject.SetPositionInFixedParent(summaryRect);
    }
}
