using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace StarDynasties.Tests.Game
{
    [Collection("Game session")]
    public class Scratch
    {
        [Fact]
        public void Probe() => FreshProgram.Run(typeof(Scratch), nameof(ProbeBody));

        static void ProbeBody()
        {
            var gm = FreshProgram.LoadedGame(3);
            var player = gm.Game.GalaxyView.PlayerCharacter;
            var stars = gm.MapManager.GetComponentsInChildren<StarController>();
            var vassal = stars.Select(s => s.StarSystem).First(s => s.IsColonized && s.Faction == player.Faction && s.RulingHouse != player.House);
            FreshProgram.Click(stars.Single(s => s.StarSystem == vassal).gameObject, UnityEngine.EventSystems.PointerEventData.InputButton.Right);
            FreshProgram.Type("frames 2", "click ACT", "frames 2", "key Escape", "frames 2");
            File.WriteAllLines("/tmp/c1.txt", FreshProgram.Screen());
            FreshProgram.Type("click END TURN", "frames 60");
            File.WriteAllLines("/tmp/c2.txt", FreshProgram.Screen());
        }
    }
}
