// Stand-in for the Star Dynasties engine: the engine's texts by key. {0}, {1}... take the arguments in order,
// {Name} the value of that name; a key without a text shows the key's last words.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal static class GameTexts
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            ["UI.CharacterSummary.Reputation"] = "Reputation of {1}: {0}. What characters think of {1} before anything personal.",
            ["UI.CharacterSummary.Happiness"] = "Happiness of {0}: {1} out of 100.",
            ["UI.CharacterSummary.OpinionOf"] = "Opinion of {0} about {1}: {2}.",
            ["Panel.Feelings.Title.Tooltip"] = "How {0} feels, and what makes it so.",
            ["Panel.PowerProjection.Title.Tooltip"] = "The fleets the realms near {0} can bring to it.",
            ["Combat.Selection.Player.Participant"] = "{0} takes part in the battle on your side.",
            ["Combat.Selection.Player.Supporter"] = "{0} supports your side from afar.",
            ["Combat.Selection.Player.SupporterCanParticipate"] = "{0} supports your side and is near enough to take part.",
            ["Combat.Selection.Player.CanParticipate"] = "{0} is near enough to take part on your side if asked.",
            ["Combat.Selection.Player.CanSupport"] = "{0} could support your side if asked.",
            ["Combat.Selection.Player.PossibleAdd"] = "{0} might join your side.",
            ["Combat.Selection.Player.CannotAdd"] = "{0} cannot join your side: {1}",
            ["Combat.Selection.Enemy.Participant"] = "{0} takes part in the battle on the side of {1}.",
            ["Combat.Selection.Enemy.Supporter"] = "{0} supports {1} from afar.",
            ["Combat.Selection.Enemy.SupporterCanParticipate"] = "{0} supports {1} and is near enough to take part.",
            ["Combat.Selection.Enemy.CanParticipate"] = "{0} is near enough to take part on the side of {1}.",
            ["Combat.Selection.Enemy.CanSupport"] = "{0} could support {1}.",
            ["Combat.Selection.Enemy.PossibleAdd"] = "{0} might join the enemy.",
            ["Combat.Selection.Enemy.CannotAdd"] = "{0} cannot join the enemy: {1}",

            ["WelcomeTutorial.Welcome.Title"] = "Welcome",
            ["WelcomeTutorial.Welcome.Body"] = "You lead a noble house among the stars. Keep it alive, make it great, and rule the galaxy.",
            ["WelcomeTutorial.YourCharacter.Title"] = "Your character",
            ["WelcomeTutorial.YourCharacter.Body"] = "This is you, the head of your house. The card shows your age, skills and how you feel.",
            ["WelcomeTutorial.Map.Title"] = "The galaxy",
            ["WelcomeTutorial.Map.Body"] = "Star systems are joined by lanes. The colours show who rules them. Click a system to see it.",
            ["WelcomeTutorial.BackToMenu.Title"] = "The menu",
            ["WelcomeTutorial.BackToMenu.Body"] = "Press Escape at any time to go back to the menu, to save or to leave.",
            ["CharIntroTutorial.Traits.Title"] = "Traits",
            ["CharIntroTutorial.Traits.Body"] = "The traits of {PC} shape what others think of you and how you feel.",
            ["HealthTutorial.Health.Title"] = "Health",
            ["HealthTutorial.Health.Body"] = "Characters grow old and die. Watch the health of your head and of the heir.",
            ["HousesTutorial.House.Title"] = "Your house",
            ["HousesTutorial.House.Body"] = "Your house is your family: its members, the systems it rules and its wealth.",
            ["HousesTutorial.Members.Title"] = "Members",
            ["HousesTutorial.Members.Body"] = "Members are born, marry and die. A house needs members to survive.",
            ["HousesTutorial.Inheritance.Title"] = "Inheritance",
            ["HousesTutorial.Inheritance.Body"] = "When the head dies the heir takes over. If none is left, the house is lost.",
            ["HousesTutorial.VictoryLoss.Title"] = "Victory and defeat",
            ["HousesTutorial.VictoryLoss.Body"] = "You win by ruling enough of the galaxy; you lose when your house dies out.",
            ["KeyRelationshipsTutorial.Colonies.Title"] = "Colonies",
            ["KeyRelationshipsTutorial.Colonies.Body"] = "Each colonized system is ruled by a house. Its ruler is the head of that house.",
            ["KeyRelationshipsTutorial.Uncolonized.Title"] = "Uncolonized systems",
            ["KeyRelationshipsTutorial.Uncolonized.Body"] = "Some systems have no colony yet. They lie in a faction's space until someone settles them.",
            ["KeyRelationshipsTutorial.Factions.Title"] = "Factions",
            ["KeyRelationshipsTutorial.Factions.Body"] = "Houses band together in factions. The leading house's head leads the faction.",
            ["KeyRelationshipsTutorial.Leagues.Title"] = "Leagues",
            ["KeyRelationshipsTutorial.Leagues.Body"] = "Factions band together in leagues under an archon, the leader of the master faction.",
            ["KeyRelationshipsTutorial.Vassalage.Title"] = "Vassals",
            ["KeyRelationshipsTutorial.Vassalage.Body"] = "The other houses of a faction are its leader's vassals. They pay taxes and may join wars.",
            ["KeyRelationshipsTutorial.Independence.Title"] = "Independence",
            ["KeyRelationshipsTutorial.Independence.Body"] = "Unhappy vassals may break away and found factions of their own.",
            ["VassalLimit.Limit.Title"] = "Vassal limit",
            ["VassalLimit.Limit.Body"] = "{PCHouse} can only hold so many vassals from {PCSystem}. Too many and they grow restless.",
            ["TurnAndEventsTutorial.EndTurn.Title"] = "Ending the turn",
            ["TurnAndEventsTutorial.EndTurn.Body"] = "When you are done, end the turn. Half a year passes and the galaxy moves.",
            ["TurnAndEventsTutorial.Event.Title"] = "Events",
            ["TurnAndEventsTutorial.Event.Body"] = "Things happen to you and others. Events tell you, and some ask you to decide.",
            ["FeelingsTutorial.Happiness.Title"] = "Happiness",
            ["FeelingsTutorial.Happiness.Body"] = "Happy characters do better. Hover over happiness to see what it is made of.",
            ["FeelingsTutorial.Opinions.Title"] = "Opinions",
            ["FeelingsTutorial.Opinions.Body"] = "Characters think well or ill of each other: kin, lieges, wars and traits all count.",
            ["FeelingsTutorial.OpinionOfTarget.Title"] = "Opinion of others",
            ["FeelingsTutorial.OpinionOfTarget.Body"] = "See what {Target} thinks of you, and why.",
            ["FeelingsTutorial.Reactions.Title"] = "Reactions",
            ["FeelingsTutorial.Reactions.Body"] = "What you do to {Target} is felt by {PCHouse}, {PCFaction} and the others who care.",
            ["DecisionsTutorial.Decisions.Title"] = "Decisions",
            ["DecisionsTutorial.Decisions.Body"] = "Some events ask you to choose. Each choice has its costs and its effects.",
            ["DecisionsTutorial.CrimePath.Title"] = "A crime",
            ["DecisionsTutorial.CrimePath.Body"] = "{Vassal} has wronged {Leader}. Justice, or mercy?",
            ["DecisionsTutorial.NoCrimePath.Title"] = "A grievance",
            ["DecisionsTutorial.NoCrimePath.Body"] = "{Vassal} has a grievance, but no crime was done.",
            ["DecisionsTutorial.Honor.Title"] = "Honor",
            ["DecisionsTutorial.Honor.Body"] = "Keep your word and others trust you; break it and they remember.",
            ["DecisionsTutorial.Reputation.Title"] = "Reputation",
            ["DecisionsTutorial.Reputation.Body"] = "Your reputation is what everyone thinks of you before anything personal.",
            ["PunishmentTutorial.Justice.Title"] = "Justice",
            ["PunishmentTutorial.Justice.Body"] = "{Criminal} can be punished. {Vassal} and others will judge how you do it.",
            ["PunishmentTutorial.Executing.Title"] = "Executions",
            ["PunishmentTutorial.Executing.Body"] = "An execution ends a threat but makes enemies of the kin.",
            ["MarriageTutorial.Family.Title"] = "Family",
            ["MarriageTutorial.Family.Body"] = "Your family tree shows your kin. Open it from a character's panel.",
            ["MarriageTutorial.Marriage.Title"] = "Marriage",
            ["MarriageTutorial.Marriage.Body"] = "Marriages bring children and allies.",
            ["MarriageTutorial.FindPartner.Title"] = "Finding a partner",
            ["MarriageTutorial.FindPartner.Body"] = "Look through the contacts for unmarried adults of other houses.",
            ["MarriageTutorial.MarriageActions.Title"] = "Proposing",
            ["MarriageTutorial.MarriageActions.Body"] = "Propose a marriage with an action. The other house decides.",
            ["MarriageTutorial.HouseSizeLimit.Title"] = "House size",
            ["MarriageTutorial.HouseSizeLimit.Body"] = "A house can only keep so many members without strain; ruling systems raises the limit.",
            ["CouncilTutorial.Council.Title"] = "The council",
            ["CouncilTutorial.Council.Body"] = "The adult members of a leading house sit on its council.",
            ["CouncilTutorial.CouncilActions.Title"] = "Council actions",
            ["CouncilTutorial.CouncilActions.Body"] = "Councillors can act for the house in their areas.",
            ["CouncilTutorial.HouseAreas.Title"] = "Areas",
            ["CouncilTutorial.HouseAreas.Body"] = "Administration, military, diplomacy, security and technology: each member is good at some.",
            ["DiplomacyTutorial.Diplomacy.Title"] = "Diplomacy",
            ["DiplomacyTutorial.Diplomacy.Body"] = "Talk, trade favours and make friends before you need them.",
            ["DiplomacyTutorial.AcquiringClaims.Title"] = "Claims",
            ["DiplomacyTutorial.AcquiringClaims.Body"] = "A claim on a system gives you a reason to take it.",
            ["EconomicTutorial.AccountsTab.Title"] = "Accounts",
            ["EconomicTutorial.AccountsTab.Body"] = "Your income comes from your systems; taxes go to your liege.",
            ["EconomicTutorial.RebuildColony.Title"] = "Rebuilding",
            ["EconomicTutorial.RebuildColony.Body"] = "A ruined colony can be built up again.",
            ["PoliticsTutorial.Politics.Title"] = "Politics",
            ["PoliticsTutorial.Politics.Body"] = "Who leads the faction and the league is decided by power and by the houses' favour.",
            ["SecretsTutorial.Secrets.Title"] = "Secrets",
            ["SecretsTutorial.Secrets.Body"] = "Crimes leave secrets. Knowing them gives you power over others.",
            ["SecretsTutorial.Security.Title"] = "Security",
            ["SecretsTutorial.Security.Body"] = "Security skill keeps your secrets and uncovers others'.",
            ["SystemRebellionTutorial.SystemRebellion.Title"] = "Rebellion",
            ["SystemRebellionTutorial.SystemRebellion.Body"] = "{PCSystem} is in revolt. Deal with it before it spreads.",
            ["MilitaryTutorial.OtherTools.Title"] = "Other tools of war",
            ["MilitaryTutorial.OtherTools.Body"] = "Raids, truces and peace offers are war by other means.",
            ["CombatTutorial.War.Title"] = "War",
            ["CombatTutorial.War.Body"] = "{TargetFaction} is at war with you. {TargetDuke} holds {TargetSystem}.",
            ["CombatTutorial.WarActions.Title"] = "War actions",
            ["CombatTutorial.WarActions.Body"] = "At war you can attack the enemy's systems.",
            ["CombatTutorial.AnalysePosition.Title"] = "Your position",
            ["CombatTutorial.AnalysePosition.Body"] = "Compare your power near {TargetSystem} with what {TargetDuke} can bring.",
            ["CombatTutorial.PowerProjection.Title"] = "Power projection",
            ["CombatTutorial.PowerProjection.Body"] = "Systems within two lanes of a battle can take part in it.",
            ["CombatTutorial.AttackSystem.Title"] = "Attack",
            ["CombatTutorial.AttackSystem.Body"] = "Attack {TargetSystem}.",
            ["CombatTutorial.ChooseCommander.Title"] = "Commander",
            ["CombatTutorial.ChooseCommander.Body"] = "Choose who commands the fleet against {TargetSystem}.",
            ["CombatTutorial.CombatBuildup.Title"] = "Gathering the fleets",
            ["CombatTutorial.CombatBuildup.Body"] = "Ask {Vassal} of {VassalSystem} to join, for {RequestCost}, or hire mercenaries.",
            ["CombatTutorial.BuildupVassalJoined.Title"] = "A vassal joins",
            ["CombatTutorial.BuildupVassalJoined.Body"] = "{Vassal} has joined your fleet.",
            ["CombatTutorial.Launch.Title"] = "Launch",
            ["CombatTutorial.Launch.Body"] = "When your fleet is ready, launch the attack.",
            ["CombatTutorial.CombatResolution.Title"] = "The battle",
            ["CombatTutorial.CombatResolution.Body"] = "The battle is fought in rounds. Choose a tactic for each.",
            ["CombatTutorial.CounterTactic.Title"] = "Counter tactics",
            ["CombatTutorial.CounterTactic.Body"] = "Each tactic beats another. Guess what the enemy will do.",
            ["CombatTutorial.Claims.Title"] = "Claims",
            ["CombatTutorial.Claims.Body"] = "{Candidate} has a claim on {StarSystem}.",
            ["CombatTutorial.PickRuler.Title"] = "A new ruler",
            ["CombatTutorial.PickRuler.Body"] = "Choose who rules {System}; {Ruler} rules it now.",
            ["CombatTutorial.Annexation.Title"] = "Annexation",
            ["CombatTutorial.Annexation.Body"] = "{StarSystem} is yours.",
            ["DynamicTutorial.AllActions.Title"] = "All actions",
            ["DynamicTutorial.AllActions.Body"] = "The actions panel lists everything you can do.",
            ["DynamicTutorial.Codex.Title"] = "The codex",
            ["DynamicTutorial.Codex.Body"] = "The codex explains every part of the game.",
            ["DynamicTutorial.EventModes.Title"] = "Event modes",
            ["DynamicTutorial.EventModes.Body"] = "Choose which events pop up and which only go to the log.",
            ["DynamicTutorial.History.Title"] = "History",
            ["DynamicTutorial.History.Body"] = "Each character and realm keeps a history of what happened to it.",
            ["DynamicTutorial.Importance.Character.Title"] = "Importance",
            ["DynamicTutorial.Importance.Character.Body"] = "Raise or lower how much {Character} matters to you.",
            ["DynamicTutorial.Importance.Global.Title"] = "Importance",
            ["DynamicTutorial.Importance.Global.Body"] = "The more a character matters to you, the more you hear of them.",
            ["DynamicTutorial.MapModes.Title"] = "Map modes",
            ["DynamicTutorial.MapModes.Body"] = "Map modes colour the galaxy by factions, leagues, houses and more.",
            ["DynamicTutorial.MiddleClicking.Title"] = "Middle click",
            ["DynamicTutorial.MiddleClicking.Body"] = "Middle-click {Character} to compare them with others.",
            ["DynamicTutorial.Quickbar.Title"] = "Quickbar",
            ["DynamicTutorial.Quickbar.Body"] = "Keep {StarSystem} and others at hand on the quickbar.",
            ["HaveFunTutorial.Suggestions.Title"] = "Suggestions",
            ["HaveFunTutorial.Suggestions.Body"] = "When unsure what to do, the suggestions point the way.",
            ["HaveFunTutorial.HaveFun.Title"] = "Have fun",
            ["HaveFunTutorial.HaveFun.Body"] = "That is all you need. Everything is open now.",
        };

        private static readonly Regex Placeholder = new Regex(@"\{(\w+)\}");

        /// <summary>Appends the text of the key, its placeholders filled from the arguments or the named values.</summary>
        public static void Append(LazyText text, string key, IReadOnlyList<object> args, IDictionary<string, object> values)
        {
            if (!Texts.TryGetValue(key, out var template))
            {
                var words = key.Split('.');
                int last = words.Length - 1;
                if (last > 0 && (words[last] == "Title" || words[last] == "Body" || words[last] == "Tooltip")) last--;
                text.Append(Regex.Replace(words[last], "(?<=[a-z])(?=[A-Z])", " "));
                if (args != null)
                    foreach (var arg in args) text.Append(" ", arg);
                return;
            }
            int at = 0;
            foreach (Match match in Placeholder.Matches(template))
            {
                text.Append(template.Substring(at, match.Index - at));
                string name = match.Groups[1].Value;
                object value = int.TryParse(name, out int index) ? (args != null && index < args.Count ? args[index] : null)
                    : values != null && values.TryGetValue(name, out var named) ? named : null;
                text.Append(value ?? match.Value);
                at = match.Index + match.Length;
            }
            text.Append(template.Substring(at));
        }
    }
}
