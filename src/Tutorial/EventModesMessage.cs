/*
 * OK-button tutorial message about event modes, anchored 40 units in from the top-right corner.
 * Closing it only records EventModesMessage as seen in the tutorial state.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.StarSystemViews;

using UnityEngine;

internal class EventModesMessage : TutorialMessage
{
    public EventModesMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.EventModes")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ButtonAction = ButtonActions.OK;
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<EventModesMessage>();
    }
}
