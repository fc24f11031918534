/*
 * Shows a house's name through an EntityLabel, with a square emblem beside it. Awake builds the
 * layout and points the label's tooltip factory and click callback at this class. The layout is a
 * horizontally laid-out container holding the emblem background, with the emblem image stretched
 * over it. InitializeHouseLabel must run before SetHouse, because SetHouse stores the house and
 * optional override text and redraws at once through UpdateContents. Clicks go to the entity view
 * manager, and tooltips come from the global object pool.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class HouseLabel : GalaxyUpdateLinkedBehaviour
{
	private HouseView House;

	private EntityLabel EntityLabel;

	private Image HouseEmblemBackground;

	private Image HouseEmblem;

	private LazyText OverrideText;

	private void Awake()
	{
		base.name = "House Label";
		// Adds a RectTransform only when one is missing, so this object can take part in UI
		// layout.
		if (base.gameObject.GetComponent<RectTransform>() == null)
		{
			base.gameObject.AddComponent<RectTransform>();
		}
		GameObject value = UIFactory.CreateEmpty("House Emblem Container", base.gameObject);
		value.AddComponent<LayoutElement>().SetConcise(0f, 0f, 305f, 32f, 0f, 0f);
		value.AddComponent<HorizontalLayoutGroup>();
		this.HouseEmblemBackground = UIFactory.CreateWithComponent<Image>(value);
		AspectRatioFitter aspectRatioFitter = this.HouseEmblemBackground.gameObject.AddComponent<AspectRatioFitter>();
		// Width follows height at a ratio of 1, so the emblem background stays square at whatever
		// height the container gives it.
		aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
		aspectRatioFitter.aspectRatio = 1f;
		this.HouseEmblem = UIFactory.CreateWithComponent<Image>(this.HouseEmblemBackground.gameObject);
		UIFactory.SetCustomStretch(this.HouseEmblem.gameObject, 0f, 0f, 1f, 1f);
		this.EntityLabel = base.gameObject.AddComponent<EntityLabel>();
		this.EntityLabel.gameObject.AddComponent<LayoutElement>();
		// Both callbacks read the current House, so the tooltip and click always refer to the last
		// house set.
		this.EntityLabel.CreateTooltip = new System.Func<ExtendedBehaviour>(this.CreateTooltip);
		this.EntityLabel.PointerClicked = new System.Action<PointerEventData>(this.OnPointerClicked);
	}

	public void InitializeHouseLabel(GameManager gameManager, TextLinkMode linkMode = TextLinkMode.Active)
	{
		base.InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
		this.EntityLabel.InitializeEntityLabel(gameManager, linkMode);
	}

	public void SetHouse(HouseView house, LazyText overrideText = null)
	{
		this.House = house;
		this.OverrideText = overrideText;
		this.UpdateContents();
	}

	public override void UpdateContents()
	{
		// With no house, the text is cleared and the emblem background is hidden. The emblem child
		// is hidden along with its parent, whatever its own active state.
		if (this.House == null)
		{
			this.EntityLabel.SetText(LazyText.Get(null, null, null, null, null, null, null, null, null), false);
			this.HouseEmblemBackground.gameObject.SetActive(false);
			return;
		}
		if (this.OverrideText != null)
		{
			this.EntityLabel.SetText(this.OverrideText, false);
		}
		else
		{
			// Text is built from the house itself only when no override text was given.
			this.EntityLabel.SetText(LazyText.Get(this.House, null, null, null, null, null, null, null, null), true);
		}
		if (this.House.IsVisible)
		{
			this.HouseEmblemBackground.gameObject.SetActive(true);
			this.HouseEmblemBackground.color = this.House.Flag.GetPrimaryColor(1f).Darken(0.5f);
			// A leading house shows only the darkened background, with no emblem sprite.
			if (this.House.IsLeadingHouse)
			{
				this.HouseEmblem.gameObject.SetActive(false);
				return;
			}
			this.HouseEmblem.gameObject.SetActive(true);
			this.HouseEmblem.sprite = this.House.GetEmblem();
			this.HouseEmblem.color = this.House.Flag.GetPrimaryColor(1f).Brighten(0.5f);
			return;
		}
		else
		{
			// A house that is not visible shows text only, with no emblem or background.
			this.HouseEmblem.gameObject.SetActive(false);
			this.HouseEmblemBackground.gameObject.SetActive(false);
		}
	}

	private ExtendedBehaviour CreateTooltip()
	{
		// Returns null when no house is set. Otherwise it takes a tooltip from the global pool and
		// sets it up for this house.
		if (this.House != null)
		{
			HouseTooltipController houseTooltipController = MainManager.GlobalObjectPool.Get<HouseTooltipController>(null);
			houseTooltipController.InitializeHouseTooltipController(this.GameManager);
			houseTooltipController.SetHouse(this.House);
			return houseTooltipController;
		}
		return null;
	}

	private void OnPointerClicked(PointerEventData eventData)
	{
		// Hands the click, together with the current house, to the entity view manager.
		this.GameManager.EntityViewManager.HandleClick(this.House, eventData);
	}
}
