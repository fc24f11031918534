/*
 * Builds a confirmation dialog showing a fixed "Are you Sure?" heading, the title of a character
 * action and that action's best moral outcomes, and reports the answer through the YesClicked and
 * NoClicked events. Awake creates every child object once.
 * InitializeAreYouSureModalPanelController must run after it to fill in the action label and
 * outcome control for one action. The Yes button raises YesClicked, while the No button or a click
 * anywhere outside the visible panel raises NoClicked. OnPoolRelease drops all subscribers so the
 * instance starts empty when reused.
 */
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views.Events;
using Telmetra.StarDynasties.Engine.UI; 
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Views;

internal class AreYouSureModalPanelController : PooledBehaviour
{
    private const float Width = 480;
    private const float Margin = 4;
    private const float Spacing = 2;

    private static Vector2 AreYouSureLabelSize = new Vector2(400, 24);
    private static Vector2 ActionLabelSize = new Vector2(400, 64);
    private static Vector2 OutcomeControlSize = new Vector2(64, 32);
    private static Vector2 ButtonSize = new Vector2(100, 24);
    /// <summary>
    /// Height is the stacked element heights plus margins and gaps: 4 + 24 + 2 + 64 + 2 + 32 + 2 +
    /// 24 + 4 = 158, with width fixed at 480.
    /// </summary>
    private static Vector2 Size = new Vector2(480, Margin + AreYouSureLabelSize.y + Spacing + ActionLabelSize.y + Spacing + OutcomeControlSize.y + Spacing + ButtonSize.y + Margin);
    /// <summary>
    /// The rects below stack upward from the buttons, each starting at the previous one's yMax plus
    /// Spacing: buttons at y 4, outcome control at 30, action label at 64 and heading at 130,
    /// ending at 154 so the top margin brings it to 158. Each is centred on x 160, 320 or 240; the
    /// Yes button, for example, starts at 160 - 50 = 110.
    /// </summary>
    private static Rect YesButtonRect = new Rect(160 - ButtonSize.x / 2, Margin, ButtonSize.x, ButtonSize.y);
    private static Rect NoButtonRect = new Rect(320 - ButtonSize.x / 2, Margin, ButtonSize.x, ButtonSize.y);
    private static Rect OutcomeControlRect = new Rect(240 - OutcomeControlSize.x / 2, YesButtonRect.yMax + Spacing, OutcomeControlSize.x, OutcomeControlSize.y);
    private static Rect ActionLabelRect = new Rect(240 - ActionLabelSize.x / 2, OutcomeControlRect.yMax + Spacing, ActionLabelSize.x, ActionLabelSize.y);
    private static Rect AreYouSureLabelRect = new Rect(240 - AreYouSureLabelSize.x / 2, ActionLabelRect.yMax + Spacing, AreYouSureLabelSize.x, AreYouSureLabelSize.y);
    
    private static LazyText AreYouSureText = LazyText.Get("Are you Sure?");
    
    private TextRenderer AreYouSureLabel;
    private TextRenderer ActionLabel;
    private SimpleOutcomeControl OutcomeControl;
    private ButtonController YesButton;
    private ButtonController NoButton;
    
    public event Action<AreYouSureModalPanelController> YesClicked;
    public event Action<AreYouSureModalPanelController> NoClicked;

    void Awake()
    {
        name = "Are You Sure? Window (Uninitialized)";

        if (gameObject.GetComponent<RectTransform>() == null) gameObject.AddComponent<RectTransform>();
        UIFactory.SetCustomStretch(gameObject, 0, 0, 1, 1);
		
		// Created before the visible panel so it comes earlier in the sibling order. The visible
		// panel then renders over it and takes clicks on its own area, leaving this full-size
		// layer to catch clicks everywhere else.
		GameObject outsidePanel = UIFactory.CreateEmpty("Outside Panel", gameObject);
        UIFactory.SetCustomStretch(outsidePanel, 0, 0, 1, 1);

        // A fully transparent Image is still a raycast target in Unity UI, so this layer receives
        // pointer clicks without being seen.
        outsidePanel.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        outsidePanel.AddComponent<PointerClickHandler>().PointerClicked += OutsidePanel_PointerClicked;
		
		GameObject visiblePanel = UIFactory.CreateEmpty("Visible Panel", gameObject);
        UIFactory.SetSize(visiblePanel, Size);
        UIFactory.SetAtMidpoint(visiblePanel, 0, 0);

        UIFactory.AddTooltipBackground(visiblePanel);
        UIFactory.AddBorder(visiblePanel, false);

        AreYouSureLabel = TextRenderer.CreateWithinContainer(visiblePanel);
        UIFactory.SetPositionInFixedParent(AreYouSureLabel.ContainerObject, AreYouSureLabelRect);

        ActionLabel = TextRenderer.CreateWithinContainer(visiblePanel);
        UIFactory.SetPositionInFixedParent(ActionLabel.ContainerObject, ActionLabelRect);

        // The heading text never changes, so it is set here without a GameManager; the action
        // label waits for the initializer.
        AreYouSureLabel.InitializeTextRenderer(null, TextType.TooltipMajorHeading, TextAlignmentOptions.Center, AreYouSureText, TextLinkMode.Inactive, default(Color?));

        OutcomeControl = UIFactory.CreateWithComponent<SimpleOutcomeControl>(visiblePanel);
        UIFactory.SetPositionInFixedParent(OutcomeControl.gameObject, OutcomeControlRect);

        YesButton = UIFactory.CreateWithComponent<ButtonController>(visiblePanel);
        YesButton.SetText("Yes");
        UIFactory.SetPositionInFixedParent(YesButton.gameObject, YesButtonRect);
        YesButton.Clicked += YesButton_Clicked;

        NoButton = UIFactory.CreateWithComponent<ButtonController>(visiblePanel);
        NoButton.SetText("No");
        UIFactory.SetPositionInFixedParent(NoButton.gameObject, NoButtonRect);
        NoButton.Clicked += NoButton_Clicked;
    }

    /// <summary>
    /// Only the action-specific parts are set here, so an instance can be initialized again for
    /// another action without rebuilding its children.
    /// </summary>
    public void InitializeAreYouSureModalPanelController(GameManager gameManager, CharacterActionView actionView)
    {
        ActionLabel.InitializeTextRenderer(gameManager, TextType.TooltipHeading, TextAlignmentOptions.Center, actionView.Title, TextLinkMode.Active, default(Color?));
        // Passes OutcomeControlSize (64 by 32) and half its height, 16, to the outcome control
        // before filling it with the action's outcomes.
        OutcomeControl.InitializeSimpleOutcomeControl(gameManager, OutcomeControlSize, OutcomeControlSize.y / 2, true, true);
        OutcomeControl.Set(actionView.BestMoralActOutcomes);
    }

    /// <summary>
    /// With both events cleared, a pooled instance that is handed out again raises nothing until
    /// its new owner subscribes.
    /// </summary>
    public override void OnPoolRelease()
    {
        YesClicked = null;
        NoClicked = null;
    }

    void YesButton_Clicked(object sender, PointerEventData eventData)
    {
        if (YesClicked != null) YesClicked(this);
    }

    void NoButton_Clicked(object sender, PointerEventData eventData)
    {
        if (NoClicked != null) NoClicked(this);
    }

    /// <summary>
    /// A click on the transparent outside layer counts as answering No, so callers handle dismissal
    /// and refusal the same way.
    /// </summary>
    void OutsidePanel_PointerClicked(object sender, PointerEventData eventData)
    {
        if (NoClicked != null) NoClicked(this);
    }
}
