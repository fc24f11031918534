// Jobs 18 to 21 of JOBS.md (actions, updates and decisions, end turn, the suggestions and toolbars), each
// started as a player starts the program: a new game (StartTests.NewGame), then typed commands, read on the printed screen.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StarDynasties.Tests.Start;
using Xunit;
using static StarDynasties.Tests.Start.StartRun;
using static StarDynasties.Tests.Start.StartTests;

namespace StarDynasties.Tests.InGame
{
    /// <summary>
    /// Tests in this collection run one after another, never alongside each other.
    /// </summary>
    [Collection("Unity player")]
    public class TurnTests
    {
        /// <summary>The right-click on the player's own card (bottom left): the contextual actions window.</summary>
        static readonly string[] OwnActions = { "rclick Bottom Left Toolbar/Character Card (Tomas Vale)/PortraitController/Event Handler", "frames 2" };

        /// <summary>The bottom-left toolbar's money and action points.</summary>
        static (int Money, int ActionPoints) Purse(string screen)
        {
            // Three text containers in a row: the money, a count written "n / m", then the action
            // points followed by "(+1)". Group 1 is the money and group 2 the points, so "Text:
            // 100 … Text: 3 (+1)" gives (100, 3).
            var m = Regex.Match(screen, @"Text: (\d+)\n\[Text Container\]\n  Text: \d+ / \d+\n\[Text Container\]\n  Text: (\d+) \(\+1\)");
            // On a failed match the whole screen is the failure message.
            Assert.True(m.Success, screen);
            return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
        }

        /// <summary>The screens printed once in the game (NewGame prints two on its way).</summary>
        static string[] InGame(string output) => Screens(output)[2..];

        static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts) Assert.Contains(text, screen);
        }

        [Fact]
        public void Job18_ActionsPanelAndTheContextualActionsWindowDoAnAction()
        {
            using var run = new StartRun();
            // Screens in order: 0 the start, 1 the actions panel, 2 the card's window, 3 after the
            // feast, 4 after the click on the map, 5 the system's window. The Func reads only the
            // last screen printed, so the capital is the one now labelled.
            var screens = InGame(run.Run(ToMenu, NewGame, "screen", "click ACTIONS", "frames 2", "screen", "click BACK", "frames 2",
                OwnActions, "screen", "click ACT", "frames 3", "screen", OwnActions, "click Map Background", "frames 2", "screen",
                (Func<string, string>)(o => $"rclick {Capital(o[o.LastIndexOf("--- screen")..])} Region/Star"), "frames 2", "screen"));
            Shows(screens[1], "All Actions", "Every action your character can take now.", "Attack...", "Hold Feast", "Levy Tax on...", "Send Gift to...", "$40, 1 AP", "ACT", "BACK");
            Assert.DoesNotContain("All Actions", screens[2]);
            Shows(screens[2], "Actions: Tomas Vale", "COURT", "Hold Feast", "CENTRE LOCATION IN MAP", "LOCK AS CONTRAST");
            Assert.DoesNotContain("Attack...", screens[2]);

            // Hold Feast: $40 and an action point.
            var (before, after) = (Purse(screens[0]), Purse(screens[3]));
            // With $100 and 3 points before the feast, the purse after it is $60 and 2.
            Assert.Equal((before.Money - 40, before.ActionPoints - 1), after);
            Assert.DoesNotContain("Actions: Tomas Vale", screens[3]);
            // Opened under the pointer, the window closes when the player clicks elsewhere.
            Assert.DoesNotContain("Actions: Tomas Vale", screens[4]);
            // A system's window, opened after the smaller one of the card, makes every row its grown list now shows.
            Shows(screens[5], $"Actions: {Capital(screens[4])}", "DIPLOMACY", "Send Gift to ", "ECONOMY", "Levy Tax on", "WAR", "Attack");
        }

        /// <summary>The first capital labelled on the map.</summary>
        static string Capital(string output) => Regex.Match(output, @"^(\w[\w ]*) Label: \1\n\[Capital\]", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>A new game in which the player's house can attack (the suggestion names the system): the galaxy is
        /// new each game, and now and then no foreign system has a lane to the player's realm.</summary>
        static string[] AttackingGame(StartRun run, params object[] then)
        {
            // At most four games. The fourth is returned whether or not an attack is offered, so
            // the assertions that follow fail on its screens.
            for (var attempt = 1; ; attempt++)
            {
                var output = run.Run(ToMenu, NewGame, "hover suggestion_attack", "frames 40", "screen", then);
                // The whole output is searched, including the hover's screen.
                if (output.Contains("is within reach of your house") || attempt == 4) return InGame(output);
            }
        }

        /// <summary>
        /// The last system named; null when none is.
        /// </summary>
        static string Target(string output) => Regex.Matches(output, @"(\w+) is within reach of your house").LastOrDefault()?.Groups[1].Value;

        /// <summary>"click" the last match's group in what was printed so far (no click when nothing matched).</summary>
        static Func<string, string> ClickLast(string pattern, string suffix = "") =>
            o => Regex.Matches(o, pattern).LastOrDefault() is Match m ? $"click {m.Groups[1].Value}{suffix}" : "frames 1";

        [Fact]
        public void Job19_UpdatesAndDecisionsTheirBoxesChoicesLogAndPopupSettings()
        {
            using var run = new StartRun();
            // A decision: the attack's commander, chosen in the update box.
            var screens = AttackingGame(run, "click ACTIONS", "frames 2", "click ACT", "frames 3", ClickLast(@"(\w+) is within reach of your house", " Region/Star"),
                "frames 5", "screen", ClickLast(@"Who will command the fleet\?\n\[Button\]\n  Text: (.*)"),
                "frames 10", "screen");
            var target = Target(screens[0]);
            // The newline makes the button's label exactly the player's name.
            Shows(screens[1], $"Tomas Vale prepares to attack {target}. Who will command the fleet?", "Text: Tomas Vale\n");
            Assert.DoesNotContain("Who will command the fleet?", screens[2]);
            Shows(screens[2], "Fleet Buildup", $"Tomas Vale prepares to attack {target}.");

            // The update log (EVENTS) with its filters; a row shows its update in the update box; OK closes it.
            screens = InGame(run.Run(ToMenu, NewGame, OwnActions, "click ACT", "frames 3", "click EVENTS", "frames 3", "screen",
                "click Hide Yours", "click Hide Trivial", "frames 2", "screen", "click Update List View Item", "frames 5", "screen", "click OK", "frames 5", "screen"));
            Shows(screens[0], "Recent Events", "Hide Yours", "Hide Already Shown", "Hide Trivial", "- No events match criteria -");
            // The lazy group lets other indented lines of the same item come before the feast's
            // text.
            Assert.Matches(@"\[Update List View Item\]\n(  .*\n)*?  Text: Tomas Vale holds a feast at the court of House Vale\.\n", screens[1]);
            Assert.DoesNotContain("No events match criteria", screens[1]);
            Assert.DoesNotContain("Recent Events", screens[2]);
            Shows(screens[2], "Text: Tomas Vale holds a feast at the court of House Vale.\n", "Text: OK");
            Assert.DoesNotContain("holds a feast", screens[3]);

            // The update pop-up settings (the icon beside the date): a setting chosen is shown when the window opens again.
            screens = InGame(run.Run(ToMenu, NewGame, "click icon_importanceconcept", "frames 2", "screen", "click Dropdown(Clone)", "frames 2", "click More", "click OK", "frames 2", "screen",
                "click icon_importanceconcept", "frames 2", "screen"));
            Shows(screens[0], "Event Popups Settings", "Relatives:", "House Members:", "Overall:", "Label: Normal", "You can configure the game to see more or less event popups.");
            Assert.DoesNotContain("Event Popups Settings", screens[1]);
            // Only the first dropdown (Relatives) was changed; House Members keeps Normal.
            Shows(screens[2], "Relatives:\n[Dropdown(Clone)]\n  Label: More\nText: House Members:\n[Dropdown(Clone)]\n  Label: Normal");
        }

        [Fact]
        public void AfterADecisionAndARetreatThePlayerActsAgainAndOnlyWhatPoppedUpCountsAsShown()
        {
            using var run = new StartRun();
            // Screens in order: 0 the hover, 1 the decision box, 2 the card's window while the
            // decision waits, 3 the card's window after the retreat, 4 the log with Hide Yours and
            // Hide Trivial, 5 after Hide Already Shown is clicked.
            var screens = AttackingGame(run, "click ACTIONS", "frames 2", "click ACT", "frames 3", ClickLast(@"(\w+) is within reach of your house", " Region/Star"),
                "frames 5", "screen", OwnActions, "screen", ClickLast(@"Who will command the fleet\?\n\[Button\]\n  Text: (.*)"), "frames 10", "click RETREAT", "frames 10",
                OwnActions, "screen", "click ACT", "frames 3", "click EVENTS", "frames 3", "click Hide Yours", "click Hide Trivial", "frames 2", "screen",
                "click Hide Already Shown", "frames 2", "screen");
            // No acting while the decision waits; once the battle is called off, the player acts again.
            Shows(screens[2], "You cannot trigger actions during events, decisions, or when other characters are taking their turn");
            Shows(screens[3], "Actions: Tomas Vale", "Hold Feast");
            // The decision popped up, the feast did not: only the decision counts as already shown.
            Assert.Matches("holds a feast at the court of House Vale", screens[4]);
            Assert.DoesNotContain("Who will command the fleet?", screens[4]);
            Shows(screens[5], "Who will command the fleet?", "holds a feast at the court of House Vale");
        }

        [Fact]
        public void Job20_EndTurnAdvancesTheTurnShowsTheSummaryAndAutosaves()
        {
            using var run = new StartRun();
            var screens = InGame(run.Run(ToMenu, NewGame, OwnActions, "click ACT", "frames 3", "screen", "click END TURN", "frames 60", "screen", "key Return", "frames 3", "screen"));
            Shows(screens[0], "Date: Early 2500");
            Shows(screens[1], "Date: Late 2500", "Recent Events", "Hide Yours", "OK");
            // Return (or Space) closes the summary, as its OK does.
            Assert.DoesNotContain("Recent Events", screens[2]);
            Shows(screens[2], "Date: Late 2500", "END TURN");

            // The action points come back (a head of house has one more); the house's income is paid.
            var (spent, next) = (Purse(screens[0]), Purse(screens[2]));
            // The start shows "3 (+1)", so the next turn gives 3 + 1 = 4.
            Assert.Equal(4, next.ActionPoints);
            // Compared with the money after the feast, so the income must exceed the feast's $40
            // drop.
            Assert.True(next.Money > spent.Money, $"{spent} then {next}");
            // The autosave goes under the run's own folder, never the real player's.
            Assert.True(File.Exists(Path.Combine(run.Folder, "Saves", "1.0", "theValeConcord_autosave.sav")));
        }

        [Fact]
        public void Job21_SuggestionsQuickbarAndTheToolbars()
        {
            using var run = new StartRun();
            var output = run.Run(ToMenu, NewGame, "screen", "hover suggestion_actions", "frames 40", "screen", "click suggestion_actions", "frames 5", "screen",
                OwnActions, "click LOCK AS CONTRAST (Shortcut: Ctrl+Click)", "frames 3", "screen", "click ?", "frames 3", "screen",
                $"drag \"{OwnActions[0][7..]}\" \"Quickbar/Slot (3)/Background Test\"", "frames 3", "hover Quickbar/Slot (3)/Entity Card (Tomas Vale)");
            var screens = InGame(output);
            // The bottom-left toolbar: the player's card, happiness, reputation, money, vassals, action points; the bottom-right one.
            Assert.Matches(@"\[Happiness Indicator\]\n  Text: Happiness: \w+\n\[Reputation Indicator\]\n  Text: Reputation: \w+\n\[Text Container\]\n  Text: 100\n\[Text Container\]\n  Text: \d+ / \d+\n\[Text Container\]\n  Text: 3 \(\+1\)", screens[0]);
            Shows(screens[0], "SECRETS", "ACTIONS", "VICTORY", "CONTACTS", "EVENTS", "END TURN", "Date: Early 2500");

            // A suggestion: its hint on hover; a click shows what it suggests (the player's character).
            Shows(screens[1], "You have 3 action points left this turn. Click for additional related information");
            Assert.DoesNotContain("You, Age:", screens[1]);
            Shows(screens[2], "You, Age:");

            // The quickbar's contrast slot; the codex from the toolbar's "?".
            Shows(screens[3], "Text: Tomas Vale You\n");
            // The contrast slot shows the player only after the lock.
            Assert.DoesNotContain("Text: Tomas Vale You\n", screens[2]);
            Assert.DoesNotContain("Codex", screens[3]);
            Shows(screens[4], "Codex");
            // A card dragged onto a quickbar slot stays there.
            Assert.DoesNotContain("! nothing shows", output);

            // With no suggestion left (every action point spent, the children still young) the hints panel hides; the next
            // turn's action points bring it back.
            screens = EntityTests.SavedChangedLoaded(run, new object[0], save =>
            {
                // The player's character is the one whose id matches save["player"].
                var player = save["characters"].AsArray().First(c => (int)c["id"] == (int)save["player"]);
                // Each of the player's children gets birth -10.
                foreach (var child in save["characters"].AsArray().Where(c => player["children"].AsArray().Any(id => (int)id == (int)c["id"]))) child["birth"] = -10;
                // The player's entry in the action table has the player's id at index 0; index 2
                // set to 0 is the "0 (+1)" the loaded screen shows.
                save["actions"]["characters"].AsArray().First(c => (int)c[0] == (int)save["player"])[2] = 0;
            }, "hover suggestion_actions", "frames 40", "screen", "click END TURN", "frames 60", "key Return", "frames 3", "hover suggestion_actions", "frames 40", "screen").Loaded;
            // screens[^2] is the hover before END TURN, and screens[^1] the hover after it.
            Shows(screens[^2], "Text: 0 (+1)");
            Assert.DoesNotContain("action points left this turn", screens[^2]);
            Shows(screens[^1], "Date: Late 2500", "You have 4 action points left this turn.");
        }
    }
}
