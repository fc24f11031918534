/*
 * One-off tutorial message with an OK button. Closing it records ActionTriggeringMessage as seen
 * in the tutorial state and does nothing else.
 */
using Telmetra.StarDynasties.Engine.Products;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Updates;

using UnityEngine;

internal class ActionTriggeringMessage : TutorialMessage
{
    public ActionTriggeringMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.AllActions")
    {
        this.ButtonAction = ButtonActions.OK;
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<ActionTriggeringMessage>();
    }
}
