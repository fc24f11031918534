/*
 * Economic tutorial step that unlocks colony actions when shown. When it closes with no update
 * panel current, it opens PoliticsMessage; otherwise its close shows nothing.
 */
using Telmetra.StarDynasties.Engine.Descriptions;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class RebuildColonyMessage : TutorialMessage
{
    public RebuildColonyMessage(GameManager gameManager) : base(gameManager, "EconomicTutorial.RebuildColony")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);
    }

    public override void OnShow()
    {
        // The tutorial data under TutorialDataKey.StarSystem must be a StarSystemView. Otherwise
        // the as cast gives null and GetPosition on the next line throws.
        var starSystem = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem) as StarSystemView;
        Vector3 position = starSystem.GetPosition();
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Colony);
    }

    public override void OnClose()
    {
        if (this.GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<PoliticsMessage>();
        }
    }
}
