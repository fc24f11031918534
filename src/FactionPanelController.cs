/*
 * Shows one faction in a fixed 320-wide frame with two bands. One band is a faction summary; the
 * other is a row with the sub-panel button list next to the heir and legal head sections. Awake
 * builds the whole layout tree and takes two character cards from the global object pool, which
 * OnDestroy returns. InitializeFactionPanelController initializes the children with the game
 * manager. SetFaction binds a faction and calls UpdateContents, which resizes the panel and
 * refreshes the heir, legal head and action controls. The two bands are placed by fixed rects,
 * while everything inside the areas band is sized by layout groups.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class FactionPanelController : FixedEntityPanel
{
    /// <summary>
    /// The two bands stack to the 320 by 358 size set in Awake. UpdateContents grows the summary
    /// band by 40 when the faction has states to show.
    /// </summary>
    private static readonly Vector2 FactionSummarySize = new Vector2(320f, 170f);
    private static readonly Vector2 AreasAndRestSize = new Vector2(320f, 188f);

    private FactionSummaryController SummaryController;
    private ContextualActionsControl ContextualActions;
    private EntitySubPanelListController SubPanelButtonListView;
    private CharacterCardController Heir;
    private TextRenderer HeirName;
    private CharacterCardController LegalLeader;
    private TextRenderer LegalLeaderName;

    private GameObject AreasInfo;

    private GameObject LegalLeaderControl, LegalLeaderReplacementControl;

    /// <summary>
    /// Assigned only through SetFaction; while it is null, UpdateContents hides the panel.
    /// </summary>
    public FactionView Faction { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // 170 + 188, the two band heights, used before any faction is set.
        UIFactory.SetSize(this.gameObject, new Vector2(320f, 170f + 188f));
        this.name = "Faction Panel (Uninitialized)";

        // Summary
        SummaryController = UIFactory.CreateWithComponent<FactionSummaryController>(this.gameObject);

        // The summary takes the 170-high band starting at y = 188, directly after the areas band
        // at y = 0, so the two bands tile the 358 height.
        UIFactory.SetPositionInFixedParent(this.SummaryController.gameObject, new Rect(
            0f, AreasAndRestSize.y, FactionSummarySize.x, FactionSummarySize.y));

        // Contextual Actions
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(this.gameObject);
        // Excluded from layout so it keeps its manual position in the panel corner regardless of
        // the layout groups.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(
            ContextualActions.gameObject, 2f, -2f, -1f, -1f);

        this.AreasInfo = UIFactory.CreateEmpty("Areas & The Rest", this.gameObject);

        UIFactory.SetPositionInFixedParent(AreasInfo, new Rect(
            0f, 0f, AreasAndRestSize.x, AreasAndRestSize.y));

        // Padding of 2 on each side and 4 between the button list and the heir and legal head
        // column.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasInfo,
            new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft,
            true, true, true, true, 4f);

        this.SubPanelButtonListView = UIFactory.CreateWithComponent<EntitySubPanelListController>(this.AreasInfo);
        UIFactory.AddLayoutElement(this.SubPanelButtonListView.gameObject, 0f, 0f, 115f, 0f, 0f, 1000f);

        // Vertical column holding the heir section, the legal head section and its replacement.
        // UpdateContents shows either the legal head section or the replacement, never both.
        GameObject headLabels = UIFactory.CreateEmpty("Heir & Legal Head", this.AreasInfo);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(headLabels,
            null, TextAnchor.UpperLeft, true, true, true, true, 4f);

        headLabels.AddComponent<LayoutElement>();

        GameObject heirContainer = UIFactory.CreateEmpty("Heir Section", headLabels);

        heirContainer.AddComponent<LayoutElement>().preferredWidth = 200f;

        // The spacing set on the returned group overrides the 0 passed in, giving 2 between the
        // label and the card row.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(heirContainer,
            null, TextAnchor.UpperLeft, true, true, true, true, 0f)
            .spacing = 2f;

        TextRenderer heirLabel = TextRenderer.CreateWithinContainer(heirContainer);
        // Two of the label's layout values follow the MenuListLabel font's minimum pixel height,
        // so the label's size tracks that font setting.
        heirLabel.ContainerLayoutElement.SetConcise(
            0f,
            TextRenderer.FontConfigMap[TextType.MenuListLabel].MinimumPixelHeight,
            0f,
            TextRenderer.FontConfigMap[TextType.MenuListLabel].MinimumPixelHeight,
            0f,
            100f);

        heirLabel.InitializeTextRenderer(null,
            TextType.MenuListLabel, TextAlignmentOptions.Left,
            LazyText.Get("Heir"), TextLinkMode.Inactive);

        GameObject heirRow = UIFactory.CreateEmpty("Heir", heirContainer);

        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heirRow,
            null, TextAnchor.UpperLeft, true, true, true, true, 0f);

        // Taken from the global object pool rather than created, so it must be released in
        // OnDestroy; the same holds for the legal head card.
        this.Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(heirRow);
        this.Heir.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);

        this.HeirName = TextRenderer.CreateWithinContainer(heirRow,
            UIFactory._TextBackgroundColor);

        this.HeirName.ContainerLayoutElement.SetConcise(
            0f, 0f, 70f, 0f, 0f, 100f);

        // Legal Head
        LegalLeaderControl = UIFactory.CreateEmpty("Legal Head Section", headLabels);

        // Mirrors the heir section: 200 preferred width, a label, then a card and name row with 2
        // spacing.
        LegalLeaderControl.AddComponent<LayoutElement>().preferredWidth = 200f;

        VerticalLayoutGroup legalHeadLayout = UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalLeaderControl,
            null, TextAnchor.UpperLeft, true, true, true, true, 0f);
        legalHeadLayout.spacing = 2f;

        TextRenderer legalHeadLabel = TextRenderer.CreateWithinContainer(LegalLeaderControl);
        legalHeadLabel.ContainerLayoutElement.SetConcise(
            0f,
            TextRenderer.FontConfigMap[TextType.MenuListLabel].MinimumPixelHeight,
            0f,
            TextRenderer.FontConfigMap[TextType.MenuListLabel].MinimumPixelHeight,
            0f,
            100f);

        legalHeadLabel.InitializeTextRenderer(null,
            TextType.MenuListLabel, TextAlignmentOptions.Left,
            LazyText.Get("Legal Head"), TextLinkMode.Inactive);

        GameObject legalHeadRow = UIFactory.CreateEmpty("Legal Head", LegalLeaderControl);

        HorizontalLayoutGroup legalHeadRowLayoutGroup = UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(legalHeadRow,
            null, TextAnchor.UpperLeft, true, true, true, true, 0f);

        this.LegalLeader = MainManager.GlobalObjectPool.Get<CharacterCardController>(legalHeadRow);
        this.LegalLeader.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);

        this.LegalLeaderName = TextRenderer.CreateWithinContainer(legalHeadRow,
            UIFactory._TextBackgroundColor);
        this.LegalLeaderName.ContainerLayoutElement.SetConcise(
            0f, 0f, 70f, 0f, 0f, 100f);

        // Legal Head Replacement
        LegalLeaderReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", headLabels);

        // Empty placeholder that reserves 90 units of height in the column while the legal head
        // section is hidden.
        LayoutElement replacementLayout = LegalLeaderReplacementControl.AddComponent<LayoutElement>();
        replacementLayout.SetConcise(preferredHeight: 90f);
    }

    /// <summary>
    /// Returns both pooled character cards before the base cleanup runs.
    /// </summary>
    public override void OnDestroy()
    {
        MainManager.GlobalObjectPool.Release(Heir);
        MainManager.GlobalObjectPool.Release(LegalLeader);

        base.OnDestroy();
    }

    /// <summary>
    /// Must run after Awake and before SetFaction. The heir and legal head name renderers start
    /// without text and are filled by UpdateContents.
    /// </summary>
    public void InitializeFactionPanelController(GameManager gameManager)
    {
        this.InitializeFixedEntityPanel(gameManager);

        this.SummaryController.InitializeFactionSummaryController(this.GameManager, TextLinkMode.Active);

        this.SubPanelButtonListView.InitializeEntitySubPanelListController(gameManager, this, null);

        this.Heir.InitializeCharacterCardController(gameManager, true, true, true, true);
        this.HeirName.InitializeTextRenderer(gameManager,
            TextType.GenericBody, TextAlignmentOptions.Center, null, TextLinkMode.Inactive);

        this.LegalLeader.InitializeCharacterCardController(gameManager, true, true, true, true);
        this.LegalLeaderName.InitializeTextRenderer(gameManager,
            TextType.GenericBody, TextAlignmentOptions.Center, null, TextLinkMode.Inactive);

        this.name = "Faction Panel (Initialized)";
    }

    public void SetFaction(FactionView faction)
    {
        this.Faction = faction;

        SummaryController.SetFaction(faction);

        SubPanelButtonListView.SetEntityView(faction);

        // The action control is re-initialized with the new faction on every call rather than only
        // refreshed.
        ContextualActions.InitializeContextualActionsControl(
            this.GameManager, this.Faction);

        // Runs the full refresh at once, so the panel reflects the new faction without waiting for
        // a date change.
        this.UpdateContents();

        this.name = "Faction Panel (" + faction.GetName(true) + ")";
    }

    /// <summary>
    /// Call only when the current game date has changed, or when the faction is changed.
    /// </summary>
    public override void UpdateContents()
    {
        // A null faction hides the whole panel and nothing else is updated.
        if (this.Faction == null)
        {
            this.gameObject.SetActive(false);

            return;
        }
        else
        {
            this.gameObject.SetActive(true);
        }

        Vector2 summarySize = FactionSummarySize;
        // Adds 40 units for the summary's state bar row only for a living faction with at least
        // one state. The panel is then 170 + 40 + 188 = 398 high, otherwise 358.
        summarySize.y += (this.Faction.IsDead == false && this.Faction.States.Any() ? 40f : 0f);

        Vector2 panelSize = new Vector2(320f, summarySize.y + AreasAndRestSize.y);
        UIFactory.SetSize(this.gameObject, panelSize);

        this.ContextualActions.Refresh();

        SubPanelButtonListView.UpdateContents();
        // Rebuilds the areas layout immediately, so the updated sub-panel list sizes apply in this
        // frame rather than at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(AreasInfo.GetComponent<RectTransform>());

        this.Heir.SetCharacter(this.Faction.Heir, this.Faction.CurrentLeader, null);
        // With no heir the name is cleared, so the previous faction's text does not remain.
        if (this.Faction.Heir == null)
        {
            this.HeirName.SetText(string.Empty);
        }
        else
        {
            this.HeirName.SetText(this.Faction.Heir.GetName());
        }

        // Same pattern as the heir: the card always receives the value, possibly null, and the
        // name is cleared when there is none.
        this.LegalLeader.SetCharacter(this.Faction.LegalLeader, this.Faction.CurrentLeader, null);
        if (this.Faction.LegalLeader != null)
        {
            this.LegalLeaderName.SetText(this.Faction.LegalLeader.GetName());
        }
        else
        {
            this.LegalLeaderName.SetText(string.Empty);
        }

        // Decided by the acting leader, not the legal leader. Without an acting leader, the legal
        // head section is hidden and the 90-high placeholder takes its place.
        if (this.Faction.ActingLeader == null)
        {
            this.LegalLeaderReplacementControl.SetActive(true);

            this.LegalLeaderControl.SetActive(false);
        }
        else
        {
            this.LegalLeaderReplacementControl.SetActive(false);

            this.LegalLeaderControl.SetActive(true);
        }
    }
}
