/*
 * Builds the tab that lists actions tied to one entity and covers them with a message while acting
 * is disabled. Awake creates a separator line, a RevisedActionListController and an overlay text
 * inside the main panel. InitializeInternalPanel sets the title and subscribes to the action
 * manager's InteractionDisabled event, and OnDestroy and OnPoolRelease unsubscribe from it.
 * SetEntity lays out the children for the panel size, fills the list for the entity and then shows
 * or hides the overlay.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>
/// Tab that shows the actions related to a single entity.
/// </summary>
internal class ContextualActionsTabController :
    ExternalSubPanelController,
    TabbedSubPanelsController.IInternalSubPanel
{
    #region Fields (3) 

    private Image Seperator;
    private RevisedActionListController ActionList;
    private TextRenderer CannotActText;

    #endregion Fields 

    #region Methods (7) 

    // Protected Methods (1) 

    /// <inheritdoc/>
    protected override void Awake()
    {
        base.Awake();

        this.Seperator = UIFactory.CreateWithComponent<Image>("Seperator", this.MainPanel.gameObject);
        this.Seperator.color = ColorLibrary.Seperator.ToColor();

        this.ActionList = UIFactory.CreateWithComponent<RevisedActionListController>(this.MainPanel.gameObject);

        // Overlay for the disabled state, created with a 75%-opaque black color and shown only by
        // ShowDisabledOverlayIfRelevant.
        this.CannotActText = TextRenderer.CreateWithinContainer(this.MainPanel.gameObject, new Color(0f, 0f, 0f, 0.75f));
    }

    // Public Methods (4) 

    public void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea)
    {
        // No entity is passed here; SetEntity supplies it later.
        this.InitializeExternalSubPanelController(gameManager, null, drawArea.ToUISize());
        this.SetTitle(
            LazyText.Get("Actions"),
            LazyText.Get(
                "These are the actions that you can take that are directly related to ",
                entity,
                Environment.NewLine + Environment.NewLine + "You can bring up this list by <v>Right-Click</v>-ing on an object without focusing on them!"),
            null);

        // Removed again in OnDestroy and OnPoolRelease, so a destroyed or pooled tab stops
        // reacting to the event.
        this.GameManager.ActionManager.InteractionDisabled += this.ActionManager_InteractionDisabled;
    }

    /// <inheritdoc/>
    public override void OnDestroy()
    {
        // GameManager is null when the tab was never initialized, and then there is nothing to
        // unsubscribe.
        if (this.GameManager != null)
        {
            this.GameManager.ActionManager.InteractionDisabled -= this.ActionManager_InteractionDisabled;
        }

        base.OnDestroy();
    }

    /// <inheritdoc/>
    public override void OnPoolRelease()
    {
        if (this.GameManager != null)
        {
            this.GameManager.ActionManager.InteractionDisabled -= this.ActionManager_InteractionDisabled;
        }

        base.OnPoolRelease();
    }

    /// <inheritdoc/>
    public override void SetEntity(EntityView entity)
    {
        base.SetEntity(entity);

        // For a 300 x 200 panel the separator is a 1-high line at (0, 199) and 306 wide, and the
        // list is 326 x 198; the cells get the 306 width.
        UIFactory.SetPositionInFixedParent(this.Seperator.gameObject, new Rect(0f, this.MainPanelSize.y - 1f, this.MainPanelSize.x + 6f, 1f));
        UIFactory.SetPositionInFixedParent(this.ActionList.gameObject, new Rect(0f, 0f, this.MainPanelSize.x + 26f, this.MainPanelSize.y - 2f));
        this.ActionList.InitializeRevisedActionListController(this.GameManager, entity, this.MainPanelSize.x + 6f);

        // Gives the layout system the panel's height so the panel is not collapsed.
        this.MainPanel.GetComponent<LayoutElement>().preferredHeight = this.MainPanelSize.y;

        // Checked on every entity change because acting may already be disabled when the entity is
        // set.
        this.ShowDisabledOverlayIfRelevant();
    }

    // Private Methods (2) 

    private void ActionManager_InteractionDisabled()
    {
        // Re-reads IsActingEnabled when the event fires, so the overlay follows the current state.
        this.ShowDisabledOverlayIfRelevant();
    }

    private void ShowDisabledOverlayIfRelevant()
    {
        if (this.GameManager.ActionManager.IsActingEnabled)
        {
            this.CannotActText.ContainerObject.SetActive(false);
        }
        else
        {
            // Covers the same width as the separator and cells and the full panel height.
            Rect overlayRect = new Rect(0f, 0f, this.MainPanelSize.x + 6f, this.MainPanelSize.y);
            UIFactory.SetPositionInFixedParent(this.CannotActText.ContainerObject, overlayRect);
            this.CannotActText.InitializeTextRenderer(
                this.GameManager,
                TextType.LargeText,
                TextAlignmentOptions.Center,
                LazyText.Get("An event is in progress and must be completed before you are able to act again"),
                TextLinkMode.Inactive);
            this.CannotActText.margin = new Vector4(12f, 12f, 12f, 12f);
            this.CannotActText.ContainerObject.SetActive(true);
        }
    }

    #endregion Methods 
}
