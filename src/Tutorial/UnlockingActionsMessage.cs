/*
 * A tutorial message that sets only its key, a top-right position of (-40, -40) and ArrestsMessage
 * as its chain link.
 */
using UnityEngine;

internal class UnlockingActionsMessage : TutorialMessage
{
    public UnlockingActionsMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.UnlockingActions")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ChainedFromMessageType = typeof(ArrestsMessage);
    }
}
