// Jobs 23 to 28 of JOBS.md (combat, tutorial, codex, victory, developer tools, tooltips), each started as a player
// starts the program and read on the printed screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using StarDynasties.Tests.Start;
using Xunit;
using static StarDynasties.Tests.Start.StartRun;
using static StarDynasties.Tests.Start.StartTests;

namespace StarDynasties.Tests.InGame
{
    /// <summary>
    /// The same xUnit collection as the map tests, so the two classes never run in parallel.
    /// </summary>
    [Collection("Unity player")]
    public class MiscTests
    {
        /// <summary>
        /// Clicks NEXT with no screen after each click; Read prints one.
        /// </summary>
        static string[] Next(int times) => Enumerable.Repeat(new[] { "click NEXT", "frames 3" }, times).SelectMany(c => c).ToArray();

        /// <summary>While the choose-a-system panel asks, clicks the map's systems in turn until one is taken.</summary>
        static readonly object[] ChooseSystem = Enumerable.Range(0, 60).SelectMany(i => new object[]
        {
            (Func<string, string>)(o => Choosing(o) ? "click " + SystemNames(o).ElementAtOrDefault(i) + " Region/Star" : ""),
            (Func<string, string>)(o => Choosing(o) ? "screen" : ""),
        }).ToArray();

        /// <summary>The systems named on the galaxy map (each shown as "NAME Label: NAME").</summary>
        static string[] SystemNames(string output) =>
            Regex.Matches(output, @"^(\w[\w ]*) Label: \1$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).Distinct().ToArray();

        /// <summary>
        /// Only the last screen counts. At least one screen must have been printed, or the range
        /// from -1 throws.
        /// </summary>
        static bool Choosing(string output) => output[output.LastIndexOf("--- screen")..].Contains("Choose the star system");

        /// <summary>
        /// Stops at the first text missing, so the failure names that text.
        /// </summary>
        static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts) Assert.Contains(text, screen);
        }

        /// <summary>The last of the commanders the decision offers (not the default first).</summary>
        static readonly Func<string, string> ChooseCommander = o =>
        {
            // Nothing to click when the question never came.
            if (!o.Contains("Who will command the fleet?")) return "";
            // Starts from the question's last asking, so buttons of earlier decisions are left
            // out.
            var offered = o[o.LastIndexOf("Who will command the fleet?")..];
            // Takes the buttons between the question and the first scrollbar after it, and clicks
            // the last of them. A scrollbar must follow, or the range throws.
            return "click " + Regex.Matches(offered[..offered.IndexOf("[Scrollbar")], @"\[Button\]\n  Text: (.*)").Last().Groups[1].Value;
        };

        /// <summary>The guided scenario's galaxy as a saved game of its own (no tutorial): the same galaxy every run.</summary>
        static object[] LoadScenarioGame(StartRun run)
        {
            // The scenario's save is read from the run's folder; the changes go to a copy, and the
            // file itself stays as it is.
            var save = JsonNode.Parse(File.ReadAllText(Path.Combine(run.Folder, "tutorial.sav")));
            // Marked as no tutorial game, with an empty "locked" list, the galaxy loads as an
            // ordinary game.
            save["tutorial"]["isTutorialGame"] = false;
            save["tutorial"]["locked"] = new JsonArray();
            // Creates the folder when it is missing; does nothing when it exists.
            Directory.CreateDirectory(Path.Combine(run.Folder, "Saves", "1.0"));
            File.WriteAllText(Path.Combine(run.Folder, "Saves", "1.0", "scenario.sav"), save.ToJsonString());
            // Loads the last save listed under CHOOSE SAVE.
            return new object[] { "click LOAD GAME", "frames 2", "click Saved Game Container", "frames 2", "screen",
                (Func<string, string>)(o => "click " + Regex.Matches(o, @"CHOOSE SAVE\n\[Saved Game Container\]\n  \[Event Handler\]\n  Text: (.*)").Last().Groups[1].Value), WhileLoading, "frames 30" };
        }

        /// <summary>
        /// The button's whole text; the counter table uses it too.
        /// </summary>
        const string Assault = "click Assault +25% damage dealt Counters the enemy's roll bonuses";

        [Fact]
        public void Job23_AnAttackGathersItsFleetUnderTheChosenCommanderThenTheBattleIsFoughtInRoundsOfTactics()
        {
            using var run = new StartRun();
            // Seven screens counted from the end, since ChooseSystem prints as many screens as it
            // tries systems. They are: after the system (0), the commander (1), the ask (2), the
            // mercenaries (3), the launch (4), the tactic (5), and 120 frames later (6).
            var screens = Screens(run.Run(ToMenu, LoadScenarioGame(run), "click ACTIONS", "frames 3", "click ACT", "frames 5", "screen", ChooseSystem, "frames 5", "screen",
                ChooseCommander, "frames 5", "screen", "click Ask to join", "frames 130", "screen", "click $25: 3.5", "frames 3", "screen", "click LAUNCH", "frames 200", "screen",
                Assault, "frames 260", "screen", "frames 120", "screen"))[^7..];
            Shows(screens[0], "prepares to attack", "Who will command the fleet?");
            Shows(screens[1], "Fleet Buildup", "Attacker - HAS SURPRISE", "Ask to join", "LAUNCH", "RETREAT", "Hire Mercenaries");
            // A vassal asked: the surprise is gone, the log tells who joined.
            Shows(screens[2], "Fleet Buildup", "to join: they agree.");
            // Asking a vassal ends the surprise.
            Assert.DoesNotContain("HAS SURPRISE", screens[2]);
            // Mercenaries hired: the log says so, the money and the attacker's strength change at once.
            Shows(screens[3], "hires mercenaries of 3.5 strength for $25.");
            // Invariant culture, so "3.5" parses with its dot whatever the machine's culture.
            static float Read(string screen, string pattern) => float.Parse(Regex.Match(screen, pattern).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // The money is the number right after the reputation line. The attacker's strength is
            // the number above "Text: Attacker", with only bracketed lines between.
            const string money = @"Reputation: \w+\n\[Text Container\]\n  Text: (\d+)\n", attacker = @"Text: ([\d.]+)\n(\[.*\]\n)*Text: Attacker";
            // Exactly $25 paid.
            Assert.Equal(Read(screens[2], money) - 25, Read(screens[3], money));
            // If each shown strength is rounded to one decimal, each is off by up to 0.05 and
            // their difference by up to 0.1; 0.11 allows that.
            Assert.Equal(Read(screens[2], attacker) + 3.5f, Read(screens[3], attacker), 0.11f);
            Shows(screens[4], "Battle at ", "Attacker Tactics", "Defender Tactics", "Round 1 starting. Pick tactic as Attacker.");
            Shows(screens[5], "Attacker is using: Assault", "Defender is using: ", "+25% damage dealt");
            // The damage dealt to the defender rises from its side panel beside the two strengths, and reads as they do.
            var shown = Regex.Matches(screens[6][screens[6].LastIndexOf("Defender Tactics")..], @"^Text: ([\d.]+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
            // Only lone numbers after the last "Defender Tactics": exactly the two strengths and
            // the damage.
            Assert.Equal(3, shown.Length);
            // Each has one decimal, e.g. "3.5".
            Assert.All(shown, n => Assert.Matches(@"^\d+\.\d$", n));
        }

        /// <summary>The guided scenario's messages from Welcome to "Have fun", in order.</summary>
        static readonly string[] Scenario =
        {
            "Welcome", "The menu", "The galaxy", "Your character", "Your panel", "Traits", "Skills", "Tabs", "Colonies", "Factions", "Independence",
            "Leagues", "Vassals", "Uncolonized systems", "Your house", "Members", "Inheritance", "Victory and defeat", "Ending the turn", "Events",
            "Reactions", "Happiness", "Opinions", "Opinion of others", "Decisions", "Reputation", "Honor", "A crime", "Recent events", "Actions",
            "Right click", "The actions tab", "Money", "Areas", "The council", "Council actions", "Family", "Marriage", "Finding a partner", "House size",
            "Proposing", "Justice", "Executions", "Your position", "Power projection", "War", "Attack", "Commander", "Gathering the fleets",
            "A vassal joins", "Launch", "The battle", "Counter tactics", "A new ruler", "Claims", "War actions", "Assignments", "Choosing a councillor",
            "Travel", "Councillors abroad", "Active assignments", "Arrests", "More actions", "Accounts", "Rebuilding", "Politics", "Other tools of war",
            "Diplomacy", "Claims", "Rebellion", "Secrets", "Security", "Health", "Vassal limit", "Suggestions", "Have fun",
        };

        /// <summary>The last screen printed so far.</summary>
        static string Last(string output) => output[output.LastIndexOf("--- screen")..];

        /// <summary>Whether the last screen shows the tutorial message of that title (the message is the screen's last line).</summary>
        static bool Message(string output, string title) => Last(output).EndsWith("\nText: " + title + "\n---\n");

        /// <summary>Up to that many times, while the last screen is so: the commands (texts, or made from the output), then a screen.</summary>
        static object[] While(Func<string, bool> so, int times, params object[] commands) => Enumerable.Range(0, times).SelectMany(_ =>
            commands.Append("screen").Select(c => (object)(Func<string, string>)(o => !so(o) ? "" : c is Func<string, string> f ? f(o) : (string)c))).ToArray();

        /// <summary>
        /// Like Next, with a screen after each click.
        /// </summary>
        static object[] Read(int times) => Enumerable.Repeat(new[] { "click NEXT", "frames 3", "screen" }, times).SelectMany(c => c).ToArray();

        /// <summary>The first choice the last screen offers after the question.</summary>
        static Func<string, string> First(string question) => o =>
        {
            var last = Last(o);
            // Looks only at the last screen. The question must be on it, or the range throws.
            return "click " + Regex.Match(last[last.IndexOf(question)..], @"\[Button\]\n  Text: (.*)").Groups[1].Value;
        };

        /// <summary>The ACT button of the action of that title on the last screen.</summary>
        static Func<string, string> Act(string title) => o =>
        {
            var last = Last(o);
            // Counts the ACT buttons above the title: two before it give "ACT#3". The title must
            // be on the last screen, or the range throws.
            return "click ACT#" + (Regex.Matches(last[..last.IndexOf("Text: " + title + "\n")], @"Text: ACT\n").Count + 1);
        };

        /// <summary>In a round of battle, the player's tactic that counters the enemy's shown one.</summary>
        static readonly Dictionary<string, string> Counter = new Dictionary<string, string>
        {
            ["Barrage"] = Assault, ["Retreat"] = Assault, ["Assault"] = "click Hold -25% damage taken Counters the enemy's damage bonuses",
            ["Hold"] = "click Flank 2.0 additional damage Counters the enemy's damage reductions", ["Flank"] = "click Barrage +10 effectiveness roll Counters the enemy's additional damage",
        };

        /// <summary>
        /// The defender's tactic is read after the attacker's four buttons. A tactic missing from
        /// Counter throws; with no round shown the result is "".
        /// </summary>
        static string Tactic(string output) => Regex.Match(Last(output), @"Text: Attacker Tactics\n(\[Button\]\n  Text: .*\n){4}(.*\n)*Text: Defender Tactics\n\[Button\]\n  Text: (\w+)") is var m && m.Success
            ? Counter[m.Groups[3].Value] : "";

        /// <summary>What a player does next once the tutorial only asks to read on: close the events shown, read the message, or end the turn.</summary>
        static string PlayOn(string output) => Last(output) is var last && (last.Contains("Text: OK\n") || last.Contains("Text: Recent Events\n")) ? "key Return"
            : last.Contains("[Button]\n  Text: NEXT\nText: ") ? "click NEXT" : "click END TURN";

        [Fact]
        public void Job24_TheGuidedScenarioFromWelcomeToHaveFunThenTheTenTurnsStat()
        {
            using var run = new StartRun();
            // The developer tools serve the stat dump at the end of the run.
            File.AppendAllLines(run.PrefsFile, new[] { "IsDevToolsEnabled=int:1", "IsDevToolsShowingInternal=int:1" });
            // Set by a command during the run and read by later commands and by the checks, so the
            // click that sets it must come before them.
            string target = null;
            // Each While becomes a fixed run of commands that give an empty command once its
            // condition fails. So the steps after it run in order either way.
            var output = run.Run(ToMenu, "click GUIDED SCENARIO", WhileLoading, "frames 30", "screen", Read(3), "click Event Handler", "frames 3", "screen",
                While(o => !Message(o, "Members"), 12, "click NEXT", "frames 3"), "click Flag", "frames 3", "screen", Read(2),
                "click END TURN", "frames 60", "screen", "click OK", "frames 5", "screen", Read(2),
                // The spouse dragged from the family tree onto the quickbar's contrast slot, then the player's panel: her opinion.
                "click icon_family", "frames 3", "click FAMILY TREE", "frames 40", "drag \"Character Card (Ada)/Event Handler\" \"Quickbar/Slot (1)/Background Test\"",
                "frames 3", "click BACK", "frames 3", "click Event Handler", "frames 3", "screen",
                // A complaint at the turn's end, the judgment at the next.
                "click END TURN", "frames 60", "screen", Read(2), "key Return", "frames 5", "click END TURN", "frames 60", "screen",
                While(o => !Message(o, "A crime"), 5, "key Return", "frames 5"), "click Mercy: stand by Doran", "frames 5", "screen",
                While(o => !Message(o, "The council"), 8, "click NEXT", "frames 3"), While(o => !Last(o).Contains("Who will take the seat?"), 5, "key Return", "frames 5"),
                First("Who will take the seat?"), "frames 5", "screen", Read(2),
                // The heir's match at the turn's end; the crime charged once the marriage lessons end.
                "click END TURN", "frames 60", "screen", While(o => !Message(o, "Finding a partner"), 5, "key Return", "frames 5"),
                "click Betroth to Mira", "frames 5", "screen", Read(3), "key Return", "frames 5", "screen",
                // The war: the target's panel, the attack from the actions, a vassal and others asked, mercenaries, the battle.
                (Func<string, string>)(o => "click " + (target = Regex.Match(Last(o), @"Compare your power near (\w+)").Groups[1].Value) + " Region/Star"), "frames 5", "screen",
                Read(1), "click ACTIONS#2", "frames 3", "screen", Act("Attack..."), "frames 5", "screen",
                (Func<string, string>)(o => "click " + target + " Region/Star"), "frames 5", "screen", "click Tomas", "frames 10", "screen",
                While(o => Last(o).Contains("Text: Ask to join\n"), 8, "click Ask to join", "frames 130"),
                "click $50: 7.0", "frames 5", "click LAUNCH", "frames 200", "screen",
                While(o => Last(o).Contains("Text: Attacker Tactics\n"), 10, (Func<string, string>)Tactic, (Func<string, string>)(o => Tactic(o) == "" ? "" : "frames 700"), "click OK", "frames 200"),
                While(o => !Message(o, "A new ruler"), 5, "key Return", "frames 5"), First("Who will rule it?"), "frames 10", "screen",
                // Claims: the war goes on; a second attack at once, on Dagar, opens the war actions and the visitor comes once they are
                // read. It is launched with every vassal asked and fought to its end; the system won is granted to a vassal.
                "click ACTIONS#2", "frames 3", "screen", Act("Attack..."), "frames 5", "click Dagar Region/Star", "frames 5", "screen",
                While(o => !Message(o, "Active assignments"), 8, "click NEXT", "frames 3"), Read(1), While(o => !Regex.IsMatch(Last(o), @"command the fleet\?\n\[Button\]\n  Text: "), 5, "frames 10"), ChooseCommander, "frames 10", "screen",
                While(o => Last(o).Contains("Text: Ask to join\n"), 8, "click Ask to join", "frames 130"), "click LAUNCH", "frames 200", "screen",
                While(o => Last(o).Contains("Text: Attacker Tactics\n"), 10, (Func<string, string>)Tactic, (Func<string, string>)(o => Tactic(o) == "" ? "" : "frames 700"), "click OK", "frames 200"),
                While(o => !Last(o).Contains("Who will rule it?"), 5, "key Return", "frames 5"), (Func<string, string>)(o => Regex.Matches(Last(o), @"Text: (Grant it to \w+)").LastOrDefault() is Match m ? "click " + m.Groups[1].Value : ""), "frames 10", "screen",
                While(o => !Message(o, "Have fun"), 40, (Func<string, string>)PlayOn, (Func<string, string>)(o => PlayOn(o) == "click END TURN" ? "frames 60" : "frames 5")),
                Read(1),
                // Ten turns: the messages that follow the tutorial read and closed, then the turns ended; the stats from the menu's console.
                While(o => !Last(o).Contains("Date: Late 2504"), 40, (Func<string, string>)(o => PlayOn(o) == "key Return" && Last(o).Contains("Text: OK\n") ? "click OK" : PlayOn(o)),
                    (Func<string, string>)(o => PlayOn(o) == "click END TURN" ? "frames 60" : "frames 5")),
                "key Escape", "frames 2", "key BackQuote", "frames 2", "click Dump Global Stats", "frames 2");
            var screens = Screens(output);
            // The last line of each screen, where a tutorial message shows its title; only the
            // scenario's titles are kept.
            var shown = screens.Select(s => s.Split('\n').Last()).Where(l => l.StartsWith("Text: ")).Select(l => l[6..]).Where(Scenario.Contains).ToList();
            // Drops a title only when it repeats on consecutive screens. "Claims" comes twice,
            // apart, and both must stay.
            var messages = shown.Where((t, i) => i == 0 || shown[i - 1] != t).ToList();
            // Exact order up to the first "Have fun". With none, IndexOf gives -1, Take(0) gives
            // nothing, and the check fails.
            Assert.Equal(Scenario, messages.Take(messages.IndexOf("Have fun") + 1));
            // The first screen of that title; throws when there is none.
            string Screen(string title) => screens.First(s => s.EndsWith("\nText: " + title));
            Assert.DoesNotContain("END TURN", Screen("Welcome"));
            // Your character waits for the player to open the card; the panel's message names the player's character.
            Shows(Screen("Your character"), "This is you");
            Assert.DoesNotContain("NEXT", Screen("Your character"));
            Shows(Screen("Your panel"), "The panel of Tomas shows who you are");
            // The end-turn message opens the end turn; ending it raises the events message. The spouse contrasted on the quickbar.
            Shows(Screen("Ending the turn"), "END TURN");
            Shows(Screen("Events"), "Date: Late 2500", "Recent Events");
            Shows(Screen("Opinion of others"), "See what Ada thinks of you", "Text: Ada Member of Arden");
            // target was read from the war's message during the run.
            Shows(Screen("A crime"), "Judge the raid of Doran on " + target);
            Shows(Screen("Finding a partner"), "A match is sought for Evan");
            Shows(Screen("The battle"), "Battle at " + target);
            Shows(Screen("A new ruler"), target + " is yours. Who will rule it?");
            // The second attack won too: Dagar is granted to a vassal.
            Assert.Matches(@"Text: Dagar is yours\. Who will rule it\?\n(.*\n)*?\[Button\]\n  Text: Grant it to ", output);
            // The tutorial's end, and the ten-turn stat at turn 10.
            Assert.Matches(@"\nTENTURNTUTORIALFINISHED,[\d-]+,1\n(.*\n)*TutorialEnd,[\d-]+,1\n", output[output.LastIndexOf("Global stats")..]);
        }

        [Fact]
        public void Job25_TheCodexListsItsTopicsOpensOneALinksAndATooltipsTopic()
        {
            using var run = new StartRun();
            // Five screens from the end: the codex, Military, the hovered link, Infrastructure,
            // and the opinion topic.
            var screens = Screens(run.Run(ToMenu, NewGame, "click ?", "frames 3", "screen", "click Military", "frames 3", "screen",
                "click Tax", "frames 3", "hover See Also/Infrastructure", "frames 40", "screen", "click See Also/Infrastructure", "frames 3", "screen", "click OK",
                "hover Reputation Indicator", "frames 40", "click Reputation Indicator", "frames 3", "screen"))[^5..];
            Shows(screens[0], "Text: Codex\n", "Action Points", "Military", "Vassal Limit");
            Shows(screens[1], "Text: Codex: Military", "The skill of leading fleets");
            // Of the links in "See Also: House Income, Infrastructure", the one under the pointer shows its tooltip and opens its topic.
            Shows(screens[2], "Text: Codex: Tax", "TextRenderer: Infrastructure How developed a colony is.");
            Assert.DoesNotContain("The money a house earns", screens[2]);
            Shows(screens[3], "Text: Codex: Infrastructure");
            // A tooltip's topic opens in the codex when clicked.
            Shows(screens[4], "See Topic: Opinion (Click to Read)", "Text: Codex: Opinion", "What one character thinks of another", "See Also: Happiness");
        }

        [Fact]
        public void Job26_VictoryProgressWithItsGraphsThenVictoryEndsTheGameBackToTheMenu()
        {
            using var run = new StartRun();
            // The developer tools give systems of other factions (a clicked system's card names its faction) to the player's
            // house until its realm holds the 58 systems victory asks for; the turn's end is victory. The map shows the systems
            // on the screen only: their names are read from a save of the game.
            string[] names = null;
            // Read once, lazily, from the save made by SAVE GAME, so never before that click. Only
            // systems with rulers are kept.
            string[] Names() => names ??= JsonNode.Parse(File.ReadAllText(Path.Combine(run.Folder, "Saves", "1.0", "theValeConcord.sav")))["systems"].AsArray()
                .Where(s => s["rulers"].AsArray().Count > 0).Select(s => (string)s["name"]).ToArray();
            var given = 0;
            // Uses the first "Controlling" count in the output, from the victory panel before any
            // gift; each gift counted since lowers it. At 12 controlled, 46 gifts bring it to 0.
            int Lacking(string o) => 58 - int.Parse(Regex.Match(o, @"Controlling (\d+) systems").Groups[1].Value) - given;
            string Give(string o)
            {
                // A system of the player's faction gets no gift and no count.
                if (Lacking(o) <= 0 || Regex.IsMatch(o[o.LastIndexOf("--- screen")..], "(Member|Capital) of the Vale Concord")) return "";
                // Counted as the click is made, each gift taken as one more system.
                given++;
                return "click Give to player's house";
            }
            // 116 tries, twice the 58, since clicks on the player's own systems give nothing. Each
            // try clicks a star, prints it, then gives.
            var giveTo58 = Enumerable.Range(0, 116).SelectMany(i => new object[]
            {
                (Func<string, string>)(o => Lacking(o) > 0 && i < Names().Length ? "click " + Names()[i] + " Region/Star" : ""),
                (Func<string, string>)(o => Lacking(o) > 0 ? "screen" : ""),
                (Func<string, string>)Give,
            }).ToArray();
            var screens = Screens(run.Run(ToMenu, "click OPTIONS", "click On/Off", "key Escape", NewGame, "click END TURN", "frames 40", "key Return", "frames 3",
                "click VICTORY", "frames 3", "screen", "click OK", "key Escape", "click SAVE GAME", "frames 2",
                "key BackQuote", "frames 2", giveTo58, "key BackQuote", "frames 2", "click VICTORY", "frames 3", "screen",
                "click OK", "click END TURN", "frames 40", "screen"));
            Shows(screens[2], "Victory Progress", "Controlling ", "Score", "Power", "Territory");
            // A turn ended before, so the graphs show.
            Assert.DoesNotContain("Play more turns to see charts", screens[2]);
            // The goal, 58 systems, is about half the colonized galaxy; the realm the game starts with is short of it: the game went on.
            var start = Regex.Match(screens[2], @"Controlling (\d+) systems out of 58 required \(there are (\d+) colonized systems in total\)");
            Assert.True(start.Success && int.Parse(start.Groups[1].Value) < 58, screens[2]);
            // The total lies between 110 and 122, that is 116 ± 6.
            Assert.InRange(int.Parse(start.Groups[2].Value), 2 * 58 - 6, 2 * 58 + 6);
            Shows(screens[^2], "Controlling 58 systems out of 58 required");
            Shows(screens[^1], "NEW GAME", "LOAD GAME");
            // After victory the menu offers no game to resume.
            Assert.DoesNotContain("RESUME GAME", screens[^1]);
            Assert.DoesNotContain("END TURN", screens[^1]);
        }

        [Fact]
        public void Job27_DeveloperToolsOpenFromTheOptionsWithTheAIViewsLogsAndTheirCalculations()
        {
            using var run = new StartRun();
            // The ruler of Anxa (an AI head) after a turn: its logs and its current choice, each with its calculation.
            var screens = Screens(run.Run(ToMenu, "click OPTIONS", "click On/Off", "key Escape", LoadScenarioGame(run), "key BackQuote", "frames 2", "screen",
                "click END TURN", "frames 60", "click OK", "frames 3", "click Anxa Region/Star", "frames 3", "click Event Handler", "frames 3",
                "click AI", "frames 2", "screen", "click Show AI Logs", "frames 3", "click + Late 2500: waits", "frames 3", "click Utility Calc Log", "frames 3", "screen",
                "key BackQuote", "frames 2", "click Show AI Visualization", "frames 2", "click + Court", "frames 2", "click Analyze", "frames 2", "screen"))[^4..];
            Shows(screens[0], "GUI: Development Console", "[GUI button]: Run the AI's turn", "GUI: No entity focused");
            Shows(screens[1], "GUI: Ada Norlun", "[GUI button]: Act", "[GUI button]: Show AI Logs", "[GUI button]: Show AI Visualization");
            Shows(screens[2], "AI Logs for Ada", "- Late 2500: waits", "- Hold Feast (0.50)", "Calculation Log for (Hold Feast (0.50))", "- Gain: 3.00", "- Cost: 50.00");
            Shows(screens[3], "Visualization for AI currently used by Ada", "Would wait", "- Hold Feast", "Text: Utility ",
                "Visualization for Utility Calculation for (Hold Feast)", "Gain weight", "Risk weight");

            // A developer's own switch (in the player's settings) opens the menu's console and its profiling.
            File.AppendAllLines(run.PrefsFile, new[] { "IsDevToolsShowingInternal=int:1" });
            // Three screens: the console, block profiling, and async profiling.
            var profiling = Screens(run.Run(ToMenu, "key BackQuote", "frames 2", "screen", "click Profiling Block", "frames 2", "click Start", "click Tick", "frames 2", "screen",
                "click Back to Menu", "frames 2", "key BackQuote", "frames 2", "click Profiling Async", "frames 2", "click Start", "frames 60", "screen"));
            Shows(profiling[0], "GUI: Development Console", "[GUI button]: Profiling Async", "[GUI button]: Dump Global Stats");
            Shows(profiling[1], "Created new game", "Ticked Game", "Memory Usage Snapshot > MonoHeapSize=");
            // The started game's first tick is logged as it starts.
            Shows(profiling[2], "Game created, starting", "Game Tick Starting (0)");
        }

        [Fact]
        public void Job28_TooltipsOnHoverAndTheSteamStatsTheTutorialSets()
        {
            using var run = new StartRun();
            // Four screens: the date, the reputation, the flag, and the first labelled star.
            var screens = Screens(run.Run(ToMenu, NewGame, "hover Date: Early 2500", "frames 40", "screen", "hover Reputation Indicator", "frames 40", "screen",
                "hover Flag", "frames 40", "screen", (Func<string, string>)(o => "hover " + SystemNames(o)[0] + " Region/Star"), "frames 40", "screen"))[^4..];
            Shows(screens[0], "TextRenderer: The current date. Each turn is six months.");
            Shows(screens[1], "What characters think of you before anything personal.");
            Shows(screens[2], "Members: ", "Systems: ");
            Shows(screens[3], "[Star System Card]", "Infrastructure: ", "Interceptors");

            // Steam stats: the guided scenario's first steps set them, stored to Steam; the menu's console dumps Steam's
            // global history of each (one day here: this player's values).
            File.AppendAllLines(run.PrefsFile, new[] { "IsDevToolsEnabled=int:1", "IsDevToolsShowingInternal=int:1" });
            // Next prints no screens; only the dump is read.
            var output = run.Run(ToMenu, "click GUIDED SCENARIO", WhileLoading, "frames 30", Next(3), "click Event Handler", "frames 3", "key Escape", "frames 2",
                "key BackQuote", "frames 2", "click Dump Global Stats", "frames 2");
            // One day of history: the date, then this player's value.
            Assert.Matches(@"\nTUTORIAL_MAIN_MENU_REACHED,\d{4}-\d\d-\d\d,1\n", output);
            Assert.Matches(@"\nFindYourself,\d{4}-\d\d-\d\d,1\n", output);
            // Victory is not reached: 0.
            Assert.Matches(@"\nVictory,\d{4}-\d\d-\d\d,0\n", output);
        }
    }
}
