// Stand-in for the Star Dynasties engine: what a portrait shows (sex, age, rank, the appearance assets and colours).
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.Utility;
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

        bool WasDeadAtTime(WorldTime time);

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

        RGBColor HairColor { get; }

        RGBColor IrisColor { get; }

        RGBColor CostumeBaseColor { get; }

        RGBColor GetCostumeBaseColorAtTime(WorldTime time);

        /// <summary>The house's colour the costume shows.</summary>
        RGBColor CostumeHighlightColor { get; }

        RGBColor GetCostumeHighlightColor(WorldTime time);

        float SkinColor_HueShift { get; }
        float SkinColor_DarkContrast { get; }
        float SkinColor_ValueShift { get; }
    }
}
