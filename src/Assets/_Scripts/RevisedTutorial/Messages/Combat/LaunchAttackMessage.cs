/*
 * Unlocks war actions when shown and hands off to ResolutionMessage once an active duke is
 * selected. It sits top-left with no button and fills no placeholders.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

/// <summary>Walkthrough for initiating a war (the first phase of annexing a system).</summary>
internal class LaunchAttackMessage : TutorialMessage
{
    public LaunchAttackMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.Launch")
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new Vector2(40, -40);
        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.WarActions);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // Any other tutorial event leaves this message open.
        if (tutEvent == TutorialEvent.Trigger_ActiveDukeSelected)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<ResolutionMessage>();
        }
    }
}
