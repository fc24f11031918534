/*
 * Lays out and refreshes a fixed 320-wide league panel: the summary block on top, a contextual
 * actions control pinned at the top left, and below them a row with sub-panel buttons and a column
 * for the heir and the legal head. Awake builds the hierarchy and takes two character cards from
 * the global pool, which OnDestroy returns. InitializeLeaguePanelController passes the GameManager
 * down to the children. SetLeague points every child at the new league, and then UpdateContents
 * resizes the panel and fills the heir and legal head entries. SetLeague can be called again to
 * replace the shown league.
 */
using Telmetra.StarDynasties.Engine.Habitation;
using Telmetra.StarDynasties.Engine.Habitation.Senators.Definitions;
using Telmetra.StarDynasties.Engine.Simulation.Traits;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


internal class LeaguePanelController : FixedEntityPanel
{
    /// <summary>
    /// Heights of the two stacked blocks; without states the panel is 170 + 188 = 358 high.
    /// </summary>
    private static readonly Vector2 LeagueSummarySize = new Vector2(320, 170);
    private static readonly Vector2 AreasAndRestSize = new Vector2(320, 188);

    public LeagueView League { get; private set; }
    
    private LeagueSummaryController SummaryController;
    private ContextualActionsControl ContextualActions;
    private EntitySubPanelListController SubPanelButtonListView;

    private GameObject AreasInfo;
    private CharacterCardController Heir;
    private TextRenderer HeirName;
    private CharacterCardController LegalArchon;
    private TextRenderer LegalArchonName;
    private GameObject LegalArchonControl;
    private GameObject LegalArchonReplacementControl;


    protected override void Awake()
    {
        base.Awake();
        
        // Base height before any league is set; UpdateContents recomputes it once the league's
        // states are known.
        UIFactory.SetSize(gameObject, new Vector2(320, LeagueSummarySize.y + AreasAndRestSize.y));
        name = "League Panel (Uninitialized)";

        SummaryController = UIFactory.CreateWithComponent<LeagueSummaryController>(gameObject);
        // The summary rect starts at y 188, the height of the areas block, so the 170-high summary
        // and the areas rect at y 0 stack without overlapping inside the 358-high panel.
        UIFactory.SetPositionInFixedParent(SummaryController.gameObject, new Rect(0, AreasAndRestSize.y, LeagueSummarySize.x, LeagueSummarySize.y));
        
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(gameObject);
        // Excluded from layout so that a layout group does not override the fixed top-left
        // placement below.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2, -2, -1, -1);

        AreasInfo = UIFactory.CreateEmpty("Areas & The Rest", gameObject);
        UIFactory.SetPositionInFixedParent(AreasInfo, new Rect(0, 0, AreasAndRestSize.x, AreasAndRestSize.y));
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasInfo, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 4);

        SubPanelButtonListView = UIFactory.CreateWithComponent<EntitySubPanelListController>(AreasInfo);
        UIFactory.AddLayoutElement(SubPanelButtonListView.gameObject, 0, 0, 115, 0, 0, 1000);

        GameObject dataColumn = UIFactory.CreateEmpty("Heir & Legal Head", AreasInfo);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(dataColumn, null, TextAnchor.UpperLeft, true, true, true, true, 4);
        dataColumn.AddComponent<LayoutElement>();

        GameObject heirSection = UIFactory.CreateEmpty("Heir Section", dataColumn);
        heirSection.AddComponent<LayoutElement>().preferredWidth = 200;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(heirSection, null, TextAnchor.UpperLeft, true, true, true, true, 0).spacing = 2;
        var heirLabel = TextRenderer.CreateWithinContainer(heirSection);
        // Min and preferred height both equal the Label font's minimum pixel height, so the
        // caption row is held to exactly that height.
        heirLabel.ContainerLayoutElement.SetConcise(minHeight: TextRenderer.FontConfigMap[TextType.Label].MinimumPixelHeight, preferredHeight: TextRenderer.FontConfigMap[TextType.Label].MinimumPixelHeight, flexibleWidth: 100);
        heirLabel.InitializeTextRenderer(textType: TextType.Label, alignment: TextAlignmentOptions.Left, text: LazyText.Get("Heir"));

        var heirContainer = UIFactory.CreateEmpty("Heir", heirSection);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heirContainer, null, TextAnchor.UpperLeft, true, true, true, true);
        Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(heirContainer);
        Heir.LayoutElement.SetConcise(minWidth: 77);
        // The name box is at least 70 wide next to the 77-wide card and takes the remaining width
        // through its flexible width.
        HeirName = TextRenderer.CreateWithinContainer(heirContainer, UIFactory._TextBackgroundColor);
        HeirName.ContainerLayoutElement.SetConcise(minWidth: 70, flexibleWidth: 100);

        LegalArchonControl = UIFactory.CreateEmpty("Legal Head Section", dataColumn);
        LegalArchonControl.AddComponent<LayoutElement>().preferredWidth = 200;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalArchonControl, null, TextAnchor.UpperLeft, true, true, true, true, 0).spacing = 2;
        var legalArchonLabel = TextRenderer.CreateWithinContainer(LegalArchonControl);
        legalArchonLabel.ContainerLayoutElement.SetConcise(minHeight: TextRenderer.FontConfigMap[TextType.Label].MinimumPixelHeight, preferredHeight: TextRenderer.FontConfigMap[TextType.Label].MinimumPixelHeight, flexibleWidth: 100);
        legalArchonLabel.InitializeTextRenderer(textType: TextType.Label, alignment: TextAlignmentOptions.Left, text: LazyText.Get("Legal Head"));

        var legalArchonContainer = UIFactory.CreateEmpty("Legal Head", LegalArchonControl);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(legalArchonContainer, null, TextAnchor.UpperLeft, true, true, true, true);
        LegalArchon = MainManager.GlobalObjectPool.Get<CharacterCardController>(legalArchonContainer);
        LegalArchon.LayoutElement.SetConcise(minWidth: 77);
        LegalArchonName = TextRenderer.CreateWithinContainer(legalArchonContainer, UIFactory._TextBackgroundColor);
        LegalArchonName.ContainerLayoutElement.SetConcise(minWidth: 70, flexibleWidth: 100);

        LegalArchonReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", dataColumn);
        // A placeholder with a preferred height of 90 that takes the legal head section's place
        // when the league has no acting archon; UpdateContents toggles between the two.
        LegalArchonReplacementControl.AddComponent<LayoutElement>().SetConcise(preferredHeight: 90f);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        MainManager.GlobalObjectPool.Release(Heir);
        MainManager.GlobalObjectPool.Release(LegalArchon);
    }

    public void InitializeLeaguePanelController(GameManager gameManager)
    {
        InitializeFixedEntityPanel(gameManager);

        // The summary gets the inherited GameManager property rather than the parameter, uses
        // Active link mode, and leaves its hover sensitivity at the default of true.
        SummaryController.InitializeLeagueSummaryController(GameManager, TextLinkMode.Active);
        SubPanelButtonListView.InitializeEntitySubPanelListController(gameManager, this);
        Heir.InitializeCharacterCardController(gameManager, true, true, true, true);
        LegalArchon.InitializeCharacterCardController(gameManager, true, true, true, true);
        HeirName.InitializeTextRenderer(gameManager, textType: TextType.SectionHeader, alignment: TextAlignmentOptions.Center);
        LegalArchonName.InitializeTextRenderer(gameManager, textType: TextType.SectionHeader, alignment: TextAlignmentOptions.Center);

        name = "League Panel (Initialized)";        
    }

    public void SetLeague(LeagueView league)
    {
        // Children are pointed at the league before UpdateContents, so the actions refresh and
        // sub-panel list update it triggers work on this league and not the previous one.
        League = league;
        SummaryController.SetLeague(league);
        SubPanelButtonListView.SetEntityView(league);
        // The actions control is initialized again with the new league on every SetLeague.
        ContextualActions.InitializeContextualActionsControl(GameManager, League);
        UpdateContents();
        name = $"League Panel ({league.Name})";
    }

    public override void UpdateContents()
    {
        if (League == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        // For example, a league with states gives 170 + 40 + 188 = 398, and one without gives 358.
        // The 40 matches the state bar row that the summary shows or hides under the same
        // States.Any() test.
        UIFactory.SetSize(gameObject, new Vector2(320, LeagueSummarySize.y + (League.States.Any() ? 40 : 0) + AreasAndRestSize.y));
        
        ContextualActions.Refresh();
        SubPanelButtonListView.UpdateContents();

        // The areas block is rebuilt at once after the sub-panel list changes, so its sizes hold
        // in this frame instead of waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(AreasInfo.GetComponent<RectTransform>());

        // The heir card gets the current archon as a second argument. The name is set to empty
        // when there is no heir, so a previously shown league's heir name does not remain.
        Heir.SetCharacter(League.Heir, League.CurrentArchon);
        if (League.Heir != null) HeirName.SetText(League.Heir.GetName());
        else HeirName.SetText(string.Empty);
        LegalArchon.SetCharacter(League.LegalArchon, League.CurrentArchon);
        if (League.LegalArchon != null) LegalArchonName.SetText(League.LegalArchon.GetName());
        else LegalArchonName.SetText(string.Empty);
        // With no acting archon the legal head section is swapped for the 90-high placeholder;
        // otherwise the section is shown and the placeholder hidden.
        if (League.ActingArchon == null)
        {
            LegalArchonReplacementControl.SetActive(true);
            LegalArchonControl.SetActive(false);
        }
        else
        {
            LegalArchonReplacementControl.SetActive(false);
            LegalArchonControl.SetActive(true);
        }
    }
}
