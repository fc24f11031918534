/*
 * Highlights an area of the left panel and keeps that highlight in step with it. It draws a
 * rectangle when shown and clears it whenever the focused entity or the left panel mode changes.
 * It redraws the rectangle only after an entity switch to a star system.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class ProjectionMessage : TutorialMessage
{
    public ProjectionMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.PowerProjection")
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new Vector2(440, -300);
    }

    public override void OnShow()
    {
        // The box starts at (5, 190) and is 390 wide, and its height follows the screen; for
        // example, a scaled height of 1080 gives 605.
        this.GameManager.TutorialDisplayManager.ShowRectangle(
                                                              new Rect(
                                                                       5,
                                                                       190,
                                                                       390,
                                                                       MainManager.UIScaleManager.ScaledScreenHeight - 475));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_EntitySwitched || tutEvent == TutorialEvent.Trigger_LeftPanelModeChanged)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();

            // A panel mode change only clears the box, so it stays hidden until the player
            // switches to a star system again.
            if (tutEvent == TutorialEvent.Trigger_EntitySwitched && this.GameManager.EntityViewManager.LeftEntity is StarSystemView)
            {
                this.GameManager.TutorialDisplayManager.ShowRectangle(
                                                                      new Rect(
                                                                               5,
                                                                               190,
                                                                               390,
                                                                               MainManager.UIScaleManager.ScaledScreenHeight - 475));
            }
        }
    }
}
