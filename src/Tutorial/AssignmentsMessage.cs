/*
 * A tutorial message chained from WarActionsMessage and placed top-left at (440, -200); showing it
 * focuses the entity view on the player's house, and ChooseCharacterMessage is chained from it.
 */
using UnityEngine;

internal class AssignmentsMessage : TutorialMessage
{
    public AssignmentsMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.Assignments")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -200.0f);

        this.ChainedFromMessageType = typeof(WarActionsMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New);
    }
}
