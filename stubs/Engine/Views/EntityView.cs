// Stand-in for the Star Dynasties engine: the base of every view of an entity (an ID and a name),
// each one an entity of the stand-in's state; the links every entity answers for (its character, house,
// faction, league and star system, now or at a past time).
using Telmetra.StarDynasties.Engine.StandIn;

using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    public abstract partial class EntityView : ViewBase, ITextAppendable
    {
        internal readonly GameState State;

        public int ID { get; }

        public string Name { get; internal set; }

        protected EntityView(GameState state, int id, string name)
        {
            State = state;
            ID = id;
            Name = name;
        }

        /// <summary>The tick of a time asked about; null is now.</summary>
        internal int TickOf(WorldTime time) => time?.Tick ?? State.Tick;

        /// <summary>The stand-in's galaxy has no fog: every entity is known to the player.</summary>
        public bool IsVisible => true;

        public virtual string GetName(bool showSurname = false) => Name;

        public CharacterView GetCharacter() => GetCharacterAtTime(null);

        public HouseView GetHouse() => GetHouseAtTime(null);

        public FactionView GetFaction() => GetFactionAtTime(null);

        public LeagueView GetLeague() => GetLeagueAtTime(null);

        public StarSystemView GetStarSystem() => GetStarSystemAtTime(null);

        /// <summary>The character who stands for the entity: itself, or its head, leader, archon or ruler.</summary>
        internal abstract CharacterView GetCharacterAtTime(WorldTime time);

        public abstract HouseView GetHouseAtTime(WorldTime time);

        public abstract FactionView GetFactionAtTime(WorldTime time);

        public virtual LeagueView GetLeagueAtTime(WorldTime time) => GetFactionAtTime(time)?.GetLeagueAtTime(time);

        public abstract StarSystemView GetStarSystemAtTime(WorldTime time);

        public override string ToString() => Name;
    }
}
