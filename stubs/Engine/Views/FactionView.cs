// Stand-in for the Star Dynasties engine: a faction, an entity of the stand-in's state: houses under a
// leading house whose head rules, the league it belongs to.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class FactionView : EntityView
    {
        internal FactionView(GameState state, int id, string name) : base(state, id, name) { }

        public HouseView LeadingHouse { get; internal set; }

        public LeagueView League { get; internal set; }

        public IEnumerable<HouseView> Houses => State.Houses.Where(h => h.Faction == this);

        public CharacterView CurrentLeader => LeadingHouse?.CurrentHead;

        public HouseFlag Flag => LeadingHouse?.Flag;

        public StarSystemView CapitalSystem => LeadingHouse?.HomeSystem;

        public IEnumerable<StarSystemView> Systems => State.StarSystems.Where(s => s.Faction == this);

        public bool IsDead => !Systems.Any();

        public bool IsMasterFaction => League != null && League.MasterFaction == this;

        public bool IsVassalFaction => League != null && League.MasterFaction != this;

        public bool IsPlayerFaction => State.PlayerFaction == this;
    }
}
