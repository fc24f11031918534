// Stand-in for the Star Dynasties engine: the plain rules of a turn: world time moves one tick, the old
// may die, illnesses pass, the unmarried and the betrothed of age marry, couples have children, a dead
// head's heir takes over the house (and the player's part), what a house or faction that died out held passes on.
using System.Linq;
using Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        /// <summary>The ID of the dynasty (the game and all its saves).</summary>
        public string GameID { get; internal set; } = System.Guid.NewGuid().ToString("N");

        private TutorialStateManager tutorial;

        public TutorialStateManager Tutorial => tutorial ??= new TutorialStateManager(this);

        /// <summary>The random source of a turn comes from the seed and the tick, so a loaded game goes on as the saved one would.</summary>
        internal void ReseedRandom() => Random = new System.Random(unchecked(Seed * 31 + Tick));

        internal void AdvanceTick()
        {
            foreach (var character in Characters.Where(c => c.IsAlive)) character.LastTickHappiness = character.Happiness;
            Tick++;
            ReseedRandom();
            foreach (var character in Characters.Where(c => c.IsAlive).ToList())
            {
                int age = character.AgeInYears;
                // From sixty, one chance in (120 - age) each half year.
                if (age >= 60 && Random.Next(System.Math.Max(2, 120 - age)) == 0) character.DeathTick = Tick;
            }
            // An illness passes after a while.
            foreach (var character in Characters.Where(c => c.IllSince is int since && Tick - since >= Periods.Illness)) character.IllSince = null;
            // Unmarried adults marry, now and then, someone of another house (of their faction when they can), the
            // betrothed each other once both are of age; the wife joins the husband's house.
            bool Single(CharacterView c) => c.IsAlive && c.AgeInYears is >= 18 and <= 40 && !c.SpouseList.Any(s => s.IsAlive) && (c.Betrothed == null || !c.Betrothed.IsAlive);
            void Wed(CharacterView man, CharacterView wife)
            {
                Marry(man, wife);
                man.Betrothed = wife.Betrothed = null;
                wife.House?.MemberList.Remove(wife);
                wife.House = man.House;
                man.House?.MemberList.Add(wife);
                wife.Location = man.Location;
            }
            foreach (var man in Characters.Where(c => c.Sex == BiologicalSex.Male && c.Betrothed != null && c.IsAdult && c.Betrothed.IsAdult && c.IsAlive && c.Betrothed.IsAlive).ToList())
                Wed(man, man.Betrothed);
            foreach (var man in Characters.Where(c => c.Sex == BiologicalSex.Male && Single(c)).ToList())
            {
                if (Random.Next(6) != 0) continue;
                var wife = Characters.Where(c => c.Sex == BiologicalSex.Female && Single(c) && c.House != man.House)
                    .OrderBy(c => c.Faction == man.Faction ? 0 : 1).ThenBy(c => c.ID).FirstOrDefault();
                if (wife == null) continue;
                Wed(man, wife);
            }
            foreach (var mother in Characters.Where(c => c.IsAlive && c.Sex == BiologicalSex.Female && c.AgeInYears is >= 18 and <= 42).ToList())
            {
                var father = mother.SpouseList.FirstOrDefault(s => s.IsAlive);
                // One chance in eight each half year; none while the house is twice as large as it can keep.
                if (father == null || Random.Next(8) != 0) continue;
                if (mother.House != null && mother.House.MemberList.Count(m => m.IsAlive) >= 2 * mother.House.FairPopulationLimit) continue;
                var sex = Random.Next(2) == 0 ? BiologicalSex.Male : BiologicalSex.Female;
                var child = AddChild(father, mother, Simulation.Appearance.CharacterNameGenerator.GetFirstName(Random, sex));
                child.Sex = sex;
                child.BirthTick = Tick;
                child.Appearance = Appearance.Random(Random, child.House?.Flag);
                for (int i = 0; i < child.SkillLevels.Length; i++) child.SkillLevels[i] = 1 + Random.Next(8);
            }
            foreach (var house in Houses)
                if (house.HeadCharacter == null || !house.HeadCharacter.IsAlive) house.HeadCharacter = house.Heir;
            // A house that died out leaves its systems to its faction's leading house, or empty; a faction whose
            // leading house died out is led by its house with the most systems; a league likewise by its largest faction.
            foreach (var house in Houses.Where(h => h.HeadCharacter == null))
            {
                var heirHouse = house.Faction?.LeadingHouse is HouseView leading && leading != house && leading.HeadCharacter != null ? leading : null;
                foreach (var system in StarSystems.Where(s => s.RulingHouse == house)) system.RulingHouse = heirHouse;
            }
            foreach (var faction in Factions.Where(f => f.LeadingHouse != null && f.LeadingHouse.HeadCharacter == null))
                faction.LeadingHouse = faction.Houses.Where(h => h.HeadCharacter != null).OrderByDescending(h => h.Systems.Count()).FirstOrDefault() ?? faction.LeadingHouse;
            foreach (var league in Leagues.Where(l => l.MasterFaction != null && l.MasterFaction.IsDead))
                league.MasterFaction = league.Factions.Where(f => !f.IsDead).OrderByDescending(f => f.Systems.Count()).FirstOrDefault() ?? league.MasterFaction;
            // The player plays on as the new head of the house; with no one left the line has ended.
            if (PlayerCharacter != null && !PlayerCharacter.IsAlive && PlayerCharacter.House?.HeadCharacter is CharacterView heir) PlayerCharacter = heir;
        }

        /// <summary>A tutorial game: every lock closed, the entities the tutorial's messages point at, and a war to learn on.</summary>
        internal void SetUpTutorial()
        {
            Tutorial.IsTutorialGame = true;
            Tutorial.LockAll();
            var home = PlayerHomeSystem;
            var near = StarSystems.Where(s => s.RulingHouse != PlayerHouse).OrderBy(s => GalaxyBuilder.Distance(s, home)).ToList();
            // The war's target: the nearest system of another faction that the player's realm can attack (a lane from it).
            var target = near.FirstOrDefault(s => s.IsColonized && s.Faction != PlayerFaction && s.LaneList.Any(n => Relations.Realm.Contains(PlayerCharacter, n)))
                ?? near.FirstOrDefault(s => s.IsColonized && s.Faction != PlayerFaction) ?? near.FirstOrDefault();
            Tutorial.Data[TutorialDataKey.StarSystem] = target;
            Tutorial.Data[TutorialDataKey.CaptureSpySystem] = near.FirstOrDefault(s => s != target && s.IsColonized && s.Faction != PlayerFaction) ?? target;
            // The scenario's war: the player's faction against the faction of the target system.
            if (target?.Faction != null && PlayerFaction != null) SetWar(PlayerFaction, target.Faction, true);
            Tutorial.Data[TutorialDataKey.VassalSystem] = StarSystems.FirstOrDefault(s => s.Faction == PlayerFaction && s.RulingHouse != PlayerHouse) ?? home;
            Tutorial.Data[TutorialDataKey.Character] = (Tutorial.Data[TutorialDataKey.VassalSystem] as StarSystemView)?.CurrentRuler ?? PlayerCharacter;
        }
    }
}
