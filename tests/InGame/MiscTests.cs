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

        static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts) Assert.Contains(text, screen);
        }

        [Fact]
        public void Job24_TutorialMessagesFollowTheirTriggersAndOpenTheInterfaceStepByStep()
        {
            using var run = new StartRun();
            var screens = Screens(run.Run(ToMenu, "click GUIDED SCENARIO", "frames 30", "screen", Next(3), "screen",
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
        public void Job25_TheCodexListsItsTopicsOpensOneAndATooltipsTopic()
        {
            using var run = new StartRun();
            var screens = Screens(run.Run(ToMenu, NewGame, "click ?", "frames 3", "screen", "click Military", "frames 3", "screen", "click OK",
                "hover Reputation Indicator", "frames 40", "click Reputation Indicator", "frames 3", "screen"))[^3..];
            Shows(screens[0], "Text: Codex\n", "Action Points", "Military", "Vassal Limit");
            Shows(screens[1], "Text: Codex: Military", "The skill of leading fleets");
            // A tooltip's topic opens in the codex when clicked.
            Shows(screens[2], "See Topic: Opinion (Click to Read)", "Text: Codex: Opinion", "What one character thinks of another", "See Also: Happiness");
        }

        [Fact]
        public void Job27_DeveloperToolsOpenFromTheOptionsWithTheAIViewsAndTheirCalculations()
        {
            using var run = new StartRun();
            var screens = Screens(run.Run(ToMenu, "click OPTIONS", "click On/Off", "key Escape", NewGame, "key BackQuote", "frames 2", "screen",
                "click Event Handler", "frames 2", "click AI", "frames 2", "screen", "click Show AI Visualization", "frames 2",
                "click + Court", "frames 2", "click Analyze", "frames 2", "screen"))[^3..];
            Shows(screens[0], "GUI: Development Console", "[GUI button]: Run the AI's turn", "GUI: No entity focused");
            Shows(screens[1], "GUI: Tomas Vale House Vale", "[GUI button]: Act", "[GUI button]: Show AI Logs", "[GUI button]: Show AI Visualization");
            Shows(screens[2], "Visualization for AI currently used by Tomas Vale", "- Hold Feast", "Text: Utility ",
                "Visualization for Utility Calculation for (Hold Feast)", "Gain weight", "Risk weight");

            // A developer's own switch (in the player's settings) opens the menu's console and its profiling.
            File.AppendAllLines(run.PrefsFile, new[] { "IsDevToolsShowingInternal=int:1" });
            var profiling = Screens(run.Run(ToMenu, "key BackQuote", "frames 2", "screen", "click Profiling Block", "frames 2", "click Start", "click Tick", "frames 2", "screen"));
            Shows(profiling[0], "GUI: Development Console", "[GUI button]: Profiling Async", "[GUI button]: Dump Global Stats");
            Shows(profiling[1], "Created new game", "Ticked Game", "Memory Usage Snapshot > MonoHeapSize=");
        }

        [Fact]
        public void Job28_TooltipsOnHoverAndTheSteamStatsTheTutorialSets()
        {
            using var run = new StartRun();
            var screens = Screens(run.Run(ToMenu, NewGame, "hover Date: Early 2500", "frames 40", "screen", "hover Reputation Indicator", "frames 40", "screen",
                "hover Flag", "frames 40", "screen"))[^3..];
            Shows(screens[0], "TextRenderer: The current date. Each turn is six months.");
            Shows(screens[1], "What characters think of you before anything personal.");
            Shows(screens[2], "Members: ", "Systems: ");

            // Steam stats: the guided scenario's first steps set them; the menu's console dumps them.
            File.AppendAllLines(run.PrefsFile, new[] { "IsDevToolsEnabled=int:1", "IsDevToolsShowingInternal=int:1" });
            var output = run.Run(ToMenu, "click GUIDED SCENARIO", "frames 30", Next(3), "click Event Handler", "frames 3", "key Escape", "frames 2",
                "key BackQuote", "frames 2", "click Dump Global Stats", "frames 2");
            Shows(output, "Steam stat TUTORIAL_MAIN_MENU_REACHED=True", "Steam stat FindYourself=True");
        }
    }
}
