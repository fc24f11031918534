/*
 * A tutorial message placed top-left at (440, -250) and chained from TraitsMessage; when shown, it
 * focuses the entity view on the player character, and it adds that character to its text
 * dictionary under "PC".
 */
using System.Collections.Generic;

using UnityEngine;

internal class SkillsMessage : TutorialMessage
{
    public SkillsMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.Skills")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -250.0f);

        this.ChainedFromMessageType = typeof(TraitsMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["PC"] = this.GameManager.Game.GalaxyView.PlayerCharacter;
    }
}
