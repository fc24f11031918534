/*
 * A pooled list row that shows one turn-summary update: a primary character card, a scene image,
 * summary text, up to three secondary character cards and a context button. Awake builds every
 * child once at fixed rects, computed from static layout values that derive from the parent list's
 * width. InitializeLargeUpdateRowController must run before the row is used, and it can run again
 * when the row is reused, because it re-shows or hides each card to suit the new update. Clicking
 * the row opens the update panel and hides the turn summary panel. Hovering the context button
 * fills a context panel that all rows share on the turn controller and places it beside the
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Character;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Its sizes are static, so every row has the same height and the list can lay rows out from Size
/// alone.
/// </summary>
internal class LargeUpdateRowController : PooledBehaviour
{
    //**// Static (Size & Layout)
    // Border
    public const float BorderHeight = 1f;

    // Text
    public const float TextHeight = 48f;
    /// <summary>
    /// RectOffset takes left, right, top, bottom, so rows have only a 4-unit vertical margin and no
    /// side margin.
    /// </summary>
    public static readonly RectOffset Margin = new RectOffset(0, 0, 4, 4);
    public static readonly Vector2 Spacing = new Vector2(4f, 4f);

    //**// Components
    private GameManager GameManager;
    /// <summary>
    /// Holds the shared UpdateContextPanel, and is hidden when the row is clicked.
    /// </summary>
    private RevTurnSummaryController TurnPanelController;
    private TooltipController TooltipController;
    /// <summary>
    /// Stays null until initialization, which is why the click handler checks it.
    /// </summary>
    private VisibleUpdate Update;
    private ReactionCharacterCardController PrimaryCard;
    private Image UpdateImage;
    private TextRenderer SummaryText;
    /// <summary>
    /// Holds the three secondary cards that Awake creates; the cards are reused, never rebuilt.
    /// </summary>
    private List<ReactionCharacterCardController> CardList = new List<ReactionCharacterCardController>();
    private Image ContextImage;
    /// <summary>
    /// Cards are 64 high, with width set by the card aspect ratio.
    /// </summary>
    private static readonly Vector2 CardSize = new Vector2( 64f * ReactionCharacterCardController.AspectRatio, 64f);
    /// <summary>
    /// Height is one text line plus one card row plus spacing, 48 + 64 + 4 = 116, and width keeps
    /// 16:9, about 206, so the image spans both the text and the card bank.
    /// </summary>
    private static readonly Vector2 ImageSize = new Vector2( (48f + CardSize.y + Spacing.y) * 16f / 9f, 48f + CardSize.y + Spacing.y);
    /// <summary>
    /// The primary card is as tall as the image (116), so with Margin, spacing and the border the
    /// row comes to 4 + 116 + 4 + 1 + 4 = 129 high.
    /// </summary>
    private static readonly Vector2 PrimaryCardSize = new Vector2(
        ImageSize.y * 1f * ReactionCharacterCardController.AspectRatio,
        ImageSize.y * 1f);

    // Size of the text field
    private static readonly Vector2 TextSize = new Vector2(
        RevTurnSummaryController.UpdateListRect.width - 20f - Margin.left - Margin.right - ImageSize.x - Spacing.x - PrimaryCardSize.x - Spacing.x,
        48f);

    // Size of the context button
    private static readonly Vector2 ContextSize = new Vector2(32f, 32f);

    // Size of the entire row
    public static readonly Vector2 Size = new Vector2(
        RevTurnSummaryController.UpdateListRect.width - 20f,
        Margin.top + ImageSize.y + Spacing.y + BorderHeight + Margin.bottom);
    // Location/size of the border at the bottom of the row
    private static readonly Rect BorderRect = new Rect(Margin.left, Margin.bottom, Size.x - Margin.left - Margin.right, BorderHeight);

    // Location/size of the primary character
    private static readonly Rect PrimaryCardRect = new Rect(Margin.left, Size.y - Margin.top - PrimaryCardSize.y, PrimaryCardSize.x, PrimaryCardSize.y);

    // Location/size of the image section
    private static readonly Rect ImageRect = new Rect(
        PrimaryCardRect.xMax + Spacing.x,
        BorderRect.yMax + Spacing.y,
        ImageSize.x,
        ImageSize.y);

    // Location/size of the card bank on the right
    private static readonly Rect CardBankRect = new Rect(
        ImageRect.xMax + Spacing.x,
        BorderRect.yMax + Spacing.y,
        (CardSize.x + Spacing.x) * 4, 
        CardSize.y);
    // Location/size of the text on top of the card bank
    
    private static readonly Rect TextRect = new Rect(
        ImageRect.xMax + Spacing.x,
        CardBankRect.yMax + Spacing.y,
        TextSize.x,
        TextSize.y);

    // Location/size of the context button in the top right corner
    private static readonly Rect ContextRect = new Rect(Size.x - ContextSize.x - Margin.right, BorderRect.yMax + Spacing.y, ContextSize.x, ContextSize.y);
    // Awake (upon object creation)
    private void Awake()
    {
        // Rename to identify as unpooled
        name = "Update List View Item (Uninitialized)";

        // Make sure this object has a rect transform
        if (gameObject.GetComponent<RectTransform>() == null)
            gameObject.AddComponent<RectTransform>();

        // Set the size of the overall rect
        UIFactory.SetSize(gameObject, Size.x, Size.y);

        // Instantiate the tooltip controller
        TooltipController = gameObject.AddComponent<TooltipController>();

        // Border setup
        var border = UIFactory.CreateWithComponent<Image>("Border", gameObject);
        // The border sits at Margin.bottom, so these rects treat y as rising from the row's bottom
        // edge.
        UIFactory.SetPositionInFixedParent(border.gameObject, BorderRect);
        border.SetConcise(ColorLibrary.Seperator.ToColor());

        // Primary character card setup
        PrimaryCard = UIFactory.CreateWithComponent<ReactionCharacterCardController>(gameObject);
        UIFactory.SetPositionInFixedParent(PrimaryCard.gameObject, PrimaryCardRect);

        // Update image setup
        UpdateImage = UIFactory.CreateWithComponent<Image>("Update Scene Image", gameObject);
        UIFactory.SetPositionInFixedParent(UpdateImage.gameObject, ImageRect);

        // Text setup
        SummaryText = TextRenderer.CreateWithinContainer(gameObject, ColorLibrary.TextBox.ToColor().SetAlpha(0.35f));
        UIFactory.SetPositionInFixedParent(SummaryText.ContainerObject, TextRect);


        // Card bank setup
        for (var i = 0; i < 3; i++)
        {
            // Card i starts i card-widths plus spacings from the bank's left edge, e.g. i = 2 sits
            // at CardBankRect.x + 2 * (CardSize.x + 4).
            CardList.Add(UIFactory.CreateWithComponent<ReactionCharacterCardController>(gameObject));
            UIFactory.SetPositionInFixedParent(CardList[i].gameObject, new Rect(
                CardBankRect.x + i * (CardSize.x + Spacing.x),
                CardBankRect.y,
                CardSize.x,
                CardSize.y
                ));
            // Stays hidden until initialization shows one card per secondary character.
            CardList[i].gameObject.SetActive(false);
        }

        // Context image setup
        ContextImage = UIFactory.CreateWithComponent<Image>("Context image", gameObject);
        UIFactory.SetPositionInFixedParent(ContextImage.gameObject, ContextRect);
        ContextImage.SetConcise(ColorLibrary.Seperator.ToColor(), MainManager.ResourceManager.GetImage("contexttree"));
        // The context panel opens on hover, not on click, so the click handler on the row handles
        // only opening the update.
        ContextImage.gameObject.AddComponent<PointerEnterHandler>().PointerEntered += ContextImage_PointerEntered;

        // Pointer controller setup
        gameObject.GetAddComponent<PointerClickHandler>().PointerClicked += Row_PointerClicked;

    }
    // Full sequence of events to fill out a new row

    public void InitializeLargeUpdateRowController(GameManager gameManager, RevTurnSummaryController controller, UpdateLogRow row)
    {
        // Set the controller
        TurnPanelController = controller;

        // Set the game manager
        GameManager = gameManager;

        // Set the update
        Update = row.Update;

        // Set up the tooltip controller
        TooltipController.InitializeTooltipController(GameManager);


        // Related characters and their emotional impacts
        var charList = Update.RelatedCharacterViewList;
        // Indexed in parallel with charList, so entry i must describe charList[i].
        var impactList = Update.RelatedCharacterEmotionalImpactList;

        // Generate all character cards
        if (charList.Count == 0)
        {
            // With no characters, the primary card is hidden, the secondary loop below does not
            // run, and the hiding loop starts at 0.
            PrimaryCard.gameObject.SetActive(false);
        }
        else
        {
            PrimaryCard.gameObject.SetActive(true);
            // Secondary cards pass false as the last flag, so the primary card differs from them
            // in that option only.
            PrimaryCard.InitializeReactionCharacterCardController(GameManager, true, true, true, true);
            // Moral outcomes and status events are filtered to those whose actor or character is
            // this card's character.
            PrimaryCard.Set(
                charList[0],
                Update.TimeOccurred,
                impactList[0].AggregateHappiness,
                impactList[0].InitialEmotions.ToList(),
                Update.MoralActOutcomeList.Where(m => m.Actor == charList[0]).ToList(),
                Update.StatusEventList.Where(s => s.Character == charList[0]).ToList()
            );
        }

        UpdateImage.sprite = Update.GetSceneSprite();
        SummaryText.InitializeTextRenderer(GameManager, TextType.Paragraph, TextAlignmentOptions.TopLeft,
            Update.Summary, TextLinkMode.Active, null);
        SummaryText.margin = new Vector4(4f, 4f, 4f, 4f); // Padding for text
        // charList[1..3] fill CardList[0..2], so any character past the fourth is not shown.
        for (var i = 1; i < charList.Count && i <= CardList.Count; i++)
        {
            CardList[i - 1].gameObject.SetActive(true);
            CardList[i - 1].InitializeReactionCharacterCardController(GameManager, true, true, true, false);
            CardList[i - 1].Set(
                charList[i],
                Update.TimeOccurred,
                impactList[i].AggregateHappiness,
                impactList[i].InitialEmotions.ToList(),
                Update.MoralActOutcomeList.Where(m => m.Actor == charList[i]).ToList(),
                Update.StatusEventList.Where(s => s.Character == charList[i]).ToList()
            );
        }
        // Hides cards left over from an earlier use of this pooled row: with 2 characters, card 0
        // is shown and this loop hides cards 1 and 2. Math.Max stops an empty list from starting
        // the loop at -1.
        for (var i = Math.Max( 0,charList.Count - 1); i < CardList.Count; i++)
            CardList[i].gameObject.SetActive(false);

        // Show the context button if the update has context
        ContextImage.gameObject.SetActive(Update.HasContext);

        // Rename to identify as pooled
        name = "Update List View Item";


    }

    /// <summary>
    /// Registered in Awake on the whole row, so a click anywhere on the row lands here.
    /// </summary>
    private void Row_PointerClicked(object sender, PointerEventData eventData)
    {
        // Ignores clicks that come before the row has been initialized.
        if (Update != null)
        {
            GameManager.UpdatePanelsManager.Show(Update, null);
            // Closes the turn summary panel once the selected update's panel is open.
            TurnPanelController.gameObject.SetActive(false);
        }
    }

    private void ContextImage_PointerEntered(object sender, PointerEventData eventData)
    {
        Debug.Log("Triggered context");
        // Created lazily on first hover and stored on the turn controller, so every row reuses one
        // panel.
        if (TurnPanelController.UpdateContextPanel == null)
            TurnPanelController.UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.TopLevelWindowsCanvas);
        // Reinitialized on every hover, so the shared panel shows this row's update graph.
        TurnPanelController.UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, Update.Graph, Update);
        // Read after initialization and used below to keep the panel inside the screen.
        var actualSize = TurnPanelController.UpdateContextPanel.ActualSize;
        // Display next to the button
        var worldCorners = new Vector3[4];
        // Corner 1, the button's top-left, is the anchor point for the panel.
        ContextImage.GetComponent<RectTransform>().GetWorldCorners(worldCorners);
        /*BottomLeft = [0]
        TopLeft = [1]
        TopRight = [2]
        BottomRight = [3]*/
        var panelPosition = new Vector2(
            Math.Max(0f, Math.Min(MainManager.UIScaleManager.ScaledScreenWidth - actualSize.x, worldCorners[1].x / MainManager.UIScaleManager.ScaleMultiplier - 1f)),
            Math.Min(0f, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1f + actualSize.y, -1f * ((RectTransform)GameManager.MainUICanvas.transform).rect.height + worldCorners[1].y / MainManager.UIScaleManager.ScaleMultiplier)));

        // x is the button's top-left x divided by the UI scale minus 1, clamped to 0 through
        // ScaledScreenWidth minus panel width; e.g. a screen 1920 wide, a panel 600 wide and a
        // corner at 1700 give min(1320, 1699) = 1320. y is the scaled corner y minus the main
        // canvas height, so it is a negative offset from the top, kept between -ScaledScreenHeight
        // plus panel height and 0 so the panel stays on screen.
        TurnPanelController.UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = panelPosition;
    }
}
