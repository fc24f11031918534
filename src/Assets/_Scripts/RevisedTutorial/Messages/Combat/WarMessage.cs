/*
 * Introduces war against the target system and names ProjectionMessage as the type it chains from.
 * When shown, it unlocks battles and queues a battle update. Once the start attack button is
 * pressed, it moves on to AttackSystemMessage. Its text names the target system, that system's
 * current leader and its faction.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using System.Collections.Generic;
using UnityEngine;

internal class WarMessage : TutorialMessage
{
    public WarMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.War")
    {
        this.Alignment = CornerAlignment.TopLeft;
        this.Position = new UnityEngine.Vector2(440, -300);
        this.ButtonAction = ButtonActions.None;

        this.ChainedFromMessageType = typeof(ProjectionMessage);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Battles);
        this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.Trigger_QueueBattleUpdate);
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Trigger_StartAttackButtonPressed)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<AttackSystemMessage>();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        // The stored data must be a StarSystemView, because all three placeholders are read from
        // this one lookup.
        StarSystemView starSystem = (this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.StarSystem) as StarSystemView);
        textDict["TargetDuke"] = starSystem.CurrentLeader;
        textDict["TargetSystem"] = starSystem;
        textDict["TargetFaction"] = starSystem.Faction;
    }
}
