// Stand-in for the Star Dynasties engine: the appearance of a character (the portrait's asset choices and colours).
using System;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal sealed class Appearance
    {
        public const int MaxFaceID = 7, MaxHairID = 9, MaxEyesID = 5, MaxEyebrowsID = 5, MaxNoseID = 5, MaxMouthID = 5, MaxCostumeID = 7, MaxAccessoryID = 3;

        public int Variant, FaceID, HairID, EyesID, EyebrowsID, NoseID, MouthID, CostumeID, AccessoryID;

        public RGBColor HairColor = HairColorSet.ColorList[0], IrisColor = EyeColorSet.ColorList[0], CostumeBaseColor = new RGBColor(135, 135, 135);

        /// <summary>The skin's hue, darkness and value, each from 0 to 1.</summary>
        public float SkinHue = 0.5f, SkinDark = 0.5f, SkinValue = 0.5f;

        public static float HueShift(float normalized) => (normalized - 0.5f) * 0.1f;

        public static float ValueShift(float normalized) => (normalized - 0.5f) * 0.4f;

        public static float DarkContrast(float normalized) => normalized * 0.5f;

        /// <summary>A costume colour that goes with the highlight: a dark, greyed version of its opposite.</summary>
        public static RGBColor CostumeColorFor(RGBColor highlight, Probability probability)
        {
            float shade = 0.3f + 0.1f * probability.WeightedOutcome(new double[] { 1, 2, 1 });
            return new RGBColor((1f - highlight.R) * shade + 0.2f, (1f - highlight.G) * shade + 0.2f, (1f - highlight.B) * shade + 0.2f);
        }

        public static Appearance Random(Random random, HouseFlag flag)
        {
            var look = new Appearance
            {
                Variant = random.Next(2), FaceID = random.Next(MaxFaceID + 1), HairID = random.Next(MaxHairID + 1),
                EyesID = random.Next(MaxEyesID + 1), EyebrowsID = random.Next(MaxEyebrowsID + 1), NoseID = random.Next(MaxNoseID + 1),
                MouthID = random.Next(MaxMouthID + 1), CostumeID = random.Next(MaxCostumeID + 1), AccessoryID = random.Next(MaxAccessoryID + 1),
                HairColor = HairColorSet.ColorList[random.Next(HairColorSet.ColorList.Count)], IrisColor = EyeColorSet.ColorList[random.Next(EyeColorSet.ColorList.Count)],
                SkinHue = random.Next(3) * 0.5f, SkinDark = random.Next(3) * 0.5f, SkinValue = random.Next(3) * 0.5f,
            };
            if (flag != null) look.CostumeBaseColor = CostumeColorFor(flag.PrimaryColor, new Probability(random));
            return look;
        }

        public static Appearance From(DynamicPortrait portrait) => new Appearance
        {
            Variant = portrait.ID % 2, FaceID = portrait.FaceID, HairID = portrait.HairID, EyesID = portrait.EyesID,
            EyebrowsID = portrait.EyebrowsID, NoseID = portrait.NoseID, MouthID = portrait.MouthID,
            CostumeID = portrait.CostumeID, AccessoryID = portrait.AccessoryID, HairColor = portrait.HairColor, IrisColor = portrait.IrisColor,
            CostumeBaseColor = portrait.CostumeBaseColor, SkinHue = portrait.NormalizedSkinColor_HueShift,
            SkinDark = portrait.NormalizedSkinColor_DarkContrast, SkinValue = portrait.NormalizedSkinColor_ValueShift,
        };

        /// <summary>The portrait of this appearance that a save's summary shows.</summary>
        public DynamicPortrait ToPortrait(BiologicalSex sex, int age, RGBColor highlight) => new DynamicPortrait
        {
            ID = Variant, IsVisible = true, Sex = sex, AgeInYears = age, RankOfHouse = HouseType.Leader,
            FaceID = FaceID, HairID = HairID, EyesID = EyesID, EyebrowsID = EyebrowsID, NoseID = NoseID, MouthID = MouthID,
            CostumeID = CostumeID, AccessoryID = AccessoryID, HairColor = HairColor, IrisColor = IrisColor,
            CostumeBaseColor = CostumeBaseColor, CostumeHighlightColor = highlight, NormalizedSkinColor_HueShift = SkinHue,
            NormalizedSkinColor_DarkContrast = SkinDark, NormalizedSkinColor_ValueShift = SkinValue,
        };
    }
}
