// Stand-in for the Star Dynasties engine: a character, an entity of the stand-in's state: birth and death,
// sex, house, location, skills, traits and appearance; every answer is computed from these.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Simulation.Roles;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        internal readonly int[] SkillLevels = new int[5];
        internal readonly List<string> TraitList = new List<string>();
        internal readonly History<HouseView> HouseHistory = new History<HouseView>();
        internal readonly History<StarSystemView> LocationHistory = new History<StarSystemView>();

        public BiologicalSex Sex { get; internal set; }

        internal int BirthTick { get; set; }

        /// <summary>The tick of death, or null while alive.</summary>
        internal int? DeathTick { get; set; }

        public HouseView House
        {
            get => HouseHistory.Current;
            internal set => HouseHistory.Set(State.Tick, value);
        }

        /// <summary>The given name, and the house's name (without "House") after it as the surname unless the name has it.</summary>
        public override string GetName(bool showSurname = false)
        {
            var surname = House?.Name.StartsWith("House ") == true ? House.Name.Substring(6) : House?.Name;
            return showSurname && surname != null && !Name.EndsWith(" " + surname) ? Name + " " + surname : Name;
        }

        public StarSystemView Location
        {
            get => LocationHistory.Current;
            internal set => LocationHistory.Set(State.Tick, value);
        }

        public StarSystemView GetLocationAtTime(WorldTime time) => LocationHistory.At(TickOf(time));

        public bool IsAlive => DeathTick == null;

        public bool WasDeadAtTime(WorldTime time) => DeathTick is int tick && tick <= TickOf(time);

        public int AgeInYears => GetAgeInYearsAtTime(null);

        public int GetAgeInYearsAtTime(WorldTime time) => (System.Math.Min(DeathTick ?? int.MaxValue, TickOf(time)) - BirthTick) / 2;

        public bool IsAdult => AgeInYears >= 16;

        public bool IsMarried => SpouseList.Any(s => s.IsAlive);

        public FactionView Faction => House?.Faction;

        public Views.LeagueView League => Faction?.League;

        public bool IsPlayerCharacter => State.PlayerCharacter == this;

        public bool IsHead => House != null && House.CurrentHead == this;

        /// <summary>Heads a house that rules a star system.</summary>
        public bool IsRuler => IsHead && House.IsRulingHouse;

        /// <summary>Leads a faction: heads its leading house.</summary>
        public bool IsLeader => IsHead && House.IsLeadingHouse;

        /// <summary>Sits on the council of the faction: an adult member of its leading house other than the head.</summary>
        public bool IsCouncilMember => IsAlive && IsAdult && !IsHead && House != null && House.IsLeadingHouse;

        internal override CharacterView GetCharacterAtTime(WorldTime time) => this;

        public override HouseView GetHouseAtTime(WorldTime time) => HouseHistory.At(TickOf(time));

        public override FactionView GetFactionAtTime(WorldTime time) => GetHouseAtTime(time)?.GetFactionAtTime(time);

        /// <summary>The system the character rules, else where the character is.</summary>
        public override StarSystemView GetStarSystemAtTime(WorldTime time)
        {
            var house = GetHouseAtTime(time);
            return house != null && house.GetCharacterAtTime(time) == this && house.GetStarSystemAtTime(time) is StarSystemView home && home.GetHouseAtTime(time) == house
                ? home : GetLocationAtTime(time);
        }

        internal int GetSkill(HouseRole role) => SkillLevels[(int)role];
    }
}
