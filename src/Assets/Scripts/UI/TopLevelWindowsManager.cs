using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;

namespace Assets.Scripts.UI
{
	/// <summary>
	/// Handles communication between top level windows so that they can properly open/close one another as needed.
	/// </summary>
	class TopLevelWindowsManager
	{
		private TopLevelWindowController CurrentController = null;
		private List<TopLevelWindowController> WindowList = new List<TopLevelWindowController>();

		public TopLevelWindowsManager(GameManager gameManager)
		{

		}

		public void Register(TopLevelWindowController controller)
		{
			if (!WindowList.Contains(controller))
			{
				WindowList.Add(controller);
				controller.gameObject.SetActive(false);
			}
		}

		public void Show(TopLevelWindowController controller)
		{
			if (CurrentController != null && CurrentController != controller)
			{
				if (CurrentController.SuppressesOtherTopWindows)
					return; // if the window is not closable, show the current window instead
				else
					CurrentController.gameObject.SetActive(false); // otherwise, if the window is closable, close it
			}

			CurrentController = controller;
			CurrentController.gameObject.SetActive(true);
			CurrentController.UpdateContents();
		}

		public void Hide(TopLevelWindowController controller = null)
		{
			if (controller == null)
				controller = CurrentController;

			if (controller != null && controller == CurrentController)
			{
				CurrentController.gameObject.SetActive(false);
				CurrentController = null;
			}
		}
	}
}
