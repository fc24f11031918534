/*
 * Builds the options panel of the main menu in code and connects each control to a global setting.
 * InitializeOptionsSubMenuController must run first. It creates the panel under the given
 * container and sets each control's starting state from Settings, AudioManager or UIScaleManager.
 * It then subscribes handlers that write later changes straight back, and leaves the panel hidden
 * until Open is called. The autosave toggles behave as one exclusive group through their handlers,
 * and the UI scale buttons share ScaleButtonList, whose index encodes each button's multiplier.
 * The reset button clears Settings, asks MainMenuController to reload the options menu and
 * destroys this panel.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the controls that its handlers must read or change after setup; nothing here works until
/// InitializeOptionsSubMenuController has run.
/// </summary>
class OptionsSubMenuController : SubMenuController
{
	/// <summary>
	/// Created on the panel during setup and used by AddHeader and AddToggle to attach tooltip
	/// text, so it must exist before either is called.
	/// </summary>
	TooltipController TooltipController;

	/// <summary>
	/// Root of the panel; Open, Close and the reset handler all act on it, and it stays null until
	/// initialization.
	/// </summary>
	GameObject OptionsMenu;
	MainMenuController MainMenuController;

	/// <summary>
	/// The four autosave toggles form one exclusive group; each of their handlers reads and writes
	/// the other three.
	/// </summary>
	ToggleController AutosaveNever;
	ToggleController AutosavePerTurn;
	ToggleController AutosavePer4Turns;
	ToggleController AutosavePer10Turns;

	ToggleController AutoFocusOnDecisionsOff;
	ToggleController AutoFocusOnDecisionsStoryMode;
	ToggleController AutoFocusOnDecisionsOn;

	ToggleController AreYouSureOff;
	ToggleController AreYouSureOnDangerous;
	ToggleController AreYouSureOnAll;

	ToggleController PrototypeEventSystem;

	/// <summary>
	/// Scale buttons in creation order; ScaleButton_Clicked relies on index i holding the button
	/// for multiplier i * 0.25 + 1.
	/// </summary>
	List<TextStyledButtonController> ScaleButtonList = new List<TextStyledButtonController>();

	public OptionsSubMenuController()
	{
	}

	public void InitializeOptionsSubMenuController(GameObject menuContainer, MainMenuController mainMenuController)
	{
		MainMenuController = mainMenuController;

		OptionsMenu = UIFactory.CreateEmpty("Game Settings Menu", menuContainer);
		OptionsMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
		// The outer panel prefers a width of 340, leaving room around the 300-wide title and
		// headers.
		OptionsMenu.AddComponent<LayoutElement>().SetConcise(0, 0, preferredWidth: 340);
		OptionsMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true);

		// Set up before any content is built because AddHeader and AddToggle call it.
		TooltipController = OptionsMenu.AddComponent<TooltipController>();
		TooltipController.InitializeTooltipController(mainMenuController.TooltipCanvasObject);

		GameObject optionsMenuContents = UIFactory.CreateEmpty("Game Settings Menu Contents", OptionsMenu);
		optionsMenuContents.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 16);
		// Sizes the contents vertically to their preferred height, so the panel grows with the
		// number of sections, including the optional dev tools bank.
		optionsMenuContents.AddContentSizeFitter(ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

		TextRenderer titleLabel = TextRenderer.CreateWithinContainer(optionsMenuContents);
		titleLabel.InitializeTextRenderer(null, TextType.Heading, TextAlignmentOptions.Center, "OPTIONS".Get());
		titleLabel.ContainerLayoutElement.SetConcise(preferredWidth: 300, preferredHeight: 32);


		GameObject musicVolumeSection = UIFactory.CreateEmpty("Music Volume Label and Slider", optionsMenuContents);
		musicVolumeSection.AddComponent<LayoutElement>().SetConcise(0, 24);
		musicVolumeSection.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, true, true, true, true);


		TextRenderer musicVolumeHeader = TextRenderer.CreateWithinContainer(musicVolumeSection);
		musicVolumeHeader.ContainerLayoutElement.SetConcise(preferredWidth: 64);
		musicVolumeHeader.InitializeTextRenderer(null, TextType.MenuLabelSmall, TextAlignmentOptions.MidlineLeft, "MUSIC".Get());


		SliderController musicVolumeSlider = SliderController.Create(musicVolumeSection);
		// One color block is built here and also given to the effects slider; ColorBlock is a
		// struct, so each Slider receives its own copy.
		ColorBlock musicVolumeSliderColors = new ColorBlock()
		{
			normalColor = new Color(0.5f, 0.25f, 0, 1),
			highlightedColor = new Color(0.5f, 0.25f, 0, 1),
			pressedColor = new Color(0.5f, 0.25f, 0, 0.5f),
			disabledColor = new Color(0, 0, 0, 0.5f),
			colorMultiplier = 1
		};
		musicVolumeSlider.gameObject.GetComponent<Slider>().colors = musicVolumeSliderColors;
		// Starting positions come from AudioManager rather than Settings and are read only once,
		// here.
		musicVolumeSlider.Value = MainManager.AudioManager.MusicVolume;
		// Subscribed after Value is set, so the initial assignment cannot run the handler and
		// write the value back into AudioManager.
		musicVolumeSlider.ValueChanged += MusicVolumeSlider_ValueChanged;


		GameObject soundEffectsVolumeSection = UIFactory.CreateEmpty("Sound Effects Volume Label and Slider", optionsMenuContents);
		soundEffectsVolumeSection.AddComponent<LayoutElement>().SetConcise(0, 24);
		soundEffectsVolumeSection.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, true, true, true, true);


		TextRenderer soundEffectsVolumeHeader = TextRenderer.CreateWithinContainer(soundEffectsVolumeSection);
		soundEffectsVolumeHeader.ContainerLayoutElement.SetConcise(preferredWidth: 64);
		soundEffectsVolumeHeader.InitializeTextRenderer(null, TextType.MenuLabelSmall, TextAlignmentOptions.MidlineLeft, "SOUND EFFECTS".Get());


		SliderController soundEffectsVolumeSlider = SliderController.Create(soundEffectsVolumeSection);
		soundEffectsVolumeSlider.gameObject.GetComponent<Slider>().colors = musicVolumeSliderColors;
		soundEffectsVolumeSlider.Value = MainManager.AudioManager.EffectsVolume;
		soundEffectsVolumeSlider.ValueChanged += SoundEffectsVolumeSlider_ValueChanged;
		// Volume changes continuously while dragging, but the sample click plays only when the
		// pointer is released, so the player hears the new level once.
		soundEffectsVolumeSlider.gameObject.AddComponent<PointerUpHandler>().PointerUp += SoundEffectsVolumeSlider_PointerUp;


        GameObject helpTooltipSection = UIFactory.CreateEmpty(optionsMenuContents);
        helpTooltipSection.AddComponent<LayoutElement>().SetConcise(0, 24);
        helpTooltipSection.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, true, true, true, true);


        ToggleController showHelpMessagesToggle = ToggleController.Create(helpTooltipSection);

        showHelpMessagesToggle.gameObject.AddComponent<LayoutElement>().SetConcise(0, 24);

        showHelpMessagesToggle.SetText("Show Help Messages".Get());
        showHelpMessagesToggle.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
        showHelpMessagesToggle.RestyleMenu();
        // As with the sliders, the starting state is set before subscribing, so it is not written
        // back to Settings.
        showHelpMessagesToggle.IsChecked = Settings.ShowHelpTooltips;
        showHelpMessagesToggle.ValueChanged += ToggleHelpTooltips_ValueChanged;


		GameObject scaleMultiplierSection = UIFactory.CreateEmpty("UI Scale Multiplier Selection", optionsMenuContents);
		scaleMultiplierSection.AddLayoutGroup<HorizontalLayoutGroup>(null, TextAnchor.UpperLeft).
			SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, true, true, true, true);


		TextRenderer scaleMultiplierHeader = TextRenderer.CreateWithinContainer(scaleMultiplierSection);
		scaleMultiplierHeader.ContainerLayoutElement.SetConcise(preferredWidth: 64);
		scaleMultiplierHeader.InitializeTextRenderer(null, TextType.MenuLabelSmall, TextAlignmentOptions.MidlineLeft, "UI SCALING".Get());

		GameObject scaleMultiplierSelectionGrid = UIFactory.CreateEmpty("Grid", scaleMultiplierSection);
		GridLayoutGroup scaleMultiplierSelectionGridLayoutGroup = scaleMultiplierSelectionGrid.AddComponent<GridLayoutGroup>();
		scaleMultiplierSelectionGridLayoutGroup.cellSize = new Vector2(48, 24);

		// Builds one button per quarter step from x1 up to MaxScaleMultiplier. With a maximum of
		// 2, the bound is (2 - 1) * 4 = 4, so factors 0 to 4 give x1, x1.25, x1.5, x1.75 and x2.
		for (float scaleMultiplierMultiplyFactor = 0 ; scaleMultiplierMultiplyFactor <= (MainManager.UIScaleManager.MaxScaleMultiplier - 1) * 4; scaleMultiplierMultiplyFactor++)
		{
			// Declared inside the loop body, so each lambda below captures its own multiplier
			// rather than the shared float counter.
			float scaleMultiplier = scaleMultiplierMultiplyFactor * 0.25f + 1;

			TextStyledButtonController scaleButton = UIFactory.CreateWithComponent<TextStyledButtonController>(scaleMultiplierSelectionGrid);
			scaleButton.gameObject.AddComponent<LayoutElement>().SetConcise(24, 24);
			scaleButton.Text = "x" + scaleMultiplier;

			scaleButton.Clicked += (s, e) => ScaleButton_Clicked(s, e, scaleMultiplier);
			scaleButton.HighlightColor = new Color(1, 0.5f, 0);

			// Exact float comparison: a button is highlighted only if the current multiplier
			// equals its quarter step, and quarter steps are exactly representable.
			if (scaleMultiplier == MainManager.UIScaleManager.ScaleMultiplier)
			{
				scaleButton.BackColor = new Color(1, 0.5f, 0, 0.5f);
			}

			if (scaleMultiplier > MainManager.UIScaleManager.MaxScaleMultiplier)
			{
				scaleButton.IsButtonEnabled = false;
			}

			ScaleButtonList.Add(scaleButton);
		}




		// Each autosave toggle's checked state mirrors Settings.AutosaveFrequency, which stores a
		// turn count: 0 for never, 1 for every turn, 4 or 10. Any other stored value leaves all
		// four toggles unchecked.
		GameObject autosaveToggleBank = AddToggleBankWithHeader(optionsMenuContents, "AUTOSAVE FREQUENCY",
			"How often the game will automatically save your progress" + Environment.NewLine + Environment.NewLine + 
			"<i>Note: the game does not autosave during the scripted portion of the guided scenario</i>");

		AutosaveNever = AddToggle(autosaveToggleBank, "Never", 75,  
			"The game will not autosave your progress");
		AutosaveNever.IsChecked = Settings.AutosaveFrequency == 0;
		AutosaveNever.ValueChanged += AutosaveNever_ValueChanged;

		AutosavePerTurn = AddToggle(autosaveToggleBank, "Always", 75, 
			"The game will autosave at the start of each of your turns" + Environment.NewLine + Environment.NewLine +
			"<i>Note: the game does not autosave during the scripted portion of the guided scenario</i>");
		AutosavePerTurn.IsChecked = Settings.AutosaveFrequency == 1;
		AutosavePerTurn.ValueChanged += AutosavePerTurn_ValueChanged;

		AutosavePer4Turns = AddToggle(autosaveToggleBank, "1 / 4", 75,
			"The game will autosave every <v>4</v> turns (<v>2</v> years game time)" + Environment.NewLine + Environment.NewLine +
			"<i>Note: the game does not autosave during the scripted portion of the guided scenario</i>");
		AutosavePer4Turns.IsChecked = Settings.AutosaveFrequency == 4;
		AutosavePer4Turns.ValueChanged += AutosavePer4Turns_ValueChanged;

		AutosavePer10Turns = AddToggle(autosaveToggleBank, "1 / 10", 75,
			"The game will autosave every <v>10</v> turns (<v>5</v> years game time)" + Environment.NewLine + Environment.NewLine +
			"<i>Note: the game does not autosave during the scripted portion of the guided scenario</i>");
		AutosavePer10Turns.IsChecked = Settings.AutosaveFrequency == 10;
		AutosavePer10Turns.ValueChanged += AutosavePer10Turns_ValueChanged;



		// The dev tools bank is built only when the feature flag is set, and its handler writes
		// straight to Settings with no grouping logic.
		if(FeatureToggles.DevTools)
		{
			GameObject devToolsToggleBank = AddToggleBankWithHeader(optionsMenuContents, "DEV TOOLS");

			ToggleController devToolsToggle = AddToggle(devToolsToggleBank, "On/Off", 150);
			devToolsToggle.IsChecked = Settings.IsDevToolsEnabled;
			devToolsToggle.ValueChanged += (s, isOn) => { Settings.IsDevToolsEnabled = isOn; };
		}

		ButtonController resetButton = MainMenuController.AddButton(optionsMenuContents, "RESET");
		// Order matters here. Settings is reset first, then AudioManager reloads, since the
		// sliders take their starting values from AudioManager. The controls on this panel read
		// their values only once, so the main menu is asked to reload the options menu and this
		// panel is destroyed rather than updated.
		resetButton.Clicked += (s, e) =>
		{
			Settings.Reset();
			MainManager.AudioManager.ReloadSettings();

			MainMenuController.ReloadOptionsMenu();

			GameObject.Destroy(OptionsMenu);
		};

		// The panel starts hidden; Open must be called to show it.
		Close();
	}

	/// <summary>
	/// All autosave handlers follow one pattern. Turning this toggle on clears the other three and
	/// stores 0. Turning it off while no other toggle is on checks it again with SetCheckedSilent,
	/// so the group never ends with nothing selected. For example, clicking the already checked
	/// Never leaves it checked and AutosaveFrequency at 0.
	/// </summary>
	void AutosaveNever_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AutosavePerTurn.IsChecked = false;
			AutosavePer4Turns.IsChecked = false;
			AutosavePer10Turns.IsChecked = false;

			Settings.AutosaveFrequency = 0;
		}
		else
		{
			if (AutosavePerTurn.IsChecked == false && AutosavePer4Turns.IsChecked == false && AutosavePer10Turns.IsChecked == false)
			{
				AutosaveNever.SetCheckedSilent(true);
			}
		}
	}

	/// <summary>
	/// Same pattern as the Never handler, storing 1 for an autosave at the start of every turn.
	/// </summary>
	void AutosavePerTurn_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AutosaveNever.IsChecked = false;
			AutosavePer4Turns.IsChecked = false;
			AutosavePer10Turns.IsChecked = false;

			Settings.AutosaveFrequency = 1;
		}
		else
		{
			if (AutosaveNever.IsChecked == false && AutosavePer4Turns.IsChecked == false && AutosavePer10Turns.IsChecked == false)
			{
				AutosavePerTurn.SetCheckedSilent(true);
			}
		}
	}

	/// <summary>
	/// Same pattern as the Never handler, storing 4 for an autosave every fourth turn.
	/// </summary>
	void AutosavePer4Turns_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AutosaveNever.IsChecked = false;
			AutosavePerTurn.IsChecked = false;
			AutosavePer10Turns.IsChecked = false;

			Settings.AutosaveFrequency = 4;
		}
		else
		{
			if (AutosaveNever.IsChecked == false && AutosavePerTurn.IsChecked == false && AutosavePer10Turns.IsChecked == false)
			{
				AutosavePer4Turns.SetCheckedSilent(true);
			}
		}
	}

	/// <summary>
	/// Same pattern as the Never handler, storing 10 for an autosave every tenth turn.
	/// </summary>
	void AutosavePer10Turns_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AutosaveNever.IsChecked = false;
			AutosavePerTurn.IsChecked = false;
			AutosavePer4Turns.IsChecked = false;

			Settings.AutosaveFrequency = 10;
		}
		else
		{
			if (AutosaveNever.IsChecked == false && AutosavePerTurn.IsChecked == false && AutosavePer4Turns.IsChecked == false)
			{
				AutosavePer10Turns.SetCheckedSilent(true);
			}
		}
	}



	void AreYouSureOff_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AreYouSureOnDangerous.IsChecked = false;
			AreYouSureOnAll.IsChecked = false;

			Settings.ActionConfirmation = Settings.ActionConfirmationSetting.ConfirmNone;
		}
		else
		{
			if (AreYouSureOnDangerous.IsChecked == false && AreYouSureOnAll.IsChecked == false)
			{
				AreYouSureOff.SetCheckedSilent(true);
			}
		}
	}

	void AreYouSureOnDangerous_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AreYouSureOff.IsChecked = false;
			AreYouSureOnAll.IsChecked = false;

			Settings.ActionConfirmation = Settings.ActionConfirmationSetting.ConfirmHarsh;
		}
		else
		{
			if (AreYouSureOff.IsChecked == false && AreYouSureOnAll.IsChecked == false)
			{
				AreYouSureOnDangerous.SetCheckedSilent(true);
			}
		}
	}

	void AreYouSureOnAll_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AreYouSureOnDangerous.IsChecked = false;
			AreYouSureOff.IsChecked = false;

			Settings.ActionConfirmation = Settings.ActionConfirmationSetting.ConfirmAll;
		}
		else
		{
			if (AreYouSureOff.IsChecked == false && AreYouSureOnDangerous.IsChecked == false)
			{
				AreYouSureOnAll.SetCheckedSilent(true);
			}
		}
	}




	void AutoFocusOnDecisionsOff_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AutoFocusOnDecisionsStoryMode.IsChecked = false;
			AutoFocusOnDecisionsOn.IsChecked = false;

			Settings.AutoFocusOnDecisions = Settings.AutoFocusOnDecisionsSetting.Off;
		}
		else
		{
			if (AutoFocusOnDecisionsStoryMode.IsChecked == false && AutoFocusOnDecisionsOn.IsChecked == false)
			{
				AutoFocusOnDecisionsOff.SetCheckedSilent(true);
			}
		}
	}

	void AutoFocusOnDecisionsStoryMode_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AutoFocusOnDecisionsOff.IsChecked = false;
			AutoFocusOnDecisionsOn.IsChecked = false;

			Settings.AutoFocusOnDecisions = Settings.AutoFocusOnDecisionsSetting.OnlyInStoryMode;
		}
		else
		{
			if (AutoFocusOnDecisionsOff.IsChecked == false && AutoFocusOnDecisionsOn.IsChecked == false)
			{
				AutoFocusOnDecisionsStoryMode.SetCheckedSilent(true);
			}
		}
	}

	void AutoFocusOnDecisionsOn_ValueChanged(object sender, bool isOn)
	{
		if(isOn)
		{
			AutoFocusOnDecisionsOff.IsChecked = false;
			AutoFocusOnDecisionsStoryMode.IsChecked = false;

			Settings.AutoFocusOnDecisions = Settings.AutoFocusOnDecisionsSetting.On;
		}
		else
		{
			if (AutoFocusOnDecisionsOff.IsChecked == false && AutoFocusOnDecisionsStoryMode.IsChecked == false)
			{
				AutoFocusOnDecisionsOn.SetCheckedSilent(true);
			}
		}
	}

    void ToggleHelpTooltips_ValueChanged(object sender, bool isOn)
    {
        Settings.ShowHelpTooltips = isOn;
    }


    void MusicVolumeSlider_ValueChanged(object musicVolumeSlider, float volume)
	{
		MainManager.AudioManager.MusicVolume = volume;
	}

	void SoundEffectsVolumeSlider_ValueChanged(object soundEffectsVolumeSlider, float volume)
	{
		MainManager.AudioManager.EffectsVolume = volume;
	}

	/// <summary>
	/// Plays the ButtonClick effect once the pointer is released, as an audible sample of the
	/// chosen effects level.
	/// </summary>
	void SoundEffectsVolumeSlider_PointerUp(object soundEffectsVolumeSlider, PointerEventData eventData)
	{
		MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
	}

	/// <summary>
	/// Recovers each button's multiplier from its list index with the same formula as the build
	/// loop, highlights the match, dims the rest, then applies the scale. Clicking x1.5 matches
	/// only i = 2, since 2 * 0.25 + 1 = 1.5.
	/// </summary>
	void ScaleButton_Clicked(object sender, PointerEventData eventData, float scaleMultiplier)
	{
		for(int i = 0; i < ScaleButtonList.Count; i++)
		{
			if((i * 0.25f + 1) != scaleMultiplier)
			{
				// Unselected buttons get a half-transparent black back color on click, while at
				// build time only the selected button had its BackColor set.
				ScaleButtonList[i].BackColor = new UnityEngine.Color(0, 0, 0, 0.5f);
			}
			else
			{
				ScaleButtonList[i].BackColor = new UnityEngine.Color(1, 0.5f, 0, 0.5f);
			}
		}

		MainManager.UIScaleManager.Set(scaleMultiplier);
	}

	public void Close()
	{
		OptionsMenu.SetActive(false);
	}

	/// <summary>
	/// Deactivating before activating means an already open panel goes through a disable and enable
	/// cycle, so Unity runs OnDisable and OnEnable on its components again.
	/// </summary>
	public void Open()
	{
		Close();

		OptionsMenu.SetActive(true);
	}



	/// <summary>
	/// Builds a vertical section holding a header and, below it, a horizontal bank, then returns
	/// the bank for AddToggle. The header string also names the created objects.
	/// </summary>
	GameObject AddToggleBankWithHeader(GameObject container, string header, string headerTooltip = null)
	{
		GameObject toggleBankSection = AddSection(container, header);

		AddHeader(toggleBankSection, header, headerTooltip);

		return AddToggleBank(toggleBankSection, header);
	}
	GameObject AddSection(GameObject container, string name)
	{
		// The section pads its contents by 8 on the left and right, matching the slider and scale
		// rows above.
		GameObject autosaveSection = UIFactory.CreateEmpty(name + " - Toggle Bank", container);
		autosaveSection.AddLayoutGroup<VerticalLayoutGroup>().
			SetConcise(new RectOffset(8, 8, 0, 0), TextAnchor.UpperLeft, true, true, true, true);

		return autosaveSection;
	}

	TextRenderer AddHeader(GameObject container, string header, string tooltip = null)
	{
		TextRenderer renderer = TextRenderer.CreateWithinContainer(container);
		renderer.ContainerLayoutElement.SetConcise(preferredWidth: 300, preferredHeight: 24);
		renderer.InitializeTextRenderer(null, TextType.MenuLabelSmall, TextAlignmentOptions.Left, header.Get());

		// With no tooltip, nothing is attached; otherwise the text goes through Get, just as the
		// header does.
		if(tooltip != null)
		{
			TooltipController.SetTooltipText(renderer.ContainerObject, tooltip.Get());
		}

		return renderer;
	}

	GameObject AddToggleBank(GameObject container, string name)
	{
		GameObject toggleBankContainer = UIFactory.CreateEmpty("Toggle Bank - " + name, container);
		// Lays the bank's toggles out in a single row, aligned to the upper left.
		toggleBankContainer.AddLayoutGroup<HorizontalLayoutGroup>().SetConcise(null, TextAnchor.UpperLeft, false, true, true, true);

		return toggleBankContainer;
	}

	/// <summary>
	/// Expects the created toggle to already carry a LayoutElement and sizes it to the given width
	/// by 24. It then applies the light menu text color and styling, and attaches a tooltip only
	/// when one is given.
	/// </summary>
	ToggleController AddToggle(GameObject container, string name, float width, string tooltip = null)
	{
		ToggleController toggleController = ToggleController.Create(container);
		toggleController.GetComponent<LayoutElement>().SetConcise(width, 24);
		toggleController.SetText(name.Get());
		toggleController.SetTextColor(new Color(0.9f, 0.9f, 0.9f));
		toggleController.RestyleMenu();

		if (tooltip != null)
		{
			TooltipController.SetTooltipText(toggleController.gameObject, tooltip.Get());
		}

		return toggleController;
	}
}
