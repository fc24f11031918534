/*
 * Runs the game's main menu. Awake sets up the two canvases, a centred background, a hidden title
 * and an intro text, and starts the intro music. The first key press in Update replaces the intro
 * with the menu panel, its buttons and the sub-menu components, all built once by
 * ConstructStartMenu. New and loaded games are started by a GameLoadingControl on the main canvas,
 * which reports back through GameLoaded; that stores the GameManager and deactivates this object.
 * BackToMenu and BackToGame switch between this object and the game's object, and while a game is
 * held, starting, loading or exiting goes through the confirmation sub-menu first.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Diagnostic;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Steam;
using Telmetra.StarDynasties.Engine.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Not destroyed when a game starts, only deactivated by GameLoaded, so the menu and sub-menus
/// built by ConstructStartMenu are reused each time BackToMenu brings the player back.
/// </summary>
internal class MainMenuController : ExtendedBehaviour
{

    //This property lets us assign the game's main menu music to our dynamic music manager
    public AudioClip IntroMusicClip;
    public AudioClip TutorialMusicClip;

    private GameObject Background;
    private Sprite BackgroundSprite;
    private GameObject Title;
    private Sprite TitleSprite;
    private GameObject InteractionGateObject;
    /// <summary>
    /// True from ShowIntroText until the first key press; Update clears it so the intro is swapped
    /// for the menu exactly once.
    /// </summary>
    private bool IsShowingIntroText;
    /// <summary>
    /// Its container object is destroyed on that key press.
    /// </summary>
    private TextRenderer IntroTextRenderer;
    /// <summary>
    /// Root panel that holds the top-level buttons and is passed to every sub-menu as its parent;
    /// null until ConstructStartMenu runs, so NewGame, LoadGame and BackToMenu need the intro to
    /// have been dismissed.
    /// </summary>
    private GameObject Menu;
    private GameObject TopLevelMenu;

    private GameObject LoadGameMenu;
    /// <summary>
    /// Save and resume start hidden; BackToMenu shows them when the game is kept and hides them
    /// when it is ended.
    /// </summary>
    private ButtonController SaveGameButton;
    private ButtonController ResumeGameButton;

    /// <summary>
    /// Each sub-menu is added as a component on this GameObject in ConstructStartMenu and builds
    /// its content under Menu.
    /// </summary>
    private SaveSubMenuController SaveGameMenu;
    private RevisedNewGameSubMenuController RevisedNewGameSubMenu;
    private LoadGameSubMenuController LoadGameSubMenu;
    private OptionsSubMenuController OptionsSubMenu;
    private WelcomeSubMenuController WelcomeSubMenu;
    private ConfirmCloseSubMenuController ConfirmCloseSubMenu;
    private CreditsSubMenuController CreditsSubMenu;
    private ReleaseNotesSubMenuController ReleaseNotesSubMenu;
    private SocialMediaLinksController SocialMediaLinks;
    private LogosController DevLogos;
    private WishlistLinkController WishlistLinkController;
    internal Canvas Canvas { get; private set; }
    internal Canvas TooltipCanvas { get; private set; }
    /// <summary>
    /// The running game, or null; set by GameLoaded and cleared when a game is ended or replaced.
    /// Its null state decides whether Escape resumes a game and whether new, load and exit ask for
    /// confirmation.
    /// </summary>
    public GameManager CurrentGameManager { get; private set; }
    public GameObject TooltipCanvasObject { get; private set; }
    /// <summary>
    /// Gates creation of the wishlist link in ConstructStartMenu; while it is false
    /// WishlistLinkController stays null, which the scale handler checks before positioning it.
    /// </summary>
    private static readonly bool IsShowingWishlistLink = false;

    private MainMenuDevHelper DevHelper;



    /// <summary>
    /// The ScaleChanged subscription made here is removed in OnDestroy. Children named "Main
    /// Canvas" and "Tooltip Canvas" must exist under this object.
    /// </summary>
    public void Awake()
    {
        MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
        Canvas = transform.Find("Main Canvas").gameObject.GetComponent<Canvas>();
        TooltipCanvasObject = transform.Find("Tooltip Canvas").gameObject;
        TooltipCanvas = TooltipCanvasObject.GetComponent<Canvas>();
        Background = UIFactory.CreateEmpty("Background", Canvas.gameObject);
        BackgroundSprite = MainManager.ResourceManager.GetImage("background");
        Background.AddComponent<Image>().sprite = BackgroundSprite;
        // Anchors the background at the canvas midpoint, so any overflow from
        // RepositionBackgroundAndTitle is cropped evenly on both sides.
        UIFactory.SetAtMidpoint(Background, 0, 0);
        Title = UIFactory.CreateEmpty("Title", Canvas.gameObject);
        TitleSprite = MainManager.ResourceManager.GetImage("logolandscape");
        Title.AddComponent<Image>().sprite = TitleSprite;
        // Both canvases take the scale before sizing, because RepositionBackgroundAndTitle divides
        // pixel sizes by Canvas.scaleFactor.
        Canvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        TooltipCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        RepositionBackgroundAndTitle();
        // The title stays hidden behind the intro text; ConstructStartMenu shows it.
        Title.gameObject.SetActive(false);

        ShowIntroText();
        MainManager.AudioManager.StartMusicImmediately(IntroMusicClip);
    }

    /// <summary>
    /// Runs on first activation and again each time BackToMenu reactivates this object, so the stat
    /// is set every time the menu is reached.
    /// </summary>
    void OnEnable()
    {
        SteamManager.Wrapper.SetStat(SteamStatBoolKey.TUTORIAL_MAIN_MENU_REACHED, true);
    } 
    

    void Update()
    {
        // Input.anyKey is true while any key or mouse button is held; clearing the flag first
        // keeps the menu from being built a second time on later frames.
        if (IsShowingIntroText && Input.anyKey)
        {
            IsShowingIntroText = false;
            Destroy(IntroTextRenderer.ContainerObject);
            ConstructStartMenu();
        }
        // Update only runs while this object is active, and GetKeyDown fires once per press, so
        // Escape from the menu resumes the held game.
        if (CurrentGameManager != null && Input.GetKeyDown(KeyCode.Escape))
        {
            BackToGame();
        }
    }

    void OnDestroy()
    {
        MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
    }

    /// <summary>
    /// Reapplies the new scale and recomputes every element placed in scaled screen units, since
    /// those positions were fixed when they were created.
    /// </summary>
    private void UIScaleManager_ScaleChanged(float scaleMultiplier)
    {
        Canvas.scaleFactor = scaleMultiplier;
        TooltipCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;
        RepositionBackgroundAndTitle();
        // x is the scaled width minus the element width minus 8, so the right edge sits 8 units
        // in; for a scaled width of 1280 and a width of 200, x is 1072. The social links use the
        // same x rule and a y of the logo height plus 16, just past the logos.
        UIFactory.SetPositionInFixedParent(DevLogos.gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - LogosController.Size.x - 8, 8, LogosController.Size.x, LogosController.Size.y));
        UIFactory.SetPositionInFixedParent(SocialMediaLinks.gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - SocialMediaLinksController.Size.x - 8, LogosController.Size.y + 16, SocialMediaLinksController.Size.x, SocialMediaLinksController.Size.y));
        // The wishlist link exists only when IsShowingWishlistLink is set.
        if (WishlistLinkController != null)
        {
            UIFactory.SetPositionInFixedParent(WishlistLinkController.gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - global::WishlistLinkController.Size.x - 8, MainManager.UIScaleManager.ScaledScreenHeight - 8 - global::WishlistLinkController.Size.y, global::WishlistLinkController.Size.x, global::WishlistLinkController.Size.y));
        }
    }

    /// <summary>
    /// Sizes the background to cover the whole screen while keeping its aspect, dividing by the
    /// scale factor to turn pixels into canvas units. For a 1920x1080 screen (1.78), a 2.0
    /// background and scale 1, the first branch gives 2160x1080 and the sides are cropped; a wider
    /// screen takes the second branch, fills the width and crops top and bottom.
    /// </summary>
    private void RepositionBackgroundAndTitle()
    {
        var screenAspect = (float)Screen.width / Screen.height;
        var backgroundAspect = (BackgroundSprite.rect.width / BackgroundSprite.rect.height);

        if (screenAspect < backgroundAspect)
        {
            UIFactory.SetSize(Background, (Screen.height * backgroundAspect) / Canvas.scaleFactor, Screen.height / Canvas.scaleFactor);
        }
        else
        {
            UIFactory.SetSize(Background, Screen.width / Canvas.scaleFactor, Screen.width / (backgroundAspect * Canvas.scaleFactor));
        }


        var titleAspect = TitleSprite.rect.width / TitleSprite.rect.height;
        // The title hangs 5% of the screen height below the top centre and is 35% of the screen
        // width wide; at 1920 wide and scale 1 that is 672 units, and a title aspect of 4 makes it
        // 168 high.
        UIFactory.SetPositionFromTopMiddle(Title, 0, (Screen.height * -0.05f) / Canvas.scaleFactor);
        UIFactory.SetSize(Title, (Screen.width * 0.35f) / Canvas.scaleFactor, (Screen.width * 0.35f) / (titleAspect * Canvas.scaleFactor));
    }

    /// <summary>
    /// Hands the current game to the save sub-menu after closing any open panel.
    /// </summary>
    private void SaveGameButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        SaveGameMenu.Save(CurrentGameManager);
    }

    private void ResumeGameButton_Clicked(object arg1, PointerEventData arg2)
    {
        BackToGame();
    }

    private void CreditsMenu_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        CreditsSubMenu.Open();
    }

    private void RevisedNewGameButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        RevisedNewGameSubMenu.Open();
    }

    private void ChangeLogButton_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        ReleaseNotesSubMenu.Open();
    }

    /// <summary>
    /// Closes all seven sub-menus; the handlers that open one call this first so panels do not
    /// stack. Every sub-menu field must already be set, so this works only after
    /// ConstructStartMenu.
    /// </summary>
    private void CloseAllSubMenus()
    {
        ReleaseNotesSubMenu.Close();
        RevisedNewGameSubMenu.Close();
        OptionsSubMenu.Close();
        LoadGameSubMenu.Close();
        SaveGameMenu.Close();
        CreditsSubMenu.Close();
        ConfirmCloseSubMenu.Close();
    }



    private void OptionsController_Clicked(object sender, PointerEventData eventData)
    {
        CloseAllSubMenus();
        OptionsSubMenu.Open();
    }

    private void LoadGameButton_Clicked(object arg1, PointerEventData arg2)
    {
        CloseAllSubMenus();
        LoadGameSubMenu.Open();
    }

    /// <summary>
    /// With no game held, hides the menu and starts loading at once; otherwise the same steps run
    /// only if the confirmation is accepted. The optional arguments are forwarded unchanged to the
    /// GameLoadingControl, which is given this controller so it can call GameLoaded.
    /// </summary>
    public void NewGame(Difficulty difficulty, HouseRole skill, bool isDebugLoad = false, HouseFlag flag = null, string houseName = null, string factionName = null, IPortrait portrait = null, string charName = null, IList<IStartingTrait> traitList = null, bool isUsingTutorial = false)
    {
        CloseAllSubMenus();

        // No game manager yet so we load straight away
        if (CurrentGameManager == null)
        {
            // The menu stays hidden while loading; GameLoaded then deactivates this whole object.
            Menu.SetActive(false);
            var GameLoadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
            GameLoadingControlObject.AddComponent<GameLoadingControl>().InitializeGameLoadingControl(this, difficulty, isDebugLoad, flag, houseName, factionName, portrait, charName, traitList, skill, isUsingTutorial);
        }
        else
        {
            ConfirmCloseSubMenu.Open(() =>
                {
                    Menu.SetActive(false);
                    // The old game is destroyed and the reference cleared before the new load
                    // starts, so CurrentGameManager stays null until GameLoaded sets it again.
                    Destroy(CurrentGameManager.gameObject);
                    CurrentGameManager = null;
                    var GameLoadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
                    GameLoadingControlObject.AddComponent<GameLoadingControl>().InitializeGameLoadingControl(this, difficulty, isDebugLoad, flag, houseName, factionName, portrait, charName, traitList, skill, isUsingTutorial);
                },
                true
            );
        }
    }

    /// <summary>
    /// Same flow as NewGame, loading from a save file; it also handles the load sub-menu's
    /// GameLoadRequested event and LoadTutorial.
    /// </summary>
    public void LoadGame(string filename)
    {
        CloseAllSubMenus();
        // No game manager yet so we load straight away
        if (CurrentGameManager == null)
        {
            Menu.SetActive(false);
            var GameLoadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
            GameLoadingControlObject.AddComponent<GameLoadingControl>().InitializeGameLoadingControl(this, filename);
        }
        else
        {
            ConfirmCloseSubMenu.Open(() =>
            {
                Menu.SetActive(false);
                Destroy(CurrentGameManager.gameObject);
                CurrentGameManager = null;
                var GameLoadingControlObject = UIFactory.CreateEmpty("Loading Control", Canvas.gameObject);
                GameLoadingControlObject.AddComponent<GameLoadingControl>().InitializeGameLoadingControl(this, filename);
            },
            true
        );
        }
    }

    /// <summary>
    /// Needs a scene object named "UserReporting" with a UserReportingScript; unlike the other
    /// buttons it leaves sub-menus as they are.
    /// </summary>
    private void FeedbackButton_Clicked(object sender, PointerEventData eventData)
    {
        GameObject reportingObject = GameObject.Find("UserReporting");
        UserReportingScript report = reportingObject.GetComponent<UserReportingScript>();
        report.CreateUserReport();
    }


    /// <summary>
    /// Quits at once when no game is held, otherwise only after confirmation; Application.Quit has
    /// no effect inside the Unity Editor.
    /// </summary>
    private void ExitToDesktopButtonClicked(object arg1, PointerEventData arg2)
    {
        if (CurrentGameManager == null)
        {
            Application.Quit();
        }
        else
        {
            ConfirmCloseSubMenu.Open(() =>
            {
                Application.Quit();
            },
                false
            );
        }
    }




    /// <summary>
    /// Reactivates this object and the menu. With endGame and a held game, that game is destroyed
    /// and save and resume are hidden; in every other case both buttons are shown.
    /// </summary>
    internal void BackToMenu(bool endGame)
    {
        gameObject.SetActive(true);
        Menu.SetActive(true);
        if (endGame && CurrentGameManager != null)
        {
            Destroy(CurrentGameManager.gameObject);
            CurrentGameManager = null;
            SaveGameButton.gameObject.SetActive(false);
            ResumeGameButton.gameObject.SetActive(false);
        }
        else
        {
            SaveGameButton.gameObject.SetActive(true);
            ResumeGameButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Needs CurrentGameManager to be set; Update checks that before calling. Hides the menu,
    /// reactivates the game's object and lets the game manager resume.
    /// </summary>
    internal void BackToGame()
    {
        CloseAllSubMenus();
        gameObject.SetActive(false);
        CurrentGameManager.gameObject.SetActive(true);
        CurrentGameManager.ResumeGame();
    }

    /// <summary>
    /// Called by GameLoadingControl when loading ends: keeps the new game, removes the loading
    /// control's object and hides the menu object, whose Menu child was already hidden by NewGame
    /// or LoadGame.
    /// </summary>
    internal void GameLoaded(GameLoadingControl gameLoadingControl, GameManager gameManager)
    {
        CurrentGameManager = gameManager;
        Destroy(gameLoadingControl.gameObject);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Places the intro text in a centred 2:1 box covering 60% of the limiting side. At a scaled
    /// 1920x1080 (ratio 1.78) the box is 1152x576; at 3440x1440 (ratio 2.39) it is 1728x864.
    /// </summary>
    private void ShowIntroText()
    {
        var LazyIntroText = LazyText.Get("    In the 22nd century humanity had a foothold in the stars, but the inadvertent destruction of Earth has plunged the galaxy into a new dark age." + Environment.NewLine + Environment.NewLine +
        "    In the years since the Collapse, there has been the near total loss of the political, technological, and economic advances of human civilization.  The initial focus of the colonies, never intended to be self-sufficient, was simply survival.  Disconnection of the lifeline of resources from Earth wiped out many, and the survivors faced a most desperate enemy - each other.  The ensuing lawlessness shattered the old political structure and led to the rise of warlords and a brutal cycle of subsistence and war." + Environment.NewLine + Environment.NewLine +
        "    Several hundred years later the colonies have stabilised into a simple feudal society unable to understand and extend the technological artifacts it uses to survive.  An aristocratic elite fight between themselves for the right to rule over the scattered fragments of human kind." + Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine +

        "Press any key to continue...");
        Vector2 aspect;
        var aspectRatio = MainManager.UIScaleManager.ScaledScreenWidth / MainManager.UIScaleManager.ScaledScreenHeight;
        if (aspectRatio < 2)
        {
            aspect = new Vector2(MainManager.UIScaleManager.ScaledScreenWidth * 0.6f, (MainManager.UIScaleManager.ScaledScreenWidth * 0.6f) / 2);
        }
        else
        {
            aspect = new Vector2(MainManager.UIScaleManager.ScaledScreenHeight * 0.6f * 2, MainManager.UIScaleManager.ScaledScreenHeight * 0.6f);
        }


        IntroTextRenderer = TextRenderer.CreateWithinContainer(Canvas.gameObject);

        // The first rect is the full scaled screen and the second the centred box; for 1920x1080
        // its offset is ((1920-1152)/2, (1080-576)/2) = (384, 252).
        UIFactory.SetCustomStretch(IntroTextRenderer.ContainerObject, new Rect(0, 0, MainManager.UIScaleManager.ScaledScreenWidth, MainManager.UIScaleManager.ScaledScreenHeight), new Rect((MainManager.UIScaleManager.ScaledScreenWidth - aspect.x) / 2, (MainManager.UIScaleManager.ScaledScreenHeight - aspect.y) / 2, aspect.x, aspect.y));

        IntroTextRenderer.InitializeTextRenderer(null, Telmetra.StarDynasties.Engine.UI.TextType.INTRO_PANEL, TextAlignmentOptions.MidlineJustified, LazyIntroText, TextLinkMode.Inactive, Color.white);
        // Auto sizing shrinks the font until the whole passage fits the box.
        IntroTextRenderer.enableAutoSizing = true;

        IntroTextRenderer.characterSpacing = 1;
        IntroTextRenderer.wordSpacing = 1;

        // From here on, the next key press in Update dismisses the intro.
        IsShowingIntroText = true;

    }

    /// <summary>
    /// Builds the menu once, on leaving the intro: the panel, the top-level button column, the
    /// version label, every sub-menu, the logos and links, and then runs the first-run and
    /// release-notes checks.
    /// </summary>
    private void ConstructStartMenu()
    {
        Title.gameObject.SetActive(true);

        Menu = UIFactory.CreateEmpty("Menu", Canvas.gameObject);
        Menu.AddComponent<Image>().material = UIFactory._NormalBlur;
        // Menu lays its children out horizontally, and each sub-menu controller receives Menu as
        // its parent.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(Menu, null, TextAnchor.UpperLeft, false, true, true, true, -2);
        UIFactory.SetSize(Menu, 0, Screen.height);
        UIFactory.SetPositionFromTopLeft(Menu, 0, 0, -1, -1);
        // Anchored to the left edge and stretched to full height, while the fitter sets the width
        // from the children's preferred size.
        UIFactory.SetCustomStretch(Menu, 0, 0, 0, 1);
        UIFactory.AddContentSizeFitter(Menu, ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.Unconstrained);

        // Set up the main/top-level menu:
        TopLevelMenu = UIFactory.CreateEmpty("Top Level Menu", Menu);
        TopLevelMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        UIFactory.AddLayoutElement(TopLevelMenu, 0, 0, 200);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(TopLevelMenu, null, TextAnchor.MiddleCenter, true, true, true, true, 0);
        var buttonsContainer = UIFactory.CreateEmpty("Main Menu Contents", TopLevelMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(buttonsContainer, null, TextAnchor.UpperLeft, true, true, true, true, -2);
        UIFactory.AddContentSizeFitter(buttonsContainer, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        // Resume and save are created hidden; BackToMenu shows them once a game exists.
        ResumeGameButton = AddButton(buttonsContainer, "RESUME GAME");
        ResumeGameButton.gameObject.SetActive(false);
        ResumeGameButton.Clicked += ResumeGameButton_Clicked;
        SaveGameButton = AddButton(buttonsContainer, "SAVE GAME");
        SaveGameButton.gameObject.SetActive(false);
        SaveGameButton.Clicked += SaveGameButton_Clicked;
        var spacer = UIFactory.CreateEmpty("Spacing", buttonsContainer);
        spacer.AddComponent<LayoutElement>().SetConcise(0, 16, 0, 0, 0, 0);
        var tutorialYes = AddButton(buttonsContainer, "GUIDED SCENARIO");
        tutorialYes.Clicked += GuidedScenarioButton_Clicked;
        var newGameButton = AddButton(buttonsContainer, "NEW GAME");
        newGameButton.Clicked += RevisedNewGameButton_Clicked;
        var optionsButton = AddButton(buttonsContainer, "OPTIONS");
        optionsButton.Clicked += OptionsController_Clicked;
        var loadGameButton = AddButton(buttonsContainer, "LOAD GAME");
        loadGameButton.Clicked += LoadGameButton_Clicked;
        var changeLog = AddButton(buttonsContainer, "CHANGE LOG");
        changeLog.Clicked += ChangeLogButton_Clicked;
        var feedback = AddButton(buttonsContainer, "FEEDBACK");
        feedback.Clicked += FeedbackButton_Clicked;
        var credits = AddButton(buttonsContainer, "CREDITS");
        credits.Clicked += CreditsMenu_Clicked;
        var exit = AddButton(buttonsContainer, "EXIT");
        exit.Clicked += ExitToDesktopButtonClicked;
        var spacer2 = UIFactory.CreateEmpty("Spacing", buttonsContainer);
        spacer2.AddComponent<LayoutElement>().SetConcise(0, 16, 0, 0, 0, 0);

        // The version label ignores the layout and sits in a fixed 100x20 rect; clicking it opens
        // the latest release notes.
        var versionRenderer = TextRenderer.CreateWithinContainer(Menu);
        versionRenderer.InitializeTextRenderer(null, Telmetra.StarDynasties.Engine.UI.TextType.VERSION, TextAlignmentOptions.BottomLeft, LazyText.Get("v" + Main.Version), TextLinkMode.Inactive);
        versionRenderer.ContainerLayoutElement.ignoreLayout = true;
        UIFactory.SetPositionInFixedParent(versionRenderer.ContainerObject, new Rect(2, 2, 100, 20));
        versionRenderer.ContainerObject.AddComponent<PointerClickHandler>().PointerClicked += VersionRenderer_PointerClicked;

        SaveGameMenu = gameObject.AddComponent<SaveSubMenuController>();
        SaveGameMenu.InitializeSaveSubMenuController(this, Menu);
        RevisedNewGameSubMenu = gameObject.AddComponent<RevisedNewGameSubMenuController>();
        RevisedNewGameSubMenu.InitializeRevisedNewGameSubMenuController(Menu, this);
        LoadGameSubMenu = gameObject.AddComponent<LoadGameSubMenuController>();
        LoadGameSubMenu.InitializeLoadGameSubMenuController(Menu, this);
        // Load requests from the load sub-menu go through LoadGame, so they get the same
        // confirmation rule.
        LoadGameSubMenu.GameLoadRequested += LoadGame;
        // ReloadOptionsMenu leaves the options panel open, so it is closed at once and the menu
        // starts with no panel showing.
        ReloadOptionsMenu();
        OptionsSubMenu.Close();
        ReleaseNotesSubMenu = gameObject.AddComponent<ReleaseNotesSubMenuController>();
        ReleaseNotesSubMenu.InitializeReleaseNotesSubMenuController(Menu, this);

        CreditsSubMenu = gameObject.AddComponent<CreditsSubMenuController>();
        CreditsSubMenu.InitializeCreditsSubMenuController(Menu, this);

        ConfirmCloseSubMenu = gameObject.AddComponent<ConfirmCloseSubMenuController>();
        ConfirmCloseSubMenu.InitializeConfirmCloseSubMenuController(Menu);

        // The first-run flag is captured before it is cleared below, so the tutorial check at the
        // end still sees it. Release notes open automatically only after the first run and only
        // while the current notes are marked unseen, and are then marked seen.
        var isFirstLoad = Settings.IsFirstEverLoad;
        if (!Settings.IsFirstEverLoad && !Settings.HasSeenCurrentReleaseNotes)
        {
            ReleaseNotesSubMenu.OpenLast();
            Settings.HasSeenCurrentReleaseNotes = true;
        }
        Settings.IsFirstEverLoad = false;

        // Social links
        SocialMediaLinks = UIFactory.CreateWithComponent<SocialMediaLinksController>(Menu);
        SocialMediaLinks.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionInFixedParent(SocialMediaLinks.gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - SocialMediaLinksController.Size.x - 8, LogosController.Size.y + 16, SocialMediaLinksController.Size.x, SocialMediaLinksController.Size.y));

        // Dev logos
        DevLogos = UIFactory.CreateWithComponent<LogosController>(Menu);
        DevLogos.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionInFixedParent(DevLogos.gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - LogosController.Size.x - 8, 8, LogosController.Size.x, LogosController.Size.y));
        
        if(IsShowingWishlistLink)
        {
            WishlistLinkController = UIFactory.CreateWithComponent<WishlistLinkController>(Menu);
            WishlistLinkController.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            UIFactory.SetPositionInFixedParent(WishlistLinkController.gameObject, new Rect(MainManager.UIScaleManager.ScaledScreenWidth - global::WishlistLinkController.Size.x - 8, MainManager.UIScaleManager.ScaledScreenHeight - 8 -global::WishlistLinkController.Size.y, global::WishlistLinkController.Size.x, global::WishlistLinkController.Size.y));
        }

        // The dev helper goes on the main canvas rather than inside Menu, and receives this
        // controller.
        DevHelper = UIFactory.CreateWithComponent<MainMenuDevHelper>(Canvas.gameObject);
        DevHelper.InitializeMainMenuDevHelper(this);

        // On the first run ever, the tutorial save is loaded at once; with no game held, LoadGame
        // starts it without confirmation.
        if (isFirstLoad)
        {
            LoadTutorial();
        }
    }

    private void GuidedScenarioButton_Clicked(object sender, PointerEventData eventData)
    {
        LoadTutorial();
    }

    /// <summary>
    /// Rebuilds the options sub-menu and leaves it open. Destroy on a component takes effect at the
    /// end of the frame, so the old and new components briefly coexist.
    /// </summary>
    public void ReloadOptionsMenu()
    {
        if(OptionsSubMenu != null)
        {
            Destroy(OptionsSubMenu);
        }
        OptionsSubMenu = gameObject.AddComponent<OptionsSubMenuController>();
        OptionsSubMenu.InitializeOptionsSubMenuController(Menu, this);
        OptionsSubMenu.Open();
    }

    /// <summary>
    /// Plays the click sound here because the label uses a plain PointerClickHandler instead of a
    /// ButtonController.
    /// </summary>
    private void VersionRenderer_PointerClicked(object sender, PointerEventData eventData)
    {
        MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
        CloseAllSubMenus();
        ReleaseNotesSubMenu.OpenLast();
    }

    /// <summary>
    /// Static so other menus can build buttons with the same look: each is 32 units tall through
    /// its layout element, has its image cleared and four state colours set, and gets a black
    /// sliced border child stretched over its full area.
    /// </summary>
    public static ButtonController AddButton(GameObject menu, string name, bool enabled = true)
    {
        var getStartHandler = UIFactory.CreateEmpty(menu).AddComponent<ButtonController>();
        getStartHandler.SetText(name);
        UIFactory.AddLayoutElement(getStartHandler.gameObject, 0, 32, 0, 32, 0, 0);
        getStartHandler.ClearImage();
        getStartHandler.SetColors(new Color(0, 0, 0, 0), new Color(1, 0.5f, 0, 0.5f), new Color(1, 0.5f, 0, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0.5f));
        getStartHandler.SetStatus(enabled);

        var border = UIFactory.CreateEmpty("Button Border", getStartHandler.gameObject);
        border.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        UIFactory.AddCanvasGroup(border);
        UIFactory.SetCustomStretch(border, 0, 0, 1, 1);

        return getStartHandler;
    }

    /// <summary>
    /// Goes through LoadGame, so while a game is held the tutorial also waits for confirmation.
    /// </summary>
    private void LoadTutorial()
    {
        LoadGame("tutorial.sav");
    }
}
