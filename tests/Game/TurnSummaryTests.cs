/*
 * Loads game 3 in a fresh program, ends the turn and compares the game's turn summary with what
 * the turn summary window lists. Updates with importance above 2 count as important, the rest as
 * trivial. At first the window lists exactly the important ones. After the Hide Trivial click, it
 * still lists all of them and adds trivial ones.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine.Evaluator;
using Xunit;

namespace StarDynasties.Tests.Game
{
    [Collection("Game session")]
    public class TurnSummaryTests
    {
        [Fact]
        public void AfterEndTurnTheTurnsUpdatesAreListedAndTrivialOnesOnRequest() => FreshProgram.Run(typeof(TurnSummaryTests), nameof(TurnSummary));

        /// <summary>The summaries the turn summary window lists, as far as its view shows (in the order of its cells).</summary>
        private static string[] Listed()
        {
            var screen = FreshProgram.Screen();
            // For each list item marker, the first later line starting with "Text: " is that
            // cell's text. For example, the lines "[Update List View Item]", "[Icon]", "Text:
            // Riots" give "Riots".
            return Enumerable.Range(0, screen.Length).Where(i => screen[i] == "[Update List View Item]")
                .Select(i => screen.Skip(i).First(line => line.StartsWith("Text: ")).Substring("Text: ".Length)).ToArray();
        }

        /// <summary>
        /// Removes markup tags, so "&lt;b&gt;Riots&lt;/b&gt;" becomes "Riots", matching the plain
        /// text printed on screen.
        /// </summary>
        private static string Shown(VisibleUpdate update) => Regex.Replace(update.Summary.ToString(), "<[^>]*>", "");

        private static void TurnSummary()
        {
            var gameManager = FreshProgram.LoadedGame(3);
            FreshProgram.Type("click END TURN", "frames 5");
            var updates = gameManager.Game.GetTurnSummary().ToList();
            var important = updates.Where(u => u.Importance > 2).Select(Shown).OrderBy(s => s).ToList();
            var trivial = updates.Where(u => u.Importance <= 2).Select(Shown).ToList();
            Assert.NotEmpty(important);
            Assert.NotEmpty(trivial);

            Assert.Contains("Text: Recent Events", FreshProgram.Screen());
            // Sorted on both sides, so only the set of summaries is compared, not their order in
            // the view.
            Assert.Equal(important, Listed().OrderBy(s => s));
            // The most important come first, so they stay in view.
            FreshProgram.Type("click Hide Trivial", "frames 2");
            var listed = Listed();
            // Every important summary is still listed after the click.
            Assert.Subset(listed.ToHashSet(), important.ToHashSet());
            Assert.NotEmpty(listed.Except(important));
            // Anything listed beyond the important ones must be one of the trivial summaries.
            Assert.All(listed.Except(important), summary => Assert.Contains(summary, trivial));
        }
    }
}
