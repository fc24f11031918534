/*
 * Shows up to three stacked allegiance flags for an entity: its league, faction and house, either
 * now or at a given WorldTime. Set stores the entity and time and redraws at once. UpdateContents,
 * which the galaxy-update base class also calls, hides each flag slot or fills it with a flag and
 * a tooltip. Clicking a shown flag passes that flag's entity to the entity view manager.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

internal class CardFlagsController : GalaxyUpdateLinkedBehaviour
{
	private const int MaxFlag = 3;
	private static readonly Vector2 RefSize = new Vector2(32f, 128f);
	private static readonly Rect RefRect = new Rect(Vector2.zero, RefSize);
	private static readonly Vector2 RefFlagSize = new Vector2(32f, 32f);
	/// <summary>
	/// Slot rects for flags 0 to 2 inside the 32x128 reference rect, spaced 36 units apart. Each
	/// index matches the FlagList slot of the same number.
	/// </summary>
	private static readonly List<Rect> FlagRefRectList = new List<Rect>
		{
			new Rect(0f, 84f, RefFlagSize.x, RefFlagSize.y),
			new Rect(0f, 48f, RefFlagSize.x, RefFlagSize.y),
			new Rect(0f, 12f, RefFlagSize.x, RefFlagSize.y)
		};

	private TooltipController TooltipController;
	private EntityView Entity;
	private WorldTime AtTime;
	/// <summary>
	/// Slot 0 is the league, slot 1 the faction and slot 2 the house.
	/// </summary>
	private List<HouseFlagController> FlagList = new List<HouseFlagController>(MaxFlag);

	protected void Awake()
	{
		this.name = "Flags";

		this.TooltipController = this.gameObject.AddComponent<TooltipController>();

		// All three slots are created once and stay hidden until UpdateContents fills them.
		for (int i = 0; i < MaxFlag; i++)
		{
			FlagList.Add(UIFactory.CreateWithComponent<HouseFlagController>(this.gameObject));
			UIFactory.SetCustomStretch(FlagList[i].gameObject, RefRect, FlagRefRectList[i]);
			FlagList[i].gameObject.SetActive(false);
			FlagList[i].PointerClicked += Flag_PointerClicked;
		}
	}

	public void InitializeCardFlagsController(GameManager gameManager)
	{
		this.InitializeGalaxyUpdateLinkedBehaviour(gameManager);

		this.TooltipController.InitializeTooltipController(gameManager);
	}

	public override void UpdateContents()
	{
		base.UpdateContents();

		// A missing or invisible entity hides every flag.
		if (Entity == null || !Entity.IsVisible)
		{
			for (int i = 0; i < FlagList.Count; i++)
				FlagList[i].gameObject.SetActive(false);
		}
		else
		{
			// A null AtTime means the current state; otherwise the lookups use the at-time
			// variants.
			LeagueView leagueView = AtTime == null ? Entity.GetLeague() : Entity.GetLeagueAtTime(AtTime);

			// The league flag is skipped when the entity is the league itself, its master faction
			// or its archon house.
			if (leagueView != null && Entity != leagueView && Entity != leagueView.MasterFaction && Entity != leagueView.ArchonHouse)
			{
				FlagList[0].gameObject.SetActive(true);

				FlagList[0].InitializeHouseFlagController(this.GameManager, leagueView, AtTime == null ? leagueView.Flag : leagueView.GetFlagAtTime(AtTime), Telmetra.StarDynasties.Engine.HouseType.League);
				this.TooltipController.SetTooltip(this.FlagList[0].gameObject, leagueView);
			}
			else
				FlagList[0].gameObject.SetActive(false);

			FactionView factionView = AtTime == null ? Entity.GetFaction() : Entity.GetFactionAtTime(AtTime);

			// && binds tighter than ||. The faction flag therefore shows when there is no league,
			// or when the faction is not the league's master faction on the same time basis. The
			// entity must also be neither the faction nor its leading house.
			if (factionView != null && (leagueView == null || AtTime == null && leagueView.MasterFaction != factionView ||
				AtTime != null && leagueView.GetMasterFactionAtTime(AtTime) != factionView) && (Entity != factionView && Entity != factionView.LeadingHouse))
			{
				FlagList[1].gameObject.SetActive(true);

				FlagList[1].InitializeHouseFlagController(this.GameManager, factionView, AtTime == null ? factionView.Flag : factionView.GetFlagAtTime(AtTime), Telmetra.StarDynasties.Engine.HouseType.Faction);
				this.TooltipController.SetTooltip(this.FlagList[1].gameObject, factionView);
			}
			else
				FlagList[1].gameObject.SetActive(false);

			HouseView houseView = AtTime == null ? Entity.GetHouse() : Entity.GetHouseAtTime(AtTime);

			// The same rule applied one level down: the house is shown unless it leads the faction
			// or is the entity itself.
			if (houseView != null && (factionView == null || AtTime == null && factionView.LeadingHouse != houseView ||
				AtTime != null && factionView.GetLeadingHouseAtTime(AtTime) != houseView) && houseView != Entity)
			{
				FlagList[2].gameObject.SetActive(true);

				FlagList[2].InitializeHouseFlagController(this.GameManager, houseView, houseView.Flag, houseView.GetHouseTypeAtTime(AtTime));
				this.TooltipController.SetTooltip(this.FlagList[2].gameObject, houseView);
			}
			else
				FlagList[2].gameObject.SetActive(false);

		}
	}

	public void Set(EntityView entity, WorldTime atTime = null)
	{
		this.Entity = entity;
		this.AtTime = atTime;

		this.UpdateContents();
	}

	private void Flag_PointerClicked(object sender, PointerEventData eventData)
	{
		// Clicks are ignored while the game state cannot be read.
		if (this.GameManager.CanReadState)
		{
			HouseFlagController houseFlagController = sender as HouseFlagController;

			this.GameManager.EntityViewManager.HandleClick(houseFlagController.Entity, eventData);
		}
	}
}
