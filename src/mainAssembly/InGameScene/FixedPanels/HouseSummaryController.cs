/*
 * Builds and refreshes a 320-wide UI panel that summarises one house. It shows a heading, a rank
 * line, a row with a pooled character card beside league, faction, house and star-system labels,
 * and an optional state bar. Awake builds the widget tree. InitializeHouseSummaryController must
 * then be called with a game manager to set up every child widget, and SetHouse stores a house and
 * redraws. UpdateContents hides the whole panel when no house is set, and blanks the detail labels
 * when the house is not visible.
 */
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class HouseSummaryController : GalaxyUpdateLinkedBehaviour
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(HouseSummaryController));

    /// <summary>
    /// Null until SetHouse is called, and UpdateContents treats null as "hide the panel".
    /// </summary>
    private HouseView House;

    private TextRenderer Name;

    private TextRenderer HouseType;

    private CharacterCardController Card;

    private LeagueLabel League;

    private FactionLabel Faction;

    private HouseLabel HouseLabel;

    private StarSystemLabel StarSystem;

    private EntityStateBarControl StatesBarControl;

    private void Awake()
    {
        // The root column stacks its children with no gap, and the fitter on the next line makes
        // the panel's height follow the children's preferred heights.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(base.gameObject, null, TextAnchor.UpperLeft, childControlHeight: true).spacing = 0f;
        UIFactory.AddContentSizeFitter(base.gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        UIFactory.SetSize(base.gameObject, 320f, -1f);
        Name = TextRenderer.CreateWithinContainer(base.gameObject);
        Name.ContainerLayoutElement.SetConcise(0f, 0f, 0f, 22f);
        HouseType = TextRenderer.CreateWithinContainer(base.gameObject);
        HouseType.ContainerLayoutElement.SetConcise(0f, 0f, 0f, 16f);
        GameObject gameObject = UIFactory.CreateEmpty("Character Card and Core Data", base.gameObject);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, childControlHeight: true).spacing = 2f;
        GameObject gameObject2 = UIFactory.CreateEmpty("Core Data", gameObject);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject2, null, TextAnchor.UpperLeft, childControlHeight: true).spacing = 2f;
        UIFactory.AddLayoutElement(gameObject2, 0f, 0f, 1380f);
        League = UIFactory.CreateWithComponent<LeagueLabel>(gameObject2);
        Faction = UIFactory.CreateWithComponent<FactionLabel>(gameObject2);
        HouseLabel = UIFactory.CreateWithComponent<HouseLabel>(gameObject2);
        StarSystem = UIFactory.CreateWithComponent<StarSystemLabel>(gameObject2);
        // The card is borrowed from the global pool rather than created here, which is why
        // OnDestroy hands it back.
        Card = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject);
        Card.LayoutElement.SetConcise(0f, 0f, 1760f);
        GameObject gameObject3 = UIFactory.CreateEmpty("Entity State Bar Container", base.gameObject);
        gameObject3.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 40f);
        StatesBarControl = UIFactory.CreateWithComponent<EntityStateBarControl>(gameObject3);
        // The bar fills its 40-high container with a 4-pixel inset: 4 + 32 + 4 = 40 high and 4 +
        // 312 + 4 = 320 wide, matching the panel width and the 312 by 32 size passed at
        // initialisation.
        UIFactory.SetPositionInFixedParent(StatesBarControl.gameObject, new Rect(4f, 4f, 312f, 32f));
    }

    public void InitializeHouseSummaryController(GameManager gameManager, TextLinkMode linkMode = TextLinkMode.Active, bool isHoverSensitive = true)
    {
        // This only logs; there is no return, so the initialisation calls below still run.
        if (gameManager == null)
        {
            LoggingHelper.ErrorPause(Log, NameAndType + " cannot be initialized with gameManager=null");
        }

        InitializeGalaxyUpdateLinkedBehaviour(gameManager);
        League.InitializeLeagueLabel(gameManager, linkMode);
        Faction.InitializeFactionLabel(gameManager, linkMode);
        StarSystem.InitializeStarSystemLabel(gameManager, linkMode);
        // The house label only ever gets Active or TooltipOnly, so any other requested mode
        // becomes TooltipOnly.
        HouseLabel.InitializeHouseLabel(gameManager, (linkMode == TextLinkMode.Active) ? TextLinkMode.Active : TextLinkMode.TooltipOnly);
        Card.InitializeCharacterCardController(gameManager, isHoverSensitive: isHoverSensitive);
        Name.InitializeTextRenderer(gameManager, TextType.Heading, TextAlignmentOptions.Center);
        HouseType.InitializeTextRenderer(gameManager, TextType.Small, TextAlignmentOptions.Center);
        StatesBarControl.InitializeEntityStateBarControl(gameManager, new Vector2(312f, 32f), 32f, 56f);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Returns the borrowed card to the pool so it can be reused after this panel is gone.
        MainManager.GlobalObjectPool.Release(Card);
    }

    public void SetHouse(HouseView house)
    {
        House = house;

        // Redraws at once, so passing null hides the panel immediately.
        UpdateContents();
    }

    public override void UpdateContents()
    {
        if (House == null)
        {
            base.gameObject.SetActive(value: false);
            return;
        }

        base.gameObject.SetActive(value: true);
        // For a house that is not visible, the else branch clears league, system and faction,
        // shows no size and hides the state bar.
        if (House.IsVisible)
        {
            // The first matching flag wins, so a house that is both archon and ruling is labelled
            // "Great House".
            if (House.IsArchonHouse)
            {
                HouseType.SetText(LazyText.Get("Great House"));
            }
            else if (House.IsLeadingHouse)
            {
                HouseType.SetText(LazyText.Get("Leading House"));
            }
            else if (House.IsRulingHouse)
            {
                HouseType.SetText(LazyText.Get("Ruling House"));
            }
            else
            {
                HouseType.SetText(LazyText.Get("Noble House"));
            }

            League.SetLeague(House.League);
            StarSystem.SetStarSystem(House.HomeSystem);
            Faction.SetFaction(House.Faction);
            // With 3 members and a limit of 5, this reads "Size: 3 / 5", with the limit's tooltip
            // attached.
            HouseLabel.SetHouse(House, LazyText.Get(new SimpleTextElement("Size: " + House.Members.Count() + " / " + House.FairPopulationLimit, House.FairPopulationLimitTooltip)));
            // Hiding the container when there are no states removes the 40-high row, because Unity
            // layout groups skip inactive children.
            if (House.States.Any())
            {
                StatesBarControl.parentGameObject.SetActive(value: true);
                StatesBarControl.Set(House);
            }
            else
            {
                StatesBarControl.parentGameObject.SetActive(value: false);
            }
        }
        else
        {
            HouseType.SetText(LazyText.Get("Unknown Importance"));
            League.SetLeague(null);
            StarSystem.SetStarSystem(null);
            Faction.SetFaction(null);
            HouseLabel.SetHouse(null, LazyText.Get("Unknown size"));
            StatesBarControl.parentGameObject.SetActive(value: false);
        }

        ((TMP_Text)Name).SetText(House.GetName(false));
        Card.SetCharacter(House.CurrentHead, (WorldTime)null);
    }
}
