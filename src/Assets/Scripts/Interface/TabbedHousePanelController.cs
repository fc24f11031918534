/*
 * Builds and drives the house panel: a house summary block on top, a contextual-actions strip
 * pinned near the top-left corner, and a lower area holding a sub-panel tab controller whose
 * "Details" tab is the nested DetailsSubPanel, which shows military strength, heir and legal head.
 * Awake lays out every child once. InitializeTabbedHousePanelController then hands the game
 * manager to the children, and SetHouse binds a HouseView, registers the details tab and refreshes
 * through UpdateContents. DetailsSubPanel builds its own copies of the military, heir and
 * legal-head sections and fills them from the entity given to InitializeInternalPanel.
 * UpdateContents hides the outer class's copies of those sections. The two character cards the
 * outer class takes from the global object pool go back to the pool in OnDestroy.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns the pooled Heir and LegalHead cards from Awake until OnDestroy releases them, so any new
/// pooled child must be released there too.
/// </summary>
internal class TabbedHousePanelController : FixedEntityPanel
{
    /// <summary>
    /// Height 170 of the summary block. The panel's base height is this plus AreasAndRestSize.y,
    /// 170 + 360 = 530.
    /// </summary>
    private static readonly Vector2 HouseSummarySize = new Vector2(320f, 170f);
    /// <summary>
    /// Rect of the lower tabbed area. Its height also serves as the summary block's y offset in
    /// Awake, so the two blocks stack without overlapping.
    /// </summary>
    private static readonly Vector2 AreasAndRestSize = new Vector2(320f, 360f);

    /// <summary>
    /// Null until SetHouse is called; while it is null, UpdateContents deactivates the whole panel.
    /// </summary>
    public HouseView House { get; private set; }

    private HouseSummaryController SummaryController;

    // Contextual Actions
    private ContextualActionsControl ContextualActions;

    /// <summary>
    /// UpdateContents force-rebuilds the layout of this container's RectTransform after the tab
    /// contents refresh.
    /// </summary>
    private GameObject AreasInfo;

    /// <summary>
    /// Taken from the global object pool in Awake and returned in OnDestroy.
    /// </summary>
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
    private EntitySubPanelTabController EntitySubPanelTabController;
    /// <summary>
    /// Handed to the tab controller as the "Details" tab in every SetHouse call.
    /// </summary>
    private DetailsSubPanel DetailsPanel;

    /// <summary>
    /// Content of the Details tab. Awake builds its static sections, and InitializeInternalPanel
    /// fills them from a house each time it is called.
    /// </summary>
    private class DetailsSubPanel : ExtendedBehaviour, EntitySubPanelTabController.IInternalSubPanel
    {
        /// <summary>
        /// Reassigned on each InitializeInternalPanel call. It is null when the entity passed in is
        /// not a HouseView.
        /// </summary>
        private HouseView House;

        private GameManager GameManager;
        private TooltipController TooltipController;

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

        /// <summary>
        /// Builds layout only. Text, cards and tooltips stay uninitialised until
        /// InitializeInternalPanel supplies the game manager.
        /// </summary>
        private void Awake()
        {
            // Panel Setup
            UIFactory.SetSize(gameObject, new Vector2(320f, 316f));
            // Horizontal group with 2-pixel padding on every side and 4-pixel spacing. Its only
            // child is the additionalData column.
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 4f);

            // Section
            GameObject additionalData = UIFactory.CreateEmpty("Additional Data", gameObject);
            // Children stack in the order they are created below: military, heir, legal head, then
            // the two placeholder controls.
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(additionalData, null, TextAnchor.UpperLeft, true, true, true, true, 4f);
            additionalData.AddComponent<LayoutElement>();

            // Military
            MilitaryControl = UIFactory.CreateEmpty("Military Section", additionalData);
            MilitaryControl.AddComponent<LayoutElement>().preferredWidth = 200f;
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(MilitaryControl, null, TextAnchor.UpperLeft, true, true, true, true, 0f).spacing = 2f;
            TextRenderer Military = TextRenderer.CreateWithinContainer(MilitaryControl);
            // The title row is sized from the bold font's minimum pixel height, so it tracks the
            // font configuration instead of a fixed number.
            Military.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
            Military.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Military Strength"), TextLinkMode.Inactive);
            // Holds the military numbers. It is created with the text background colour and filled
            // in InitializeInternalPanel.
            MilitaryInfo = TextRenderer.CreateWithinContainer(MilitaryControl, UIFactory._TextBackgroundColor);
            MilitaryInfo.margin = new Vector4(2f, 2f, 2f, 2f);
            // Three lines of normal text plus 4 pixels for the 2-pixel top and bottom margins set
            // above. For example, a 16-pixel font gives 16 * 3 + 4 = 52.
            MilitaryInfo.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.Normal].MinimumPixelHeight * 3f + 4f, 0f, 0f);

            // Heir
            GameObject HeirControl = UIFactory.CreateEmpty("Heir Section", additionalData);
            HeirControl.AddComponent<LayoutElement>().preferredWidth = 200f;
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(HeirControl, null, TextAnchor.UpperLeft, true, true, true, true, 0f).spacing = 2f;
            HeirTitle = TextRenderer.CreateWithinContainer(HeirControl);
            HeirTitle.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
            HeirTitle.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Heir"), TextLinkMode.Inactive);
            // Horizontal row that puts the character card and the name text side by side.
            GameObject HeirObject = UIFactory.CreateEmpty("Heir", HeirControl);
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(HeirObject, null, TextAnchor.UpperLeft, true, true, true, true, 0f);
            // The card comes from the global object pool and is parented under HeirObject, next to
            // the name renderer created below.
            Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(HeirObject);
            Heir.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
            HeirName = TextRenderer.CreateWithinContainer(HeirObject, UIFactory._TextBackgroundColor);
            HeirName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);

            // Legal Head
            LegalHeadControl = UIFactory.CreateEmpty("Legal Head Section", additionalData);
            LegalHeadControl.AddComponent<LayoutElement>().preferredWidth = 200f;
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalHeadControl, null, TextAnchor.UpperLeft, true, true, true, true, 0f).spacing = 2f;
            TextRenderer LegalHeadTitle = TextRenderer.CreateWithinContainer(LegalHeadControl);
            LegalHeadTitle.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
            LegalHeadTitle.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Legal Head"), TextLinkMode.Inactive);
            GameObject LegalHeadObject = UIFactory.CreateEmpty("Legal Head", LegalHeadControl);
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(LegalHeadObject, null, TextAnchor.UpperLeft, true, true, true, true, 0f);
            LegalHead = MainManager.GlobalObjectPool.Get<CharacterCardController>(LegalHeadObject);
            LegalHead.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
            LegalHeadName = TextRenderer.CreateWithinContainer(LegalHeadObject, UIFactory._TextBackgroundColor);
            LegalHeadName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);

            // Placeholder that takes the legal head slot when the house has no acting head. It
            // reserves a fixed value of 90.
            LegalHeadReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", additionalData);
            LegalHeadReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 90f, 0f, 0f);
            MilitaryReplacementControl = UIFactory.CreateEmpty("Empty Military Section", additionalData);
            // Mirrors the military section's stack: bold title, 2-pixel spacing, 4 pixels of
            // background, then three normal lines plus 4. For example, bold 20 and normal 16 give
            // 20 + 2 + 4 + 48 + 4 = 78. Swapping it in for non-ruling houses keeps the heir and
            // legal head rows from shifting up.
            MilitaryReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 200f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight /* Title Height */ + 2f /* Title Spacing */ + 4f /* Text Background Size */ + TextRenderer.FontConfigMap[TextType.Normal].MinimumPixelHeight * 3f + 4f /* Data Height */, 0f, 0f);

            // Added here but initialised only in InitializeInternalPanel, where the game manager
            // is available.
            TooltipController = gameObject.AddComponent<TooltipController>();
        }

        /// <summary>
        /// Each call re-initialises the cards and renderers with the given game manager and
        /// rewrites every section from the house. The entity must be a HouseView: the as cast
        /// yields null otherwise, and House is dereferenced below without a check.
        /// </summary>
        public void InitializeInternalPanel(GameManager gameManager, ViewBase entity)
        {
            GameManager = gameManager;
            House = entity as HouseView;

            // The card renderers are re-initialised on every call, before SetCharacter below fills
            // them.
            Heir.InitializeCharacterCardController(gameManager, true, true, true, true);
            LegalHead.InitializeCharacterCardController(gameManager, true, true, true, true);

            HeirName.InitializeTextRenderer(gameManager, TextType.Tooltip, TextAlignmentOptions.Center);
            LegalHeadName.InitializeTextRenderer(gameManager, TextType.Tooltip, TextAlignmentOptions.Center);

            // Uses the GameManager field, which was assigned from the parameter at the top of this
            // method, so both hold the same value here.
            MilitaryInfo.InitializeTextRenderer(GameManager, TextType.Tooltip, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);

            TooltipController.InitializeTooltipController(GameManager);
            // Attaches the inheritance rules as a hover tooltip on the Heir title's container
            // object, not on the name or the card.
            TooltipController.SetTooltipText(HeirTitle.ContainerObject, LazyText.Get("This is the individual who will inherit this house when it's current head dies" + Environment.NewLine + Environment.NewLine + "Rules for determining the heir;" + Environment.NewLine + " - The order of inheritance starts from the firstborn child of the individual, and continues to the rest of their children in order of age" + Environment.NewLine + " - In the absence of any children, siblings of the individual inherit in order of age" + Environment.NewLine + " - The child of a deceased individual in the line of succession inherits before the remaining line by right of substitution for their dead parent" + Environment.NewLine + " - If there are no living descendants, the master of the deceased individual inherits" + Environment.NewLine + Environment.NewLine + "Note that important characters in ruling houses cannot inherit non-ruling houses, and the line of inheritance will skip them"), false);

            // Refresh Military
            if (House.IsRulingHouse)
            {
                // Only ruling houses show military numbers. Other houses get the placeholder of
                // the same height instead.
                MilitaryControl.SetActive(true);
                MilitaryReplacementControl.SetActive(false);

                // Each label is a SimpleTextElement that carries its own explanation text. The
                // values follow in the fixed text colour. For example, strength 120, max 200 and
                // increase 5 give "Base: <v>120</v> / <v>200</v>  (5 next turn)".
                MilitaryInfo.SetText(LazyText.Get(new SimpleTextElement("Base:", LazyText.Get("This is the base military strength of this ruling house, marshalled from the noble houses of the colony."
                                                                                               + Environment.NewLine + Environment.NewLine
                                                                                               + "As the colony's military forces grow, the cost of maintaining them starts to increase, naturally capping the size of the fleet relative to the colony's economy.  Increase the colony economy to increase the maximum fleet size.")))
                                          .AppendInColor(UIFactory._TextFixedColor, " <v>" + House.MilitaryStrength + "</v> / <v>" + House.MaxMilitaryStrength + "</v>  (" + House.MilitaryIncreaseNextTick + " next turn)")
                                          .Append(Environment.NewLine, new SimpleTextElement("Skill Bonus:", LazyText.Get("This is the increase in effective military strength derived from this house's military skill, and is always applied")), " <v>+" + (House.MilitarySkillBonus * 100f).ToString("n0") + "%</v>" + Environment.NewLine,
                                                  new SimpleTextElement("Leading Bonus:", LazyText.Get("This is the increase in a fleet's effective military strength when this house is leading it")), " <v>+" + (House.MilitaryLeadingBonus * 100f).ToString("n0") + "%</v>"));
            }
            else
            {
                MilitaryControl.SetActive(false);
                MilitaryReplacementControl.SetActive(true);
            }

            // The current head is passed with the heir so the card can relate the two characters.
            if (House.Heir != null)
            {
                // The cast sends the name to TMP_Text's SetText overload rather than
                // TextRenderer's own.
                Heir.SetCharacter(House.Heir, House.CurrentHead);
                ((TMP_Text)HeirName).SetText(House.Heir.GetName(false));
            }
            else
            {
                // Clears the card. The typed null picks the SetCharacter overload that takes a
                // CharacterView.
                Heir.SetCharacter(null, (CharacterView)null);
                HeirName.SetText(LazyText.Get("Unknown heir"));
            }

            // The card and name are written only when a legal head exists. With no legal head,
            // this block is skipped.
            if (House.LegalHead != null)
            {
                LegalHead.SetCharacter(House.LegalHead, House.CurrentHead);
                ((TMP_Text)LegalHeadName).SetText(House.LegalHead.GetName(false));
            }

            // Visibility depends on ActingHead, not LegalHead. Without an acting head, the 90-high
            // placeholder takes the slot and the legal head section is hidden.
            if (House.ActingHead == null)
            {
                LegalHeadReplacementControl.SetActive(true);
                LegalHeadControl.SetActive(false);
            }
            else
            {
                LegalHeadReplacementControl.SetActive(false);
                LegalHeadControl.SetActive(true);
            }
        }
    }

    /// <summary>
    /// base.Awake runs first. The children built below then share the panel root with whatever
    /// FixedEntityPanel sets up.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // 320 wide and 170 + 360 = 530 high. UpdateContents later recalculates the height.
        UIFactory.SetSize(gameObject, new Vector2(320f, HouseSummarySize.y + AreasAndRestSize.y));
        name = "House Panel (Uninitialized)";

        // Summary Controller
        SummaryController = UIFactory.CreateWithComponent<HouseSummaryController>(gameObject);
        // Summary rect at (0, 360, 320, 170), offset by the areas block height so the two fixed
        // blocks stack.
        UIFactory.SetPositionInFixedParent(SummaryController.gameObject, new Rect(0f, AreasAndRestSize.y, HouseSummarySize.x, HouseSummarySize.y));

        // Add Contextual Actions Control
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(gameObject);
        // ignoreLayout keeps any layout group on the root from moving the strip. It is placed from
        // the top-left with a 2-pixel offset instead.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2f, -2f, -1f, -1f);

        // Create Areas
        AreasInfo = UIFactory.CreateEmpty("Areas & The Rest", gameObject);
        // Areas block rect at (0, 0, 320, 360), the same size as AreasAndRestSize.
        UIFactory.SetPositionInFixedParent(AreasInfo, new Rect(0f, 0f, AreasAndRestSize.x, AreasAndRestSize.y));
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasInfo, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 4f);

        // Area Tab Control
        EntitySubPanelTabController = UIFactory.CreateWithComponent<EntitySubPanelTabController>(AreasInfo);
        // Gives the tab controller a 320 value inside the AreasInfo horizontal group.
        UIFactory.AddLayoutElement(EntitySubPanelTabController.gameObject, 0f, 0f, 320f, 0f, 0f, 1000f);

        // Additional Data
        GameObject additionalData = UIFactory.CreateEmpty("Additional Data", AreasInfo);
        // This column duplicates the DetailsSubPanel sections. UpdateContents deactivates all of
        // them on every refresh.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(additionalData, null, TextAnchor.UpperLeft, true, true, true, true, 4f);
        additionalData.AddComponent<LayoutElement>();

        // Military
        MilitaryControl = UIFactory.CreateEmpty("Military Section", additionalData);
        MilitaryControl.AddComponent<LayoutElement>().preferredWidth = 200f;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(MilitaryControl, null, TextAnchor.UpperLeft, true, true, true, true, 0f).spacing = 2f;
        TextRenderer Military = TextRenderer.CreateWithinContainer(MilitaryControl);
        Military.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
        Military.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Military Strength"), TextLinkMode.Inactive);
        MilitaryInfo = TextRenderer.CreateWithinContainer(MilitaryControl, UIFactory._TextBackgroundColor);
        MilitaryInfo.margin = new Vector4(2f, 2f, 2f, 2f);
        MilitaryInfo.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.Normal].MinimumPixelHeight * 3f + 4f, 0f, 0f);

        // Heir
        GameObject HeirControl = UIFactory.CreateEmpty("Heir Section", additionalData);
        HeirControl.AddComponent<LayoutElement>().preferredWidth = 200f;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(HeirControl, null, TextAnchor.UpperLeft, true, true, true, true, 0f).spacing = 2f;
        HeirTitle = TextRenderer.CreateWithinContainer(HeirControl);
        HeirTitle.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
        HeirTitle.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Heir"), TextLinkMode.Inactive);
        GameObject HeirObject = UIFactory.CreateEmpty("Heir", HeirControl);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(HeirObject, null, TextAnchor.UpperLeft, true, true, true, true, 0f);
        Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(HeirObject);
        Heir.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
        HeirName = TextRenderer.CreateWithinContainer(HeirObject, UIFactory._TextBackgroundColor);
        HeirName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);

        // Legal Head
        LegalHeadControl = UIFactory.CreateEmpty("Legal Head Section", additionalData);
        LegalHeadControl.AddComponent<LayoutElement>().preferredWidth = 200f;
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LegalHeadControl, null, TextAnchor.UpperLeft, true, true, true, true, 0f).spacing = 2f;
        TextRenderer LegalHeadTitle = TextRenderer.CreateWithinContainer(LegalHeadControl);
        LegalHeadTitle.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight, 0f, 100f);
        LegalHeadTitle.InitializeTextRenderer(null, TextType.Bold, TextAlignmentOptions.Left, LazyText.Get("Legal Head"), TextLinkMode.Inactive);
        GameObject LegalHeadObject = UIFactory.CreateEmpty("Legal Head", LegalHeadControl);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(LegalHeadObject, null, TextAnchor.UpperLeft, true, true, true, true, 0f);
        LegalHead = MainManager.GlobalObjectPool.Get<CharacterCardController>(LegalHeadObject);
        LegalHead.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
        LegalHeadName = TextRenderer.CreateWithinContainer(LegalHeadObject, UIFactory._TextBackgroundColor);
        LegalHeadName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);

        LegalHeadReplacementControl = UIFactory.CreateEmpty("Legal Head Replacement Text Control", additionalData);
        LegalHeadReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 90f, 0f, 0f);
        MilitaryReplacementControl = UIFactory.CreateEmpty("Empty Military Section", additionalData);
        // Same height formula as the DetailsSubPanel placeholder, so the two columns match.
        MilitaryReplacementControl.AddComponent<LayoutElement>().SetConcise(0f, 0f, 200f, TextRenderer.FontConfigMap[TextType.Bold].MinimumPixelHeight /* Title Height */ + 2f /* Title Spacing */ + 4f /* Text Background Size */ + TextRenderer.FontConfigMap[TextType.Normal].MinimumPixelHeight * 3f + 4f /* Data Height */, 0f, 0f);

        TooltipController = gameObject.AddComponent<TooltipController>();

        // Created last, directly under the panel root rather than inside AreasInfo. The tab
        // controller receives it in SetHouse.
        DetailsPanel = UIFactory.CreateWithComponent<DetailsSubPanel>("Details Sub Panel", gameObject);
    }

    /// <summary>
    /// Returns both pooled cards before base teardown, so the pool gets them back while this object
    /// still exists.
    /// </summary>
    public override void OnDestroy()
    {
        MainManager.GlobalObjectPool.Release(Heir);
        MainManager.GlobalObjectPool.Release(LegalHead);

        base.OnDestroy();
    }

    /// <summary>
    /// Must run after Awake, which creates every child used here, and before SetHouse. SetHouse
    /// passes the GameManager property to the contextual actions, and the lines below also read
    /// that property instead of the parameter.
    /// </summary>
    public void InitializeTabbedHousePanelController(GameManager gameManager)
    {
        InitializeFixedEntityPanel(gameManager);

        SummaryController.InitializeHouseSummaryController(GameManager, TextLinkMode.Active, true);

        // 316 is the 320-pixel width minus the 2 + 2 padding of the AreasInfo layout group. 360 is
        // AreasAndRestSize.y.
        EntitySubPanelTabController.InitializeEntitySubPanelTabController(gameManager, this, null, new Vector2(316f, 360f));

        Heir.InitializeCharacterCardController(gameManager, true, true, true, true);
        LegalHead.InitializeCharacterCardController(gameManager, true, true, true, true);

        HeirName.InitializeTextRenderer(gameManager, TextType.Tooltip, TextAlignmentOptions.Center);
        LegalHeadName.InitializeTextRenderer(gameManager, TextType.Tooltip, TextAlignmentOptions.Center);

        MilitaryInfo.InitializeTextRenderer(GameManager, TextType.Tooltip, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);

        TooltipController.InitializeTooltipController(GameManager);
        // Attaches the same inheritance-rules tooltip text that DetailsSubPanel attaches to its
        // own heir title.
        TooltipController.SetTooltipText(HeirTitle.ContainerObject, LazyText.Get("This is the individual who will inherit this house when it's current head dies" + Environment.NewLine + Environment.NewLine + "Rules for determining the heir;" + Environment.NewLine + " - The order of inheritance starts from the firstborn child of the individual, and continues to the rest of their children in order of age" + Environment.NewLine + " - In the absence of any children, siblings of the individual inherit in order of age" + Environment.NewLine + " - The child of a deceased individual in the line of succession inherits before the remaining line by right of substitution for their dead parent" + Environment.NewLine + " - If there are no living descendants, the master of the deceased individual inherits" + Environment.NewLine + Environment.NewLine + "Note that important characters in ruling houses cannot inherit non-ruling houses, and the line of inheritance will skip them"), false);

        // The GameObject name tracks the panel's state and becomes the house name in SetHouse.
        name = "House Panel (Initialized)";
    }

    /// <summary>
    /// The order matters: the summary and tab registration come first, then the contextual actions
    /// for this house, then UpdateContents, and finally the tab selection once the contents are
    /// current.
    /// </summary>
    public void SetHouse(HouseView house)
    {
        House = house;

        SummaryController.SetHouse(House);

        // Re-registers the "Details" tab with DetailsPanel for the new house on every call.
        EntitySubPanelTabController.SetEntityView(House, "Details", DetailsPanel);

        ContextualActions.InitializeContextualActionsControl(GameManager, House);

        UpdateContents();

        EntitySubPanelTabController.SetFirstTab();
        EntitySubPanelTabController.SetTab(2);

        // Names the GameObject after the bound house, using GetName(true).
        name = "House Panel (" + House.GetName(true) + ")";
    }

    /// <summary>
    /// Called on every refresh. A null House hides the panel and returns before any child is
    /// touched.
    /// </summary>
    public override void UpdateContents()
    {
        if (House == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        // Adds 40 pixels when the house has any States. For example, 170 + 40 + 360 = 570 with
        // states, and 530 without.
        UIFactory.SetSize(gameObject, new Vector2(320f, HouseSummarySize.y + (House.States.Any() ? 40f : 0f) + AreasAndRestSize.y));

        ContextualActions.Refresh();

        EntitySubPanelTabController.UpdateContents();

        // Rebuilds the areas layout immediately, so sizes are current within this call rather than
        // on the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(AreasInfo.GetComponent<RectTransform>());

        // Hides every outer-class military, heir and legal head element, including both
        // placeholders. After each refresh, these details appear only through DetailsSubPanel in
        // the tab area.
        MilitaryControl.SetActive(false);
        MilitaryReplacementControl.SetActive(false);

        Heir.gameObject.SetActive(false);
        HeirTitle.ContainerObject.SetActive(false);
        HeirName.ContainerObject.SetActive(false);

        LegalHead.gameObject.SetActive(false);
        LegalHeadName.ContainerObject.SetActive(false);
        LegalHeadReplacementControl.SetActive(false);
        LegalHeadControl.SetActive(false);
    }

    /// <summary>
    /// Switches the tab controller to the tab registered for the given sub-panel type.
    /// </summary>
    public void SetSubPanel(Type subPanelType)
    {
        EntitySubPanelTabController.SetTab(subPanelType);
    }
}
