/*
 * Global importance tutorial step near the bottom-right corner. It points a vertical arrow 205
 * units in from the right edge and records itself as seen on close; CharacterImportanceMessage is
 * chained from it.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class ImportanceMessage : TutorialMessage
{
    public ImportanceMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.Importance.Global")
    {
        this.Alignment = CornerAlignment.BottomRight;

        this.Position = new Vector2(-160.0f, 180.0f);
    }

    public override void OnShow()
    {
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 205.0f, 158.0f),
            new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 205.0f, 108.0f));
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<ImportanceMessage>();
    }
}
