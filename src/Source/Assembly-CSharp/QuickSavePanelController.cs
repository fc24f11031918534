/*
 * Sets up a modal panel whose message is "Game Saved". Its init method passes the game manager,
 * that text and two true flags to the base modal initializer.
 */
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.UI;

using Parameters = Telmetra.StarDynasties.Engine.Parameters;

internal class ConfirmSavePanelController : ModalPanelController
{
	public ConfirmSavePanelController()
	{
	}

	public void InitializeConfirmSavePanelController(GameManager gameManager)
	{
		this.InitializeModalPanelController(gameManager, LazyText.Get("Game Saved", null, null, null, null, null, null, null, null), true, true);
	}
}
