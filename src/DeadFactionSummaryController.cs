/*
 * Lays out a fixed 400-unit-wide summary of a dead faction: a state bar across the top, then a row
 * holding a flag column, a square card and a data panel. Awake creates the four child controls.
 * InitializeDeadFactionSummaryController passes the game manager and the sizes into them. Set then
 * hands each child the faction and positions it, so Set must run after initialization. All
 * geometry comes from the static sizes, and Set leaves the total extent in Size so a container can
 * size itself to it.
 */
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.UI;

internal class DeadFactionSummaryController : ExtendedBehaviour
{
    private static readonly float WindowWidth = 400f;

    private static readonly Vector4 Margin = new Vector4(10f, 4f, 10f, 10f);
    private static readonly Vector2 InnerSpacing = new Vector2(10f, 8f);

    /// <summary>
    /// Width left between the left and right margins (x and z of Margin): 400 - 10 - 10 = 380.
    /// </summary>
    private static readonly float ContentWidth = WindowWidth - Margin.x - Margin.z;

    private static readonly Vector2 EntityBarSize = new Vector2(ContentWidth, 32f);

    private static readonly Vector2 FlagSize = new Vector2(32f, 32f);

    private static readonly Vector4 FlagMargin = new Vector4(3f, 3f, 3f, 3f);

    private static readonly float FlagSpacing = 1f;

    /// <summary>
    /// Room for four stacked flags with three 1-unit gaps and a 3-unit margin on every side: width
    /// 3 + 3 + 32 = 38, height 3 + 3 + 4 * 32 + 3 * 1 = 137.
    /// </summary>
    private static readonly Vector2 FlagColumnSize = new Vector2(
        FlagMargin.x + FlagMargin.z + FlagSize.x,
        FlagMargin.y + FlagMargin.w + FlagSize.y * 4f + FlagSpacing * 3f);

    private static readonly Vector2 CardSize = new Vector2(FlagColumnSize.y, FlagColumnSize.y); // Card is square

    private static readonly float DataCardTextHeight = 24f;

    private static readonly float DataCardVerticalSpacing = 4f;

    /// <summary>
    /// Width left in the row after both margins, one inner gap, the flag column and the card: 400 -
    /// 10 - 10 - 10 - 38 - 137 = 195. The height matches the flag column's 137.
    /// </summary>
    private static readonly Vector2 DataCardSize = new Vector2(
        WindowWidth - InnerSpacing.x - Margin.x - Margin.z - FlagColumnSize.x - CardSize.x, FlagColumnSize.y);

    /// <summary>
    /// Total extent computed by Set, 400 by 195 with the current constants; it stays zero until Set
    /// has run.
    /// </summary>
    public Vector2 Size;

    private FactionView Faction;

    private EntityStateBarControl StateBar;

    private EntityFlagsColumnController FlagsColumn;

    private DeadFactionCardBaseController Card;

    private DeadFactionSummaryDataController Summary;

    private void Awake()
    {
        this.name = "Dead Faction Summary";

        this.StateBar = UIFactory.CreateWithComponent<EntityStateBarControl>(this.gameObject);
        this.FlagsColumn = UIFactory.CreateWithComponent<EntityFlagsColumnController>(this.gameObject);

        this.Card = UIFactory.CreateWithComponent<DeadFactionCardBaseController>("Card", this.gameObject);
        this.Summary = UIFactory.CreateWithComponent<DeadFactionSummaryDataController>(this.gameObject);
    }

    public void InitializeDeadFactionSummaryController(GameManager gameManager)
    {
        this.Card.InitializeDeadFactionCardBaseController(gameManager, true, true);
        this.StateBar.InitializeEntityStateBarControl(gameManager, EntityBarSize, EntityBarSize.y, EntityBarSize.y * 4f);
        this.FlagsColumn.InitializeEntityFlagsColumnController(gameManager);
        this.Summary.InitializeDeadFactionSummaryDataController(gameManager, DataCardSize, DataCardTextHeight, new Vector2(DataCardVerticalSpacing, DataCardVerticalSpacing));
    }

    internal void Set(FactionView faction)
    {
        this.Faction = faction;

        this.Card.Set(this.Faction);
        this.StateBar.Set(this.Faction, null);
        this.FlagsColumn.Set(this.Faction, null);
        this.Summary.Set(this.Faction);

        Rect stateBarRect = new Rect(
            Margin.x, Margin.y,
            EntityBarSize.x, EntityBarSize.y);

        UIFactory.SetPositionInFixedParent(this.StateBar.gameObject, stateBarRect);

        // The row starts 1.5 inner gaps below the bar: 4 + 32 + 12 = 48.
        Rect flagColumnRect = new Rect(
            Margin.x, stateBarRect.yMax + InnerSpacing.y * 1.5f,
            FlagColumnSize.x, FlagColumnSize.y);

        UIFactory.SetPositionInFixedParent(this.FlagsColumn.gameObject, flagColumnRect);

        // The card abuts the flag column with no gap, at x = 10 + 38 = 48.
        Rect cardRect = new Rect(
            flagColumnRect.xMax, flagColumnRect.y,
            CardSize.y, CardSize.y);

        UIFactory.SetPositionInFixedParent(this.Card.gameObject, cardRect);

        // x = 48 + 137 + 10 = 195, so the panel ends at 195 + 195 = 390, which is exactly the
        // right margin of the 400-wide window.
        Rect summaryRect = new Rect(
            cardRect.xMax + InnerSpacing.x, flagColumnRect.yMin,
            DataCardSize.x, DataCardSize.y);

        UIFactory.SetPositionInFixedParent(this.Summary.gameObject, summaryRect);

        // The height is the bottom of the row plus the bottom margin: 48 + 137 + 10 = 195.
        this.Size = new Vector2(ContentWidth + Margin.x + Margin.z, flagColumnRect.yMax + Margin.w);
    }
}
