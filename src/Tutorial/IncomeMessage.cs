/*
 * Economic tutorial step on the house's Accounts sub-panel. Showing it unlocks the actual expense
 * levy, ledger and pre-existing expense locks, boxes a 50-by-50 spot and opens Accounts for the
 * player house. Closing it fires the ViewLedger tutorial event.
 */
using Telmetra.StarDynasties.Engine.Domain;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class IncomeMessage : TutorialMessage
{
    public IncomeMessage(GameManager gameManager) : base(gameManager, "EconomicTutorial.AccountsTab")
    {
        this.Alignment = CornerAlignment.TopLeft;

        this.Position = new Vector2(440.0f, -250.0f);
    }

    public override void OnShow()
    {
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.ActualExpenselevy);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Ledger);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.PreExistingExpenses);

        this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(109.0f, MainManager.UIScaleManager.ScaledScreenHeight - 276.0f, 50.0f, 50.0f));

        // SetSubPanel relies on the focused house making the left panel a DomainPanelController;
        // otherwise the as cast gives null.
        this.GameManager.EntityViewManager.Focus(this.GameManager.Game.GalaxyView.PlayerHouse, true, EntityViewManager.NavigationDirection.New);
        (this.GameManager.PanelManager.LeftPanelController as DomainPanelController).SetSubPanel("Accounts");
    }

    public override void OnTutorialEvent(TutorialEvent tutEvent)
    {
        if (tutEvent == TutorialEvent.Focus)
        {
            this.GameManager.TutorialDisplayManager.ClearAnnotations();
            // Any HouseView in the left panel restores the box, not only the player house. This is
            // a looser test than the target OnShow focuses.
            if (this.GameManager.EntityViewManager.LeftEntity is HouseView)
            {
                this.GameManager.TutorialDisplayManager.ShowRectangle(new Rect(109.0f, MainManager.UIScaleManager.ScaledScreenHeight - 276.0f, 50.0f, 50.0f));
            }
        }
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.ViewLedger);
    }
}
