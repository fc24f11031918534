/*
 * Shows a panel pinned above one star system during combat buildup. The panel shows a fleet
 * strength figure, the system ruler's card, a status icon with a tooltip for the player or enemy
 * side, and an optional button asking the system to join. Awake builds the child widgets.
 * InitializeSystemFleetSelectorController must then run before the first frame, because Update
 * reads GameManager every frame. Each Set call records the system and hands off to SetGeneric,
 * which picks one status per fleet, turns the ask button on or off through ShowAskButton, and lays
 * out every child rect. Update then keeps the panel over the system's projected screen point, and
 * the ShowActivity coroutine can flash the panel.
 */
using log4net;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Military;

using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TMPro;

using System.Collections.Generic;

/// <summary>
/// Implements IPointerEnterHandler only so that a hovered panel can move above overlapping sibling
/// panels.
/// </summary>
internal class SystemFleetSelectorController : ExtendedBehaviour, IPointerEnterHandler
{
	/// <summary>
	/// Used only for the debug message written when the ask button stays disabled.
	/// </summary>
	private static ILog Log = LogManager.GetLogger(typeof(SystemFleetSelectorController));

	/// <summary>
	/// Margin is the gap between children and around the panel edge, in the units that UIFactory
	/// positions use.
	/// </summary>
	private const float Margin = 4f;
	private const float TextHeight = 24f;
	private const float ButtonHeight = 20f;
	private const float Spacing = 4f;
	private const float PortraitButtonWidth = 32f;
	private const int MaxPortrait = 3;
	private const float InnerWidth = 104f;
	private const float ShowSelectionTime = 0.4f;
	private const float IconsHeight = 20f;
	private const float CardHeight = 44f;

	/// <summary>
	/// The 97 width of the strength text sets the panel width: Margin + 97 + Margin = 105. The ask
	/// button is also sized so it ends at that text's right edge.
	/// </summary>
	private static readonly Vector2 FixedFleetStrengthTextSize = new Vector2(97f, 18f);
	private static readonly Vector2 FixedDiscoveryTextSize = new Vector2(97f, 18f);
	/// <summary>
	/// Card width comes from the card controller's aspect ratio at a fixed height of 44.
	/// </summary>
	private static readonly Vector2 FixedCardSize = new Vector2(RevisedCharacterCardController.AspectRatio * CardHeight, CardHeight);
	/// <summary>
	/// Raises the world anchor by Margin above the system position, so the panel sits slightly
	/// above the system.
	/// </summary>
	private static readonly Vector3 WorldSpaceAnchorLocationOffset = new Vector3(0f, Margin, 0f);

	/// <summary>
	/// Player icons and enemy icons use the same sprite names and differ only by tint, Positive
	/// versus Negative. The possible-add and can't-add icons use white and gray on both sides.
	/// </summary>
	private static readonly SimpleImageRef PlayerLeaderParticipantIcon = new SimpleImageRef("icon_fleetleader_participant", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerLeaderSupporterIcon = new SimpleImageRef("icon_fleetleader_supporter", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerLeaderSupporterCanParticipateIcon = new SimpleImageRef("icon_fleetleader_supportercanparticipate", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerParticipantIcon = new SimpleImageRef("icon_fleetlocation_participant", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerSupporterIcon = new SimpleImageRef("icon_fleetlocation_supporter", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerCanParticipateIcon = new SimpleImageRef("icon_fleetlocation_canparticipate", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerSupporterCanParticipateIcon = new SimpleImageRef("icon_fleetlocation_supportercanparticipate", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerCanSupportIcon = new SimpleImageRef("icon_fleetlocation_cansupport", ColorLibrary.Positive);
	private static readonly SimpleImageRef PlayerPossibleAddIcon = new SimpleImageRef("icon_fleetlocation_possibleadd", RGBColors.White);
	private static readonly SimpleImageRef PlayerCantAddIcon = new SimpleImageRef("icon_fleetlocation_cantadd", RGBColors.Gray);

	private static readonly SimpleImageRef EnemyLeaderParticipantIcon = new SimpleImageRef("icon_fleetleader_participant", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemyLeaderSupporterIcon = new SimpleImageRef("icon_fleetleader_supporter", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemyLeaderSupporterCanParticipateIcon = new SimpleImageRef("icon_fleetleader_supportercanparticipate", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemyParticipantIcon = new SimpleImageRef("icon_fleetlocation_participant", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemySupporterCanParticipateIcon = new SimpleImageRef("icon_fleetlocation_supportercanparticipate", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemySupporterIcon = new SimpleImageRef("icon_fleetlocation_supporter", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemyCanParticipateIcon = new SimpleImageRef("icon_fleetlocation_canparticipate", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemyCanSupportIcon = new SimpleImageRef("icon_fleetlocation_cansupport", ColorLibrary.Negative);
	private static readonly SimpleImageRef EnemyPossibleAddIcon = new SimpleImageRef("icon_fleetlocation_possibleadd", RGBColors.White);
	private static readonly SimpleImageRef EnemyCantAddIcon = new SimpleImageRef("icon_fleetlocation_cantadd", RGBColors.Gray);

	private GameManager GameManager;
	private CanvasGroup CanvasGroup;
	private WindowController Window;
	private Image ColorFilmImage;
	private TextRenderer TextRenderer;
	private TextRenderer DiscoveryTextRenderer;
	private RevisedCharacterCardController Card;
	private TextStyledButtonController AskCallButton;
	private Image PlayerFleetStateIcon;
	private Image EnemyFleetStateIcon;
	private CombatBuildupUIController BuildupController;

	/// <summary>
	/// Set assigns this. The ask button click and the debug log read it.
	/// </summary>
	private StarSystemView Location;
	/// <summary>
	/// World-space point projected to the screen every frame in Update.
	/// </summary>
	private Vector3 MapAnchor;
	/// <summary>
	/// Screen offset added to the projected anchor. SetGeneric sets it to minus half the panel
	/// width.
	/// </summary>
	private Vector2 ScreenOffsetFromMapAnchor;
	private TooltipController TooltipController;
	/// <summary>
	/// When false, the ask button is always disabled, whatever the tutorial state.
	/// </summary>
	private bool IsInteractable;


	/// <summary>
	/// Builds the widget tree before any initialization. Children of Window.Content are created in
	/// order, so the color film, created first, draws behind the texts, card, button and icons.
	/// </summary>
	private void Awake()
	{
		// UI positioning below needs a RectTransform. One is added only if the object lacks one.
		if (GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		CanvasGroup = gameObject.AddComponent<CanvasGroup>();
		TooltipController = gameObject.AddComponent<TooltipController>();

		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);

		ColorFilmImage = UIFactory.CreateWithComponent<Image>(Window.Content);
		// The film starts fully transparent. SetGeneric and ShowActivity are the only places that
		// tint it.
		ColorFilmImage.color = new Color(0f, 0f, 0f, 0f);
		UIFactory.SetCustomStretch(ColorFilmImage.gameObject, 0f, 0f, 1f, 1f);

		TextRenderer = global::TextRenderer.CreateWithinContainer(Window.Content);
		DiscoveryTextRenderer = global::TextRenderer.CreateWithinContainer(Window.Content);

		Card = UIFactory.CreateWithComponent<RevisedCharacterCardController>(Window.Content);

		AskCallButton = UIFactory.CreateWithComponent<TextStyledButtonController>(Window.Content);
		// The handler reads Location and BuildupController, so clicks are meaningful only after
		// Set and initialization.
		AskCallButton.Clicked += AskCallButton_Clicked;

		PlayerFleetStateIcon = UIFactory.CreateWithComponent<Image>(Window.Content);
		EnemyFleetStateIcon = UIFactory.CreateWithComponent<Image>(Window.Content);
	}

	/// <summary>
	/// Must be called after Awake, because it initializes the components Awake created. It must
	/// also be called before Set, because SetGeneric and ShowAskButton use GameManager and
	/// BuildupController.
	/// </summary>
	public void InitializeSystemFleetSelectorController(GameManager gameManager, CombatBuildupUIController buildupController)
	{
		GameManager = gameManager;
		BuildupController = buildupController;
		TooltipController.InitializeTooltipController(GameManager);

		Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Simple, true, false);
		TextRenderer.InitializeTextRenderer(GameManager, TextType.World, TextAlignmentOptions.Center);
		// Only the discovery text uses TooltipOnly link mode. Its tooltip comes from the buildup
		// controller's discovery prediction.
		DiscoveryTextRenderer.InitializeTextRenderer(GameManager, TextType.World, TextAlignmentOptions.Center, null, TextLinkMode.TooltipOnly);
		Card.InitializeRevisedCharacterCardController(GameManager, true, true, true, true);
	}

	private void Update()
	{
		// Re-projects the anchor each frame, so the panel follows camera pans and zooms without
		// any other call.
		Vector2 prevPosition = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
		Vector2 position = prevPosition + ScreenOffsetFromMapAnchor;
		// The result positions the panel's bottom-left corner. With the negative half-width
		// offset, the panel is centered horizontally over the anchor.
		UIFactory.SetPositionFromBottomLeft(gameObject, position.x, position.y);
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		// Moves this panel to the end of its parent's children, so it draws over neighbouring
		// selectors while hovered.
		transform.SetAsLastSibling();
	}

	private void AskCallButton_Clicked(object sender, PointerEventData eventData)
	{
		// The tutorial event is triggered before the join request is sent for the stored Location.
		GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.PostCombatAlert);
		BuildupController.AskCall(Location);
	}

	/// <summary>
	/// Location and MapAnchor must be set before SetGeneric, because ShowAskButton's log and Update
	/// rely on them.
	/// </summary>
	public void Set(StarSystemView location, FleetView fleet, FleetView enemyFleet, bool interactable)
	{
		Location = location;
		IsInteractable = interactable;
		MapAnchor = location.GetPosition() + WorldSpaceAnchorLocationOffset;
		SetGeneric(location, fleet, enemyFleet);
	}

	/// <summary>
	/// Coroutine that pulses the white film twice. Each pulse ramps alpha from 0 to 0.5 over 0.1 s
	/// and back over 0.1 s, so the flash lasts about 0.4 s of game time. For example, 0.05 s into a
	/// fade-in, alpha is 0.5 × 0.05 / 0.1 = 0.25.
	/// </summary>
	public IEnumerator ShowActivity()
	{
		// The current tint is saved so that a red enemy tint from SetGeneric is restored once the
		// flash ends.
		Color prevColor = ColorFilmImage.color;

		//fade in
		float startFadeInTime = Time.time;
		// Time.time advances in frame steps, so the last frame of a ramp can stop short of the
		// peak or zero. The restore at the end sets the final state exactly.
		while (Time.time < startFadeInTime + 0.1f)
		{
			ColorFilmImage.color = new Color(1f, 1f, 1f, 0.5f * (Time.time - startFadeInTime) / 0.1f);
			yield return null;
		}

		//fade out
		float startFadeOutTime = Time.time;
		while (Time.time < startFadeOutTime + 0.1f)
		{
			ColorFilmImage.color = new Color(1f, 1f, 1f, 0.5f - 0.5f * (Time.time - startFadeOutTime) / 0.1f);
			yield return null;
		}

		//fade in
		startFadeInTime = Time.time;
		while (Time.time < startFadeInTime + 0.1f)
		{
			ColorFilmImage.color = new Color(1f, 1f, 1f, 0.5f * (Time.time - startFadeInTime) / 0.1f);
			yield return null;
		}

		//fade out
		startFadeOutTime = Time.time;
		while (Time.time < startFadeOutTime + 0.1f)
		{
			ColorFilmImage.color = new Color(1f, 1f, 1f, 0.5f - 0.5f * (Time.time - startFadeOutTime) / 0.1f);
			yield return null;
		}

		// Restores the saved tint. Without this the film would keep whatever alpha the last frame
		// left.
		ColorFilmImage.color = prevColor;
	}

	/// <summary>
	/// Chooses one status per fleet for this system and then computes the whole layout. The panel
	/// is reused across Set calls, so the first lines undo dimming and tinting from a previous
	/// call.
	/// </summary>
	private void SetGeneric(StarSystemView location, FleetView playerFleet, FleetView enemyFleet)
	{
		CanvasGroup.alpha = 1f;
		Window.Alpha = 1f;
		ColorFilmImage.color = new Color(0f, 0f, 0f, 0f);
		LazyText fleetStrength = LazyText.Get();
		// Shows the enemy fleet's strength when the system is in the enemy fleet. Otherwise it
		// shows the player fleet's strength, including when the system is in neither fleet.
		if (enemyFleet.IsMember(location))
		{
			fleetStrength.Append(enemyFleet.CalculateParticipationStrength(location));
			TextRenderer.SetText(fleetStrength);
			TextRenderer.SetBackingTooltipText(enemyFleet.ExplainParticipationStrength(location));
		}
		else
		{
			fleetStrength.Append(playerFleet.CalculateParticipationStrength(location));
			TextRenderer.SetText(fleetStrength);
			TextRenderer.SetBackingTooltipText(playerFleet.ExplainParticipationStrength(location));
		}
		Card.SetCharacter(location.CurrentRuler);
		// The ask button and discovery text start hidden. Only ShowAskButton, reached from some
		// player branches, turns them back on.
		AskCallButton.gameObject.SetActive(false);
		DiscoveryTextRenderer.ContainerObject.SetActive(false);
		// There are three cases: member of the player fleet, member of the enemy fleet, or
		// neither. Player membership is checked first, so a system reported as a member of both
		// takes the player branch.
		if (playerFleet.IsMember(location))
		{
			// The player's leader system is recognised as the player's home system. The enemy
			// leader system is recognised as the enemy fleet leader's location.
			if (location == GameManager.Game.GalaxyView.PlayerHomeSystem)
			{
				if (playerFleet.IsParticipant(location))
				{
					SetLeaderParticipantStatus(true);
				}
				else if (playerFleet.IsPossibleParticipant(location))
				{
					// Of the player leader states, only this one passes the location and fleet,
					// because only it may show the ask button.
					SetLeaderSupporterCanParticipateStatus(true, location, playerFleet);
				}
				else
				{
					SetLeaderSupporterStatus(true);
				}
			}
			else if (playerFleet.IsParticipant(location))
			{
				SetParticipantStatus(true, location, playerFleet);
			}
			else if (playerFleet.IsPossibleParticipant(location))
			{
				SetSupporterCanParticipateStatus(true, location, playerFleet);
			}
			else
			{
				SetSupporterStatus(true, location, playerFleet);
			}
			// In membership cases only the owning side's icon shows. The other icon is made fully
			// transparent.
			EnemyFleetStateIcon.color = new Color(0f, 0f, 0f, 0f);
		}
		else if (enemyFleet.IsMember(location))
		{
			if (location == enemyFleet.Leader.Location)
			{
				if (enemyFleet.IsParticipant(location))
				{
					SetLeaderParticipantStatus(false);
				}
				else if (enemyFleet.IsPossibleParticipant(location))
				{
					// Nulls are passed here because the enemy branch of this method uses neither
					// argument.
					SetLeaderSupporterCanParticipateStatus(false, null, null);
				}
				else
				{
					SetLeaderSupporterStatus(false);
				}
			}
			else if (enemyFleet.IsParticipant(location))
			{
				SetParticipantStatus(false, location, enemyFleet);
			}
			else if (enemyFleet.IsPossibleParticipant(location))
			{
				SetSupporterCanParticipateStatus(false, location, enemyFleet);
			}
			else
			{
				SetSupporterStatus(false, location, enemyFleet);
			}

			PlayerFleetStateIcon.color = new Color(0f, 0f, 0f, 0f);
			// A 25% red tint marks a system that belongs to the enemy fleet.
			ColorFilmImage.color = new Color(1f, 0f, 0f, 0.25f);
		}
		else
		{
			// Systems in neither fleet are dimmed. If either fleet could take the system, only the
			// window background is halved. Otherwise the whole canvas group, including the text
			// and icons, is drawn at half alpha.
			if (playerFleet.IsPossibleMember(location) || enemyFleet.IsPossibleMember(location))
			{
				Window.Alpha = 0.5f;
			}
			else
			{
				CanvasGroup.alpha = 0.5f;
			}
			// This text is passed to IsPossibleEventualMember and, on the last branch, into the
			// CannotAdd tooltip.
			LazyText invalidReason = LazyText.Get();
			// The checks go from strongest to weakest: possible participant, then possible member,
			// then possible eventual member. The first match wins.
			if (playerFleet.IsPossibleParticipant(location))
			{
				SetCanParticipateStatus(true, location, playerFleet);
			}
			else if (playerFleet.IsPossibleMember(location))
			{
				SetCanSupportStatus(true, location, playerFleet);
			}
			else if (playerFleet.IsPossibleEventualMember(location, invalidReason))
			{
				SetPossibleAddStatus(true, location, playerFleet);
			}
			else
			{
				SetCannotAddStatus(true, location, playerFleet, invalidReason);
			}
			// A fresh text is created for the enemy checks so the player's reason does not carry
			// into the enemy tooltip.
			invalidReason = LazyText.Get();
			if (enemyFleet.IsPossibleParticipant(location))
			{
				SetCanParticipateStatus(false, location, enemyFleet);
			}
			else if (enemyFleet.IsPossibleMember(location))
			{
				SetCanSupportStatus(false, location, enemyFleet);
			}
			else if (enemyFleet.IsPossibleEventualMember(location, invalidReason))
			{
				SetPossibleAddStatus(false, location, enemyFleet);
			}
			else
			{
				SetCannotAddStatus(false, location, enemyFleet, invalidReason);
			}
		}
		// Stays zero-sized unless discovery text is shown. Its yMax is then 0 and the card starts
		// at Margin.
		Rect discoveryTextRect = new Rect(0f, 0f, 0f, 0f);
		// This depends on the branches above, because only ShowAskButton activates the button. The
		// discovery row is reserved only when both a player surprise and an active button are
		// present.
		if (BuildupController.HasPlayerSurprise && AskCallButton.gameObject.activeSelf)
		{
			discoveryTextRect = new Rect(Margin, Margin, FixedDiscoveryTextSize.x, FixedDiscoveryTextSize.y);
			UIFactory.SetPositionInFixedParent(DiscoveryTextRenderer.ContainerObject, discoveryTextRect);
		}
		// The card's x position is shifted left by the amount its width exceeds its height. For a
		// hypothetical 60-wide card, x = 4 − (60 − 44) = −12.
		Rect cardRect = new Rect(Margin - (FixedCardSize.x - FixedCardSize.y), discoveryTextRect.yMax + Margin, FixedCardSize.x, CardHeight);
		UIFactory.SetPositionInFixedParent(Card.gameObject, cardRect);

		// The width works out to 97 − cardRect.xMax, so the button's right edge always lands at
		// Margin + 97 = 101, aligned with the strength text.
		Rect askRect = new Rect(cardRect.xMax + Margin, discoveryTextRect.yMax + Margin, Margin + FixedFleetStrengthTextSize.x - cardRect.xMax - Margin, ButtonHeight);
		UIFactory.SetPositionInFixedParent(AskCallButton.gameObject, askRect);

		// Icons take half the button width at most, capped at 20, so the two icons fit side by
		// side under the button.
		float iconsSize = Mathf.Min(askRect.width * 0.5f, IconsHeight);

		// The player icon sits under the button's left edge and is centered vertically within a
		// 20-high band.
		Rect playerIconsRect = new Rect(cardRect.xMax + Margin, askRect.yMax + Margin + (IconsHeight - iconsSize) / 2f, iconsSize, iconsSize);
		UIFactory.SetPositionInFixedParent(PlayerFleetStateIcon.gameObject, playerIconsRect);

		// The enemy icon is right-aligned with the button and shares the player icon's row.
		Rect enemyIconRect = new Rect(askRect.xMax - iconsSize, playerIconsRect.yMin, iconsSize, iconsSize);
		UIFactory.SetPositionInFixedParent(EnemyFleetStateIcon.gameObject, enemyIconRect);

		// Without discovery text, the card spans y 4–48, so this text spans 52–70. The buttons and
		// icons (4–24 and 28–48) stay within the card's band.
		Rect statusTextRect = new Rect(Margin, cardRect.yMax + Margin, FixedFleetStrengthTextSize.x, FixedFleetStrengthTextSize.y);
		UIFactory.SetPositionInFixedParent(TextRenderer.ContainerObject, statusTextRect);

		// Adds a trailing margin. In the example above the panel is 105 × 74.
		Vector2 fleetSelectorSize = new Vector2(statusTextRect.xMax + Margin, statusTextRect.yMax + Margin);
		UIFactory.SetSize(gameObject, fleetSelectorSize);
		// The negative half-width centers the panel on the anchor. A y of 0 leaves its bottom edge
		// at the anchor.
		ScreenOffsetFromMapAnchor = new Vector2(fleetSelectorSize.x * -0.5f, 0f);
	}

	/// <summary>
	/// Each Set…Status method sets the icon sprite and tooltip for one side. Only the player branch
	/// of the four "can" states calls ShowAskButton.
	/// </summary>
	private void SetLeaderParticipantStatus(bool isPlayer)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerLeaderParticipantIcon);
			// Leader tooltips are plain parameter strings. The other states use game text
			// formatted with the ruler, and for the enemy also with the fleet leader.
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, LazyText.Get(Parameters.GetString("Combat.Selection.Player.LeaderParticipant")));
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyLeaderParticipantIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, LazyText.Get(Parameters.GetString("Combat.Selection.Enemy.LeaderParticipant")));
		}
	}

	private void SetLeaderSupporterCanParticipateStatus(bool isPlayer, StarSystemView location, FleetView fleet)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerLeaderSupporterCanParticipateIcon);
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, LazyText.Get(Parameters.GetString("Combat.Selection.Player.LeaderSupporterCanParticipate")));
			ShowAskButton(location, fleet);
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyLeaderSupporterCanParticipateIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, LazyText.Get(Parameters.GetString("Combat.Selection.Enemy.LeaderSupporterCanParticipate")));
		}
	}

	private void SetLeaderSupporterStatus(bool isPlayer)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerLeaderSupporterIcon);
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, LazyText.Get(Parameters.GetString("Combat.Selection.Player.LeaderSupporter")));
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyLeaderSupporterIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, LazyText.Get(Parameters.GetString("Combat.Selection.Enemy.LeaderSupporter")));
		}
	}

	private void SetParticipantStatus(bool isPlayer, StarSystemView location, FleetView fleet)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerParticipantIcon);
			// The ruler is passed as a text argument to the localized template under this key.
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Player.Participant", location.CurrentRuler));
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyParticipantIcon);
			// Enemy participant text also receives the enemy fleet's leader.
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Enemy.Participant", location.CurrentRuler, fleet.Leader));
		}
	}

	private void SetSupporterCanParticipateStatus(bool isPlayer, StarSystemView location, FleetView fleet)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerSupporterCanParticipateIcon);
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Player.SupporterCanParticipate", location.CurrentRuler));
			ShowAskButton(location, fleet);
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemySupporterCanParticipateIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Enemy.SupporterCanParticipate", location.CurrentRuler, fleet.Leader));
		}
	}

	/// <summary>
	/// Player-side fleet members that are neither participants nor possible participants get no ask
	/// button.
	/// </summary>
	private void SetSupporterStatus(bool isPlayer, StarSystemView location, FleetView fleet)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerSupporterIcon);
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Player.Supporter", location.CurrentRuler));
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemySupporterIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Enemy.Supporter", location.CurrentRuler, fleet.Leader));
		}
	}

	private void SetCanParticipateStatus(bool isPlayer, StarSystemView location, FleetView fleet)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerCanParticipateIcon);
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Player.CanParticipate", location.CurrentRuler));
			ShowAskButton(location, fleet);
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyCanParticipateIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Enemy.CanParticipate", location.CurrentRuler, fleet.Leader));
		}
	}

	private void SetCanSupportStatus(bool isPlayer, StarSystemView location, FleetView fleet)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerCanSupportIcon);
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Player.CanSupport", location.CurrentRuler));
			ShowAskButton(location, fleet);
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyCanSupportIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Enemy.CanSupport", location.CurrentRuler, fleet.Leader));
		}
	}

	private void SetPossibleAddStatus(bool isPlayer, StarSystemView location, FleetView fleet)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerPossibleAddIcon);
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Player.PossibleAdd", location.CurrentRuler));
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyPossibleAddIcon);
			// Unlike the other enemy states, the enemy PossibleAdd text receives only the ruler.
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Enemy.PossibleAdd", location.CurrentRuler));
		}
	}

	private void SetCannotAddStatus(bool isPlayer, StarSystemView location, FleetView fleet, LazyText invalidReason)
	{
		if (isPlayer)
		{
			PlayerFleetStateIcon.SetConcise(PlayerCantAddIcon);
			// The reason filled in during the eventual-member check becomes an argument of the
			// CannotAdd text.
			TooltipController.SetTooltipText(PlayerFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Player.CannotAdd", location.CurrentRuler, invalidReason));
		}
		else
		{
			EnemyFleetStateIcon.SetConcise(EnemyCantAddIcon);
			TooltipController.SetTooltipText(EnemyFleetStateIcon.gameObject, GameManager.Game.GetText("Combat.Selection.Enemy.CannotAdd", location.CurrentRuler, invalidReason));
		}
	}

	/// <summary>
	/// The caller must have set Location and IsInteractable through Set before this runs. It
	/// activates the button, fills its label and tooltip from the buildup controller, adds a
	/// discovery prediction during a player surprise, and then decides whether the button is
	/// enabled.
	/// </summary>
	private void ShowAskButton(StarSystemView location, FleetView playerFleet)
	{
		AskCallButton.gameObject.SetActive(true);
		LazyText labelText = LazyText.Get();
		LazyText tooltipText = LazyText.Get();
		// The buildup controller fills both texts for this location, one for the button label and
		// one for its tooltip.
		BuildupController.GetJoinText(location, labelText, tooltipText);
		AskCallButton.SetTooltip(GameManager, tooltipText);
		AskCallButton.LazyText = labelText;
		// Discovery text is shown only while the player has surprise. SetGeneric then reserves a
		// row for it above the card.
		if (BuildupController.HasPlayerSurprise)
		{
			DiscoveryTextRenderer.ContainerObject.SetActive(true);
			LazyText discoveryStatus = LazyText.Get();
			LazyText discoveryStatusDescription = LazyText.Get();
			BuildupController.GetDiscoveryPrediction(location, discoveryStatus, discoveryStatusDescription);
			DiscoveryTextRenderer.SetText(discoveryStatus);
			DiscoveryTextRenderer.SetBackingTooltipText(discoveryStatusDescription);
		}
		// Not being interactable or not being allowed to request forces the button off before any
		// tutorial checks.
		if (!IsInteractable || !BuildupController.PlayerCanRequest)
		{
			AskCallButton.IsButtonEnabled = false;
		}
		else
		{
			// && binds tighter than ||. The button is enabled if CombatJoin is unlocked, or this
			// is the tutorial's capture-spy system, or CombatJoinVassals is unlocked and the
			// system's current leader is the player character.
			AskCallButton.IsButtonEnabled = GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.CombatJoin) || location == GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.CaptureSpySystem) || GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.CombatJoinVassals) && location.CurrentLeader.IsPlayerCharacter;
		}
		if (!AskCallButton.IsButtonEnabled)
		{
			// Records each input to the enable decision, so the reason a disabled button stayed
			// off can be traced.
			Log.Debug($"Kept AskCall disabled for {Location}. IsInteractable = {IsInteractable}, BuildupController.PlayerCanRequest = {BuildupController.PlayerCanRequest}, Is TutorialLock.CombatJoin Unlocked = {GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.CombatJoin)}, Is TutorialLock.CombatJoinVassals Unlocked = {GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.CombatJoinVassals)}");
		}
	}
}
