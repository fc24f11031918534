/*
 * Shows the "All Actions" window, with a fixed message band and a drill-down list of actions
 * underneath it. The window closes itself whenever the action manager disables interaction, for
 * example after an action is submitted. Its BACK button steps up one level of the list at a time
 * and only accepts the click at the root level.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;

internal class ActionsPanelController : TopLevelWindowController
{
    /// <summary>
    /// Fixed panel size; its width is also the label band's width.
    /// </summary>
    private static readonly Rect PanelRect = new Rect(0f, 0f, 636f, 720f);
    private TextRenderer Label;
    private RevisedActionListController ActionListController;
    private Rect ActionListRect;

    protected override void Awake()
    {
        base.Awake();
        IsDarkBackground = true;
        SetTitle("All Actions");
        OKButtonText = "BACK";
        Label = TextRenderer.CreateWithinContainer(Content);
        ActionListController = UIFactory.CreateWithComponent<RevisedActionListController>(Content);
        UIFactory.SetSize(gameObject, PanelRect.width, PanelRect.height);
    }

    public void InitializeActionsPanelController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);
        Label.InitializeTextRenderer(gameManager, TextType.UI_BODY, TextAlignmentOptions.Left, LazyText.Get(Parameters.GetString("UI.AllActionsPanel.Message")), TextLinkMode.Inactive);
        Label.margin = new Vector4(8f, 8f, 8f, 8f);
        // The list width is ActionListRect's width minus 20, and OnRectTransformDimensionsChange
        // computes ActionListRect.
        ActionListController.InitializeRevisedActionListController(gameManager, null, ActionListRect.width - 20f);
        GameManager.ActionManager.InteractionDisabled += new System.Action(ActionManager_InteractionDisabled);
    }

    /// <summary>
    /// Runs on every disable of acting, such as DoAction or EndTurn, so the panel does not stay
    /// open while the game processes a command.
    /// </summary>
    private void ActionManager_InteractionDisabled()
    {
        OnClosed();
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        // The label takes a 68-unit band starting at ContentSize.y - 68; for a content height of
        // 600, it spans 532 to 600.
        Rect labelRect = new Rect(-TopLevelWindowController.Margin.x, ContentSize.y - 68f, PanelRect.width, 68f);
        UIFactory.SetPositionInFixedParent(Label.ContainerObject, labelRect);
        // The list gets the remaining height, 532 in that example, widened by the right margin.
        ActionListRect = new Rect(0f, 0f, ContentSize.x + TopLevelWindowController.Margin.z, ContentSize.y - 68f);
        UIFactory.SetPositionInFixedParent(ActionListController.gameObject, ActionListRect);
    }

    public override void UpdateContents()
    {
        ActionListController.Refresh();
    }

    /// <summary>
    /// Returning true accepts the click only at the root level; below it, the click just drills up
    /// one level.
    /// </summary>
    protected override bool OnOKButtonClicked()
    {
        if (ActionListController.IsRootLevel())
        {
            return true;
        }
        ActionListController.DrillUp();
        return false;
    }
}
