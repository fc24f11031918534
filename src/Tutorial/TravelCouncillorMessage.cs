/*
 * A tutorial message placed top-right at (-40, -40), chained from TravelNormalMessage;
 * ActiveAssignmentsMessage is chained from it.
 */
using UnityEngine;

internal class TravelCouncillorMessage : TutorialMessage
{
    public TravelCouncillorMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.TravelCouncillor")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ChainedFromMessageType = typeof(TravelNormalMessage);
    }
}
