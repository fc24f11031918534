// Stand-in for the Star Dynasties engine: the game's parameter texts by key: codex topics (Link.<topic>.Title/.Text/.SeeAlso,
// see-also topics separated by ';'), tooltips and messages. A key without a text reads as the key itself.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telmetra.StarDynasties.Engine
{
    public static partial class Parameters
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            ["Link.ap.Title"] = "Action Points",
            ["Link.ap.Text"] = "Every turn your character gets <v>action points</v> (AP) to spend on actions. Happiness adds to them or takes from them.",
            ["Link.ap.SeeAlso"] = "happiness",
            ["Link.happiness.Title"] = "Happiness",
            ["Link.happiness.Text"] = "How content a character is, from <nv>-100</nv> to <pv>100</pv>. Happy characters earn more <h>AP</h>, grow their skills faster and are better liked.",
            ["Link.happiness.SeeAlso"] = "opinion;ap",
            ["Link.opinion.Title"] = "Opinion",
            ["Link.opinion.Text"] = "What one character thinks of another, from the feelings they hold. A character's <h>reputation</h> is the opinion others have before anything personal.",
            ["Link.opinion.SeeAlso"] = "happiness",
            ["Link.tax.Title"] = "Tax",
            ["Link.tax.Text"] = "The share of a system's income that its ruler pays to their master. Higher tax fills the master's coffers but makes the vassal unhappy.",
            ["Link.tax.SeeAlso"] = "houseincome;infrastructure",
            ["Link.houseincome.Title"] = "House Income",
            ["Link.houseincome.Text"] = "The money a house earns each turn: the output of its systems, plus the tax of its vassals, minus the tax it pays.",
            ["Link.houseincome.SeeAlso"] = "tax",
            ["Link.infrastructure.Title"] = "Infrastructure",
            ["Link.infrastructure.Text"] = "How developed a colony is. Infrastructure raises a system's income and the fleets it can build.",
            ["Link.infrastructure.SeeAlso"] = "houseincome",
            ["Link.vassallimit.Title"] = "Vassal Limit",
            ["Link.vassallimit.Text"] = "How many direct vassals a house can hold well. Vassals beyond the limit grow unhappy with their master.",
            ["Link.vassallimit.SeeAlso"] = "housesizelimit",
            ["Link.housesizelimit.Title"] = "House Size Limit",
            ["Link.housesizelimit.Text"] = "How many members a house can keep. Beyond it, members lose happiness and may leave.",
            ["Link.housesizelimit.SeeAlso"] = "vassallimit",
            ["Link.administration.Title"] = "Administration",
            ["Link.administration.Text"] = "The skill of running systems: it raises income and infrastructure.",
            ["Link.military.Title"] = "Military",
            ["Link.military.Text"] = "The skill of leading fleets: it raises the strength of the fleets a character commands.",
            ["Link.diplomacy.Title"] = "Diplomacy",
            ["Link.diplomacy.Text"] = "The skill of dealing with others: it makes gifts, marriages and alliances work better.",
            ["Link.security.Title"] = "Security",
            ["Link.security.Text"] = "The skill of uncovering plots and keeping secrets.",
            ["Link.technology.Title"] = "Technology",
            ["Link.technology.Text"] = "The skill of research and engineering: it makes projects faster and better.",
            ["CharacterPanel.Skills.Administration.Tooltip"] = "Running systems well: income and infrastructure.",
            ["CharacterPanel.Skills.Military.Tooltip"] = "Leading fleets: the strength of the fleets commanded.",
            ["CharacterPanel.Skills.Diplomacy.Tooltip"] = "Dealing with others: gifts, marriages and alliances.",
            ["CharacterPanel.Skills.Security.Tooltip"] = "Uncovering plots and keeping secrets.",
            ["CharacterPanel.Skills.Technology.Tooltip"] = "Research and engineering.",
            ["Panel.Feelings.OpinionTitle.Tooltip"] = "What this character thinks of the contrasted character, and why.",
            ["Panel.Feelings.HappinessTitle.Tooltip"] = "How happy this character is, and why.",
            ["Panel.Feelings.ReputationTitle.Tooltip"] = "What characters in general think of this character.",
            ["UITooltip.BottomLeftToolbar.Reputation"] = "Reputation: <cv>{0}</cv>. What characters think of you before anything personal.",
            ["UITooltip.BottomLeftToolbar.Happiness"] = "Happiness: <cv>{0}</cv> out of 100.",
            ["UITooltip.BottomLeftToolbar.Money"] = "Money: <cv>{0}</cv>, income <av>{1}</av> per turn.",
            ["UI.AllActionsPanel.Message"] = "Every action your character can take now. Right-click a character or a system for the actions about it.",
            ["Difficulty.Easy.Tooltip"] = "Rivals are slow to act and forgiving.",
            ["Difficulty.Medium.Tooltip"] = "Rivals play as the rules intend.",
            ["Difficulty.Hard.Tooltip"] = "Rivals are ambitious, quick and hold grudges.",
            ["CustomizeStart.Bonus.Tooltip"] = "The sum of the chosen traits' scores: good traits cost points, bad ones give them back.",
            ["Combat.Selection.Player.LeaderParticipant"] = "You lead your side and take part in the battle.",
            ["Combat.Selection.Player.LeaderSupporter"] = "You lead your side and support it from afar.",
            ["Combat.Selection.Player.LeaderSupporterCanParticipate"] = "You lead your side from afar and are near enough to take part.",
            ["Combat.Selection.Enemy.LeaderParticipant"] = "The enemy's leader takes part in the battle.",
            ["Combat.Selection.Enemy.LeaderSupporter"] = "The enemy's leader supports their side from afar.",
            ["Combat.Selection.Enemy.LeaderSupporterCanParticipate"] = "The enemy's leader supports from afar and is near enough to take part.",
        };

        public static bool IsKeyPresentWithValue(string key) => Texts.TryGetValue(key, out var text) && !string.IsNullOrEmpty(text);

        /// <summary>The text for the key; the fallback (or the key itself) when there is none.</summary>
        public static string GetString(string key, string fallback = null) => Texts.TryGetValue(key, out var text) ? text : fallback ?? key;

        /// <summary>For every key the pattern matches, its first captured group (e.g. the codex topics of "Link[.](.*)[.]Title").</summary>
        public static IEnumerable<string> GetKeySubstringList(string pattern)
        {
            var regex = new Regex("^" + pattern + "$");
            foreach (var key in Texts.Keys)
            {
                var match = regex.Match(key);
                if (match.Success) yield return match.Groups[1].Value;
            }
        }
    }
}
