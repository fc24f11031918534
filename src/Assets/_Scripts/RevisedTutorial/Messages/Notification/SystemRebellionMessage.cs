/*
 * Explains rebellion risk on the player's home system. When shown, it unlocks tooltips and history
 * tooltips, moves the camera to the home system, focuses it, outlines a small area of the left
 * panel and opens the Rebellion Risk sub-panel. Each entity switch clears the outline and redraws
 * it only when a star system is focused. Closing fires the system-rebellion-popup-closed tutorial
 * event.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class SystemRebellionMessage : TutorialMessage
{
    public SystemRebellionMessage(GameManager gameManager) : base(gameManager, "SystemRebellionTutorial.SystemRebellion")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Tooltips);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.HistoryTooltips);

        var pos = this.GameManager.Game.GalaxyView.PlayerHomeSystem.GetPosition();

        // Keeps the system's x and y and sets z to -500.
        this.GameManager.MapCameraMovement.SetMoveRequest(new Vector3(pos.x, pos.y, -500), 0.5f);
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerHomeSystem, true, EntityViewManager.NavigationDirection.New);

        // A 50 by 50 box at x 109 whose y follows the screen; for example, a scaled height of 1080
        // gives y 804.
        this.GameManager.TutorialDisplayManager.ShowRectangle(
                                                              new Rect(
                                                                       109,
                                                                       MainManager.UIScaleManager.ScaledScreenHeight - 276,
                                                                       50,
                                                                       50));

        (this.GameManager.PanelManager.LeftPanelController as RevisedStarSystemPanelController).SetSubPanel("Rebellion Risk");
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_EntitySwitched)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();

            // Any star system restores the outline, not only the home system.
            if (this.GameManager.EntityViewManager.LeftEntity is StarSystemView)
            {
                this.GameManager.TutorialDisplayManager.ShowRectangle(
                                                                      new Rect(
                                                                               109,
                                                                               MainManager.UIScaleManager.ScaledScreenHeight - 276,
                                                                               50,
                                                                               50));
            }
        }
    }

    /// <summary>
    /// Runs when the message closes and fires the tutorial event that marks the popup as closed.
    /// </summary>
    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Trigger_SystemRebellionPopupClosed);
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["PCSystem"] = this.GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}
