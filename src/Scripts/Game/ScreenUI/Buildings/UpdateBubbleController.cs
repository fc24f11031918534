/*
 * Shows one pooled update bubble that follows a point on the map: a summary text, up to four
 * character cards each paired with an outcome control, OK and Open buttons, and a context icon.
 * Awake builds every child once, at fixed positions taken from the static layout rectangles.
 * InitializeBubbleController then fills them from a VisibleUpdate, centres the used card pairs,
 * hides the rest and moves the camera to the update. Update keeps the bubble over the update's map
 * position each frame. OK, Open and the keyboard confirm keys all report to
 * GameManager.UpdatePanelsManager rather than acting here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class UpdateBubbleController : PooledBehaviour
{
    #region Fields

    private const float VerticalSpacing = 2;
    private const float CardSpacing = 4;

    private static readonly Vector2 SummaryTextSize = new Vector2(380, 60);
    private static readonly Vector2 CardSize = new Vector2(44, 32);
    private static readonly Vector2 OutcomeControlSize = new Vector2(48, 32);
    private static readonly Vector2 CardSectionSize = new Vector2(SummaryTextSize.x, CardSize.y);
    private static readonly Vector2 ButtonSize = new Vector2(80, 24);

    private static readonly Vector2 ButtonSectionSize = new Vector2(380, ButtonSize.y);
    //Make room for card and action buttons in the margins
    private static readonly Vector2 InnerSize = new Vector2(380,
        SummaryTextSize.y + VerticalSpacing + CardSectionSize.y + VerticalSpacing +
        ButtonSectionSize.y);
    private const float InnerWidth = 380;

    private static readonly Vector2 BottomLeftMargin = new Vector2(6, 46);
    private static readonly Vector2 TopRightMargin = new Vector2(4, 4);
    /// <summary>
    /// The inner area is 380 by 120 (60 text + 2 + 32 cards + 2 + 24 buttons). Adding the margins
    /// gives a 390 by 170 bubble, with 46 units kept free below the button row.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(InnerSize.x + BottomLeftMargin.x + TopRightMargin.x,
        InnerSize.y + BottomLeftMargin.y + TopRightMargin.y);

    public static readonly Vector2 ContextButtonSize = new Vector2(24, 24);

    /// <summary>
    /// Sections stack upward from the bottom margin: buttons at y 46, cards at 46 + 24 + 2 = 72,
    /// and summary text at 72 + 32 + 2 = 106. The text's top edge at 166 plus the 4-unit top margin
    /// meets the 170 height. Each rect reads the one declared above it, so these static fields must
    /// stay in this textual order.
    /// </summary>
    private static readonly Rect ButtonSectionRect = new Rect(
        BottomLeftMargin.x,
        BottomLeftMargin.y,
        ButtonSectionSize.x,
        ButtonSectionSize.y);
    private static readonly Rect CardSectionRect = new Rect(
        BottomLeftMargin.x,
        ButtonSectionRect.max.y + VerticalSpacing,
        CardSectionSize.x,
        CardSectionSize.y);
    private static readonly Rect SummaryTextRect = new Rect(
        BottomLeftMargin.x,
        CardSectionRect.max.y + VerticalSpacing,
        SummaryTextSize.x,
        SummaryTextSize.y);
    private static readonly Rect Rect = new Rect(0, 0, Size.x, Size.y);

    /// <summary>
    /// Puts the context icon at the right end of the button row, x = 6 + 380 - 24 = 362, level with
    /// the buttons at y 46.
    /// </summary>
    private static readonly Rect ContextRect = new Rect(
        BottomLeftMargin.x + ButtonSectionSize.x - ContextButtonSize.x,
        BottomLeftMargin.y,
        ContextButtonSize.x,
        ContextButtonSize.y);

    //State

    private GameManager GameManager;
    private VisibleUpdate UpdateView;

    private float ShowRequestTime;

    //Components
    private TextRenderer SummaryTextRenderer;

    private ButtonController OKButton;
    private ButtonController ZoomButton;

    private UpdateContextPanelController UpdateContextPanel;

    private Image ContextImage;
    private RectTransform ContextImageRectTransform;

    /// <summary>
    /// Four card and outcome-control pairs are built once in Awake and reused for every update;
    /// index i in both lists belongs to the same character slot.
    /// </summary>
    private readonly List<CharacterCardController> RelatedCharacterCardList = new List<CharacterCardController>();
    private readonly List<CombinedOutcomeStatusEventControl> EffectControlList = new List<CombinedOutcomeStatusEventControl>();

    #endregion

    #region Lifecycle

    /// <summary>
    /// Builds all child controls once. Per-update content is applied later by
    /// InitializeBubbleController, so nothing here touches GameManager or the update.
    /// </summary>
    private void Awake()
    {
        if (GetComponent<RectTransform>() == null)
        {
            gameObject.AddComponent<RectTransform>();
        }
        UIFactory.SetSize(gameObject, Size);
        UIFactory.SetCustomStretch(gameObject, 0, 0, 0, 0);

        Image backgroundImage = gameObject.AddComponent<Image>();
        UIFactory.SetPositionInFixedParent(gameObject, Rect);
        backgroundImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("updatebubble"));

        //Create summary text
        SummaryTextRenderer = UIFactory.CreateWithComponent<TextRenderer>(gameObject);
        UIFactory.SetPositionInFixedParent(SummaryTextRenderer.gameObject, SummaryTextRect);

        //Setup character cards
        for (int i = 0; i < 4; i++)
        {
            // Cards are taken from the global pool and are handed back in OnDestroy; the outcome
            // controls are created directly.
            CharacterCardController characterCard = MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject);
            RelatedCharacterCardList.Add(characterCard);

            CombinedOutcomeStatusEventControl effectControl = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(gameObject);
            EffectControlList.Add(effectControl);
        }

        //Okay Button
        OKButton = UIFactory.CreateWithComponent<ButtonController>(gameObject);
        // The buttons are centred on the one-third and two-thirds points of the 380-wide row: OK
        // at 6 + 126.7 - 40 ≈ 92.7, Open at 6 + 253.3 - 40 ≈ 219.3.
        UIFactory.SetPositionInFixedParent(OKButton.gameObject, new Rect(
            ButtonSectionRect.x + ((ButtonSectionRect.width / 3) - (ButtonSize.x / 2)),
            ButtonSectionRect.y,
            ButtonSize.x,
            ButtonSize.y));
        OKButton.SetText("OK");
        OKButton.Clicked += OKButton_Clicked;

        //Zoom Button
        ZoomButton = UIFactory.CreateWithComponent<ButtonController>(gameObject);
        UIFactory.SetPositionInFixedParent(ZoomButton.gameObject, new Rect(
            ButtonSectionRect.x + ((ButtonSectionRect.width * 2 / 3) - (ButtonSize.x / 2)),
            ButtonSectionRect.y,
            ButtonSize.x,
            ButtonSize.y));
        ZoomButton.SetText("Open");
        ZoomButton.Clicked += ZoomButton_Clicked;

        // Create Context Image
        ContextImage = UIFactory.CreateWithComponent<Image>("Context image", gameObject);
        UIFactory.SetPositionInFixedParent(ContextImage.gameObject, ContextRect);
        ContextImage.SetConcise(Color.cyan, MainManager.ResourceManager.GetImage("contexttree"));
        ContextImage.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += ContextImage_PointerEntered;

        ContextImageRectTransform = ContextImage.gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Fills the bubble for one update. The layout reads the last related character and indexes the
    /// four prebuilt pairs by character position.
    /// </summary>
    public void InitializeBubbleController(GameManager gameManager, VisibleUpdate updateView)
    {
        GameManager = gameManager;
        UpdateView = updateView;

        SummaryTextRenderer.InitializeTextRenderer(GameManager, TextType.UpdateSummaryText, TextAlignmentOptions.Center, updateView.Summary, TextLinkMode.Active);

        var charList = updateView.RelatedCharacterViewList;

        #region Size Calculation
        // Each slot is a 44-wide card followed by a 48-wide outcome control (92 in all), with 4
        // units between slots. The trailing outcome width is dropped when the last character has
        // no moral act outcome; status events are not checked for this. Example: 3 characters give
        // 3*92 + 2*4 = 284, or 236 when trimmed, so the first card starts at 6 + 190 - 118 = 78.
        float slotSize = CardSize.x + OutcomeControlSize.x;
        float backgroundsWidth = ((charList.Count * slotSize) + (charList.Count - 1) * CardSpacing);
        if (!updateView.MoralActOutcomeList.Any(o => o.Actor == charList[charList.Count - 1]))
        {
            backgroundsWidth -= OutcomeControlSize.x;
        }

        Vector2 XYOfFirstCardGroup = new Vector2(
            CardSectionRect.x + (CardSectionRect.width / 2) - (backgroundsWidth / 2),
            CardSectionRect.y);
        #endregion

        for (int i = 0; i < charList.Count; i++)
        {
            UIFactory.SetPositionInFixedParent(RelatedCharacterCardList[i].gameObject, new Rect(
                XYOfFirstCardGroup.x + (i * (slotSize + CardSpacing)),
                XYOfFirstCardGroup.y,
                CardSize.x,
                CardSize.y));
            UIFactory.SetPositionInFixedParent(EffectControlList[i].gameObject, new Rect(
                XYOfFirstCardGroup.x + (i * (slotSize + CardSpacing)) + CardSize.x,
                XYOfFirstCardGroup.y,
                OutcomeControlSize.x,
                OutcomeControlSize.y));
            RelatedCharacterCardList[i].gameObject.SetActive(true);
            RelatedCharacterCardList[i].InitializeCharacterCardController(GameManager,
                true,
                true, true, true);
            RelatedCharacterCardList[i].SetCharacter(charList[i]);

            EffectControlList[i].gameObject.SetActive(true);
            EffectControlList[i].InitializeCombinedOutcomeStatusEventControl(GameManager, OutcomeControlSize);
            // Pooled lists collect only this slot's character's moral act outcomes and status
            // events, matched by reference. The using blocks return the lists to the pool right
            // after Set.
            using (var pooledMoralActList = Telmetra.StarDynasties.Engine.Memory.Collections.PooledList<MoralActOutcomeView>.Get(updateView.MoralActOutcomeList.Count))
            using (var pooledStatusList = Telmetra.StarDynasties.Engine.Memory.Collections.PooledList<Telmetra.StarDynasties.Engine.Simulation.SocialStatus.SocialStatusEventView>.Get(updateView.StatusEventList.Count))
            {
                for (int j = 0; j < updateView.MoralActOutcomeList.Count; j++)
                {
                    if (updateView.MoralActOutcomeList[j].Actor == charList[i])
                    {
                        pooledMoralActList.Add(updateView.MoralActOutcomeList[j]);

                    }
                }
                for (int j = 0; j < updateView.StatusEventList.Count; j++)
                {
                    if (updateView.StatusEventList[j].Character == charList[i])
                    {
                        pooledStatusList.Add(updateView.StatusEventList[j]);
                    }
                }
                EffectControlList[i].Set(pooledMoralActList, pooledStatusList);
            }
        }

        // Hides pairs left active by an earlier update that had more characters.
        for (int i = charList.Count; i < 4; i++)
        {
            RelatedCharacterCardList[i].gameObject.SetActive(false);
            EffectControlList[i].gameObject.SetActive(false);
        }

        ContextImage.gameObject.SetActive(UpdateView.HasContext);

        // Running Update once here places the bubble at the update's screen position before the
        // first frame.
        Update();
        GameManager.EntityViewManager.MoveCamera(UpdateView);
    }

    /// <summary>
    /// Converts the update's world position to a screen point through the map camera, then divides
    /// by the UI scale multiplier to get canvas units. Shifting left by half the width (195)
    /// centres the bubble horizontally on that point.
    /// </summary>
    private void Update()
    {
        ((RectTransform)transform).anchoredPosition = RectTransformUtility.WorldToScreenPoint(GameManager.MapManager.Camera,
            UpdateView.Location.GetPosition()) / MainManager.UIScaleManager.ScaleMultiplier
                                                       - new Vector2(Size.x / 2, 0);

        // Keyboard confirm is ignored while the feedback form is open, so Space or Enter typed
        // there does not reach the update panels manager.
        if (!MainManager.IsShowingFeedbackForm())
        {
            if (Input.GetKeyDown(KeyCode.Space) ||
                Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                GameManager.UpdatePanelsManager.CurrentBubble_OKButtonClicked();
            }
        }
    }

    /// <summary>
    /// Returns the four pooled character cards taken in Awake to the global pool.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        for (int i = 0; i < RelatedCharacterCardList.Count; i++)
        {
            MainManager.GlobalObjectPool.Release(RelatedCharacterCardList[i]);
        }
    }

    #endregion

    #region UIEvents

    /// <summary>
    /// Creates a new context panel on the main canvas each time the pointer enters the icon, and
    /// places it at the icon's top-left corner.
    /// </summary>
    private void ContextImage_PointerEntered(object sender, PointerEventData eventData)
    {
        UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.MainUICanvas);
        UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, UpdateView.Graph, UpdateView);
        
        var size = UpdateContextPanel.ActualSize;
        // Collect real world corners on context image's rect
        Vector3[] worldCorners = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1 is the
        // icon's top-left corner.
        ContextImageRectTransform.GetWorldCorners(worldCorners);
        
        // Corner coordinates are divided by the scale multiplier to get canvas units. x is clamped
        // to 0..ScaledScreenWidth minus the panel width. y is negative, measured down from the
        // canvas top, and is clamped between -(ScaledScreenHeight - panel height) and 0. Example:
        // screen width 1920, panel width 400 and corner x 1800 give x = 1520.
        Vector2 position = new Vector2( // Convert 4k position to user's ui position
            Math.Max(0, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - size.x, (worldCorners[1].x/MainManager.UIScaleManager.ScaleMultiplier) - 1)), // Calculate x position within screen boundaries
            Math.Min(0, Math.Max(((MainManager.UIScaleManager.ScaledScreenHeight*-1) + size.y), (-1 * ((RectTransform)GameManager.MainUICanvas.transform).rect.height) + (worldCorners[1].y/MainManager.UIScaleManager.ScaleMultiplier)))); // Calculate y position within screen boundaries
    
        UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = position;
    }

    /// <summary>
    /// Both buttons only forward to the update panels manager's current-bubble handlers, the same
    /// path the keyboard confirm takes in Update.
    /// </summary>
    private void OKButton_Clicked(object sender, PointerEventData eventData)
    {
        GameManager.UpdatePanelsManager.CurrentBubble_OKButtonClicked();
    }

    private void ZoomButton_Clicked(object sender, PointerEventData eventData)
    {
        GameManager.UpdatePanelsManager.CurrentBubble_ZoomButtonClicked();
    }

    #endregion
}
