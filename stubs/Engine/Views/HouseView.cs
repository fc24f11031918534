// Stand-in for the Star Dynasties engine: a house (a family), an entity of the stand-in's state:
// its members, head, home system, flag and the faction it belongs to.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class HouseView : EntityView, IDomainView
    {
        internal readonly List<CharacterView> MemberList = new List<CharacterView>();
        internal readonly History<FactionView> FactionHistory = new History<FactionView>();
        internal readonly History<CharacterView> HeadHistory = new History<CharacterView>();
        /// <summary>Who holds the council's seat of each area the house has filled.</summary>
        internal readonly Dictionary<HouseRole, CharacterView> Councillors = new Dictionary<HouseRole, CharacterView>();

        internal HouseView(GameState state, int id, string name, HouseFlag flag) : base(state, id, name)
        {
            Flag = flag;
        }

        public HouseFlag Flag { get; internal set; }

        public FactionView Faction
        {
            get => FactionHistory.Current;
            internal set => FactionHistory.Set(State.Tick, value);
        }

        /// <summary>The system the house sits in: its first home while it rules it, else another it rules, else that first home.</summary>
        public StarSystemView HomeSystem
        {
            get => FirstHome == null || FirstHome.RulingHouse == this ? FirstHome : Systems.FirstOrDefault() ?? FirstHome;
            internal set => FirstHome = value;
        }

        internal StarSystemView FirstHome { get; private set; }

        /// <summary>The living members (those who ever belonged, dead too, are in MemberList).</summary>
        public IReadOnlyList<CharacterView> Members => MemberList.Where(c => c.IsAlive).ToList();

        /// <summary>The head the state records; a dead head is followed by the heir at the next turn.</summary>
        internal CharacterView HeadCharacter
        {
            get => HeadHistory.Current;
            set => HeadHistory.Set(State.Tick, value);
        }

        /// <summary>Who heads the house by law: the recorded head while alive, else the heir.</summary>
        public CharacterView LegalHead => HeadCharacter != null && HeadCharacter.IsAlive ? HeadCharacter : Heir;

        public CharacterView CurrentHead => LegalHead;

        /// <summary>Who acts for the head: the head if adult, else the eldest adult member (a regent); null if none.</summary>
        public CharacterView ActingHead
        {
            get
            {
                var head = LegalHead;
                return head != null && head.IsAdult ? head : MemberList.Where(c => c.IsAlive && c.IsAdult).OrderBy(c => c.BirthTick).FirstOrDefault();
            }
        }

        /// <summary>Who heads the house after the head: the eldest living child of the head, else the eldest living member.</summary>
        public CharacterView Heir
        {
            get
            {
                var head = HeadCharacter != null && HeadCharacter.IsAlive ? HeadCharacter : null;
                var candidates = MemberList.Where(c => c.IsAlive && c != head).OrderBy(c => c.BirthTick).ToList();
                return candidates.FirstOrDefault(c => head != null && (c.Father == head || c.Mother == head)) ?? candidates.FirstOrDefault();
            }
        }

        public LeagueView League => Faction?.League;

        internal IEnumerable<StarSystemView> Systems => State.StarSystems.Where(s => s.RulingHouse == this);

        public bool IsRulingHouse => Systems.Any();

        public bool IsLeadingHouse => Faction != null && Faction.LeadingHouse == this;

        public bool IsArchonHouse => League != null && League.ArchonHouse == this;

        public bool IsPlayerHouse => State.PlayerHouse == this;

        public HouseType HouseType => GetHouseTypeAtTime(null);

        public HouseType GetHouseTypeAtTime(WorldTime time)
        {
            var faction = GetFactionAtTime(time);
            if (faction == null) return HouseType.Normal;
            if (faction.GetLeadingHouseAtTime(time) != this) return State.StarSystems.Any(s => s.GetHouseAtTime(time) == this) ? HouseType.Ruler : HouseType.Normal;
            var league = faction.GetLeagueAtTime(time);
            return league != null && league.GetMasterFactionAtTime(time) == faction ? HouseType.Archon : HouseType.Leader;
        }

        /// <summary>The realm the house's head stands for: its league if it is the archon's, its faction if it leads one, else itself.</summary>
        public EntityView GetDomain() => IsArchonHouse ? League : IsLeadingHouse ? Faction : this;

        /// <summary>Adds the houses directly under this one: under an archon the leaders of the league's other factions,
        /// under a leader the other ruling houses of the faction.</summary>
        public void GetSubjects(List<HouseView> subjects)
        {
            if (IsArchonHouse) subjects.AddRange(League.Factions.Where(f => f != Faction).Select(f => f.LeadingHouse).Where(h => h != null));
            if (IsLeadingHouse) subjects.AddRange(Faction.Houses.Where(h => h != this));
        }

        /// <summary>How many members the house can keep without strain: four, and two for each system it rules.</summary>
        public int FairPopulationLimit => 4 + 2 * Systems.Count();

        internal override CharacterView GetCharacterAtTime(WorldTime time) => time == null ? CurrentHead : HeadHistory.At(time.Tick);

        public override HouseView GetHouseAtTime(WorldTime time) => this;

        public override FactionView GetFactionAtTime(WorldTime time) => FactionHistory.At(TickOf(time));

        public override StarSystemView GetStarSystemAtTime(WorldTime time) => HomeSystem;
    }
}
