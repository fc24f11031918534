// Stand-in for the Star Dynasties engine: a star system of the galaxy, an entity of the stand-in's state
// (position on the map, lanes to its near neighbours, the house that rules it).
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class StarSystemView : EntityView
    {
        internal readonly List<StarSystemView> LaneList = new List<StarSystemView>();

        internal StarSystemView(GameState state, int id, string name, float x, float y) : base(state, id, name)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        public IReadOnlyList<StarSystemView> Lanes => LaneList;

        /// <summary>The house that rules the system; null while it is not colonized.</summary>
        public HouseView RulingHouse { get; internal set; }

        public bool IsColonized => RulingHouse != null;

        public CharacterView CurrentRuler => RulingHouse?.CurrentHead;

        public FactionView Faction => RulingHouse?.Faction;

        public LeagueView League => Faction?.League;

        public bool IsCapitalSystem => Faction != null && Faction.CapitalSystem == this;
    }
}
