// Stand-in for the Star Dynasties engine: the plain rules of a turn: world time moves one tick, the old
// may die, couples may have children, a dead head's heir takes over the house.
using System.Linq;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        /// <summary>The ID of the dynasty (the game and all its saves).</summary>
        public string GameID { get; internal set; } = System.Guid.NewGuid().ToString("N");

        public TutorialStateManager Tutorial { get; internal set; } = new TutorialStateManager();

        internal void AdvanceTick()
        {
            foreach (var character in Characters.Where(c => c.IsAlive)) character.LastTickHappiness = character.Happiness;
            Tick++;
            foreach (var character in Characters.Where(c => c.IsAlive).ToList())
            {
                int age = character.AgeInYears;
                // From sixty, one chance in (120 - age) each half year.
                if (age >= 60 && Random.Next(System.Math.Max(2, 120 - age)) == 0 && character != PlayerCharacter) character.DeathTick = Tick;
            }
            foreach (var mother in Characters.Where(c => c.IsAlive && c.Sex == BiologicalSex.Female && c.AgeInYears is >= 18 and <= 42).ToList())
            {
                var father = mother.SpouseList.FirstOrDefault(s => s.IsAlive);
                if (father == null || Random.Next(10) != 0) continue;
                var sex = Random.Next(2) == 0 ? BiologicalSex.Male : BiologicalSex.Female;
                var child = AddChild(father, mother, Simulation.Appearance.CharacterNameGenerator.GetFirstName(Random, sex));
                child.Sex = sex;
                child.BirthTick = Tick;
                child.Appearance = Appearance.Random(Random, child.House?.Flag);
                for (int i = 0; i < child.SkillLevels.Length; i++) child.SkillLevels[i] = 1 + Random.Next(8);
            }
            foreach (var house in Houses)
                if (house.HeadCharacter == null || !house.HeadCharacter.IsAlive) house.HeadCharacter = house.Heir;
        }

        /// <summary>A tutorial game: every lock closed, and the entities the tutorial's messages point at.</summary>
        internal void SetUpTutorial()
        {
            Tutorial.IsTutorialGame = true;
            Tutorial.LockAll();
            var home = PlayerHomeSystem;
            var near = StarSystems.Where(s => s.RulingHouse != PlayerHouse).OrderBy(s => GalaxyBuilder.Distance(s, home)).ToList();
            Tutorial.Data[TutorialDataKey.StarSystem] = near.FirstOrDefault(s => s.Faction != PlayerFaction) ?? near.FirstOrDefault();
            Tutorial.Data[TutorialDataKey.CaptureSpySystem] = near.Skip(1).FirstOrDefault(s => s.Faction != PlayerFaction) ?? near.FirstOrDefault();
            Tutorial.Data[TutorialDataKey.VassalSystem] = StarSystems.FirstOrDefault(s => s.Faction == PlayerFaction && s.RulingHouse != PlayerHouse) ?? home;
            Tutorial.Data[TutorialDataKey.Character] = (Tutorial.Data[TutorialDataKey.VassalSystem] as StarSystemView)?.CurrentRuler ?? PlayerCharacter;
        }
    }
}
