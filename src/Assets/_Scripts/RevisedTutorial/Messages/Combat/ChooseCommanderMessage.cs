/*
 * Prompts the player to choose a commander for the attack on the stored target system, shown
 * top-right with no button. It advances to BuildupMessage as soon as the commander decision
 * changes.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

internal class ChooseCommanderMessage : TutorialMessage
{
    public ChooseCommanderMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.ChooseCommander")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new UnityEngine.Vector2(-40, -40);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_CommanderDecisionChanged)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<BuildupMessage>();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["TargetSystem"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem);
    }
}
