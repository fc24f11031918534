/*
 * Builds a clickable, draggable flag graphic for an entity. Awake puts a background image and a
 * drag handler on this object and adds symbol and top-bar child images.
 * InitializeHouseFlagController must then run to bind the entity to the drag handler, tint the
 * background and symbol from the flag's primary color and pick the top-bar color by rank. Clicks
 * are passed to PointerClicked subscribers, with this controller as sender.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class HouseFlagController : ExtendedBehaviour, IPointerClickHandler, IEventSystemHandler
{
	private Image FlagBackground;

	private Image FlagSymbol;

	private Image FlagTopbar;

	public EntityView Entity
	{
		get;
		private set;
	}

	public EntityDragHandler DragHandler
	{
		get;
		private set;
	}

	public event PointerEventHandler PointerClicked;

	private void Awake()
	{
		base.name = "Flag";
		this.DragHandler = base.gameObject.AddComponent<EntityDragHandler>();
		this.FlagBackground = base.gameObject.AddComponent<Image>();
		this.FlagBackground.sprite = MainManager.ResourceManager.GetImage("card_flag_back");
		this.FlagSymbol = UIFactory.CreateWithComponent<Image>("Symbol", base.gameObject);
		// The symbol and top bar ignore raycasts, so pointer clicks and drags hit the background
		// image, which sits on the object carrying this component and the drag handler.
		this.FlagSymbol.raycastTarget = false;
		UIFactory.SetCustomStretch(this.FlagSymbol.gameObject, 0.125f, 0.125f, 0.875f, 0.875f);
		this.FlagTopbar = UIFactory.CreateWithComponent<Image>("Top Bar", base.gameObject);
		this.FlagTopbar.sprite = MainManager.ResourceManager.GetImage("card_flag_topbar");
		this.FlagTopbar.raycastTarget = false;
		UIFactory.SetCustomStretch(this.FlagTopbar.gameObject, 0f, 0f, 1f, 1f);
	}

	public void InitializeHouseFlagController(GameManager gameManager, EntityView entity, HouseFlag flag, HouseType rank)
	{
		this.Entity = entity;
		this.DragHandler.InitializeEntityDragHandler(gameManager);
		this.DragHandler.Set(entity);
		// The background and symbol share one primary color, darkened and brightened by half, so
		// the symbol stands out against the background.
		this.FlagBackground.color = flag.GetPrimaryColor(1f).Darken(0.5f);
		this.FlagSymbol.sprite = MainManager.ResourceManager.GetImage(flag.EmblemID);
		this.FlagSymbol.color = flag.GetPrimaryColor(1f).Brighten(0.5f);
		if (rank == HouseType.Archon)
		{
			this.FlagTopbar.color = ColorManager.RankArchon;
			return;
		}
		if (rank == HouseType.Leader)
		{
			this.FlagTopbar.color = ColorManager.RankLeader;
			return;
		}
		if (rank == HouseType.Ruler)
		{
			this.FlagTopbar.color = ColorManager.RankRuler;
			return;
		}
		// Any rank other than Archon, Leader or Ruler falls through to the noble color.
		this.FlagTopbar.color = ColorManager.RankNoble;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// With no subscribers the click is dropped.
		if (this.PointerClicked != null)
		{
			this.PointerClicked(this, eventData);
		}
	}
}
