/*
 * OK-button tutorial message that boxes the quickbar at the bottom-left, draws an arrow to it and
 * records itself as seen when closed.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine;

internal class QuickbarMessage : TutorialMessage
{
    public QuickbarMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.Quickbar")
    {
        this.Alignment = CornerAlignment.BottomLeft;

        this.Position = new Vector2(440.0f, 200.0f);

        this.ButtonAction = ButtonActions.OK;
    }

    public override void OnShow()
    {
        this.GameManager.TutorialDisplayManager.ShowRectangle(
            new Rect(4.0f, 4.0f, QuickbarController.PanelSize.x - 6.0f, QuickbarController.SlotSize.y + QuickbarController.Margin.y * 2.0f - 8.0f));

        // The arrow ends 10 units past the box's far corner on each axis. With a panel 300 wide,
        // slots 40 high and a margin of 5, the box is 294 by 42 and the arrow ends at (308, 56).
        this.GameManager.TutorialDisplayManager.ShowFixedArrow(
            new Vector2(430.0f, 190.0f),
            new Vector2(4.0f + QuickbarController.PanelSize.x - 6.0f + 10.0f, 4.0f + QuickbarController.SlotSize.y + QuickbarController.Margin.y * 2.0f - 8.0f + 10.0f));
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<QuickbarMessage>();
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        // StarSystem is the location of the stored tutorial character. That data must be a
        // CharacterView; otherwise the as cast gives null.
        textDict["StarSystem"] = (this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.Character) as CharacterView).Location;
    }
}
