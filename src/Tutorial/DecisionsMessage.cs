/*
 * Plain decisions tutorial step, anchored 40 units in from the top-right corner, with no behaviour
 * of its own. OpinionDetailsMessage opens it on the Honor event, and ReputationMessage names it as
 * the message it is chained from.
 */
using Telmetra.StarDynasties.Engine.Currencies;
using Telmetra.StarDynasties.Engine.Mapmodes;
using Telmetra.StarDynasties.Engine.Products;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Types;
using Telmetra.StarDynasties.Engine.Updates;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.StarSystemViews;

using UnityEngine;

internal class DecisionsMessage : TutorialMessage
{
    public DecisionsMessage(GameManager gameManager) : base(gameManager, "DecisionsTutorial.Decisions")
    {
        this.Alignment = CornerAlignment.TopRight;

        this.Position = new Vector2(-40.0f, -40.0f);
    }
}
