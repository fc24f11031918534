/*
 * Explains justice in the punishment tutorial and locks tutorial events when shown. Its Vassal and
 * Criminal placeholders come from the characters related to the pending update.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class JusticeMessage : TutorialMessage
{
    public JusticeMessage(GameManager gameManager) : base(gameManager, "PunishmentTutorial.Justice")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Lock(TutorialLock.Events);
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        System.Collections.Generic.IList<Telmetra.StarDynasties.Engine.Views.CharacterView> relatedChars = this.GameManager.UpdatePanelsManager.PendingUpdate.RelatedCharacterViewList;
        // Each non-leader is written to Vassal, and each leader other than the player is written
        // to Criminal. With several matches the last one wins, and a key with no match is left
        // unset.
        for (int i = 0; i < relatedChars.Count; i++)
        {
            if (!relatedChars[i].IsLeader)
            {
                textDict["Vassal"] = relatedChars[i];
            }
            else if (relatedChars[i] != this.GameManager.Game.GalaxyView.PlayerCharacter)
            {
                textDict["Criminal"] = relatedChars[i];
            }
        }
    }
}
