/*
 * OK-button tutorial message that opens the player character's History sub-panel, boxes a 50-by-50
 * spot on it and records itself as seen when closed.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class HistoryMessage : TutorialMessage
{
    public HistoryMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.History")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -300.0f);

        this.ButtonAction = ButtonActions.OK;
    }

    public override void OnShow()
    {
        // SetSubPanel needs the left panel controller to be a RevisedCharacterPanelController
        // after this focus; otherwise the as cast gives null.
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
        (this.GameManager.PanelManager.LeftPanelController as RevisedCharacterPanelController).SetSubPanel("History");

        this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(253.0f, MainManager.UIScaleManager.ScaledScreenHeight - 318.0f, 50.0f, 50.0f));
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<HistoryMessage>();
    }
}
