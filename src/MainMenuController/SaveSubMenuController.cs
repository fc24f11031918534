/*
 * Builds a hidden save dialog and a dimmed full-canvas "Saving Game..." overlay, then runs the
 * save on request. Save checks whether the game allows saving. If it does, a coroutine shows the
 * overlay for one frame, writes the save file, sets the success message and returns control to the
 * game. If not, the dialog opens with a message that depends on whether story mode is active, and
 * its OK button closes it and returns to the game. InitializeSaveSubMenuController must run before
 * Save, because Save uses the objects it creates.
 */
using System.Collections;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class SaveSubMenuController : SubMenuController
{
	GameObject SaveMenu;
	MainMenuController MainMenuController;
	TextRenderer SaveMessage;
	ButtonController OKButton;
	GameObject SavingGameMessageObject;

	public void InitializeSaveSubMenuController(MainMenuController mainMenuController,
		GameObject menuContainer)
	{
		MainMenuController = mainMenuController;
		SaveMenu = UIFactory.CreateEmpty("Save Menu", menuContainer);
		SaveMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
		SaveMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: 340);
		SaveMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 0);

		var gameSettingsMenuContents = UIFactory.CreateEmpty("Game Settings Menu Contents", SaveMenu);
		gameSettingsMenuContents.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter,
			true, true, true, true, 8);
		UIFactory.AddContentSizeFitter(gameSettingsMenuContents);
		SaveMessage = TextRenderer.CreateWithinContainer(gameSettingsMenuContents);
		SaveMessage.InitializeTextRenderer(null, TextType.Subheading, TextAlignmentOptions.Center);
		SaveMessage.ContainerLayoutElement.SetConcise(300, 0, 0, 64, 0, 0);

		OKButton = MainMenuController.AddButton(gameSettingsMenuContents, "OK");
		OKButton.Clicked += OkButton_Clicked;
		SavingGameMessageObject = UIFactory.CreateEmpty("Saving Message", this.MainMenuController.Canvas.gameObject);
		SavingGameMessageObject.AddComponent<Image>()
			.SetConcise(new Color(0, 0, 0, 0.5f));
		var savingGameMessage = TextRenderer.CreateWithinContainer(SavingGameMessageObject);
		savingGameMessage.InitializeTextRenderer(null, TextType.Title, TextAlignmentOptions.Center,
			"Saving Game...".ToLazyText());
		UIFactory.SetCustomStretch(SavingGameMessageObject, new Rect(0, 0, 100, 100), new Rect(0, 40, 100, 20));
		UIFactory.SetCustomStretch(savingGameMessage.ContainerObject, anchorMinX: 0, anchorMinY: 0f,
			anchorMaxX: 1f, anchorMaxY: 1f);
		SavingGameMessageObject.SetActive(false);
		// Both the dialog and the overlay start hidden; the overlay was already switched off just
		// above.
		Close();
	}

	void OkButton_Clicked(object sender, PointerEventData eventData)
	{
		Close();
		MainMenuController.BackToGame();
	}

	public void Close() => SaveMenu.SetActive(false);

	public void Save(GameManager gameManager)
	{
		Close();
		// Saving is refused unless the game reports it can save; the refusal text only differs
		// between story mode and normal turn play.
		if (gameManager.Game.CanSave())
		{
			StartCoroutine(SaveGame(gameManager));
		}
		else if (gameManager.Game.IsInStoryMode)
		{
			SaveMessage.SetText(
				"You can only save the game while being presented with the \"You consider your next action\" decision"
					.ToLazyText());
			SaveMenu.SetActive(true);
		}
		else
		{
			SaveMessage.SetText(
				@"You can only save the game when it is your turn to choose an action.  You cannot save the game during an event or decision."
					.ToLazyText());
			SaveMenu.SetActive(true);
		}
	}

	/// <summary>
	/// Runs as a coroutine so the overlay gets one rendered frame before the synchronous save call
	/// blocks the main thread.
	/// </summary>
	IEnumerator SaveGame(GameManager gameManager)
	{
		//show that the game is "saving" and wait for the frame to update before actually freezing the cpu...
		SavingGameMessageObject.SetActive(true);
		yield return null;
		// The overlay is hidden again before the save, so it is only ever seen for that single
		// frame.
		SavingGameMessageObject.SetActive(false);
		MainManager.ResourceManager.SaveFileManager.Save(gameManager.Game);
		SaveMessage.SetText("Game Saved".ToLazyText());
		OKButton.gameObject.SetActive(true);
		// The dialog is shown and then closed straight away, so it ends hidden and control goes
		// back to the game with no dialog left open.
		SaveMenu.SetActive(true);
		Close();
		MainMenuController.BackToGame();
	}
	
}
