/*
 * Shows a character's feelings in three rows: their opinion of whichever character is currently
 * contrasted, their general reputation, and their happiness. Each row has a title, a rounded score
 * and a breakdown list. Awake creates the text renderers, InitializeInternalPanel styles them and
 * subscribes to contrast changes, and SetEntity then lays the rows out and fills them, so the
 * three must run in that order. The opinion row is redrawn by UpdateOpinion whenever the contrast
 * changes, while reputation and happiness are refreshed only by SetEntity. Each breakdown is a
 * RevisedFeelingLayerControl that AddReplaceBreakdownSubpanel destroys and recreates rather than
 * updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class CharacterDetailsSubPanel : ExternalSubPanelController, TabbedSubPanelsController.IInternalSubPanel
{
    private const float TopMargin = 10f;

    private const float TextHeight = 24f;

    private const float Spacing = 0f;

    /// <summary>
    /// Prompt shown in the opinion area while no character is contrasted; it is also the prompt
    /// renderer's initial text.
    /// </summary>
    private static LazyText ContrastText = LazyText.Get("Right-click or hover over another character to see this character's opinion of them here");

    /// <summary>
    /// Joined with the contrasted character's text when this character has no relationship to them.
    /// </summary>
    private static string UnknownTextPrefix = "This character is not aware of ";

    private TextRenderer HappinessTitle;

    private TextRenderer HappinessScore;

    private GameObject HappinessPanel;

    private TextRenderer OpinionTitle;

    private TextRenderer OpinionScore;

    private GameObject OpinionPanel;

    private TextRenderer ReputationTitle;

    private TextRenderer ReputationScore;

    private GameObject ReputationPanel;

    private TextRenderer ClickOrHoverText;

    /// <summary>
    /// Kept from SetEntity so UpdateOpinion can place the opinion breakdown and the prompt relative
    /// to the title row without recomputing the layout.
    /// </summary>
    private Rect OpinionTitleRect;

    private CharacterView Character;

    /// <summary>
    /// The contrast last drawn by UpdateOpinion, compared with the newly determined one to skip
    /// redundant redraws.
    /// </summary>
    private CharacterView ContrastCharacter;

    protected override void Awake()
    {
        base.Awake();
        // Only creates the renderers; styling needs GameManager and happens in
        // InitializeInternalPanel.
        OpinionTitle = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        OpinionScore = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        HappinessTitle = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        HappinessScore = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        ReputationTitle = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        ReputationScore = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
        ClickOrHoverText = TextRenderer.CreateWithinContainer(MainPanel.gameObject);
    }

    public void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea)
    {
        // No entity is passed here; the character arrives later through SetEntity.
        InitializeExternalSubPanelController(gameManager, null, drawArea.ToUISize());
        SetTitle(LazyText.Get("FEELINGS"), GameManager.Game.GetText("Panel.Feelings.Title.Tooltip", entity), "happiness");
        // Starts with no text; UpdateOpinion fills the title once there is a contrast with a known
        // relationship.
        OpinionTitle.InitializeTextRenderer(GameManager, TextType.BodyHeadline2, TextAlignmentOptions.Left, null, TextLinkMode.Active, ColorLibrary.Header.ToColor(), null, true);
        OpinionTitle.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.OpinionTitle.Tooltip")));
        OpinionScore.InitializeTextRenderer(GameManager, TextType.BodyHeadline3, TextAlignmentOptions.Right, null, TextLinkMode.Inactive, null, null, true);
        OpinionScore.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.OpinionTitle.Tooltip")));
        OpinionScore.margin = new Vector4(6f, 0f, 6f, 0f);
        HappinessTitle.InitializeTextRenderer(GameManager, TextType.BodyHeadline2, TextAlignmentOptions.Left, LazyText.Get("HAPPINESS"), TextLinkMode.TooltipOnly, ColorLibrary.Header.ToColor(), null, true);
        HappinessTitle.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.HappinessTitle.Tooltip")));
        HappinessScore.InitializeTextRenderer(GameManager, TextType.BodyHeadline3, TextAlignmentOptions.Right, null, TextLinkMode.Inactive, null, null, true);
        HappinessScore.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.HappinessTitle.Tooltip")));
        HappinessScore.margin = new Vector4(6f, 0f, 6f, 0f);
        ReputationTitle.InitializeTextRenderer(GameManager, TextType.BodyHeadline2, TextAlignmentOptions.Left, LazyText.Get("REPUTATION"), TextLinkMode.Inactive, ColorLibrary.Header.ToColor(), null, true);
        ReputationTitle.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.ReputationTitle.Tooltip")));
        ReputationScore.InitializeTextRenderer(GameManager, TextType.BodyHeadline3, TextAlignmentOptions.Right, null, TextLinkMode.Inactive, null, null, true);
        ReputationScore.SetBackingTooltipText(LazyText.Get(Parameters.GetString("Panel.Feelings.ReputationTitle.Tooltip")));
        ReputationScore.margin = new Vector4(6f, 0f, 6f, 0f);
        ClickOrHoverText.InitializeTextRenderer(GameManager, TextType.BodyText2, TextAlignmentOptions.Center, ContrastText, TextLinkMode.Inactive, null, null, true);
        // The prompt stays hidden until UpdateOpinion finds no usable contrast.
        ClickOrHoverText.ContainerObject.SetActive(false);
        // The subscription is removed in both OnDestroy and OnPoolRelease, so a pooled panel must
        // run this method again before it receives contrast changes after reuse.
        GameManager.ContrastedCharacterManager.ContrastedCharacterChanged += ContrastedCharacterManager_ContrastedCharacterChanged;
    }

    public override void OnDestroy()
    {
        // The null check lets destruction run on a panel whose GameManager was never set.
        if (GameManager != null)
        {
            GameManager.ContrastedCharacterManager.ContrastedCharacterChanged -= ContrastedCharacterManager_ContrastedCharacterChanged;
        }
        base.OnDestroy();
    }

    public override void OnPoolRelease()
    {
        if (GameManager != null)
        {
            GameManager.ContrastedCharacterManager.ContrastedCharacterChanged -= ContrastedCharacterManager_ContrastedCharacterChanged;
        }
        base.OnPoolRelease();
        // Clearing the contrast also means the next UpdateOpinion cannot take its early return
        // against a stale character.
        Character = null;
        ContrastCharacter = null;
    }

    public override void SetEntity(EntityView entity)
    {
        base.SetEntity(entity);
        // Rows are laid out downward from this height. The opinion title sits at 420.25 - 24 - 10
        // = 386.25. The reputation title sits at 386.25 - 151.5 - 24 = 210.75, with its breakdown
        // at 129. The happiness title sits at 210.75 - 81.75 - 24 = 105, with its breakdown at 105
        // - 105 = 0, so the last block ends at the bottom.
        float mainPanelHeight = 420.25f;
        // The entity must be a CharacterView; the as-cast yields null otherwise, and Character is
        // dereferenced below without a check.
        Character = entity as CharacterView;
        OpinionTitleRect = new Rect(0f, mainPanelHeight - 24f - 10f, MainPanelSize.x, 24f);
        UIFactory.SetPositionInFixedParent(OpinionTitle.ContainerObject, OpinionTitleRect);
        // The score sits in a 64-wide box flush with the right edge of the title row, so both
        // share one line.
        UIFactory.SetPositionInFixedParent(OpinionScore.ContainerObject, new Rect(OpinionTitleRect.xMax - 64f, OpinionTitleRect.yMin, 64f, OpinionTitleRect.height));
        // Forced so the opinion row is redrawn for the new character even when the contrast is the
        // same as before.
        UpdateOpinion(true);
        Rect rect = new Rect(0f, OpinionTitleRect.yMin - 151.5f - 24f, MainPanelSize.x, 24f);
        UIFactory.SetPositionInFixedParent(ReputationTitle.ContainerObject, rect);
        // Title and score share one rect; the left and right alignments set in
        // InitializeInternalPanel keep them apart.
        UIFactory.SetPositionInFixedParent(ReputationScore.ContainerObject, rect);
        // The value is scaled by 100 and rounded to a whole number, so 0.456 shows as 46.
        // Math.Round rounds halves to even, so 0.125 shows as 12.
        ReputationScore.SetText(LazyText.Get("<cv>").Append(Convert.ToInt32(Math.Round(Character.GeneralOpinion * 100f))).Append("</cv>"));
        // Reputation gets three breakdown lines, against four for happiness and six for opinion.
        AddReplaceBreakdownSubpanel(ref ReputationPanel, Character.GetGeneralOpinionHierarchy().ToList(), 3);
        UIFactory.SetPositionFromBottomRight(ReputationPanel, 0f, rect.yMin - 81.75f);
        Rect rect2 = new Rect(0f, rect.yMin - 81.75f - 24f, MainPanelSize.x, 24f);
        UIFactory.SetPositionInFixedParent(HappinessTitle.ContainerObject, rect2);
        UIFactory.SetPositionInFixedParent(HappinessScore.ContainerObject, rect2);
        HappinessScore.SetText(LazyText.Get("<cv>").Append(Convert.ToInt32(Math.Round(Character.Happiness * 100f))).Append("</cv>"));
        AddReplaceBreakdownSubpanel(ref HappinessPanel, Character.GetEmotionHierarchy().ToList(), 4);
        UIFactory.SetPositionFromBottomRight(HappinessPanel, 0f, rect2.yMin - 105f);
        // The layout element gets the same height the rows above were computed from, keeping that
        // arithmetic in step with the panel's size.
        MainPanel.GetComponent<LayoutElement>().preferredHeight = mainPanelHeight;
    }

    private void UpdateOpinion(bool forceUpdate = false)
    {
        // The shared manager resolves the contrast for this particular character; nothing is taken
        // from the event arguments.
        CharacterView characterView = GameManager.ContrastedCharacterManager.DetermineLocalContrast(Character);
        // Skipped only when not forced and the contrast is unchanged and non-null, so a null
        // contrast always redraws the prompt.
        if (!forceUpdate && characterView != null && characterView == ContrastCharacter)
        {
            return;
        }
        ContrastCharacter = characterView;
        // No contrast and an unknown contrast share this branch; they differ only in the prompt
        // text.
        if (ContrastCharacter == null || Character.RelationshipTo(ContrastCharacter) == null)
        {
            OpinionTitle.SetText(LazyText.Get(null));
            OpinionScore.SetText(LazyText.Get(null));
            if (!OpinionPanel.IsNull())
            {
                // Unity destroys the object at the end of the frame, so OpinionPanel still
                // references it until then.
                UnityEngine.Object.Destroy(OpinionPanel);
            }
            if (ContrastCharacter == null)
            {
                ClickOrHoverText.SetText(ContrastText);
            }
            else
            {
                ClickOrHoverText.SetText(LazyText.Get(UnknownTextPrefix, ContrastCharacter));
            }
            ClickOrHoverText.ContainerObject.SetActive(true);
            // The prompt covers the title row plus the 151.5 units beneath it, the same space the
            // breakdown takes when shown, so the reputation row below does not move.
            UIFactory.SetPositionInFixedParent(ClickOrHoverText.ContainerObject, new Rect(OpinionTitleRect.x, OpinionTitleRect.yMin - 151.5f, OpinionTitleRect.width, OpinionTitleRect.height + 151.5f));
            return;
        }
        OpinionTitle.SetText(LazyText.Get("OPINION OF ", ContrastCharacter));
        // The score comes from ApprovalTo, not from the relationship fetched next, and is rounded
        // the same way as reputation.
        OpinionScore.SetText(LazyText.Get("<cv>").Append(Convert.ToInt32(Math.Round(Character.ApprovalTo(ContrastCharacter) * 100f))).Append("</cv>"));
        CharacterRelationshipView relation = Character.RelationshipTo(ContrastCharacter);
        AddReplaceBreakdownSubpanel(ref OpinionPanel, (relation == null) ? MemoryHelper.EmptyList<Feeling>() : relation.GetOpinionHierarchy().ToList(), 6);
        // The bottom edge is placed 151.5 below the title row, matching the gap SetEntity leaves
        // before the reputation title.
        UIFactory.SetPositionFromBottomRight(OpinionPanel, 0f, OpinionTitleRect.yMin - 151.5f);
        ClickOrHoverText.ContainerObject.SetActive(false);
    }

    private void ContrastedCharacterManager_ContrastedCharacterChanged(object sender, ContrastedCharacterChangedEventArgs eventArgs)
    {
        // Changes arriving while the panel is inactive are not applied here; SetEntity's forced
        // refresh is the other path that updates the row.
        if (gameObject.activeInHierarchy)
        {
            if (OpinionPanel != null)
            {
                RevisedFeelingLayerControl component = OpinionPanel.GetComponent<RevisedFeelingLayerControl>();
                // While the current breakdown's HideRequestTime holds float.MaxValue, the contrast
                // change is ignored and the shown opinion stays.
                if (component != null && component.HideRequestTime == float.MaxValue)
                {
                    return;
                }
            }
            UpdateOpinion();
        }
    }

    /// <summary>
    /// Callers pass their field by ref so it ends up pointing at the new control; any previous
    /// object is destroyed first.
    /// </summary>
    private void AddReplaceBreakdownSubpanel(ref GameObject container, IList<Feeling> feelingList, int numLines)
    {
        if (!container.IsNull())
        {
            UnityEngine.Object.Destroy(container);
        }
        RevisedFeelingLayerControl revisedFeelingLayerControl = UIFactory.CreateWithComponent<RevisedFeelingLayerControl>(MainPanel.gameObject);
        revisedFeelingLayerControl.InitializeRevisedFeelingLayerControl(GameManager, revisedFeelingLayerControl, false);
        // Shown at the origin; callers move it afterwards with SetPositionFromBottomRight.
        revisedFeelingLayerControl.Show(new Vector2(0f, 0f), feelingList, numLines);
        container = revisedFeelingLayerControl.gameObject;
    }
}
