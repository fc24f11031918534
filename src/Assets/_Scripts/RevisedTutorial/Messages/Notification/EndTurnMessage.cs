/*
 * Follows VictoryMessage. When shown, it draws an arrow near the bottom-right corner and unlocks
 * ending the turn and events. At the next update state change it moves on to EventMessage.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;


using UnityEngine;

/// <summary>Guide the player to end the turn.</summary>
internal class EndTurnMessage : TutorialMessage
{
    public EndTurnMessage(GameManager gameManager) : base(gameManager, "TurnAndEventsTutorial.EndTurn")
    {
        this.Alignment = CornerAlignment.BottomRight;
        this.Position = new Vector2(-100, 150);
        this.ButtonAction = ButtonActions.None;
        this.ChainedFromMessageType = typeof(VictoryMessage);
    }

    public override void OnShow()
    {
        // Both points sit 66 in from the right edge, for example x 1854 for a scaled width of
        // 1920, and run from y 150 to y 100.
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 66, 150), new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 66, 100));

        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.EndTurn);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Events);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_UpdateStateChanged)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<EventMessage>();
        }
    }
}
