/*
 * Checks the map mode panel in a fresh copy of the program loaded with the seed-3 game. The panel
 * must have one button per map mode. Clicking a button must make that mode the map's current one
 * and put the mode's text under the label of each star shown. StarTexts reads the stars and their
 * texts back from the screen dump, and the test compares them with what the mode's GetText gives
 * for the same systems.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace StarDynasties.Tests.Game
{
    [Collection("Game session")]
    public class MapModeTests
    {
        [Fact]
        public void AMapModeButtonPutsItsModesTextOnEveryStarShown() => FreshProgram.Run(typeof(MapModeTests), nameof(MapModes));

        /// <summary>The stars labelled on the screen (those it shows), each with the map mode text under its label ("" for none).</summary>
        private static Dictionary<string, string> StarTexts()
        {
            var shown = new Dictionary<string, string>();
            string afterStar = null;
            foreach (var line in FreshProgram.Screen())
            {
                // \1 requires the same name on both sides, so a star's label line looks like "Vega
                // Label: Vega"; other label lines do not match.
                var star = Regex.Match(line, @"^(.+) Label: \1$");
                if (star.Success) shown[afterStar = star.Groups[1].Value] = "";
                else if (afterStar != null && line.StartsWith("TextRenderer: ")) shown[afterStar] = line.Substring("TextRenderer: ".Length);
                // Any other label line or TextRenderer line ends the current star. So only the
                // first TextRenderer line after a star's label is taken, and a star with none
                // keeps "". Lines of other kinds in between leave the star open.
                if (!star.Success && (line.StartsWith("TextRenderer: ") || line.StartsWith("Label: "))) afterStar = null;
            }
            return shown;
        }

        private static void MapModes()
        {
            var gameManager = FreshProgram.LoadedGame(3);
            var systems = gameManager.MapManager.GetComponentsInChildren<StarController>().Select(s => s.StarSystem).ToList();
            var modes = gameManager.Game.MapModes.ToList();
            var buttons = UnityEngine.Object.FindObjectOfType<RevisedMapModePanelController>().GetComponentsInChildren<IconStyledButtonController>();
            // The same index picks both a button and a mode, so the buttons are taken to be in
            // mode order.
            Assert.Equal(modes.Count, buttons.Length);

            foreach (int mode in new[] { 2, 0 }) // military strength, then the realms (no text)
            {
                // Mode 0 is clicked after mode 2, so its empty texts also show that the strength
                // texts were removed.
                FreshProgram.Click(buttons[mode].gameObject);
                FreshProgram.Type("frames 2");
                Assert.Same(modes[mode], gameManager.MapManager.MapMode);
                var shown = StarTexts();
                // At least ten stars must be found, so an empty parse cannot pass; the message
                // lists the stars that were found.
                Assert.True(shown.Count >= 10, string.Join(", ", shown.Keys));
                // The expected lines are built from the shown names themselves, so this checks
                // each shown star's text, not which stars are shown. Single throws if two systems
                // share a name.
                var expected = shown.Keys.Select(name => name + ": " + modes[mode].GetText(systems.Single(s => s.GetName() == name), null));
                Assert.Equal(expected, shown.Select(star => star.Key + ": " + star.Value));
            }
        }
    }
}
