// Stand-in for the Star Dynasties engine: the appearance of a character (the portrait's asset choices).
using System;
using Telmetra.StarDynasties.Engine.Appearance;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal sealed class Appearance
    {
        public const int MaxFaceID = 7, MaxHairID = 9, MaxEyesID = 5, MaxEyebrowsID = 5, MaxNoseID = 5, MaxMouthID = 5, MaxCostumeID = 7, MaxAccessoryID = 3;

        public int Variant, FaceID, HairID, EyesID, EyebrowsID, NoseID, MouthID, CostumeID, AccessoryID;

        public static Appearance Random(Random random, BiologicalSex sex) => new Appearance
        {
            Variant = random.Next(2), FaceID = random.Next(MaxFaceID + 1), HairID = random.Next(MaxHairID + 1),
            EyesID = random.Next(MaxEyesID + 1), EyebrowsID = random.Next(MaxEyebrowsID + 1), NoseID = random.Next(MaxNoseID + 1),
            MouthID = random.Next(MaxMouthID + 1), CostumeID = random.Next(MaxCostumeID + 1), AccessoryID = random.Next(MaxAccessoryID + 1),
        };

        public static Appearance From(IPortrait portrait) => new Appearance
        {
            Variant = portrait.ID % 2, FaceID = portrait.FaceID, HairID = portrait.HairID, EyesID = portrait.EyesID,
            EyebrowsID = portrait.EyebrowsID, NoseID = portrait.NoseID, MouthID = portrait.MouthID,
            CostumeID = portrait.CostumeID, AccessoryID = portrait.AccessoryID,
        };
    }
}
