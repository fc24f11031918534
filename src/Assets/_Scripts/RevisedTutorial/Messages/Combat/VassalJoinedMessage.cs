/*
 * BuildupMessage shows this message when a vassal joins the battle. When shown, it clears focus
 * and unlocks modifiers, then counts the join events it receives. At the third one it moves on to
 * LaunchAttackMessage. Its text names the vassal system's current ruler.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

internal class VassalJoinedMessage : TutorialMessage
{
    /// <summary>
    /// Holds the number of join events seen since this message was last shown. OnShow resets it so
    /// each showing starts from zero.
    /// </summary>
    private int NumJoinedEvent = 0;

    public VassalJoinedMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.BuildupVassalJoined")
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new UnityEngine.Vector2(40, -40);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.ClearFocused(true);

        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Modifiers);
        this.NumJoinedEvent = 0;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // When a new vassal joins the battle
        if (tutEvent == TutorialEvent.Trigger_JoinedEvent)
        {
            this.NumJoinedEvent++;
        }
        // Upon 3rd vassals join event
        if (this.NumJoinedEvent == 3)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<LaunchAttackMessage>();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["Vassal"] = (this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.VassalSystem) as StarSystemView).CurrentRuler;
    }
}
