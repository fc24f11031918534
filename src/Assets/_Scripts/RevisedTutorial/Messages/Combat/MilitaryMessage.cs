/*
 * Follows ExecutorMessage in the combat tutorial. When shown, it sets the EngagePastWar Steam
 * stat. Once the player focuses the stored target star system, it moves on to ProjectionMessage.
 * Its text names the target system and that system's current leader.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Views;

using System.Collections.Generic;

using UnityEngine;

internal class MilitaryMessage : TutorialMessage
{
    public MilitaryMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.AnalysePosition")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new Vector2(-40, -40);
        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof(ExecutorMessage);
    }

    public override void OnShow()
    {
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.EngagePastWar, true);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        // When the target system is focused
        if (tutEvent == TutorialEvent.Trigger_EntitySwitched && this.GameManager.EntityViewManager.LeftEntity == this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem))
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<ProjectionMessage>();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        // The stored data must be a StarSystemView, or reading CurrentLeader on the next line
        // throws on null.
        StarSystemView starSystem = (this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem) as StarSystemView);
        textDict["TargetDuke"] = starSystem.CurrentLeader;
        textDict["TargetSystem"] = starSystem;
    }
}
