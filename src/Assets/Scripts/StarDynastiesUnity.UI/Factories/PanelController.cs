/*
 * Fixes the generic panel base to IPanelSubController, so callers such as
 * ExternalSubPanelController can create it with CreateWithComponent<PanelController> and use it
 * without a type argument.
 */
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

internal class PanelController : PanelController<IPanelSubController>
{
	public PanelController() : base()
	{
	}
}
