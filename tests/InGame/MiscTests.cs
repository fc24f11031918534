// Jobs 23 to 28 of JOBS.md (combat, tutorial, codex, victory, developer tools, tooltips), each started as a player
// starts the program and read on the printed screen.
using System.Linq;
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
                "click END TURN", "frames 60", "screen"));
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
            Shows(screens[6], "Events", "Date: Late 2500");
        }
    }
}
