// Stand-in for the Star Dynasties engine: the rank of a character in its house, and its social rank.
namespace Telmetra.StarDynasties.Engine.SocialRank
{
    public enum RankInHouse { Member, Important, HeadOfHouse }

    public enum Rank { HouseMember, RankedHouseMember, HighHouseMember, GreatHouseMember, Archon }
}
