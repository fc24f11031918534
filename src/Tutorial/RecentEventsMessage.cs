/*
 * A tutorial message placed top-right at (-40, -40) that opens the turn summary window when shown.
 */
using UnityEngine;

internal class RecentEventsMessage : TutorialMessage
{
    public RecentEventsMessage(GameManager gameManager) : base(gameManager, "TurnAndEventsTutorial.RecentEvents")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
        // With an empty turn summary, the window is not opened.
        if (this.GameManager.Game.GetTurnSummary().Count > 0)
        {
            this.GameManager.TopLevelWindowsManager.Show(this.GameManager.TurnSummaryController);
        }
    }
}
