/*
 * Decisions tutorial step chained after ReputationMessage. It unlocks honor when shown and then
 * waits for the Honor tutorial event.
 */
using Telmetra.StarDynasties.Engine.Mapmodes;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class HonorMessage : TutorialMessage
{
    public HonorMessage(GameManager gameManager) : base(gameManager, "DecisionsTutorial.Honor")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof(ReputationMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Honor);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // The Honor event unlocks grievances before GrievancesCrimeMessage is shown, so that lock
        // is already open when the next step appears.
        if (tutEvent == TutorialEvent.Honor)
        {
            this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Grievances);
            this.GameManager.TutorialDisplayManager.ShowMessage<GrievancesCrimeMessage>();
        }
    }
}
