/*
 * Council tutorial step chained after MoneyMessage. It focuses the player's house and points a
 * horizontal arrow at the left panel, and its event handling keeps the arrow in step with focus
 * changes.
 */
using Telmetra.StarDynasties.Engine.Descriptions;
using Telmetra.StarDynasties.Engine.Domain;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class HouseAreasMessage : TutorialMessage
{
    public HouseAreasMessage(GameManager gameManager) : base(gameManager, "CouncilTutorial.HouseAreas")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -200.0f);

        this.ChainedFromMessageType = typeof(MoneyMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New);

        // Both ends sit 345 units below ScaledScreenHeight and 50 apart in x. At a scaled height
        // of 1080 the arrow runs from (430, 735) to (380, 735).
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(430.0f, MainManager.UIScaleManager.ScaledScreenHeight - 345.0f),
            new Vector2(380.0f, MainManager.UIScaleManager.ScaledScreenHeight - 345.0f));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Focus || tutEvent == TutorialEvent.Unfocus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
            // The arrow is redrawn only when the player house itself is focused. An unfocus, or a
            // focus on any other entity, leaves the screen without annotations.
            if (tutEvent == TutorialEvent.Focus && this.GameManager.EntityViewManager.LeftEntity == this.GameManager.Game.GalaxyView.PlayerHouse)
            {
                this.GameManager.TutorialDisplayManager.ShowFixedArrow(
                    new Vector2(430.0f, MainManager.UIScaleManager.ScaledScreenHeight - 345.0f),
                    new Vector2(380.0f, MainManager.UIScaleManager.ScaledScreenHeight - 345.0f));
            }
        }
    }
}
