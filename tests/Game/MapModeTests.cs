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
        public void AMapModeButtonPutsItsModesTextOnEveryStar() => FreshProgram.Run(typeof(MapModeTests), nameof(MapModes));

        /// <summary>The stars whose label shows a map mode text, with the text, as the screen shows them.</summary>
        private static List<string> StarTexts()
        {
            var shown = new List<string>();
            bool afterStar = false;
            foreach (var line in FreshProgram.Screen())
            {
                var star = Regex.Match(line, @"^(.+) Label: \1$");
                if (star.Success) shown.Add(star.Groups[1].Value + ":");
                else if (afterStar && line.StartsWith("TextRenderer: ")) shown[^1] += " " + line.Substring("TextRenderer: ".Length);
                afterStar = star.Success || afterStar && !line.StartsWith("TextRenderer: ") && !line.StartsWith("Label: ");
            }
            return shown.Where(s => !s.EndsWith(":")).OrderBy(s => s).ToList();
        }

        private static void MapModes()
        {
            var gameManager = FreshProgram.LoadedGame(3);
            var systems = gameManager.MapManager.GetComponentsInChildren<StarController>().Select(s => s.StarSystem).ToList();
            var modes = gameManager.Game.MapModes.ToList();
            var buttons = UnityEngine.Object.FindObjectOfType<RevisedMapModePanelController>().GetComponentsInChildren<IconStyledButtonController>();
            Assert.Equal(modes.Count, buttons.Length);

            foreach (int mode in new[] { 2, 0 }) // military strength, then the realms (no text)
            {
                FreshProgram.Click(buttons[mode].gameObject);
                FreshProgram.Type("frames 2");
                Assert.Same(modes[mode], gameManager.MapManager.MapMode);
                var expected = systems.Select(s => s.GetName() + ": " + modes[mode].GetText(s, null)).Where(s => !s.EndsWith(": ")).OrderBy(s => s);
                Assert.Equal(expected, StarTexts());
            }
        }
    }
}
