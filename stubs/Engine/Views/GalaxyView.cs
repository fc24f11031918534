// Stand-in for the Star Dynasties engine: the view of the whole galaxy: the player's own entities,
// the turn, world time and the star systems, all read from the stand-in's state.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class GalaxyView : EntityView
    {
        internal GalaxyView(GameState state) : base(state, 0, "Galaxy") { }

        /// <summary>The turn number, from 1.</summary>
        public int Turn => State.Tick + 1;

        public WorldTime CurrentTime => State.CurrentTime;

        /// <summary>The date of the current time (the first day of its month).</summary>
        public System.DateTime DateTime => new System.DateTime(CurrentTime.Year, CurrentTime.Month + 1, 1);

        public CharacterView PlayerCharacter => State.PlayerCharacter;

        public HouseView PlayerHouse => State.PlayerHouse;

        public FactionView PlayerFaction => State.PlayerFaction;

        public LeagueView PlayerLeague => State.PlayerLeague;

        public StarSystemView PlayerHomeSystem => State.PlayerHomeSystem;

        public IReadOnlyList<StarSystemView> StarSystems => State.StarSystems;

        public IReadOnlyList<FactionView> Factions => State.Factions;

        /// <summary>The characters, living and dead, the player's character knows of (every other one: the stand-in has no fog).</summary>
        public IEnumerable<CharacterView> VisibleCharacters => State.Characters.Where(c => c != State.PlayerCharacter);

        public int OverallImportanceModifier
        {
            get => State.OverallImportanceModifier;
            set => State.OverallImportanceModifier = value;
        }

        public int HouseMembersImportanceModifier
        {
            get => State.HouseMembersImportanceModifier;
            set => State.HouseMembersImportanceModifier = value;
        }

        public int KinImportanceModifier
        {
            get => State.KinImportanceModifier;
            set => State.KinImportanceModifier = value;
        }

        /// <summary>The galaxy as an entity belongs to no one.</summary>
        internal override CharacterView GetCharacterAtTime(WorldTime time) => null;

        public override HouseView GetHouseAtTime(WorldTime time) => null;

        public override FactionView GetFactionAtTime(WorldTime time) => null;

        public override StarSystemView GetStarSystemAtTime(WorldTime time) => null;
    }
}
