/*
 * Builds, once at construction, a catalogue of portrait sprites loaded through Resources.Load and
 * indexed by biological sex, age class and asset type. Each slot holds an ordered list of
 * variants, and each variant holds one or more layer components pairing a sprite with a layer type
 * and a material type. The constructor first fills every sex, age and asset type combination with
 * an empty slot. It then issues a series of AddVariants calls that build file names, load sprites
 * and append components through AddAssetComponent. Callers read the result through GetAsset and
 * GetNumVariants. The variant ID a call writes must not run ahead of the slot's current count, so
 * the order of those calls matters.
 */
namespace Telmetra.StarDynasties.UnityClient.UI.ViewManagement
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using log4net;
    using Telmetra.StarDynasties.Engine;
    using Telmetra.StarDynasties.FrontEnd.Logging;

    /// <summary>
    /// Represents a list of all possible portrait assets
    /// accessible by (age group, bio sex, layer type, variant)
    /// </summary>
    class PortraitAssetLibrary
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PortraitAssetLibrary));

        /// <summary>
        /// Prefix of every resource path; GetFilename appends the rest, so sprites are looked up
        /// under this folder of a Resources directory.
        /// </summary>
        private const string AssetFilesPath = "Portraits/";

        /// <summary>
        /// Three-level lookup: sex, then age class, then asset type. The constructor creates a key
        /// for every defined enum value, so indexing with any defined value finds a slot, though it
        /// may be empty.
        /// </summary>
        private Dictionary<BiologicalSex, Dictionary<AgeClass, Dictionary<AssetType, PortraitAssetClass>>> Library;
        private BiologicalSexComparer _BiologicalSexComparer = new BiologicalSexComparer();
        private AgeClassComparer _AgeClassComparer = new AgeClassComparer();
        private AssetTypeComparer _AssetTypeComparer = new AssetTypeComparer();

        /// <summary>
        /// Compares two values with == and hashes by the underlying int value; the two comparers
        /// below do the same for their own enum types.
        /// </summary>
        private class BiologicalSexComparer : IEqualityComparer<BiologicalSex>
        {
            public bool Equals(BiologicalSex x, BiologicalSex y)
            {
                return x == y;
            }

            public int GetHashCode(BiologicalSex obj)
            {
                return ((int)obj).GetHashCode();
            }
        }

        private class AgeClassComparer : IEqualityComparer<AgeClass>
        {
            public bool Equals(AgeClass x, AgeClass y)
            {
                return x == y;
            }

            public int GetHashCode(AgeClass obj)
            {
                return ((int)obj).GetHashCode();
            }
        }
                
        private class AssetTypeComparer : IEqualityComparer<AssetType>
        {
            public bool Equals(AssetType x, AssetType y)
            {
                return x == y;
            }

            public int GetHashCode(AssetType obj)
            {
                return ((int)obj).GetHashCode();
            }
        }

        public PortraitAssetLibrary()
        {
            Library = new Dictionary<BiologicalSex, Dictionary<AgeClass, Dictionary<AssetType, PortraitAssetClass>>>(_BiologicalSexComparer);
            foreach (BiologicalSex sex in Enum.GetValues(typeof(BiologicalSex)))
            {
                Library[sex] = new Dictionary<AgeClass, Dictionary<AssetType, PortraitAssetClass>>(_AgeClassComparer);
                foreach (AgeClass ageClass in Enum.GetValues(typeof(AgeClass)))
                {
                    Library[sex][ageClass] = new Dictionary<AssetType, PortraitAssetClass>(_AssetTypeComparer);
                    foreach (AssetType assetType in Enum.GetValues(typeof(AssetType)))
                    {
                        // Pre-creating every slot means later lookups never meet a missing key,
                        // and combinations no call fills keep zero variants.
                        Library[sex][ageClass][assetType] = new PortraitAssetClass();
                    }
                }
            }
            
            #region Infant Stages


            // Infant and child portraits get a single variant per asset type, loaded from
            // age-specific files; for a male infant face the path is "Portraits/Male - Infant -
            // Face - 01".
            AddVariants(new[] { AgeClass.Infant, AgeClass.Child }, AssetType.Face, new[]
            {
                LayerType.Face
            }, new[]
            {
                MaterialType.Invariant 
            }, 1, false);

            // The layers and materials arrays pair up by index, so EyeWhites uses Invariant,
            // EyeIris uses Iris and EyeSkin uses Skin, and all three components go into the same
            // variant.
            AddVariants(new[] { AgeClass.Infant, AgeClass.Child }, AssetType.Eyes, new[]
            {
                LayerType.EyeWhites,
                LayerType.EyeIris,
                LayerType.EyeSkin
            }, new[]
            {  
                MaterialType.Invariant,  
                MaterialType.Iris,  
                MaterialType.Skin
            }, 1, false);
            
            AddVariants(new[] { AgeClass.Infant, AgeClass.Child }, AssetType.Costume, new[]
            {
                LayerType.CostumeBase, 
                LayerType.CostumeHighlight
            }, new[]
            {
                MaterialType.CostumeBase,  
                MaterialType.CostumeHighlight
            }, 1, false);

            AddVariants(new[] { AgeClass.Infant, AgeClass.Child }, AssetType.Hair, new[]
            {
                LayerType.HairFront
            }, new[]
            {
                MaterialType.Hair
            }, 1, false);

            AddVariants(new[] { AgeClass.Infant, AgeClass.Child }, AssetType.Eyebrows, new[]
            {
                LayerType.Eyebrows
            }, new[]
            {
                MaterialType.Eyebrows
            }, 1, false);

            // Only infants get an accessory here; children keep an empty accessory slot, so
            // GetAsset returns null for it.
            AddVariants(new[] { AgeClass.Infant }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryFront
            }, new[]
            {
                MaterialType.Invariant
            }, 1, false);

            #endregion
            #region Big boy/girl stuff
            AddVariants(new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Neck, new[]
            {
                LayerType.Neck
            }, new[]
            {
                MaterialType.Invariant 
            }, 1, false);

            // Age-invariant: file names omit the age class, so Young, Middle and Old each load the
            // same 19 sprite sets, though each age class gets its own variant entries.
            AddVariants(new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Costume, new[]
            {               
                LayerType.CostumeBase, 
                LayerType.CostumeHighlight,                
                LayerType.CostumeDecoration // Age invariant, for now...
            }, new[]
            {
                MaterialType.CostumeBase,  
                MaterialType.CostumeHighlight,
                MaterialType.Invariant
            }, 19, true);
            
            // Hair is registered per sex because the variant counts differ: 21 for male, 20 for
            // female. Each variant has a back and a front layer.
            AddVariants(BiologicalSex.Male, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Hair, new[]
            {
                LayerType.HairBack,
                LayerType.HairFront
            }, new[]
            {
                MaterialType.Hair,
                MaterialType.Hair
            }, 21, false);

            AddVariants(BiologicalSex.Female, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Hair, new[]
            {
                LayerType.HairBack,
                LayerType.HairFront
            }, new[]
            {
                MaterialType.Hair,
                MaterialType.Hair
            }, 20, false);

            AddVariants(new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Face, new[]
            {
                LayerType.Face
            }, new[]
            {
                MaterialType.Invariant 
            }, 8, false);

            AddVariants(new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Eyes, new[]
            {
                LayerType.EyeWhites,
                LayerType.EyeIris,
                LayerType.EyeSkin
            }, new[]
            {  
                MaterialType.Invariant,  
                MaterialType.Iris,  
                MaterialType.Skin
            }, 11, false);

            AddVariants(new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Nose, new[]
            {
                LayerType.Nose
            }, new[]
            {
                MaterialType.Invariant 
            }, 9, false);

            AddVariants(new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Eyebrows, new[]
            {
                LayerType.Eyebrows
            }, new[]
            {
                MaterialType.Eyebrows
            }, 12, false);

            AddVariants(new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Mouth, new[]
            {
                LayerType.Mouth
            }, new[]
            {
                MaterialType.Invariant 
            }, 11, false);

            // Male piercings and crap can be male-neutral
            AddVariants(BiologicalSex.Male, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryBack,
                LayerType.AccessoryMid,
                LayerType.AccessoryFront
            }, new[]
            {
                MaterialType.Invariant,
                MaterialType.Invariant,
                MaterialType.Invariant
            }, 7, true);

            // Offset 7 continues after the 7 variants added above (IDs 0 to 6), so these 4 take
            // IDs 7 to 10 and load files numbered 08 to 11. The next calls continue the same way:
            // IDs 11 to 12 with hair material, then 13 to 16.
            AddVariants(BiologicalSex.Male, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryBack,
                LayerType.AccessoryMid,
                LayerType.AccessoryFront
            }, new[]
            {
                MaterialType.Invariant,
                MaterialType.Invariant,
                MaterialType.Invariant
            }, 4, 7, true);

            AddVariants(BiologicalSex.Male, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryBack,
                LayerType.AccessoryMid,
                LayerType.AccessoryFront
            }, new[]
            {
                MaterialType.Hair,
                MaterialType.Hair,
                MaterialType.Hair
            }, 2, 11, true);
            AddVariants(BiologicalSex.Male, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryBack,
                LayerType.AccessoryMid,
                LayerType.AccessoryFront
            }, new[]
            {
                MaterialType.Invariant,
                MaterialType.Invariant,
                MaterialType.Invariant
            }, 4, 13, true);

            // Female accessories can be invariant, since we're yet
            // to differentiate between genders with accessory materials
            AddVariants(BiologicalSex.Female, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryFront,
                LayerType.AccessoryMid
            }, new[]
            {
                MaterialType.Hair,
                MaterialType.Hair
            }, 3, true);
            // Female accessories follow the same pattern with two layers: 3 variants at IDs 0 to
            // 2, then 1 at 3, 2 at 4 to 5, 1 at 6, 4 at 7 to 10 and 6 at 11 to 16. The material
            // switches between Hair and Invariant from block to block.
            AddVariants(BiologicalSex.Female, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryFront,
                LayerType.AccessoryMid
            }, new[]
            {
                MaterialType.Invariant,
                MaterialType.Invariant
            }, 1, 3, true);
            AddVariants(BiologicalSex.Female, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryFront,
                LayerType.AccessoryMid
            }, new[]
            {
                MaterialType.Hair,
                MaterialType.Hair
            }, 2, 4, true);
            AddVariants(BiologicalSex.Female, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryFront,
                LayerType.AccessoryMid
            }, new[]
            {
                MaterialType.Invariant,
                MaterialType.Invariant
            }, 1, 6, true);
            AddVariants(BiologicalSex.Female, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryFront,
                LayerType.AccessoryMid
            }, new[]
            {
                MaterialType.Invariant,
                MaterialType.Invariant
            }, 4, 7, true);
            AddVariants(BiologicalSex.Female, new[] { AgeClass.Young, AgeClass.Middle, AgeClass.Old }, AssetType.Accessory, new[]
            {
                LayerType.AccessoryFront,
                LayerType.AccessoryMid
            }, new[]
            {
                MaterialType.Hair,
                MaterialType.Hair
            }, 6, 11, true);

            #endregion
        }

        /// <summary>
        /// Returns the variant at ID, clamped to the last one when ID is too large: with 20
        /// variants, ID 25 yields index 19. An empty slot gives null.
        /// </summary>
        public SpecificPortraitAsset GetAsset(BiologicalSex sex, AgeClass ageClass, AssetType assetType, int ID)
        {
            List<SpecificPortraitAsset> assetList = Library[sex][ageClass][assetType].AssetList;
            if (assetList.Count == 0)
                return null;
            else return assetList[Math.Min(ID,assetList.Count-1)];
        }

        /// <summary>
        /// Adds one layer component to a variant. Calls for the same ID across several layers
        /// append to the same SpecificPortraitAsset, which is how multi-layer variants are built.
        /// </summary>
        private void AddAssetComponent(BiologicalSex sex, AgeClass ageClass, AssetType assetType, int assetID, Sprite sprite, LayerType layerType, MaterialType materialType)
        {
            // A sprite that failed to load is skipped without any record, so a variant only gets
            // components for files that exist.
            if (sprite != null)
            {
                PortraitAssetClass assetClass = Library[sex][ageClass][assetType];
                // An ID above the count means earlier IDs were never created, for example when
                // every layer of a previous variant was missing. After logging, the asset is still
                // appended at the next free index, not at assetID.
                if (assetID > assetClass.AssetList.Count)
                    LoggingHelper.ErrorPause(Log, "Asset ID " + assetID + " is out of bounds for (" + sex + ", " + ageClass + ", " + assetType + ")");

                SpecificPortraitAsset asset;
                // An existing ID gets another layer; an ID equal to the count starts a new variant
                // at the end of the list.
                if (assetID < assetClass.AssetList.Count)
                {
                    asset = assetClass.AssetList[assetID];
                }
                else
                {
                    asset = new SpecificPortraitAsset();
                    assetClass.AssetList.Add(asset);
                }

                PortraitAssetComponent comp = new PortraitAssetComponent();
                comp.Sprite = sprite;
                comp.LayerType = layerType;
                comp.MaterialType = materialType;
                asset.ComponentList.Add(comp);
            }
        }

        /// <summary>
        /// Counts only variants that received at least one loaded sprite, since an ID whose files
        /// all failed to load never gets an entry.
        /// </summary>
        public int GetNumVariants(BiologicalSex sex, AgeClass ageClass, AssetType assetType)
        {
            return Library[sex][ageClass][assetType].AssetList.Count;
        }

        /// <summary>
        /// Appends a single-component variant at the end of the slot's list.
        /// </summary>
        private void AddAsset(BiologicalSex sex, AgeClass ageClass, AssetType assetType, Sprite sprite, LayerType layerType, MaterialType materialType)
        {
            AddAssetComponent(sex, ageClass, assetType, Library[sex][ageClass][assetType].AssetList.Count, sprite, layerType, materialType);
        }

        /// <summary>
        /// Loads numVariants variants for one sex across the given age classes, assigning IDs
        /// offset to offset + numVariants - 1. Each layer j loads its own file and is tagged with
        /// materials[j], so materials must be at least as long as layers.
        /// </summary>
        private void AddVariants(BiologicalSex sex, AgeClass[] applicableAgeClasses, AssetType assetType, LayerType[] layers, MaterialType[] materials, int numVariants, int offset, bool isAgeInvariant = false)
        {
            foreach (AgeClass ageClass in applicableAgeClasses)
            {
                for (int i = 0; i < numVariants; i++)
                {
                    for (int j = 0; j < layers.Length; j++)
                    {
                        // File numbers are one-based while IDs are zero-based: ID 0 loads file 01,
                        // and ID 7 loads file 08.
                        string filename = isAgeInvariant ?
                            GetFilename(sex, layers[j], offset + i + 1) :
                            GetFilename(sex, ageClass, layers[j], offset + i + 1);

                        AddAssetComponent(sex, ageClass, assetType, offset + i, Resources.Load<Sprite>(filename), layers[j], materials[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Overload that starts at ID 0.
        /// </summary>
        private void AddVariants(BiologicalSex sex, AgeClass[] applicableAgeClasses, AssetType assetType, LayerType[] layers, MaterialType[] materials, int numVariants, bool isAgeInvariant = false)
        {
            AddVariants(sex, applicableAgeClasses, assetType, layers, materials, numVariants, 0, isAgeInvariant);
        }
        
        /// <summary>
        /// Applies the same variants to every BiologicalSex value, each starting at ID 0.
        /// </summary>
        private void AddVariants(AgeClass[] applicableAgeClasses, AssetType assetType, LayerType[] layers, MaterialType[] materials, int numVariants, bool isAgeInvariant = false)
        {
            foreach (BiologicalSex sex in Enum.GetValues(typeof(BiologicalSex)))
            {
                AddVariants(sex, applicableAgeClasses, assetType, layers, materials, numVariants, isAgeInvariant);
            }
        }

        private string GetFilename(BiologicalSex sex, AgeClass ageClass, LayerType layerType, int ID)
        {
            // PadLeft makes numbers at least two digits wide: 3 becomes 03, while 12 stays 12 and
            // 100 stays 100.
            return AssetFilesPath + sex.ToString() + " - " + ageClass.ToString() + " - " + layerType.ToString() + " - " + ID.ToString().PadLeft(2, '0');
        }

        private string GetFilename(BiologicalSex sex, LayerType layerType, int ID)
        {
            // Age-invariant form, without the age class segment.
            return AssetFilesPath + sex.ToString() + " - " + layerType.ToString() + " - " + ID.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// Returns false as soon as any variant in the given age groups, for any sex and asset
        /// type, has no non-null sprite; empty slots count as passing.
        /// </summary>
        private bool AllAssetsHaveAtLeastOneSprite(AgeClass[] applicableAgeGroups)
        {
            foreach (BiologicalSex sex in Enum.GetValues(typeof(BiologicalSex)))
            {
                foreach (AgeClass ageClass in applicableAgeGroups)
                {
                    foreach (AssetType assetType in Enum.GetValues(typeof(AssetType)))
                    {
                        foreach (SpecificPortraitAsset specificAsset in Library[sex][ageClass][assetType].AssetList)
                        {
                            bool hasSprite = false;
                            foreach (PortraitAssetComponent comp in specificAsset.ComponentList)
                            {
                                if (comp.Sprite != null)
                                {
                                    hasSprite = true;
                                    break;
                                }
                            }
                            if (!hasSprite)
                                return false;
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One layer of a variant: a sprite with its layer type and material type.
    /// </summary>
    class PortraitAssetComponent
    {
        public Sprite Sprite;
        public MaterialType MaterialType;
        public LayerType LayerType;
    }

    /// <summary>
    /// One selectable variant, made of layer components in the order they were added.
    /// </summary>
    class SpecificPortraitAsset
    {
        public List<PortraitAssetComponent> ComponentList = new List<PortraitAssetComponent>();        
    }

    /// <summary>
    /// All variants for one sex, age class and asset type; the index into AssetList is the variant
    /// ID.
    /// </summary>
    class PortraitAssetClass
    {
        public List<SpecificPortraitAsset> AssetList = new List<SpecificPortraitAsset>();
    }    
}
