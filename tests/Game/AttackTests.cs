using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using Xunit;

namespace StarDynasties.Tests.Game
{
    /// <summary>An attack as the player makes it: the actions panel, the star system chosen on the map, the
    /// commander's decision in the update panel, the fleet buildup and the battle window.</summary>
    [Collection("Game session")]
    public class AttackTests
    {
        /// <summary>A fixed game; ACTIONS, ACT on "Attack..." (the first action) and a click on the first star system offered;
        /// then the map moves (1.5 s) to show the decision that follows.</summary>
        private static (GameManager, StarSystemView) AttackFromTheActionsPanel()
        {
            // The fixed seed gives the same galaxy on every run, so the first system offered and
            // the costs asserted below do not change.
            var gameManager = FreshProgram.LoadedGame(3);
            FreshProgram.Type("click ACTIONS", "frames 2", "click ACT", "frames 2");
            Assert.Contains("Text: Choose the star system: Attack...", FreshProgram.Screen());
            var target = gameManager.ChooseSystemController.ChooseSystemList.First();
            // A star shows no text for "click" to find, so the click goes to the object of the
            // StarController whose system is the target.
            FreshProgram.Click(gameManager.MapManager.GetComponentsInChildren<StarController>().Single(s => s.StarSystem == target).gameObject);
            // Enough frames for the map's move to end; read earlier, the screen does not yet show
            // the decision asserted in ActionPaid.
            FreshProgram.Type("frames 95");
            return (gameManager, target);
        }

        [Fact]
        public void AnActionOnAChosenSystemIsPaidShownPaidAndAsksItsDecision() => FreshProgram.Run(typeof(AttackTests), nameof(ActionPaid));

        private static void ActionPaid()
        {
            var (gameManager, target) = AttackFromTheActionsPanel();
            var player = gameManager.Game.GalaxyView.PlayerCharacter;
            // Worked numbers: wealth 100 less a cost of 50 is 50, and 3 action points less 2 is 1.
            // The screen checks below expect these same values.
            Assert.Equal((100f - 50f, 3 - 2), (player.Wealth, player.ActionPoints));
            // Shown paid: the front-end heard that the action completed and refreshed its panels.
            var screen = FreshProgram.Screen();
            Assert.Contains("Text: 50", screen);
            Assert.Contains("Text: 1 (+1)", screen);
            Assert.DoesNotContain("Text: Choose the star system: Attack...", screen);
            Assert.Contains($"Text: {player.GetName()} prepares to attack {target.GetName()}. Who will command the fleet?", screen);
        }

        [Fact]
        public void TheChosenCommanderLeadsTheBuildupAndTheBattleFollowsTheLaunch() => FreshProgram.Run(typeof(AttackTests), nameof(Battle));

        private static void Battle()
        {
            var (gameManager, target) = AttackFromTheActionsPanel();
            CombatBuildupController buildup = null;
            Combat combat = null;
            CombatRound round = null;
            // The handlers are attached before any click, because the buildup and the combat start
            // during the clicks that follow.
            gameManager.Game.GalaxyView.CombatBuildup.CombatBuildupStarted += b => buildup = b;
            // RoundStarting is hooked inside CombatStarted so that round 1 is caught; a handler
            // attached after the window opens could miss it.
            gameManager.Game.GalaxyView.CombatResolution.CombatStarted += c => { combat = c; c.RoundStarting += r => round = r; };

            // Not the first choice, which the game takes by default.
            var commander = gameManager.UpdatePanelsManager.CurrentDecision.GetChoices().Last().RelatedCharacters.Single();
            FreshProgram.Type("click " + commander.GetName(), "frames 5");
            Assert.Same(commander, buildup.AttackingFleetView.Commander);
            Assert.Contains("Text: Fleet Buildup", FreshProgram.Screen());

            // The defender's moves are shown a second each; then the battle window opens.
            FreshProgram.Type("click LAUNCH");
            // At most 300 frames. If the window never opens, the assertions below fail rather than
            // the test hanging.
            for (int frame = 0; frame < 300 && !gameManager.CombatWindow.gameObject.activeInHierarchy; frame++) Player.RunFrame();
            FreshProgram.Type("frames 2");
            Assert.Same(target, combat.LocationView);
            var screen = FreshProgram.Screen();
            Assert.Contains("Text: Battle at " + target.GetName(), screen);
            Assert.Contains("TextRenderer: Round 1 starting. Pick tactic as Attacker.", screen);

            // The attacker's tactics come first on the screen.
            FreshProgram.Type("click Hold -25% damage taken Counters the enemy's damage bonuses", "frames 3");
            // The tactic's name is its parameter key, not the title shown on the button.
            Assert.Equal("Combat.Tactic.Hold", round.AttackerTactic.Name);
            Assert.Contains("Attacker is using: Hold", string.Join("\n", FreshProgram.Screen()));
        }

        [Fact]
        public void AnAIHouseAttacksThePlayersSystemAndThePlayerChoosesTheDefencesCommanderMovesAndTactic() => FreshProgram.Run(typeof(AttackTests), nameof(Defence));

        /// <summary>Galaxy 575: at the end of the first turn a neighbour attacks a system of the player's house, by the rule it attacks any other.</summary>
        private static void Defence()
        {
            var gameManager = FreshProgram.LoadedGame(575);
            CombatBuildupController buildup = null;
            Combat combat = null;
            CombatRound round = null;
            gameManager.Game.GalaxyView.CombatBuildup.CombatBuildupStarted += b => buildup = b;
            gameManager.Game.GalaxyView.CombatResolution.CombatStarted += c => { combat = c; c.RoundStarting += r => round = r; };

            // The engine asks who commands the defence, as it asks an attack's commander.
            FreshProgram.Type("click END TURN", "frames 60", "key Return", "frames 5");
            Assert.Contains(FreshProgram.Screen(), line => line.EndsWith("Who will command the defence?"));
            var commander = gameManager.UpdatePanelsManager.CurrentDecision.GetChoices().Last().RelatedCharacters.Single();
            FreshProgram.Type("click " + commander.GetName(), "frames 5");
            Assert.Same(commander, buildup.DefendingFleetView.Commander);
            Assert.Same(gameManager.Game.GalaxyView.PlayerHouse, buildup.DefendingFleetView.Leader.House);

            // The defender's moves are the player's: PASS each, until the battle; then the player picks the defender's tactic.
            for (int frame = 0; frame < 2000 && combat == null; frame++)
            {
                Player.RunFrame();
                if (buildup.IsWaitingForPlayerAction) FreshProgram.Type("frames 2", "click PASS");
            }
            for (int frame = 0; frame < 300 && !gameManager.CombatWindow.gameObject.activeInHierarchy; frame++) Player.RunFrame();
            FreshProgram.Type("frames 2");
            Assert.False(combat.IsPlayerAttacker);
            Assert.Contains("TextRenderer: Round 1 starting. Pick tactic as Defender.", FreshProgram.Screen());
            // The button texts carry their descriptions, so they are matched by prefix with the
            // attacker's title. The one not equal to the attacker's tactic is chosen, and if
            // neither matches, Hold is chosen.
            var tactic = new[] { "Hold -25% damage taken Counters the enemy's damage bonuses", "Assault +25% damage dealt Counters the enemy's roll bonuses" }
                .First(t => !t.StartsWith(round.AttackerTactic.GetTitle()));
            FreshProgram.Type("click " + tactic, "frames 100");
            // The argument order is expected prefix, then actual: the clicked text must begin with
            // the title the engine recorded.
            Assert.StartsWith(round.DefenderTactic.GetTitle(), tactic);
            Assert.Contains("Defender is using: " + round.DefenderTactic.GetTitle(), string.Join("\n", FreshProgram.Screen()));
        }
    }
}
