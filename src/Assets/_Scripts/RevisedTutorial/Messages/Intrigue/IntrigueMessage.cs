/*
 * Covers security and names SecretsMessage as the type it chains from. It unlocks plot and
 * intrigue features when shown and triggers the characters-selection-update-popped tutorial event
 * when closed.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class IntrigueMessage : TutorialMessage
{
    public IntrigueMessage(GameManager gameManager) : base(gameManager, "SecretsTutorial.Security")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
        this.ChainedFromMessageType = typeof(SecretsMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.PlotAndIntrigue);
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Trigger_CharactersSelectionUpdatePopped);
    }
}
