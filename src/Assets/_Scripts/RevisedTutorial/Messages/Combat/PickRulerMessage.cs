/*
 * Asks the player to pick a ruler for the target system. It locks tutorial events while shown and
 * closes itself at the next update state change. ClaimsMessage names this type as the one it
 * chains from and unlocks events again.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

internal class PickRulerMessage : TutorialMessage
{
    public PickRulerMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.PickRuler")
    {
        this.Alignment = CornerAlignment.TopRight;
        // ButtonAction is left at the base default here, unlike most of the combat messages.
        this.Position = new UnityEngine.Vector2(-40, -40);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Lock(TutorialLock.Events);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_UpdateStateChanged)
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["System"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem);
        textDict["Ruler"] = (this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem) as StarSystemView).LegalRuler;
    }
}
