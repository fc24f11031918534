// Stand-in for the Star Dynasties engine: a character's social rank, from a plain member to an archon.
namespace Telmetra.StarDynasties.Engine.SocialRank
{
    public enum Rank { HouseMember, RankedHouseMember, HighHouseMember, GreatHouseMember, Archon }
}
