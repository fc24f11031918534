// Stand-in for the Star Dynasties engine: a character as a portrait (appearance, age and rank at a time).
using System.Linq;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView : IPortrait
    {
        internal StandIn.Appearance Appearance { get; set; } = new StandIn.Appearance();

        int IPortrait.ID => ID * 2 + Appearance.Variant;

        public RankInHouse GetRankInHouseAtTime(WorldTime time) =>
            House == null ? RankInHouse.Member : House.CurrentHead == this ? RankInHouse.HeadOfHouse : House.Heir == this ? RankInHouse.Important : RankInHouse.Member;

        public HouseType GetRankOfHouseAtTime(WorldTime time) =>
            House == null ? HouseType.Normal : House.IsArchonHouse ? HouseType.Archon : House.IsLeadingHouse ? HouseType.Leader : House.IsRulingHouse ? HouseType.Ruler : HouseType.Normal;

        public int FaceID => Appearance.FaceID;
        public int HairID => Appearance.HairID;
        public int EyesID => Appearance.EyesID;
        public int EyebrowsID => Appearance.EyebrowsID;
        public int NoseID => Appearance.NoseID;
        public int MouthID => Appearance.MouthID;
        public int CostumeID => Appearance.CostumeID;
        public int AccessoryID => Appearance.AccessoryID;

        public RGBColor HairColor => Appearance.HairColor;

        public RGBColor IrisColor => Appearance.IrisColor;

        public RGBColor CostumeBaseColor => Appearance.CostumeBaseColor;

        public RGBColor GetCostumeBaseColorAtTime(WorldTime time) => Appearance.CostumeBaseColor;

        /// <summary>The colour of the character's house.</summary>
        public RGBColor CostumeHighlightColor => GetCostumeHighlightColor(null);

        public RGBColor GetCostumeHighlightColor(WorldTime time) => GetHouseAtTime(time)?.Flag?.PrimaryColor ?? Appearance.CostumeBaseColor;

        public float SkinColor_HueShift => StandIn.Appearance.HueShift(Appearance.SkinHue);
        public float SkinColor_DarkContrast => StandIn.Appearance.DarkContrast(Appearance.SkinDark);
        public float SkinColor_ValueShift => StandIn.Appearance.ValueShift(Appearance.SkinValue);
    }
}
