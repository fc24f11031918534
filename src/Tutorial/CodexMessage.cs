/*
 * OK-button tutorial message pinned near the bottom-right corner. It points a vertical arrow at a
 * spot 141 units in from the right screen edge and records itself as seen when closed.
 */
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.StarSystemViews;
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class CodexMessage : TutorialMessage
{
    public CodexMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.Codex")
    {
        this.Alignment = CornerAlignment.BottomRight;

        this.Position = new Vector2(-110.0f, 180.0f);

        this.ButtonAction = ButtonActions.OK;
    }

    public override void OnShow()
    {
        // Only x depends on screen width. At a scaled width of 1920 the arrow runs from (1779,
        // 158) to (1779, 108).
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 141.0f, 158.0f),
            new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - 141.0f, 108.0f));
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<CodexMessage>();
    }
}
