/*
 * Tutorial step chained after ImportanceMessage. It focuses the character stored under
 * TutorialDataKey.Character and draws an arrow beside the left panel.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class CharacterImportanceMessage : TutorialMessage
{
    public CharacterImportanceMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.Importance.Character")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(460, -180);

        this.ButtonAction = ButtonActions.OK;

        this.ChainedFromMessageType = typeof(ImportanceMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(
            this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.Character), 
            true, 
            EntityViewManager.NavigationDirection.New);

        // Both ends sit 247 units below ScaledScreenHeight, so the arrow is horizontal and 50
        // units long. At a scaled height of 1080 it runs from (442, 833) to (392, 833).
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(442, MainManager.UIScaleManager.ScaledScreenHeight - 247f), 
            new Vector2(392, MainManager.UIScaleManager.ScaledScreenHeight - 247f));
    }
}
