/*
 * A tutorial message, chained from RightClickMessage and placed top-left at (440, -150), that
 * unlocks the action tab when shown and focuses the entity view on the player character.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class ActionsTabMessage : TutorialMessage
{
    public ActionsTabMessage(GameManager gameManager) : base(gameManager, "ActionsTutorial.ActionsTab")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -150.0f);

        this.ChainedFromMessageType = typeof(RightClickMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ActionTab);

        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
    }
}
