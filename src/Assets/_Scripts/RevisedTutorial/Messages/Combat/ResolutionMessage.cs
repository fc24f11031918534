/*
 * Waits, top-right and without a button, for the combat resolution screen to open, then moves the
 * tutorial on to CountersMessage. Every other tutorial event is ignored, and it fills no text
 * placeholders.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class ResolutionMessage : TutorialMessage
{
    public ResolutionMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.CombatResolution")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_ResolutionScreenOpened)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<CountersMessage>();
        }
    }
}
