/*
 * Checks the in-game codex in a fresh copy of the program loaded with the seed-3 game. Clicking
 * the Hold Feast title in the actions panel must open the codex at that action's help topic,
 * showing its title, its text and the titles of every topic. Clicking another topic's title must
 * then replace the first topic's text with its own. The expected strings are read from the same
 * Parameters keys.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine;
using Xunit;

namespace StarDynasties.Tests.Game
{
    [Collection("Game session")]
    public class CodexTests
    {
        [Fact]
        public void AnActionsTitleOpensItsTopicInTheCodexAndTheTopicListOpensAnother() => FreshProgram.Run(typeof(CodexTests), nameof(Codex));

        private static string Title(string topic) => Parameters.GetString("Link." + topic + ".Title");

        /// <summary>
        /// Strips everything between angle brackets, because the test expects the screen lines to
        /// hold the text without such tags; for example "&lt;b&gt;Feast&lt;/b&gt; costs" becomes
        /// "Feast costs".
        /// </summary>
        private static string ShownText(string topic) => Regex.Replace(Parameters.GetString("Link." + topic + ".Text"), "<[^>]*>", "");

        private static void Codex()
        {
            var gameManager = FreshProgram.LoadedGame(3);
            // Single throws unless exactly one action is titled Hold Feast; that action's
            // HelpTopic names the topic the click should open.
            string feastTopic = gameManager.Game.GalaxyView.GetActions(null).Single(a => a.Title.ToString() == "Hold Feast").HelpTopic;
            FreshProgram.Type("click ACTIONS", "frames 2", "click Hold Feast", "frames 2");
            var screen = FreshProgram.Screen();
            Assert.Contains("Text: Codex: " + Title(feastTopic), screen);
            Assert.Contains(screen, line => line.Contains(ShownText(feastTopic)));
            // [.] matches a literal dot. Each result is passed back to Title and ShownText as a
            // topic name, so each is taken to be the captured middle of a Link.*.Title key.
            var topics = Parameters.GetKeySubstringList("Link[.](.*)[.]Title").ToList();
            Assert.All(topics, topic => Assert.Contains("Text: " + Title(topic), screen));

            // First throws if Hold Feast's topic is the only one.
            string other = topics.First(topic => topic != feastTopic);
            FreshProgram.Type("click " + Title(other), "frames 2");
            screen = FreshProgram.Screen();
            Assert.Contains("Text: Codex: " + Title(other), screen);
            Assert.Contains(screen, line => line.Contains(ShownText(other)));
            Assert.DoesNotContain(screen, line => line.Contains(ShownText(feastTopic)));
        }
    }
}
