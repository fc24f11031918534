/*
 * Tutorial step in the diplomacy sequence, anchored 40 units in from the top-right corner. Showing
 * it unlocks forcing independence and advancing claim transition states. Closing it moves on to
 * SystemRebellionMessage, but only when UpdatePanelsManager has no current update.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class AcquiringClaimsMessage : TutorialMessage
{
    public AcquiringClaimsMessage(GameManager gameManager) : base(gameManager, "DiplomacyTutorial.AcquiringClaims")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ForceIndependence);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.AdvanceClaimTransitionStates);
    }

    public override void OnClose()
    {
        if (this.GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<SystemRebellionMessage>();
        }
    }
}
