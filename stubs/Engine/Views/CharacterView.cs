// Stand-in for the Star Dynasties engine: a character, an entity of the stand-in's state: birth and death,
// sex, house, location, skills, traits and appearance; every answer is computed from these.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Roles;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        internal readonly int[] SkillLevels = new int[5];
        internal readonly List<string> TraitList = new List<string>();

        public BiologicalSex Sex { get; internal set; }

        internal int BirthTick { get; set; }

        /// <summary>The tick of death, or null while alive.</summary>
        internal int? DeathTick { get; set; }

        public WorldTime BirthDate => new WorldTime(BirthTick);

        public WorldTime DeathDate => DeathTick is int tick ? new WorldTime(tick) : null;

        public HouseView House { get; internal set; }

        public StarSystemView Location { get; internal set; }

        public bool IsAlive => DeathTick == null;

        public bool WasDeadAtTime(WorldTime time) => DeathTick is int tick && tick <= time.Tick;

        public int AgeInYears => GetAgeInYearsAtTime(State.CurrentTime);

        public int GetAgeInYearsAtTime(WorldTime time) => ((DeathTick is int d && d < time.Tick ? d : time.Tick) - BirthTick) / 2;

        public AgeClass AgeClass => GetAgeClass(AgeInYears);

        internal static AgeClass GetAgeClass(int years) =>
            years < 4 ? AgeClass.Infant : years < 16 ? AgeClass.Child : years < 35 ? AgeClass.Young : years < 60 ? AgeClass.Middle : AgeClass.Old;

        public bool IsAdult => AgeInYears >= 16;

        public bool IsMarried => SpouseList.Any(s => s.IsAlive);

        public FactionView Faction => House?.Faction;

        public Views.LeagueView League => Faction?.League;

        public bool IsPlayerCharacter => State.PlayerCharacter == this;

        public bool IsHead => House != null && House.CurrentHead == this;

        public int GetSkill(HouseRole role) => SkillLevels[(int)role];

        public IReadOnlyList<string> Traits => TraitList;
    }
}
