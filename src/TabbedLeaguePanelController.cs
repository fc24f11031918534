/*
 * Shows one league in a fixed-size Unity panel: a summary band on top, floating contextual
 * buttons, and a lower area with sub-panel tabs. Awake builds the whole hierarchy.
 * InitializeTabbedLeaguePanelController then passes the GameManager to every child, and SetLeague
 * binds a league, registers the Details tab and refreshes the panel, so calls must come in that
 * order. UpdateContents hides the panel while no league is set, grows it when the league has
 * states, and keeps the outer heir column hidden, so the heir and legal head show only in the
 * nested DetailsSubPanel. Both panels take character cards from the global pool, and OnDestroy
 * returns the outer panel's two cards.
 */
using Telmetra.StarDynasties.Engine.Logic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class TabbedLeaguePanelController : FixedEntityPanel
{
    /// <summary>
    /// Null until SetLeague; UpdateContents hides the whole panel while it is null.
    /// </summary>
    public LeagueView League { get; private set; }

    private LeagueSummaryController SummaryController;

    private ContextualActionsControl ContextualActions;

    private EntitySubPanelListController SubPanelButtonListView;

    private GameObject AreasInfo;

    /// <summary>
    /// The outer heir and legal-head widgets are built and initialized but hidden on every update;
    /// the Details tab builds its own set.
    /// </summary>
    private CharacterCardController Heir;

    private GameObject HeirLegalCol;

    private TextRenderer HeirName;

    private CharacterCardController LegalArchon;

    private TextRenderer LegalArchonName;

    private GameObject LegalArchonControl;

    private GameObject LegalArchonReplacementControl;

    private EntitySubPanelTabController EntitySubPanelTabController;
    private DetailsSubPanel DetailsPanel;


    public TabbedLeaguePanelController() { }

    #region Initialization
    /// <summary>
    /// The two heights stack, so the panel is 320 wide and 170 + 360 = 530 tall before any extra
    /// height for states.
    /// </summary>
    private static readonly Vector2 LeagueSummarySize = new Vector2(320, 170);
    private static readonly Vector2 AreasAndRestSize = new Vector2(320, 360);
    protected override void Awake()
    {
        base.Awake();

        // Sized before any child is placed, because the fixed-parent rects below are laid out
        // inside this 320 × 530 area.
        UIFactory.SetSize(gameObject, new Vector2(LeagueSummarySize.x, LeagueSummarySize.y + AreasAndRestSize.y));

        name = $"League Panel (Uninitialized)";

        // ------------------ Build Panel ------------------

        // ------ League Name & Logo & History ------
        SummaryController = UIFactory.CreateWithComponent<LeagueSummaryController>(gameObject);
        // A rect at y = 360 with height 170 covers 360 to 530, the band above the lower area,
        // which covers 0 to 360.
        UIFactory.SetPositionInFixedParent(SummaryController.gameObject, new Rect(0, AreasAndRestSize.y, LeagueSummarySize.x, LeagueSummarySize.y));

        // ---------- Contextual Buttons ----------
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(gameObject);
        // ignoreLayout stops any parent layout group from placing the buttons, so the explicit
        // top-left placement below is kept.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2, -2, -1, -1);

        // ---------- Areas & The Rest ----------
        AreasInfo = UIFactory.CreateEmpty("Areas & The Rest", gameObject);
        UIFactory.SetPositionInFixedParent(AreasInfo, new Rect(0, 0, AreasAndRestSize.x, AreasAndRestSize.y));

        // The 2-pixel padding on each side is why the tab controller is later given a width of 320
        // - 4.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasInfo, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 4);

        // ---------- Subpanel Tabs ----------
        EntitySubPanelTabController = UIFactory.CreateWithComponent<EntitySubPanelTabController>(AreasInfo);
        UIFactory.AddLayoutElement(EntitySubPanelTabController.gameObject, 0f, 0f, 320f, 0f, 0f, 1000f);


        // ---------- Heir & Legal Col ----------
        HeirLegalCol = UIFactory.CreateEmpty("Heir & Legal Head", AreasInfo);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(HeirLegalCol, null, TextAnchor.UpperLeft, true, true, true, true, 4);
        HeirLegalCol.AddComponent<LayoutElement>();

        GameObject heirControl = UIFactory.CreateEmpty("Heir Section", HeirLegalCol);
        heirControl.AddComponent<LayoutElement>().preferredWidth = 200;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(heirControl, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2;

        var heirTitle = TextRenderer.CreateWithinContainer(heirControl);
        GeneralExtensions.SetConcise(heirTitle.ContainerLayoutElement, 0f, (float)TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, 100f);
        heirTitle.InitializeTextRenderer(alignment: TextAlignmentOptions.Left, text: Telmetra.StarDynasties.Engine.Text.LazyText.Get("Heir"));

        var heirCharContainer = UIFactory.CreateEmpty("Heir", heirControl);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heirCharContainer);

        // Taken from the global object pool, so it must be released in OnDestroy.
        Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(heirCharContainer);
        GeneralExtensions.SetConcise(Heir.LayoutElement, 0f, 0f, 77f, 0f, 0f, 0f);

        HeirName = TextRenderer.CreateWithinContainer(heirCharContainer, UIFactory._TextBackgroundColor);
        GeneralExtensions.SetConcise(HeirName.ContainerLayoutElement, 0f, 0f, 70f, 0f, 0f, 100f);


        LegalArchonControl = UIFactory.CreateEmpty("Legal Head Section", HeirLegalCol);
        LegalArchonControl.AddComponent<LayoutElement>().preferredWidth = 200;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalArchonControl, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2;

        var legalArchonTitle = TextRenderer.CreateWithinContainer(LegalArchonControl);
        GeneralExtensions.SetConcise(legalArchonTitle.ContainerLayoutElement, 0f, (float)TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, 100f);
        legalArchonTitle.InitializeTextRenderer(alignment: TextAlignmentOptions.Left, text: Telmetra.StarDynasties.Engine.Text.LazyText.Get("Legal Head"));

        var legalArchonCharContainer = UIFactory.CreateEmpty("Legal Head", LegalArchonControl);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(legalArchonCharContainer);

        LegalArchon = MainManager.GlobalObjectPool.Get<CharacterCardController>(legalArchonCharContainer);
        GeneralExtensions.SetConcise(LegalArchon.LayoutElement, 0f, 0f, 77f, 0f, 0f, 0f);

        LegalArchonName = TextRenderer.CreateWithinContainer(legalArchonCharContainer, UIFactory._TextBackgroundColor);
        GeneralExtensions.SetConcise(LegalArchonName.ContainerLayoutElement, 0f, 0f, 70f, 0f, 0f, 100f);

        // Shown instead of the legal head section when the league has no acting archon, as
        // DetailsSubPanel does.
        LegalArchonReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", HeirLegalCol);
        var legalArchonReplaText = LegalArchonReplacementControl.AddComponent<LayoutElement>();
        GeneralExtensions.SetConcise(legalArchonReplaText, 0f, 0f, 0f, 90f, 0f, 0f);

        // Created under the panel root and later handed to the tab controller as the Details tab
        // in SetLeague.
        DetailsPanel = UIFactory.CreateWithComponent<DetailsSubPanel>("Details Sub Panel", gameObject);
    }

    /// <summary>
    /// Returns the two pooled cards taken in Awake; the ones DetailsSubPanel takes are not released
    /// here.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        MainManager.GlobalObjectPool.Release(Heir);
        MainManager.GlobalObjectPool.Release(LegalArchon);
    }

    /// <summary>
    /// Must run after Awake and before SetLeague. InitializeFixedEntityPanel runs first, and the
    /// summary below reads the GameManager property rather than the parameter.
    /// </summary>
    public void InitializeTabbedLeaguePanelController(GameManager gameManager)
    {
        InitializeFixedEntityPanel(gameManager);

        SummaryController.InitializeLeagueSummaryController(GameManager, TextLinkMode.Active, true);

        // 316 × 360: the panel width minus the 2 + 2 horizontal padding of the AreasInfo layout
        // group, by the full lower-area height.
        EntitySubPanelTabController.InitializeEntitySubPanelTabController(gameManager, this, null, new Vector2(LeagueSummarySize.x - 4, AreasAndRestSize.y));

        Heir.InitializeCharacterCardController(gameManager);
        LegalArchon.InitializeCharacterCardController(gameManager);

        HeirName.InitializeTextRenderer(gameManager, TextType.NormalLabel, alignment: TextAlignmentOptions.Center);
        LegalArchonName.InitializeTextRenderer(gameManager, TextType.NormalLabel, alignment: TextAlignmentOptions.Center);

        name = $"League Panel (Initialized)";
    }
    #endregion Initialization

    /// <summary>
    /// Registers the Details tab and rebinds the contextual actions before UpdateContents, then
    /// selects the first tab once contents are current.
    /// </summary>
    public void SetLeague(LeagueView league)
    {
        League = league;

        SummaryController.SetLeague(league);

        EntitySubPanelTabController.SetEntityView(League, "Details", DetailsPanel);

        ContextualActions.InitializeContextualActionsControl(GameManager, League);

        UpdateContents();

        EntitySubPanelTabController.SetFirstTab();

        name = $"League Panel ({league.Name})";
    }

    /// <summary>
    /// Called on every refresh; with no league it only deactivates the panel and skips all child
    /// updates.
    /// </summary>
    public override void UpdateContents()
    {
        if(League == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // Adds 40 pixels when the league has any states. Example: 170 + 40 + 360 = 570 tall with
        // states, 530 without.
        UIFactory.SetSize(gameObject, new Vector2(LeagueSummarySize.x, LeagueSummarySize.y + (League.States.Any() ? 40 : 0) + AreasAndRestSize.y));

        ContextualActions.Refresh();

        EntitySubPanelTabController.UpdateContents();

        // Hidden on every update, so heir and legal head appear only through the Details tab.
        HeirLegalCol.SetActive(false);

        // Rebuilds the lower area's layout at once, so the hidden column and new size take effect
        // now rather than on the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(AreasInfo.GetComponent<RectTransform>());
    }

    public void SetSubPanel(Type subPanelType)
    {
        EntitySubPanelTabController.SetTab(subPanelType);
    }

    /// <summary>
    /// Builds its own heir and legal-head column inside the Details tab and fills it when the tab
    /// controller passes it the entity.
    /// </summary>
    private class DetailsSubPanel : ExtendedBehaviour, EntitySubPanelTabController.IInternalSubPanel
    {
        private GameManager GameManager;
        private LeagueView League;

        public DetailsSubPanel() { }

        private GameObject HeirLegalCol;

        private CharacterCardController Heir;

        private TextRenderer HeirName;

        private CharacterCardController LegalArchon;

        private TextRenderer LegalArchonName;

        private GameObject LegalArchonControl;

        private GameObject LegalArchonReplacementControl;

        private void Awake()
        {
            // 320 wide by 360 - 44 = 316 tall, inside the 360-high lower area.
            UIFactory.SetSize(gameObject, new Vector2(320, 360 - 44));

            // ---------- Heir & Legal Col ----------
            HeirLegalCol = UIFactory.CreateEmpty("Heir & Legal Head", gameObject);
            UIFactory.SetCustomStretch(HeirLegalCol);
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(HeirLegalCol, null, TextAnchor.UpperLeft, true, true, true, true, 4);
            HeirLegalCol.AddComponent<LayoutElement>();

            GameObject heirControl = UIFactory.CreateEmpty("Heir Section", HeirLegalCol);
            heirControl.AddComponent<LayoutElement>().preferredWidth = 200;
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(heirControl, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2;

            var heirTitle = TextRenderer.CreateWithinContainer(heirControl);
            GeneralExtensions.SetConcise(heirTitle.ContainerLayoutElement, 0f, (float)TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, 100f);
            heirTitle.InitializeTextRenderer(alignment: TextAlignmentOptions.Left, text: Telmetra.StarDynasties.Engine.Text.LazyText.Get("Heir"));

            var heirCharContainer = UIFactory.CreateEmpty("Heir", heirControl);
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heirCharContainer);

            // Taken from the global object pool like the outer panel's cards.
            Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(heirCharContainer);
            GeneralExtensions.SetConcise(Heir.LayoutElement, 0f, 0f, 77f, 0f, 0f, 0f);

            HeirName = TextRenderer.CreateWithinContainer(heirCharContainer, UIFactory._TextBackgroundColor);
            GeneralExtensions.SetConcise(HeirName.ContainerLayoutElement, 0f, 0f, 70f, 0f, 0f, 100f);


            LegalArchonControl = UIFactory.CreateEmpty("Legal Head Section", HeirLegalCol);
            LegalArchonControl.AddComponent<LayoutElement>().preferredWidth = 200;
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalArchonControl, null, TextAnchor.UpperLeft, true, true, true, true).spacing = 2;

            var legalArchonTitle = TextRenderer.CreateWithinContainer(LegalArchonControl);
            GeneralExtensions.SetConcise(legalArchonTitle.ContainerLayoutElement, 0f, (float)TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.SmallLabel].MinimumPixelHeight, 0f, 100f);
            legalArchonTitle.InitializeTextRenderer(alignment: TextAlignmentOptions.Left, text: Telmetra.StarDynasties.Engine.Text.LazyText.Get("Legal Head"));

            var legalArchonCharContainer = UIFactory.CreateEmpty("Legal Head", LegalArchonControl);
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(legalArchonCharContainer);

            LegalArchon = MainManager.GlobalObjectPool.Get<CharacterCardController>(legalArchonCharContainer);
            GeneralExtensions.SetConcise(LegalArchon.LayoutElement, 0f, 0f, 77f, 0f, 0f, 0f);

            LegalArchonName = TextRenderer.CreateWithinContainer(legalArchonCharContainer, UIFactory._TextBackgroundColor);
            GeneralExtensions.SetConcise(LegalArchonName.ContainerLayoutElement, 0f, 0f, 70f, 0f, 0f, 100f);

            LegalArchonReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", HeirLegalCol);
            var legalArchonReplaText = LegalArchonReplacementControl.AddComponent<LayoutElement>();
            GeneralExtensions.SetConcise(legalArchonReplaText, 0f, 0f, 0f, 90f, 0f, 0f);
        }

        /// <summary>
        /// The entity must be a LeagueView: the as-cast yields null otherwise, and League is
        /// dereferenced right after.
        /// </summary>
        public void InitializeInternalPanel(GameManager gameManager, ViewBase entity)
        {
            GameManager = gameManager;
            League = entity as LeagueView;

            Heir.InitializeCharacterCardController(GameManager);
            LegalArchon.InitializeCharacterCardController(GameManager);

            HeirName.InitializeTextRenderer(GameManager, TextType.NormalLabel, alignment: TextAlignmentOptions.Center);
            LegalArchonName.InitializeTextRenderer(GameManager, TextType.NormalLabel, alignment: TextAlignmentOptions.Center);

            // The card gets the current archon alongside the heir; the name text is written only
            // when there is an heir.
            Heir.SetCharacter(League.Heir, League.CurrentArchon);
            if(League.Heir != null)
            {
                HeirName.SetText(League.Heir.GetName());
            }

            LegalArchon.SetCharacter(League.LegalArchon, League.CurrentArchon);
            if(League.LegalArchon != null)
            {
                LegalArchonName.SetText(League.LegalArchon.GetName());
            }

            // The swap depends on ActingArchon, not LegalArchon: with no acting archon the
            // replacement control shows and the legal head section hides.
            if(League.ActingArchon == null)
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
}
