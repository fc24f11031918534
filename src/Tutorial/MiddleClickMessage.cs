/*
 * OK-button tutorial message about middle-clicking that records itself as seen on close. Its
 * Character text entry is the tutorial data stored under TutorialDataKey.Character, which
 * QuickbarMessage and CharacterImportanceMessage also read.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.StarSystemViews;
using Telmetra.StarDynasties.Engine.RevisedTutorial;

using UnityEngine;

internal class MiddleClickMessage : TutorialMessage
{
    public MiddleClickMessage(GameManager gameManager) : base(gameManager, "DynamicTutorial.MiddleClicking")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);

        this.ButtonAction = ButtonActions.OK;
    }

    public override void OnClose()
    {
        this.GameManager.Game.TutorialStateManager.TrackSeen<MiddleClickMessage>();
    }

    protected override void PopulateTextDictionary(IDictionary<string, object> textDict)
    {
        textDict["Character"] = this.GameManager.Game.TutorialStateManager.GetTutorialData(TutorialDataKey.Character);
    }
}
