/*
 * Character introduction step chained after CharacterPanelMessage. It focuses the player
 * character, points a horizontal arrow beside the left panel and fills the PC text entry with the
 * player character.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class TraitsMessage : TutorialMessage
{
    public TraitsMessage(GameManager gameManager) : base(gameManager, "CharIntroTutorial.Traits")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -150.0f);

        this.ChainedFromMessageType = typeof(CharacterPanelMessage);
    }

    public override void OnShow()
    {
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerCharacter, true, EntityViewManager.NavigationDirection.New);

        // At a scaled height of 1080 the arrow runs from (430, 872) to (400, 872), so it is 30
        // units long.
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(430.0f, MainManager.UIScaleManager.ScaledScreenHeight - 208.0f),
            new Vector2(400.0f, MainManager.UIScaleManager.ScaledScreenHeight - 208.0f));
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Focus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
            // Only focus events are handled here. The arrow returns when the player character is
            // focused, while an unfocus leaves the last annotations in place.
            if (this.GameManager.EntityViewManager.LeftEntity == this.GameManager.Game.GalaxyView.PlayerCharacter)
            {
                this.GameManager.TutorialDisplayManager.ShowFixedArrow(
                    new Vector2(430.0f, MainManager.UIScaleManager.ScaledScreenHeight - 208.0f),
                    new Vector2(400.0f, MainManager.UIScaleManager.ScaledScreenHeight - 208.0f));
            }
        }
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["PC"] = this.GameManager.Game.GalaxyView.PlayerCharacter;
    }
}
