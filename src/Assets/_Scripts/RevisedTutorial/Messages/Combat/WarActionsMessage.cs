/*
 * Opens up the war action features all at once. When shown, it lifts ten tutorial locks, from
 * analysing bodies to proposing a truce. When closed, it sets the ScrutinizeWarActions Steam stat.
 * It sits top-right, keeps the default button and shows no follow-up message itself.
 */
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Views;


internal class WarActionsMessage : TutorialMessage
{
    public WarActionsMessage(GameManager gameManager) : base(gameManager, "CombatTutorial.WarActions")
    {
        this.Alignment = CornerAlignment.TopRight;
        this.Position = new UnityEngine.Vector2(-40, -40);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.AnalyzeBodies);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.BreakTruce);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ChangeSquad);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.DemandSubmission);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.DemandVassalage);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.OfferPeace);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Outcomes);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.OptimizeLineup);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.OptimizingLineups);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ProposeTruce);
    }

    public override void OnClose()
    {
        // Set in OnClose rather than OnShow, so the stat is recorded only when the message closes.
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.ScrutinizeWarActions, true);
    }
}
