/*
 * Builds a vertical, content-fitted block that summarizes a faction at 320 width. It shows the
 * name, a line on the faction's relation to the player, and the current leader's card beside
 * league, faction, house and capital labels, with an optional state bar below. Awake builds the
 * layout and takes the card from the global object pool, and OnDestroy returns it.
 * InitializeFactionSummaryController must run before SetFaction, which stores the faction and
 * calls UpdateContents to refill every part. The faction's visibility and death decide which
 * labels are filled and whether the state bar row takes space.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using log4net;

internal class FactionSummaryController : GalaxyUpdateLinkedBehaviour
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(FactionSummaryController));

    private FactionView Faction;

    private TextRenderer Name;

    private TextRenderer FactionTypeRelationship;

    private CharacterCardController Card;

    private LeagueLabel League;

    private FactionLabel FactionLabel;

    private TextRenderer NumSystems;

    private HouseLabel House;

    private StarSystemLabel StarSystem;

    private EntityStateBarControl StatesBarControl;

    private void Awake()
    {
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject,
            null, TextAnchor.UpperLeft, true, false, true, true, 0f);

        // Only the vertical axis fits to preferred size, so the height follows the active children
        // while the width stays at the 320 set next.
        UIFactory.AddContentSizeFitter(gameObject,
            ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        UIFactory.SetSize(gameObject, 320f, -1f);

        Name = TextRenderer.CreateWithinContainer(this.gameObject);

        Name.ContainerLayoutElement.SetConcise(
            0f, 0f, 0f,
            22f, 0f, 0f);

        FactionTypeRelationship = TextRenderer.CreateWithinContainer(this.gameObject);

        FactionTypeRelationship.ContainerLayoutElement.SetConcise(
            0f, 0f, 0f,
            16f, 0f, 0f);

        GameObject characterCardAndCoreData = UIFactory.CreateEmpty("Character Card and Core Data", gameObject);

        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(characterCardAndCoreData,
            new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft,
            true, true, true, true, 2f);

        GameObject coreData = UIFactory.CreateEmpty("Core Data", characterCardAndCoreData);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(coreData,
            null, TextAnchor.UpperLeft, true, true, true, true, 2f);

        UIFactory.AddLayoutElement(coreData, 0f, 0f, 1380f, 0f, 0f, 0f);

        League = UIFactory.CreateWithComponent<LeagueLabel>(coreData);
        FactionLabel = UIFactory.CreateWithComponent<FactionLabel>(coreData);
        House = UIFactory.CreateWithComponent<HouseLabel>(coreData);
        StarSystem = UIFactory.CreateWithComponent<StarSystemLabel>(coreData);

        // Pooled instance; OnDestroy releases it back to the global pool.
        Card = MainManager.GlobalObjectPool.Get<CharacterCardController>(characterCardAndCoreData);
        Card.LayoutElement.SetConcise(0f, 0f, 1760f, 0f, 0f, 0f);

        GameObject statesBarContainer = UIFactory.CreateEmpty("Entity State Bar Container", gameObject);

        // Room for the 32-high bar plus a 4-unit inset above and below it.
        statesBarContainer.AddComponent<LayoutElement>().SetConcise(
            preferredHeight: 32f + 8f);

        StatesBarControl = UIFactory.CreateWithComponent<EntityStateBarControl>(statesBarContainer);

        // Inset of 4 on every side: 320 - 8 = 312 wide, at y = 4 inside the 40-high container.
        UIFactory.SetPositionInFixedParent(StatesBarControl.gameObject,
            new Rect(4f, 4f, 320f - 8f, 32f));
    }

    public void InitializeFactionSummaryController(GameManager gameManager, TextLinkMode linkMode, bool isHoverSensitive = true)
    {
        if (gameManager == null)
        {
            // A null game manager is only logged, and initialization still continues with it.
            Log.ErrorPause($"{NameAndType} cannot be initialized with gameManager=null");
        }

        this.InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

        this.League.InitializeLeagueLabel(gameManager, linkMode);
        this.House.InitializeHouseLabel(gameManager, linkMode);
        this.StarSystem.InitializeStarSystemLabel(gameManager, linkMode);
        // The faction label is never an active link, whatever linkMode the caller passes.
        this.FactionLabel.InitializeFactionLabel(gameManager, TextLinkMode.Inactive);

        this.Card.InitializeCharacterCardController(
            gameManager, true, true, false, isHoverSensitive);

        this.Name.InitializeTextRenderer(gameManager,
            TextType.FactionName, TMPro.TextAlignmentOptions.Center);

        this.FactionTypeRelationship.InitializeTextRenderer(
            gameManager, TextType.GenericBody, TMPro.TextAlignmentOptions.Center);

        this.StatesBarControl.InitializeEntityStateBarControl(
            gameManager, new Vector2(320f - 8f, 32f), 32f, 56f);
    }

    protected override void OnDestroy()
    {
        // The pooled card is released after the base cleanup.
        base.OnDestroy();

        MainManager.GlobalObjectPool.Release(this.Card);
    }

    public void SetFaction(FactionView faction)
    {
        this.Faction = faction;

        this.UpdateContents();
    }

    public override void UpdateContents()
    {
        // A null faction hides the block and skips every other update.
        if (this.Faction == null)
        {
            gameObject.SetActive(false);

            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        Name.SetText(LazyText.Get(this.Faction.GetName()));

        // The relationship line is chosen in this order: dead; otherwise player faction, not
        // visible, at war with the player, or at peace. Only the last two carry the master or
        // vassal prefix, and master wins when both flags are set. For example, a visible vassal at
        // peace shows "Vassal Faction, At Peace With You", while the player's own faction shows
        // "Your Faction" with no prefix.
        if (this.Faction.IsDead)
        {
            FactionTypeRelationship.SetText(LazyText.Get("Dead Faction"));
        }
        else
        {
            string masterVassal;
            if (this.Faction.IsMasterFaction)
            {
                masterVassal = "Master Faction, ";
            }
            else if (this.Faction.IsVassalFaction)
            {
                masterVassal = "Vassal Faction, ";
            }
            else
            {
                masterVassal = string.Empty;
            }

            if (this.Faction.IsPlayerFaction)
            {
                FactionTypeRelationship.SetText(LazyText.Get("Your Faction"));
            }
            else if (this.Faction.IsVisible == false)
            {
                FactionTypeRelationship.SetText(LazyText.Get("Unknown"));
            }
            else if (this.Faction.AtWarWith(this.GameManager.Game.GalaxyView.PlayerFaction))
            {
                FactionTypeRelationship.SetText(LazyText.Get(masterVassal + "At War With You"));
            }
            else
            {
                FactionTypeRelationship.SetText(LazyText.Get(masterVassal + "At Peace With You"));
            }
        }

        // The leader card is set whatever the faction's visibility. The cast on null selects the
        // SetCharacter overload that takes a WorldTime.
        this.Card.SetCharacter(this.Faction.CurrentLeader, (WorldTime)null);

        // A visible dead faction keeps only its capital system and a faction label with empty
        // extra text. A visible living faction shows league, system count, leading house and
        // capital, and an invisible faction clears every label.
        if (this.Faction.IsVisible)
        {
            if (this.Faction.IsDead)
            {
                this.League.SetLeague(null);
                this.FactionLabel.SetFaction(this.Faction, LazyText.Get(string.Empty));
                this.House.SetHouse(null);
                this.StarSystem.SetStarSystem(this.Faction.CapitalSystem);
            }
            else
            {
                this.League.SetLeague(this.Faction.League);
                // Counts the faction's systems on each update, giving for example "Systems: 5" for
                // five systems.
                this.FactionLabel.SetFaction(this.Faction, LazyText.Get($"Systems: {this.Faction.Systems.Count()}"));
                this.House.SetHouse(this.Faction.LeadingHouse);
                this.StarSystem.SetStarSystem(this.Faction.CapitalSystem);
            }
        }
        else
        {
            this.League.SetLeague(null);
            this.FactionLabel.SetFaction(null);
            this.House.SetHouse(null);
            this.StarSystem.SetStarSystem(null);
        }

        // Hiding the container, not just the bar, removes its 40-unit row from the vertical
        // layout, so the content size fitter shrinks the block. This is the same 40 the faction
        // panel adds for a living faction with states.
        if (this.Faction.IsVisible && this.Faction.IsDead == false && this.Faction.States.Any())
        {
            this.StatesBarControl.parentGameObject.SetActive(true);
            this.StatesBarControl.Set(this.Faction);
        }
        else
        {
            this.StatesBarControl.parentGameObject.SetActive(false);
        }
    }
}
