/*
 * OK-button tutorial message near the bottom-right corner. It points an arrow at the bottom-right
 * toolbar and records itself as seen when closed.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class MapModesMessage : TutorialMessage
{
    public MapModesMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.MapModes")
    {
        this.Alignment = CornerAlignment.BottomRight;

        this.Position = new Vector2(-200.0f, 190.0f);

        this.ButtonAction = ButtonActions.OK;
    }

    public override void OnShow()
    {
        // x follows the toolbar's width. At a scaled width of 1920 and a toolbar 400 wide, both
        // ends sit at x 1546, with y at 170 and 120.
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - this.GameManager.ActionManager.BottomRightToolbarController.Size.x + 26.0f, 170.0f),
            new Vector2(MainManager.UIScaleManager.ScaledScreenWidth - this.GameManager.ActionManager.BottomRightToolbarController.Size.x + 26.0f, 120.0f));
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<MapModesMessage>();
    }
}
