/*
 * Explains claims on the target star system and names PickRulerMessage as the type it chains from.
 * When shown, it focuses that system, opens the Claimants sub-panel, lifts the events lock that
 * PickRulerMessage sets and outlines a small area of the panel. It redraws the outline on each
 * entity switch and closes once an event is triggered.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class ClaimsMessage : TutorialMessage
{
    public ClaimsMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.Claims")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof(PickRulerMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem), true, EntityViewManager.NavigationDirection.New);
        (this.GameManager.PanelManager.LeftPanelController as RevisedStarSystemPanelController).SetSubPanel("Claimants");
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Events);
        // Called here as well as on entity switches, so the outline is present when the message
        // first appears.
        this.UpdateAnnotations();
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_EventTriggered)
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
        else if (tutEvent == TutorialEvent.Trigger_EntitySwitched)
        {
            this.UpdateAnnotations();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["StarSystem"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem);
        textDict["Candidate"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.Character);
    }

    private void UpdateAnnotations()
    {
        // Clearing first makes the outline disappear whenever the left entity is anything other
        // than the target system.
        this.GameManager.TutorialDisplayManager.ClearAnnotations();

        if (this.GameManager.EntityViewManager.LeftEntity == this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem))
        {
            // A 50 by 50 box at x 73 whose y follows the screen; for example, a scaled height of
            // 1080 gives y 804.
            this.GameManager.TutorialDisplayManager.ShowRectangle(
                                                                  new Rect(
                                                                           73,
                                                                           MainManager.UIScaleManager.ScaledScreenHeight - 276,
                                                                           50,
                                                                           50));
        }
    }
}
