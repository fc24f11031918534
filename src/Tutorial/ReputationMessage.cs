/*
 * Decisions tutorial step chained after DecisionsMessage. It points a diagonal arrow beside the
 * left panel, focuses the player character and redraws the arrow as focus changes.
 */
using Telmetra.StarDynasties.Engine.Descriptions;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class ReputationMessage : TutorialMessage
{
    public ReputationMessage(GameManager gameManager) : base(gameManager, "DecisionsTutorial.Reputation")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -300.0f);

        this.ChainedFromMessageType = typeof(DecisionsMessage);
    }

    public override void OnShow()
    {
        // The arrow is drawn before the focus call. At a scaled height of 1080 it runs from (425,
        // 580) to (375, 530).
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(425.0f, MainManager.UIScaleManager.ScaledScreenHeight - 500.0f),
            new Vector2(375.0f, MainManager.UIScaleManager.ScaledScreenHeight - 550.0f));

        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Focus || tutEvent == TutorialEvent.Unfocus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
            // Any CharacterView in the left panel restores the arrow, not only the player
            // character. An unfocus leaves the screen cleared.
            if (tutEvent == TutorialEvent.Focus && this.GameManager.EntityViewManager.LeftEntity is CharacterView)
            {
                this.GameManager.TutorialDisplayManager.ShowFixedArrow(
                    new Vector2(425.0f, MainManager.UIScaleManager.ScaledScreenHeight - 500.0f),
                    new Vector2(375.0f, MainManager.UIScaleManager.ScaledScreenHeight - 550.0f));
            }
        }
    }
}
