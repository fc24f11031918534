/*
 * Builds on DecoratedPortraitController to show a character card with a column of up to three
 * house flags that overhangs the portrait on the left. Awake widens the reference layout by the
 * overhang, moves the inherited portrait, bottom bar, border and state column into it, and creates
 * the flags hidden. UpdateContents runs the base update first and then shows or hides the flags.
 * When AtTime is set, league, faction and membership come from lookups at that time. Clicking a
 * flag sends the flag's entity to the EntityViewManager.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class RevisedCharacterCardController : DecoratedPortraitController
{
    // Consts
    const int MaxFlag = 3;
    public const float RefFlagOverhangWidth = 16f;
    const float RefFlagHeight = 32f;
    /// <summary>
    /// The card is 16 wider than the base portrait card to make room for the flags.
    /// </summary>
    public static readonly Vector2 RefSize = new Vector2(DecoratedPortraitController.RefSize.x + RefFlagOverhangWidth, DecoratedPortraitController.RefSize.y);
    public static readonly Rect RefRect = new Rect(0, 0, RefSize.x, RefSize.y);
    public static readonly float AspectRatio = RefSize.x / RefSize.y;

    /// <summary>
    /// The portrait is a square as tall as the card, moved right by the overhang.
    /// </summary>
    public static readonly Rect PortraitRefRect = new Rect(RefFlagOverhangWidth, 0, RefSize.y, RefSize.y);
    static readonly Rect BottomBarRefRect = new Rect(PortraitRefRect.x, PortraitRefRect.y, PortraitRefRect.width, 8f);
    /// <summary>
    /// The state column is right-aligned, at the full card height.
    /// </summary>
    static readonly Rect StateColumnRefRect = new Rect(RefSize.x - RefStateSize.x, 0, RefStateSize.x, RefSize.y);

    /// <summary>
    /// Each flag has a fixed slot by index: 0 is the league, 1 the faction, 2 the house. A flag
    /// keeps its slot when other flags are hidden. Flags are 32 wide against a 16 overhang, so each
    /// one covers 16 units of the portrait.
    /// </summary>
    static readonly List<Rect> FlagRefRectList = new List<Rect>() {
        new Rect(0, 84f, RefFlagHeight, RefFlagHeight),
        new Rect(0, 48f, RefFlagHeight, RefFlagHeight),
        new Rect(0, 12f, RefFlagHeight, RefFlagHeight),
    };

    // Components
    List<HouseFlagController> FlagList = new List<HouseFlagController>(MaxFlag);

    protected override void Awake()
    {
        base.Awake();

        // Card components
        UIFactory.AddAspectLayoutElement(this.gameObject, AspectRatio);
        // Flags are created and subscribed once here; later updates only turn them on or off.
        for (int i = 0; i < MaxFlag; i++)
        {
            FlagList.Add(UIFactory.CreateWithComponent<HouseFlagController>(this.gameObject));
            UIFactory.SetCustomStretch(FlagList[i].gameObject, RefRect, FlagRefRectList[i]);
            FlagList[i].gameObject.SetActive(false);
            FlagList[i].PointerClicked += Flag_PointerClicked;
        }

        UIFactory.SetCustomStretch(Portrait.gameObject, RefRect, PortraitRefRect);
        UIFactory.SetCustomStretch(BottomBar.gameObject, RefRect, BottomBarRefRect);
        UIFactory.SetCustomStretch(Border.gameObject, RefRect, PortraitRefRect);
        UIFactory.SetCustomStretch(StateColumn.gameObject, RefRect, StateColumnRefRect);
    }

    /// <summary>Initializes physical layout and behavior</summary>
    public void InitializeRevisedCharacterCardController(GameManager gameManager, bool isTooltipped = true, bool isClickable = true, bool isHoverSensitive = true,
        bool isShowingApproval = true, bool isHoverTargetWhenUntooltipped = false)
    {
        InitializeDecoratedPortraitController(gameManager, isTooltipped, isClickable, isHoverSensitive, isShowingApproval, isHoverTargetWhenUntooltipped);
    }

    public override void UpdateContents()
    {
        base.UpdateContents();

        // With no character, or one that is not visible, every flag is hidden.
        if (Character == null || !Character.IsVisible)
        {
            for (int i = 0; i < FlagList.Count; i++)
            {
                FlagList[i].gameObject.SetActive(false);
            }
        }
        else
        {
            ShowFlags();
        }
    }

    void Flag_PointerClicked(object sender, PointerEventData eventData)
    {
        // Clicks are ignored while the GameManager cannot read state. The sender is the
        // HouseFlagController whose handler fired.
        if (GameManager.CanReadState)
        {
            HouseFlagController flag = sender as HouseFlagController;
            GameManager.EntityViewManager.HandleClick(flag.Entity, eventData);
        }
    }

    void ShowFlags()
    {
        int flagIndex = 0;

        // A null AtTime means the current state.
        LeagueView league = AtTime == null ? Character.League : Character.GetLeagueAtTime(AtTime);
        if (league != null)
        {
            FlagList[0].gameObject.SetActive(true);
            FlagList[0].InitializeHouseFlagController(GameManager, league, AtTime == null ? league.Flag : league.GetFlagAtTime(AtTime), HouseType.League);
            TooltipController.SetTooltip(FlagList[0].gameObject, league);
            flagIndex++;
        }
        else
        {
            FlagList[0].gameObject.SetActive(false);
        }

        FactionView faction = AtTime == null ? Character.Faction : Character.GetFactionAtTime(AtTime);
        // The faction flag is shown only when there is no league or the faction is not the
        // league's master faction, at AtTime or now. For example, a character whose faction is
        // their league's master faction shows the league flag alone.
        if (faction != null && (league == null || (AtTime == null && league.MasterFaction != faction || AtTime != null && league.GetMasterFactionAtTime(AtTime) != faction)))
        {
            FlagList[1].gameObject.SetActive(true);
            FlagList[1].InitializeHouseFlagController(GameManager, faction, AtTime == null ? faction.Flag : faction.GetFlagAtTime(AtTime), HouseType.Faction);
            TooltipController.SetTooltip(FlagList[1].gameObject, faction);
            flagIndex++;
        }
        else
        {
            FlagList[1].gameObject.SetActive(false);
        }

        HouseView house = AtTime == null ? Character.House : Character.GetHouseAtTime(AtTime);
        // The house flag follows the same rule against the faction's leading house, so a character
        // of the leading house shows no separate house flag.
        if (house != null && (faction == null || (AtTime == null && faction.LeadingHouse != house || AtTime != null && faction.GetLeadingHouseAtTime(AtTime) != house)))
        {
            FlagList[2].gameObject.SetActive(true);
            FlagList[2].InitializeHouseFlagController(GameManager, house, house.Flag, house.GetHouseTypeAtTime(AtTime));
            TooltipController.SetTooltip(FlagList[2].gameObject, house);
            flagIndex++;
        }
        else
        {
            FlagList[2].gameObject.SetActive(false);
        }
    }
}
