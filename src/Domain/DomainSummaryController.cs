/*
 * Lays out a domain summary from fixed sizes: an entity state bar, a column of four flags, a
 * domain card and a data block beside them. All sizes derive from a 400-wide window in static
 * fields. Set passes the house or its domain to each child, positions the children, and only then
 * writes Size, which callers read to place this summary.
 */
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Calculators;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.ModInterpreter;

internal class DomainSummaryController : ExtendedBehaviour
{
    private static readonly float WindowWidth = 400f;
    /// <summary>
    /// Only valid after Set; with the constants below it comes to 400 by 195.
    /// </summary>
    public Vector2 Size;

    private static readonly Vector4 Margin = new Vector4(10f, 4f, 10f, 10f);
    private static readonly Vector2 InnerSpacing = new Vector2(10f, 8f);
    /// <summary>
    /// 400 - 10 - 10 = 380.
    /// </summary>
    private static readonly float ContentWidth = WindowWidth - Margin.x - Margin.z;
    
    private static readonly Vector2 EntityBarSize = new Vector2(ContentWidth, 32f);

    private static readonly Vector2 FlagSize = new Vector2(32f, 32f);
    private static readonly Vector4 FlagMargin = new Vector4(3f, 3f, 3f, 3f);
    private static readonly float FlagSpacing = 1f;
    /// <summary>
    /// Width 3 + 3 + 32 = 38; height 3 + 3 + 4 × 32 + 3 × 1 = 137, four flags with three gaps.
    /// </summary>
    private static readonly Vector2 FlagColumnSize = new Vector2(FlagMargin.x + FlagMargin.z + FlagSize.x,
        FlagMargin.y + FlagMargin.w + (FlagSize.y * 4f) + (FlagSpacing * 3f));

    /// <summary>
    /// A square as tall as the flag column, 137 by 137.
    /// </summary>
    private static readonly Vector2 CardSize = new Vector2(FlagColumnSize.y, FlagColumnSize.y);

    private static readonly float DataCardTextHeight = 24f;
    private static readonly float DataCardVerticalSpacing = 4f;

    /// <summary>
    /// The width left over in the window: 400 - 10 - 10 - 10 - 38 - 137 = 195, and 137 tall.
    /// </summary>
    private static readonly Vector2 DataCardSize = new Vector2(WindowWidth - InnerSpacing.x - Margin.x - Margin.z - FlagColumnSize.x - CardSize.x,
        FlagColumnSize.y);

    private HouseView House;
    private EntityView Domain;

    #region Controllers

    private EntityStateBarControl StateBar;
    private EntityFlagsColumnController FlagsColumn;
    private DomainCardBaseController Card;
    private DomainSummaryDataController Summary;

    #endregion

    #region Unity messages

    private void Awake()
    {
        base.name = "Domain Summary";

        StateBar = UIFactory.CreateWithComponent<EntityStateBarControl>(gameObject);
        FlagsColumn = UIFactory.CreateWithComponent<EntityFlagsColumnController>(gameObject);
        Card = UIFactory.CreateWithComponent<DomainCardBaseController>(gameObject);
        Summary = UIFactory.CreateWithComponent<DomainSummaryDataController>(gameObject);
    }

    #endregion

    #region Public methods

    public void InitializeDomainSummaryController(GameManager gameManager)
    {
        StateBar.InitializeEntityStateBarControl(gameManager, EntityBarSize, EntityBarSize.y, EntityBarSize.y * 4f);
        FlagsColumn.InitializeEntityFlagsColumnController(gameManager, FlagSize, FlagMargin, FlagSpacing);
        // Clicks are handled, but no tooltip is shown over this card.
        Card.InitializeDomainCardBaseController(gameManager, true, false);
        Summary.InitializeDomainSummaryDataController(gameManager, DataCardSize, DataCardTextHeight, new Vector2(DataCardVerticalSpacing, DataCardVerticalSpacing));
    }

    internal void Set(HouseView house)
    {
        House = house;
        Domain = House.GetDomain();

        StateBar.Set(Domain);
        FlagsColumn.Set(Domain);
        Card.Set(House);
        Summary.Set(House);

        var entityStateBarRect = new Rect(Margin.x, Margin.y, EntityBarSize.x, EntityBarSize.y);
        UIFactory.SetPositionInFixedParent(StateBar.gameObject, entityStateBarRect);

        // Starts 1.5 inner spacings past the state bar: 4 + 32 + 12 = 48.
        var flagsColumnRect = new Rect(Margin.x, entityStateBarRect.yMax + InnerSpacing.y * 1.5f,
            FlagColumnSize.x, FlagColumnSize.y);
        UIFactory.SetPositionInFixedParent(FlagsColumn.gameObject, flagsColumnRect);

        var cardRect = new Rect(flagsColumnRect.xMax, flagsColumnRect.y, FlagColumnSize.y, FlagColumnSize.y);
        UIFactory.SetPositionInFixedParent(Card.gameObject, cardRect);

        // The card ends at 10 + 38 + 137 = 185, so the data block starts at 195 and ends at 390,
        // which leaves the right margin of 10.
        var dataCardRect = new Rect(cardRect.xMax + InnerSpacing.x, flagsColumnRect.yMin, DataCardSize.x, DataCardSize.y);
        UIFactory.SetPositionInFixedParent(Summary.gameObject, dataCardRect);

        // The height is the flag column's far edge plus the last margin: 48 + 137 + 10 = 195.
        Size = new Vector2(ContentWidth + Margin.x + Margin.z, flagsColumnRect.yMax + Margin.w);
    }

    #endregion
}
