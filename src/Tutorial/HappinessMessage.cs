/*
 * Feelings tutorial step chained after ReactionsMessage. It focuses the player character and, on
 * screens at least 900 scaled units tall, draws a diagonal arrow beside the left panel.
 */
using Telmetra.StarDynasties.Engine.Descriptions;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.StarSystemViews;

using UnityEngine;

internal class HappinessMessage : TutorialMessage
{
    public HappinessMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.Happiness")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -300.0f);

        this.ChainedFromMessageType = typeof(ReactionsMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);

        // Below a scaled height of 900 no arrow is drawn. At exactly 900 it runs from (425, 300)
        // to (375, 250).
        if (MainManager.UIScaleManager.ScaledScreenHeight >= 900.0f)
        {
            this.GameManager.TutorialDisplayManager.ShowFixedArrow(
                new Vector2(425.0f, MainManager.UIScaleManager.ScaledScreenHeight - 600.0f),
                new Vector2(375.0f, MainManager.UIScaleManager.ScaledScreenHeight - 650.0f));
        }
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Unfocus || tutEvent == TutorialEvent.Focus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
        }

        // Focus or unfocus always clears the arrow first. Any focused CharacterView then brings it
        // back, not only the player character, and the height check still applies.
        if (MainManager.UIScaleManager.ScaledScreenHeight >= 900.0f && tutEvent == TutorialEvent.Focus && this.GameManager.EntityViewManager.LeftEntity is CharacterView)
        {
            this.GameManager.TutorialDisplayManager.ShowFixedArrow(
                new Vector2(425.0f, MainManager.UIScaleManager.ScaledScreenHeight - 600.0f),
                new Vector2(375.0f, MainManager.UIScaleManager.ScaledScreenHeight - 650.0f));
        }
    }
}
