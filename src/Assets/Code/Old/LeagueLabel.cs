/*
 * Shows a league as a clickable entity label with a square, flag-colored emblem beside it. Awake
 * builds the fixed UI: an emblem container holding a background image, with the emblem image
 * stretched over it. Awake also adds an EntityLabel whose tooltip and click callbacks point back
 * into this class. InitializeLeagueLabel passes the GameManager to the base class and the label.
 * SetLeague stores the league and optional override text, then redraws through UpdateContents.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class LeagueLabel : GalaxyUpdateLinkedBehaviour
{
	private LeagueView League;
	private EntityLabel EntityLabel;
	private GameObject LeagueEmblemContainer;
	private Image LeagueEmblemBackground;
	private Image LeagueEmblem;
	private LazyText OverrideText;

	private void Awake()
	{
		name = "League Label";
		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent(typeof(RectTransform));
		}
		LeagueEmblemContainer = UIFactory.CreateEmpty("League Emblem Container", gameObject);
		LeagueEmblemContainer.AddComponent<LayoutElement>().SetConcise(0f, 0f, 305f, 32f, 0f, 0f);
		LeagueEmblemContainer.AddComponent(typeof(HorizontalLayoutGroup));
		LeagueEmblemBackground = UIFactory.CreateWithComponent<Image>(LeagueEmblemContainer);
		// Height drives width at ratio 1, so the background stays square; a 32-high row gives a
		// 32-wide background.
		AspectRatioFitter aspectRatioFitter = LeagueEmblemBackground.gameObject.AddComponent<AspectRatioFitter>();
		aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
		aspectRatioFitter.aspectRatio = 1f;
		LeagueEmblem = UIFactory.CreateWithComponent<Image>(LeagueEmblemBackground.gameObject);
		// Anchors from (0,0) to (1,1) make the emblem fill its background exactly.
		UIFactory.SetCustomStretch(LeagueEmblem.gameObject, 0f, 0f, 1f, 1f);
		EntityLabel = (EntityLabel)gameObject.AddComponent(typeof(EntityLabel));
		EntityLabel.gameObject.AddComponent(typeof(LayoutElement));
		// The label raises these hooks, so tooltips and clicks always see the current League
		// field.
		EntityLabel.CreateTooltip = CreateTooltip;
		EntityLabel.PointerClicked = OnPointerClicked;
	}

	public void InitializeLeagueLabel(GameManager gameManager, TextLinkMode linkMode = TextLinkMode.Active)
	{
		InitializeGalaxyUpdateLinkedBehaviour(gameManager);
		EntityLabel.InitializeEntityLabel(gameManager, linkMode);
	}

	public void SetLeague(LeagueView league, LazyText overrideText = null)
	{
		League = league;
		OverrideText = overrideText;
		UpdateContents();
	}

	public override void UpdateContents()
	{
		// With no league, the label text is cleared and the emblem is hidden.
		if (League == null)
		{
			EntityLabel.SetText(LazyText.Get(null), false);
			LeagueEmblemContainer.SetActive(value: false);
			return;
		}
		// Override text replaces the league name, and only the league's own name is fully linked.
		if (OverrideText != null)
		{
			EntityLabel.SetText(OverrideText, false);
		}
		else
		{
			EntityLabel.SetText(LazyText.Get(League), linkEntireLabel: true);
		}
		// Both emblem colors come from the flag's primary color: darkened by half for the
		// background and brightened by half for the emblem, so the two contrast.
		if (League.IsVisible)
		{
			LeagueEmblemContainer.SetActive(value: true);
			LeagueEmblemBackground.color = League.Flag.GetPrimaryColor().Darken(0.5f);
			LeagueEmblem.sprite = League.GetEmblem();
			LeagueEmblem.color = League.Flag.GetPrimaryColor().Brighten(0.5f);
		}
		else
		{
			LeagueEmblemContainer.gameObject.SetActive(value: false);
		}
	}

	private ExtendedBehaviour CreateTooltip()
	{
		// A null result means no tooltip is shown for an empty label.
		if (League == null)
		{
			return null;
		}
		// The pooled tooltip is re-initialized with this label's GameManager each time it is
		// fetched.
		LeagueTooltipController leagueTooltipController = MainManager.GlobalObjectPool.Get<LeagueTooltipController>();
		leagueTooltipController.InitializeLeagueTooltipController(GameManager);
		leagueTooltipController.SetLeague(League);
		return leagueTooltipController;
	}

	private void OnPointerClicked(PointerEventData eventData)
	{
		// Clicks on an empty label are ignored.
		if (League != null)
		{
			GameManager.EntityViewManager.HandleClick(League, eventData);
		}
	}
}
