/*
 * Builds and fills a fixed character panel: a summary block, contextual actions, a list of
 * sub-panel buttons, and a feelings column with happiness and the character's opinion of a
 * contrasted character. Awake creates the object tree, and InitializeCharacterPanelController
 * wires each control to the GameManager and sets tooltips. SetCharacter then stores the character,
 * the contrast and the panel side before calling UpdateContents. UpdateContents chooses the
 * visible parts from the character's visibility, adulthood, age and relationship to the contrast,
 * and Resize sets the panel height from those choices. Prompt wording depends on the side, since
 * the left panel is contrasted by right-click and the right panel by left-click.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;

internal class CharacterPanelController : FixedEntityPanel
{
    /// <summary>
    /// Summary height including the general-opinion row; the NoOpinion variant is 24 units shorter.
    /// </summary>
    private static readonly Vector2 CharacterSummarySize = new Vector2(320f, 234f);

    private static readonly Vector2 CharacterSummary_NoOpinionSize = new Vector2(320f, 210f);

    private static readonly Vector2 SkillsLabelSize = new Vector2(320f, 17f);

    private static readonly Vector2 SkillsBarSize = new Vector2(320f, 38f);

    /// <summary>
    /// Resize adds this height when the areas section is shown.
    /// </summary>
    public static readonly Vector2 AreasFeelingsSectionSize = new Vector2(320f, 212f);

    private CharacterView ContrastCharacter;

    /// <summary>
    /// Selects the click wording in the prompts and is passed on to each FeelingControl's
    /// SetDetails.
    /// </summary>
    private bool IsLeft;

    public CharacterView Character { get; private set; }

    public ContextualActionsControl ContextualActions { get; private set; }

    private CharacterSummaryController CharacterSummary;

    private GameObject AreasFeelingsSection;

    private GameObject FeelingsSection;

    private GameObject EmptyFeelingsSection;

    private EntitySubPanelListController SubPanelButtonListView;

    private FeelingControl HappinessControl;

    private FeelingControl ApprovalControl;

    private TextRenderer ApprovalReplacementText;

    private TextRenderer UnknownContrastReplacementText;

    private TooltipController TooltipController;

    protected override void Awake()
    {
        base.Awake();
        name = "Character Panel (Uninitialized)";
        CharacterSummary = UIFactory.CreateWithComponent<CharacterSummaryController>(gameObject);
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(gameObject);
        // Excluded from layout so the actions float at a fixed top-left offset over the panel
        // instead of taking a slot in it.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2f, -2f, -1f, -1f);
        AreasFeelingsSection = UIFactory.CreateEmpty("Areas List & Feelings Section", gameObject);
        // Horizontal row holding the sub-panel button list and, beside it, the feelings column.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasFeelingsSection, new RectOffset(2, 2, 0, 2), TextAnchor.UpperLeft, childForceExpandHeight: true, childForceExpandWidth: true, childControlHeight: true, childControlWidth: true);
        SubPanelButtonListView = UIFactory.CreateWithComponent<EntitySubPanelListController>(AreasFeelingsSection);
        UIFactory.AddLayoutElement(SubPanelButtonListView.gameObject, 0f, 0f, 115f, 0f, 0f, 1000f);
        FeelingsSection = UIFactory.CreateEmpty("Feelings Section", AreasFeelingsSection);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(FeelingsSection, null, TextAnchor.UpperLeft, childForceExpandHeight: true, childForceExpandWidth: true, childControlHeight: true, childControlWidth: true, spacing: 4f);
        HappinessControl = UIFactory.CreateWithComponent<FeelingControl>(FeelingsSection);
        ApprovalControl = UIFactory.CreateWithComponent<FeelingControl>(FeelingsSection);
        // Shown in place of the approval control when no other character is contrasted.
        ApprovalReplacementText = TextRenderer.CreateWithinContainer(FeelingsSection);
        ApprovalReplacementText.ContainerLayoutElement.SetConcise(0f, 0f, 0f, 119f);
        // Initialized without a GameManager; SetCharacter supplies the text.
        ApprovalReplacementText.InitializeTextRenderer(null, TextType.BodyText0, TextAlignmentOptions.Center, null, TextLinkMode.Inactive);
        ApprovalReplacementText.margin = new Vector4(2f, 2f, 2f, 2f);
        // Shown in place of the approval control when the contrasted character has no relationship
        // with this one.
        UnknownContrastReplacementText = TextRenderer.CreateWithinContainer(FeelingsSection);
        UnknownContrastReplacementText.ContainerLayoutElement.SetConcise(0f, 0f, 0f, 103f);
        UnknownContrastReplacementText.InitializeTextRenderer(null, TextType.BodyText0, TextAlignmentOptions.Center, null, TextLinkMode.Inactive);
        UnknownContrastReplacementText.margin = new Vector4(2f, 2f, 2f, 2f);
        // Placeholder beside FeelingsSection, switched on when feelings are not shown.
        EmptyFeelingsSection = UIFactory.CreateEmpty("Empty Feelings Section", AreasFeelingsSection);
        UIFactory.AddLayoutElement(EmptyFeelingsSection, 0f, 0f, 0f, 210f, 0f, 0f);
        EmptyFeelingsSection.SetActive(false);
        TooltipController = gameObject.AddComponent<TooltipController>();
    }

    /// <summary>
    /// Builds a 24x24 icon, loaded from the resource manager, next to a left-aligned score label in
    /// a horizontal group. It hands the label back through scoreText for the caller to fill and
    /// returns the marker's container.
    /// </summary>
    private GameObject AddSkillMarker(GameObject parent, string iconID, out TextRenderer scoreText)
    {
        GameObject gameObject = UIFactory.CreateEmpty("Skill Marker", parent);
        gameObject.AddComponent<HorizontalLayoutGroup>();
        gameObject.AddComponent<LayoutElement>().SetConcise(24f, 24f, 124f, 24f);
        Image image = UIFactory.CreateWithComponent<Image>(gameObject);
        image.gameObject.AddComponent<LayoutElement>().SetConcise(24f, 24f, 24f, 24f);
        UIFactory.SetPositionInFixedParent(image.gameObject, new Rect(0f, 0f, 24f, 24f));
        image.sprite = MainManager.ResourceManager.GetImage(iconID);
        scoreText = TextRenderer.CreateWithinContainer(gameObject);
        scoreText.ContainerLayoutElement.SetConcise(0f, 24f, 100f, 24f);
        scoreText.InitializeTextRenderer(null, TextType.BodyHeadline, TextAlignmentOptions.Left, null, TextLinkMode.Inactive);
        scoreText.margin = new Vector4(6f, 0f, 0f, 0f);
        return gameObject;
    }

    public void InitializeCharacterPanelController(GameManager gameManager, CharacterView character = null, CharacterView contrastCharacter = null, bool isLeft = true)
    {
        InitializeFixedEntityPanel(gameManager);
        // The character may still be null here; SetCharacter runs this initialization again with
        // the real one.
        ContextualActions.InitializeContextualActionsControl(gameManager, character);
        CharacterSummary.InitializeCharacterSummaryController(gameManager, TextLinkMode.Active, true);
        // Approval bars are hidden as soon as either side is the player character; a null on
        // either side counts as not the player.
        CharacterSummary.ShowApprovalBars = ((character == null || !character.IsPlayerCharacter) && (contrastCharacter == null || !contrastCharacter.IsPlayerCharacter));
        CharacterSummary.ShowHappinessBar = false;
        SubPanelButtonListView.InitializeEntitySubPanelListController(gameManager, this, character);
        HappinessControl.InitializeFeelingControl(gameManager);
        ApprovalControl.InitializeFeelingControl(gameManager);
        TooltipController.InitializeTooltipController(GameManager);
        TooltipController.SetTooltipText(HappinessControl.Title.ContainerObject, LazyText.Get($"The emotions that the character is feeling sum (with diminishing returns) into an overall positive or negative mood for the character.{Environment.NewLine}{Environment.NewLine}A character's happiness effects their available AP, their appeal to others, and their effectiveness in many tasks."));
        TooltipController.SetTooltipText(ApprovalControl.Title.ContainerObject, LazyText.Get("Characters form opinions of other characters.  You will succeed or fail primarily based on whether your key political relationships are healthy."));
        name = "Character Panel";
    }

    public void SetCharacter(CharacterView character, CharacterView contrastCharacter, bool isLeft)
    {
        Character = character;
        ContrastCharacter = contrastCharacter;
        IsLeft = isLeft;
        // A left panel asks for a right-click and a right panel for a left-click; the
        // unknown-contrast text names the opposite side in the same way.
        ApprovalReplacementText.SetText(LazyText.Get((IsLeft ? "Right-click" : "Left-click") + " on another character to show this character's opinion of them here"));
        UnknownContrastReplacementText.SetText(LazyText.Get("This character does not know of the character you have highlighted on the " + (IsLeft ? "right" : "left") + " and has no opinion of them"));
        ContextualActions.InitializeContextualActionsControl(GameManager, Character);
        SubPanelButtonListView.SetEntityView(Character);
        // Recomputed because the new character or contrast may be the player character.
        CharacterSummary.ShowApprovalBars = ((character == null || !character.IsPlayerCharacter) && (contrastCharacter == null || !contrastCharacter.IsPlayerCharacter));
        CharacterSummary.SetCharacter(Character, isLeft);
        // With a null character, the null-conditional yields the name "Character Panel ()", and
        // UpdateContents then hides the panel.
        name = "Character Panel (" + character?.GetName(true) + ")";
        UpdateContents();
    }

    public override void UpdateContents()
    {
        // A panel with no character is hidden rather than cleared.
        if (Character == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        ContextualActions.Refresh();
        if (Character.IsVisible)
        {
            // Adults get the opinion row, skills and areas. Other visible characters get neither
            // opinion nor skills, and get traits only when the summary shows them and states
            // exist.
            if (Character.IsAdult)
            {
                Resize(true, Character.States.Any(), true, true);
            }
            else
            {
                Resize(false, CharacterSummary.ShowTraitsStates && Character.States.Any(), false, true);
            }
            AreasFeelingsSection.SetActive(true);
            SubPanelButtonListView.UpdateContents();
            // Rebuilt immediately so the section's layout reflects the refreshed button list
            // within this call instead of at the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(AreasFeelingsSection.GetComponent<RectTransform>());
            // Feelings appear only for living characters aged four or more; otherwise the empty
            // placeholder takes their place.
            if (Character.IsAlive && Character.AgeInYears >= 4)
            {
                FeelingsSection.SetActive(true);
                EmptyFeelingsSection.SetActive(false);
                HappinessControl.gameObject.SetActive(true);
                HappinessControl.SetDetails(IsLeft, LazyText.Get("Happiness"), Character.Happiness, Character.GetEmotionHierarchy().ToList(), 4, LazyText.Get("Happiness: ").AppendColorCoded(Convert.ToInt32(Math.Round(Character.Happiness * 100f)), null));
                // With no contrast, or with the character contrasted against themselves, the click
                // prompt replaces the opinion. The return leaves the happiness control as set
                // above.
                if (ContrastCharacter == null || ContrastCharacter == Character)
                {
                    ApprovalControl.gameObject.SetActive(false);
                    ApprovalReplacementText.ContainerObject.SetActive(true);
                    UnknownContrastReplacementText.ContainerObject.SetActive(false);
                    return;
                }
                ApprovalReplacementText.ContainerObject.SetActive(false);
                CharacterRelationshipView characterRelationshipView = Character.RelationshipTo(ContrastCharacter);
                // A null relationship means this character does not know the contrast, so the
                // unknown-contrast text is shown below.
                if (characterRelationshipView != null)
                {
                    ApprovalControl.gameObject.SetActive(true);
                    UnknownContrastReplacementText.ContainerObject.SetActive(false);
                    LazyText title = LazyText.Get("Opinion of ");
                    title.Append((ITextAppendable)ContrastCharacter);
                    // Opinion gets six breakdown lines, against four for happiness; the score is
                    // Approval times 100 rounded, so -0.42 shows as -42.
                    ApprovalControl.SetDetails(IsLeft, title, characterRelationshipView.Approval, characterRelationshipView.GetOpinionHierarchy().ToList(), 6, LazyText.Get("Opinion: ").AppendColorCoded(Convert.ToInt32(Math.Round(characterRelationshipView.Approval * 100f)), null));
                    return;
                }
                ApprovalControl.gameObject.SetActive(false);
                UnknownContrastReplacementText.ContainerObject.SetActive(true);
            }
            else
            {
                FeelingsSection.SetActive(false);
                EmptyFeelingsSection.SetActive(true);
            }
        }
        else
        {
            // An invisible character keeps only the summary, without the opinion row or traits,
            // giving a height of 210 - 40 = 170.
            Resize(false, false, false, false);
            AreasFeelingsSection.SetActive(false);
            HappinessControl.gameObject.SetActive(false);
            ApprovalControl.gameObject.SetActive(false);
            ApprovalReplacementText.ContainerObject.SetActive(false);
            UnknownContrastReplacementText.ContainerObject.SetActive(false);
        }
    }

    private void Resize(bool showGeneralOpinion, bool showTraitsStates, bool showSkills, bool showAreas)
    {
        // Height is the summary base plus optional parts. An adult with states gets 234 + 0 + (17
        // + 38) + 212 = 501, and hiding traits subtracts 40.
        Vector2 vector = new Vector2(320f, (showGeneralOpinion ? CharacterSummarySize : CharacterSummary_NoOpinionSize).y + (showTraitsStates ? 0f : -40f) + (showSkills ? (SkillsLabelSize.y + SkillsBarSize.y) : 0f) + (showAreas ? AreasFeelingsSectionSize.y : 0f));
        UIFactory.SetSize(gameObject, vector);
        // Sections are placed by accumulated y: the areas section at 0, then the summary offset by
        // 212 when areas are shown, or at 0 otherwise.
        float y = 0f;
        if (showAreas)
        {
            UIFactory.SetPositionInFixedParent(AreasFeelingsSection, new Rect(0f, y, AreasFeelingsSectionSize.x, AreasFeelingsSectionSize.y));
            y += AreasFeelingsSectionSize.y;
        }
        // The summary's rect always uses the full 234 height, whatever showGeneralOpinion is.
        UIFactory.SetPositionInFixedParent(CharacterSummary.gameObject, new Rect(0f, y, CharacterSummarySize.x, CharacterSummarySize.y));
    }
}
