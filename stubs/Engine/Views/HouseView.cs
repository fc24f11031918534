// Stand-in for the Star Dynasties engine: a house (a family), an entity of the stand-in's state:
// its members, head, home system, flag and the faction it belongs to.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class HouseView : EntityView
    {
        internal readonly List<CharacterView> MemberList = new List<CharacterView>();

        internal HouseView(GameState state, int id, string name, HouseFlag flag) : base(state, id, name)
        {
            Flag = flag;
        }

        public HouseFlag Flag { get; internal set; }

        public FactionView Faction { get; internal set; }

        public StarSystemView HomeSystem { get; internal set; }

        public IReadOnlyList<CharacterView> Members => MemberList;

        /// <summary>The living member who heads the house: the head chosen by the state, else the eldest adult.</summary>
        public CharacterView CurrentHead => HeadCharacter != null && HeadCharacter.IsAlive ? HeadCharacter : Heir;

        internal CharacterView HeadCharacter { get; set; }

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

        public bool IsRulingHouse => State.StarSystems.Any(s => s.RulingHouse == this);

        public bool IsLeadingHouse => Faction != null && Faction.LeadingHouse == this;

        public bool IsArchonHouse => League != null && League.ArchonHouse == this;

        public bool IsPlayerHouse => State.PlayerHouse == this;

        public IEnumerable<StarSystemView> Systems => State.StarSystems.Where(s => s.RulingHouse == this);
    }
}
