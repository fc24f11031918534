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
        internal readonly History<HouseView> LeadingHouseHistory = new History<HouseView>();
        internal readonly History<LeagueView> LeagueHistory = new History<LeagueView>();

        internal FactionView(GameState state, int id, string name) : base(state, id, name) { }

        public HouseView LeadingHouse
        {
            get => LeadingHouseHistory.Current;
            internal set => LeadingHouseHistory.Set(State.Tick, value);
        }

        public LeagueView League
        {
            get => LeagueHistory.Current;
            internal set => LeagueHistory.Set(State.Tick, value);
        }

        public HouseView GetLeadingHouseAtTime(WorldTime time) => LeadingHouseHistory.At(TickOf(time));

        internal IEnumerable<HouseView> Houses => State.Houses.Where(h => h.Faction == this);

        public CharacterView CurrentLeader => LeadingHouse?.CurrentHead;

        public CharacterView LegalLeader => LeadingHouse?.LegalHead;

        public CharacterView ActingLeader => LeadingHouse?.ActingHead;

        public CharacterView Heir => LeadingHouse?.Heir;

        public HouseView LastLeadingHouse => LeadingHouseHistory.Values.LastOrDefault(h => h != null);

        public CharacterView LastLeader => LastLeadingHouse?.HeadHistory.Values.LastOrDefault(c => c != null);

        public HouseFlag Flag => LeadingHouse?.Flag ?? LastLeadingHouse?.Flag;

        public HouseFlag GetFlagAtTime(WorldTime time) => GetLeadingHouseAtTime(time)?.Flag ?? Flag;

        public StarSystemView CapitalSystem => LeadingHouse?.HomeSystem;

        public IEnumerable<StarSystemView> Systems => State.StarSystems.Where(s => s.Faction == this);

        public bool IsDead => !Systems.Any();

        public bool IsMasterFaction => League != null && League.MasterFaction == this;

        public bool IsVassalFaction => League != null && League.MasterFaction != this;

        public bool IsPlayerFaction => State.PlayerFaction == this;

        /// <summary>The ruling houses under the leading house.</summary>
        public int NumVassals => Houses.Count(h => h != LeadingHouse && h.IsRulingHouse);

        /// <summary>Two, and one for each three points of the leader's administration skill.</summary>
        public int MaxVassals => 2 + (CurrentLeader?.GetSkill(Simulation.Roles.HouseRole.Administration) ?? 0) / 3;

        public Text.LazyText VassalLimitDesc => Text.LazyText.Get(this, " can hold ", MaxVassals, " vassals: two, and one for each three points of ",
            (object)CurrentLeader ?? "its leader", "'s administration skill. It holds ", NumVassals, ".");

        public bool AtWarWith(FactionView other) => other != null && State.IsAtWar(this, other);

        internal override CharacterView GetCharacterAtTime(WorldTime time) => time == null ? CurrentLeader : GetLeadingHouseAtTime(time)?.GetCharacterAtTime(time);

        public override HouseView GetHouseAtTime(WorldTime time) => GetLeadingHouseAtTime(time);

        public override FactionView GetFactionAtTime(WorldTime time) => this;

        public override LeagueView GetLeagueAtTime(WorldTime time) => LeagueHistory.At(TickOf(time));

        public override StarSystemView GetStarSystemAtTime(WorldTime time) => GetLeadingHouseAtTime(time)?.HomeSystem;
    }
}
