// Jobs 1 to 10 of JOBS.md, each started as a player starts the program and read on the printed screen.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static StarDynasties.Tests.Start.StartRun;

namespace StarDynasties.Tests.Start
{
    /// <summary>
    /// Every test here starts the program through StartRun.Run. Each run takes over the console,
    /// current directory and environment, so the tests in this collection must not run side by
    /// side.
    /// </summary>
    [Collection("Unity player")]
    public class StartTests
    {
        /// <summary>
        /// For a returning player, a key pressed on the intro text goes straight to the main menu,
        /// and the frames let the scene settle before and after it. Job1 shows that on a first
        /// start the same key loads the guided scenario instead.
        /// </summary>
        internal static readonly string[] ToMenu = { "frames 3", "key Space", "frames 3" };
        /// <summary>
        /// The main menu's buttons, all looked for on the menu screen in Job1.
        /// </summary>
        static readonly string[] MenuButtons = { "GUIDED SCENARIO", "NEW GAME", "OPTIONS", "LOAD GAME", "CHANGE LOG", "FEEDBACK", "CREDITS", "EXIT" };

        /// <summary>NEW GAME, the character named Tomas Vale (the house follows the surname), the faction named the Vale
        /// Concord (the first input field), START.</summary>
        internal static readonly object[] NewGame =
        {
            "click NEW GAME", "frames 2", "screen",
            (Func<string, string>)(o => "click " + Regex.Matches(o, @"Text: Name\n\[Input Field\]\n  Text: (.*)").Last().Groups[1].Value),
            Enumerable.Repeat("key Backspace", 30).ToArray(), "type Tomas Vale", "key Return",
            "click Input Field", Enumerable.Repeat("key Backspace", 30).ToArray(), "type the Vale Concord", "key Return", "screen", "click START", WhileLoading, "frames 30",
        };

        /// <summary>
        /// Each text is matched as a plain substring, and the first text not found fails the test.
        /// </summary>
        static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts) Assert.Contains(text, screen);
        }

        /// <summary>On the load menu's CHOOSE SAVE list just printed, a click on the last save.</summary>
        static readonly Func<string, string> ClickTheSave =
            o => "click " + Regex.Matches(o, @"CHOOSE SAVE\n\[Saved Game Container\]\n  \[Event Handler\]\n  Text: (.*)").Last().Groups[1].Value;

        [Fact]
        public void Job1_IntroTextThenAnyKeyThenMenuAndTheFirstStartLoadsTheGuidedScenario()
        {
            // No prefs file is written, so the program sees a first start. The key on the intro
            // loads the guided scenario, and WhileLoading waits out its loading screen.
            using var run = new StartRun(returningPlayer: false);
            var screens = Screens(run.Run("frames 3", "screen", "key Space", WhileLoading, "frames 30", "screen", "key Escape", "screen"));
            Shows(screens[0], "In the 22nd century humanity had a foothold in the stars");
            Assert.DoesNotContain("NEW GAME", screens[0]);
            Shows(screens[1], "Welcome", "NEXT");
            // Escape from the running tutorial opens the menu, which then also offers RESUME GAME
            // and SAVE GAME and shows the version text.
            Shows(screens[2], MenuButtons);
            Shows(screens[2], "RESUME GAME", "SAVE GAME", "v1.0.0.0");
        }

        [Fact]
        public void Job2_NewGameWithThePlayersNamesRunsOnTheGalaxyMap()
        {
            using var run = new StartRun();
            // NewGame prints two screens of its own, the new game panel and the filled-in names,
            // so screens[0] and [1] here are those. Its first click is on the default name, read
            // from the screen just printed, and 30 backspaces clear the field before typing.
            var output = run.Run(ToMenu, NewGame, "screen", "click Event Handler", "frames 2", "screen", "click Flag", "frames 2", "screen",
                "key Escape", "frames 2", "click NEW GAME", "frames 2", "click START", "frames 2", "click YES", "screen", WhileLoading, "frames 30",
                "click Event Handler", "frames 2", "screen", "click Map Background", "frames 2", "screen");
            var screens = Screens(output);
            Shows(screens[0], "NEW GAME", "STARTING CHARACTER", "PLAYER HOUSE", "GAME SETTINGS", "TRAITS", "START");
            Shows(screens[1], "Tomas Vale", "House Vale", "the Vale Concord");
            // screens[2] is the map once the game is made and WhileLoading has dropped the loading
            // screens.
            Shows(screens[2], "END TURN", "Date: Early 2500", " Label: ");
            Assert.DoesNotContain("GUIDED SCENARIO", screens[2]);
            Shows(screens[3], "Tomas Vale", "You, Age:");
            Shows(screens[4], "HOUSE VALE", "Faction: the Vale Concord");

            // A second game in the session: the loading screen shows while the engine makes it; on its map, a click on
            // the background closes the open panel.
            Shows(screens[5], "LOADING...");
            // click Event Handler opens the character panel as in screens[3], and the next click
            // on the map background must close it again.
            Shows(screens[6], "END TURN", "You, Age:");
            Assert.DoesNotContain("You, Age:", screens[7]);
            // The whole printed output is searched, console errors included, so any text
            // containing Exception fails the test, even between screens.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void Job3_GuidedScenarioLoadsTheTutorialAndRunsIt()
        {
            using var run = new StartRun();
            // ToMenu leaves this returning player on the menu, and WhileLoading leaves the loading
            // screens out, so screens[0] is the scenario's first page.
            var screens = Screens(run.Run(ToMenu, "click GUIDED SCENARIO", WhileLoading, "frames 30", "screen", "click NEXT", "frames 2", "screen"));
            Shows(screens[0], "Welcome", "You lead a noble house among the stars", "Fenhal Label: Fenhal");
            Assert.DoesNotContain("NEW GAME", screens[0]);
            Shows(screens[1], "Press Escape at any time to go back to the menu");
        }

        [Fact]
        public void Job4_OptionsAreKeptAcrossStarts()
        {
            using var run = new StartRun();
            // Four options are changed in one run: a slider, help messages off, UI scale x1.25 and
            // autosave Never. The prefs file read below holds all four.
            var first = run.Run(ToMenu, "click OPTIONS", "frames 2", "screen", "click Slider(Clone)", "click Show Help Messages", "click x1.25", "click Never", "frames 2");
            Shows(Screens(first)[0], "OPTIONS", "MUSIC", "SOUND EFFECTS", "Show Help Messages", "UI SCALING", "AUTOSAVE FREQUENCY", "Never", "1 / 10", "RESET");
            Shows(first, "UI Scale Multiplier = 1\n", "UI Scale Multiplier Changed to 1.25");
            // The second Run is a fresh start in its own load context, so the 1.25 it prints can
            // only come from the prefs file written by the first run.
            Shows(run.Run(ToMenu, "click OPTIONS", "frames 2"), "UI Scale Multiplier = 1.25");
            Shows(File.ReadAllText(run.PrefsFile), "ScaleMultiplier=float:1.25", "AudioManager.MusicVolume=float:0.5", "ShowHelpTooltips=int:0", "AutosaveFrequency=int:0");
        }

        [Fact]
        public void Job5_LoadGameListsSavesByDynastyLoadsOneAndDeletesOne()
        {
            // ClickTheSave reads the save's name from the CHOOSE SAVE list printed by the screen
            // command just before it. It takes the last match so that an older list in the output
            // is not used.
            using var run = new StartRun();
            // Saved, then loaded over the running game: the loading screen shows; on the loaded map, a click on the
            // background closes the open panel.
            var output = run.Run(ToMenu, NewGame, "key Escape", "click SAVE GAME", "frames 2", "key Escape", "frames 2", "click LOAD GAME", "frames 2",
                "click Saved Game Container", "frames 2", "screen", ClickTheSave, "frames 2", "click YES", "screen", WhileLoading, "frames 30",
                "click Event Handler", "frames 2", "screen", "click Map Background", "frames 2", "screen");
            // The last three screens are the loading screen kept by the screen command before
            // WhileLoading, the loaded map with its panel, and the map after the background click.
            // The earlier screens, NewGame's two and the save list, are skipped.
            var screens = Screens(output)[^3..];
            Shows(screens[0], "LOADING...");
            Shows(screens[1], "END TURN", "You, Age:");
            Assert.DoesNotContain("You, Age:", screens[2]);
            Assert.DoesNotContain("Exception", output);
            // A fresh start knows the save only from the Saves folder on disk: the dynasty list,
            // its save at turn 1, and the loaded map with House Vale.
            screens = Screens(run.Run(ToMenu, "click LOAD GAME", "frames 2", "screen", "click Saved Game Container", "frames 2", "screen", ClickTheSave,
                WhileLoading, "frames 30", "click Flag", "frames 2", "screen"));
            Shows(screens[0], "CHOOSE DYNASTY", "Last save:");
            Shows(screens[1], "CHOOSE SAVE", "Turn: 1 (Early 2500)");
            Shows(screens[2], "END TURN", "HOUSE VALE");
            // After DELETE SAVE no .sav file is left anywhere under Saves, since this run's one
            // save, made without ending a turn, was the only one.
            screens = Screens(run.Run(ToMenu, "click LOAD GAME", "frames 2", "click Delete Icon", "frames 2", "screen", "click DELETE SAVE", "frames 2", "screen"));
            Shows(screens[0], "CONFIRM DELETE", "DELETE SAVE");
            Assert.DoesNotContain("Last save:", screens[1]);
            Assert.Empty(Directory.GetFiles(Path.Combine(run.Folder, "Saves"), "*.sav", SearchOption.AllDirectories));
        }

        [Fact]
        public void Job6_SaveGameDuringAGameThenTheSaveIsInTheLoadListAndAutosaveByTheOptions()
        {
            using var run = new StartRun();
            // screens[0] and [1] come from NewGame. screens[3] is printed right after the click
            // while the save is under way, and screens[4] two frames later, when the game is back.
            var screens = Screens(run.Run(ToMenu, NewGame, "key Escape", "screen", "click SAVE GAME", "screen", "frames 2", "screen", "key Escape", "click LOAD GAME", "frames 2", "screen"));
            Shows(screens[2], "RESUME GAME", "SAVE GAME");
            Shows(screens[3], "Saving Game...");
            Assert.DoesNotContain("SAVE GAME", screens[4]);
            Shows(screens[4], "END TURN");
            Shows(screens[5], "CHOOSE DYNASTY", "Last save:");
            // The save is named from the faction: the Vale Concord gives theValeConcord.sav in the
            // 1.0 folder.
            var saved = Path.Combine(run.Folder, "Saves", "1.0", "theValeConcord.sav");
            Assert.True(File.Exists(saved));

            // While a decision waits (the heir's match, sought every fourth turn) the game is not saved: the menu says so.
            // Once it is answered, the game saves.
            File.Delete(saved);
            // Starts true so that the assertion below fails if the Func is never reached.
            var refusedSaveWritten = true;
            // Eight rounds of END TURN, frames and Return. The screen printed after them must show
            // the match decision, which Not now answers later.
            var turns = Enumerable.Repeat(new[] { "click END TURN", "frames 60", "key Return", "frames 3" }, 8).ToArray();
            // The Func runs when the program reads that command, after the refused save's screen,
            // so File.Exists is checked between the refused save and the later one. It then types
            // frames 1. [2..] drops NewGame's two screens.
            screens = Screens(run.Run(ToMenu, NewGame, turns, "screen", "key Escape", "frames 2", "click SAVE GAME", "frames 3", "screen",
                (Func<string, string>)(_ => { refusedSaveWritten = File.Exists(saved); return "frames 1"; }),
                "click OK", "frames 2", "click Not now", "frames 5", "key Escape", "frames 2", "click SAVE GAME", "frames 3"))[2..];
            Shows(screens[0], "A match is sought for ", "Not now");
            Shows(screens[1], "You can only save the game while being presented with the \"You consider your next action\" decision");
            Assert.False(refusedSaveWritten);
            // Written only by the second SAVE GAME, after Not now has answered the decision.
            Assert.True(File.Exists(saved));

            // Autosave by the options: every turn by default, never once "Never" is chosen.
            var autosave = Path.Combine(run.Folder, "Saves", "1.0", "theValeConcord_autosave.sav");
            // One END TURN moves the date from Early 2500 to Late 2500, and with the default
            // frequency the autosave file is written beside the ordinary save.
            Shows(Screens(run.Run(ToMenu, NewGame, "click END TURN", "frames 60", "screen")).Last(), "Date: Late 2500");
            Assert.True(File.Exists(autosave));
            File.Delete(autosave);
            // Never is chosen in the same run before the new game, so the autosave deleted above
            // must not come back.
            Shows(Screens(run.Run(ToMenu, "click OPTIONS", "click Never", NewGame, "click END TURN", "frames 60", "screen")).Last(), "Date: Late 2500");
            Assert.False(File.Exists(autosave));
        }

        [Fact]
        public void Job7_ChangeLogAndTheVersionTextShowTheReleaseNotes()
        {
            using var run = new StartRun();
            // A version picked from the list and the version text on the menu both open the
            // release notes of a single version.
            var screens = Screens(run.Run(ToMenu, "click CHANGE LOG", "frames 2", "screen", "click 0.9.1.0", "frames 2", "screen", "click OK", "click v1.0.0.0", "frames 2", "screen"));
            Shows(screens[0], "CHOOSE VERSION", "1.0.0.0", "0.9.1.0", "0.9.0.0");
            Shows(screens[1], "RELEASE NOTES (0.9.1.0)", "Autosave frequency in the options.");
            Assert.DoesNotContain("First public test", screens[1]);
            Shows(screens[2], "RELEASE NOTES (1.0.0.0)", "The main menu: new game, guided scenario");
            Assert.DoesNotContain("Earlier Versions", screens[2]);

            // A returning player sees this version's notes once, at the first start with it.
            File.WriteAllText(run.PrefsFile, "FirstTimeLoad=int:0\n");
            Shows(Screens(run.Run(ToMenu, "screen"))[0], "RELEASE NOTES (1.0.0.0)");
            Assert.DoesNotContain("RELEASE NOTES", Screens(run.Run(ToMenu, "screen"))[0]);
        }

        [Fact]
        public void Job8_Credits()
        {
            using var run = new StartRun();
            Shows(Screens(run.Run(ToMenu, "click CREDITS", "frames 2", "screen"))[0], "CREDITS", "STAR DYNASTIES Developed by Telmetra");
        }

        [Fact]
        public void Job9_FeedbackShowsTheUserReportFormAndSubmitsTheReport()
        {
            using var run = new StartRun();
            // Summary and Description are clicked to focus each field before typing. The second
            // FEEDBACK is left with CANCEL.
            var output = run.Run(ToMenu, "click FEEDBACK", "frames 2", "screen", "click Summary", "type The map froze", "click Description",
                "type After END TURN", "click SUBMIT", "frames 2", "screen", "click FEEDBACK", "click CANCEL", "frames 2", "screen");
            var screens = Screens(output);
            Shows(screens[0], "Tell us what happened", "[Summary]", "[Description]", "SUBMIT", "CANCEL");
            Assert.DoesNotContain("Tell us what happened", screens[1]);
            Assert.DoesNotContain("Tell us what happened", screens[2]);
            // StartRun.Run points XDG_DATA_HOME at the player's folder, so reports land in
            // StarDynasties/UserReports inside it. Assert.Single shows that CANCEL wrote no second
            // report.
            Shows(output, "User report saved to " + Path.Combine(run.Folder, "StarDynasties", "UserReports"));
            Shows(File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(run.Folder, "StarDynasties", "UserReports")))), "Summary: The map froze", "Description: After END TURN");
        }

        [Fact]
        public void Job10_ExitAsksDuringAGameEscapeGoesToTheMenuAndResumeGameBack()
        {
            using var run = new StartRun();
            // screens[0] and [1] come from NewGame, [2] is the menu over the game, [3] the game
            // after RESUME GAME, and [4] the game after a second Escape closed the menu again.
            var screens = Screens(run.Run(ToMenu, NewGame, "key Escape", "screen", "click RESUME GAME", "frames 2", "screen",
                "key Escape", "key Escape", "frames 2", "screen",
                "key Escape", "click EXIT", "frames 2", "screen", "click NO", "frames 2", "screen", "click EXIT", "click YES", "frames 2", "screen"));
            Shows(screens[2], "RESUME GAME");
            foreach (var game in new[] { screens[3], screens[4] })
            {
                Assert.DoesNotContain("RESUME GAME", game);
                Shows(game, "END TURN");
            }
            Shows(screens[5], "Are you sure?", "YES", "NO");
            Assert.DoesNotContain("Are you sure?", screens[6]);
            // YES ends the program, so the last screen command is never read and seven screens
            // remain.
            Assert.Equal(7, screens.Length);
            // With no game running, EXIT quits at once without asking, so not one screen is
            // printed.
            Assert.Empty(Screens(run.Run(ToMenu, "click EXIT", "frames 2", "screen")));
        }
    }
}
