/*
 * Council tutorial step chained after HouseAreasMessage. On show it unlocks the councillor and
 * realm ID locks, refocuses the left panel on the player's house and points an arrow at it. Focus
 * events keep the arrow in step with the panel, and resolving the council-member decision update
 * opens CouncilActionsMessage.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class CouncilMessage : TutorialMessage
{
    public CouncilMessage(GameManager gameManager) : base(gameManager, "CouncilTutorial.Council")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -250.0f);

        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof(HouseAreasMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Councillor);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.RealmID);

        this.GameManager.EntityViewManager.ClearFocused(true);

        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New);

        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(430.0f, MainManager.UIScaleManager.ScaledScreenHeight - 458.0f),
            new Vector2(380.0f, MainManager.UIScaleManager.ScaledScreenHeight - 458.0f));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Focus || tutEvent == TutorialEvent.Unfocus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
            // Any focus or unfocus wipes the annotations. The arrow comes back at the same point
            // OnShow used, but only when the left panel shows the player house again.
            if (tutEvent == TutorialEvent.Focus && this.GameManager.EntityViewManager.LeftEntity == this.GameManager.Game.GalaxyView.PlayerHouse)
            {
                this.GameManager.TutorialDisplayManager.ShowFixedArrow(
                    new Vector2(430.0f, MainManager.UIScaleManager.ScaledScreenHeight - 458.0f),
                    new Vector2(380.0f, MainManager.UIScaleManager.ScaledScreenHeight - 458.0f));
            }
        }

        // Only a Resolved event whose current update is named
        // Roles.ChangeOrAppointCouncilMemberDecisionUpdate advances the tutorial; other resolved
        // updates leave this message in place.
        if (tutEvent == TutorialEvent.Resolved &&
            this.GameManager.UpdatePanelsManager.CurrentUpdate.Name == "Roles.ChangeOrAppointCouncilMemberDecisionUpdate")
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<CouncilActionsMessage>();
        }
    }
}
