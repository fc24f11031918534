// Stand-in for the Star Dynasties engine: the rank of a character in its house and of a house in the realm.
namespace Telmetra.StarDynasties.Engine.SocialRank
{
    public enum RankInHouse { Member, Important, HeadOfHouse }

    public enum HouseType { Normal, Dynasty, Ruler, Leader, King, Archon, Faction, League, OutsideFaction, OutsideLeague }
}
