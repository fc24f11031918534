/*
 * A tutorial message placed top-left at (440, -200) and chained from TravelCouncillorMessage;
 * showing it focuses the entity view on the player's house with NavigationDirection.New.
 */
using UnityEngine;

internal class ActiveAssignmentsMessage : TutorialMessage
{
    public ActiveAssignmentsMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.ActiveAssignments")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -200.0f);

        this.ChainedFromMessageType = typeof(TravelCouncillorMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New);
    }
}
