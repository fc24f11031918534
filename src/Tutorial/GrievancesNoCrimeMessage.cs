/*
 * Grievances tutorial step for the path without a crime. It focuses the player character, boxes
 * the same 50-by-50 spot as GrievancesCrimeMessage and closes itself when a Resolved event
 * arrives. Its text names only a vassal taken from the pending update.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Types;
using Telmetra.StarDynasties.Engine.Updates;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class GrievancesNoCrimeMessage : TutorialMessage
{
    private CharacterView Vassal;

    private CharacterView Leader;

    public GrievancesNoCrimeMessage(GameManager gameManager) : base(gameManager, "DecisionsTutorial.NoCrimePath")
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
        if (tutEvent == TutorialEvent.Resolved)
        {
            this.GameManager.TutorialDisplayManager.CloseMessage();
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // Every related character who is not a leader is written under Vassal, so with several the
        // last one wins. Leaders are ignored, and if there is no non-leader the key stays unset.
        IList<CharacterView> views = this.GameManager.UpdatePanelsManager.PendingUpdate.RelatedCharacterViewList;
        for (int i = 0; i < views.Count; ++i)
        {
            if (!views[i].IsLeader)
            {
                textDict["Vassal"] = views[i];
            }
        }
    }
}
