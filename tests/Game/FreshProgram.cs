// Runs a test's body in a fresh copy of the program started as the example starts it: Unity's stand-in, the
// engine's and the front-end loaded anew (their static state starts afresh), in a player's folder of StartRun.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading;
using StarDynasties.Tests.Start;
using Telmetra.StarDynasties.Engine;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StarDynasties.Tests.Game
{
    /// <summary>Tests that change the current directory or the environment run alone, one at a time.</summary>
    [Xunit.CollectionDefinition("Game session", DisableParallelization = true)]
    public class GameSessionCollection { }

    /// <summary>
    /// Apart from Run, these helpers touch the copy's static state, so they are called only from
    /// bodies that Run invokes.
    /// </summary>
    internal static class FreshProgram
    {
        /// <summary>Calls the static method of the test class in the fresh copy; its failures are the test's.</summary>
        public static void Run(Type testClass, string body)
        {
            // The folder is disposed only after finally has restored the directory and the
            // environment.
            using var folder = new StartRun();
            // Saved before they change; a null restored in finally removes the variable again.
            string cwd = Directory.GetCurrentDirectory(), prefs = Environment.GetEnvironmentVariable("STARDYNASTIES_PLAYERPREFS"), data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                Environment.SetEnvironmentVariable("STARDYNASTIES_PLAYERPREFS", folder.PrefsFile);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Folder);
                Directory.SetCurrentDirectory(folder.Folder);
                // Fresh loads the three program assemblies anew, and everything else comes from
                // the default context. This keeps xUnit's types shared, so failures still reach
                // the runner.
                var copy = new Fresh().LoadFromAssemblyPath(testClass.Assembly.Location).GetType(testClass.FullName);
                // The body must be a static, non-public, parameterless method of the test class.
                copy.GetMethod(body, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                // The inner exception is rethrown with its own stack, so the assertion that failed
                // is reported instead of the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Environment.SetEnvironmentVariable("STARDYNASTIES_PLAYERPREFS", prefs);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            }
        }

        /// <summary>In the fresh copy: the typed commands (see Player.Run).</summary>
        public static void Type(params string[] commands) => Player.Run(new StringReader(string.Join("\n", commands)), TextWriter.Null);

        /// <summary>In the fresh copy: frames while the loading screen shows (the engine makes or loads the game on its
        /// own thread), a minute at most.</summary>
        public static void WhileLoading()
        {
            // Sleep(1) leaves time to the loading thread. After a minute the loop returns even if
            // loading has not finished.
            for (var waited = Stopwatch.StartNew(); UnityEngine.Object.FindObjectOfType<GameLoadingControl>() != null && waited.Elapsed.TotalMinutes < 1; Thread.Sleep(1))
                Player.RunFrame();
        }

        /// <summary>In the fresh copy: the main scene, past the intro to the main menu, then the typed commands.</summary>
        public static void Start(params string[] commands)
        {
            // Unity names an instantiated copy "Camera(Clone)", so the name is set back to the
            // prefab's.
            GameObject.Instantiate(Resources.Load<GameObject>("Camera")).name = "Camera";
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            new GameObject("UserReportForm", typeof(Canvas)).GetComponent<Canvas>().enabled = false;
            new GameObject("UserReporting", typeof(UserReportingScript));
            new GameObject("Main Manager", typeof(MainManager));
            // Space skips the intro, and the frames on either side let the menu appear.
            Type("frames 5", "key Space", "frames 5");
            Type(commands);
        }

        /// <summary>In the fresh copy: the program with a game of a fixed seed loaded as the load menu loads it.</summary>
        public static GameManager LoadedGame(int seed)
        {
            Start();
            // The save goes to the current directory, which Run has set to the run's folder.
            // Result blocks until the game has been created.
            new GameLoader().CreateGame(new GameConfig { Seed = seed, FactionName = "the Test Union", HouseName = "House Test", CharacterName = "Ana Test" }).Result.Save("fixed.sav");
            UnityEngine.Object.FindObjectOfType<MainMenuController>().LoadGame("fixed.sav");
            WhileLoading();
            Type("frames 5");
            return UnityEngine.Object.FindObjectOfType<GameManager>();
        }

        /// <summary>In the fresh copy: the lines the screen shows (see Player.Run), trimmed.</summary>
        public static string[] Screen()
        {
            var screen = new StringWriter();
            Player.Run(new StringReader("screen"), screen);
            // Trimming also drops the '\r' of any "\r\n" line ends.
            return screen.ToString().Split('\n').Select(line => line.Trim()).ToArray();
        }

        /// <summary>In the fresh copy: a click on an object that shows no text (a star), then a frame.</summary>
        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            // Execute sends the click straight to the object, so no raycast or layout is needed.
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current) { button = button, clickCount = 1 }, ExecuteEvents.pointerClickHandler);
            Player.RunFrame();
        }

        private sealed class Fresh : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                // Only these three assemblies are loaded anew, and only if they lie beside the
                // tests. Null defers everything else to the default context.
                return name.Name is "UnityEngine" or "Assembly-CSharp" or "Telmetra.StarDynasties.Engine" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
