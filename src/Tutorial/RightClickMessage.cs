/*
 * A tutorial message placed top-right at (-40, -40) and chained from ActionsMessage; showing it
 * unlocks the context actions manager, and ActionsTabMessage is chained from it.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class RightClickMessage : TutorialMessage
{
    public RightClickMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.RightClick")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ChainedFromMessageType = typeof(ActionsMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ContextActionsManager);
    }
}
