/*
 * Shows a vertical column of up to four small flags for an entity: its star system, house, faction
 * and league. Each flag appears only when it names something other than the entity itself or a
 * domain already implied by a higher flag. InitializeEntityFlagsColumnController must run before
 * Set, because it positions the flags and gives them the GameManager. Set stores the entity and an
 * optional historical time and refreshes. Hovering a flag builds a pooled tooltip, and clicking
 * one passes its entity to the EntityViewManager.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class EntityFlagsColumnController : GalaxyUpdateLinkedBehaviour
{
    public static readonly Vector2 DefaultFlagSize = new Vector2(32, 32);
    public static readonly Vector4 DefaultFlagMargin = new Vector4(3, 3, 3, 3);
    public static readonly float DefaultFlagSpacing = 1;

    /// <summary>
    /// A half-transparent black background behind the flags.
    /// </summary>
    private static readonly Color BackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);

    private TooltipController TooltipController;

    private HouseFlagController LeagueFlag;
    private HouseFlagController FactionFlag;
    private HouseFlagController HouseFlag;
    private StarFlagController StarFlag;

    private EntityView Entity;
    private WorldTime AtTime;

    private void Awake()
    {
        Image background = gameObject.AddComponent<Image>();
        background.color = BackgroundColor;

        TooltipController = gameObject.AddComponent<TooltipController>();

        LeagueFlag = UIFactory.CreateWithComponent<HouseFlagController>(gameObject);
        // The three house-style flags share one handler, which finds the flag's entity through the
        // sender.
        LeagueFlag.PointerClicked += Flag_PointerClicked;

        FactionFlag = UIFactory.CreateWithComponent<HouseFlagController>(gameObject);
        FactionFlag.PointerClicked += Flag_PointerClicked;

        HouseFlag = UIFactory.CreateWithComponent<HouseFlagController>(gameObject);
        HouseFlag.PointerClicked += Flag_PointerClicked;

        StarFlag = UIFactory.CreateWithComponent<StarFlagController>(gameObject);
        StarFlag.PointerClicked += StarIcon_PointerClicked;
    }

    /// <summary>
    /// Stacks the flags from margin.y in the order star, house, faction, league; each starts at the
    /// previous yMax plus the spacing. With the defaults they occupy y 3–35, 36–68, 69–101 and
    /// 102–134. Only margin.x and margin.y are used here.
    /// </summary>
    public void InitializeEntityFlagsColumnController(GameManager gameManager, Vector2 flagSize, Vector4 margin,
        float spacing)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        Rect starRect = new Rect(margin.x, margin.y, flagSize.x, flagSize.y);
        UIFactory.SetPositionInFixedParent(StarFlag.gameObject, starRect);

        Rect houseRect = new Rect(margin.x, starRect.yMax + spacing, flagSize.x, flagSize.y);
        UIFactory.SetPositionInFixedParent(HouseFlag.gameObject, houseRect);

        Rect factionRect = new Rect(margin.x, houseRect.yMax + spacing, flagSize.x, flagSize.y);
        UIFactory.SetPositionInFixedParent(FactionFlag.gameObject, factionRect);

        Rect leagueRect = new Rect(margin.x, factionRect.yMax + spacing, flagSize.x, flagSize.y);
        UIFactory.SetPositionInFixedParent(LeagueFlag.gameObject, leagueRect);

        TooltipController.InitializeTooltipController(gameManager);
    }

    public void InitializeEntityFlagsColumnController(GameManager gameManager)
    {
        InitializeEntityFlagsColumnController(gameManager, DefaultFlagSize, DefaultFlagMargin, DefaultFlagSpacing);
    }

    public void Set(EntityView entity, WorldTime atTime = null)
    {
        Entity = entity;
        AtTime = atTime;

        UpdateContents();
    }

    public override void UpdateContents()
    {
        base.UpdateContents();

        // A missing or hidden entity hides all four flags.
        if (Entity == null || !Entity.IsVisible)
        {
            LeagueFlag.gameObject.SetActive(false);
            FactionFlag.gameObject.SetActive(false);
            HouseFlag.gameObject.SetActive(false);
            StarFlag.gameObject.SetActive(false);
        }
        else
        {
            // A dead faction shows no league, faction or house flag, but may still show its star.
            if (Entity is FactionView && (Entity as FactionView).IsDead)
            {
                LeagueFlag.gameObject.SetActive(false);
                FactionFlag.gameObject.SetActive(false);
                HouseFlag.gameObject.SetActive(false);
            }
            else
            {
                // A null AtTime uses the entity's present affiliations. Otherwise the lookups are
                // made as of that time.
                LeagueView league = AtTime == null ? Entity.GetLeague() : Entity.GetLeagueAtTime(AtTime);
                // The league flag is skipped when the entity is the league itself, its master
                // faction or its archon house.
                if (league != null && Entity != league && Entity != league.MasterFaction && Entity != league.ArchonHouse)
                {
                    LeagueFlag.gameObject.SetActive(true);
                    LeagueFlag.InitializeHouseFlagController(GameManager, league, league.Flag, HouseType.OutsideLeague);

                    // The tooltip is built by a factory each time it is needed. The closure
                    // captures this refresh's league, so a later refresh replaces it with new
                    // values.
                    TooltipController.SetTooltip(LeagueFlag.gameObject, () =>
                    {
                        DomainTooltipController instance = MainManager.GlobalObjectPool.Get<DomainTooltipController>(null);
                        instance.InitializeDomainTooltipController(GameManager);
                        instance.Set(league.GetHouse());
                        return instance;
                    });
                }
                else
                {
                    LeagueFlag.gameObject.SetActive(false);
                }

                FactionView faction = AtTime == null ? Entity.GetFaction() : Entity.GetFactionAtTime(AtTime);
                // The faction flag is skipped when the faction is the league's master faction at
                // the relevant time, when it matches the entity or the entity is its leading
                // house, and when the faction has no house for the tooltip.
                if (faction != null
                    && (league == null || (AtTime == null && league.MasterFaction != faction) || (AtTime != null && league.GetMasterFactionAtTime(AtTime) != faction))
                    && Entity != faction && Entity != faction.LeadingHouse && faction.GetHouse() != null)
                {
                    FactionFlag.gameObject.SetActive(true);
                    FactionFlag.InitializeHouseFlagController(GameManager, faction, faction.Flag, HouseType.OutsideFaction);

                    TooltipController.SetTooltip(FactionFlag.gameObject, () =>
                    {
                        DomainTooltipController instance = MainManager.GlobalObjectPool.Get<DomainTooltipController>(null);
                        instance.InitializeDomainTooltipController(GameManager);
                        instance.Set(faction.GetHouse());
                        return instance;
                    });
                }
                else
                {
                    FactionFlag.gameObject.SetActive(false);
                }

                HouseView house = AtTime == null ? Entity.GetHouse() : Entity.GetHouseAtTime(AtTime);
                // The house flag is skipped when the house leads the shown faction at the relevant
                // time, or when it is the entity itself.
                if (house != null
                    && (faction == null || (AtTime == null && faction.LeadingHouse != house) || (AtTime != null && faction.GetLeadingHouseAtTime(AtTime) != house))
                    && house != Entity)
                {
                    HouseFlag.gameObject.SetActive(true);
                    HouseFlag.InitializeHouseFlagController(GameManager, house, house.Flag, HouseType.Normal);

                    TooltipController.SetTooltip(HouseFlag.gameObject, () =>
                    {
                        DomainTooltipController instance = MainManager.GlobalObjectPool.Get<DomainTooltipController>(null);
                        instance.InitializeDomainTooltipController(GameManager);
                        instance.Set(house);
                        return instance;
                    });
                }
                else
                {
                    HouseFlag.gameObject.SetActive(false);
                }
            }

            // A star system gets no star flag for itself.
            if (Entity is StarSystemView)
            {
                StarFlag.gameObject.SetActive(false);
            }
            else
            {
                StarSystemView star = AtTime == null ? Entity.GetStarSystem() : Entity.GetStarSystemAtTime(AtTime);
                // The star flag appears only for a star system the player can see.
                if (star != null && star.IsVisible)
                {
                    StarFlag.gameObject.SetActive(true);
                    StarFlag.InitializeStarFlagController(GameManager, star);

                    TooltipController.SetTooltip(StarFlag.gameObject, () =>
                    {
                        RevisedStarSystemTooltipController instance = MainManager.GlobalObjectPool.Get<RevisedStarSystemTooltipController>(null);
                        instance.InitializeRevisedStarSystemTooltipController(GameManager);
                        instance.Set(star);
                        return instance;
                    });
                }
                else
                {
                    StarFlag.gameObject.SetActive(false);
                }
            }
        }
    }

    private void Flag_PointerClicked(object sender, PointerEventData eventData)
    {
        // Clicks are ignored while the game state cannot be read.
        if (GameManager.CanReadState)
        {
            HouseFlagController flagController = sender as HouseFlagController;
            GameManager.EntityViewManager.HandleClick(flagController.Entity, eventData);
        }
    }

    private void StarIcon_PointerClicked(object sender, PointerEventData eventData)
    {
        if (GameManager.CanReadState)
        {
            StarFlagController starIcon = sender as StarFlagController;
            GameManager.EntityViewManager.HandleClick(starIcon.StarSystem, eventData);
        }
    }
}
