// Stand-in for the Star Dynasties engine: a league of factions under a master faction whose leading
// house is the archon's house, an entity of the stand-in's state.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    public partial class LeagueView : EntityView
    {
        internal readonly History<FactionView> MasterFactionHistory = new History<FactionView>();

        internal LeagueView(GameState state, int id, string name) : base(state, id, name) { }

        public FactionView MasterFaction
        {
            get => MasterFactionHistory.Current;
            internal set => MasterFactionHistory.Set(State.Tick, value);
        }

        public FactionView GetMasterFactionAtTime(WorldTime time) => MasterFactionHistory.At(TickOf(time));

        internal IEnumerable<FactionView> Factions => State.Factions.Where(f => f.League == this);

        public HouseView ArchonHouse => MasterFaction?.LeadingHouse;

        public CharacterView CurrentArchon => ArchonHouse?.CurrentHead;

        public CharacterView LegalArchon => ArchonHouse?.LegalHead;

        public CharacterView ActingArchon => ArchonHouse?.ActingHead;

        public CharacterView Heir => ArchonHouse?.Heir;

        public HouseFlag Flag => MasterFaction?.Flag;

        public HouseFlag GetFlagAtTime(WorldTime time) => GetMasterFactionAtTime(time)?.GetFlagAtTime(time) ?? Flag;

        public StarSystemView CapitalSystem => MasterFaction?.CapitalSystem;

        public int NumSystems => State.StarSystems.Count(s => s.League == this);

        internal override CharacterView GetCharacterAtTime(WorldTime time) => time == null ? CurrentArchon : GetMasterFactionAtTime(time)?.GetCharacterAtTime(time);

        public override HouseView GetHouseAtTime(WorldTime time) => GetMasterFactionAtTime(time)?.GetLeadingHouseAtTime(time);

        public override FactionView GetFactionAtTime(WorldTime time) => GetMasterFactionAtTime(time);

        public override LeagueView GetLeagueAtTime(WorldTime time) => this;

        public override StarSystemView GetStarSystemAtTime(WorldTime time) => GetFactionAtTime(time)?.GetStarSystemAtTime(time);
    }
}
