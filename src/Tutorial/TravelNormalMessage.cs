/*
 * A tutorial message placed top-right at (-40, -40), chained from ChooseCharacterMessage;
 * TravelCouncillorMessage is chained from it.
 */
using UnityEngine;

internal class TravelNormalMessage : TutorialMessage
{
    public TravelNormalMessage(GameManager gameManager) : base(gameManager, "AssignmentsTutorial.TravelNormal")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ChainedFromMessageType = typeof(ChooseCharacterMessage);
    }
}
