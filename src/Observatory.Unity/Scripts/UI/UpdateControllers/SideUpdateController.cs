/*
 * Shows one update in a side panel at the right edge of the screen: a title, a cropped scene
 * image, an optional scrolling description, and either an OK/Details button pair or a list of
 * decision choices. Awake builds the widget tree once and hides the object.
 * InitializeSideUpdateController must run before SetUpdate, because SetUpdate and the Details
 * handler use the GameManager and container it stores. SetUpdate places the parts in order,
 * buttons or choices first and the title last, each at a running y offset whose total becomes the
 * foreground height. Horizontal drags move the panel through DragOffset, which SetUpdate reuses so
 * the dragged position is kept.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class SideUpdateController : ExtendedBehaviour, IUpdatePanelController, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private GameManager GameManager;
    private IUpdateBoxContainer FragmentedUpdatePanelController;

    private VisibleUpdate VisibleUpdate;
    private DecisionView Decision;

    /// <summary>
    /// Child of Foreground stretched to fill it; OnEnable and OnDisable switch it along with the
    /// panel.
    /// </summary>
    private GameObject BackgroundObject;

    private GameObject Foreground;

    private TextRenderer TitleText;

    private GameObject SceneImageContainer;
    private Image SceneImage;

    private GameObject DescriptionContainer;
    private ScrollViewController UpdateDescriptionScroll;
    private TextRenderer DescriptionText;

    private ButtonController OKButton;
    private ButtonController MoreButton;

    private UpdateChoiceListController ChoiceListController;

    public event Action OKButtonClicked;
    public event Action ChoiceSelected;

    public const float Width = 400f;
    private const float Padding = 2f;
    /// <summary>
    /// 400 minus 2 px of padding on each side gives 396 px for every content element.
    /// </summary>
    private const float ContentWidth = Width - Padding * 2;
    private static readonly Vector2 ContentPos = new Vector2(Padding, Padding);

    private const float SceneImageHeight = 222.75f;
    /// <summary>
    /// The image is drawn 222.75 tall inside a masked container only 170 tall, so part of it is
    /// cropped.
    /// </summary>
    private const float TruncatedSceneImageHeight = 170f;

    private const float VerticalSpacing = 2f;
    private const float MaxDescHeight = 160f;

    private static readonly Vector2 OKButtonSize = new Vector2(100f, 24f);
    private const float ButtonSpacing = 16f;

    /// <summary>
    /// Horizontal drag in pixels, summed over all drags, added to the panel's x of Screen.width -
    /// Width; negative values move it left.
    /// </summary>
    public float DragOffset { get; private set; }

    private void Awake()
    {
        Foreground = UIFactory.CreateEmpty("Foreground", gameObject);
        BackgroundObject = UIFactory.CreateEmpty("Background", Foreground);
        UIFactory.AddGeneralBackground(BackgroundObject);

        UIFactory.AddBorder(BackgroundObject);
        UIFactory.SetCustomStretch(BackgroundObject, 0, 0, 1, 1);

        UIFactory.AddBorder(Foreground);

        TitleText = TextRenderer.CreateWithinContainer(Foreground);

        SceneImageContainer = UIFactory.CreateEmpty("Masked Scene Image", Foreground);
        SceneImageContainer.AddComponent<RectMask2D>();

        SceneImage = UIFactory.CreateWithComponent<Image>(SceneImageContainer);
        // Offset -26.375 with a height of 222.75 in a 170 px RectMask2D container crops 26.375 px
        // from each end: 222.75 - 26.375 - 170 = 26.375.
        UIFactory.SetPositionInFixedParent(SceneImage.gameObject, new Rect(0, -26.375f, ContentWidth, SceneImageHeight));

        UpdateDescriptionScroll = ScrollViewController.Create(Foreground);
        DescriptionContainer = UpdateDescriptionScroll.gameObject;
        UpdateDescriptionScroll.SetBackgroundColor(UIFactory._TextBackgroundColor);

        // The holder is anchored to the top and stretched horizontally. With 6 px layout padding
        // and a vertical ContentSizeFitter, it grows to the text's preferred height, so the scroll
        // view can scroll it.
        var descriptionContentHolder = UIFactory.CreateEmpty("Content");
        var contentRect = (RectTransform)descriptionContentHolder.transform;
        contentRect.anchorMin = new Vector2(0f, 1f);
        contentRect.anchorMax = new Vector2(1f, 1f);
        contentRect.pivot = new Vector2(0f, 1f);
        contentRect.offsetMin = new Vector2(0f, 0f);
        contentRect.offsetMax = new Vector2(0f, 0f);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(descriptionContentHolder, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true, true, true, 0f);

        DescriptionText = UIFactory.CreateWithComponent<TextRenderer>(descriptionContentHolder);

        UpdateDescriptionScroll.SetContents(descriptionContentHolder);

        UIFactory.SetCustomStretch(descriptionContentHolder, 0, 0, 1, 1);
        UIFactory.AddContentSizeFitter(descriptionContentHolder, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        OKButton = UIFactory.CreateEmpty(Foreground).AddComponent<ButtonController>();
        OKButton.SetText("OK");
        OKButton.Clicked += OkButton_Clicked;

        MoreButton = UIFactory.CreateEmpty(Foreground).AddComponent<ButtonController>();
        MoreButton.SetText("Details");
        MoreButton.Clicked += MoreButton_Clicked;

        ChoiceListController = UIFactory.CreateWithComponent<UpdateChoiceListController>(Foreground);
        UIFactory.SetPositionFromBottomLeft(ChoiceListController.gameObject, 0, 0);

        // The panel starts hidden and appears only when SetUpdate activates it.
        gameObject.SetActive(false);
    }

    public void InitializeSideUpdateController(GameManager gameManager, IUpdateBoxContainer fragmentedUpdatePanelController)
    {
        this.GameManager = gameManager;
        this.FragmentedUpdatePanelController = fragmentedUpdatePanelController;

        TitleText.InitializeTextRenderer(this.GameManager, TextType.UpdateTitle, TextAlignmentOptions.Center, null, TextLinkMode.Active);
        DescriptionText.InitializeTextRenderer(gameManager, TextType.UpdateText, TextAlignmentOptions.Left, null, TextLinkMode.Active);
    }

    private void OnEnable()
    {
        if (BackgroundObject != null)
        {
            BackgroundObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (BackgroundObject != null)
        {
            BackgroundObject.SetActive(false);
        }
    }

    public void SetUpdate(VisibleUpdate update, DecisionView decision, bool showOnlyTitle)
    {
        VisibleUpdate = update;
        Decision = decision;

        // The scroll position is reset here, and again after resizing, so each new update opens at
        // the same position.
        UpdateDescriptionScroll.SetPosition(0, 1);

        float y = Padding;

        int choicesPerRow = 0;
        if (decision != null)
        {
            ChoiceListController.gameObject.SetActive(true);
            OKButton.gameObject.SetActive(false);

            // Each choice gets 64 px and at most four rows are sized; for example, 6 choices give
            // 256 px of height and 256 added to y.
            choicesPerRow = Decision.GetChoices().Count();
            UIFactory.SetPositionInFixedParent(ChoiceListController.gameObject, new Rect(ContentPos, new Vector2(ContentWidth, 64f * Math.Min(4, choicesPerRow))));
            ChoiceListController.InitializeChoiceListController(GameManager, this, Decision, new Vector2(ContentWidth, 64f));
            y += 64f * Math.Min(4, choicesPerRow);
        }
        else
        {
            ChoiceListController.gameObject.SetActive(false);
            OKButton.gameObject.SetActive(true);

            Rect r;
            // In title-only mode with a description, OK moves left to make room for Details. OK
            // spans x 92–192 (2 + 198 - 100 - 8) and Details spans 208–308, leaving a 16 px gap
            // centred on 200. Otherwise OK is centred at x 150–250.
            if(showOnlyTitle && !update.Description.IsEmpty)
            {
                r = new Rect(ContentPos.x + ContentWidth / 2 - OKButtonSize.x - ButtonSpacing / 2, ContentPos.y, OKButtonSize.x, OKButtonSize.y);
            }
            else
            {
                r = new Rect(ContentPos.x + ContentWidth / 2 - OKButtonSize.x / 2, ContentPos.y, OKButtonSize.x, OKButtonSize.y);
            }

            UIFactory.SetPositionInFixedParent(OKButton.gameObject, r);

            y += OKButtonSize.y;
        }

        y += VerticalSpacing;

        // Details appears only when the description is hidden by title-only mode but exists.
        if(!showOnlyTitle || update.Description.IsEmpty)
        {
            MoreButton.gameObject.SetActive(false);
        }
        else
        {
            MoreButton.gameObject.SetActive(true);
            Rect r = new Rect(ContentPos.x + ContentWidth / 2 + ButtonSpacing / 2, ContentPos.y, OKButtonSize.x, OKButtonSize.y);
            UIFactory.SetPositionInFixedParent(MoreButton.gameObject, r);
        }

        if (update.Description.IsEmpty || showOnlyTitle)
        {
            DescriptionContainer.SetActive(false);
        }
        else
        {
            UpdateDescriptionScroll.gameObject.SetActive(true);
            DescriptionText.SetText(update.Description);
            // Wrap width is 396 - 12 - 20 = 364; the 12 matches the layout group's left and right
            // padding of 6 each.
            Vector2 prefValues = DescriptionText.GetPreferredValues(ContentWidth - 12 - 20, 0);
            // Adds the 6 px top and bottom padding and caps the box at 160 px; longer text scrolls
            // inside it.
            var totalDescHeight = Math.Min(prefValues.y + 6f + 6f, MaxDescHeight);
            UIFactory.SetPositionInFixedParent(DescriptionContainer, new Rect(ContentPos.x, y, ContentWidth, totalDescHeight));
            y += totalDescHeight;
            y += VerticalSpacing;
        }

        SceneImage.gameObject.SetActive(true);
        SceneImage.sprite = update.GetSceneSprite();
        UIFactory.SetPositionInFixedParent(SceneImageContainer, new Rect(ContentPos.x, y, ContentWidth, TruncatedSceneImageHeight));
        y += TruncatedSceneImageHeight;
        y += VerticalSpacing;

        // Title-only mode shows Summary instead of Title; the width passed equals ContentWidth.
        TitleText.SetText(showOnlyTitle ? update.Summary : update.Title);
        Vector2 titlePreferred = TitleText.GetPreferredValues(Width - Padding * 2, 0);
        UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, new Rect(ContentPos.x, y, ContentWidth, titlePreferred.y));
        y += titlePreferred.y;
        y += VerticalSpacing;

        // The panel covers the full screen height at the right edge, shifted by any drag so far.
        UIFactory.SetPositionInFixedParent(gameObject, new Rect(Screen.width - Width + DragOffset, 0, Width, Screen.height));

        UIFactory.SetSize(Foreground, new Vector2(Width, y));
        // The bottom is placed at Screen.height/2 - y + 230, so the top edge always sits at
        // Screen.height/2 + 230. For example, on a 1080 px screen with y = 500, the bottom is at
        // 270 and the top at 770.
        UIFactory.SetPositionFromBottomLeft(Foreground, 0, Screen.height / 2f - y + 230);

        UpdateDescriptionScroll.SetPosition(0, 1);
        gameObject.SetActive(true);
    }

    private void OkButton_Clicked(object sender, PointerEventData eventData)
    {
        // Activates the panel and then raises OKButtonClicked for listeners.
        gameObject.SetActive(true);
        OKButtonClicked?.Invoke();
    }

    /// <summary>
    /// Called by the choice list, which receives this controller in SetUpdate. The choice is
    /// written to Decision before ChoiceSelected fires, so listeners see it. Decision is set only
    /// when SetUpdate received a decision.
    /// </summary>
    public void Choice_Selected(DecisionView.ChoiceView choiceView)
    {
        Decision.SetChoice(choiceView);
        ChoiceSelected?.Invoke();
    }

    public void Choice_MousedOver(DecisionView.ChoiceView choiceView)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Only the x component of the drag is used, so the panel slides horizontally; the offset
    /// persists into later SetUpdate calls.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        DragOffset += eventData.delta.x;
        UIFactory.SetPositionInFixedParent(gameObject, new Rect(Screen.width - Width + DragOffset, 0, Width, Screen.height));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Passes the update and decision currently shown to the container's Unbubble.
    /// </summary>
    private void MoreButton_Clicked(object sender, PointerEventData eventData)
    {
        FragmentedUpdatePanelController.Unbubble(VisibleUpdate, Decision);
    }

    public void OkButton_Clicked()
    {
    }

    public void DetailsButton_Clicked()
    {
    }
}
