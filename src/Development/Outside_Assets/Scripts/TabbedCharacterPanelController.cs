using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;

/// <summary>
/// A fixed-size panel for presenting details about a character
/// </summary>
internal class TabbedCharacterPanelController : FixedEntityPanel
{
    /// <summary>
    /// The actual size of the character summary only
    /// </summary>
    private static readonly Vector2 CharacterSummarySize = new Vector2(320f, 234f);

    /// <summary>
    /// The actual size of the character summary only, without general opinion
    /// </summary>
    private static readonly Vector2 CharacterSummary_NoOpinionSize = new Vector2(320f, 210f);

    /// <summary>
    /// The actual size of the skills label
    /// </summary>
    private static readonly Vector2 SkillsLabelSize = new Vector2(320f, 17f);

    /// <summary>
    /// The actual size of the skills bar
    /// </summary>
    private static readonly Vector2 SkillsBarSize = new Vector2(320f, 38f);

    /// <summary>
    /// The actual size of the areas & feelings section
    /// </summary>
    public static readonly Vector2 AreasFeelingsSectionSize = new Vector2(320f, 360f);

    #region Private Attributes
    /// <summary>
    /// Set by SetCharacter. A left panel prompts a right-click on another character, and the
    /// unknown-contrast text refers to the opposite side.
    /// </summary>
    private bool IsLeft;
    private CharacterSummaryController CharacterSummary;
    private GameObject AreasFeelingsSection;
    private GameObject FeelingsSection;
    private GameObject EmptyFeelingsSection;
    private EntitySubPanelTabController EntitySubPanelTabController;
    private FeelingControl HappinessControl;
    private FeelingControl ApprovalControl;
    private TextRenderer ApprovalReplacementText;
    private TextRenderer UnknownContrastReplacementText;
    private TooltipController TooltipController;
    private EmotionSubPanel EmotionPanel;
    #endregion

    #region Public Attributes
    /// <summary>
    /// The character being shown
    /// </summary>
    public Telmetra.StarDynasties.Engine.Views.CharacterView Character { get; private set; }

    /// <summary>
    /// The actions available to the currently highlighted character
    /// </summary>
    public ContextualActionsControl ContextualActions { get; private set; }
    #endregion

    #region UI Elements
    protected override void Awake()
    {
        base.Awake();

        // Initialize start state
        name = "Character Panel (Uninitialized)";

        // Create character summary
        CharacterSummary = UIFactory.CreateWithComponent<CharacterSummaryController>(gameObject);

        // Create contextual actions panel
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(gameObject);
        // ignoreLayout keeps the actions out of any layout group on the panel, so they stay at the
        // fixed top-left position set below.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2, -2, -1, -1);

        // Create container for areas & feelings section
        AreasFeelingsSection = UIFactory.CreateEmpty("Areas List & Feelings Section", gameObject);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasFeelingsSection, new RectOffset(2, 2, 0, 2),
            TextAnchor.UpperLeft, true, true, true, true);
        // The section's layout height comes from AreasFeelingsSectionSize, keeping it equal to the
        // 360 that Resize reserves for it.
        UIFactory.AddLayoutElement(AreasFeelingsSection, 0, 0, 0, (int)(AreasFeelingsSectionSize.y));

        // Create areas sub panel
        EntitySubPanelTabController = UIFactory.CreateWithComponent<EntitySubPanelTabController>(AreasFeelingsSection);
        UIFactory.AddLayoutElement(EntitySubPanelTabController.gameObject, 0, 0, 320, 0, 0, 1000);

        // Create container for feelings section
        FeelingsSection = UIFactory.CreateEmpty("Feelings Section", AreasFeelingsSection);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(FeelingsSection, null,
            TextAnchor.UpperLeft, true, true, true, true, 4);

        // Create feeling sections
        HappinessControl = UIFactory.CreateWithComponent<FeelingControl>(FeelingsSection);
        ApprovalControl = UIFactory.CreateWithComponent<FeelingControl>(FeelingsSection);

        // Create approval replacement text & give multiline
        ApprovalReplacementText = TextRenderer.CreateWithinContainer(FeelingsSection);
        ApprovalReplacementText.ContainerLayoutElement.SetConcise(0, 0, 0, 119);
        ApprovalReplacementText.InitializeTextRenderer(null, TextType.Normal, TextAlignmentOptions.Center, null, TextLinkMode.Inactive, null, null, true);
        ApprovalReplacementText.margin = new Vector4(2f, 2f, 2f, 2f);

        // Create unknown contrast replacement text & give multiline
        UnknownContrastReplacementText = TextRenderer.CreateWithinContainer(FeelingsSection);
        UnknownContrastReplacementText.ContainerLayoutElement.SetConcise(0, 0, 0, 103);
        UnknownContrastReplacementText.InitializeTextRenderer(null, TextType.Normal, TextAlignmentOptions.Center, null, TextLinkMode.Inactive, null, null, true);
        UnknownContrastReplacementText.margin = new Vector4(2f, 2f, 2f, 2f);

        // Create empty population section
        EmptyFeelingsSection = UIFactory.CreateEmpty("Empty Feelings Section", AreasFeelingsSection);
        UIFactory.AddLayoutElement(EmptyFeelingsSection, 0, 0, 0, 210);
        EmptyFeelingsSection.SetActive(false);

        // Create tooltip controller & give to feelings
        TooltipController = gameObject.AddComponent<TooltipController>();

        //Create emotions content
        EmotionPanel = UIFactory.CreateWithComponent<EmotionSubPanel>("Emotion Sub Panel", gameObject);
    }

    /// <summary>
    /// Create a standard, general use skill marker gameobject
    /// </summary>
    /// <param name="parent">The parent gameobject for the marker</param>
    /// <param name="iconID">The icon's ID in the engine</param>
    /// <param name="scoreText">The text renderer for displaying the skill points</param>
    /// <returns>The newly created skill marker</returns>
    private GameObject AddSkillMarker(GameObject parent, string iconID, out TextRenderer scoreText)
    {
        // Create overall marker, initialize attributes
        GameObject marker = UIFactory.CreateEmpty("Skill Marker", parent);
        marker.AddComponent<HorizontalLayoutGroup>();
        // The 124 is the 24-wide icon plus the 100-wide score text created below.
        marker.AddComponent<LayoutElement>().SetConcise(24, 24, 124, 24);
        
        // Create icon
        Image icon = UIFactory.CreateWithComponent<Image>(marker);
        icon.gameObject.AddComponent<LayoutElement>().SetConcise(24, 24, 24, 24);
        UIFactory.SetPositionInFixedParent(icon.gameObject, new Rect(0, 0, 24, 24));
        icon.sprite = MainManager.ResourceManager.GetImage(iconID);

        // Create score text
        scoreText = TextRenderer.CreateWithinContainer(marker);
        scoreText.ContainerLayoutElement.SetConcise(0, 24, 100, 24);
        scoreText.InitializeTextRenderer(null, TextType.Small, TextAlignmentOptions.Left, null, TextLinkMode.Inactive, null, null, true);
        // The 6-unit left margin separates the score text from the icon; the other margins stay 0.
        scoreText.margin = new Vector4(6, 0, 0, 0);

        // Return constructed marker
        return marker;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initialize the component
    /// Required after instantiation
    /// </summary>
    public void InitializeTabbedCharacterPanelController(GameManager gameManager, Telmetra.StarDynasties.Engine.Views.CharacterView character = null,
        Telmetra.StarDynasties.Engine.Views.CharacterView contrastCharacter = null, bool isLeft = true)
    {
        // Initialize base class
        InitializeFixedEntityPanel(gameManager);

        // Initialize contextual actions
        ContextualActions.InitializeContextualActionsControl(gameManager, character);

        // Initialize child components
        CharacterSummary.InitializeCharacterSummaryController(gameManager, TextLinkMode.Active, true);
        // Approval bars are hidden when either the shown character or the contrast character is
        // the player character; SetCharacter recomputes this on every change.
        CharacterSummary.ShowApprovalBars = (character == null || !character.IsPlayerCharacter) && (contrastCharacter == null || !contrastCharacter.IsPlayerCharacter);
        CharacterSummary.ShowHappinessBar = false;
        // 316 is the 320 panel width less the 2 + 2 horizontal padding of the section's layout
        // group, and 360 is AreasFeelingsSectionSize.y.
        EntitySubPanelTabController.InitializeEntitySubPanelTabController(gameManager, this, character, new Vector2(316f, 360f));

        // Initialize feeling controls
        HappinessControl.InitializeFeelingControl(gameManager);
        ApprovalControl.InitializeFeelingControl(gameManager);

        // Initialize tooltip
        TooltipController.InitializeTooltipController(GameManager);
        // Tooltips hang on the feeling titles' containers, so hovering a title shows its
        // explanation.
        TooltipController.SetTooltipText(HappinessControl.Title.ContainerObject,
            LazyText.Get("The emotions that the character is feeling sum (with diminishing returns) into an overall positive or negative mood for the character." + 
            Environment.NewLine + Environment.NewLine +
            "A character's happiness effects their available AP, their appeal to others, and their effectiveness in many tasks."));
        TooltipController.SetTooltipText(ApprovalControl.Title.ContainerObject,
            LazyText.Get("Characters form opinions of other characters.  You will succeed or fail primarily based on whether your key political relationships are healthy."));

        // Finish initialization
        name = "Character Panel";
    }

    /// <summary>
    /// Update the panel to show the given character
    /// </summary>
    /// <param name="character">The character to show</param>
    public void SetCharacter(Telmetra.StarDynasties.Engine.Views.CharacterView character, Telmetra.StarDynasties.Engine.Views.CharacterView contrastCharacter, bool isLeft)
    {
        // Set internal value
        Character = character;
        IsLeft = isLeft;

        // Set non-general text
        ApprovalReplacementText.SetText(LazyText.Get((IsLeft ? "Right-click" : "Left-click") +
            " on another character to show this character's opinion of them here"));
        UnknownContrastReplacementText.SetText(LazyText.Get("This character does not know of the character you have highlighted on the " + (IsLeft ? "right" : "left") +
            " and has no opinion of them"));

        // Update contextual actions
        ContextualActions.InitializeContextualActionsControl(GameManager, Character);

        // With no character, UpdateContents deactivates the whole panel. The return here skips the
        // sub panels, summary and name, so they keep the previous character's state until a
        // non-null character is set.
        if (Character == null)
        {
            UpdateContents();
            return;
        }

        // Update sub panels
        if (Character.IsAlive && Character.AgeInYears >= 4)
            EntitySubPanelTabController.SetEntityView(Character, "Emotion", EmotionPanel);
        else
            EntitySubPanelTabController.SetEntityView(Character);

        // Update summary
        CharacterSummary.ShowApprovalBars = (character == null || !character.IsPlayerCharacter) && (contrastCharacter == null || !contrastCharacter.IsPlayerCharacter);
        CharacterSummary.SetCharacter(Character, isLeft);

        // Update name
        name = "Character Panel (" + Character.GetName(true) + ")";

        // Update contents
        UpdateContents();

        // Reset UI
        EntitySubPanelTabController.SetFirstTab();
    }

    /// <summary>
    /// Update the dynamic elements of the panel to reflect the character
    /// </summary>
    public override void UpdateContents()
    {
        // Do not update if no character
        if (Character == null)
        {
            // Deactivating here is undone only by a later UpdateContents call with a character
            // set, which reactivates the panel below.
            gameObject.SetActive(false);
            return;
        }

        // If updating, re-activate 
        gameObject.SetActive(true);

        // Update contextual actions
        ContextualActions.Refresh();

        // If we can see this character...
        if (Character.IsVisible)
        {
            // Expand as needed
            if (Character.IsAdult)
                Resize(true, Character.States.Any(), true, true);
            else
                Resize(false, CharacterSummary.ShowTraitsStates && Character.States.Any() , false, true);

            // Show areas & feelings section
            AreasFeelingsSection.SetActive(true);

            // Update all sub panels
            EntitySubPanelTabController.UpdateContents();

            // Ensure layout calculated
            LayoutRebuilder.ForceRebuildLayoutImmediate(AreasFeelingsSection.GetComponent<RectTransform>());

            // This is the same alive-and-at-least-4-years test SetCharacter uses to add the
            // Emotion tab. The in-panel feelings sections stay hidden in both branches; happiness
            // and opinion appear on the Emotion tab instead.
            if (Character.IsAlive && Character.AgeInYears >= 4)
            {
                FeelingsSection.SetActive(false);
                EmptyFeelingsSection.SetActive(false);
            }
            else
            {
                FeelingsSection.SetActive(false);
                EmptyFeelingsSection.SetActive(false);
            }

            // A visible character skips the shrink-and-hide steps below, which are meant only for
            // characters that cannot be seen.
            return;
        }

        // If we do not know this character, shrink down
        Resize(false, false, false, false);

        // And hide all section except for character summary
        AreasFeelingsSection.SetActive(false);
        // The feeling controls and replacement texts are hidden one by one, since the visible path
        // above never reactivates them.
        HappinessControl.gameObject.SetActive(false);
        ApprovalControl.gameObject.SetActive(false);
        ApprovalReplacementText.ContainerObject.SetActive(false);
        UnknownContrastReplacementText.ContainerObject.SetActive(false);
    }

    /// <summary>
    /// Update the overall size of the panel
    /// </summary>
    /// <param name="showGeneralOpinion">Whether or not to show & account for the size of the general opinion</param>
    /// <param name="showTraitsStates">Whether to show & account for the size of traits & states</param>
    /// <param name="showSkills">Whether to show skills</param>
    /// <param name="showAreas">Whether to show areas</param>
    private void Resize(bool showGeneralOpinion, bool showTraitsStates, bool showSkills, bool showAreas)
    {
        // Initialize size
        Vector2 newSize = new Vector2(320f, (showGeneralOpinion ? CharacterSummarySize.y : CharacterSummary_NoOpinionSize.y) + (showTraitsStates ? 0 : -40) +
            (showSkills ? SkillsLabelSize.y + SkillsBarSize.y : 0) +
            (showAreas ? AreasFeelingsSectionSize.y : 0));

        // Update overall size
        UIFactory.SetSize(gameObject, newSize);

        // If showing areas, position areas & feelings section
        float nextY = 0;

        // Heights come from newSize above. A visible adult is 234 + 55 (skills label 17 + bar 38)
        // + 360 areas = 649. A visible child whose traits and states are shown is 210 + 360 = 570,
        // or 530 without them. An unseen character is 210 − 40 = 170. Areas are placed at offset 0
        // and push the summary to 360; without them the summary starts at 0.
        if (showAreas)
        {
            UIFactory.SetPositionInFixedParent(AreasFeelingsSection, new Rect(0, nextY, AreasFeelingsSectionSize.x, AreasFeelingsSectionSize.y));
            nextY += AreasFeelingsSectionSize.y;
        }

        // Position summary
        UIFactory.SetPositionInFixedParent(CharacterSummary.gameObject, new Rect(0, nextY, CharacterSummarySize.x, CharacterSummarySize.y));
    }

    /// <summary>
    /// Update the sub panel for the character
    /// </summary>
    /// <param name="subPanelType">The type of sub panel to display</param>
    public void SetSubPanel(Type subPanelType)
        => EntitySubPanelTabController.SetTab(subPanelType);

    /// <summary>
    /// The emotion panel reads the contrasted character from GameManager.Quickbar itself, not from
    /// an argument. It is rebuilt only while it is active in the hierarchy, so a hidden Emotion tab
    /// is not refreshed here.
    /// </summary>
    public void SetContrastCharacter(Telmetra.StarDynasties.Engine.Views.CharacterView character)
    {
        if (EmotionPanel.gameObject.activeInHierarchy)
        {
            EmotionPanel.InitializeInternalPanel(GameManager, Character);
        }
    }
    #endregion

    #region Nested Structs & Classes
    /// <summary>
    /// Content of the Emotion tab: the character's happiness and its opinion of the contrasted
    /// character, in a fixed 320 × 316 area.
    /// </summary>
    private class EmotionSubPanel
        : ExtendedBehaviour, EntitySubPanelTabController.IInternalSubPanel
    {
        #region Private Attributes
        private Telmetra.StarDynasties.Engine.Views.CharacterView Character;
        private GameManager GameManager;
        private FeelingControl HappinessControl;
        private FeelingControl ApprovalControl;
        private TextRenderer ApprovalReplacementText;
        private TextRenderer UnknownContrastReplacementText;
        private TooltipController TooltipController;
        #endregion

        #region UI Elements
        private void Awake()
        {
            // Resize overall game object
            UIFactory.SetSize(gameObject, new Vector2(320f, 316f));

            // Create feeling controls
            HappinessControl = UIFactory.CreateWithComponent<FeelingControl>(gameObject);
            // Two 158-high rows fill the 316 height exactly: happiness at offset 158 and approval
            // at 0.
            UIFactory.SetPositionInFixedParent(HappinessControl.gameObject, new Rect(0f, 158f, 320f, 158f));
            ApprovalControl = UIFactory.CreateWithComponent<FeelingControl>(gameObject);
            UIFactory.SetPositionInFixedParent(ApprovalControl.gameObject, new Rect(0f, 0f, 320f, 158f));

            // Create approval replacement text & give multiline
            ApprovalReplacementText = TextRenderer.CreateWithinContainer(gameObject);
            // Both replacement texts share the approval control's rect, so only one of the three
            // may be active at a time. Every path of InitializeInternalPanel activates exactly one
            // of them.
            UIFactory.SetPositionInFixedParent(ApprovalReplacementText.ContainerObject, new Rect(0f, 0f, 320f, 158f));
            ApprovalReplacementText.InitializeTextRenderer(null, TextType.Normal, TextAlignmentOptions.Center, null, TextLinkMode.Inactive, null, null, true);
            ApprovalReplacementText.margin = new Vector4(2f, 2f, 2f, 2f);

            // Create unknown contrast replacement text & give multiline
            UnknownContrastReplacementText = TextRenderer.CreateWithinContainer(gameObject);
            UIFactory.SetPositionInFixedParent(UnknownContrastReplacementText.ContainerObject, new Rect(0f, 0f, 320f, 158f));
            UnknownContrastReplacementText.InitializeTextRenderer(null, TextType.Normal, TextAlignmentOptions.Center, null, TextLinkMode.Inactive, null, null, true);
            UnknownContrastReplacementText.margin = new Vector4(2f, 2f, 2f, 2f);

            // Create tooltip controller & give to feelings
            TooltipController = gameObject.AddComponent<TooltipController>();
        }

        /// <summary>
        /// Initialize the panel
        /// Only required once
        /// </summary>
        public void InitializeInternalPanel(GameManager gameManager, ViewBase entity)
        {
            // Initialize attributes
            GameManager = gameManager;
            Character = entity as Telmetra.StarDynasties.Engine.Views.CharacterView;

            // Initialize feeling controls
            HappinessControl.InitializeFeelingControl(GameManager);
            ApprovalControl.InitializeFeelingControl(GameManager);

            // Initialize tooltip
            TooltipController.InitializeTooltipController(GameManager);
            TooltipController.SetTooltipText(HappinessControl.Title.ContainerObject,
                LazyText.Get("The emotions that the character is feeling sum (with diminishing returns) into an overall positive or negative mood for the character." +
                Environment.NewLine + Environment.NewLine +
                "A character's happiness effects their available AP, their appeal to others, and their effectiveness in many tasks."));
            TooltipController.SetTooltipText(ApprovalControl.Title.ContainerObject,
                LazyText.Get("Characters form opinions of other characters.  You will succeed or fail primarily based on whether your key political relationships are healthy."));

            // Update content
            ApprovalReplacementText.SetText(LazyText.Get("Right-click on another character to show this character's opinion of them here"));
            UnknownContrastReplacementText.SetText(LazyText.Get("This character does not know of the character you have contrasted and has no opinion of them"));

            // Show happiness control
            HappinessControl.gameObject.SetActive(true);
            // The summary value is happiness scaled to a whole percentage, for example 0.456 → 46.
            // Math.Round rounds halves to even by default, so 0.125 → 12.5 → 12.
            HappinessControl.SetDetails(true, LazyText.Get("Happiness"), Character.Happiness, Character.GetEmotionHierarchy(false).ToList(), 4,
                LazyText.Get("Happiness: ").AppendColorCoded((int)Math.Round(Character.Happiness * 100)));

            // Determine whether to show approval control or right-click replacement text
            var contrastCharacter = GameManager.Quickbar.ContrastedCharacter;
            // With no contrast character, or the shown character contrasted with itself, there is
            // no other character to have an opinion of, so the click prompt replaces the approval
            // control.
            if (contrastCharacter == null || contrastCharacter == Character)
            {
                // So show approval replacement text
                ApprovalControl.gameObject.SetActive(false);
                ApprovalReplacementText.ContainerObject.SetActive(true);
                UnknownContrastReplacementText.ContainerObject.SetActive(false);
                return;
            }

            // Otherwise retrieve opinion & hide empty opinion text
            ApprovalReplacementText.ContainerObject.SetActive(false);
            // A null relationship means the character does not know the contrasted character; the
            // unknown-contrast text is shown instead of an opinion.
            var opinion = Character.RelationshipTo(contrastCharacter);

            // Figure out whether to display unknown text instead of opinion
            if (opinion != null)
            {
                // So show & populate approval control
                ApprovalControl.gameObject.SetActive(true);
                UnknownContrastReplacementText.ContainerObject.SetActive(false);

                // Initialize title
                var approvalTitle = LazyText.Get("Opinion of ");
                approvalTitle.Append(contrastCharacter);

                // Opinion is shown the same way: approval × 100, rounded to an integer and colour
                // coded.
                ApprovalControl.SetDetails(true, approvalTitle, opinion.Approval, opinion.GetOpinionHierarchy(false).ToList(), 6,
                    LazyText.Get("Opinion: ").AppendColorCoded((int)Math.Round(opinion.Approval * 100)));
                return;
            }

            // Otherwise show empty opinion text & hide approval control
            ApprovalControl.gameObject.SetActive(false);
            UnknownContrastReplacementText.ContainerObject.SetActive(true);
        }
        #endregion
    }
    #endregion
}
