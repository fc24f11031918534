/*
 * Explains secrets. When shown, it outlines a 132 by 44 area near the top-right of the screen and
 * unlocks dialogs, loyalty and opinion.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class SecretsMessage : TutorialMessage
{
    public SecretsMessage(GameManager gameManager) : base(gameManager, "SecretsTutorial.Secrets")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
    }

    public override void OnShow()
    {
        // x is measured back from the right edge; for example, a scaled width of 1920 gives x
        // 1552.
        this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(MainManager.UIScaleManager.ScaledScreenWidth - 368, 4, 132, 44));

        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Dialogs);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Loyalty);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Opinion);
    }
}
