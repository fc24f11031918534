/*
 * Builds and refreshes a 320-wide summary panel for one star system: a title and a status line, a
 * body with a character card beside league, faction, house and system labels, a bar of entity
 * states, and a centred replacement message. Awake builds the whole layout and takes the card from
 * the global object pool. InitializeStarSystemSummaryController must then be called with a game
 * manager to set up each child element before content is shown. SetStarSystem stores the view and
 * calls UpdateContents, which chooses what to show from the colonized, populated and visible
 * flags. OnDestroy hands the card back to the pool.
 */
using Telmetra.StarDynasties.Engine.Views;
using log4net;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.FrontEnd.Logging;
using Telmetra.StarDynasties.Engine.Simulation.Events;

internal class StarSystemSummaryController : GalaxyUpdateLinkedBehaviour
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(StarSystemSummaryController));

    private StarSystemView StarSystem;
    private TextRenderer Name;
    private TextRenderer Status;
    private GameObject Body;
    private CharacterCardController Card;
    private LeagueLabel League;
    private FactionLabel Faction;
    private HouseLabel House;
    private StarSystemLabel StarSystemLabel;
    private TextRenderer ReplacementText;
    private EntityStateBarControl StatesBarControl;

    private void Awake()
    {
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, false, true, true, 0);
        UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        // The 320 width matches the state bar below, which is 312 wide and placed 4 in from the
        // left, leaving 4 on the right.
        UIFactory.SetSize(gameObject, 320, -1);

        // Title Line
        Name = TextRenderer.CreateWithinContainer(gameObject);
        Name.ContainerLayoutElement.SetConcise(0, 0, 0, 22, 0, 0);

        Status = TextRenderer.CreateWithinContainer(gameObject);
        Status.ContainerLayoutElement.SetConcise(0, 0, 0, 16, 0, 0);

        // "Body" below the title line
        Body = UIFactory.CreateEmpty("Body", gameObject);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(Body, null, TextAnchor.UpperLeft, true, false, true, true, 0);
        UIFactory.AddContentSizeFitter(Body, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        GameObject cardAndCore = UIFactory.CreateEmpty("Character Card and Core Data", Body);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(cardAndCore, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 2);

        // Handle core data
        GameObject coreData = UIFactory.CreateEmpty("Core Data", cardAndCore);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(coreData, null, TextAnchor.UpperLeft, true, true, true, true, 2);
        UIFactory.AddLayoutElement(coreData, 0, 0, 46 * 30, 0, 0, 0);

        League = UIFactory.CreateWithComponent<LeagueLabel>(coreData);
        Faction = UIFactory.CreateWithComponent<FactionLabel>(coreData);
        House = UIFactory.CreateWithComponent<HouseLabel>(coreData);
        StarSystemLabel = UIFactory.CreateWithComponent<StarSystemLabel>(coreData);

        // Handle States
        GameObject statesBarControl = UIFactory.CreateEmpty("Entity State Bar Container", gameObject);
        // The 40-high slot holds the 32-high bar placed at y 4, so there is a 4 margin above and
        // below it.
        statesBarControl.AddComponent<LayoutElement>().SetConcise(0, 0, 0, 40, 0, 0);
        StatesBarControl = UIFactory.CreateWithComponent<EntityStateBarControl>(statesBarControl);
        UIFactory.SetPositionInFixedParent(StatesBarControl.gameObject, new Rect(4, 4, 312, 32));

        // We're going to have to steal it now, because WE NEED IT!!!11!!1!oneoneonetyone!111!1
        Card = MainManager.GlobalObjectPool.Get <CharacterCardController>(cardAndCore);
        Card.LayoutElement.SetConcise(0, 0, 1760, 0, 0, 0);

        ReplacementText = TextRenderer.CreateWithinContainer(gameObject, UIFactory._TextBackgroundColor);
        ReplacementText.ContainerLayoutElement.SetConcise(0, 0, 0, 48, 0, 0);
        ReplacementText.InitializeTextRenderer(null, TextType.H4, TMPro.TextAlignmentOptions.Center);
        ReplacementText.margin = new Vector4(4f, 4f, 4f, 4f);
        // Hidden by default; UpdateContents shows it only for empty or uninhabited systems.
        ReplacementText.ContainerObject.SetActive(false);
    }

    public void InitializeStarSystemSummaryController(GameManager gameManager, TextLinkMode linkMode, bool isHoverSensitive = true)
    {
        if (gameManager == null)
        {
            // ErrorPause does not return here, so initialization below still runs with the null
            // manager.
            LoggingHelper.ErrorPause(Log, NameAndType + " cannot be initialized with gameManager=null");
        }

        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

        League.InitializeLeagueLabel(gameManager, linkMode);
        Faction.InitializeFactionLabel(gameManager, linkMode);
        House.InitializeHouseLabel(gameManager, linkMode);
        // The system label never gets a full link: Inactive stays Inactive, and any other mode
        // becomes TooltipOnly.
        StarSystemLabel.InitializeStarSystemLabel(gameManager, linkMode == TextLinkMode.Inactive ? TextLinkMode.Inactive : TextLinkMode.TooltipOnly);
        Card.InitializeCharacterCardController(gameManager, true, true, false, isHoverSensitive);
        Name.InitializeTextRenderer(gameManager, TextType.H3, TMPro.TextAlignmentOptions.Center);
        Status.InitializeTextRenderer(gameManager, TextType.H5, TMPro.TextAlignmentOptions.Center);
        // Size 312 by 32 matches the rect the bar was placed in during Awake.
        StatesBarControl.InitializeEntityStateBarControl(gameManager, new Vector2(312, 32), 32, 56);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainManager.GlobalObjectPool.Release (Card);
    }

    /// <summary>
    /// Passing null hides the whole panel through UpdateContents.
    /// </summary>
    public void SetStarSystem(StarSystemView starSystem)
    {
        StarSystem = starSystem;

        UpdateContents();
    }

    public override void UpdateContents()
    {
        // A null system hides the panel and leaves every child showing its previous values.
        if (StarSystem == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // Card and name are set before the branches, so they update for every non-null system.
        Card.SetCharacter(StarSystem.CurrentRuler);
        Name.SetText(LazyText.Get(StarSystem.GetName(false)));

        // Inactive children are skipped by the layout group, so hiding the container removes the
        // 40-high slot when there are no states.
        if (StarSystem.States.Any())
        {
            StatesBarControl.parentGameObject.SetActive(true);
StatesBarControl.Set(StarSystem);
        }
        else
        {
            StatesBarControl.parentGameObject.SetActive(false);
        }

        // Three cases: colonized and populated shows the body; colonized but unpopulated shows
        // "Uninhabited Colony" with an explanation; anything not colonized shows "Empty" with an
        // explanation.
        if (StarSystem.IsColonized)
        {
            if (StarSystem.IsPopulated)
            {
                Body.SetActive(true);
                // An earlier call for another system may have shown the replacement text, so it is
                // hidden again here.
                ReplacementText.ContainerObject.SetActive(false);

                Status.SetText(LazyText.Get("Colony"));

                if (StarSystem.IsVisible)
                {
                    League.SetLeague(StarSystem.League);
                    Faction.SetFaction(StarSystem.Faction);
                    House.SetHouse(StarSystem.RulingHouse);
                    StarSystemLabel.SetStarSystem(StarSystem);
                }
                else
                {
                    // When the system is not visible, the body stays shown but each label is
                    // cleared with null so no ruling data leaks through.
                    League.SetLeague(null);
                    Faction.SetFaction(null);
                    House.SetHouse(null);
                    StarSystemLabel.SetStarSystem(null);
                }
            }
            else
            {
                // The labels are not cleared in this branch; they keep earlier values but are
                // hidden along with the body.
                Body.SetActive(false);
                Status.SetText(LazyText.Get("Uninhabited Colony"));

                ReplacementText.ContainerObject.SetActive(true);
                ReplacementText.SetText(LazyText.Get("Uninhabited colonies can be repaired and re-populated at great expense"));
            }
        }
        else
        {
            // As with uninhabited colonies, the body is hidden and the replacement text explains
            // the state instead.
            Body.SetActive(false);
            Status.SetText(LazyText.Get("Empty"));

            ReplacementText.ContainerObject.SetActive(true);
            ReplacementText.SetText(LazyText.Get("Empty systems cannot be colonized or added to your empire, as we no longer have the technology to build new colonies"));
        }
    }
}
