// Stand-in for the Star Dynasties engine: a portrait that is not a character's: the one the new-game menu
// edits, and the one a save's summary shows.
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Look = Telmetra.StarDynasties.Engine.StandIn.Appearance;

namespace Telmetra.StarDynasties.Engine.Appearance
{
    public partial class DynamicPortrait : IPortrait
    {
        public int ID { get; set; }

        public bool IsVisible { get; set; }

        public BiologicalSex Sex { get; set; }

        public int AgeInYears { get; set; }

        public HouseType RankOfHouse { get; set; }

        public int GetAgeInYearsAtTime(WorldTime time) => AgeInYears;

        public bool WasDeadAtTime(WorldTime time) => false;

        public RankInHouse GetRankInHouseAtTime(WorldTime time) => RankInHouse.HeadOfHouse;

        public HouseType GetRankOfHouseAtTime(WorldTime time) => RankOfHouse;

        public int FaceID { get; set; }
        public int HairID { get; set; }
        public int EyesID { get; set; }
        public int EyebrowsID { get; set; }
        public int NoseID { get; set; }
        public int MouthID { get; set; }
        public int CostumeID { get; set; }
        public int AccessoryID { get; set; }

        public int MaxFaceID => Look.MaxFaceID;
        public int MaxHairID => Look.MaxHairID;
        public int MaxEyesID => Look.MaxEyesID;
        public int MaxEyebrowsID => Look.MaxEyebrowsID;
        public int MaxNoseID => Look.MaxNoseID;
        public int MaxMouthID => Look.MaxMouthID;
        public int MaxCostumeID => Look.MaxCostumeID;
        public int MaxAccessoryID => Look.MaxAccessoryID;

        public RGBColor HairColor { get; set; } = HairColorSet.ColorList[0];

        public RGBColor IrisColor { get; set; } = EyeColorSet.ColorList[0];

        public RGBColor CostumeBaseColor { get; set; } = new RGBColor(135, 135, 135);

        public RGBColor CostumeHighlightColor { get; set; } = new RGBColor(135, 135, 135);

        public RGBColor GetCostumeBaseColorAtTime(WorldTime time) => CostumeBaseColor;

        public RGBColor GetCostumeHighlightColor(WorldTime time) => CostumeHighlightColor;

        /// <summary>The skin as chosen, each from 0 to 1.</summary>
        public float NormalizedSkinColor_HueShift { get; set; } = 0.5f;
        public float NormalizedSkinColor_DarkContrast { get; set; } = 0.5f;
        public float NormalizedSkinColor_ValueShift { get; set; } = 0.5f;

        public float SkinColor_HueShift => Look.HueShift(NormalizedSkinColor_HueShift);
        public float SkinColor_DarkContrast => Look.DarkContrast(NormalizedSkinColor_DarkContrast);
        public float SkinColor_ValueShift => Look.ValueShift(NormalizedSkinColor_ValueShift);

        /// <summary>A costume colour that goes with the highlight colour.</summary>
        public RGBColor PickCostumeColorIntelligently(Probability probability) => Look.CostumeColorFor(CostumeHighlightColor, probability);
    }
}
