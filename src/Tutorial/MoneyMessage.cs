/*
 * A tutorial message placed top-left at (440, -100) and chained from ActionsTabMessage; showing it
 * focuses the entity view on the player's house.
 */
using UnityEngine;

internal class MoneyMessage : TutorialMessage
{
    public MoneyMessage(GameManager gameManager) : base(gameManager, "EconomicTutorial.Money")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -100.0f);

        this.ChainedFromMessageType = typeof(ActionsTabMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New);
    }
}
