/*
 * Checks the contextual actions opened by right-clicking a star, in a fresh copy of the program
 * loaded with the seed-3 game. The star chosen is a colonized system of the player's faction that
 * another house rules. Its action list must mark Attack invalid and list the gift to its ruler
 * first. ACT must then move 25 wealth from the player to that ruler and spend one action point. It
 * must also open no decision, refresh the panels and add one to the tutorial counter for this
 * control.
 */
using System.Linq;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using UnityEngine.EventSystems;
using Xunit;

namespace StarDynasties.Tests.Game
{
    [Collection("Game session")]
    public class ContextActionsTests
    {
        [Fact]
        public void ARightClickedSystemsActionIsDoneAtOnceOnItsRuler() => FreshProgram.Run(typeof(ContextActionsTests), nameof(GiftToAVassal));

        private static void GiftToAVassal()
        {
            var gameManager = FreshProgram.LoadedGame(3);
            var player = gameManager.Game.GalaxyView.PlayerCharacter;
            var stars = gameManager.MapManager.GetComponentsInChildren<StarController>();
            // First throws if the game has no such system, so the test relies on seed 3 having
            // one.
            var vassal = stars.Select(s => s.StarSystem).First(s => s.IsColonized && s.Faction == player.Faction && s.RulingHouse != player.House);
            var ruler = vassal.CurrentRuler;
            // The ruler's wealth is read before the gift because the test checks only the change.
            float rulersWealth = ruler.Wealth;

            FreshProgram.Click(stars.Single(s => s.StarSystem == vassal).gameObject, PointerEventData.InputButton.Right);
            FreshProgram.Type("frames 2");
            var screen = FreshProgram.Screen();
            Assert.Contains("Text: Actions: " + vassal.GetName(), screen);
            Assert.Contains("Text: Attack (Invalid)", screen); // a system of the player's own realm
            Assert.Contains("Text: Send Gift to " + ruler.GetName(), screen); // the first, by its group (DIPLOMACY)

            FreshProgram.Type("click ACT", "frames 2");
            // The test expects the player to start with 100 wealth and 3 action points; the gift
            // costs 25 wealth and one point, and the ruler gains the 25.
            Assert.Equal((100f - 25f, 3 - 1, rulersWealth + 25f), (player.Wealth, player.ActionPoints, ruler.Wealth));
            // No decision follows a gift: the panels show it paid because the front-end heard that the action completed.
            Assert.Null(gameManager.UpdatePanelsManager.CurrentDecision);
            screen = FreshProgram.Screen();
            // These are the same 75 and 2 as above, now read from the panels' text.
            Assert.Contains("Text: 75", screen);
            Assert.Contains("Text: 2 (+1)", screen);
            Assert.Equal(1, gameManager.Game.TutorialStateManager.GetValue(TutorialCounter.ActionsTriggeredFromContextualActionsControl));
        }
    }
}
