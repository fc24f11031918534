/*
 * Grievances tutorial step opened by HonorMessage. It focuses the player character, boxes a
 * 50-by-50 spot on the left panel and fills its text with the vassal and the other leader from the
 * pending update. Refocusing redraws the box only for the player character, and a Resolved event
 * closes the message.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Types;
using Telmetra.StarDynasties.Engine.Updates;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class GrievancesCrimeMessage : TutorialMessage
{
    public GrievancesCrimeMessage(GameManager gameManager) : base(gameManager, "DecisionsTutorial.CrimePath")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);

        this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(73.0f, MainManager.UIScaleManager.ScaledScreenHeight - 318.0f, 50.0f, 50.0f));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Focus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
            if (this.GameManager.EntityViewManager.LeftEntity == this.GameManager.Game.GalaxyView.PlayerCharacter)
            {
                this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(73.0f, MainManager.UIScaleManager.ScaledScreenHeight - 318.0f, 50.0f, 50.0f));
            }
        }

        if (tutEvent == TutorialEvent.Resolved)
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // Reads PendingUpdate, so an update must be pending when the text is built. Later matches
        // overwrite earlier ones. For [player (leader), A (not leader), B (leader), C (not
        // leader)], Vassal ends as C and Leader as B. A key with no match is left unset.
        IList<CharacterView> views = this.GameManager.UpdatePanelsManager.PendingUpdate.RelatedCharacterViewList;
        for (int i = 0; i < views.Count; ++i)
        {
            if (!views[i].IsLeader)
            {
                textDict["Vassal"] = views[i];
            }
            else if (views[i] != this.GameManager.Game.GalaxyView.PlayerCharacter)
            {
                textDict["Leader"] = views[i];
            }
        }
    }
}
