/*
 * Shows a star system's name as a clickable entity label with a ringed-planet emblem beside it.
 * SetStarSystem stores the system and an optional replacement text, then UpdateContents pushes the
 * text into the EntityLabel. The label calls back into this class to build a star-system tooltip
 * and to pass clicks on to the game's entity view manager, both of which use the stored system.
 * InitializeStarSystemLabel must be called before the label is used, since it sets up the
 * GameManager that those callbacks read.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class StarSystemLabel : GalaxyUpdateLinkedBehaviour
{
	private StarSystemView StarSystem;
	LazyText OverrideText;

	private EntityLabel EntityLabel;



	public StarSystemLabel()
    {
    }

	#region MonoBehaviour
	private void Awake()
	{
		name = "Star System Label";

		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		// The emblem container has a preferred size of 305 by 32; its height sets the emblem's
		// width through a 1:1 aspect ratio.
		var starEmblemContainer = UIFactory.CreateEmpty("Star Emblem Container", gameObject);
		starEmblemContainer.AddComponent<LayoutElement>().SetConcise(0f, 0f, 305f, 32f);
		starEmblemContainer.AddComponent<HorizontalLayoutGroup>();
		var starEmblemShadow = UIFactory.CreateWithComponent<Image>(starEmblemContainer);
		var aspectRatioFitter = starEmblemShadow.gameObject.AddComponent<AspectRatioFitter>();
		aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
		aspectRatioFitter.aspectRatio = 1f;
		starEmblemShadow.color = UIFactory._TextBackgroundColor;
		var starEmblem = UIFactory.CreateWithComponent<Image>(starEmblemShadow.gameObject);
		// The emblem fills its shadow image completely, so the shadow colour shows only through
		// transparent parts of the sprite.
		starEmblem.gameObject.SetCustomStretch(0f, 0f, 1f, 1f);
		starEmblem.sprite = MainManager.ResourceManager.GetImage("ringed-planet");
		starEmblem.color = Color.white;

		EntityLabel = gameObject.AddComponent<EntityLabel>();
		EntityLabel.gameObject.AddComponent<LayoutElement>();
		// EntityLabel calls these delegates itself, so the tooltip is only built when the label
		// asks for it.
		EntityLabel.CreateTooltip = CreateTooltip;
		EntityLabel.PointerClicked = OnPointerClicked;
	}
	#endregion

	public void InitializeStarSystemLabel(GameManager gameManager, TextLinkMode linkMode = TextLinkMode.Active)
	{
		InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
		EntityLabel.InitializeEntityLabel(gameManager, linkMode);
	}

	/// <summary>
	/// Passing null for overrideText restores the star system's own name on the next update.
	/// </summary>
	public void SetStarSystem(StarSystemView starSystem, LazyText overrideText = null)
	{
		StarSystem = starSystem;
		OverrideText = overrideText;

		UpdateContents();
	}

	public override void UpdateContents()
	{
		// With no star system the label is cleared to empty text instead of keeping old contents.
		if (StarSystem == null)
		{
			EntityLabel.SetText(LazyText.Get(), false);
		}
		else
        {
			if (OverrideText != null)
			{
				EntityLabel.SetText(OverrideText, false);
			}
			else
			{
				EntityLabel.SetText(LazyText.Get(StarSystem), true);
			}
		}
	}

	private ExtendedBehaviour CreateTooltip()
	{
		// The tooltip comes from the global object pool and is set up fresh each time with the
		// current star system.
		var tip = MainManager.GlobalObjectPool.Get<StarSystemTooltipController>();
		tip.InitializeStarSystemTooltipController(GameManager);
		tip.SetStarSystem(StarSystem);
		return tip;
	}

	private void OnPointerClicked(PointerEventData eventData)
	{
		GameManager.EntityViewManager.HandleClick(StarSystem, eventData);
	}
}
