/*
 * Hosts the power projection panel as a tab sub panel for a star system. Awake creates the panel
 * under MainPanel, and InitializeInternalPanel sets the title and initializes the panel with
 * colony military data shown. SetEntity fills the panel with rulers included, positions it, and
 * sets the layout height of MainPanel from the panel's computed height.
 */
using JetBrains.Annotations;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

// ReSharper disable once CheckNamespace

internal class PowerProjectionSubPanelController : ExternalSubPanelController, TabbedSubPanelsController.IInternalSubPanel {
    
    private const float TopMargin = 12f;

    private PowerProjectionPanelController PowerControl;

    private Telmetra.StarDynasties.Engine.Views.StarSystemView StarSystem;

    [UsedImplicitly]
    protected override void Awake() {
        base.Awake();

        PowerControl = UIFactory.CreateWithComponent<PowerProjectionPanelController>(MainPanel.gameObject);
    }

    public void InitializeInternalPanel(GameManager gameManager, EntityView entity, Vector2 drawArea) {
        InitializeExternalSubPanelController(gameManager, null, drawArea.ToUISize());

        SetTitle(LazyText.Get("POWER PROJECTION"), GameManager.Game.GetText("Panel.PowerProjection.Title.Tooltip", entity), "fleet");

        // This call must follow Awake, which creates PowerControl, and must come before SetEntity,
        // which calls Set.
        PowerControl.InitializePowerProjectionPanelController(gameManager, drawArea.x, true);
    }

    public override void SetEntity(EntityView entity) {
        base.SetEntity(entity);

        StarSystem = entity as StarSystemView;

        PowerControl.Set(StarSystem, true);

        UIFactory.SetPositionInFixedParent(PowerControl.gameObject, new Rect(0f, 0f, MainPanelSize.x, PowerControl.Size.y));
        // The layout height is the panel's computed height plus TopMargin.
        MainPanel.GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight = PowerControl.Size.y + TopMargin;
    }
}
