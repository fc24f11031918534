/*
 * Builds and runs a Unity UI panel that shows one game update. The panel has a top bar with a
 * category icon, a title and a minimise toggle. Below it, the left column holds related character
 * cards, the centre column holds the scene image, a scrollable description, public-opinion rows
 * and an OK row, and an optional right column holds choices. Awake builds the whole hierarchy
 * once, then InitializeRevisedUpdatePanelController binds a GameManager, the update and an
 * optional DecisionView, sizes every section and fills it. With no decision the panel is narrower,
 * shows OK and accepts Space or Enter; with one, OK is hidden and picking a choice raises
 * ChoiceSelected. Cards and opinion rows come from the global object pool and go back to it in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using log4net;

using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Graphs.Story;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.State.History;

/// <summary>
/// The fields fall into four groups: fixed layout constants, sizes recalculated on each
/// initialization, references to GameObjects built in Awake, and pooled control lists that only
/// ever grow.
/// </summary>
internal class RevisedUpdatePanelController : ExtendedBehaviour, IUpdatePanelController
{
    //Variables declaration
    private readonly static ILog Log = LogManager.GetLogger(typeof(RevisedUpdatePanelController));

    private const int InsetOffset = 2;  //The space between the inset and the window frame

    private const float TopBarHeight = 40f;
    private const float RelatedCardPanelSpacing = 2f;
    private const float OtherButtonInsideHeight = 0f;
    /// <summary>
    /// Width-to-height ratio for related character cards: a card 121.5 high is 121.5 × 1.375 ≈
    /// 167.06 wide.
    /// </summary>
    private const float CardAspectRatio = 1.375f;
    /// <summary>
    /// Width of the choice column; it is also removed from the panel width when there is no
    /// decision, so the centre column comes out the same width either way.
    /// </summary>
    private const float ChoicesSectionWidth = 200f;
    /// <summary>
    /// Cap on the height of one card; with four card slots it sets the bulk of MaxHeight.
    /// </summary>
    private const float MaxCardHeight = 128f;
    private const float MaxAspectRatio = 1.8f;  //Assuming the ChoicesSection is not shown
    private const float contentsSpacing = 2f;
    private const float LeftPanelSpacing = 0f;
    private const float CentrePanelSpacing = RelatedCardPanelSpacing;
    private const float RightPanelSpacing = contentsSpacing;
    private const float ManualChoiceCardSpacing = 4f;

    private const int MaxRelatedCharacters = 4;     // Limitation from intermediate cache
    /// <summary>
    /// Passed as the requested size of the pooled scratch lists used to group outcomes and status
    /// events per character.
    /// </summary>
    private const int MaxExpectedOutcomes = 64;
    private const int MaxExpectedStatusEvents = 64;
    /// <summary>
    /// Number of opinion rows created up front on first initialization; more are added on demand
    /// when an update has more characters.
    /// </summary>
    private const int InitialOutcomeControlCount = 4;
    private const int InitialStatusEventControlCount = 4;

    private RectOffset ContentsPadding;
    private RectOffset RelatedCardPanelPadding;
    private RectOffset OtherButtonPadding;
    private RectOffset CentrePanelPadding;
    private RectOffset RightPanelPadding;
    /// <summary>
    /// Upper bound on panel height, computed in Awake from four cards at full height plus gaps,
    /// padding, top bar and manual-choice spacing: 512 + 6 + 40 + 4 + 4 = 566.
    /// </summary>
    private float MaxHeight;
    /// <summary>
    /// Full panel size from CalculateDimensions, restored when the panel is maximised again.
    /// </summary>
    private Vector2 Size;

    /// <summary>
    /// Size while minimised: the full width, but only the top bar plus the frame insets in height.
    /// </summary>
    private Vector2 SizeMinimised;
    private Vector2 ContentsSize;
    private Vector2 RelatedCardPanelSize;
    private Vector2 ChoicePanelSize;
    private Vector2 ImageSize;

    private GameManager GameManager;
    private DecisionView Decision;
    private TooltipController TooltipController;

    // Main Structure
    private GameObject Inset;
    private GameObject TopBarSection;
    private GameObject Contents;
    //TopBar
    private Image CategoryImage;
    private TextRenderer TitleText;
    private Image MinMaxButtonImage;
    //Contents
    private GameObject LeftPanel;
    private GameObject CentrePanel;
    private GameObject RightPanel;

    //LeftPanel
    private GameObject RelatedCharsPanel;
    /// <summary>
    /// Fixed set of four card slots filled once in BuildRelatedCharactersPanel; slots not needed
    /// are hidden, not removed.
    /// </summary>
    private List<CharacterCardController> CardList = new List<CharacterCardController>(MaxRelatedCharacters);

    //CentrePanel
    private Image UpdateImage;
    private GameObject DescPubOpinion;
    private ScrollViewController UpdateDescription;    
    private TextRenderer DescriptionText;
    private GameObject UpdatePublicOpinion;
    private GameObject UpdatePublicOpinionContainer; 
    private ScrollViewController UpdatePublicOpinionScrollView;
    private GameObject OKButtonContainer;
    private ButtonController OKButton;
    /// <summary>
    /// Row controls reused across initializations; rows beyond what the current update needs are
    /// deactivated, not released, until OnDestroy.
    /// </summary>
    private List<MoralActOutcomeControl> MoralActOutcomeControlList = new List<MoralActOutcomeControl>();
    private List<StatusEventControl> StatusEventControlList = new List<StatusEventControl>();
    
    //RightPanel
    private UpdateChoiceListController ChoiceList;

    //Context Tree
    private GameObject ContextContainer;
    private Image ContextImage;
    private UpdateContextPanelController UpdateContextPanel;

    /// <summary>
    /// The update on show; comparing it with the manager's current update decides whether cards get
    /// a time and whether the minimise button appears.
    /// </summary>
    public VisibleUpdate VisibleUpdate { get; private set; }

    //Events
    public event Action OKButtonClicked;
    /// <summary>
    /// Raised after Choice_Selected has stored the picked choice on the DecisionView;
    /// OKButtonClicked above fires from the OK button and from the keyboard shortcut.
    /// </summary>
    public event Action ChoiceSelected;


    #region Unity
    //Unity Methods
    private void Awake()
    {
        // Awake only builds structure and layout values; no game data is bound until
        // InitializeRevisedUpdatePanelController runs.
        name = "Update Panel";

        // Added here so BuildPublicOpinion can register the help-icon tooltip during Awake; it
        // only gets its GameManager later, in initialization.
        TooltipController = gameObject.AddComponent<TooltipController>();

        //Initialise the Layout numbers
        ContentsPadding = new RectOffset(InsetOffset, InsetOffset, InsetOffset, InsetOffset);
        RelatedCardPanelPadding = new RectOffset(0, 0, 0, 0);
        OtherButtonPadding = new RectOffset(0, 0, 0, 0);
        CentrePanelPadding = new RectOffset(0, 0, 0, 0);
        RightPanelPadding = new RectOffset(0, 0, 0, 0);
        // Any change to the padding fields above feeds straight into this sum, and so into the
        // height cap used by CalculateDimensions.
        MaxHeight = (MaxCardHeight * MaxRelatedCharacters) + (RelatedCardPanelSpacing * (MaxRelatedCharacters - 1)) + ((float)RelatedCardPanelPadding.top) + ((float)RelatedCardPanelPadding.bottom) + ((float)OtherButtonPadding.top) + ((float)OtherButtonPadding.bottom) + TopBarHeight + ManualChoiceCardSpacing + ((float)ContentsPadding.top) + ((float)ContentsPadding.bottom);

        //Build the base structure
        BuildWindowBase();

        //Next layout the sections as RectangularContainers which we will fill in with the required content
        BuildTopBarSection();
        // Build order matters. Each builder parents to an object made earlier: the minimise button
        // to the top bar, the description and opinion views to their shared holder, and the
        // context icon to the OK row. Layout groups also stack children in creation order.
        BuildMinimizeButton();
        BuildContentsBase();
        BuildRelatedCharactersPanel();
        // These three calls fix the centre column's order from top to bottom: image, then
        // description with public opinion, then the OK row.
        BuildImageHolder();
        BuildDescPubOpinionHolder();
        BuildDescription();
        BuildPublicOpinion();
        BuildOKButton();
        BuildContextIcon();

        //Build the other sub-Controllers
        ChoiceList = UIFactory.CreateWithComponent<UpdateChoiceListController>(RightPanel);
    }

    /// <summary>
    /// Binds data and sizes the panel, and can run again on a reused panel because the control
    /// loops start from the existing counts and every section is reset. Sizes must be calculated
    /// before ResizeElements and before the choice list gets its per-choice size.
    /// </summary>
    public void InitializeRevisedUpdatePanelController(GameManager gameManager, VisibleUpdate update, DecisionView decision)
    {
        //Initialize the references
        GameManager = gameManager;
        VisibleUpdate = update;
        Decision = decision;

        //Initialise the Moral Act Outcome Controls
        for (int i = MoralActOutcomeControlList.Count; i < InitialOutcomeControlCount; i++)
            AddMoralActOutcomeControl();

        //Initialise the Status Event Controls
        for (int i = StatusEventControlList.Count; i < InitialStatusEventControlCount; i++)
            AddStatusEventControl();

        // Initialized here rather than in Awake because GameManager is only known now.
        TooltipController.InitializeTooltipController(GameManager);

        //Calculate Dimensions according to whether a Decision is available
        CalculateDimensions(Decision != null);

        // Pushes the sizes just calculated into the LayoutElements before any content is filled.
        ResizeElements();

        // The category colour is brightened by 0.5 before it tints the category sprite.
        CategoryImage.SetConcise(update.GetCategoryColor().Brighten(0.5f), update.GetCategorySprite());
        TitleText.InitializeTextRenderer(GameManager, TextType.UIHeadingPrimary, alignment: TMPro.TextAlignmentOptions.Center, 
            text: update.Title);
        // The minimise toggle only shows for the manager's current update or when a decision is
        // pending.
        MinMaxButtonImage.gameObject.SetActive(GameManager.UpdatePanelsManager.CurrentUpdate == update || Decision != null);

        // Must run after ResizeElements and after GameManager is set, since each card is
        // initialized with it.
        UpdateRelatedCharacters();
        UpdateImage.sprite = update.GetSceneSprite();
        DescriptionText.InitializeTextRenderer(GameManager, TextType.UIBodyText, text: VisibleUpdate.Description);
        // The scroll position is reset to (0, 1) on every fill, so a reused panel never keeps the
        // previous update's scroll.
        UpdateDescription.SetPosition(0f, 1f);
        UpdatePublicOpinionSection();

        // OK is offered only when there is nothing to decide; with a decision, progress comes
        // through Choice_Selected instead.
        OKButton.gameObject.SetActive(Decision == null);

        // The context icon is shown only for updates that report having context.
        ContextContainer.SetActive(VisibleUpdate.HasContext);

        //Initialize the Choices Section
        if (Decision == null)
            ChoiceList.gameObject.SetActive(false);
        else
        {
            ChoiceList.gameObject.SetActive(true);
            // Each choice entry gets the full column width and a quarter of its height, so a 200 ×
            // 492 column gives 200 × 123.
            ChoiceList.InitializeChoiceListController(GameManager, this, Decision, new Vector2(ChoicePanelSize.x, ChoicePanelSize.y / 4f)); ;
        }

        // Forces the layout groups to resolve now, so the first frame uses the sizes set above
        // rather than waiting for Unity's deferred layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

    }

    private void Update()
    {
        // The shortcut is ignored while the feedback form is open, so typing there can't dismiss
        // the panel.
        if (!MainManager.IsShowingFeedbackForm())
        {
            // Space, Return and keypad Enter act as OK only when there is no decision; with a
            // decision these keys do nothing here.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                //Escape out of No Decisions Updates by clicking the OK Button
                if (Decision == null)
                    OKButtonClicked?.Invoke();
            }
        }
    }

    private void OnDestroy()
    {
        // Cards and opinion rows all came from GlobalObjectPool.Get, so they are handed back to
        // the pool rather than left to die with the panel.
        for (int i = 0; i < CardList.Count; i++)
            MainManager.GlobalObjectPool.Release(CardList[i]);

        for (int i = 0; i < MoralActOutcomeControlList.Count; i++)
            MainManager.GlobalObjectPool.Release(MoralActOutcomeControlList[i]);

        for (int i = 0; i < StatusEventControlList.Count; i++)
            MainManager.GlobalObjectPool.Release(StatusEventControlList[i]);
    }
    #endregion

    // EVENT METHODS
    public void ChoiceDetails_PointerEntered(object sender, PointerEventData eventData, DecisionView.ChoiceView choice)
    {
        if (RevisedUpdatePanelController.Log.IsInfoEnabled) RevisedUpdatePanelController.Log.Info("Showing suggested panels for " + choice.ToString());
        // Hovering a choice's details always dispatches its suggested info, with no settings
        // check, unlike Choice_MousedOver.
        GameManager.SuggestedInfoDispatcher.Dispatch(choice.SuggestedInfo.ToList());
    }

    public void Choice_Selected(DecisionView.ChoiceView choiceView)
    {
        // The choice is stored on the decision before ChoiceSelected fires, so listeners read the
        // chosen value.
        Decision.SetChoice(choiceView);

        ChoiceSelected?.Invoke();
    }

    public void Choice_MousedOver(DecisionView.ChoiceView choiceView)
    {
        var autoFocus = Settings.AutoFocusOnDecisions;
        // Suggestions are dispatched only when auto-focus is On, or OnlyInStoryMode while the game
        // is in story mode; any other setting does nothing.
        if (autoFocus == Settings.AutoFocusOnDecisionsSetting.On || (autoFocus == Settings.AutoFocusOnDecisionsSetting.OnlyInStoryMode && GameManager.Game.IsInStoryMode))
        {
            if (RevisedUpdatePanelController.Log.IsInfoEnabled) RevisedUpdatePanelController.Log.Info("Showing suggested panels for " + choiceView.ToString());
            GameManager.SuggestedInfoDispatcher.Dispatch(choiceView.SuggestedInfo.ToList());
        }
    }

    // INSTANTIATION METHODS
    private void BuildWindowBase()
    {
        //Build the border
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, new RectOffset(InsetOffset, InsetOffset, InsetOffset, InsetOffset), controlChildSize: true, childForceExpand: true);
        // The outer group pads by InsetOffset on every side, giving the 2-unit frame that
        // CalculateDimensions subtracts twice on each axis.
        Inset = UIFactory.CreateEmpty("Inset", gameObject);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(Inset, controlChildSize: true);

        // The background and border are stretched over Inset; the border image is sliced, so its
        // thin edge stays the same at any panel size.
        var bg = UIFactory.CreateEmpty("Background", Inset);
        UIFactory.AddLayoutElement(bg, flexibleWidth: true);
        UIFactory.AddGeneralBackground(bg);
        var borderGraphic = UIFactory.CreateEmpty("Border", bg);
        borderGraphic.AddComponent<Image>().SetConcise(Color.black, MainManager.ResourceManager.GetImage("border1px"), type: Image.Type.Sliced);
        UIFactory.SetCustomStretch(bg, 0, 0, 1, 1);
        UIFactory.SetCustomStretch(borderGraphic, 0, 0, 1, 1);
    }

    // Top Bar

    private void BuildTopBarSection()
    {
        // The minimum height equals TopBarHeight, matching the 40 units CalculateDimensions
        // removes for the bar.
        TopBarSection = UIFactory.CreateEmpty("Top Bar", Inset);
        UIFactory.AddLayoutElement(TopBarSection, minHeight: TopBarHeight);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(TopBarSection, childForceExpand: true, spacing: InsetOffset);
        var categoryImageComponent = UIFactory.CreateEmpty("Update Category", TopBarSection);
        UIFactory.AddLayoutElement(categoryImageComponent, preferredWidth: TopBarHeight);
        CategoryImage = categoryImageComponent.AddComponent<Image>();

        TitleText = TextRenderer.CreateWithinContainer(TopBarSection);

        // The very large flexible width lets the title take nearly all spare bar width, leaving
        // the icon and the minimise button at their TopBarHeight preferred width.
        TitleText.ContainerLayoutElement.SetConcise(flexibleWidth: 1000f, preferredHeight: TopBarHeight);
        TitleText.fontSizeMax = TextRenderer.FontConfigMap[TextType.UIHeadingPrimary].FontSize;
        // Auto-sizing shrinks long titles down to half the heading font size before they overflow.
        TitleText.fontSizeMin = TitleText.fontSizeMax / 2f;
        TitleText.enableAutoSizing = true;
    }

    private void BuildMinimizeButton()
    {
        var minButton = UIFactory.CreateEmpty("Minimize Button", TopBarSection);
        UIFactory.AddLayoutElement(minButton, preferredWidth: TopBarHeight);
        MinMaxButtonImage = minButton.AddComponent<Image>();
        MinMaxButtonImage.sprite = MainManager.ResourceManager.GetImage("Minimise");
        // A click anywhere on the image toggles the contents through MinMaxButton_Clicked.
        minButton.GetAddComponent<PointerClickHandler>().PointerClicked += MinMaxButton_Clicked;
    }

    // Contents

    private void BuildContentsBase()
    {
        Contents = UIFactory.CreateEmpty("Contents", Inset);
        // The columns sit left to right in creation order: related cards, centre, choices.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(Contents, ContentsPadding, controlChildSize: true, childForceExpand: true, childControlWidth: true, childControlHeight: true, spacing: contentsSpacing);

        LeftPanel = UIFactory.CreateEmpty("Left Panel", Contents);
        UIFactory.AddLayoutElement(LeftPanel);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(LeftPanel, controlChildSize: true, childForceExpand: true);

        CentrePanel = UIFactory.CreateEmpty("Centre Panel", Contents);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(CentrePanel, CentrePanelPadding, controlChildSize: true, childForceExpand: true, childControlWidth: true, childControlHeight: true, spacing: CentrePanelSpacing);
        // Only the centre column has a large flexible width, so it takes the space left after the
        // side columns reach the minimum widths set in ResizeElements.
        UIFactory.AddLayoutElement(CentrePanel, flexibleWidth: 1000f);

        RightPanel = UIFactory.CreateEmpty("Right Panel", Contents);
        UIFactory.AddLayoutElement(RightPanel);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(RightPanel, RightPanelPadding, controlChildSize: true, childForceExpand: true, childControlWidth: true, childControlHeight: true, childAlignment: TextAnchor.LowerLeft, spacing: RightPanelSpacing);
    }

    // Left Panel

    private void BuildRelatedCharactersPanel()
    {
        RelatedCharsPanel = UIFactory.CreateEmpty("Related Characters Panel", LeftPanel);
        UIFactory.AddLayoutElement(RelatedCharsPanel);
        // Force-expand is off, so cards keep their own heights instead of stretching to fill the
        // column.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(RelatedCharsPanel, RelatedCardPanelPadding, controlChildSize: true, childForceExpand: false, spacing: RelatedCardPanelSpacing);
        // All four slots are taken from the pool once, here; UpdateRelatedCharacters only switches
        // them on or off and refills them.
        for (int i = 0; i < MaxRelatedCharacters; i++)
            CardList.Add(MainManager.GlobalObjectPool.Get<CharacterCardController>(RelatedCharsPanel));

        var emptySpace = UIFactory.CreateEmpty("Empty Space", RelatedCharsPanel);
        var emptySpaceLE = emptySpace.AddComponent<LayoutElement>();
        // The spacer's large flexible height pushes the cards to the top of the column when fewer
        // cards are shown.
        emptySpaceLE.flexibleHeight = 1000f;
    }

    // Centre Panel

    private void BuildImageHolder()
    {
        var imageHolder = UIFactory.CreateEmpty("Image", CentrePanel);
        UpdateImage = imageHolder.AddComponent<Image>();
        UIFactory.AddLayoutElement(imageHolder);
    }

    private void BuildDescPubOpinionHolder()
    {
        DescPubOpinion = UIFactory.CreateEmpty("Description & Public Opinion", CentrePanel);
        // This holder takes the centre column's spare height, so the image stays at its minimum
        // size and the OK row at its minimum height.
        UIFactory.AddLayoutElement(DescPubOpinion, flexibleHeight: 1000f);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(DescPubOpinion, controlChildSize: true, childForceExpand: true, childControlWidth: true, childControlHeight: true, spacing: RightPanelSpacing);
    }

    private void BuildDescription()
    {
        UpdateDescription = ScrollViewController.Create(DescPubOpinion);
        UpdateDescription.SetBackgroundColor(UIFactory._TextBackgroundColor);
        var ldsc = UpdateDescription.gameObject.AddComponent<LayoutElement>();
        ldsc.flexibleWidth = 1000f;
        ldsc.flexibleHeight = 1000f;

        // The content is anchored across the top with a top-left pivot, so growth from the size
        // fitter extends downward inside the scroll view.
        var content = UIFactory.CreateEmpty("Content");
        (content.transform as RectTransform).anchorMin = new Vector2(0f, 1f);
        (content.transform as RectTransform).anchorMax = new Vector2(1f, 1f);
        (content.transform as RectTransform).pivot = new Vector2(0f, 1f);
        (content.transform as RectTransform).offsetMin = new Vector2(0f, 0f);
        (content.transform as RectTransform).offsetMax = new Vector2(0f, 0f);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(content, new RectOffset(6, 6, 6, 6), controlChildSize: true, childForceExpand: true);

        DescriptionText = UIFactory.CreateWithComponent<TextRenderer>(content);
        UpdateDescription.SetContents(content);
        UIFactory.SetCustomStretch(content, 0, 0, 1, 1);
        // Only the vertical axis fits to preferred size: width follows the stretch anchors while
        // height grows with the text, which gives the scroll range.
        UIFactory.AddContentSizeFitter(content, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
    }

    private void BuildPublicOpinion()
    {
        UpdatePublicOpinionScrollView = ScrollViewController.Create(DescPubOpinion);
        UpdatePublicOpinion = UpdatePublicOpinionScrollView.gameObject;
        UpdatePublicOpinionScrollView.SetBackgroundColor(UIFactory._TextBackgroundColor);
        var lPublicOpinion = UpdatePublicOpinionScrollView.gameObject.AddComponent<LayoutElement>();
        // 132 is wider than a 104-unit opinion row plus 2 units of padding on each side, so the
        // rows are not squeezed by the description beside them.
        lPublicOpinion.minWidth = 132f;
        lPublicOpinion.flexibleHeight = 1000f;

        UpdatePublicOpinionContainer = UIFactory.CreateEmpty("Content");
        (UpdatePublicOpinionContainer.transform as RectTransform).anchorMin = new Vector2(0f, 1f);
        (UpdatePublicOpinionContainer.transform as RectTransform).anchorMax = new Vector2(1f, 1f);
        (UpdatePublicOpinionContainer.transform as RectTransform).pivot = new Vector2(0f, 1f);
        (UpdatePublicOpinionContainer.transform as RectTransform).offsetMin = new Vector2(0f, 0f);
        (UpdatePublicOpinionContainer.transform as RectTransform).offsetMax = new Vector2(0f, 0f);
        // Fits both axes, so the content is exactly as large as its rows and the view can scroll
        // once the rows are taller than it.
        UIFactory.AddContentSizeFitter(UpdatePublicOpinionContainer, ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(UpdatePublicOpinionContainer, new RectOffset(InsetOffset, InsetOffset, InsetOffset, InsetOffset), controlChildSize: true, childForceExpand: true, spacing: 1f);
        
        UpdatePublicOpinionScrollView.SetContents(UpdatePublicOpinionContainer);

        // A 16 × 16 help icon placed at the bottom-right of the opinion view, carrying the key to
        // the row icons.
        var pubOpHelpIcon = UIFactory.CreateWithComponent<Image>(UpdatePublicOpinionScrollView.gameObject);
        UIFactory.SetSize(pubOpHelpIcon.gameObject, 16f, 16f);
        UIFactory.SetPositionFromBottomRight(pubOpHelpIcon.gameObject, -2f, 2f);
        pubOpHelpIcon.SetConcise(Color.gray, MainManager.ResourceManager.GetImage("helpicon"));
        // The tooltip is built once per panel, in Awake; the size and voffset rich-text tags
        // enlarge and lower each icon element next to its label.
        TooltipController.SetTooltipText(pubOpHelpIcon.gameObject, 
                LazyText.Get("This panel will show the impact to public opinion of the event.  Each row shows the individual who committed an action which changes the wider society's view of them, and the icons show the seriousness of the action and the type.")
                .Append(Environment.NewLine, Environment.NewLine, "Icon Key")
                .Append(Environment.NewLine, "    <size=150%><voffset=-0.25em>", MoralActOutcomeView.CrimeElement, "</voffset></size>  A crime against someone else")
                .Append(Environment.NewLine, "    <size=150%><voffset=-0.25em>", MoralActOutcomeView.FavourElement, "</voffset></size>  A favour for someone else")
                .Append(Environment.NewLine, "    <size=150%><voffset=-0.25em>", MoralActOutcomeView.ThouShaltNotElement, "</voffset></size>  Broken a social taboo")
                .Append(Environment.NewLine, "    <size=150%><voffset=-0.25em>", MoralActOutcomeView.ThouShaltElement, "</voffset></size>  An exceptionally good deed")
                .Append(Environment.NewLine, "    <size=150%><voffset=-0.25em>", MoralActOutcomeView.BalanceElement, "</voffset></size>  Rights and wrongs cancel out")
                .Append(Environment.NewLine, "    <size=150%><voffset=-0.25em>", SocialStatusEventView.StatusEventPositiveElement, "</voffset></size>  A deed that demonstrates strength")
                .Append(Environment.NewLine, "    <size=150%><voffset=-0.25em>", SocialStatusEventView.StatusEventNegativeElement, "</voffset></size>  A deed that demonstrates weakness"));
    }

    private void BuildOKButton()
    {
        OKButtonContainer = UIFactory.CreateEmpty("OK Button Container", CentrePanel);
        // Child size control is off, so the OK button keeps its own preferred width instead of
        // stretching across the row.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(OKButtonContainer, childAlignment: TextAnchor.MiddleCenter, controlChildSize: false, childForceExpand: true);
        UIFactory.AddLayoutElement(OKButtonContainer, minHeight: ButtonController._StandardButtonHeight);

        OKButton = UIFactory.CreateEmpty(OKButtonContainer).AddComponent<ButtonController>();
        OKButton.SetText("OK");
        OKButton.Clicked += OkButton_Clicked;
        // The preferred width is three standard button heights plus 7 units; the height is one
        // button height.
        UIFactory.AddLayoutElement(OKButton.gameObject, preferredWidth: ButtonController._StandardButtonHeight * 3 + 7f, preferredHeight: ButtonController._StandardButtonHeight);
    }

    private void BuildContextIcon()
    {
        // The context icon lives in the OK row, so it stays visible when OK itself is hidden for a
        // decision.
        ContextContainer = UIFactory.CreateEmpty("Context Container", OKButtonContainer);
        UIFactory.SetCustomStretch(ContextContainer, 0f, 0f, 1f, 1f);
        UIFactory.AddLayoutElement(ContextContainer, flexibleWidth: true);
        ContextImage = UIFactory.CreateWithComponent<Image>("Context image", ContextContainer);
        UIFactory.SetPositionFromTopRight(ContextImage.gameObject, 0f, 0f, 24f, 24f);
        ContextImage.SetConcise(Color.cyan, MainManager.ResourceManager.GetImage("contexttree"));
        // Hovering the icon opens the context panel beside it through ContextImage_PointerEntered.
        ContextImage.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += (s, e) => ContextImage_PointerEntered(VisibleUpdate, this, s, e);
    }

    //Subcomponent Creation
    private void CalculateDimensions(bool hasDecision)
    {
        //Initialise the Size
        Size = new Vector2(MainManager.UIScaleManager.ScaledScreenWidth / 2f, MainManager.UIScaleManager.ScaledScreenHeight / 2f);
        // Starts from half the scaled screen, caps the height at MaxHeight, then caps the width at
        // 1.8 × height. For example, a 1920 × 1080 scaled screen gives 960 × 540; 540 is under 566
        // and 960 is under 540 × 1.8 = 972, so both stay.
        if (Size.y > MaxHeight)
            Size = new Vector2(Size.x, MaxHeight);
        if (Size.x > Size.y * MaxAspectRatio)
            Size = new Vector2(Size.y * MaxAspectRatio, Size.y);
        // Without a decision the choice column's width is cut (960 → 760), so the centre column
        // works out to the same width in both cases.
        if (!hasDecision)
            Size = new Vector2(Size.x - ChoicesSectionWidth, Size.y);

        // Removes the frame inset from both sides: 760 × 540 becomes 756 × 536.
        Vector2 workingSize = new Vector2(Size.x - InsetOffset - InsetOffset, Size.y - InsetOffset - InsetOffset);

        //Work out how big the top bar is
        Vector2 topBarSize = new Vector2(workingSize.x, workingSize.y - TopBarHeight);

        //Work out how big the contents is
        Vector2 contentsSize = new Vector2(topBarSize.x - ContentsPadding.left - ContentsPadding.right, topBarSize.y - ContentsPadding.top - ContentsPadding.right);

        //Work out how big all the important panels should be
        SizeMinimised = new Vector2(Size.x, Size.y - topBarSize.y);
        // topBarSize is the space left under the top bar (756 × 496). The contents then lose 2
        // units of padding per side (752 × 492), and SizeMinimised keeps only 540 − 496 = 44 units
        // of height.
        RelatedCardPanelSize = new Vector2(0, contentsSize.y - (OtherButtonPadding.top + OtherButtonPadding.bottom));
        // Four cards share the column height less three 2-unit gaps: (492 − 6) / 4 = 121.5, which
        // is under the 128 cap.
        Vector2 CardSize = new Vector2(0, (RelatedCardPanelSize.y - RelatedCardPanelPadding.top - RelatedCardPanelPadding.bottom - (RelatedCardPanelSpacing * 3)) / 4);
        if (CardSize.y > MaxCardHeight)
            CardSize = new Vector2(CardSize.x, MaxCardHeight);
        // Width follows from height: 121.5 × 1.375 ≈ 167.06, which also becomes the left column
        // width.
        CardSize = new Vector2(CardSize.y * CardAspectRatio, CardSize.y);
        RelatedCardPanelSize = new Vector2(CardSize.x + RelatedCardPanelPadding.left + RelatedCardPanelPadding.right, RelatedCardPanelSize.y);
        // With no decision the choice column is zero-size.
        ChoicePanelSize = hasDecision ? new Vector2(ChoicesSectionWidth, contentsSize.y) : new Vector2(0, 0);
        Vector2 ChoicePanelUsableSize = new Vector2(ChoicePanelSize.x - RightPanelPadding.left - RightPanelPadding.right, ChoicePanelSize.y - RightPanelPadding.top - RightPanelPadding.bottom);
        Vector2 ChoiceCardPanelSize = new Vector2(ChoicePanelUsableSize.x, (ChoicePanelSize.y - 6f) / 4);
        Vector2 ChoiceCardSize = new Vector2(0f, (ChoiceCardPanelSize.y - 8f) / 2);
        ChoiceCardSize = new Vector2(ChoiceCardSize.y * CardAspectRatio, ChoiceCardSize.y);
        // The centre gets what remains after both side columns and two 2-unit gaps: 752 − 167.06 −
        // 0 − 4 ≈ 580.94 without a decision; with one, 952 − 167.06 − 200 − 4 gives the same
        // width.
        Vector2 CentrePanelMaxSize = new Vector2(contentsSize.x - RelatedCardPanelSize.x - ChoicePanelSize.x - (contentsSpacing * 2), contentsSize.y);
        Vector2 ImagePanelSize = new Vector2(CentrePanelMaxSize.x - CentrePanelPadding.left - CentrePanelPadding.right, CentrePanelMaxSize.y - CentrePanelPadding.top - CentrePanelPadding.bottom);
        // The image height is the width divided by 1.7777778, so 580.94 gives about 326.8.
        ImageSize = new Vector2(ImagePanelSize.x, ImagePanelSize.x / 1.7777778f);
    }

    private void ResizeElements()
    {
        // Applies the computed sizes as LayoutElement minimum and preferred values; the layout
        // groups built in Awake place everything from these.
        UIFactory.SetSize(gameObject, Size);
        LeftPanel.GetComponent<LayoutElement>().minWidth = RelatedCardPanelSize.x;
        LeftPanel.GetComponent<LayoutElement>().minHeight = RelatedCardPanelSize.x;
        RightPanel.GetComponent<LayoutElement>().minWidth = ChoicePanelSize.x;
        RightPanel.GetComponent<LayoutElement>().minHeight = 0f;
        RelatedCharsPanel.GetComponent<LayoutElement>().SetConcise(preferredWidth: RelatedCardPanelSize.x, preferredHeight: RelatedCardPanelSize.y);
        UpdateImage.gameObject.GetComponent<LayoutElement>().SetConcise(minWidth: ImageSize.x, minHeight: ImageSize.y);
        // The choice list is sized even when it is hidden; with no decision that size is 0 × 0.
        UIFactory.SetSize(ChoiceList.gameObject, ChoicePanelSize.x, ChoicePanelSize.y);
    }

    //Update Population
    private void UpdateRelatedCharacters()
    {
        // The loop indexes CardList directly, so the update must supply at most
        // MaxRelatedCharacters (4) entries.
        var relatedCharacters = VisibleUpdate.RelatedCharacterEmotionalImpactList;
        for (int i = 0; i < relatedCharacters.Count; i++)
        {
            CharacterCardController Card = CardList[i];
            Card.gameObject.SetActive(true);
            Card.InitializeCharacterCardController(GameManager, true, true, true);
            // A time is passed only for updates that are not the manager's current one; for the
            // current update it is null.
            Card.SetCharacter(relatedCharacters[i].Character, VisibleUpdate == GameManager.UpdatePanelsManager.CurrentUpdate ? null : VisibleUpdate.TimeOccurred,
                relatedCharacters[i].AggregateHappiness, relatedCharacters[i].InitialEmotions);
        }
        // Leftover slots are hidden: two related characters show slots 0–1 and hide 2–3.
        for (int i = relatedCharacters.Count; i < CardList.Count; i++)
            CardList[i].gameObject.SetActive(false);
    }

    //Public Opinion Panel
    private void UpdatePublicOpinionSection()
    {
        // The whole opinion view is hidden when the update has neither moral outcomes nor status
        // events, leaving the description the row to itself.
        if (VisibleUpdate.MoralActOutcomeList.Count > 0 || VisibleUpdate.StatusEventList.Count > 0)
        {
            UpdatePublicOpinion.SetActive(true);
            UpdateMoralActOutcomeControls();
            UpdateStatusEventControls();
            UpdatePublicOpinionScrollView.SetPosition(0f, 1f);
        }
        else
        {
            UpdatePublicOpinion.SetActive(false);
        }
    }

    /// <summary>
    /// Groups outcomes into one row per distinct actor, in order of first appearance. For example,
    /// outcomes by A, B, A give row 0 = A with two outcomes and row 1 = B with one.
    /// </summary>
    private void UpdateMoralActOutcomeControls()
    {
        // Figure what controls are needed
        using (var characters = PooledList<CharacterView>.Get(MaxExpectedOutcomes))
        using (var outcomes = PooledList<MoralActOutcomeView>.Get(MaxExpectedOutcomes))
        {
            //Set up the number of rows (one per Actor)
            var safety = VisibleUpdate.MoralActOutcomeList;
            // Distinct actors are collected with Contains, which keeps first-appearance order.
            for (int i = 0; i < safety.Count; i++)
            {
                if (!characters.Contains(safety[i].Actor))
                {
                    characters.Add(safety[i].Actor);
                }
            }

            //Populate each row where possible
            for (int i = 0; i < characters.Count; i++)
            {
                MoralActOutcomeControl currentRow;
                // A row is created only when there are more actors than existing rows.
                if (MoralActOutcomeControlList.Count <= i)
                    currentRow = AddMoralActOutcomeControl();
                else
                    currentRow = MoralActOutcomeControlList[i];

                currentRow.gameObject.SetActive(true);
                // The scratch list is cleared for each row and refilled with that actor's
                // outcomes, in list order.
                outcomes.Clear();
                for (int j = 0; j < safety.Count; j++)
                {
                    if (safety[j].Actor == characters[i])
                        outcomes.Add(safety[j]);
                }
                currentRow.Set(outcomes);
            }

            //Turn off any unneeded
            for (int i = characters.Count; i < MoralActOutcomeControlList.Count; i++)
                MoralActOutcomeControlList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// New controls are parented to the opinion content, start inactive and are appended, so a
    /// row's list index equals its row number.
    /// </summary>
    private MoralActOutcomeControl AddMoralActOutcomeControl()
    {
        MoralActOutcomeControl outcomeControl = MainManager.GlobalObjectPool.Get<MoralActOutcomeControl>(UpdatePublicOpinionContainer);
        outcomeControl.InitializeMoralActOutcomeControl(GameManager);
        outcomeControl.LayoutElement.SetConcise(preferredWidth: 104f, preferredHeight: 32f);
        outcomeControl.gameObject.SetActive(false);
        MoralActOutcomeControlList.Add(outcomeControl);
        return outcomeControl;
    }

    /// <summary>
    /// Uses the same grouping as the moral outcomes, keyed by Character, but drops duplicate events
    /// within a character.
    /// </summary>
    private void UpdateStatusEventControls()
    {
        // Figure what controls are needed
        using (var characters = PooledList<CharacterView>.Get(MaxExpectedStatusEvents))
        using (var events = PooledList<SocialStatusEventView>.Get(MaxExpectedStatusEvents))
        {
            //Set up the number of rows (one per Character)
            var safety = VisibleUpdate.StatusEventList;
            for (int i = 0; i < safety.Count; i++)
            {
                if (!characters.Contains(safety[i].Character))
                {
                    characters.Add(safety[i].Character);
                }
            }

            //Populate each row where possible
            for (int i = 0; i < characters.Count; i++)
            {
                StatusEventControl currentRow;
                if (StatusEventControlList.Count <= i)
                    currentRow = AddStatusEventControl();
                else
                    currentRow = StatusEventControlList[i];

                currentRow.gameObject.SetActive(true);
                events.Clear();
                for (int j = 0; j < safety.Count; j++)
                {
                    // The extra Contains check means the same event listed twice for a character
                    // appears once in that row.
                    if (safety[j].Character == characters[i] && !events.Contains(safety[j]))
                        events.Add(safety[j]);
                }
                currentRow.Set(events);
            }

            //Turn off any unneeded
            for (int i = characters.Count; i < StatusEventControlList.Count; i++)
                StatusEventControlList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Mirrors AddMoralActOutcomeControl: pooled, parented to the opinion content, 104 × 32
    /// preferred, inactive, appended.
    /// </summary>
    private StatusEventControl AddStatusEventControl()
    {
        StatusEventControl statControl = MainManager.GlobalObjectPool.Get<StatusEventControl>(UpdatePublicOpinionContainer);
        statControl.InitializeStatusEventControl(GameManager);
        statControl.LayoutElement.SetConcise(preferredWidth: 104f, preferredHeight: 32f);
        statControl.gameObject.SetActive(false);
        StatusEventControlList.Add(statControl);
        return statControl;
    }

    //Button Handlers
    private void MinMaxButton_Clicked(object sender, PointerEventData eventData)
    {
        // Turning Contents off collapses the panel to SizeMinimised (44 units high in the worked
        // example); turning it on restores Size. The sprite switches to show the next action.
        Contents.SetActive(!Contents.activeSelf);
        if (Contents.activeSelf)
        {
            MinMaxButtonImage.sprite = MainManager.ResourceManager.GetImage("Minimise");
            UIFactory.SetSize(gameObject, Size.x, Size.y);
        }
        else
        {
            MinMaxButtonImage.sprite = MainManager.ResourceManager.GetImage("Maximise");
            UIFactory.SetSize(gameObject, SizeMinimised.x, SizeMinimised.y);
        }
    }

    private void OkButton_Clicked(object sender, PointerEventData eventData)
    {
        OKButtonClicked?.Invoke();
    }
    private void ContextImage_PointerEntered(object update, object controller, object s, PointerEventData e)
    {
        // The context panel is created once on the main canvas and reused on later hovers.
        if (UpdateContextPanel == null)
            UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.MainUICanvas);
        // Re-initialized on every hover, so its ActualSize below reflects the current update's
        // graph.
        UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, VisibleUpdate.Graph, VisibleUpdate);
        Vector2 panelSize = UpdateContextPanel.ActualSize;
        Vector3[] corners = new Vector3[4];
        ContextImage.GetComponent<RectTransform>().GetWorldCorners(corners);
        // x is the icon's top-left corner (GetWorldCorners index 1) in scaled units minus 1,
        // clamped to [0, screen width − panel width]. y is that corner's offset down from the
        // canvas top, clamped to [panel height − screen height, 0]. At scale 1 on a 1920 × 1080
        // canvas, with the corner at (1500, 300) and a 600 × 400 panel, x = min(1320, 1499) = 1320
        // and y = max(−680, −780) = −680.
        Vector2 newPosition = new Vector2(Math.Max(0f, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - panelSize.x, corners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 1f)),
            Math.Min(0, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1f + panelSize.y, -1f * GameManager.MainUICanvas.transform.AsRectTransform().rect.height + (corners[1].y / MainManager.UIScaleManager.ScaleMultiplier))));
        UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = newPosition;
    }

    void IUpdatePanelController.OkButton_Clicked()
    {
    }

    void IUpdatePanelController.DetailsButton_Clicked()
    {
    }
}
