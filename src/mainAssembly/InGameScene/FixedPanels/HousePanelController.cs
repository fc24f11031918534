/*
 * Builds and refreshes a fixed-width panel that shows one house. A summary strip sits on top.
 * Below it is a row holding a sub-panel button list and a column of military, heir and legal-head
 * sections. Awake builds the whole object tree once, and InitializeHousePanelController must run
 * next to hand the children the game manager and set the heir tooltip. SetHouse stores the house,
 * passes it to the summary, sub-panel list and contextual actions, then calls UpdateContents.
 * UpdateContents hides the panel while no house is set and swaps sections with same-sized
 * placeholders. The two character cards come from the global object pool and go back to it in
 * OnDestroy.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class HousePanelController : FixedEntityPanel
{
    /// <summary>
    /// Heights of the two stacked regions: Awake sizes the panel to 170 + 256 = 426, and
    /// UpdateContents adds 40 when the house has any states.
    /// </summary>
    private static readonly Vector2 HouseSummarySize = new Vector2(320f, 170f);
    private static readonly Vector2 AreasAndRestSize = new Vector2(320f, 256f);

    private HouseSummaryController SummaryController;

    private ContextualActionsControl ContextualActions;

    private EntitySubPanelListController SubPanelButtonListView;

    private GameObject AreasInfo;

    private CharacterCardController Heir;

    private TextRenderer HeirTitle;

    private TextRenderer HeirName;

    private CharacterCardController LegalHead;

    private TextRenderer LegalHeadName;

    private GameObject LegalHeadControl;

    private GameObject LegalHeadReplacementControl;

    private GameObject MilitaryControl;

    private GameObject MilitaryReplacementControl;

    private TextRenderer MilitaryInfo;

    private TooltipController TooltipController;

    /// <summary>
    /// Stays null until SetHouse; UpdateContents reads null as "hide the panel".
    /// </summary>
    public HouseView House { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // Starting size leaves out the 40-pixel state allowance, because no house is known yet.
        UIFactory.SetSize(base.gameObject, new Vector2(320f, HouseSummarySize.y + AreasAndRestSize.y));
        base.name = "House Panel (Uninitialized)";
        SummaryController = UIFactory.CreateWithComponent<HouseSummaryController>(base.gameObject);
        // The summary rect starts at y = 256, the lower region's height, so the summary and the
        // areas region do not overlap.
        UIFactory.SetPositionInFixedParent(SummaryController.gameObject, new Rect(0f, AreasAndRestSize.y, HouseSummarySize.x, HouseSummarySize.y));
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(base.gameObject);
        // Ignoring layout keeps the actions control out of any parent layout group, so it stays at
        // its fixed offset from the top left.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2f, -2f);
        AreasInfo = UIFactory.CreateEmpty("Areas & The Rest", base.gameObject);
        UIFactory.SetPositionInFixedParent(AreasInfo, new Rect(0f, 0f, AreasAndRestSize.x, AreasAndRestSize.y));
        // Lays the button list and the data column side by side with 2 pixels of padding and 4
        // pixels between them.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasInfo, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 4f);
        SubPanelButtonListView = UIFactory.CreateWithComponent<EntitySubPanelListController>(AreasInfo);
        UIFactory.AddLayoutElement(SubPanelButtonListView.gameObject, 0f, 0f, 115f, 0f, 0f, 1000f);
        GameObject gameObject = UIFactory.CreateEmpty("Additional Data", AreasInfo);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, childControlHeight: true).spacing = 4f;
        gameObject.AddComponent<LayoutElement>();
        MilitaryControl = UIFactory.CreateEmpty("Military Section", gameObject);
        MilitaryControl.AddComponent<LayoutElement>().preferredWidth = 200f;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(MilitaryControl, null, TextAnchor.UpperLeft, childControlHeight: true).spacing = 2f;
        TextRenderer textRenderer = TextRenderer.CreateWithinContainer(MilitaryControl);
        textRenderer.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
        textRenderer.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Military Strength"), TextLinkMode.Inactive);
        MilitaryInfo = TextRenderer.CreateWithinContainer(MilitaryControl, UIFactory._TextBackgroundColor);
        MilitaryInfo.margin = new Vector4(2f, 2f, 2f, 2f);
        // Room for three lines of default text plus 4 pixels for the 2-pixel top and bottom
        // margins set just above.
        MilitaryInfo.ContainerLayoutElement.SetConcise(0f, 0f, 0f, (float)TextRenderer.FontConfigMap[TextType.Default].MinimumPixelHeight * 3f + 4f);
        GameObject gameObject2 = UIFactory.CreateEmpty("Heir Section", gameObject);
        gameObject2.AddComponent<LayoutElement>().preferredWidth = 200f;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject2, null, TextAnchor.UpperLeft, childControlHeight: true).spacing = 2f;
        HeirTitle = TextRenderer.CreateWithinContainer(gameObject2);
        HeirTitle.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
        HeirTitle.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Heir"), TextLinkMode.Inactive);
        GameObject gameObject3 = UIFactory.CreateEmpty("Heir", gameObject2);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject3, null, TextAnchor.UpperLeft, childControlHeight: true);
        // Pooled cards must be released explicitly; OnDestroy returns both to the pool.
        Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject3);
        Heir.LayoutElement.SetConcise(0f, 0f, 77f);
        HeirName = TextRenderer.CreateWithinContainer(gameObject3, UIFactory._TextBackgroundColor);
        HeirName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
        LegalHeadControl = UIFactory.CreateEmpty("Legal Head Section", gameObject);
        LegalHeadControl.AddComponent<LayoutElement>().preferredWidth = 200f;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalHeadControl, null, TextAnchor.UpperLeft, childControlHeight: true).spacing = 2f;
        TextRenderer textRenderer2 = TextRenderer.CreateWithinContainer(LegalHeadControl);
        textRenderer2.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
        textRenderer2.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Legal Head"), TextLinkMode.Inactive);
        GameObject gameObject4 = UIFactory.CreateEmpty("Legal Head", LegalHeadControl);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject4, null, TextAnchor.UpperLeft, childControlHeight: true);
        LegalHead = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject4);
        LegalHead.LayoutElement.SetConcise(0f, 0f, 77f);
        LegalHeadName = TextRenderer.CreateWithinContainer(gameObject4, UIFactory._TextBackgroundColor);
        LegalHeadName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
        LegalHeadReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", gameObject);
        // Stands in for the legal head section when it is hidden, holding 90 pixels of height so
        // the column below it does not jump.
        LegalHeadReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 90f);
        MilitaryReplacementControl = UIFactory.CreateEmpty("Empty Military Section", gameObject);
        // The height adds up the military section: bold title, 2 spacing, 4, three default lines,
        // and 4 for the info margins. For example, with bold 20 and default 16 this gives 20 + 2 +
        // 4 + 48 + 4 = 78.
        MilitaryReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 200f, (float)TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight + 2f + 4f + (float)TextRenderer.FontConfigMap[TextType.Default].MinimumPixelHeight * 3f + 4f);
        TooltipController = base.gameObject.AddComponent<TooltipController>();
    }

    public override void OnDestroy()
    {
        // Returns both pooled cards before base teardown so they can be reused.
        MainManager.GlobalObjectPool.Release(Heir);
        MainManager.GlobalObjectPool.Release(LegalHead);
        base.OnDestroy();
    }

    public void InitializeHousePanelController(GameManager gameManager)
    {
        // Runs first; several calls below read the inherited GameManager property instead of the
        // parameter.
        InitializeFixedEntityPanel(gameManager);
        SummaryController.InitializeHouseSummaryController(GameManager, TextLinkMode.Active);
        SubPanelButtonListView.InitializeEntitySubPanelListController(gameManager, this);
        Heir.InitializeCharacterCardController(gameManager);
        LegalHead.InitializeCharacterCardController(gameManager);
        HeirName.InitializeTextRenderer(gameManager, TextType.Small, TextAlignmentOptions.Center);
        LegalHeadName.InitializeTextRenderer(gameManager, TextType.Small, TextAlignmentOptions.Center);
        MilitaryInfo.InitializeTextRenderer(GameManager, TextType.Small, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);
        TooltipController.InitializeTooltipController(GameManager);
        // The inheritance rules appear as a tooltip on the heir title's container, not as visible
        // text.
        TooltipController.SetTooltipText(HeirTitle.ContainerObject, LazyText.Get("This is the individual who will inherit this house when it's current head dies" + Environment.NewLine + Environment.NewLine
            + "Rules for determining the heir;" + Environment.NewLine
            + " - The order of inheritance starts from the firstborn child of the individual, and continues to the rest of their children in order of age" + Environment.NewLine
            + " - In the absence of any children, siblings of the individual inherit in order of age" + Environment.NewLine
            + " - The child of a deceased individual in the line of succession inherits before the remaining line by right of substitution for their dead parent" + Environment.NewLine
            + " - If there are no living descendants, the master of the deceased individual inherits" + Environment.NewLine + Environment.NewLine
            + "Note that important characters in ruling houses cannot inherit non-ruling houses, and the line of inheritance will skip them"), false);
        // The object name records its lifecycle stage: uninitialized, initialized, then the house
        // name.
        base.name = "House Panel (Initialized)";
    }

    public void SetHouse(HouseView house)
    {
        House = house;
        SummaryController.SetHouse(house);
        // Reads the House property assigned two lines above, which is the same object as the
        // argument.
        SubPanelButtonListView.SetEntityView(House);
        ContextualActions.InitializeContextualActionsControl(GameManager, House);
        // Fills every section before the name is set; the name then uses the house's full name
        // form.
        UpdateContents();
        base.name = "House Panel (" + House.GetName(true) + ")";
    }

    public override void UpdateContents()
    {
        if (House == null)
        {
            base.gameObject.SetActive(value: false);
            return;
        }

        base.gameObject.SetActive(value: true);
        // Grows the panel 40 pixels when the house has at least one state. For example, 170 + 40 +
        // 256 = 466, or 426 without states.
        UIFactory.SetSize(base.gameObject, new Vector2(320f, HouseSummarySize.y + (House.States.Any() ? 40 : 0) + AreasAndRestSize.y));
        ContextualActions.Refresh();
        SubPanelButtonListView.UpdateContents();
        // Forces the row to lay out now, after the button list changed, instead of waiting for the
        // next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(AreasInfo.GetComponent<RectTransform>());
        // Only ruling houses show military figures; other houses get the placeholder so the heir
        // and legal head sections stay in place.
        if (House.IsRulingHouse)
        {
            MilitaryControl.SetActive(value: true);
            MilitaryReplacementControl.SetActive(value: false);
            // Builds three lines with tooltipped labels: current/max strength with next turn's
            // increase, then the skill and leading bonuses. Each bonus is a fraction times 100
            // with no decimals, so 0.25 shows as "+25%".
            MilitaryInfo.SetText(LazyText.Get(new SimpleTextElement("Base:", LazyText.Get("This is the base military strength of this ruling house, marshalled from the noble houses of the colony." + Environment.NewLine + Environment.NewLine + "As the colony's military forces grow, the cost of maintaining them starts to increase, naturally capping the size of the fleet relative to the colony's economy.  Increase the colony economy to increase the maximum fleet size."))).AppendInColor(UIFactory._TextFixedColor,
                " <v>" + House.MilitaryStrength + "</v> / <v>" + House.MaxMilitaryStrength + "</v>  (" + House.MilitaryIncreaseNextTick + " next turn)")
                .Append(Environment.NewLine, new SimpleTextElement("Skill Bonus:", LazyText.Get("This is the increase in effective military strength derived from this house's military skill, and is always applied")), " <v>+" + (House.MilitarySkillBonus * 100f).ToString("n0") + "%</v>" + Environment.NewLine,
                    new SimpleTextElement("Leading Bonus:", LazyText.Get("This is the increase in a fleet's effective military strength when this house is leading it")), " <v>+" + (House.MilitaryLeadingBonus * 100f).ToString("n0") + "%</v>"));
        }
        else
        {
            MilitaryControl.SetActive(value: false);
            MilitaryReplacementControl.SetActive(value: true);
        }

        if (House.Heir != null)
        {
            // The current head is passed with the heir, so the card is set relative to the house's
            // current head.
            Heir.SetCharacter(House.Heir, House.CurrentHead);
            ((TMP_Text)HeirName).SetText(House.Heir.GetName(false));
        }
        else
        {
            // Clears the card when there is no heir; the name field shows a fixed placeholder
            // instead.
            Heir.SetCharacter(null, (CharacterView)null);
            HeirName.SetText(LazyText.Get("Unknown heir"));
        }

        // The card and name change only when a legal head exists; whether the section is visible
        // is decided below by ActingHead, not LegalHead.
        if (House.LegalHead != null)
        {
            LegalHead.SetCharacter(House.LegalHead, House.CurrentHead);
            ((TMP_Text)LegalHeadName).SetText(House.LegalHead.GetName(false));
        }

        // With no acting head, the legal head section is swapped for its 90-pixel placeholder.
        if (House.ActingHead == null)
        {
            LegalHeadReplacementControl.SetActive(value: true);
            LegalHeadControl.SetActive(value: false);
        }
        else
        {
            LegalHeadReplacementControl.SetActive(value: false);
            LegalHeadControl.SetActive(value: true);
        }
    }
}
