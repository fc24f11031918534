/*
 * Sets its trigger event to game manager initialisation. When shown, it fades out the current
 * music in favour of the tutorial music clip.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

internal class WelcomeMessage : TutorialMessage
{
    public WelcomeMessage(GameManager gameManager) : base(gameManager, "WelcomeTutorial.Welcome")
    {
        this.EventTrigger = TutorialEvent.Trigger_GameManagerInitialized;
    }

    public override void OnShow()
    {
        MainManager.AudioManager.StartMusicFadeoutCurrent(this.GameManager.MainMenuController.TutorialMusicClip);
    }
}
