// Jobs 13, 14, 16 and 17 of JOBS.md (character, family tree, house and its realm, contacts and secrets), each started as a
// player starts the program, into a new game as Tomas Vale of the Vale Concord, and read on the printed screen.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using StarDynasties.Tests.Start;
using Xunit;
using static StarDynasties.Tests.Start.StartRun;

namespace StarDynasties.Tests.InGame
{
    [Collection("Unity player")]
    public class EntityTests
    {
        /// <summary>A new game, then the player's character panel from the card at the bottom left.</summary>
        static readonly object[] OwnPanel = { StartTests.ToMenu, StartTests.NewGame, "click Event Handler", "frames 2", "screen" };

        /// <summary>The screens printed after the new game's own.</summary>
        static string[] InGame(StartRun run, params object[] commands) => Screens(run.Run(OwnPanel, commands)).Skip(2).ToArray();

        /// <summary>A new game and the commands, saved; the save changed as the player's past would have left it, loaded and the
        /// commands after the load: the screens of both runs after the new game's own.</summary>
        internal static (string[] Played, string[] Loaded) SavedChangedLoaded(StartRun run, object[] played, Action<JsonNode> change, params object[] loaded)
        {
            var first = Screens(run.Run(StartTests.ToMenu, StartTests.NewGame, played, "key Escape", "click SAVE GAME", "frames 2")).Skip(2).ToArray();
            // The save is named after the player's faction, under a versioned folder.
            var file = Path.Combine(run.Folder, "Saves", "1.0", "theValeConcord.sav");
            var save = JsonNode.Parse(File.ReadAllText(file));
            // The save is changed and written back before the program is started again to load it.
            change(save);
            File.WriteAllText(file, save.ToJsonString());
            // The last save container listed is clicked. After the load, only the first screen is
            // skipped.
            return (first, Screens(run.Run(StartTests.ToMenu, "click LOAD GAME", "frames 2", "click Saved Game Container", "frames 2", "screen",
                (Func<string, string>)(o => "click " + Regex.Matches(o, @"CHOOSE SAVE\n\[Saved Game Container\]\n  \[Event Handler\]\n  Text: (.*)").Last().Groups[1].Value),
                WhileLoading, "frames 30", loaded)).Skip(1).ToArray());
        }

        /// <summary>The last value of a history kept in a save ([tick, id] pairs).</summary>
        static int Last(JsonNode history) => (int)history.AsArray().Last()[1];

        static void Shows(string screen, params string[] texts)
        {
            // Each text is only a substring; neither order nor line bounds are checked.
            foreach (var text in texts) Assert.Contains(text, screen);
        }

        [Fact]
        public void Job13_CharacterPanelWithItsTabsFeelingsOpinionsTraitsHistoryAndTooltip()
        {
            using var run = new StartRun();
            var screens = InGame(run, "click CONTACTS", "frames 2", "screen",
                "hover Contacts Panel/Event Handler", "frames 40", "screen", "click OK", "frames 2",
                "click icon_trait", "frames 2", "screen", "click icon_history", "frames 2", "screen", "click icon_opinion", "frames 2", "screen", "click icon_overview", "frames 2", "screen");
            Shows(screens[0], "Tomas Vale", "You, Age:", "FEELINGS", "HAPPINESS", "REPUTATION", "ACTIONS");
            // The first contact's tooltip (its name alone on a line), and the feelings tab shows Tomas's opinion of that contact.
            var name = Regex.Match(screens[1], @"Date: [^\n]*\n(?:\[.*\n)*Text: ([^,\n]+), Age:").Groups[1].Value;
            Shows(screens[2], "OPINION OF " + name);
            // The name must stand alone on a line, not inside a longer text.
            Assert.Matches($@"Text: {name}(\n|$)", screens[2]);
            Assert.DoesNotContain("OPINION OF", screens[0]);
            Shows(screens[3], "TRAITS", "Tomas Vale's traits:");
            Assert.Matches(@"HISTORY\nTextRenderer: The life of Tomas Vale: (Early|Late) 24\d\d: Born into House Vale .*Early 2500: Became head of House Vale", screens[4]);
            Assert.Matches(@"OPINIONS\nTextRenderer: Opinion of Tomas Vale: \w+.*: [+-]\d+", screens[5]);
            Assert.Matches(@"Text: TOMAS VALE\nTextRenderer: Tomas Vale House: House Vale Faction: the Vale Concord", screens[6]);
        }

        /// <summary>Frames until the family tree, laid out on a thread of its own, is shown (its controller logs it).</summary>
        static readonly object[] UntilTheTreeIsShown = Enumerable.Repeat<object>((Func<string, string>)(o =>
        {
            // Sleep only until the log line appears. At most 150 rounds of 100 ms plus 2 frames
            // each.
            if (!o.Contains("Of the right character!")) System.Threading.Thread.Sleep(100);
            return "frames 2";
        }), 150).ToArray();

        /// <summary>A card's tooltip or a character's summary: the kinship to the player's character (the spouse, or kin of the same name).</summary>
        const string Kin = @"Text: (Wife|Husband|Daughter|Son|Mother|Sister|Brother), Age: \d+";

        /// <summary>A command on the spouse of the family tab last shown.</summary>
        static Func<string, string> OnSpouse(string format) => o => string.Format(format, Regex.Matches(o, @"Spouse: (\w+), age").Last().Groups[1].Value);

        [Fact]
        public void Job14_FamilyTabThenTheFamilyTreeWhoseCardsShowTheirCharacters()
        {
            using var run = new StartRun();
            var screens = InGame(run, "hover icon_family", "frames 40", "click icon_family", "frames 2", "screen", "click FAMILY TREE", UntilTheTreeIsShown, "screen",
                OnSpouse("hover Character Card ({0})/Event Handler"), "frames 40", "screen", OnSpouse("click Character Card ({0})/Event Handler"), "frames 2", "screen");
            // The tab's icon tells what it shows (its tooltip, still shown after the click).
            Shows(screens[1], "TextRenderer: Family: the parents, spouses, children and siblings of Tomas Vale, and the family tree.");
            Assert.Matches(@"FAMILY\nTextRenderer: Tomas Vale of House Vale Father: \w+ \(dead\) Mother: \w+.* Spouse: \w+, age \d+", screens[1]);
            var spouse = Regex.Match(screens[1], @"Spouse: (\w+), age").Groups[1].Value;
            Shows(screens[2], "Tomas Vale's Family Tree", "BACK");
            // Each card is a portrait: its tooltip names the character, and a click opens the character's panel beside the tree.
            Assert.Matches($@"Text: {spouse}(\n|$)", screens[3]);
            Assert.Matches(Kin, screens[3]);
            Shows(screens[4], "Tomas Vale's Family Tree", "FEELINGS");
            Assert.Matches($@"Text: {spouse}(\n|$)", screens[4]);
            Assert.Matches(Kin, screens[4]);
        }

        [Fact]
        public void Job16_TheHousesDomainPanelItsTabsAndAnotherHousesFlagTooltipAndPanel()
        {
            using var run = new StartRun();
            var screens = Screens(run.Run(StartTests.ToMenu, StartTests.NewGame, "click Flag", "frames 2", "screen", "click icon_house", "frames 2", "screen",
                "click icon_money", "frames 2", "screen", "click CONTACTS", "frames 2", "click Contacts Panel/Event Handler", "frames 2", "click OK", "frames 2",
                "hover Left Panels Container/Flag", "frames 40", "screen", "click Left Panels Container/Flag", "frames 2", "screen",
                "hover Region Fill", "frames 40", "screen", "click Region Fill", "frames 2", "screen")).Skip(2).ToArray();
            // The player's house leads the faction and its league: the domain is the league, its summary the house.
            Assert.Matches(@"Text: Your League\nText: House Vale Members: \d+ / \d+ Systems: \d+ Vassals: \d+ / \d+", screens[0]);
            Assert.Matches(@"HOUSE VALE\nTextRenderer: House Vale Faction: the Vale Concord League: League of \w+ System: \w+", screens[0]);
            Assert.Matches(@"Text: League of \w+\n", screens[0]);
            Assert.Matches(@"MEMBERS\nTextRenderer: House Vale: \d+ living members Tomas Vale \(head\), age \d+", screens[1]);
            // Each source of income this turn is +10.
            Assert.Matches(@"ACCOUNTS\nTextRenderer: House Vale's accounts this turn: ([\w ]+: \+10 )+Income: \+\d+ Wealth", screens[2]);
            // A contact's first flag, its league's: its tooltip is the summary of the league's domain, a click opens that domain's panel.
            Assert.Matches(@"Text: (Your League|League, At (Peace|War) With You)\nText: [\w ]+ Members: \d+ / \d+ Systems: \d+", screens[3]);
            // The last summary on the screen is the tooltip's, which the panel must then show.
            var summary = Regex.Matches(screens[3], @"Text: [\w ]+ Members: [^\n]*").Last().Value;
            Shows(screens[4], summary, "ACTIONS", "FOCUS", "HIERARCHY");
            // A region of the map: its tooltip (last on the screen) names the system and its faction, if it has one; a click opens
            // the panel of the domain of the leading house of the system's faction (or of the faction whose territory it is).
            var faction = Regex.Match(screens[5][screens[5].LastIndexOf("TextRenderer: ")..], @"Faction: (the \w+ \w+)").Groups[1].Value;
            Assert.Matches($@"Text: (Your|Faction|League)[^\n]*\nText: [\w ]+ Members: [^\n]*\n(.*\n)*TextRenderer: [\w ]+ Faction: {faction}", screens[6]);
        }

        [Fact]
        public void Job16_AFallenFactionsRegionOpensItsPanelAndItsCardHasATooltip()
        {
            using var run = new StartRun();
            string name = null, first = null;
            // The player has taken every system of a faction that leads no league; the first system of the map, once its, lies empty.
            var screens = SavedChangedLoaded(run, new object[0], save =>
            {
                var houses = save["houses"].AsArray();
                // The player's current house is the last entry in the player character's house
                // history.
                int playerHouse = Last(save["characters"].AsArray().First(c => (int)c["id"] == (int)save["player"])["houses"]);
                int playerFaction = Last(houses.First(h => (int)h["id"] == playerHouse)["factions"]);
                var masters = save["leagues"].AsArray().Select(l => Last(l["masters"])).ToList();
                // The fallen faction is any other faction that masters no league; First throws if
                // there is none.
                var fallen = save["factions"].AsArray().First(f => (int)f["id"] != playerFaction && !masters.Contains((int)f["id"]));
                var fallenHouses = houses.Where(h => Last(h["factions"]) == (int)fallen["id"]).Select(h => (int)h["id"]).ToList();
                // Systems whose latest ruler is a fallen house get the player's house appended as
                // their ruler.
                foreach (var system in save["systems"].AsArray().Where(s => s["rulers"].AsArray().LastOrDefault()?[1] is JsonNode r && fallenHouses.Contains((int)r)))
                    system["rulers"].AsArray().Add(new JsonArray(0, playerHouse));
                // The first system is made the fallen faction's territory, and a null ruler leaves
                // it empty.
                save["systems"][0]["territory"] = (int)fallen["id"];
                save["systems"][0]["rulers"].AsArray().Add(new JsonArray(0, null));
                name = (string)fallen["name"];
                // The command functions run after this change has run, so they see these values.
                first = (string)save["systems"][0]["name"];
            }, (Func<string, string>)(o => "click " + first + " Region/Region Fill"), "frames 2", "screen", "hover Left Panels Container/Dead Faction Card Base", "frames 40", "screen").Loaded;
            // The first region of the map is the fallen faction's territory: a click opens its dead faction panel; its card's tooltip says so too.
            Assert.Matches($@"Text: Dead Faction\nText: Last Led By\n\[Domain Card Base\]\n(.*\n)*  Text: {name.ToUpperInvariant()}\nTextRenderer: {name} House: \w+ League: League of \w+", screens[0]);
            Shows(screens[0], "Text: " + char.ToUpper(name[0]) + name[1..] + "\n");
            // Twice: once in the panel and once in the card's tooltip.
            Assert.Equal(2, Regex.Matches(screens[1], "Text: Dead Faction\nText: Last Led By").Count);
        }

        /// <summary>The contacts' rows shown (name and age; no age for the dead).</summary>
        static (string Name, int? Age)[] Rows(string screen) =>
            Regex.Matches(screen[screen.IndexOf("Text: Date:")..screen.IndexOf("Text: ORDER BY")], @"\nText: ([^,\n]+)(?:, Age: (\d+))?(?=\n)")
                .Select(m => (m.Groups[1].Value, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : (int?)null)).ToArray();

        [Fact]
        public void Job17_ContactsOrderedAndFilteredThenTheKnownSecretOfASavedGame()
        {
            using var run = new StartRun();
            // A crime of the player's (an attack) leaves a secret the player knows; here it is written into the save.
            var (screens, loaded) = SavedChangedLoaded(run, new object[] { "click CONTACTS", "frames 2", "screen",
                "hover Contacts Panel/Event Handler", "scroll -5", "frames 2", "screen", "click Age", "frames 2", "screen",
                "click Dead", "frames 2", "screen", "click Female", "frames 2", "screen", "click Living", "frames 2", "screen",
                "click Female", "frames 2", "click Head", "frames 2", "screen", "click Member", "frames 2", "screen", "click Contacts Panel/Event Handler", "frames 2", "screen", "click OK" }, save =>
            {
                int player = (int)save["player"], playerHouse = Last(save["characters"].AsArray().First(c => (int)c["id"] == player)["houses"]);
                var victim = save["characters"].AsArray().First(c => c["death"] == null && Last(c["houses"]) != playerHouse);
                // The victim is a living character of another house, and the player is recorded as
                // the perpetrator.
                save["actions"]["secrets"].AsArray().Add(new JsonArray(player, (int)victim["id"], 0, "Tomas Vale ordered the attack on Fenhal."));
            }, "click SECRETS", "frames 2", "screen");
            Shows(screens[0], "All Known Characters", "ORDER BY", "FILTER BY", "BIOLOGICAL SEX", "MARRIAGE STATUS", "RANK OF HOUSE", "ROLE IN HOUSE");
            var (byRank, scrolled, byAge, dead, deadWomen, women) = (Rows(screens[0]), Rows(screens[1]), Rows(screens[2]), Rows(screens[3]), Rows(screens[4]), Rows(screens[5]));
            // Seven rows fit in the view.
            Assert.Equal(7, byRank.Length);
            // The mouse wheel turned back over the list scrolls it down: five notches of 32 pixels, two rows.
            Assert.Equal(byRank[2..], scrolled[..5]);
            Assert.Equal(7, scrolled.Length);
            // The player's own character is never listed among the contacts.
            Assert.DoesNotContain(byRank.Concat(byAge), r => r.Name == "Tomas Vale");
            // By age, the youngest: any contact shown by rank who is younger than the oldest shown by age is shown too.
            Assert.All(byRank.Where(r => r.Age < byAge.Max(a => a.Age)), r => Assert.Contains(r, byAge));
            Assert.True(dead.Length > 0 && dead.All(r => r.Age == null));
            // The dead at the start are the heads' fathers: no dead woman, and the rows the list no longer uses are not shown.
            Assert.Empty(deadWomen);
            Assert.True(women.Length > 0 && women.All(r => r.Age != null));
            // Role in house: the heads and the other members are different people; a click on a contact's card opens its panel.
            var (heads, members) = (Rows(screens[6]), Rows(screens[7]));
            Assert.True(heads.Length > 0 && members.Length > 0 && !heads.Intersect(members).Any());
            // Only the part before the Date line is read, where the opened contact's card is
            // printed.
            Assert.Matches($@"Text: [\w ]+, Age: {members[0].Age}\n(.*\n)*Text: {members[0].Name}\n", screens[8][..screens[8].IndexOf("Text: Date:")]);

            var secrets = loaded.Last();
            // The secret with its discovery difficulty, then the cards of the perpetrator and the victim.
            Assert.Matches(@"Text: Easy\nText: Chance of discovery each turn: 30%\nText: Tomas Vale ordered the attack on Fenhal.\n\[Event Handler\](\n\[(Entity State|Flag)\])*\n\[Event Handler\]", secrets);
            Shows(secrets, "All Known Secrets");
        }
    }
}
