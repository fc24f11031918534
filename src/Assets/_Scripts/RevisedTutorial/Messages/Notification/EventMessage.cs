/*
 * Waits for an in-game event. When an event triggers, it locks further events and fires the
 * reactions-unlocked tutorial event. At the next update state change it moves on to
 * ReactionsMessage.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;


using UnityEngine;

internal class EventMessage : TutorialMessage
{
    public EventMessage(GameManager gameManager) : base(gameManager, "TurnAndEventsTutorial.Event")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_EventTriggered)
        {
            this.GameManager.Game.TutorialStateManager.Lock(TutorialLock.Events);
            this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Trigger_ReactionsUnlocked);
        }
        else if (tutEvent == TutorialEvent.Trigger_UpdateStateChanged)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<ReactionsMessage>();
        }
    }
}
