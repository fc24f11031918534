/*
 * Builds and runs the new-game setup screen. Initialization creates a black bordered panel holding
 * the traits, house, game settings and portrait selectors, a title and a START button, then hides
 * the panel. Selector events feed back into this controller: the portrait name becomes the house's
 * last name, house colour changes recolour the portrait, and every change re-checks whether the
 * game may start. Open resets each selector with fresh values before the player sees it. START
 * reads the difficulty, traits, house and portrait choices and passes them to
 * MainMenuController.NewGame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Modding;
using Telmetra.StarDynasties.Engine.Simulation.Generators;
using Telmetra.StarDynasties.Engine.Services.MessageBoxServices;
using TMPro;
using Vectrosity;
using log4net;

class RevisedNewGameSubMenuController : SubMenuController
{
    static readonly Vector2 Margin = new Vector2(12, 12);
    static readonly Vector2 Spacing = new Vector2(10, 8);
    /// <summary>
    /// Width is the house selector and portrait selector side by side plus the gap and both side
    /// margins. Height is portrait, title and traits stacked with two gaps and both margins. This
    /// size fixes both the panel and its contents through their LayoutElements.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(
        HouseSelector.Size.x + PortraitSelector.Size.x + Spacing.x + Margin.x * 2,
        PortraitSelector.Size.y + TitleHeight + TraitsSelector.Size.y
        + Spacing.y * 2 + Margin.y * 2);

    const int TitleHeight = 32;

    MainMenuController MainMenuController;
    GameObject NewGameScreen;
    PortraitSelector PortraitSelector;
    HouseSelector HouseSelector;
    GameSettingsSelector GameSettingsSelector;
    TraitsSelector TraitsSelector;
    ButtonController StartButton;
    TooltipController TooltipController;

    public RevisedNewGameSubMenuController()
    {
    }

    /// <summary>
    /// Must run before Open or Close, because both use NewGameScreen, which is only created here.
    /// </summary>
    public void InitializeRevisedNewGameSubMenuController(GameObject menuContainer, MainMenuController mainMenuController)
    {
        MainMenuController = mainMenuController;

        NewGameScreen = UIFactory.CreateEmpty("New Game Screen", menuContainer);
        NewGameScreen.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        NewGameScreen.AddComponent<LayoutElement>().SetConcise(Size.x, Size.y, Size.x, Size.y);
        // The vertical layout centres the fixed-size contents object inside the screen.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(NewGameScreen,
            childAlignment: TextAnchor.MiddleCenter);
        var contents = UIFactory.CreateEmpty("Contents", NewGameScreen);
        contents.AddComponent<LayoutElement>().SetConcise(Size.x, Size.y, Size.x, Size.y);

        TraitsSelector = contents.CreateWithComponent<TraitsSelector>();
        TraitsSelector.InitializeTraitsSelector(mainMenuController.TooltipCanvasObject);
        // Each selector is placed from the edges of the one before it, so resizing one selector
        // moves the selectors that follow it.
        Rect traitsSelectorPosition = new Rect(Margin.x, Margin.y,
            TraitsSelector.Size.x, TraitsSelector.Size.y);
        TraitsSelector.gameObject.SetPositionInFixedParent(traitsSelectorPosition);
        TraitsSelector.TraitsChanged += new Action(TraitsSelector_TraitsChanged);

        HouseSelector = contents.CreateWithComponent<HouseSelector>();
        HouseSelector.ColorChanged += new Action<int>(HouseSelector_ColorChanged);
        // The house selector starts one vertical gap past the traits selector's far edge.
        Rect houseSelectorPosition = new Rect(Margin.x, traitsSelectorPosition.yMax + Spacing.y,
            HouseSelector.Size.x, HouseSelector.Size.y);
        HouseSelector.gameObject.SetPositionInFixedParent(houseSelectorPosition);
        // Renaming the house or faction can make the game startable or not, so the START button
        // state is re-checked.
        HouseSelector.HouseOrFactionNameChanged += () => { UpdateStartButtonStatus(); };

        GameSettingsSelector = contents.CreateWithComponent<GameSettingsSelector>();
        Rect gameSettingsPosition = new Rect(Margin.x, houseSelectorPosition.yMax + Spacing.y,
            GameSettingsSelector.Size.x, GameSettingsSelector.Size.y);
        GameSettingsSelector.gameObject.SetPositionInFixedParent(gameSettingsPosition);
        GameSettingsSelector.InitializeGameSettingsSelector(mainMenuController.TooltipCanvasObject);

        PortraitSelector = contents.CreateWithComponent<PortraitSelector>();
        PortraitSelector.NameChanged += new Action(PortraitSelector_NameChanged);
        // The portrait sits to the right of the house selector and lines up with the house
        // selector's edge next to the traits.
        Rect portraitSelectorPosition = new Rect(houseSelectorPosition.xMax + Spacing.x, traitsSelectorPosition.yMax + Spacing.y,
            PortraitSelector.Size.x, PortraitSelector.Size.y);
        PortraitSelector.gameObject.SetPositionInFixedParent(portraitSelectorPosition);

        var title = TextRenderer.CreateWithinContainer(contents);
        title.InitializeTextRenderer(type: TextType.HeadingText, alignment: TextAlignmentOptions.Center, text: LazyText.Get((object)"NEW GAME"));
        // The title spans the full inner width between the margins and follows the game settings
        // block.
        Rect titlePosition = new Rect(Margin.x, gameSettingsPosition.yMax + Spacing.y,
            Size.x - Margin.x * 2, TitleHeight);
        title.ContainerObject.SetPositionInFixedParent(titlePosition);

        StartButton = MainMenuController.AddButton(NewGameScreen, "START");
        // The START button is added to NewGameScreen itself, not to the fixed contents, so the
        // screen's vertical layout group positions it.
        StartButton.Clicked += new ButtonController.ClickedEventHandler(RevisedNewGameSubMenuController_Clicked);

        TooltipController = base.gameObject.AddComponent<TooltipController>();
        TooltipController.InitializeTooltipController(mainMenuController.TooltipCanvasObject);

        // The screen stays hidden until Open is called.
        Close();
    }

    /// <summary>
    /// Collects every choice on the screen and starts a new game. The Start button is enabled only
    /// while IsValid holds.
    /// </summary>
    void RevisedNewGameSubMenuController_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        Difficulty difficulty;
        // Easy is checked first, then Medium, which maps to Difficulty.Normal. If neither is
        // checked, the difficulty is Hard.
        if (GameSettingsSelector.ToggleEasy.IsChecked)
            difficulty = Difficulty.Easy;
        else if (GameSettingsSelector.ToggleMedium.IsChecked)
            difficulty = Difficulty.Normal;
        else
            difficulty = Difficulty.Hard;

        MainMenuController.NewGame(difficulty, TraitsSelector.StartingSkill, false, HouseSelector.Config.Flag,
        HouseSelector.HouseNameInput.Text, HouseSelector.FactionNameInput.Text, PortraitSelector.Portrait, PortraitSelector.Name, TraitsSelector.TraitList);
    }

    void HouseSelector_ColorChanged(int id)
    {
        // The colour id from the house selector is passed straight to the portrait.
        PortraitSelector.SetHouseColor(id);
    }

    public void Close()
    {
        NewGameScreen.SetActive(false);
    }

    /// <summary>
    /// Closing first and then reactivating resets the screen's active state before the selectors
    /// are refilled.
    /// </summary>
    public void Open()
    {
        Close();

        // update values and activate
        NewGameScreen.SetActive(true);
        // Each selector reseeds its own values here, so the screen shows a fresh random setup on
        // every open.
        PortraitSelector.NewGame();
        HouseSelector.NewGame();
        TraitsSelector.NewGame();
        // Called by hand after the selectors reset, so the house receives the new character's last
        // name and the START button state matches the new values.
        PortraitSelector_NameChanged();
        // Syncs the portrait with the house colour that HouseSelector.NewGame just chose.
        PortraitSelector.SetHouseColor(HouseSelector.Config.HouseColorID);
    }
    #region Event Handler

    /// <summary>
    /// Passes the character's last name to the house selector. The last name is everything after
    /// the first space, trimmed. For "Ada Voss" the space is at index 3, Substring(3) is " Voss",
    /// and the house receives "Voss". For "Jean Luc Picard" it receives "Luc Picard".
    /// </summary>
    void PortraitSelector_NameChanged()
    {
        string characterName = PortraitSelector.Name;

        // update noble house name
        string lastName;
        int index = characterName.IndexOf(' ');
        // With no space, as in "Ada", the whole name is used as the last name.
        if (index == -1)
            lastName = characterName;
        else
        {
            lastName = characterName.Substring(index).Trim();
            // A trailing space, as in "Ada ", trims to nothing, so the whole untrimmed name is
            // used instead.
            if (lastName.Length == 0)
                lastName = characterName;
        }
        HouseSelector.OnCharacterLastNameChanged(lastName);

        UpdateStartButtonStatus();
    }

    void TraitsSelector_TraitsChanged()
    {
        UpdateStartButtonStatus();
    }

    void UpdateStartButtonStatus()
    {
        // The selectors' change handlers are attached before StartButton is created during
        // initialization, so calls that arrive earlier are skipped.
        if (StartButton != null)
        {
            bool valid = IsValid();
            // An invalid setup disables the button, gives it a square image and attaches a tooltip
            // listing the start rules.
            StartButton.SetStatus(valid);
            if (valid)
            {
                StartButton.ClearImage();
                StartButton.SetTooltip(null);
            }
            else
            {
                StartButton.SetImage(MainManager.ResourceManager.GetImage("Square"));
                StartButton.SetTooltip(TooltipController, LazyText.Get((object)
                    ("You can only start the game if;" + Environment.NewLine +
                    "- <indent=4em>Your starting character has a first name and a last name</indent>" + Environment.NewLine +
                    "- <indent=4em>The player house has a name</indent>" + Environment.NewLine +
                    "- <indent=4em>The player faction has a name</indent>" + Environment.NewLine +
                    "- <indent=4em>You have selected between 1 and 4 personality traits</indent>" + Environment.NewLine +
                    "- <indent=4em>The total score of selected traits is equal to or less than 0</indent>")));
            }
        }
    }
    #endregion
    #region Helper
    /// <summary>
    /// The character name needs a space with non-blank text on both sides. For "Ada Voss",
    /// Substring(0, 4) trims to "Ada" and Substring(3) trims to "Voss", so the name passes. For "
    /// Voss", the first part trims to "" and the check fails. The house name and faction name must
    /// also be non-blank, and the trait selection must pass TraitsSelector.IsValid.
    /// </summary>
    bool IsValid()
    {
        string characterName = PortraitSelector.Name;

        bool valid = false;
        int index = characterName.IndexOf(' ');
        if (index != -1)
        {
            string firstName = characterName.Substring(0, index + 1).Trim();
            string lastName = characterName.Substring(index).Trim();
            if (firstName.Length > 0 && lastName.Length > 0)
                valid = true;
        }
        if (!valid)
            return false;

        if (HouseSelector.HouseNameInput.Text.Trim().Length == 0)
            return false;

        if (HouseSelector.FactionNameInput.Text.Trim().Length == 0)
            return false;

        if (!TraitsSelector.IsValid())
            return false;

        return true;
    }
    #endregion
}
