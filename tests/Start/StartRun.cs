// Starts the program as the example does (the main scene, the player's folder, typed commands), each run in a
// load context of its own so that it starts afresh; the player's folder, settings and reports are a temp folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

// A run of the program takes over the process's console, current directory and environment: no two tests run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace StarDynasties.Tests.Start
{
    public sealed class StartRun : IDisposable
    {
        /// <summary>
        /// Each run object gets a new temp folder of its own.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("stardynasties-").FullName;

        /// <summary>A player's folder with the shipped text data, the guided scenario and the tmp/ folder (for the
        /// development tools' files); a returning player has started before (no guided scenario at the start) and has
        /// read this version's release notes.</summary>
        public StartRun(bool returningPlayer = true)
        {
            // Walks up from the test binaries to the first folder holding src/Assets/Resources.
            var resources = Path.Combine(Upward(AppContext.BaseDirectory).First(d => Directory.Exists(Path.Combine(d, "src", "Assets", "Resources"))), "src", "Assets", "Resources");
            Directory.CreateDirectory(Path.Combine(Folder, "Config"));
            foreach (var file in Directory.GetFiles(Path.Combine(resources, "Config"))) File.Copy(file, Path.Combine(Folder, "Config", Path.GetFileName(file)));
            File.Copy(Path.Combine(resources, "tutorial.sav"), Path.Combine(Folder, "tutorial.sav"));
            Directory.CreateDirectory(Path.Combine(Folder, "tmp"));
            // Without this file the program sees a first-time player.
            if (returningPlayer) File.WriteAllLines(PrefsFile, new[] { "FirstTimeLoad=int:0", "ReleaseNotes_1.0.0.0_Seen=int:1" });
        }

        public string PrefsFile => Path.Combine(Folder, "playerprefs.txt");

        static IEnumerable<string> Upward(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent) yield return d.FullName;
        }

        /// <summary>Starts the program and types the commands: a line, lines (arrays), or a line made from what
        /// was printed so far (Func); returns all it printed.</summary>
        public string Run(params object[] commands)
        {
            // Saved here and put back in finally, even when the program throws.
            var (cwd, stdout, stderr) = (Directory.GetCurrentDirectory(), Console.Out, Console.Error);
            var (prefs, data, seed) = (Environment.GetEnvironmentVariable("STARDYNASTIES_PLAYERPREFS"), Environment.GetEnvironmentVariable("XDG_DATA_HOME"), Environment.GetEnvironmentVariable("STARDYNASTIES_SEED"));
            Environment.SetEnvironmentVariable("STARDYNASTIES_PLAYERPREFS", PrefsFile);
            Environment.SetEnvironmentVariable("STARDYNASTIES_SEED", "1"); // the same galaxies every run
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            var output = new StringWriter();
            Console.SetOut(output);
            // Errors go to the same writer, so they sit in order among the screens.
            Console.SetError(output);
            try
            {
                Directory.SetCurrentDirectory(Folder);
                // Loading this assembly again in a Fresh context gives the program new statics.
                // Start is called on that copy of the type, not on this one.
                var copy = new Fresh().LoadFromAssemblyPath(typeof(StartRun).Assembly.Location).GetType(typeof(StartRun).FullName);
                // The reader and writer are passed as TextReader and TextWriter, base types shared
                // by both contexts.
                copy.GetMethod(nameof(Start), BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new Typed(commands, output), output });
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
                Directory.SetCurrentDirectory(cwd);
                Environment.SetEnvironmentVariable("STARDYNASTIES_PLAYERPREFS", prefs);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                Environment.SetEnvironmentVariable("STARDYNASTIES_SEED", seed);
            }
            return output.ToString();
        }

        /// <summary>What the example does, run inside the fresh load context.</summary>
        static void Start(TextReader commands, TextWriter output)
        {
            GameObject.Instantiate(Resources.Load<GameObject>("Camera")).name = "Camera";
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            new GameObject("UserReportForm", typeof(Canvas)).GetComponent<Canvas>().enabled = false;
            new GameObject("UserReporting", typeof(UserReportingScript));
            new GameObject("Main Manager", Type.GetType("MainManager, Assembly-CSharp"));
            Player.Run(commands, output);
        }

        /// <summary>A command: frames while the loading screen shows (the engine makes or loads the game on its own
        /// thread), a minute at most; the screens it looks at are left out of what was printed.</summary>
        public static readonly object WhileLoading = new Loading();

        sealed class Loading { }

        /// <summary>The screens printed, in order.</summary>
        public static string[] Screens(string output) => output.Split("--- screen").Skip(1).Select(s => s[..s.IndexOf("\n---\n")]).ToArray();

        sealed class Typed : TextReader
        {
            readonly Queue<object> commands;
            readonly StringWriter output;

            public Typed(object[] commands, StringWriter output)
            {
                this.commands = new Queue<object>(Lines(commands));
                this.output = output;
            }

            /// <summary>
            /// Nested arrays, such as OwnActions, are flattened at any depth.
            /// </summary>
            static IEnumerable<object> Lines(object[] commands) => commands.SelectMany(c => c is object[] more ? Lines(more) : new[] { c });

            int looked = -1;
            Stopwatch loading;

            public override string ReadLine()
            {
                // The marker first asks for a screen and remembers where the output stood, then
                // reads that screen on the next call.
                while (commands.Count > 0 && commands.Peek() is Loading)
                {
                    var printed = output.GetStringBuilder();
                    if (looked < 0)
                    {
                        loading ??= Stopwatch.StartNew();
                        looked = printed.Length;
                        return "screen";
                    }
                    var screen = printed.ToString(looked, printed.Length - looked);
                    // 5 is the length of "\n---\n".
                    int start = looked + screen.IndexOf("--- screen"), end = looked + screen.IndexOf("\n---\n") + 5;
                    var showsLoading = printed.ToString(start, end - start).Contains("LOADING...");
                    // The screen looked at is cut out, so Screens and the Funcs never see it.
                    printed.Remove(start, end - start);
                    looked = -1;
                    // While LOADING... shows, one more frame is waited. After a minute the marker
                    // is dropped all the same.
                    if (showsLoading && loading.Elapsed.TotalMinutes < 1)
                    {
                        Thread.Sleep(1);
                        return "frames 1";
                    }
                    commands.Dequeue();
                    loading = null;
                }
                // null ends the input. A Func is called only now, with all that was printed before
                // it.
                return commands.Count == 0 ? null : commands.Dequeue() switch { Func<string, string> f => f(output.ToString()), var c => (string)c };
            }
        }

        /// <summary>Loads the player's assemblies (and this one) anew; the rest is shared.</summary>
        sealed class Fresh : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                // Only these three are loaded anew, and only when present beside the tests. null
                // leaves every other assembly to the default context, shared by all runs.
                return name.Name is "UnityEngine" or "Assembly-CSharp" or "Telmetra.StarDynasties.Engine" && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        public void Dispose()
        {
            // A folder still in use is left behind rather than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
