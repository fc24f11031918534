/*
 * Builds and refreshes a 320-wide league summary block: a title, a relationship line, a character
 * card beside four core-data labels, and a state bar underneath. Awake creates the child objects.
 * InitializeLeagueSummaryController then hands the GameManager to each of them, and only after
 * that can SetLeague store a league and call UpdateContents to fill them. The character card is
 * borrowed from the global object pool in Awake and given back in OnDestroy. A null league hides
 * the whole block, and a hidden league blanks the core labels while still showing the name and
 * current archon.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


internal class LeagueSummaryController : GalaxyUpdateLinkedBehaviour
{
    private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(LeagueSummaryController));

    /// <summary>
    /// League shown by UpdateContents; null makes the whole block inactive.
    /// </summary>
    private LeagueView League;

    private TextRenderer Name;
    private TextRenderer Relationship;
    private CharacterCardController Card;
    private LeagueLabel LeagueLabel;
    private FactionLabel Faction;
    private HouseLabel House;
    private StarSystemLabel StarSystem;
    private EntityStateBarControl StatesBarControl;


    private void Awake()
    {
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, false, true, true, 0);
        // The vertical fit uses preferred size, so the block's height follows its children,
        // including the state bar row when that row is active.
        UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        UIFactory.SetSize(gameObject, 320, -1);

        Name = TextRenderer.CreateWithinContainer(gameObject);
        Name.ContainerLayoutElement.SetConcise(preferredHeight: 22);
        Relationship = TextRenderer.CreateWithinContainer(gameObject);
        Relationship.ContainerLayoutElement.SetConcise(preferredHeight: 16);
        
        GameObject characterCardAndCoreDataContainer = UIFactory.CreateEmpty("Character Card and Core Data", gameObject);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(characterCardAndCoreDataContainer, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 2);

        GameObject coreDataContainer = UIFactory.CreateEmpty("Core Data", characterCardAndCoreDataContainer);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(coreDataContainer, null, TextAnchor.UpperLeft, true, true, true, true, 2);
        UIFactory.AddLayoutElement(coreDataContainer, 0, 0, 138);
        LeagueLabel = UIFactory.CreateWithComponent<LeagueLabel>(coreDataContainer);
        Faction = UIFactory.CreateWithComponent<FactionLabel>(coreDataContainer);
        House = UIFactory.CreateWithComponent<HouseLabel>(coreDataContainer);
        StarSystem = UIFactory.CreateWithComponent<StarSystemLabel>(coreDataContainer);

        // The card is taken from the shared pool rather than created here, which is why OnDestroy
        // returns it to the pool.
        Card = MainManager.GlobalObjectPool.Get<CharacterCardController>(characterCardAndCoreDataContainer);
        Card.LayoutElement.SetConcise(minWidth: 176);

        // A 40-high row: the 312 by 32 bar, inset by 4 on every side, fills it exactly, since
        // 4+312+4 = 320 wide and 4+32+4 = 40 high. The panel adds the same 40 to its height when
        // the league has states.
        var stateContainer = UIFactory.CreateEmpty("Entity State Bar Container", gameObject);
        stateContainer.AddComponent<LayoutElement>().SetConcise(preferredHeight: 40);

        StatesBarControl = UIFactory.CreateWithComponent<EntityStateBarControl>(stateContainer);
        UIFactory.SetPositionInFixedParent(StatesBarControl.gameObject, new Rect(4, 4, 312, 32));
    }

    public void InitializeLeagueSummaryController(GameManager gameManager, TextLinkMode linkMode, bool isHoverSensitive=true)
    {
        if (gameManager == null)
        {
            Log.ErrorPause($"{NameAndType} cannot be initialized with {nameof(gameManager)}=null");
        }
            
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        LeagueLabel.InitializeLeagueLabel(gameManager, linkMode);
        Faction.InitializeFactionLabel(gameManager, linkMode);
        House.InitializeHouseLabel(gameManager, linkMode);
        StarSystem.InitializeStarSystemLabel(gameManager, linkMode);

        Card.InitializeCharacterCardController(gameManager, true, true, false, isHoverSensitive);
        Name.InitializeTextRenderer(gameManager, textType: TextType.PanelTitle, alignment: TextAlignmentOptions.Center);
        Relationship.InitializeTextRenderer(gameManager, textType: TextType.SectionHeader, alignment: TextAlignmentOptions.Center);

        StatesBarControl.InitializeEntityStateBarControl(gameManager, new Vector2(312, 32), 32, 56);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainManager.GlobalObjectPool.Release(Card);
    }

    public void SetLeague(LeagueView league)
    {
        League = league;
        UpdateContents();
    }

    public override void UpdateContents()
    {
        if (League == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        Name.SetText(LazyText.Get(League));

        // The order of checks matters. The player's own league is labelled first even when not
        // visible, and visibility is tested before war so a hidden league never shows war or peace
        // status.
        if (League.MasterFaction.IsPlayerFaction)
        {
            Relationship.SetText(LazyText.Get("Your League"));
        }
        else if(!League.IsVisible)
        {
            Relationship.SetText(LazyText.Get("Unknown"));
        }
        else if (League.MasterFaction.AtWarWith(GameManager.Game.GalaxyView.PlayerFaction))
        {
            Relationship.SetText(LazyText.Get("At War With You"));
        }
        else
        {
            Relationship.SetText(LazyText.Get("At Peace With You"));
        }

        // The current archon card is set whether or not the league is visible.
        Card.SetCharacter(League.CurrentArchon);
        
        // For a hidden league each core label is set to null, replacing whatever a previously
        // shown league left in it.
        if (League.IsVisible)
        {
            LeagueLabel.SetLeague(League, LazyText.Get("Systems: " + League.NumSystems));
            Faction.SetFaction(League.MasterFaction);
            House.SetHouse(League.ArchonHouse);
            StarSystem.SetStarSystem(League.CapitalSystem);
        }
        else
        {
            LeagueLabel.SetLeague(null);
            Faction.SetFaction(null);
            House.SetHouse(null);
            StarSystem.SetStarSystem(null);
        }

        // The bar's parent row is turned off when the league has no states, so the fitter drops
        // those 40 pixels; Set is only called when there is something to show.
        if (League.States.Any())
        {
            StatesBarControl.parentGameObject.SetActive(true);
            StatesBarControl.Set(League);
        }
        else
        {
            StatesBarControl.parentGameObject.SetActive(false);
        }
    }
}
