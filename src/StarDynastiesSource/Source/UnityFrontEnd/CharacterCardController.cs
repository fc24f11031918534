/*
 * Builds and refreshes a Unity UI card for one character: a portrait flanked by league and faction
 * emblems, social-rank pips, a happiness bar, two approval bars measured against a contrast
 * character, happiness-change arrows, feeling-modifier icons and a column of state icons. Awake
 * creates every child once, placed in a 176 by 128 reference space.
 * InitializeCharacterCardController must then be called with a GameManager before SetCharacter
 * stores the character and options and calls UpdateContents, which resets and redraws every part.
 * Hovering an approval bar records a time, Update opens a shared FeelingLayerControl once the
 * tooltip delay has passed, and leaving the bar records a hide time exposed through
 * FeelingLayerControl.IParent. Portrait clicks are re-raised as CardClicked, and emblem clicks are
 * passed to the entity view manager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Text;
using System;
using System.Linq;
using Telmetra.StarDynasties.FrontEnd.Logging;
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;

internal class CharacterCardController : PooledGalaxyUpdateLinkedBehaviour, FeelingLayerControl.IParent
{
	/// <summary>
	/// Width over height of the reference layout: 176 / 128 = 1.375, so the aspect layout element
	/// added in Awake keeps the card in the same proportions as RefSize.
	/// </summary>
	public const float AspectRatio = 1.375f;

	/// <summary>
	/// Slot counts for the pips, the happiness-change arrows and the modifier icons; the arrow and
	/// modifier lists hold two images per slot, a shadow and the icon above it.
	/// </summary>
	private const int NumPips = 4;
	private const int NumHappinessMarker = 6;
	private const int NumModifierMarker = 4;

	/// <summary>
	/// Reference size in layout units; every rectangle below is given in this space and passed with
	/// RefRect to UIFactory.SetCustomStretch.
	/// </summary>
	public static readonly Vector2 RefSize = new Vector2 (176, 128);
	public static readonly Rect RefRect = new Rect (0, 0, 176, 128);

	/// <summary>
	/// Layout of the 176 by 128 card: emblems and pips fill the left 32-unit column, the 128-unit
	/// portrait sits at x 32, and the approval bars split the right 16-unit strip. The state column
	/// overlaps the portrait's right edge.
	/// </summary>
	private readonly Rect LeagueEmblemRect = new Rect (0, 96, 32, 32);
	private readonly Rect FactionEmblemRect = new Rect (0, 64, 32, 32);
	private readonly Rect PipColumnRect = new Rect (0, 0, 16, 64);
	private readonly Rect HappinessRect = new Rect (16, 0, 16, 64);
	private readonly Rect PortraitRect = new Rect (32, 0, 128, 128);
	private readonly Rect HappinessChangeMarkerRect = new Rect (32, 0, 26, 74);
	private readonly Rect ModifierMarkersRect = new Rect (56, 0, 98, 26);
	private readonly Rect ApprovalFromPCBarRect = new Rect (160, 65, 16, 63);
	private readonly Rect ApprovalToPCBarRect = new Rect (160, 0, 16, 63);
	private readonly Rect StateColumnRect = new Rect (128, 0, 32, 128);
	/// <summary>
	/// Size of one state icon inside StateColumnRect; ShowStates steps icons 32 units apart from
	/// the column's 128-unit height.
	/// </summary>
	private readonly Rect StateImageRect = new Rect (0, 0, 32, 32);

	/// <summary>
	/// Time.time at which the pointer entered an approval bar. float.MaxValue means no request is
	/// pending, because MaxValue plus the delay never compares smaller than Time.time in Update.
	/// </summary>
	private float ApprovalToPCDetailsRequestTime;
	private float ApprovalFromPCDetailsRequestTime;

	/// <summary>
	/// Inputs stored by SetCharacter and read by UpdateContents and the hover handlers. A null
	/// AtTime means the live state is shown, not the state at a past time.
	/// </summary>
	private CharacterView Character;
	private WorldTime AtTime;
	private float HappinessChange;
	private IEnumerable<Feeling> Feelings;
	private bool ShowHappinessBar;
	/// <summary>
	/// Character whose approval is compared with Character in the two side bars; null hides both
	/// bars.
	/// </summary>
	private CharacterView ContrastCharacter;

	private bool IsTooltipped;
	private bool IsClickable;
	private bool ShowFlag;

	/// <summary>
	/// Opinion layer shared by both approval bars. It is created on first hover and then reused,
	/// and UpdateContents destroys it on each refresh.
	/// </summary>
	private FeelingLayerControl FeelingControl;
	private PortraitController Portrait;

	private Image LeagueEmblemBackground;
	private Image LeagueEmblem;
	private Image FactionEmblemBackground;
	private Image FactionEmblem;
	private VerticalBarController ApprovalFromPCBar;
	private VerticalBarController HappinessBar;
	private VerticalBarController ApprovalToPCBar;
	private GameObject SpaceReplacingApprovalToPCBar;
	private GameObject SpaceReplacingApprovalFromPCBar;
	/// <summary>
	/// One image per pip, filled from index 0; UpdateContents makes them transparent before
	/// colouring the first numPips.
	/// </summary>
	private List<Image> PipImageList;
	private GameObject PipColumn;

	private TooltipController TooltipController;
	private GameObject HappinessChangeMarker;
	/// <summary>
	/// Pairs of images: even indexes are shadows and odd indexes are the coloured arrows drawn over
	/// them.
	/// </summary>
	private List<Image> HappinessMarkerList;
	private GameObject HappinessChangeMarkersTooltipSensor;
	private GameObject ModifierMarkersContainer;
	private List<Image> ModifierMarkerList;

	private GameObject StateColumn;
	/// <summary>
	/// Created lazily by ShowStates on the first character that has states, and grown two images
	/// per state; it stays null until then.
	/// </summary>
	private List<Image> StateImageList;

	/// <summary>
	/// Time after which the opinion layer may be hidden. It is set to MaxValue while the layer is
	/// shown, to the exit time when the pointer leaves a bar, and to MinValue when the card is
	/// disabled.
	/// </summary>
	float FeelingLayerControl.IParent.HideRequestTime { get; set; }

	public LayoutElement LayoutElement { get; private set; }
	public event DisposableEventHandler<EntityClickedEventArgs> CardClicked;

	private static log4net.ILog Log = log4net.LogManager.GetLogger (typeof(CharacterCardController));

	/// <summary>
	/// Builds the whole child hierarchy once. Children are created in drawing order, so later
	/// siblings draw on top: the markers and the state column cover the portrait.
	/// </summary>
	private void Awake ()
	{
		// The card can be created as a plain GameObject, and layout stretching needs a
		// RectTransform.
		if (gameObject.GetComponent<RectTransform> () == null) {
			gameObject.AddComponent<RectTransform> ();
		}
		LayoutElement = gameObject.AddComponent<LayoutElement> ();
		UIFactory.AddAspectLayoutElement (gameObject, AspectRatio);

		TooltipController = gameObject.AddComponent<TooltipController> ();

		var leagueEmblem = UIFactory.CreateEmpty ("League Emblem", gameObject);
		// Clicks on the league emblem area go to LeagueEmblem_PointerClicked. The same is done for
		// the faction emblem below.
		leagueEmblem.AddComponent<PointerClickHandler> ().PointerClicked += LeagueEmblem_PointerClicked;
		UIFactory.SetCustomStretch (leagueEmblem, RefRect, LeagueEmblemRect);
		LeagueEmblemBackground = leagueEmblem.AddComponent<Image> ();
		var leagueEmblemIcon = UIFactory.CreateEmpty ("Icon", leagueEmblem);
		// The icon fills its emblem square, over the background image whose colour UpdateContents
		// sets from the flag.
		UIFactory.SetCustomStretch (leagueEmblemIcon, 0.0f, 0.0f, 1.0f, 1.0f);
		LeagueEmblem = leagueEmblemIcon.AddComponent<Image> ();

		var factionEmblem = UIFactory.CreateEmpty ("Faction Emblem", gameObject);
		factionEmblem.AddComponent<PointerClickHandler> ().PointerClicked += FactionEmblem_PointerClicked;
		UIFactory.SetCustomStretch (factionEmblem, RefRect, FactionEmblemRect);
		FactionEmblemBackground = factionEmblem.AddComponent<Image> ();
		var factionEmblemIcon = UIFactory.CreateEmpty ("Icon", factionEmblem);
		UIFactory.SetCustomStretch (factionEmblemIcon, 0.0f, 0.0f, 1.0f, 1.0f);
		FactionEmblem = factionEmblemIcon.AddComponent<Image> ();

		PipColumn = UIFactory.CreateEmpty ("Social Rank Pips", gameObject);
		UIFactory.SetCustomStretch (PipColumn, RefRect, PipColumnRect);
		PipImageList = new List<Image> ();
		for (int i = 0; i < NumPips; i++) {
			var pip = UIFactory.CreateEmpty ("Pip", PipColumn);
			// Each pip takes a quarter of the 64-unit column: pip i spans i/4 to (i+1)/4, e.g. pip
			// 2 covers 0.5 to 0.75.
			UIFactory.SetCustomStretch (pip, 0, (float)i / (float)NumPips, 1, (float)(i + 1) / (float)NumPips);
			PipImageList.Add (pip.AddComponent<Image> ());
			PipImageList [i].sprite = MainManager.ResourceManager.GetImage ("pip");
		}

		HappinessBar = VerticalBarController.Create (gameObject, "Happiness");
		UIFactory.SetCustomStretch (HappinessBar.gameObject, RefRect, HappinessRect);

		// The portrait comes from the global pool and is given back in OnDestroy.
		Portrait = MainManager.GlobalObjectPool.Get<PortraitController> (gameObject);
		Portrait.PortraitClicked += Portrait_PortraitClicked;
		UIFactory.SetCustomStretch (Portrait.gameObject, RefRect, PortraitRect);

		HappinessChangeMarker = UIFactory.CreateEmpty ("Happiness Change Marker", gameObject);
		UIFactory.SetCustomStretch (HappinessChangeMarker, RefRect, HappinessChangeMarkerRect);
		HappinessMarkerList = new List<Image> ();
		for (int i = 0; i < NumHappinessMarker; i++) {
			var shadow = UIFactory.CreateEmpty ("Marker Shadow", HappinessChangeMarker);
			// Each arrow is a shadow shifted 1/32 to the right and a marker shifted 1/32 up, each
			// taking one sixth of the strip; e.g. slot 0's marker spans 0.03125 to about 0.198.
			UIFactory.SetCustomStretch (shadow, 0.03125f, (float)i / (float)NumHappinessMarker, 1.0f, (float)(i+1) / (float)NumHappinessMarker);
			HappinessMarkerList.Add (shadow.AddComponent<Image> ());
			var marker = UIFactory.CreateEmpty ("Marker", HappinessChangeMarker);
			UIFactory.SetCustomStretch (marker, 0.0f, (float)i / (float)NumHappinessMarker + 0.03125f, 0.96875f, (float)(i + 1) / (float)NumHappinessMarker + 0.03125f);
			HappinessMarkerList.Add (marker.AddComponent<Image> ());
		}

		ModifierMarkersContainer = UIFactory.CreateEmpty ("Modifier Markers Container", gameObject);
		UIFactory.SetCustomStretch (ModifierMarkersContainer, RefRect, ModifierMarkersRect);
		ModifierMarkerList = new List<Image> ();
		// Eight images, a shadow and an icon for each of the four modifier slots;
		// ShowModifierMarkers sets their positions.
		for (int i = 0; i < 2 * NumModifierMarker; i++) {
			var marker = UIFactory.CreateEmpty ("Marker", ModifierMarkersContainer);
			ModifierMarkerList.Add (marker.AddComponent<Image> ());
		}
		ModifierMarkersContainer.SetActive (false);

		ApprovalFromPCBar = VerticalBarController.Create (gameObject, "Approval From PC");
		UIFactory.SetCustomStretch (ApprovalFromPCBar.gameObject, RefRect, ApprovalFromPCBarRect);
		// No detail request is pending until the pointer enters the bar.
		ApprovalFromPCDetailsRequestTime = float.MaxValue;
		ApprovalFromPCBar.PointerEntered += ApprovalFromPCBar_PointerEntered;
		ApprovalFromPCBar.PointerExited += ApprovalFromPCBar_PointerExited;

		ApprovalToPCBar = VerticalBarController.Create (gameObject, "Approval To PC");
		UIFactory.SetCustomStretch (ApprovalToPCBar.gameObject, RefRect, ApprovalToPCBarRect);
		ApprovalToPCDetailsRequestTime = float.MaxValue;
		ApprovalToPCBar.PointerEntered += ApprovalToPCBar_PointerEntered;
		ApprovalToPCBar.PointerExited += ApprovalToPCBar_PointerExited;
	}

	/// <summary>
	/// Opens the delayed opinion layer for whichever bar has been hovered longer than the tooltip
	/// delay; the request time is reset first so the layer opens once per hover.
	/// </summary>
	private void Update ()
	{
		if (Time.time > ApprovalToPCDetailsRequestTime + UIFactory._TooltipDelayTime) {
			ApprovalToPCDetailsRequestTime = float.MaxValue;
			ShowApprovalToPCDetails ();
		}
		if (Time.time > ApprovalFromPCDetailsRequestTime + UIFactory._TooltipDelayTime) {
			ApprovalFromPCDetailsRequestTime = float.MaxValue;
			ShowApprovalFromPCDetails ();
		}
	}

	/// <summary>
	/// Sets the hide time to the lowest value when the card is switched off, the earliest possible
	/// hide time.
	/// </summary>
	private void OnDisable ()
	{
		(this as FeelingLayerControl.IParent).HideRequestTime = float.MinValue;
	}

	/// <summary>
	/// Unsubscribes before releasing the pooled portrait so a later user of that portrait does not
	/// call back into this destroyed card.
	/// </summary>
	public override void OnDestroy ()
	{
		Portrait.PortraitClicked -= Portrait_PortraitClicked;
		MainManager.GlobalObjectPool.Release (Portrait);
		base.OnDestroy ();
	}

	/// <summary>
	/// Must run before SetCharacter, since the portrait, tooltips and GalaxyView lookups all use
	/// the GameManager given here. It also clears the happiness change and feelings left from an
	/// earlier use of this pooled card.
	/// </summary>
	public void InitializeCharacterCardController (GameManager gameManager, bool isTooltipped = true, bool isClickable = true, bool showFlag = true, bool isHoverSensitive = true)
	{
		if (gameManager == null) {
			// A null manager is reported with LoggingHelper.ErrorPause, and the method still goes
			// on to the base initialisation.
			LoggingHelper.ErrorPause (Log, NameAndType + " cannot be initialized with gameManager=null");
		}

		InitializePooledGalaxyUpdateLinkedBehaviour (gameManager);

		IsTooltipped = isTooltipped;
		IsClickable = isClickable;
		ShowFlag = showFlag;
		HappinessChange = 0;
		Feelings = null;

		Portrait.InitializePortraitController (gameManager, IsTooltipped, IsClickable, isHoverSensitive);
		TooltipController.InitializeTooltipController (gameManager);
	}

	/// <summary>
	/// Stores what to show and redraws. Approval bars compare the character with contrastCharacter
	/// or, when none is given, with the player character.
	/// </summary>
	public void SetCharacter (CharacterView character, WorldTime atTime = null, float happinessChange = 0, IEnumerable<Feeling> feelings = null, bool showHappinessBar = true, bool showContrastCharacter = true, CharacterView contrastCharacter = null)
	{
		Character = character;
		AtTime = atTime;
		HappinessChange = happinessChange;
		Feelings = feelings;
		ShowHappinessBar = showHappinessBar;
		ContrastCharacter = contrastCharacter;

		// For example, a non-player character given without a contrast is compared with the player
		// character; the player character given without one gets no contrast.
		if (Character != null && ContrastCharacter == null && !Character.IsPlayerCharacter) {
			ContrastCharacter = GameManager.Game.GalaxyView.PlayerCharacter;
		}

		// Clears the contrast when there is no character, when contrast is turned off, or when the
		// character would be compared with itself, which hides both approval bars.
		if (Character == null || !showContrastCharacter || Character == ContrastCharacter) {
			ContrastCharacter = null;
		}

		// The GameObject name carries the character for inspection in the scene hierarchy.
		if (Character == null) {
			name = "Character Card";
		} else {
			name = "Character Card (" + Character.ToString () + ")";
		}

		Portrait.SetPortrait (Character, atTime);

		UpdateContents ();
	}

	/// <summary>
	/// Shortcut for an explicit contrast character with no happiness change or feelings, and with
	/// the happiness bar and contrast left on.
	/// </summary>
	public void SetCharacter (CharacterView character, CharacterView contrastCharacter, WorldTime atTime = null)
	{
		SetCharacter (character, atTime, 0.0f, null, true, true, contrastCharacter);
	}

	/// <summary>
	/// Redraws everything from the fields set in SetCharacter. It first blanks every pip, arrow and
	/// state image, then turns each part on or off for an absent, hidden or visible character.
	/// </summary>
	public override void UpdateContents ()
	{
		// Removes the opinion layer from the previous character; a hover opens a new one.
		Destroy (FeelingControl);

		for (int i = 0; i < PipImageList.Count; i++) {
			PipImageList [i].color = new Color (0, 0, 0, 0);
		}

		for (int i = 0; i < HappinessMarkerList.Count; i++) {
			HappinessMarkerList [i].color = new Color (0, 0, 0, 0);
		}

		if (StateImageList != null) {
			for (int i = 0; i < StateImageList.Count; i++) {
				StateImageList [i].color = new Color (0, 0, 0, 0);
			}
		}

		// With no character only grey emblem backgrounds remain, if flags are on; the portrait is
		// handled separately by SetPortrait.
		if (Character == null) {
			HappinessBar.gameObject.SetActive (false);
			ApprovalFromPCBar.gameObject.SetActive (false);
			ApprovalToPCBar.gameObject.SetActive (false);

			if (ShowFlag) {
				LeagueEmblemBackground.gameObject.SetActive (true);
				LeagueEmblemBackground.color = new Color (0.25f, 0.25f, 0.25f);
				LeagueEmblem.gameObject.SetActive (false);

				FactionEmblemBackground.gameObject.SetActive (true);
				FactionEmblemBackground.color = new Color (0.25f, 0.25f, 0.25f);
				FactionEmblem.gameObject.SetActive (false);
			} else {
				LeagueEmblemBackground.gameObject.SetActive (false);
				FactionEmblemBackground.gameObject.SetActive (false);
			}

			HappinessChangeMarker.SetActive (false);
			ModifierMarkersContainer.SetActive (false);
		} else {
			gameObject.SetActive (true);

			// A character that is not visible falls to the final else branch: grey emblems and no
			// bars or markers.
			if (Character.IsVisible) {
				// Bars show only live values; for a past AtTime all three bars are hidden,
				// although their values below are still set.
				if (AtTime == null || AtTime == GameManager.Game.GalaxyView.CurrentTime) {
					HappinessBar.gameObject.SetActive (ShowHappinessBar);
					ApprovalFromPCBar.gameObject.SetActive (true);
					ApprovalToPCBar.gameObject.SetActive (true);
				} else {
					HappinessBar.gameObject.SetActive (false);
					ApprovalFromPCBar.gameObject.SetActive (false);
					ApprovalToPCBar.gameObject.SetActive (false);
				}

				HappinessBar.SetValue (Character.Happiness);
				TooltipController.SetTooltipText (HappinessBar.gameObject, "Current Happiness: " + Character.MappedHappiness ().InColorNumber ());

				// No contrast character means nothing to compare, so both approval bars are hidden
				// even in the live case.
				if (ContrastCharacter == null) {
					ApprovalFromPCBar.gameObject.SetActive (false);
					ApprovalToPCBar.gameObject.SetActive (false);
				} else {
					// From-bar: how the contrast character regards this one; to-bar: how this
					// character regards the contrast character.
					var approvalFromPC = ContrastCharacter.ApprovalTo (Character);
					ApprovalFromPCBar.SetValue (approvalFromPC);
					var approvalToPC = Character.ApprovalTo (ContrastCharacter);
					ApprovalToPCBar.SetValue (approvalToPC);
				}

				if (ShowFlag) {
					// Uses the faction and league at AtTime when one is given, otherwise the
					// current ones.
					FactionView faction = AtTime == null ? Character.Faction : Character.GetFactionAtTime (AtTime);
					LeagueView league = AtTime == null ? Character.League : Character.GetLeagueAtTime (AtTime);
					// Four cases: no faction hides both emblems; no league, or a league mastered
					// by this faction for a house that is not the leading one, shows the faction
					// emblem; a league mastered by this faction shows the league emblem; any other
					// league shows both.
					if (faction == null) {
						LeagueEmblemBackground.gameObject.SetActive (false);
						FactionEmblemBackground.gameObject.SetActive (false);
					} else if (league == null || (league.MasterFaction == faction && !Character.House.IsLeadingHouse)) {
						LeagueEmblemBackground.gameObject.SetActive (true);
						FactionEmblemBackground.gameObject.SetActive (true);

						LeagueEmblem.gameObject.SetActive (false);
						FactionEmblem.gameObject.SetActive (true);

						// In this case both backgrounds take the darkened faction flag colour and
						// the league tooltip is cleared, so the two squares read as one faction
						// block.
						FactionEmblemBackground.color = faction.GetFlagAtTime (AtTime).GetPrimaryColor ().Darken (0.5f);
						LeagueEmblemBackground.color = faction.GetFlagAtTime (AtTime).GetPrimaryColor ().Darken (0.5f);
						FactionEmblem.sprite = faction.GetEmblem (AtTime);
						FactionEmblem.color = faction.GetFlagAtTime (AtTime).GetPrimaryColor ().Brighten (0.5f);

						TooltipController.ClearTooltip (LeagueEmblemBackground.gameObject);
						// The closure captures this update's faction, so the tooltip built later
						// on hover shows that faction.
						TooltipController.SetTooltip (FactionEmblemBackground.gameObject, () => {
							var factionTooltip = MainManager.GlobalObjectPool.Get<FactionTooltipController> ();
							factionTooltip.InitializeFactionTooltipController (GameManager);
							factionTooltip.SetFaction (faction);
							return factionTooltip;
						});
					} else if (league.MasterFaction == faction) {
						// Reached only when the house is leading, since the case above caught the
						// other houses of a league mastered by this faction.
						LeagueEmblemBackground.gameObject.SetActive (true);
						FactionEmblemBackground.gameObject.SetActive (true);

						LeagueEmblem.gameObject.SetActive (true);
						FactionEmblem.gameObject.SetActive (false);

						FactionEmblemBackground.color = league.GetFlagAtTime (AtTime).GetPrimaryColor ().Darken (0.5f);
						LeagueEmblemBackground.color = league.GetFlagAtTime (AtTime).GetPrimaryColor ().Darken (0.5f);
						LeagueEmblem.sprite = league.GetEmblem (AtTime);
						LeagueEmblem.color = league.GetFlagAtTime (AtTime).GetPrimaryColor ().Brighten (0.5f);

						TooltipController.ClearTooltip (FactionEmblemBackground.gameObject);
						TooltipController.SetTooltip (LeagueEmblemBackground.gameObject, () => {
							var leagueTooltip = MainManager.GlobalObjectPool.Get<LeagueTooltipController> ();
							leagueTooltip.InitializeLeagueTooltipController (GameManager);
							leagueTooltip.SetLeague (league);
							return leagueTooltip;
						});
					} else {
						LeagueEmblemBackground.gameObject.SetActive (true);
						FactionEmblemBackground.gameObject.SetActive (true);

						LeagueEmblem.gameObject.SetActive (true);
						FactionEmblem.gameObject.SetActive (true);

						FactionEmblemBackground.color = faction.GetFlagAtTime (AtTime).GetPrimaryColor ().Darken (0.5f);
						LeagueEmblemBackground.color = league.GetFlagAtTime (AtTime).GetPrimaryColor ().Darken (0.5f);
						FactionEmblem.sprite = faction.GetEmblem (AtTime);
						LeagueEmblem.sprite = league.GetEmblem (AtTime);
						FactionEmblem.color = faction.GetFlagAtTime (AtTime).GetPrimaryColor ().Brighten (0.5f);
						LeagueEmblem.color = league.GetFlagAtTime (AtTime).GetPrimaryColor ().Brighten (0.5f);

						TooltipController.SetTooltip (FactionEmblemBackground.gameObject, () => {
							var factionTooltip = MainManager.GlobalObjectPool.Get<FactionTooltipController> ();
							factionTooltip.InitializeFactionTooltipController (GameManager);
							factionTooltip.SetFaction (faction);
							return factionTooltip;
						});
						TooltipController.SetTooltip (LeagueEmblemBackground.gameObject, () => {
							var leagueTooltip = MainManager.GlobalObjectPool.Get<LeagueTooltipController> ();
							leagueTooltip.InitializeLeagueTooltipController (GameManager);
							leagueTooltip.SetLeague (league);
							return leagueTooltip;
						});
					}
				} else {
					LeagueEmblemBackground.gameObject.SetActive (false);
					FactionEmblemBackground.gameObject.SetActive (false);
				}

				// Maps rank to pip count: Archon 4, great house 3, high house 2, ranked house 1,
				// any other rank 0.
				Rank socialRank = AtTime == null ? Character.SocialRank : Character.GetSocialRankAtTime (AtTime);
				int numPips = 0;
				if (socialRank == Rank.Archon)
					numPips = 4;
				else if (socialRank == Rank.GreatHouseMember)
					numPips = 3;
				else if (socialRank == Rank.HighHouseMember)
					numPips = 2;
				else if (socialRank == Rank.RankedHouseMember)
					numPips = 1;
				// Pip colour depends on the house only for the head of the house; every other
				// member gets grey pips.
				for (int i = 0; i < numPips; i++) {
					if (Character.IsHead) {
						if (Character.House.IsArchonHouse) {
							PipImageList [i].color = RGBColors.Purple.ToColor ();
						} else if (Character.House.IsLeadingHouse) {
							PipImageList [i].color = RGBColors.Gold.ToColor ();
						} else if (Character.House.IsRulingHouse) {
							PipImageList [i].color = RGBColors.Aqua.ToColor ();
						} else {
							PipImageList [i].color = RGBColors.SaddleBrown.ToColor ();
						}
					} else {
						PipImageList [i].color = RGBColors.Gray.ToColor ();
					}
				}

				// Lists all five rank levels and highlights the one matching numPips, e.g. a
				// ranked house member gets the "1" line highlighted.
				string socialRankText = "The number of pips indicate the social rank of this character\n";
				if (numPips == 4) {
					socialRankText += UIFactory.InHighlightColor ("\n- 4: Archon of a league");
				} else {
					socialRankText += "\n- 4: Archon of a league";
				}
				if (numPips == 3) {
					socialRankText += UIFactory.InHighlightColor ("\n- 3: Leader of a faction, or important character to a great house");
				} else {
					socialRankText += "\n- 3: Leader of a faction, or important character to a great house";
				}
				if (numPips == 2) {
					socialRankText += UIFactory.InHighlightColor ("\n- 2: Ruler of a system, or important character to a leading house");
				} else {
					socialRankText += "\n- 2: Ruler of a system, or important character to a leading house";
				}
				if (numPips == 1) {
					socialRankText += UIFactory.InHighlightColor ("\n- 1: Head of a noble house, or member of a ruling / leading house");
				} else {
					socialRankText += "\n- 1: Head of a noble house, or member of a ruling / leading house";
				}
				if (numPips == 0) {
					socialRankText += UIFactory.InHighlightColor ("\n- 0: Member of a minor house");
				} else {
					socialRankText += "\n- 0: Member of a minor house";
				}
				TooltipController.SetTooltipText (PipColumn, "Social Rank", socialRankText);

				// Must run after the resets above, which have already blanked the state images
				// this call colours again.
				ShowStates ();

				// Dead characters and a zero change show no arrows or modifier icons.
				if (!Character.IsAlive || HappinessChange == 0)	{
					HappinessChangeMarker.SetActive (false);
					ModifierMarkersContainer.SetActive (false);
				} else {
					HappinessChangeMarker.SetActive (true);

					int numMarker;
					// Arrow count grows with the size of the change: e.g. -0.15 is at most 0.2,
					// giving 3 downward red arrows; anything above 0.6 gives all 6.
					if (Mathf.Abs (HappinessChange) <= 0.05f) {
						numMarker = 1;
					} else if (Mathf.Abs (HappinessChange) <= 0.1f) {
						numMarker = 2;
					} else if (Mathf.Abs (HappinessChange) <= 0.2f) {
						numMarker = 3;
					} else if (Mathf.Abs (HappinessChange) <= 0.35f) {
						numMarker = 4;
					} else if (Mathf.Abs (HappinessChange) <= 0.6f) {
						numMarker = 5;
					} else {
						numMarker = 6;
					}
					for (int i = 0; i < numMarker; i++) {
						// Each slot writes its shadow at index i*2 and its arrow at i*2+1; slots
						// beyond numMarker stay transparent from the reset.
						if (HappinessChange > 0) {
							HappinessMarkerList [i * 2].color = new Color (0, 0, 0, 0.5f);
							HappinessMarkerList [i * 2].sprite = MainManager.ResourceManager.GetImage ("toptrianglemarker");
							HappinessMarkerList [i * 2 + 1].color = new Color (0.25f, 1, 0.25f);
							HappinessMarkerList [i * 2 + 1].sprite = MainManager.ResourceManager.GetImage ("toptrianglemarker");
						} else {
							HappinessMarkerList [i * 2].color = new Color (0, 0, 0, 0.5f);
							HappinessMarkerList [i * 2].sprite = MainManager.ResourceManager.GetImage ("bottomtrianglemarker");
							HappinessMarkerList [i * 2 + 1].color = new Color (1, 0.25f, 0.25f);
							HappinessMarkerList [i * 2 + 1].sprite = MainManager.ResourceManager.GetImage ("bottomtrianglemarker");
						}
					}
					// Hovering the arrows or the modifier icons builds a feeling layer from the
					// Feelings passed to SetCharacter.
					TooltipController.SetTooltip (HappinessChangeMarker, () => {
						var feelingLayer = UIFactory.CreateWithComponent<FeelingLayerControl> ();
						feelingLayer.InitializeFeelingLayerControl (GameManager, true, feelingLayer);
						feelingLayer.Show (new Vector2 (0, 0), Feelings.ToList (), 0);
						return feelingLayer;
					});

					// The number of arrows is passed in but not read by ShowModifierMarkers.
					ShowModifierMarkers (numMarker);
					TooltipController.SetTooltip (ModifierMarkersContainer, () => {
						var feelingLayer = UIFactory.CreateWithComponent<FeelingLayerControl> ();
						feelingLayer.InitializeFeelingLayerControl (GameManager, true, feelingLayer);
						feelingLayer.Show (new Vector2 (0, 0), Feelings.ToList (), 0);
						return feelingLayer;
					});
				}
			} else {
				HappinessBar.gameObject.SetActive (false);
				ApprovalFromPCBar.gameObject.SetActive (false);
				ApprovalToPCBar.gameObject.SetActive (false);

				if (ShowFlag) {
					LeagueEmblemBackground.gameObject.SetActive (true);
					LeagueEmblemBackground.color = new Color (0.25f, 0.25f, 0.25f);
					LeagueEmblem.gameObject.SetActive (false);

					FactionEmblemBackground.gameObject.SetActive (true);
					FactionEmblemBackground.color = new Color (0.25f, 0.25f, 0.25f);
					FactionEmblem.gameObject.SetActive (false);
				} else {
					LeagueEmblemBackground.gameObject.SetActive (false);
					FactionEmblemBackground.gameObject.SetActive (false);
				}

				HappinessChangeMarker.SetActive (false);
				ModifierMarkersContainer.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Shows up to four distinct modifier icons from the feelings. Modifiers without an image are
	/// skipped, and an image whose ID and colour match an earlier one adds to that entry's value
	/// instead of adding a new icon.
	/// </summary>
	private void ShowModifierMarkers (int numHappinessMarkers)
	{
		if (Feelings != null && Feelings.Any ()) {
			ModifierMarkersContainer.SetActive (true);

			var iconList = new List<IImage>();
			var impList = new List<float> ();
			foreach (var feeling in Feelings) {
				for (int i=0; i<feeling.ModifierList.Count; i++) {
					IFeelingModifier modifier = feeling.ModifierList [i];
					if (modifier.Image == null) continue;

					bool exist = false;
					for (int j = 0; j < iconList.Count; j++) {
						if (iconList [j].ID == modifier.Image.ID && iconList [j].Color == modifier.Image.Color) {
							impList [j] += Math.Abs (-1.0f * feeling.Intensity);
							exist = true;
							break;
						}
					}
					if (!exist) {
						iconList.Add (modifier.Image);
						impList.Add (-1.0f * Math.Abs (feeling.Intensity));
					}
				}
			}

			// Sorting.QuickSort is given both lists and is applied to impList and iconList
			// together; entries past the fourth are then dropped.
			Sorting.QuickSort (impList, iconList);
			if (iconList.Count > NumModifierMarker) iconList.RemoveRange (NumModifierMarker, iconList.Count - NumModifierMarker);

			for (int i = 0; i < iconList.Count; i++) {
				ModifierMarkerList [i * 2].gameObject.SetActive (true);
				// Icons are 24 units apart: slot i's shadow sits at x i*24+2 and the icon at x
				// i*24, y 2, so four slots span 96 plus the 2-unit shadow offset, the container's
				// 98 width.
				UIFactory.SetCustomStretch (ModifierMarkerList [i * 2].gameObject, ModifierMarkersRect, new Rect (i * 24 + 2, 0, 24, 24));
				ModifierMarkerList [i * 2].SetConcise (iconList [i], new Color (0, 0, 0, 0.5f));

				ModifierMarkerList [i * 2 + 1].gameObject.SetActive (true);
				UIFactory.SetCustomStretch (ModifierMarkerList [i * 2 + 1].gameObject, ModifierMarkersRect, new Rect (i * 24, 2, 24, 24));
				ModifierMarkerList [i * 2 + 1].SetConcise (iconList [i]);
			}
			// Hides slots left from a previous draw that had more icons.
			for (int i = iconList.Count; i < NumModifierMarker; i++) {
				ModifierMarkerList [i * 2].gameObject.SetActive (false);
				ModifierMarkerList [i * 2 + 1].gameObject.SetActive (false);
			}
		} else {
			ModifierMarkersContainer.SetActive (false);
		}
	}

	/// <summary>
	/// Draws one shadowed icon per important state at AtTime, creating image pairs only when more
	/// states appear than ever before and hiding the spare pairs.
	/// </summary>
	private void ShowStates ()
	{
		List<ITextElement> stateIndicatorList = Character.GetImportantStates (AtTime).ToList ();

		if (stateIndicatorList.Count > 0) {
			// Created on first need, which is why UpdateContents and the end of this method check
			// StateImageList for null.
			if (StateColumn == null) {
				StateColumn = UIFactory.CreateEmpty ("State Images", gameObject);
				UIFactory.SetCustomStretch (StateColumn, RefRect, StateColumnRect);
				StateImageList = new List<Image> ();
			}
			StateColumn.SetActive (true);
		}

		for (int i = 0; i < stateIndicatorList.Count; i++) {
			// A pair exists for state i once the list holds i*2+2 images; e.g. with 2 images,
			// state 1 needs 3 and so creates its pair.
			if (StateImageList.Count < i * 2 + 1) {
				var shadow = UIFactory.CreateEmpty ("State Shadow", StateColumn);
				// Icons step down from the column's height: state 0 sits at y 128 - 32 = 96, state
				// 1 at 64; the shadow is shifted 2 along x and the icon 2 along y.
				UIFactory.SetCustomStretch (shadow, StateColumnRect, 
					new Rect (2, StateColumnRect.height - (i+1) * StateImageRect.height, StateImageRect.width, StateImageRect.height));
				StateImageList.Add (shadow.AddComponent<Image> ());
				var state = UIFactory.CreateEmpty ("State", StateColumn);
				UIFactory.SetCustomStretch (state, StateColumnRect, 
					new Rect (0, StateColumnRect.height - (i+1) * StateImageRect.height + 2, StateImageRect.width, StateImageRect.height));
				StateImageList.Add (state.AddComponent<Image> ());
			}

			StateImageList[i * 2].gameObject.SetActive(true);
			StateImageList [i * 2].sprite = MainManager.ResourceManager.GetImage (stateIndicatorList [i].Image.ID);
			StateImageList [i * 2].color = new Color (0, 0, 0, 0.5f);
			StateImageList [i * 2 + 1].gameObject.SetActive (true);
			StateImageList [i * 2 + 1].sprite = MainManager.ResourceManager.GetImage (stateIndicatorList [i].Image.ID);
			StateImageList [i * 2 + 1].color = stateIndicatorList [i].Image.Color.ToColor ();

			// The tooltip sits on the coloured icon, the upper image of the pair.
			TooltipController.SetTooltipText (StateImageList [i * 2 + 1].gameObject, stateIndicatorList [i].SubText.ToString ());
		}

		if (StateImageList != null) {
			// Pairs past the current states stay in the list, hidden, for reuse by later
			// characters.
			for (int i = stateIndicatorList.Count * 2; i < StateImageList.Count; i++) {
				StateImageList [i].gameObject.SetActive (false);
			}
		}
	}
		
	/// <summary>
	/// Reads Character.League and Character.Faction at the current time, not AtTime; with no league
	/// the click opens the faction.
	/// </summary>
	private void LeagueEmblem_PointerClicked (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (GameManager.CanReadState) {
			if (Character.League == null) {
				GameManager.EntityViewManager.HandleClick (Character.Faction, eventData);
			} else {
				GameManager.EntityViewManager.HandleClick (Character.League, eventData);
			}
		}
	}

	private void FactionEmblem_PointerClicked (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (GameManager.CanReadState) {
			GameManager.EntityViewManager.HandleClick (Character.Faction, eventData);
		}
	}

	/// <summary>
	/// Starts the hover delay only when the game state can be read and the character is alive;
	/// Update then calls ShowApprovalToPCDetails.
	/// </summary>
	private void ApprovalToPCBar_PointerEntered (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (GameManager.CanReadState && Character.IsAlive) {
			ApprovalToPCDetailsRequestTime = Time.time;
		}
	}

	/// <summary>
	/// Shows the feelings behind this character's opinion of the contrast character. Nothing opens
	/// if there is no relationship or it has no feelings.
	/// </summary>
	private void ShowApprovalToPCDetails ()
	{
		var relationship = Character.RelationshipTo (ContrastCharacter);
		if (relationship != null) {
			
			var feelings = relationship.GetOpinionHierarchy ().ToList ();
			if (feelings.Count > 0) {
				var barTransform = (ApprovalToPCBar.gameObject.transform as RectTransform);
				var barCorners = new Vector3[4];
				// Unity returns the corners as bottom-left, top-left, top-right, bottom-right. A
				// bar in the left half of the screen opens the layer from its top-right corner;
				// otherwise it opens 200 units left of the top-left corner.
				barTransform.GetWorldCorners (barCorners);
				bool isRight = barCorners [2].x < (Screen.width * 0.5f);
				// Divides screen pixels by the UI scale and offsets y by the canvas height; e.g.
				// scale 2, corner (300, 500) and canvas height 540 give (150, -290).
				Vector2 layerPosition = isRight ? 
					new Vector2 (barCorners [2].x / MainManager.UIScaleManager.ScaleMultiplier, -1 * GameManager.MainUICanvas.transform.AsRectTransform ().rect.height + barCorners [2].y / MainManager.UIScaleManager.ScaleMultiplier) :
					new Vector2 (barCorners [1].x / MainManager.UIScaleManager.ScaleMultiplier - 200, -1 * GameManager.MainUICanvas.transform.AsRectTransform ().rect.height + barCorners [1].y / MainManager.UIScaleManager.ScaleMultiplier);
				LazyText heading;
				float approvalTo = Character.ApprovalTo (ContrastCharacter);
				// The heading names the player as "Your" or "You" depending on which side is the
				// player character.
				if (Character.IsPlayerCharacter) {
					heading = LazyText.Get ().AppendInColor (UIFactory._TextInfoColor, "Your").Append (" opinion of ").Append (ContrastCharacter).Append (": ")
						.AppendColorCoded (approvalTo.IntensityToInt ());
				} else if (ContrastCharacter.IsPlayerCharacter) {
					heading = LazyText.Get ("This character's opinion of ").AppendInColor (UIFactory._TextInfoColor, "You").Append (": ")
						.AppendColorCoded (approvalTo.IntensityToInt ());
				} else {
					heading = LazyText.Get ("This character's opinion of ").Append (ContrastCharacter).Append (": ")
						.AppendColorCoded (approvalTo.IntensityToInt ());
				}
				// For a non-adult the feelings are cleared, so the layer gets the heading with an
				// empty list.
				if (!Character.IsAdult) {
					feelings.Clear ();
				}

				// The layer is created under the main canvas with this card as its parent and
				// reused on later hovers.
				if (FeelingControl == null) {
					FeelingControl = UIFactory.CreateWithComponent<FeelingLayerControl> (GameManager.MainUICanvas.gameObject);
					FeelingControl.InitializeFeelingLayerControl (GameManager, isRight, this);
					FeelingControl.Show (layerPosition, feelings, 0, heading);
				} else {
					FeelingControl.Show (layerPosition, feelings, 0, heading);
				}
				(this as FeelingLayerControl.IParent).HideRequestTime = float.MaxValue;
			}
		}
	}

	/// <summary>
	/// Cancels a pending request and records the exit time as the hide time.
	/// </summary>
	private void ApprovalToPCBar_PointerExited (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		ApprovalToPCDetailsRequestTime = float.MaxValue;
		(this as FeelingLayerControl.IParent).HideRequestTime = Time.time;
	}

	/// <summary>
	/// Same as the other bar, but checks that the contrast character is alive, since this bar shows
	/// the contrast character's opinion.
	/// </summary>
	private void ApprovalFromPCBar_PointerEntered (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (GameManager.CanReadState && ContrastCharacter.IsAlive) {
			ApprovalFromPCDetailsRequestTime = Time.time;
		}
	}

	/// <summary>
	/// Mirrors ShowApprovalToPCDetails with the roles swapped: the relationship and the adult check
	/// come from the contrast character.
	/// </summary>
	private void ShowApprovalFromPCDetails ()
	{
		var relationship = ContrastCharacter.RelationshipTo (Character);
		if (relationship != null) {
			
			var feelings = relationship.GetOpinionHierarchy ().ToList ();
			if (feelings.Count > 0) {
				var barTransform = (ApprovalFromPCBar.gameObject.transform as RectTransform);
				var barCorners = new Vector3[4];
				barTransform.GetWorldCorners (barCorners);
				bool isRight = barCorners [2].x < (Screen.width * 0.5f);
				Vector2 layerPosition = isRight ?
					new Vector2 (barCorners [2].x / MainManager.UIScaleManager.ScaleMultiplier, -1 * GameManager.MainUICanvas.transform.AsRectTransform ().rect.height + barCorners [2].y / MainManager.UIScaleManager.ScaleMultiplier) :
					new Vector2 (barCorners [1].x / MainManager.UIScaleManager.ScaleMultiplier - 200, -1 * GameManager.MainUICanvas.transform.AsRectTransform ().rect.height + barCorners [1].y / MainManager.UIScaleManager.ScaleMultiplier);
				LazyText heading;
				float approvalTo = ContrastCharacter.ApprovalTo (Character);
				if (ContrastCharacter.IsPlayerCharacter) {
					heading = LazyText.Get ().AppendInColor (UIFactory._TextInfoColor, "Your")
						.Append (" opinion of this character: ").AppendColorCoded (approvalTo.IntensityToInt ());
				} else if (Character.IsPlayerCharacter) {
					heading = LazyText.Get (ContrastCharacter).Append ("'s opinion of ").AppendInColor (UIFactory._TextInfoColor, "you")
						.Append (": ").AppendColorCoded (approvalTo.IntensityToInt ());
				} else {
					heading = LazyText.Get (ContrastCharacter).Append ("'s opinion of this character: ").AppendColorCoded (approvalTo.IntensityToInt ());
				}
				if (!ContrastCharacter.IsAdult) {
					feelings.Clear ();
				}

				if (FeelingControl == null) {
					FeelingControl = UIFactory.CreateWithComponent<FeelingLayerControl> (GameManager.MainUICanvas.gameObject);
					FeelingControl.InitializeFeelingLayerControl (GameManager, isRight, this);
					FeelingControl.Show (layerPosition, feelings, 0, heading);
				} else {
					FeelingControl.Show (layerPosition, feelings, 0, heading);
				}
				(this as FeelingLayerControl.IParent).HideRequestTime = float.MaxValue;
			}
		}
	}

	private void ApprovalFromPCBar_PointerExited (object sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		ApprovalFromPCDetailsRequestTime = float.MaxValue;
		(this as FeelingLayerControl.IParent).HideRequestTime = Time.time;
	}

	/// <summary>
	/// Passes the portrait's click on as the card's CardClicked event unless a handler has already
	/// asked to cancel it.
	/// </summary>
	private void Portrait_PortraitClicked (object sender, EntityClickedEventArgs eventArgs)
	{
		if (!eventArgs.CancelRequested && null != CardClicked) {
			CardClicked (this, eventArgs);
		}
	}

}
