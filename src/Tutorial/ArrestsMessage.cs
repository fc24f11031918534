/*
 * A tutorial message that only sets its key and a top-right position of (-40, -40).
 */
using UnityEngine;

internal class ArrestsMessage : TutorialMessage
{
    public ArrestsMessage(GameManager gameManager) : base(gameManager, "PunishmentTutorial.Arrests")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);
    }
}
