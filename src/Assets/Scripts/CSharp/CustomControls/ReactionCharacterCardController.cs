/*
 * Stacks a status row, a happiness row and a character card from top to bottom in one fixed
 * reference rectangle. Each child is stretched to its share of that rectangle.
 * InitializeReactionCharacterCardController passes display options to the card and sizes the rows.
 * Unity's resize callback then resizes the rows again whenever this object changes size, but only
 * after GameManager is set. Set fills the card and shows each row only when it has data. When the
 * happiness row is hidden, the status row moves down into its slot next to the card.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Views;
using System.Collections.Generic;
using UnityEngine;

class ReactionCharacterCardController : ExtendedBehaviour
{
    // Consts
    const float Spacing = 4f;
    const float RowHeight = 32f;

    /// <summary>
    /// Both rows start after the flag overhang, so they line up with the portrait rather than the
    /// flag column. The status row spans y 0 to 32.
    /// </summary>
    static readonly Rect StatusRowRect = new Rect(RevisedCharacterCardController.RefFlagOverhangWidth, 0, RevisedCharacterCardController.RefSize.x - RevisedCharacterCardController.RefFlagOverhangWidth, RowHeight);
    /// <summary>
    /// It starts one Spacing below the status row, spanning y 36 to 68.
    /// </summary>
    static readonly Rect HappinessRowRect = new Rect(RevisedCharacterCardController.RefFlagOverhangWidth, StatusRowRect.yMax + Spacing, RevisedCharacterCardController.RefSize.x - RevisedCharacterCardController.RefFlagOverhangWidth, RowHeight);
    /// <summary>
    /// The card starts at y 72 and keeps the full card size.
    /// </summary>
    static readonly Rect CardRect = new Rect(0, HappinessRowRect.yMax + Spacing, RevisedCharacterCardController.RefSize.x, RevisedCharacterCardController.RefSize.y);
    /// <summary>
    /// The total height is the card height plus two rows and two spacings, which is 72 more than
    /// the card.
    /// </summary>
    static readonly Rect RefRect = new Rect(0, 0, RevisedCharacterCardController.RefSize.x, RevisedCharacterCardController.RefSize.y + 2 * Spacing + 2 * RowHeight);
    public static readonly float AspectRatio = RefRect.width / RefRect.height;

    // Components
    RevisedCharacterCardController Card;
    HappinessRowController HappinessRow;
    StatusRowController StatusRow;

    // Accessors
    GameManager GameManager;

    void Awake()
    {
        // Configure components
        Card = UIFactory.CreateWithComponent<RevisedCharacterCardController>(this.gameObject);
        UIFactory.SetCustomStretch(Card.gameObject, RefRect, CardRect);
        HappinessRow = UIFactory.CreateWithComponent<HappinessRowController>(this.gameObject);
        UIFactory.SetCustomStretch(HappinessRow.gameObject, RefRect, HappinessRowRect);
        StatusRow = UIFactory.CreateWithComponent<StatusRowController>(this.gameObject);
        UIFactory.SetCustomStretch(StatusRow.gameObject, RefRect, StatusRowRect);
    }

    /// <summary>Initializes physical layout and behavior</summary>
    public void InitializeReactionCharacterCardController(GameManager gameManager, bool isTooltipped = true, bool isClickable = true, bool isHoverSensitive = true, bool isShowingApproval = true)
    {
        this.GameManager = gameManager;

        // Pass to children
        Card.InitializeRevisedCharacterCardController(gameManager, isTooltipped, isClickable, isHoverSensitive, isShowingApproval);

        // Resize special children
        OnRectTransformDimensionsChange();
    }

    /// <summary>
    /// Unity can call this before initialization, so the GameManager check skips resizing until
    /// InitializeReactionCharacterCardController has run.
    /// </summary>
    void OnRectTransformDimensionsChange()
    {
        // Each row's size in pixels is the pixel-adjusted size of this object scaled by the row's
        // share of RefRect. If RefRect is 200 high and this object is 400 high, a row becomes 32 *
        // 400 / 200 = 64 high.
        if (GameManager != null)
        {
            // Get adjusted size
            Rect adjustedRect = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());

            // Size happiness row
            HappinessRow.InitializeHappinessRowController(GameManager, new Vector2(adjustedRect.size.x * HappinessRowRect.size.x / RefRect.size.x,
                adjustedRect.size.y * HappinessRowRect.size.y / RefRect.size.y));
            // The size comes from HappinessRowRect, which has the same size as StatusRowRect, so
            // the status row fits either slot.
            StatusRow.InitializeHappinessRowController(GameManager, new Vector2(adjustedRect.size.x * HappinessRowRect.size.x / RefRect.size.x,
                adjustedRect.size.y * HappinessRowRect.size.y / RefRect.size.y));
        }
    }

    /// <summary>Sets the character to be displayed</summary>
    public void Set(CharacterView character, WorldTime atTime, float happinessChange, IList<Feeling> feelings, IList<MoralActOutcomeView> outcomeList, IList<SocialStatusEventView> eventList)
    {
        // Set internal control
        Card.Set(character, null, atTime);

        // Only an exact zero hides the row; any non-zero change, however small, shows it.
        if (happinessChange == 0)
        {
            HappinessRow.gameObject.SetActive(false);
        }
        else
        {
            HappinessRow.gameObject.SetActive(true);
            HappinessRow.Set(happinessChange, feelings);
        }
        // Both lists must be non-null, because their Count is read.
        if (outcomeList.Count == 0 && eventList.Count == 0)
        {
            StatusRow.gameObject.SetActive(false);
        }
        else
        {
            StatusRow.gameObject.SetActive(true);
            StatusRow.Set(outcomeList, eventList);
            // The status row is placed on every Set because an earlier call may have moved it into
            // the happiness slot. When the happiness row is hidden, the top slot stays empty and
            // the status row sits next to the card.
            if (HappinessRow.gameObject.activeSelf)
            {
                UIFactory.SetCustomStretch(StatusRow.gameObject, RefRect, StatusRowRect);
            }
            else
            {
                UIFactory.SetCustomStretch(StatusRow.gameObject, RefRect, HappinessRowRect);
            }
        }
    }
}
