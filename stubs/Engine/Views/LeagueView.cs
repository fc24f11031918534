// Stand-in for the Star Dynasties engine: a league of factions under a master faction whose leading
// house is the archon's house, an entity of the stand-in's state.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    public partial class LeagueView : EntityView
    {
        internal LeagueView(GameState state, int id, string name) : base(state, id, name) { }

        public FactionView MasterFaction { get; internal set; }

        public IEnumerable<FactionView> Factions => State.Factions.Where(f => f.League == this);

        public HouseView ArchonHouse => MasterFaction?.LeadingHouse;

        public CharacterView CurrentArchon => ArchonHouse?.CurrentHead;

        public HouseFlag Flag => MasterFaction?.Flag;

        public StarSystemView CapitalSystem => MasterFaction?.CapitalSystem;

        public int NumSystems => State.StarSystems.Count(s => s.League == this);
    }
}
