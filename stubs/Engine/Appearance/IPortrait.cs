// Stand-in for the Star Dynasties engine: what a portrait shows (sex, age, rank and the appearance assets).
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Appearance
{
    public interface IPortrait
    {
        int ID { get; }

        bool IsVisible { get; }

        BiologicalSex Sex { get; }

        int AgeInYears { get; }

        int GetAgeInYearsAtTime(WorldTime time);

        RankInHouse GetRankInHouseAtTime(WorldTime time);

        HouseType GetRankOfHouseAtTime(WorldTime time);

        int FaceID { get; }

        int HairID { get; }

        int EyesID { get; }

        int EyebrowsID { get; }

        int NoseID { get; }

        int MouthID { get; }

        int CostumeID { get; }

        int AccessoryID { get; }
    }
}
