/*
 * Shows the map welcome text, chained from BackToMenuMessage and offset from the top-right corner.
 * It unlocks star systems when shown.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;


internal class MapMessage : TutorialMessage
{
    public MapMessage(GameManager gameManager) : base(gameManager, "WelcomeTutorial.Map")
    {
        this.ChainedFromMessageType = typeof(BackToMenuMessage);
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new UnityEngine.Vector2(-150, -150);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.StarSystems);
    }
}
