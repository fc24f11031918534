/*
 * A tutorial message placed top-left at (440, -350) and chained from SkillsMessage; showing it
 * focuses the entity view on the player character.
 */
using UnityEngine;

internal class TabPanelsMessage : TutorialMessage
{
    public TabPanelsMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.TabPanels")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -350.0f);

        this.ChainedFromMessageType = typeof(SkillsMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
    }
}
