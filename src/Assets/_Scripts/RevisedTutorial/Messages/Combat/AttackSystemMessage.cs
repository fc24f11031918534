/*
 * Tells the player to attack the target system. When shown, it asks the tutorial state to queue a
 * battle update. It then waits for an update state change whose pending update is the
 * commander-decision update, and hands off to ChooseCommanderMessage.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

internal class AttackSystemMessage : TutorialMessage
{
    public AttackSystemMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.AttackSystem")
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new UnityEngine.Vector2(440, -300);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Trigger_QueueBattleUpdate);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // When the assignment update locks in
        if (tutEvent == TutorialEvent.Trigger_UpdateStateChanged)
        {
            // Only the commander-decision update advances the tutorial, and any other update state
            // change leaves this message showing. PendingUpdate is read without a null check, so
            // it must be set whenever this event arrives.
            if (this.GameManager.UpdatePanelsManager.PendingUpdate.Name == "Combat.Assign.CommanderDecisionUpdate")
            {
                this.GameManager.TutorialDisplayManager.ShowMessage<ChooseCommanderMessage>();
            }
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["TargetSystem"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem);
    }
}
