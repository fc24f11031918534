/*
 * A tutorial message placed top-left at (440, -200), chained from AssignmentsMessage;
 * TravelNormalMessage is chained from it in turn.
 */
using UnityEngine;

internal class ChooseCharacterMessage : TutorialMessage
{
    public ChooseCharacterMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.ChooseCharacter")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -200.0f);

        this.ChainedFromMessageType = typeof(AssignmentsMessage);
    }
}
