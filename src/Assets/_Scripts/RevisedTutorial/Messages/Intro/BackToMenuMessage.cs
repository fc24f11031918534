/*
 * Shows the back-to-menu welcome text with default placement and button, chained from
 * WelcomeMessage.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

internal class BackToMenuMessage : TutorialMessage
{
    public BackToMenuMessage(GameManager gameManager) : base(gameManager, "WelcomeTutorial.BackToMenu")
    {
        this.ChainedFromMessageType = typeof(WelcomeMessage);
    }
}
