/*
 * Shows a faction as a square emblem followed by its name through an EntityLabel. Hover tooltips
 * come from a pooled FactionTooltipController, and clicks go to the entity view manager.
 * SetFaction stores the faction and an optional replacement text, then rebuilds through
 * UpdateContents.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// label showing a faction's emblem and name
internal class FactionLabel : GalaxyUpdateLinkedBehaviour {
	// Constructor

	private FactionView Faction;
	private EntityLabel EntityLabel;
	private Image FactionEmblemBackground;
	private Image FactionEmblem;

	private LazyText OverrideText;

	// Set up

	private void Awake() {
		name = "Faction Label";
		if (gameObject.GetComponent<RectTransform>() == null) {
			gameObject.AddComponent<RectTransform>();
		}

		GameObject emblemContainer = UIFactory.CreateEmpty("Faction Emblem Container", gameObject);
		emblemContainer.AddComponent<LayoutElement>().SetConcise(preferredWidth: 305f, preferredHeight: 32f);
		emblemContainer.AddComponent<HorizontalLayoutGroup>();

		FactionEmblemBackground = UIFactory.CreateWithComponent<Image>(emblemContainer);
		// Height drives width at ratio 1, keeping the emblem background square at the row's
		// height.
		AspectRatioFitter background_aspect = FactionEmblemBackground.gameObject.AddComponent<AspectRatioFitter>();
		background_aspect.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
		background_aspect.aspectRatio = 1;

		// The emblem is a child stretched over the background, so hiding the background hides the
		// emblem as well.
		FactionEmblem = UIFactory.CreateWithComponent<Image>(FactionEmblemBackground.gameObject);
		UIFactory.SetCustomStretch(FactionEmblem.gameObject, 0f, 0f, 1f, 1f);


		// EntityLabel runs on this same object, and its Awake adds the horizontal layout and the
		// text after the emblem container already exists, so the emblem comes first in the row.
		EntityLabel = gameObject.AddComponent<EntityLabel>();
		EntityLabel.gameObject.AddComponent<LayoutElement>();
		(EntityLabel as EntityLabel).CreateTooltip = CreateTooltip;
		(EntityLabel as EntityLabel).PointerClicked = OnPointerClicked;
	}

	public void InitializeFactionLabel(GameManager gameManager, TextLinkMode linkMode = TextLinkMode.Active) {
		InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
		EntityLabel.InitializeEntityLabel(gameManager, linkMode);
	}


	// Methods

	public void SetFaction(FactionView faction, LazyText overrideText = null) {
		Faction = faction;
		OverrideText = overrideText;
		UpdateContents();
	}

	public override void UpdateContents() {
		if (Faction == null) {
			// With no faction, the label is empty and not a link, and the emblem is hidden.
			EntityLabel.SetText(LazyText.Get(), false);
			FactionEmblemBackground.gameObject.SetActive(false);
		} else {
			// Override text is shown without a link; otherwise the faction name, or a fixed
			// master-faction text, is shown as a link.
			if (OverrideText != null) {
				EntityLabel.SetText(OverrideText, false);
			} else if (Faction.IsMasterFaction) {
				EntityLabel.SetText(LazyText.Get("Master Faction"), true);
			} else {
				EntityLabel.SetText(LazyText.Get(Faction), true);
			}

			// The background uses the flag's primary colour darkened and the symbol uses it
			// brightened. A master faction shows only the background, and a faction that is not
			// visible shows neither.
			if (Faction.IsVisible) {
				FactionEmblemBackground.gameObject.SetActive(true);
				FactionEmblemBackground.color = Faction.Flag.GetPrimaryColor().Darken();
				if (Faction.IsMasterFaction) {
					FactionEmblem.gameObject.SetActive(false);
				} else {
					FactionEmblem.gameObject.SetActive(true);
					FactionEmblem.sprite = Faction.GetEmblem();
					FactionEmblem.color = Faction.Flag.GetPrimaryColor().Brighten();
				}
			} else {
				FactionEmblem.gameObject.SetActive(false);
				FactionEmblemBackground.gameObject.SetActive(false);
			}
		}
	}

	private ExtendedBehaviour CreateTooltip() {
		FactionTooltipController tooltip = MainManager.GlobalObjectPool.Get<FactionTooltipController>();
		tooltip.InitializeFactionTooltipController(GameManager);
		tooltip.SetFaction(Faction);
		return tooltip;
	}

	private void OnPointerClicked(PointerEventData eventData) {
		GameManager.EntityViewManager.HandleClick(Faction, eventData);
	}
}
