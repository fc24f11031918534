/*
 * Shows a developer console over the main menu. Update toggles it with the backquote or Delete key
 * when both dev-tool settings are on, and OnGUI draws it each frame as a centred immediate-mode
 * column of buttons. Awake builds a white texture and two inactive profiler objects.
 * InitializeMainMenuDevHelper must run next, because showing or hiding the console switches the
 * click-blocking image it creates. The first three buttons hide the console and then start a game
 * or activate a profiler; the last calls the Steam wrapper and leaves the console open.
 */
using System;
using Telmetra.StarDynasties.Engine.Utility;
using UnityEngine;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Steam;

internal class MainMenuDevHelper : ExtendedBehaviour
{
    /// <summary>
    /// Set by InitializeMainMenuDevHelper; StartDebugGame starts the new game through it.
    /// </summary>
    private MainMenuController MainMenuController;
    /// <summary>
    /// The console state: OnGUI draws only while this is true, and ShowDevGUI and HideDevGUI keep
    /// BackgroundImage active in step with it.
    /// </summary>
    private bool IsShowingDevGUI;
    private UnityEngine.UI.Image BackgroundImage;
    /// <summary>
    /// Built lazily inside OnGUI because GUI.skin can only be read during OnGUI calls; reused on
    /// every later frame.
    /// </summary>
    private UnityEngine.GUIStyle SolidBoxStyle;
    /// <summary>
    /// A white background lets GUI.backgroundColor alone decide each box's colour, since the tint
    /// multiplies the texture.
    /// </summary>
    private UnityEngine.Texture2D WhiteTexture;
    private Assets.Scripts.Profiling.SimulationProfilerAsync SimulationProfilerAsync;
    private Assets.Scripts.Profiling.SimulationProfilerBlocking SimulationProfilerBlocking;

    private static readonly UnityEngine.Color PanelBackgroundTint = new UnityEngine.Color(0f, 0f, 0f, 0.7f);
    private static readonly UnityEngine.Color GeneralPanelTitleBackgroundColor = new UnityEngine.Color(0.3f, 0.3f, 0.3f);
    private static readonly UnityEngine.Color PanelTitleColor = UnityEngine.Color.yellow;

    private static readonly UnityEngine.Color EntityPanelButtonContent = UnityEngine.Color.yellow;
    private static readonly UnityEngine.Color EntityPanelButtonBackgroundContent = UnityEngine.Color.white;

    /// <summary>
    /// Fills a width×height array with col and assigns it to a new texture; Apply uploads the
    /// pixels so the texture can be drawn. Used here only for a 2×2 white fill.
    /// </summary>
    static UnityEngine.Texture2D MakeTex(int width, int height, UnityEngine.Color col)
    {
        UnityEngine.Color[] pix = new UnityEngine.Color[width * height];
        for (int i = 0; i < pix.Length; i++)
            pix[i] = col;

        UnityEngine.Texture2D result = new UnityEngine.Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();
        return result;
    }
     
    private void Awake()
    {
        name = "Main Menu Dev Helper";

        WhiteTexture = MakeTex(2, 2, UnityEngine.Color.white);

        // Each profiler is parented here, initialized with null, then deactivated, so it stays
        // idle until its button activates it; nothing here turns it off again.
        var simulationProfilerAsyncObject = new UnityEngine.GameObject("Simulation Profiler Async");
        simulationProfilerAsyncObject.SetParent(gameObject);
        SimulationProfilerAsync = simulationProfilerAsyncObject.GetAddComponent<Assets.Scripts.Profiling.SimulationProfilerAsync>();
        SimulationProfilerAsync.InitializeSimulationProfilerAsync(null);
        simulationProfilerAsyncObject.SetActive(false);

        var simulationProfilerBlockObject = new UnityEngine.GameObject("Simulation Profiler Blocking");
        simulationProfilerBlockObject.SetParent(gameObject);
        SimulationProfilerBlocking = simulationProfilerBlockObject.GetAddComponent<Assets.Scripts.Profiling.SimulationProfilerBlocking>();
        SimulationProfilerBlocking.InitializeSimulationProfilerBlocking(null);
        simulationProfilerBlockObject.SetActive(false);
    }

    /// <summary>
    /// Must be called after Awake and before the first toggle key press, because ShowDevGUI and
    /// HideDevGUI dereference BackgroundImage.
    /// </summary>
    public void InitializeMainMenuDevHelper(MainMenuController mainMenuController)
    {
        MainMenuController = mainMenuController;

        UIFactory.SetCustomStretch(gameObject, 0f, 0f, 1f, 1f);

        // Transparent image stretched over this object; its active state follows IsShowingDevGUI,
        // so it covers the menu only while the console shows.
        BackgroundImage = UIFactory.CreateWithComponent<UnityEngine.UI.Image>("Click Blocker", gameObject);
        UIFactory.SetCustomStretch(BackgroundImage.gameObject, 0f, 0f, 1f, 1f);
        BackgroundImage.SetConcise(new UnityEngine.Color(0f, 0f, 0f, 0f));
        BackgroundImage.gameObject.SetActive(false);

        // Starts hidden, which also deactivates the blocker.
        HideDevGUI();
    }

    private void Update()
    {
        // Both flags must be set; either key flips the current state.
        if (Settings.IsDevToolsEnabled && Settings.IsDevToolsShowingInternal)
        {
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.BackQuote) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Delete))
            {
                if (IsShowingDevGUI)
                    HideDevGUI();
                else
                    ShowDevGUI();
            }
        }
    }

    void OnGUI()
    {
        if (IsShowingDevGUI)
        {
            if (SolidBoxStyle == null)
            {
                SolidBoxStyle = new UnityEngine.GUIStyle(UnityEngine.GUI.skin.box);
                SolidBoxStyle.normal.background = WhiteTexture;
            }

            // The panel is 300 wide, full screen height and centred: on a 1920-wide screen
            // xPosition = 960 - 150 = 810.
            float width = 300;
            float height = UnityEngine.Screen.height;
            float xPosition = UnityEngine.Screen.width / 2f - width / 2f;

            float titleHeight = 24f;

            // GUI.backgroundColor and GUI.contentColor are global GUI state, so each is set just
            // before the draw it should affect.
            UnityEngine.GUI.backgroundColor = PanelBackgroundTint;
            UnityEngine.GUI.Box(new UnityEngine.Rect(xPosition, 0, width, height), string.Empty, SolidBoxStyle);

            UnityEngine.GUI.backgroundColor = GeneralPanelTitleBackgroundColor;
            UnityEngine.GUI.contentColor = PanelTitleColor;
            UnityEngine.GUI.Box(new UnityEngine.Rect(xPosition, 0, width, titleHeight), "Development Console", SolidBoxStyle);

            UnityEngine.GUI.contentColor = EntityPanelButtonContent;
            UnityEngine.GUI.backgroundColor = EntityPanelButtonBackgroundContent;
            // Buttons are laid out from the bottom of the 24-pixel title strip down, within the
            // panel width.
            UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(xPosition, titleHeight, width, height - titleHeight));
            if (UnityEngine.GUILayout.Button("Start Debug Game"))
                StartDebugGame();
            if (UnityEngine.GUILayout.Button("Profiling Async"))
                ProfilingAsync();
            if (UnityEngine.GUILayout.Button("Profiling Block"))
                ProfilingBlock();
            if (UnityEngine.GUILayout.Button("Dump Global Stats"))
                SteamManager.Wrapper.DumpGlobalStats();
            UnityEngine.GUILayout.EndArea();
        }
    }

    private void ShowDevGUI()
    {
        IsShowingDevGUI = true;
        BackgroundImage.gameObject.SetActive(IsShowingDevGUI);
    }

    private void HideDevGUI()
    {
        IsShowingDevGUI = false;
        BackgroundImage.gameObject.SetActive(IsShowingDevGUI);
    }

    private void StartDebugGame()
    {
        HideDevGUI();
        // Next(5) returns 0 to 4, which is cast to HouseRole. The difficulty is the current
        // new-game setting, which GameSettingsSelector writes.
        MainMenuController.NewGame(Settings.NewGame_Difficulty, (HouseRole)new System.Random().Next(5));
    }

    private void ProfilingAsync()
    {
        HideDevGUI();
        // The console and its click blocker are hidden before the profiler object becomes active.
        SimulationProfilerAsync.gameObject.SetActive(true);
    }

    private void ProfilingBlock()
    {
        HideDevGUI();
        SimulationProfilerBlocking.gameObject.SetActive(true);
    }
}
