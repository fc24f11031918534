/*
 * Shows the combat tutorial's annexation text in the top-right corner with no button. It fills its
 * StarSystem placeholder from the stored tutorial data and closes itself once a game event is
 * triggered.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

internal class AnnexationMessage : TutorialMessage
{
    public AnnexationMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.Annexation")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new UnityEngine.Vector2(-40, -40);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // Every other tutorial event is ignored, so the message stays open until an event is
        // triggered.
        if (tutEvent == TutorialEvent.Trigger_EventTriggered)
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["StarSystem"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem);
    }
}
