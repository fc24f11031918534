/*
 * Explains the combat buildup. When shown, it clears any focused entity and moves the map camera
 * to the stored target star system. When a vassal joins the battle it moves on to
 * VassalJoinedMessage. Its text gets a fixed request cost of 1, the vassal system and that
 * system's current ruler.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

internal class BuildupMessage : TutorialMessage
{
    public BuildupMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.CombatBuildup")
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new UnityEngine.Vector2(40, -40);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.ClearFocused(true);

        // The stored StarSystem data must be a StarSystemView; otherwise the as cast gives null
        // and GetPosition throws.
        UnityEngine.Vector3 pos = (this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem) as StarSystemView).GetPosition();

        // Keeps the system's x and y and puts the camera at z -400.
        this.GameManager.MapCameraMovement.SetMoveRequest(new UnityEngine.Vector3(pos.x, pos.y, -400.0f), 0.5f);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // When a vassal joins the battle
        if (tutEvent == TutorialEvent.Trigger_JoinedEvent)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<VassalJoinedMessage>();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["RequestCost"] = 1;
        textDict["VassalSystem"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.VassalSystem);
        textDict["Vassal"] = (this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.VassalSystem) as StarSystemView).CurrentRuler;
    }
}
