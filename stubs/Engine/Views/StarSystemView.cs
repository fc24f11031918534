// Stand-in for the Star Dynasties engine: a star system of the galaxy, an entity of the stand-in's state
// (position on the map, lanes to its near neighbours, the house that rules it, its colony).
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class StarSystemView : EntityView
    {
        internal readonly List<StarSystemView> LaneList = new List<StarSystemView>();
        internal readonly History<HouseView> RulerHistory = new History<HouseView>();

        internal StarSystemView(GameState state, int id, string name, float x, float y) : base(state, id, name)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        /// <summary>The systems joined to this one by a lane.</summary>
        public IReadOnlyList<StarSystemView> LinkedSystems => LaneList;

        /// <summary>The house that rules the system; null while it is not colonized.</summary>
        public HouseView RulingHouse
        {
            get => RulerHistory.Current;
            internal set => RulerHistory.Set(State.Tick, value);
        }

        /// <summary>The faction whose space the system lies in, set when the galaxy is made.</summary>
        internal FactionView TerritoryFaction { get; set; }

        /// <summary>The colony's level, 0 when there is none; wealth, fleet and loot grow with it.</summary>
        public int InfrastructureLevel { get; internal set; }

        public bool IsColonized => RulingHouse != null;

        public bool IsPopulated => IsColonized && InfrastructureLevel > 0;

        /// <summary>What a raid on the system can take.</summary>
        public int Loot => IsPopulated ? InfrastructureLevel * 5 : 0;

        public CharacterView CurrentRuler => RulingHouse?.CurrentHead;

        public CharacterView LegalRuler => RulingHouse?.LegalHead;

        public FactionView Faction => RulingHouse?.Faction;

        /// <summary>The faction of the system, or of the space it lies in when it is not colonized.</summary>
        public FactionView FactionEvenIfEmpty => Faction ?? TerritoryFaction;

        public CharacterView CurrentLeader => Faction?.CurrentLeader;

        public LeagueView League => Faction?.League;

        public bool IsCapitalSystem => Faction != null && Faction.CapitalSystem == this;

        /// <summary>The share of the system's income its ruler pays upwards: a tenth to the faction's leader
        /// (unless the ruler leads the faction) and a tenth to the league's archon (unless the faction is its master).</summary>
        public float EffectiveTaxRate => !IsColonized ? 0f : (RulingHouse.IsLeadingHouse ? 0f : 0.1f) + (Faction?.IsVassalFaction == true ? 0.1f : 0f);

        public PooledList<StarSystemView> AppendNearbySystems(PooledList<StarSystemView> list = null)
        {
            list ??= PooledList<StarSystemView>.Get();
            list.AddRange(LaneList);
            return list;
        }

        /// <summary>The factions of this system and the systems joined to it.</summary>
        public PooledList<FactionView> AppendNearbyFactions(PooledList<FactionView> list = null)
        {
            list ??= PooledList<FactionView>.Get();
            list.AddRange(LaneList.Prepend(this).Select(s => s.Faction).Where(f => f != null).Distinct().Where(f => !list.Contains(f)));
            return list;
        }

        /// <summary>The leagues of this system and the systems joined to it.</summary>
        public PooledList<LeagueView> AppendNearbyLeagues(PooledList<LeagueView> list = null)
        {
            list ??= PooledList<LeagueView>.Get();
            list.AddRange(LaneList.Prepend(this).Select(s => s.League).Where(l => l != null).Distinct().Where(l => !list.Contains(l)));
            return list;
        }

        internal override CharacterView GetCharacterAtTime(WorldTime time) => time == null ? CurrentRuler : GetHouseAtTime(time)?.GetCharacterAtTime(time);

        public override HouseView GetHouseAtTime(WorldTime time) => RulerHistory.At(TickOf(time));

        public override FactionView GetFactionAtTime(WorldTime time) => GetHouseAtTime(time)?.GetFactionAtTime(time);

        public override StarSystemView GetStarSystemAtTime(WorldTime time) => this;
    }
}
