/*
 * Builds a fixed-size control panel that shows the player's action points and holds three buttons:
 * choose action, recent events and end turn. Awake creates the children and wires their click
 * handlers. InitializeStrategyPanelController must run afterwards, because it links the panel to
 * the game manager, trims the layout for story mode and fills in the first text. UpdateContents
 * refreshes the action point readout and its tooltip. The actions panel is created on first use
 * and then reused.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;

internal class StrategyPanelController : GalaxyUpdateLinkedBehaviour
{
    public static readonly Vector2 PanelOffsetTopRight = new Vector2(0f, -34f);
    public static readonly Vector2 PanelSize = new Vector2(160f, 110f);
    private static readonly Rect PanelRect = new Rect(0f, 0f, PanelSize.x, PanelSize.y);

    /// <summary>
    /// Rows stack downward at y 4, 30, 56 and 82, each 24 high with a 2 pixel gap, and are inset 4
    /// on each side, giving a width of 152. The last row ends at 106, inside the 110 panel height.
    /// </summary>
    private static readonly Rect APTextRect = new Rect(4f, 4f, PanelRect.width - 8f, 24f);
    private static readonly Rect ActionsButtonRect = new Rect(4f, 30f, PanelRect.width - 8f, 24f);
    private static readonly Rect TurnSummaryButtonRect = new Rect(4f, 56f, PanelRect.width - 8f, 24f);
    private static readonly Rect EndTurnButtonRect = new Rect(4f, 82f, PanelRect.width - 8f, 24f);

    public static readonly Vector2 PanelSizeInStoryMode = new Vector2(160f, 32f);
    private static readonly Rect PanelRectInStoryMode = new Rect(0f, 0f, PanelSize.x, PanelSize.y);
    private static readonly Rect TurnSummaryButtonRectInStoryMode = new Rect(4f, 4f, PanelRectInStoryMode.width - 8f, 24f);

    private TooltipController TooltipController;

    private ButtonController AllActionsButton;
    private ButtonController EndTurnButton;
    private ButtonController VictoryButton;
    private TextRenderer AP;
    private ButtonController TurnSummaryButton;
    private ActionsPanelController ActionsPanel;

    private void Awake()
    {
        name = "Strategy Control";

        TooltipController = gameObject.AddComponent<TooltipController>();

        UIFactory.AddGeneralBackground(gameObject);
        // Prototype UI anchors the panel to the bottom right corner. Otherwise it sits 34 pixels
        // below the top right corner.
        if (Settings.UIType == Settings.UITypeSetting.Prototype)
        {
            UIFactory.SetPositionFromBottomRight(gameObject, 0f, 0f);
        }
        else
        {
            UIFactory.SetPositionFromTopRight(gameObject, PanelOffsetTopRight.x, PanelOffsetTopRight.y);
        }
        UIFactory.SetSize(gameObject, PanelSize.x, PanelSize.y);

        EndTurnButton = UIFactory.CreateWithComponent<ButtonController>(gameObject);
        UIFactory.SetPositionInFixedParent(EndTurnButton.gameObject, EndTurnButtonRect);
        EndTurnButton.SetText("End Turn");
        EndTurnButton.Clicked += EndTurnButton_Clicked;

        AP = TextRenderer.CreateWithinContainer(gameObject, UIFactory._TextBackgroundColor);
        UIFactory.SetPositionInFixedParent(AP.ContainerObject, APTextRect);

        // The children are placed by fixed rectangles, so creation order does not decide where
        // they appear.
        TurnSummaryButton = UIFactory.CreateEmpty(gameObject).AddComponent<ButtonController>();
        UIFactory.SetPositionInFixedParent(TurnSummaryButton.gameObject, TurnSummaryButtonRect);
        TurnSummaryButton.SetText("Recent Events");
        TurnSummaryButton.Clicked += TurnSummaryButton_Clicked;

        AllActionsButton = UIFactory.CreateWithComponent<ButtonController>(gameObject);
        UIFactory.SetPositionInFixedParent(AllActionsButton.gameObject, ActionsButtonRect);
        AllActionsButton.SetText("Choose Action");
        AllActionsButton.Clicked += AllActionsButton_Clicked;
    }

    public void InitializeStrategyPanelController(GameManager gameManager)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

        // This reads GameManager through the property rather than the parameter, so the linking
        // call above has to come first.
        TooltipController.InitializeTooltipController(GameManager);

        // In story mode only the recent events button stays visible. The panel shrinks to 32 high
        // and the button moves into the top slot at y 4.
        if (GameManager.Game.IsInStoryMode)
        {
            EndTurnButton.gameObject.SetActive(false);
            AP.ContainerObject.SetActive(false);
            AllActionsButton.gameObject.SetActive(false);
            UIFactory.SetSize(gameObject, PanelSizeInStoryMode.x, PanelSizeInStoryMode.y);
            UIFactory.SetPositionInFixedParent(TurnSummaryButton.gameObject, TurnSummaryButtonRectInStoryMode);
        }
        else
        {
            AP.InitializeTextRenderer(gameManager, TextType.InspectionPanelTitle, TextAlignmentOptions.Center, null, TextLinkMode.Active, null, null, true);
        }

        UpdateContents();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void UpdateContents()
    {
        var ap = GameManager.Game.GalaxyView.PlayerCharacter.ActionPoints;
        // The icon is enlarged and shifted down to line up with the number. For 5 points and a
        // modifier of 3, the text after the icon reads "5 (+3)". A modifier of -2 gives "5 (-2)",
        // because negative numbers already carry their sign.
        var text = LazyText.Get("<size=150%><voffset=-0.25em>", GalaxyView.APIconElement, "</voffset></size>  ");
        text.Append(GameManager.Game.GalaxyView.PlayerCharacter.ActionPoints);
        var modifier = GameManager.Game.GalaxyView.PlayerCharacter.APModifierThisTurn;
        if (modifier != 0) text.Append(" (" + (modifier > 0 ? "+" : string.Empty) + modifier + ")");
        AP.SetText(text);

        TooltipController.SetTooltipText(AP.ContainerObject, GameManager.Game.GalaxyView.PlayerCharacter.ActionPointsBreakdown);
    }

    public void DisableInteraction()
    {
        // This must run before the button is disabled. ActionsPanel_Closed re-enables the choose
        // action button, so calling it afterwards would leave that button active.
        ActionsPanel_Closed();
        AllActionsButton.SetStatus(false);
        EndTurnButton.SetStatus(false);
        TurnSummaryButton.SetStatus(false);
    }

    public void EnableInteraction()
    {
        AllActionsButton.SetStatus(true);
        EndTurnButton.SetStatus(true);
        TurnSummaryButton.SetStatus(true);
    }

    private void AllActionsButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The panel is built once and reused, but it is re-initialized on every open.
        if (ActionsPanel == null) ActionsPanel = UIFactory.CreateWithComponent<ActionsPanelController>(gameObject);
        ActionsPanel.gameObject.SetActive(true);
        ActionsPanel.InitializeActionsPanelController(GameManager);
        // The button stays disabled while the panel is open. ActionsPanel_Closed turns it back on.
        AllActionsButton.SetStatus(false);
    }

    private void TurnSummaryButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        GameManager.TopLevelWindowsManager.Show(GameManager.TurnSummaryController);
    }

    private void EndTurnButton_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        GameManager.ActionManager.EndTurn();
    }

    private void ActionsPanel_Closed()
    {
        // The panel is null if it has never been opened, for example when interaction is disabled
        // before any click.
        if (ActionsPanel != null) ActionsPanel.gameObject.SetActive(false);
        AllActionsButton.SetStatus(true);
    }
}
