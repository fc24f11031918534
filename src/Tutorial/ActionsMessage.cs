/*
 * Tutorial message keyed "ActionsTutorial.Actions", chained from RecentEventsMessage and placed at
 * (-40, -40) from the top right; showing it unlocks TutorialLock.Actions.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class ActionsMessage : TutorialMessage
{
    public ActionsMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.Actions")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ChainedFromMessageType = typeof(RecentEventsMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Actions);
    }
}
