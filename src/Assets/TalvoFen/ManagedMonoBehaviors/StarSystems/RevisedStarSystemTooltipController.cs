/*
 * Builds a scaled-down hover window for a star system that stacks a power projection control, a
 * one-unit separator and the shared star system summary inside a window. Awake creates the
 * children and shrinks the whole control to 0.875 scale, and the initializer hands each child the
 * GameManager. Set sizes the tooltip from the children's measured sizes, then places them.
 */
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.CalculatedDataObjects.Data.Stars;


internal class RevisedStarSystemTooltipController : PooledBehaviour
{
    //======================================   Helpers   ======================================

    // Globals.
    private const float Width = 400f;
    /// <summary>
    /// Applied only to localScale, so all layout below is in unscaled units.
    /// </summary>
    private const float Scale = 0.875f;

    // Contents.
    private const float SeperatorMargin = 10f;
    private const float Spacing = 8f;


    //====================================   Fields   =========================================

    // Child components.
    private WindowController Window;

    private RevisedStarSystemSummaryController Summary;

    private Image Seperator;

    private PowerProjectionPanelController PowerControl;


    //=======================   Monobehavior Functions   ========================

    private void Awake()
    {
        gameObject.name = $"Star System Tooltip";

        RectTransform rt = gameObject.AddComponent<RectTransform>();

        //--------   Child components   --------
        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        // The window fills the whole tooltip, so sizing the tooltip in Set also sizes the window.
        UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);

        Summary = UIFactory.CreateWithComponent<RevisedStarSystemSummaryController>(Window.Content);

        Seperator = UIFactory.CreateWithComponent<Image>(Window.Content);
        Seperator.color = ColorLibrary.Seperator.ToColor();

        PowerControl = UIFactory.CreateWithComponent<PowerProjectionPanelController>(Window.Content);

        // Size and scaling the whole control.
        rt.localScale = new Vector3(Scale, Scale, 1f);
    }


    public void InitializeRevisedStarSystemTooltipController(GameManager gameManager)
    {
        Window.InitializeWindowController(gameManager,
                        WindowBackgroundController.ShadowType.Normal,
                        WindowBackgroundController.SigilType.None,
                        false,
                        WindowController.HeaderType.Window,
                        true,
                        false);

        Summary.InitializeRevisedStarSystemSummaryController(gameManager);

        // The power control's width leaves 10 on each side of the 400 window, matching
        // SeperatorMargin.
        PowerControl.InitializePowerProjectionPanelController(gameManager, Width-20f, false);
    }


    public void Set(StarSystemView starSystem)
    {
        gameObject.name = $"Star System Tooltip ({starSystem.GetName(false)})";

        //--------  Window and Summary --------
        Window.Set(starSystem.GetName(false));

        // This must run before the height is computed, because Summary.Size is only set inside
        // Summary.Set.
        Summary.Set(starSystem);

        //--------   Power Control   --------
        PowerControl.Set(starSystem, false);
        
        // Adds the header, the one-unit separator and its two 8-unit gaps to both children's
        // heights; with a 195 summary this is 195 + HeaderHeight + 17 + the power control height.
        float height = Summary.Size.y + WindowController.HeaderHeight + 1f + Spacing * 2f + PowerControl.Size.y;
        UIFactory.SetSize(gameObject,  Width, height);


        //------  Divider and Control  ------
        // Power Control
        Rect refRect1 = new(SeperatorMargin, 0f, PowerControl.Size.x, PowerControl.Size.y);
        UIFactory.SetPositionInFixedParent(PowerControl.gameObject, refRect1);

        // Seperator
        Rect refRect2 = new(SeperatorMargin, refRect1.yMax + Spacing, Width - 20f, 1f);
        // The separator sits one Spacing past the power control's far edge and spans 380, the
        // width minus both margins.
        UIFactory.SetPositionInFixedParent(Seperator.gameObject, refRect2);

        // Summary Data
        Rect refRect3 = new(0f, refRect2.yMax + Spacing, Summary.Size.x, Summary.Size.y);
        // The summary starts at x 0 because its own Margin already insets its contents.
        UIFactory.SetPositionInFixedParent(Summary.gameObject, refRect3);
    }
}
