/*
 * Lays out a compact star system summary: a state bar, then a row made of a flag column, a
 * rendered star system card and a data block, all measured from fixed static sizes. Awake creates
 * the four child controls. InitializeRevisedStarSystemSummaryController must run next to hand them
 * the GameManager and their sizes. Set then fills and positions them for one star system and
 * computes Size, which the panel and tooltip controllers read right after calling Set, so Size
 * stays zero until the first Set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.CalculatedDataObjects.Data.Stars;
using Telmetra.StarDynasties.Engine;


internal class RevisedStarSystemSummaryController : ExtendedBehaviour
{
    //=================================   Properties   ========================================

    // Panel size.
    public Vector2 Size;


    //====================================   Fields   =========================================

    // Globals.
    private static readonly float WindowWidth = 400f;
    private static readonly Vector4 Margin = new(10f, 4f, 10f, 10f);        // Left, Top, Right, Bottom
    private static readonly Vector2 InnerSpacing = new(10f, 8f);            // x = In Div; y = Cross Divider.
    /// <summary>
    /// With WindowWidth 400 and side margins of 10, the content area is 400 - 10 - 10 = 380 wide.
    /// </summary>
    private static readonly float ContentWidth = WindowWidth - Margin.x - Margin.z;

    // Helper Fields.
    //,----------------------------------------------------------------------------------------------------------------------------.

    // StateBar
    private static readonly Vector2 EntityBarSize = new(ContentWidth, 32f);

    // Flags Controller
    private static readonly Vector2 FlagSize = new(32f, 32f);
    private static readonly Vector4 FlagMargin = new(3f,3f,3f,3f); // Left, Top, Right, Bottom
    private static readonly float FlagSpacing = 1f;
    /// <summary>
    /// One flag wide plus side margins (3 + 32 + 3 = 38), and four flags tall with three 1-unit
    /// gaps plus top and bottom margins (3 + 128 + 3 + 3 = 137).
    /// </summary>
    private static readonly Vector2 FlagColumnSize = new(FlagMargin.x + FlagMargin.z + FlagSize.x,
                                                         FlagMargin.y + FlagMargin.w + FlagSize.y * 4f + FlagSpacing * 3f);

    // Star System Card
    private static readonly Vector2 CardSize = new(FlagColumnSize.y, FlagColumnSize.y);

    // Data Card - defined by known constraints.
    private static readonly float DataCardTextHeight = 24f;
    private static readonly float DataCardVerticalSpacing = 4f;
    /// <summary>
    /// Takes the width left after both margins, the inner gap, the flag column and the square card:
    /// 400 - 10 - 10 - 10 - 38 - 137 = 195, so the row ends exactly at the right margin.
    /// </summary>
    private static readonly Vector2 DataCardSize = new(WindowWidth - InnerSpacing.x - Margin.x - Margin.z - FlagColumnSize.x - CardSize.x,
                                                       FlagColumnSize.y);

    //`----------------------------------------------------------------------------------------------------------------------------'

    // Child Components.
    private GameManager GameManager;

    private StarSystemView StarSystem;

    private EntityStateBarControl StateBar;
    private DecoratedPortraitController RulerPortrait;

    private EntityFlagsColumnController FlagsColumn;
    private StarSystemCardBaseController Card;

    private StarSystemSummaryDataController Data;


    //================================   Monobehavior Functions   ===================================

    private void Awake()
    {
        name = $"Star System Summary";

        //--------   Child Components   --------
        StateBar = UIFactory.CreateWithComponent<EntityStateBarControl>(gameObject);
        FlagsColumn = UIFactory.CreateWithComponent<EntityFlagsColumnController>(gameObject);
        Card = UIFactory.CreateWithComponent<StarSystemCardBaseController>(gameObject);
        Data = UIFactory.CreateWithComponent<StarSystemSummaryDataController>(gameObject);
    }


    // Set initial/static values for controls.
    public void InitializeRevisedStarSystemSummaryController(GameManager gameManager)
    {
        GameManager = gameManager;
        StateBar.InitializeEntityStateBarControl(GameManager, EntityBarSize, EntityBarSize.y, EntityBarSize.y * 4f);
        // The card responds to clicks but shows no hover tooltip.
        Card.InitializeStarSystemCardBaseController(GameManager, true, false);
        FlagsColumn.InitializeEntityFlagsColumnController(GameManager, FlagSize, FlagMargin, FlagSpacing);
        Data.InitializeStarSystemSummaryDataController(GameManager, DataCardSize, DataCardTextHeight, new Vector2(4f, DataCardVerticalSpacing));
    }




    //================================   Public Functions   ==================================

    // Set panel with Star System.
    public void Set(StarSystemView starSystem)
    {
        // Children are filled first; their positions below depend only on the static sizes, not on
        // the star system.
        StarSystem = starSystem;

        // Update child controls.
        StateBar.Set(StarSystem, null);
        FlagsColumn.Set(StarSystem, null);
        Card.Set(StarSystem);
        Data.Set(StarSystem);

        // State bar.
        Rect refRect1 = new(Margin.x, Margin.y, EntityBarSize.x, EntityBarSize.y);
        UIFactory.SetPositionInFixedParent(StateBar.gameObject, refRect1);

        // Flags left column.
        Rect refRect3 = new(Margin.x, refRect1.yMax + InnerSpacing.y * 1.5f, FlagColumnSize.x, FlagColumnSize.y);
        // The row starts 1.5 inner gaps (12) past the state bar's far edge: 4 + 32 + 12 = 48.
        UIFactory.SetPositionInFixedParent(FlagsColumn.gameObject, refRect3);

        // Star system icon card
        Rect refRect4 = new(refRect3.xMax, refRect3.y, FlagColumnSize.y, FlagColumnSize.y);
        // The card is a 137 square placed right after the flag column, spanning x 48 to 185.
        UIFactory.SetPositionInFixedParent(Card.gameObject, refRect4);
        
        // Data fields.
        Rect refRect5 = new(refRect4.xMax + InnerSpacing.x, refRect3.yMin, DataCardSize.x, DataCardSize.y);
        // The data block starts after a 10 gap at x 195 and, being 195 wide, ends at 390, the
        // right margin.
        UIFactory.SetPositionInFixedParent(Data.gameObject, refRect5);

        // Width restores the full 400; height is the row's far edge 185 plus the bottom margin of
        // 10, giving 195.
        Size = new(ContentWidth + Margin.x + Margin.z, refRect3.yMax + Margin.w);
    }
}
