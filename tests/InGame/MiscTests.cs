// Jobs 23 to 28 of JOBS.md (combat, tutorial, codex, victory, developer tools, tooltips), each started as a player
// starts the program and read on the printed screen.
using System;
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
    [Collection("Unity player")]
    public class MiscTests
    {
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

        static bool Choosing(string output) => output[output.LastIndexOf("--- screen")..].Contains("Choose the star system");

        static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts) Assert.Contains(text, screen);
        }

        /// <summary>The last of the commanders the decision offers (not the default first).</summary>
        static readonly Func<string, string> ChooseCommander = o =>
        {
            if (!o.Contains("Who will command the fleet?")) return "";
            var offered = o[o.LastIndexOf("Who will command the fleet?")..];
            return "click " + Regex.Matches(offered[..offered.IndexOf("[Scrollbar")], @"\[Button\]\n  Text: (.*)").Last().Groups[1].Value;
        };

        /// <summary>The guided scenario's galaxy as a saved game of its own (no tutorial): the same galaxy every run.</summary>
        static object[] LoadScenarioGame(StartRun run)
        {
            var save = JsonNode.Parse(File.ReadAllText(Path.Combine(run.Folder, "tutorial.sav")));
            save["tutorial"]["isTutorialGame"] = false;
            save["tutorial"]["locked"] = new JsonArray();
            Directory.CreateDirectory(Path.Combine(run.Folder, "Saves", "1.0"));
            File.WriteAllText(Path.Combine(run.Folder, "Saves", "1.0", "scenario.sav"), save.ToJsonString());
            return new object[] { "click LOAD GAME", "frames 2", "click Saved Game Container", "frames 2", "screen",
                (Func<string, string>)(o => "click " + Regex.Matches(o, @"CHOOSE SAVE\n\[Saved Game Container\]\n  \[Event Handler\]\n  Text: (.*)").Last().Groups[1].Value), WhileLoading, "frames 30" };
        }

        const string Assault = "click Assault +25% damage dealt Counters the enemy's roll bonuses";

        [Fact]
        public void Job23_AnAttackGathersItsFleetUnderTheChosenCommanderThenTheBattleIsFoughtInRoundsOfTactics()
        {
            using var run = new StartRun();
            var screens = Screens(run.Run(ToMenu, LoadScenarioGame(run), "click ACTIONS", "frames 3", "click ACT", "frames 5", "screen", ChooseSystem, "frames 5", "screen",
                ChooseCommander, "frames 5", "screen", "click Ask to join", "frames 130", "screen", "click $25: 3.5", "frames 3", "screen", "click LAUNCH", "frames 200", "screen",
                Assault, "frames 260", "screen", "frames 120", "screen"))[^7..];
            Shows(screens[0], "prepares to attack", "Who will command the fleet?");
            Shows(screens[1], "Fleet Buildup", "Attacker - HAS SURPRISE", "Ask to join", "LAUNCH", "RETREAT", "Hire Mercenaries");
            // A vassal asked: the surprise is gone, the log tells who joined.
            Shows(screens[2], "Fleet Buildup", "to join: they agree.");
            Assert.DoesNotContain("HAS SURPRISE", screens[2]);
            // Mercenaries hired: the log says so, the money and the attacker's strength change at once.
            Shows(screens[3], "hires mercenaries of 3.5 strength for $25.");
            static float Read(string screen, string pattern) => float.Parse(Regex.Match(screen, pattern).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            const string money = @"Reputation: \w+\n\[Text Container\]\n  Text: (\d+)\n", attacker = @"Text: ([\d.]+)\n(\[.*\]\n)*Text: Attacker";
            Assert.Equal(Read(screens[2], money) - 25, Read(screens[3], money));
            Assert.Equal(Read(screens[2], attacker) + 3.5f, Read(screens[3], attacker), 0.11f);
            Shows(screens[4], "Battle at ", "Attacker Tactics", "Defender Tactics", "Round 1 starting. Pick tactic as Attacker.");
            Shows(screens[5], "Attacker is using: Assault", "Defender is using: ", "+25% damage dealt");
            // The damage dealt to the defender rises from its side panel beside the two strengths, and reads as they do.
            var shown = Regex.Matches(screens[6][screens[6].LastIndexOf("Defender Tactics")..], @"^Text: ([\d.]+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(3, shown.Length);
            Assert.All(shown, n => Assert.Matches(@"^\d+\.\d$", n));
        }

        [Fact]
        public void Job24_TutorialMessagesFollowTheirTriggersAndOpenTheInterfaceStepByStep()
        {
            using var run = new StartRun();
            var screens = Screens(run.Run(ToMenu, "click GUIDED SCENARIO", WhileLoading, "frames 30", "screen", Next(3), "screen",
                "click Event Handler", "frames 3", "screen", Next(11), "screen", "click Flag", "frames 3", "screen", Next(2), "screen",
                "click END TURN", "frames 60", "screen", "click OK", "frames 5", "screen", Next(2), "screen"));
            Shows(screens[0], "Welcome");
            Assert.DoesNotContain("END TURN", screens[0]);
            // Your character waits for the player to open the card; the panel's message names the player's character.
            Shows(screens[1], "Your character", "This is you");
            Assert.DoesNotContain("NEXT", screens[1]);
            Shows(screens[2], "Your panel", "The panel of Tomas shows who you are");
            Shows(screens[3], "Members");
            Shows(screens[4], "Inheritance");
            // The end-turn message opens the end turn; ending it raises the events message.
            Shows(screens[5], "Ending the turn", "END TURN");
            Shows(screens[6], "Events", "Date: Late 2500", "Recent Events");
            // The turn's events seen (the recent events closed): reactions, then happiness and opinions follow.
            Shows(screens[7], "Reactions", "What you do is felt by your house");
            Shows(screens[8], "Opinions", "Characters think well or ill of each other");
        }
        [Fact]
        public void Job25_TheCodexListsItsTopicsOpensOneALinksAndATooltipsTopic()
        {
            using var run = new StartRun();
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
            string[] Names() => names ??= JsonNode.Parse(File.ReadAllText(Path.Combine(run.Folder, "Saves", "1.0", "theValeConcord.sav")))["systems"].AsArray()
                .Where(s => s["rulers"].AsArray().Count > 0).Select(s => (string)s["name"]).ToArray();
            var given = 0;
            int Lacking(string o) => 58 - int.Parse(Regex.Match(o, @"Controlling (\d+) systems").Groups[1].Value) - given;
            string Give(string o)
            {
                if (Lacking(o) <= 0 || Regex.IsMatch(o[o.LastIndexOf("--- screen")..], "(Member|Capital) of the Vale Concord")) return "";
                given++;
                return "click Give to player's house";
            }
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
            Assert.DoesNotContain("Play more turns to see charts", screens[2]);
            // The goal, 58 systems, is about half the colonized galaxy; the realm the game starts with is short of it: the game went on.
            var start = Regex.Match(screens[2], @"Controlling (\d+) systems out of 58 required \(there are (\d+) colonized systems in total\)");
            Assert.True(start.Success && int.Parse(start.Groups[1].Value) < 58, screens[2]);
            Assert.InRange(int.Parse(start.Groups[2].Value), 2 * 58 - 6, 2 * 58 + 6);
            Shows(screens[^2], "Controlling 58 systems out of 58 required");
            Shows(screens[^1], "NEW GAME", "LOAD GAME");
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
            var screens = Screens(run.Run(ToMenu, NewGame, "hover Date: Early 2500", "frames 40", "screen", "hover Reputation Indicator", "frames 40", "screen",
                "hover Flag", "frames 40", "screen", (Func<string, string>)(o => "hover " + SystemNames(o)[0] + " Region/Star"), "frames 40", "screen"))[^4..];
            Shows(screens[0], "TextRenderer: The current date. Each turn is six months.");
            Shows(screens[1], "What characters think of you before anything personal.");
            Shows(screens[2], "Members: ", "Systems: ");
            Shows(screens[3], "[Star System Card]", "Infrastructure: ", "Interceptors");

            // Steam stats: the guided scenario's first steps set them, stored to Steam; the menu's console dumps Steam's
            // global history of each (one day here: this player's values).
            File.AppendAllLines(run.PrefsFile, new[] { "IsDevToolsEnabled=int:1", "IsDevToolsShowingInternal=int:1" });
            var output = run.Run(ToMenu, "click GUIDED SCENARIO", WhileLoading, "frames 30", Next(3), "click Event Handler", "frames 3", "key Escape", "frames 2",
                "key BackQuote", "frames 2", "click Dump Global Stats", "frames 2");
            Assert.Matches(@"\nTUTORIAL_MAIN_MENU_REACHED,\d{4}-\d\d-\d\d,1\n", output);
            Assert.Matches(@"\nFindYourself,\d{4}-\d\d-\d\d,1\n", output);
            Assert.Matches(@"\nVictory,\d{4}-\d\d-\d\d,0\n", output);
        }
    }
}
