// Stand-in for the Star Dynasties engine: builds a new galaxy from the seed and the player's choices
// (star systems and lanes, leagues, factions, houses and their families). The same seed gives the same galaxy.
using Telmetra.StarDynasties.Engine.Simulation.Politics;
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Appearance;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal sealed class GalaxyBuilder
    {
        /// <summary>The front-end's galaxy is 2200 across (its camera's bounds); about 160 systems make some 116 colonized,
        /// twice the 58 that victory asks for.</summary>
        public const float MapSize = 2200f;
        private const int SystemCount = 160, LeagueCount = 3, FactionCount = 8, HousesPerFaction = 3;
        private readonly GameState State;
        private readonly GameConfig Config;
        private readonly Random Random;
        private readonly Action<int> Progress;

        public GalaxyBuilder(GameState state, GameConfig config, Action<int> progress)
        {
            State = state;
            Config = config;
            Random = new Random(config.Seed);
            Progress = progress ?? (_ => { });
        }

        public void Build()
        {
            State.Seed = Config.Seed;
            State.Difficulty = Config.Difficulty;
            // A galaxy of some age starts that many years back and lives them before the player's first turn.
            State.Tick = -2 * Math.Max(0, Config.AgeOfGalaxyInYears);
            BuildMap();
            Progress(30);
            BuildPolities();
            Progress(70);
            foreach (var house in State.Houses) BuildFamily(house);
            State.ReseedRandom();
            while (State.Tick < 0) State.AdvanceTick();
            Progress(90);
        }

        private string NewName(int syllables) => CharacterNameGenerator.GetName(Random, syllables);

        private void BuildMap()
        {
            for (int attempt = 0; ; attempt++)
            {
                State.StarSystems.Clear();
                var points = new List<(float X, float Y)>();
                while (points.Count < SystemCount)
                {
                    float x = 150f + (float)Random.NextDouble() * (MapSize - 300f), y = 150f + (float)Random.NextDouble() * (MapSize - 300f);
                    if (points.All(p => Distance(p.X, p.Y, x, y) > 110f)) points.Add((x, y));
                }
                foreach (var p in points)
                {
                    // A name drawn again is told apart by a numeral ("Quintor II").
                    var name = NewName(2);
                    int same = State.StarSystems.Count(s => s.Name == name || s.Name.StartsWith(name + " "));
                    State.AddStarSystem(same == 0 ? name : name + " " + new[] { "II", "III", "IV", "V" }[Math.Min(same, 4) - 1], p.X, p.Y);
                }
                if (Config.ValidateMap == null || attempt >= 20 || Config.ValidateMap(State.StarSystems)) break;
            }
            // Lanes to the three nearest neighbours, then joined into one connected map.
            foreach (var system in State.StarSystems)
                foreach (var near in State.StarSystems.Where(s => s != system).OrderBy(s => Distance(system, s)).Take(3))
                    State.Connect(system, near);
            while (true)
            {
                var reached = Reachable(State.StarSystems[0]);
                if (reached.Count == State.StarSystems.Count) break;
                var pair = (from a in reached from b in State.StarSystems.Except(reached) orderby Distance(a, b) select (a, b)).First();
                State.Connect(pair.a, pair.b);
            }
        }

        private static HashSet<StarSystemView> Reachable(StarSystemView start)
        {
            var seen = new HashSet<StarSystemView> { start };
            var queue = new Queue<StarSystemView>(seen);
            while (queue.Count > 0)
                foreach (var next in queue.Dequeue().LinkedSystems)
                    if (seen.Add(next)) queue.Enqueue(next);
            return seen;
        }

        internal static float Distance(float x1, float y1, float x2, float y2) => (float)Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));

        internal static float Distance(StarSystemView a, StarSystemView b) => Distance(a.X, a.Y, b.X, b.Y);

        private void BuildPolities()
        {
            // Faction capitals spread by farthest-point sampling; each system goes to the nearest capital.
            var capitals = new List<StarSystemView> { State.StarSystems[Random.Next(State.StarSystems.Count)] };
            while (capitals.Count < FactionCount)
                capitals.Add(State.StarSystems.Except(capitals).OrderByDescending(s => capitals.Min(c => Distance(c, s))).First());
            var leagues = Enumerable.Range(0, LeagueCount).Select(_ => State.AddLeague("League of " + NewName(2))).ToList();
            for (int f = 0; f < FactionCount; f++)
            {
                bool isPlayer = f == 0;
                var faction = State.AddFaction(isPlayer && !string.IsNullOrEmpty(Config.FactionName) ? Config.FactionName : "the " + NewName(2) + " " + FactionNameSet.FactionNameEndingList[f % FactionNameSet.FactionNameEndingList.Count]);
                var territory = State.StarSystems.Where(s => capitals.OrderBy(c => Distance(c, s)).First() == capitals[f])
                    .OrderBy(s => Distance(s, capitals[f])).ToList();
                int colonized = Math.Max(1, territory.Count * 3 / 4);
                foreach (var system in territory) system.TerritoryFaction = faction;
                for (int h = 0; h < HousesPerFaction; h++)
                {
                    bool isPlayerHouse = isPlayer && h == 0;
                    var flag = isPlayerHouse && Config.Flag != null ? Config.Flag : new HouseFlag(HouseFlag.Palette[Random.Next(HouseFlag.Palette.Length)], Random.Next(HouseFlag.EmblemIDList.Count));
                    var house = State.AddHouse(isPlayerHouse && !string.IsNullOrEmpty(Config.HouseName) ? Config.HouseName : NewName(2), flag);
                    house.Faction = faction;
                    if (h == 0) faction.LeadingHouse = house;
                    var owned = territory.Take(colonized).Where((s, i) => i % HousesPerFaction == h).ToList();
                    // A house with no system of the colonized part rules none and lives at the capital.
                    foreach (var system in owned)
                    {
                        system.RulingHouse = house;
                        system.InfrastructureLevel = 1 + Random.Next(4);
                    }
                    house.HomeSystem = owned.FirstOrDefault() ?? territory[0];
                }
                // Factions join the league whose first capital is nearest; each league's first faction is its master. The
                // player's league is its faction alone, whose realm so starts well short of victory.
                var league = leagues[f < LeagueCount ? f : Enumerable.Range(1, LeagueCount - 1).OrderBy(l => Distance(capitals[l], capitals[f])).First()];
                faction.League = league;
                league.MasterFaction ??= faction;
            }
        }

        private CharacterView NewCharacter(HouseView house, BiologicalSex sex, int ageInYears, string name = null, CharacterView father = null, CharacterView mother = null)
        {
            name ??= CharacterNameGenerator.GetFirstName(Random, sex);
            var character = father != null || mother != null ? State.AddChild(father, mother, name) : State.AddCharacter(name);
            character.Sex = sex;
            character.BirthTick = State.Tick - ageInYears * 2 - Random.Next(2);
            if (character.House == null)
            {
                character.House = house;
                house.MemberList.Add(character);
            }
            character.Location = house.HomeSystem;
            for (int i = 0; i < character.SkillLevels.Length; i++) character.SkillLevels[i] = 1 + Random.Next(8);
            character.TraitList.Add(GameConfig.StartingTraits[Random.Next(GameConfig.StartingTraits.Length)].Title);
            character.Appearance = Appearance.Random(Random, house.Flag);
            return character;
        }

        private BiologicalSex RandomSex() => Random.Next(2) == 0 ? BiologicalSex.Male : BiologicalSex.Female;

        private void BuildFamily(HouseView house)
        {
            bool isPlayer = house == State.Houses[0];
            var sex = isPlayer && Config.PlayerPortrait != null ? Config.PlayerPortrait.Sex : RandomSex();
            int headAge = 35 + Random.Next(20);
            // The head's parents (the father died some years ago), the head and maybe a sibling.
            var father = NewCharacter(house, BiologicalSex.Male, headAge + 25 + Random.Next(6));
            var mother = NewCharacter(house, BiologicalSex.Female, headAge + 22 + Random.Next(6));
            father.DeathTick = State.Tick - 2 - Random.Next(10);
            State.Marry(father, mother);
            var head = NewCharacter(house, sex, headAge, isPlayer && !string.IsNullOrEmpty(Config.CharacterName) ? Config.CharacterName : null, father, mother);
            house.HeadCharacter = head;
            if (Random.Next(2) == 0) NewCharacter(house, RandomSex(), headAge - 2 - Random.Next(5), null, father, mother);
            if (isPlayer)
            {
                State.PlayerCharacter = head;
                if (Config.PlayerPortrait is Engine.Appearance.DynamicPortrait portrait) head.Appearance = Appearance.From(portrait);
                head.SkillLevels[(int)Config.PlayerSkillStrength] += 4;
                // The difficulty moves every skill of the player's character: easy +2, normal none, medium -1, hard -2.
                int shift = Config.Difficulty switch { Difficulty.Easy => 2, Difficulty.Medium => -1, Difficulty.Hard => -2, _ => 0 };
                for (int i = 0; i < head.SkillLevels.Length; i++) head.SkillLevels[i] = Math.Max(1, head.SkillLevels[i] + shift);
                head.TraitList.Clear();
                head.TraitList.AddRange(Config.ChosenStartingTraitList.Select(t => t.Title));
            }
            // The head's spouse and children.
            var spouse = NewCharacter(house, sex == BiologicalSex.Male ? BiologicalSex.Female : BiologicalSex.Male, headAge - 3 + Random.Next(7));
            State.Marry(head, spouse);
            int children = 1 + Random.Next(3);
            for (int i = 0; i < children; i++)
            {
                int age = Math.Max(0, Math.Min(headAge, spouse.AgeInYears) - 20 - Random.Next(15));
                if (sex == BiologicalSex.Male) NewCharacter(house, RandomSex(), age, null, head, spouse);
                else NewCharacter(house, RandomSex(), age, null, spouse, head);
            }
        }
    }
}
