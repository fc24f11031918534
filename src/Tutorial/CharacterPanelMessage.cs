/*
 * A tutorial message placed top-left at (440, -50), with no chain link, that focuses the entity
 * view on the player character when shown.
 */
using System.Collections.Generic;

using UnityEngine;

internal class CharacterPanelMessage : TutorialMessage
{
    public CharacterPanelMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.CharacterPanel")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -50.0f);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // The indexer replaces any value already stored under "PC" rather than throwing on a
        // duplicate key.
        textDict["PC"] = this.GameManager.Game.GalaxyView.PlayerCharacter;
    }
}
