using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

/// <summary>Draw attention to the vassal limit in the bottom toolbar.</summary>
/// <remarks>
/// The UI needs to have popped open and the vassals counter glow drawn for the arrow positioning to work. Provides
/// messages suggesting other tutorial topics.
/// </remarks>
internal class VassalLimitMessage : TutorialMessage
{
    public VassalLimitMessage(GameManager gameManager) : base(gameManager, "VassalLimit.Limit")
    {
        this.Alignment = CornerAlignment.BottomLeft;
        this.Position = new Vector2(440.0f, BottomLeftToolbarController.Size.y + 50.0f);
    }

    public override void OnShow()
    {
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(new Vector2(BottomLeftToolbarController.VassalTextRect.xMin + (BottomLeftToolbarController.VassalTextRect.width * 0.75f), BottomLeftToolbarController.VassalTextRect.yMax + 50.0f), new Vector2(BottomLeftToolbarController.VassalTextRect.xMin + (BottomLeftToolbarController.VassalTextRect.width * 0.75f), BottomLeftToolbarController.VassalTextRect.yMax - 2.0f));

        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.DukeLoyalty);
        this.GameManager.Game.TutorialStateManager.Unlock(TutorialLock.Vassals);
    }

    public override void OnClose()
    {
        if (this.GameManager.UpdatePanelsManager.CurrentUpdate == null)
        {
            this.GameManager.TutorialDisplayManager.ShowMessage<SuggestionsMessage>();
        }
    }

    protected override void PopulateTextDictionary(System.Collections.Generic.IDictionary<string, object> textDict)
    {
        textDict["PCHouse"] = this.GameManager.Game.GalaxyView.PlayerHouse;
        textDict["PCSystem"] = this.GameManager.Game.GalaxyView.PlayerHomeSystem;
    }
}
