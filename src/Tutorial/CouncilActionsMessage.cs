/*
 * Council tutorial step that CouncilMessage opens after a council-member decision resolves.
 * Closing it leads to FamilyMessage only when UpdatePanelsManager has no current update; otherwise
 * this method shows nothing.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class CouncilActionsMessage : TutorialMessage
{
    public CouncilActionsMessage(GameManager gameManager) : base(gameManager, "CouncilTutorial.CouncilActions")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnClose()
    {
        if (this.GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<FamilyMessage>();
        }
    }
}
