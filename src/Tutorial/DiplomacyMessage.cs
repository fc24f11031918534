/*
 * Opening step of the diplomacy tutorial. Showing it unlocks claims and system IDs, and closing it
 * opens AcquiringClaimsMessage when no update panel is current.
 */
using Telmetra.StarDynasties.Engine.Domain;
using Telmetra.StarDynasties.Engine.Mapmodes;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Types;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class DiplomacyMessage : TutorialMessage
{
    public DiplomacyMessage(GameManager gameManager) : base(gameManager, "DiplomacyTutorial.Diplomacy")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Claims);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.SystemID);
    }

    public override void OnClose()
    {
        // When an update is current, the chain stops here and this close does not show
        // AcquiringClaimsMessage.
        if (this.GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<AcquiringClaimsMessage>();
        }
    }
}
