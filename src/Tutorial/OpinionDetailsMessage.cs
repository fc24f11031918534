/*
 * Feelings tutorial step about opinion of a target, the player character's last spouse. It unlocks
 * honor while shown and keeps an arrow beside the left panel as focus changes. On Resolved it
 * locks honor again and triggers the Reputation event; an Honor event instead opens
 * DecisionsMessage.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class OpinionDetailsMessage : TutorialMessage
{
    public OpinionDetailsMessage(GameManager gameManager) : base(gameManager, "FeelingsTutorial.OpinionOfTarget")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -40.0f);

        this.ButtonAction = ButtonActions.None;
    }

    public override void OnShow()
    {
        // This arrow is drawn regardless of screen height, unlike the redraw in OnTutorialEvent,
        // which needs a scaled height of at least 900. At 900 it runs from (425, 570) to (375,
        // 520).
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(425.0f, MainManager.UIScaleManager.ScaledScreenHeight - 330.0f),
            new Vector2(375.0f, MainManager.UIScaleManager.ScaledScreenHeight - 380.0f));

        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Honor);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Unfocus || tutEvent == TutorialEvent.Focus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
            if (MainManager.UIScaleManager.ScaledScreenHeight >= 900.0f && tutEvent == TutorialEvent.Focus && this.GameManager.EntityViewManager.LeftEntity is CharacterView)
            {
                this.GameManager.TutorialDisplayManager.ShowFixedArrow(
                    new Vector2(425.0f, MainManager.UIScaleManager.ScaledScreenHeight - 330.0f),
                    new Vector2(375.0f, MainManager.UIScaleManager.ScaledScreenHeight - 380.0f));
            }
        }
        else if (tutEvent == TutorialEvent.Resolved)
        {
            this.GameManager.Game.TutorialStateManager.Lock(TutorialLock.Honor);
            this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Reputation);
        }
        else if (tutEvent == TutorialEvent.Honor)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<DecisionsMessage>();
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // The player character needs at least one spouse here, since Enumerable.Last throws on an
        // empty sequence. With several spouses, the last one listed becomes Target.
        textDict["Target"] = this.GameManager.Game.GalaxyView.PlayerCharacter.Spouses.Last();
    }
}
