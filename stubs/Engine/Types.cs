// Stand-in for the Star Dynasties engine: the small value types of the root namespace.
namespace Telmetra.StarDynasties.Engine
{
    public enum AgeClass { Infant, Child, Young, Middle, Old }

    public enum BiologicalSex { Male, Female }

    public enum Difficulty { Easy, Normal, Medium, Hard }

    /// <summary>The rank of a house in the realm (and of the domains and flags that stand for one).</summary>
    public enum HouseType { Normal, Dynasty, Ruler, Leader, King, Archon, Faction, League, OutsideFaction, OutsideLeague }

    /// <summary>The parts a portrait is put together from.</summary>
    public enum AssetType { Face, Eyes, Eyebrows, Nose, Mouth, Hair, Neck, Costume, Accessory }

    /// <summary>The layers of a portrait, from back to front.</summary>
    public enum LayerType
    {
        Background, AccessoryBack, HairBack, Neck, CostumeBase, CostumeHighlight, CostumeDecoration, Face, EyeWhites, EyeIris, EyeSkin,
        Eyebrows, Nose, Mouth, HairFront, AccessoryMid, AccessoryFront, Rank,
    }

    /// <summary>How a portrait layer is coloured.</summary>
    public enum MaterialType { Invariant, Skin, Hair, Eyebrows, Iris, CostumeBase, CostumeHighlight }
}
