// Stand-in for the Star Dynasties engine: the updates of births and deaths in the player's realm this turn;
// those in the player's house are put before the player.
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Updates;

namespace Telmetra.StarDynasties.Engine.Simulation.Events
{
    internal static class LifeEvents
    {
        public static void Raise(GameState state)
        {
            foreach (var born in state.Characters.Where(c => c.BirthTick == state.Tick && state.ConcernsPlayer(c)).ToList())
            {
                var update = state.AddUpdate(UpdateNames.Birth, born.Location, born.House == state.PlayerHouse ? 3 : 1,
                    new object[] { born, " is born to ", (object)born.Mother ?? born.Father, "." });
                update.Involve(born.Mother, 0.3f).Involve(born.Father, 0.3f).Involve(born, 0f);
                if (born.House == state.PlayerHouse) state.ShowPlayer(update);
            }
            foreach (var dead in state.Characters.Where(c => c.DeathTick == state.Tick && state.ConcernsPlayer(c)).ToList())
            {
                var update = state.AddUpdate(UpdateNames.Death, dead.Location, dead.IsHead || dead.House == state.PlayerHouse ? 4 : 2,
                    new object[] { dead, " has died at the age of ", dead.AgeInYears, "." });
                update.Involve(dead, 0f);
                foreach (var kin in dead.Spouses.Concat(dead.Children).Where(k => k.IsAlive).Take(3)) update.Involve(kin, -0.4f);
                if (dead.House == state.PlayerHouse) state.ShowPlayer(update);
            }
        }
    }
}
