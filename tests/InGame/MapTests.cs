// Jobs 11, 12, 15 and 22 of JOBS.md (the galaxy map, star systems, the feudal hierarchy, choosing a system), each
// started as a player starts the program and read on the printed screen. A star is reached as "<system> Region/Star",
// its region (the area the star's owner holds) as "<system> Region/Region Fill".
using System;
using System.Linq;
using System.Text.RegularExpressions;
using StarDynasties.Tests.Start;
using Xunit;
using static StarDynasties.Tests.Start.StartRun;
using static StarDynasties.Tests.Start.StartTests;

namespace StarDynasties.Tests.InGame
{
    /// <summary>
    /// Tests of one xUnit collection run one at a time, never in parallel; both in-game test
    /// classes use this collection.
    /// </summary>
    [Collection("Unity player")]
    public class MapTests
    {
        /// <summary>The player's house panel (the flag at the top left; a screen) names the home system, where the map starts.</summary>
        static readonly object[] OpenHouse = { "click Flag", "frames 3", "screen" };

        /// <summary>
        /// The first "System: " line of the output, so the house panel must have been shown before
        /// any command built on it. With no such line this gives the empty string.
        /// </summary>
        static string Home(string output) => Regex.Match(output, @"System: (.+)$", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>The command on a part of the home system's region.</summary>
        static Func<string, string> AtHome(string command, string part) => o => $"{command} {Home(o)} Region/{part}";

        /// <summary>The names of the stars labelled on the map.</summary>
        static string[] Labels(string screen) => Regex.Matches(screen, @"^(.+) Label: \1$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Stops at the first text missing, so the failure names that text.
        /// </summary>
        static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts) Assert.Contains(text, screen);
        }

        [Fact]
        public void Job11_GalaxyMapStarsRegionsMapModesZoomHoverAndClick()
        {
            using var run = new StartRun();
            // The drag is built from the zoomed-out screen printed just before it: the last label
            // there other than the home star, dragged onto the home star.
            var output = run.Run(ToMenu, NewGame, "screen", OpenHouse, "click Map Background", "frames 3", "screen",
                AtHome("hover", "Region Fill"), "frames 35", "screen", AtHome("click", "Region Fill"), "frames 5", "screen",
                "hover mapmode_military", "frames 35", "click mapmode_military", "frames 3", "screen",
                AtHome("hover", "Star"), "scroll 2", "frames 30", "screen", "scroll -8", "frames 30", "screen",
                (Func<string, string>)(o => $"rdrag \"{Labels(Screens(o)[^1]).Last(l => l != Home(o))} Region/Star\" \"{Home(o)} Region/Star\""), "frames 30", "screen");
            // Counted from the end because the start's own commands may print screens. These are
            // the nine "screen" commands of this run, in order.
            var (home, screens) = (Home(output), Screens(output)[^9..]);
            var labels = Labels(screens[0]);
            // At least ten stars; on failure the message lists those found.
            Assert.True(labels.Length >= 10, string.Join(", ", labels));
            // No star is labelled twice.
            Assert.Equal(labels.Length, labels.Distinct().Count());
            Assert.Contains(home, labels);
            Shows(screens[0], "[Capital]", "Label: League of ");
            // Before the military map mode no number sits under a label; the military mode adds
            // that number.
            Assert.DoesNotMatch(@"Label: .+\nTextRenderer: [\d.]+\n", screens[0]);

            // A click on the map's background closes the house panel; on a region, the map mode's tooltip on hover, the owner's panel on click.
            Assert.DoesNotContain("HOUSE VALE", screens[2]);
            Shows(screens[3], $"TextRenderer: {home} Faction: the Vale Concord Ruler: Tomas Vale");
            Shows(screens[4], "HOUSE VALE", "Your League");

            // The military map mode (its button tells what it shows) writes each colonized system's strength under its name.
            Shows(screens[5], "Military: the strength of each system's fleet");
            // A capital's "[Capital]" line may come between its label and its strength.
            Assert.Matches($@"{Regex.Escape(home)} Label: {Regex.Escape(home)}\n(\[Capital\]\n)?TextRenderer: [\d.]+\n", screens[5]);

            // Zooming in on the home star shows fewer systems, and the names of empty ones near it too; zooming out hides those again.
            var (near, far) = (Labels(screens[6]), Labels(screens[7]));
            // Zoomed in (scroll 2) there are fewer labels than at the start; zoomed out (scroll
            // -8) there are at least as many.
            Assert.True(near.Length < labels.Length && far.Length >= labels.Length, $"{string.Join(", ", near)} / {string.Join(", ", far)}");
            // Names seen only when zoomed in are the empty systems.
            var empty = near.Except(labels).ToArray();
            Assert.NotEmpty(empty);
            Assert.Empty(empty.Intersect(far));

            // The right button dragged from another system onto the home star pans the map: systems off the screen come onto it.
            var panned = Labels(screens[8]);
            Assert.Contains(home, panned);
            // At least one label was not on the screen before the drag.
            Assert.NotEmpty(panned.Except(far));
        }

        [Fact]
        public void Job12_StarSystemTooltipCardAndPanelWithItsPowerProjection()
        {
            using var run = new StartRun();
            var output = run.Run(ToMenu, NewGame, OpenHouse, "click Map Background", "frames 3",
                AtHome("hover", "Star"), "frames 35", "screen", AtHome("click", "Star"), "frames 5", "screen");
            // The hover's screen, then the click's.
            var (home, screens) = (Home(output), Screens(output)[^2..]);
            Shows(screens[0], "[Star System Card]", "Capital of the Vale Concord", "Infrastructure: ", $"Text: {home}");
            // The hover card lacks the panel's power projection.
            Assert.DoesNotContain("POWER PROJECTION", screens[0]);
            Shows(screens[1], "Capital of the Vale Concord", "POWER PROJECTION", "Colony Fleet Size: ", "Maximum Supported: ", "[Button]\n  Text: ACTIONS");
            Assert.Matches(@"Text: \d+ / \d+ \d+ Bombers \d+ Frigates \d+ Interceptors", screens[1]);
        }

        [Fact]
        public void Job15_FeudalHierarchyFromTheHousePanel()
        {
            using var run = new StartRun();
            var output = run.Run(ToMenu, NewGame, OpenHouse, "click HIERARCHY", "frames 5", "screen",
                "hover Character Card (Tomas Vale)/PortraitController/Event Handler", "frames 35", "screen", "click BACK", "frames 3", "screen");
            // A one-word league name, read from the whole output.
            var league = Regex.Match(output, @"League: (League of \w+)").Groups[1].Value;
            var screens = Screens(output)[^3..];
            Shows(screens[0], $"Text: {league}\n[Button]\n  Text: BACK");
            Assert.DoesNotContain("HOUSE VALE", screens[0]);
            Shows(screens[1], "Tomas Vale", "You, Age:");
            // BACK leaves the hierarchy.
            Assert.DoesNotContain("Text: BACK", screens[2]);
        }

        /// <summary>Hovers the n-th star labelled on the map (nothing past the last).</summary>
        static Func<string, string> HoverStar(int n) => o => Labels(o).Distinct().ElementAtOrDefault(n) is { } name ? $"hover {name} Region/Star" : "frames 1";

        /// <summary>ACT on the row of the action in the list last shown.</summary>
        static Func<string, string> Act(string action) => o =>
            "click ACT#" + (Regex.Matches(o[o.LastIndexOf("--- screen")..], @"Text: (Attack\.\.\.|Hold Feast|Levy Tax on\.\.\.|Send Gift to\.\.\.)").Select(m => m.Groups[1].Value).ToList().IndexOf(action) + 1);

        [Fact]
        public void Job22_ChooseTheSystemToTaxOnTheMap()
        {
            using var run = new StartRun();
            // Each of the 40 hovers is followed by a screen, and a hover past the last label still
            // waits a frame. So the number of screens is fixed and the indices from the end hold:
            // the choose panel at [^44], after CANCEL at [^43], the final click at [^1].
            var output = run.Run(ToMenu, NewGame, "screen", "click ACTIONS", "frames 5", "screen", Act("Levy Tax on..."), "frames 5", "screen",
                "click CANCEL", "frames 3", "screen", "click ACTIONS", "frames 5", "screen", Act("Levy Tax on..."), "frames 5",
                Enumerable.Range(0, 40).Select(n => new object[] { HoverStar(n), "screen" }).ToArray(),
                (Func<string, string>)(o => "click " + Regex.Match(o, @"Text: Levy Tax on (.+?) Ruler").Groups[1].Value + " Region/Star"), "frames 10", "screen");
            var screens = Screens(output);
            // The same first match as the click, so this is the system taxed.
            var system = Regex.Match(output, @"Text: Levy Tax on (.+?) Ruler").Groups[1].Value;
            Shows(screens[^44], "Choose the star system: Levy Tax on...", "[Button]\n  Text: CANCEL");
            Assert.DoesNotContain("Choose the star system", screens[^43]);
            // The figures the panel shows before any tax: 100 and "3 (+1)".
            Shows(screens[^43], "Text: 100\n", "Text: 3 (+1)");

            // Hovering a star tells what choosing it would mean, or why it cannot be chosen; a click on one that can be chosen does it.
            Assert.Matches(@"Text: Levy Tax on .+ Ruler: \w+ Strength: [\d.]+", output);
            Assert.Matches(@"Text: Tax can only be levied on a house ruling a system of your faction\.", output);
            Assert.DoesNotContain("Choose the star system", screens[^1]);
            // After the tax, "3 (+1)" reads "2 (+1)" and 100 is no longer shown.
            Shows(screens[^1], $"Text: {system}", "Text: 2 (+1)");
            Assert.DoesNotContain("Text: 100\n", screens[^1]);
        }
    }
}
