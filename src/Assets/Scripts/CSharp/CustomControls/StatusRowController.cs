/*
 * Draws a half-transparent dark strip holding one CombinedOutcomeStatusEventControl, set in from
 * each edge by Margin. The owner calls InitializeHappinessRowController with a pixel size whenever
 * the layout changes. Set then passes the moral-act outcomes and social-status events on to that
 * control.
 */
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class StatusRowController : ExtendedBehaviour
{
    const float Margin = 2f;

    CombinedOutcomeStatusEventControl StatusRow;

    void Awake()
    {
        this.name = "Public Opinion Indicator";

        this.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, .5f);
        StatusRow = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>(this.gameObject);
    }

    public void InitializeHappinessRowController(GameManager gameManager, Vector2 size)
    {
        // Size 200x32 gives a 196x28 area at (2, 2), with tokens half its height (14).
        Rect statusRect = new Rect(Margin, Margin, size.x - Margin * 2, size.y - Margin * 2);
        StatusRow.InitializeCombinedOutcomeStatusEventControl(gameManager, statusRect.size, statusRect.height / 2f, false, TokenRow.AlignmentType.Left);
        UIFactory.SetPositionInFixedParent(StatusRow.gameObject, statusRect);
    }

    public void Set(IList<MoralActOutcomeView> outcomeList, IList<SocialStatusEventView> eventList)
    {
        StatusRow.Set(outcomeList, eventList);
    }
}
