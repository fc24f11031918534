// Stand-in for the Star Dynasties engine: the one small game state that every view reads from.
// The views of the stand-in are the state's own entities (one object per entity), so the
// front-end can compare them by reference and key dictionaries with them, as it does.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        private int nextId = 1;

        public readonly List<CharacterView> Characters = new List<CharacterView>();
        public readonly List<StarSystemView> StarSystems = new List<StarSystemView>();
        public readonly List<HouseView> Houses = new List<HouseView>();
        public readonly List<FactionView> Factions = new List<FactionView>();
        public readonly List<LeagueView> Leagues = new List<LeagueView>();

        /// <summary>The seed the galaxy was built from.</summary>
        public int Seed { get; internal set; }

        /// <summary>The state's own random source, seeded from the seed; advanced by the rules of each turn.</summary>
        internal Random Random { get; set; } = new Random(0);

        /// <summary>World time in ticks (turns) since the start of the game.</summary>
        public int Tick { get; internal set; }

        public WorldTime CurrentTime => new WorldTime(Tick);

        public Difficulty Difficulty { get; internal set; }

        public CharacterView PlayerCharacter { get; internal set; }

        public HouseView PlayerHouse => PlayerCharacter?.House;

        public FactionView PlayerFaction => PlayerHouse?.Faction;

        public LeagueView PlayerLeague => PlayerFaction?.League;

        public StarSystemView PlayerHomeSystem => PlayerHouse?.HomeSystem;

        /// <summary>Pairs of faction IDs at war, the smaller ID first.</summary>
        internal readonly HashSet<(int, int)> Wars = new HashSet<(int, int)>();

        internal static (int, int) WarKey(FactionView a, FactionView b) => a.ID < b.ID ? (a.ID, b.ID) : (b.ID, a.ID);

        internal bool IsAtWar(FactionView a, FactionView b) => Wars.Contains(WarKey(a, b));

        internal void SetWar(FactionView a, FactionView b, bool atWar)
        {
            if (atWar) Wars.Add(WarKey(a, b)); else Wars.Remove(WarKey(a, b));
        }

        /// <summary>The player's settings of which updates pop up: -1 fewer, 0 as usual, 1 more.</summary>
        internal int OverallImportanceModifier, HouseMembersImportanceModifier, KinImportanceModifier;

        public int NewId() => nextId++;

        internal int PeekId() => nextId;

        internal void SetNextId(int id) => nextId = id;

        /// <summary>Puts an entity read from a save back in its list.</summary>
        internal T Restore<T>(T entity) where T : EntityView
        {
            switch (entity)
            {
                case CharacterView c: Characters.Add(c); break;
                case StarSystemView s: StarSystems.Add(s); break;
                case HouseView h: Houses.Add(h); break;
                case FactionView f: Factions.Add(f); break;
                case LeagueView l: Leagues.Add(l); break;
            }
            return entity;
        }

        public CharacterView AddCharacter(string name)
        {
            var character = new CharacterView(this, NewId(), name);
            Characters.Add(character);
            return character;
        }

        public void Marry(CharacterView a, CharacterView b)
        {
            if (!a.SpouseList.Contains(b)) a.SpouseList.Add(b);
            if (!b.SpouseList.Contains(a)) b.SpouseList.Add(a);
        }

        /// <summary>The two are to marry when both are of age.</summary>
        internal void Betroth(CharacterView a, CharacterView b)
        {
            a.Betrothed = b;
            b.Betrothed = a;
        }

        public CharacterView AddChild(CharacterView father, CharacterView mother, string name)
        {
            var child = AddCharacter(name);
            child.Father = father;
            child.Mother = mother;
            father?.ChildList.Add(child);
            mother?.ChildList.Add(child);
            var parent = father ?? mother;
            if (parent != null)
            {
                child.BirthTick = Math.Max(father?.BirthTick ?? int.MinValue, mother?.BirthTick ?? int.MinValue) + 40;
                child.House = parent.House;
                child.Location = parent.Location;
                parent.House?.MemberList.Add(child);
            }
            return child;
        }

        internal StarSystemView AddStarSystem(string name, float x, float y)
        {
            var system = new StarSystemView(this, NewId(), name, x, y);
            StarSystems.Add(system);
            return system;
        }

        internal HouseView AddHouse(string name, HouseFlag flag)
        {
            var house = new HouseView(this, NewId(), name, flag);
            Houses.Add(house);
            return house;
        }

        internal FactionView AddFaction(string name)
        {
            var faction = new FactionView(this, NewId(), name);
            Factions.Add(faction);
            return faction;
        }

        internal LeagueView AddLeague(string name)
        {
            var league = new LeagueView(this, NewId(), name);
            Leagues.Add(league);
            return league;
        }

        internal void Connect(StarSystemView a, StarSystemView b)
        {
            if (a == b || a.LaneList.Contains(b)) return;
            a.LaneList.Add(b);
            b.LaneList.Add(a);
        }

    }
}
