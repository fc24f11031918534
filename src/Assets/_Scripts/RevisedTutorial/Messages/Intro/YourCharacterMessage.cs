/*
 * Points the player at their character card in the bottom-left toolbar and names MapMessage as the
 * type it chains from. When shown, it unlocks the duke profile and draws a fixed arrow. It moves
 * to CharacterPanelMessage once a panel opens and sets the FindYourself Steam stat when closed.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class YourCharacterMessage : TutorialMessage
{
    public YourCharacterMessage(GameManager gameManager) : base(gameManager, "WelcomeTutorial.YourCharacter")
    {
        this.Alignment = CornerAlignment.BottomLeft;
        // x is the card's midpoint minus 100 plus 8; for example, a card spanning x 0 to 200 gives
        // 8. y is the card's yMax plus 100.
        this.Position = new UnityEngine.Vector2(((BottomLeftToolbarController.CardRect.xMax + BottomLeftToolbarController.CardRect.xMin) / 2) - 100 + 8, BottomLeftToolbarController.CardRect.yMax + 100);
        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof(MapMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.DukeProfile);

        // Both arrow points sit at Position.x plus 100, running from Position.y minus 20 to
        // Position.y minus 80.
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(Position.x + 100, Position.y - 20), new Vector2(Position.x + 100, Position.y - 80));
    }

    public override void OnClose()
    {
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.FindYourself, true);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_PanelOpened)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<CharacterPanelMessage>();
        }
    }
}
