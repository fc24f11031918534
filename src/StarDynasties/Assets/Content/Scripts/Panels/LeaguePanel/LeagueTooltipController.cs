/*
 * Builds and fills a fixed-width hover tooltip for a league: a league summary, a row with the heir
 * card and either the legal archon card or a "No Acting Archon" placeholder, and optional help
 * text. Awake builds the whole hierarchy once. InitializeLeagueTooltipController must run before
 * SetLeague, because SetLeague reads GameManager, which only that method assigns. SetLeague can be
 * called repeatedly to point the same instance at another league. The two character cards are
 * taken from the global object pool in Awake and handed back in OnDestroy.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


internal class LeagueTooltipController : PooledBehaviour
{
    /// <summary>
    /// Assigned only in InitializeLeagueTooltipController and read in SetLeague for the
    /// help-tooltip setting.
    /// </summary>
    private GameManager GameManager;
    private LeagueView League;

    private LeagueSummaryController LeagueSummary;
    private CharacterCardController Heir;
    private TextRenderer HeirName;
    private CharacterCardController LegalArchon;
    private TextRenderer LegalArchonName;
    /// <summary>
    /// This section and LegalArchonReplacementControl share one slot in the row; SetLeague keeps
    /// exactly one of them active.
    /// </summary>
    private GameObject LegalArchonControl;
    private GameObject LegalArchonReplacementControl;
    private TextRenderer HelpText;


    private void Awake()
    {
        gameObject.name = $"League Tooltip";
        gameObject.AddComponent<RectTransform>();

        // Only the width is fixed at 240; height is left to the content size fitter below, which
        // sizes vertically to the preferred size of the stacked children.
        UIFactory.SetSize(gameObject, 240, -1);
        UIFactory.AddTooltipBackground(gameObject);
        UIFactory.AddBorder(gameObject);
        UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        // Children are stacked top to bottom in creation order: summary, heir/legal head row, then
        // help text.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 0);

        LeagueSummary = UIFactory.CreateWithComponent<LeagueSummaryController>(gameObject);

        var heirAndArchonContainer = UIFactory.CreateEmpty("Heir & Legal Head", gameObject);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heirAndArchonContainer, new RectOffset(2, 2, 0, 2), TextAnchor.UpperLeft, true, true, true, true, 4);

        GameObject heirSection = UIFactory.CreateEmpty("Heir Section", heirAndArchonContainer);
        heirSection.AddComponent<LayoutElement>().preferredWidth = 200;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(heirSection, null, TextAnchor.UpperLeft, true, true, true, true, 0);
        var heirLabel = TextRenderer.CreateWithinContainer(heirSection);
        // The label row is sized to the minimum pixel height of the Label font, so both section
        // headers line up.
        heirLabel.ContainerLayoutElement.SetConcise(preferredHeight: TextRenderer.FontConfigMap[TextType.Label].MinimumPixelHeight, flexibleWidth: 100);
        heirLabel.InitializeTextRenderer(textType: TextType.Label, alignment: TextAlignmentOptions.Left, text: LazyText.Get("Heir"));

        var heirContainer = UIFactory.CreateEmpty("Heir", heirSection);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heirContainer, null, TextAnchor.UpperLeft, true, true, true, true);
        // The card comes from the shared pool rather than being created, so it must be released in
        // OnDestroy instead of being destroyed with this object.
        Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(heirContainer);
        Heir.LayoutElement.SetConcise(minWidth: 77);
        HeirName = TextRenderer.CreateWithinContainer(heirContainer, UIFactory._TextBackgroundColor);
        HeirName.ContainerLayoutElement.SetConcise(minWidth: 70, flexibleWidth: 100);

        LegalArchonControl = UIFactory.CreateEmpty("Legal Head Section", heirAndArchonContainer);
        LegalArchonControl.AddComponent<LayoutElement>().preferredWidth = 200;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalArchonControl, null, TextAnchor.UpperLeft, true, true, true, true, 0);
        var legalArchonLabel = TextRenderer.CreateWithinContainer(LegalArchonControl);
        legalArchonLabel.ContainerLayoutElement.SetConcise(preferredHeight: TextRenderer.FontConfigMap[TextType.Label].MinimumPixelHeight, flexibleWidth: 100);
        legalArchonLabel.InitializeTextRenderer(textType: TextType.Label, alignment: TextAlignmentOptions.Left, text: LazyText.Get("Legal Head"));

        var legalArchonContainer = UIFactory.CreateEmpty("Legal Head", LegalArchonControl);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(legalArchonContainer, null, TextAnchor.UpperLeft, true, true, true, true);
        LegalArchon = MainManager.GlobalObjectPool.Get<CharacterCardController>(legalArchonContainer);
        LegalArchon.LayoutElement.SetConcise(minWidth: 77);
        LegalArchonName = TextRenderer.CreateWithinContainer(legalArchonContainer, UIFactory._TextBackgroundColor);
        LegalArchonName.ContainerLayoutElement.SetConcise(minWidth: 70, flexibleWidth: 100);

        // The placeholder uses the same preferred width of 200 as the legal head section, so
        // swapping between them does not change the row's width.
        LegalArchonReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", heirAndArchonContainer);
        LegalArchonReplacementControl.AddComponent<LayoutElement>().preferredWidth = 200;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalArchonReplacementControl, null, TextAnchor.UpperLeft, true, true, true, true, 0);
        UIFactory.AddLayoutElement(UIFactory.CreateEmpty("Empty Space", LegalArchonReplacementControl), 0, 12);
        var innerText = UIFactory.CreateEmpty("Text Container", LegalArchonReplacementControl);
        UIFactory.AddTextBackground(innerText);
        UIFactory.AddLayoutElement(innerText, 0, 0, 0, 0, 0, 1000);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(innerText, null, TextAnchor.UpperLeft, true, true, true, true, 0);
        var innerTextSubContainer = UIFactory.CreateEmpty("Sub container", innerText);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(innerTextSubContainer, new RectOffset(8, 8, 8, 8), TextAnchor.UpperLeft, true, true, true, true, 0);
        // This text never changes, so no reference to it is kept.
        TextRenderer.CreateWithinContainer(innerTextSubContainer).InitializeTextRenderer(textType: TextType.Label, alignment: TextAlignmentOptions.Center, text: LazyText.Get("No Acting Archon"), color: UIFactory._TextFixedColor);

        HelpText = TextRenderer.CreateWithinContainer(gameObject);
        // Minimum height is 3.25 help-font lines, room for the three newline-separated hints set
        // below.
        HelpText.ContainerLayoutElement.SetConcise(minHeight: TextRenderer.FontConfigMap[TextType.Help].MinimumPixelHeight * 3.25f);
        HelpText.margin = new Vector4(2, 0, 0, 0);
        HelpText.InitializeTextRenderer(textType:TextType.SectionHeader, alignment:TextAlignmentOptions.BottomLeft, text: LazyText.Get().AppendInColor(UIFactory._TextLinkColor, "Left or Right Click to focus on this league", System.Environment.NewLine, "Middle Click to move to its capital system", System.Environment.NewLine, "Double Click to focus on its archon"));
    }

    public override void OnDestroy()
    {
        // Both pooled cards go back to the pool before the base teardown runs.
        MainManager.GlobalObjectPool.Release(Heir);
        MainManager.GlobalObjectPool.Release(LegalArchon);
        base.OnDestroy();
    }

    public void InitializeLeagueTooltipController(GameManager gameManager)
    {
        this.GameManager = gameManager;

        // Text links are inactive and hover is off, so the embedded summary does not react while
        // shown inside a tooltip.
        LeagueSummary.InitializeLeagueSummaryController(gameManager, TextLinkMode.Inactive, isHoverSensitive: false);
        Heir.InitializeCharacterCardController(gameManager, true, true, true, true);
        LegalArchon.InitializeCharacterCardController(gameManager, true, true, true, true);
        HeirName.InitializeTextRenderer(gameManager, textType: TextType.SectionHeader, alignment: TextAlignmentOptions.Center);
        LegalArchonName.InitializeTextRenderer(gameManager, textType: TextType.SectionHeader, alignment: TextAlignmentOptions.Center);
    }

    public void SetLeague(LeagueView league)
    {
        League = league;
        // Replaces the generic name set in Awake, so the hierarchy shows which league is shown,
        // for example "League Tooltip (Vega)" for a league named Vega.
        name = $"League Tooltip ({League.Name})";

        LeagueSummary.SetLeague(League);
        // Heir and LegalArchon may be null; the cards get the value as is, while the name fields
        // fall back to an empty string.
        Heir.SetCharacter(League.Heir, League.CurrentArchon);
        HeirName.SetText(League.Heir == null ? string.Empty : League.Heir.GetName());
        LegalArchon.SetCharacter(League.LegalArchon, League.CurrentArchon);
        LegalArchonName.SetText(League.LegalArchon == null ? string.Empty : League.LegalArchon.GetName());
        // The swap depends on ActingArchon, not LegalArchon: with no acting archon the placeholder
        // is shown even if a legal archon exists and its card was filled.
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

        // Help appears only when the setting is on and the current archon is visible;
        // CurrentArchon is dereferenced unchecked, so it must be non-null.
        HelpText.ContainerObject.SetActive(GameManager.ShowHelpTooltips && League.CurrentArchon.IsVisible);
    }
}
