/*
 * Draws visual parameters for each star system once, from a System.Random seeded with the game's
 * seed, and serves them through lookups keyed by StarSystemView. The constructor walks the
 * galaxy's star systems in order and draws a size, camera offset, hue pair, shading values and
 * background for each. Colonized systems are redrawn until no earlier colonized system has the
 * same size, colors and background. Every getter reads the resulting map, which only the
 * constructor writes.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class StarSystemMetadata
{
    private struct Metadata
    {
        public readonly StarSystemView StarSystem;
        public readonly float RelativeSize;
        public readonly Color PrimaryColor;
        public readonly Color SecondaryColor;
        public readonly float Hue;
        public readonly float Saturation;
        public readonly float Brightness;
        public readonly float Contour;
        public readonly float Contrast;
        public readonly ViewExtensions.StarBackground Background;
        public readonly Vector3 CameraOffset;

        public Metadata(StarSystemView starSystem, float relativeSize, Vector3 cameraOffset, Color primaryColor, Color secondaryColor,
            float hue, float saturation, float brightness, float contour, float contrast, ViewExtensions.StarBackground background)
        {
            StarSystem = starSystem;
            RelativeSize = relativeSize;
            CameraOffset = cameraOffset;
            PrimaryColor = primaryColor;
            SecondaryColor = secondaryColor;
            Hue = hue;
            Saturation = saturation;
            Brightness = brightness;
            Contour = contour;
            Contrast = contrast;
            Background = background;
        }

        /// <summary>
        /// Compares only size, both colors and background, using exact equality; hue, the shading
        /// values and camera offset are ignored, so two systems that differ only in those still
        /// count as too close.
        /// </summary>
        public bool IsTooCloseTo(Metadata m)
        {
            return m.RelativeSize == RelativeSize &&
                   m.PrimaryColor == PrimaryColor &&
                   m.SecondaryColor == SecondaryColor &&
                   m.Background == Background;
        }
    }

    private const float StarSecondaryHueShiftRange = 0.16f;
    /// <summary>
    /// Read at the same index as CameraOffsetLookup, so size and offset are paired: index 1 gives
    /// size 0.9 with an offset of (±1, ±1, -8).
    /// </summary>
    private static readonly float[] RelativeSizeLookup = new float[3] { 0.7f, 0.9f, 1.1f };
    private static readonly Vector3[] CameraOffsetLookup = new Vector3[3] { new Vector3(0, 0, -10), new Vector3(1, 1, -8), new Vector3(2, 2, -6) };
    /// <summary>
    /// HueList and HueWeightList are read at the same index by the weighted draw; the weights total
    /// 18, and the 0.165 hue has the largest weight, 6.
    /// </summary>
    private static readonly List<float> HueList = new List<float>() { 0, 0.08f, 0.165f, 0.33f, 0.5f, 0.67f, 0.83f };
    private static readonly List<double> HueWeightList = new List<double>() { 3, 3, 6, 1, 3, 1, 1 };

    /// <summary>
    /// Holds only colonized systems, for the uniqueness check in the do loop.
    /// </summary>
    private List<Metadata> ColonizedList = new List<Metadata>();
    private Dictionary<StarSystemView, Metadata> Map = new Dictionary<StarSystemView, Metadata>();

    public StarSystemMetadata(GameManager gameManager)
    {
        // Every system takes numbers from this one generator, so the same seed gives the same
        // results only if StarSystems is enumerated in the same order.
        var random = new System.Random(gameManager.Game.Seed);
        var probability = new Probability(random);

        foreach (var starSystem in gameManager.Game.GalaxyView.StarSystems)
        {
            Metadata metadata;

            // A retry redraws every value, not just the clashing ones, which also moves the random
            // stream for all later systems.
            do
            {
                var relativeSizeIndex = random.Next(RelativeSizeLookup.Length);
                var relativeSize = RelativeSizeLookup[relativeSizeIndex];
                var cameraOffsetRaw = CameraOffsetLookup[relativeSizeIndex];
                // Only x and y get an independent random sign; z keeps the lookup's value, so
                // index 2 can give (-2, 2, -6).
                var cameraOffset = new Vector3((random.Next(2) == 0 ? 1 : -1) * cameraOffsetRaw.x, (random.Next(2) == 0 ? 1 : -1) * cameraOffsetRaw.y, cameraOffsetRaw.z);
                var primaryHueIndex = probability.WeightedOutcome(HueWeightList);
                var primaryHue = HueList[primaryHueIndex];
                // random.Next(3) - 1 gives -1, 0 or +1, so the secondary is a neighbour in HueList
                // or, with 0, the same hue as the primary; the sum goes through ExtraMath.Mod with
                // the list count.
                var secondaryHue = HueList[ExtraMath.Mod(primaryHueIndex + random.Next(3) - 1, HueList.Count)];
                // Both colors use full saturation and value; the saturation and brightness drawn
                // below are stored separately and not applied to these colors.
                var primaryColor = Color.HSVToRGB(primaryHue, 1, 1);
                var secondaryColor = Color.HSVToRGB(secondaryHue, 1, 1);
                var saturation = Mathf.Lerp(0.4f, 1.0f, (float)random.NextDouble());
                var brightness = Mathf.Lerp(0.25f, 0.8f, (float)random.NextDouble());
                var contour = Mathf.Lerp(0.1f, 0.6f, (float)random.NextDouble());
                var contrast = Mathf.Lerp(1.2f, 2.6f, (float)random.NextDouble());
                var background = (ViewExtensions.StarBackground)random.Next(3);

                metadata = new Metadata(starSystem, relativeSize, cameraOffset, primaryColor, secondaryColor,
                    primaryHue, saturation, brightness, contour, contrast, background);
            } while (
                starSystem.IsColonized &&
                ColonizedList.Any(o => o.IsTooCloseTo(metadata))
            );

            // Uncolonized systems are neither checked nor recorded, so they may share any
            // combination.
            if (starSystem.IsColonized)
            {
                ColonizedList.Add(metadata);
            }

            // Indexer assignment means a StarSystemView that appears twice keeps its last draw.
            Map[starSystem] = metadata;
        }
    }

    public float GetRelativeSize(StarSystemView starSystem)
    {
        // The Dictionary indexer throws KeyNotFoundException for a system that was not in
        // GalaxyView.StarSystems at construction, and every getter below behaves the same way.
        return Map[starSystem].RelativeSize;
    }

    public Vector3 GetCameraOffset(StarSystemView starSystem)
    {
        return Map[starSystem].CameraOffset;
    }

    public Color GetPrimaryColor(StarSystemView starSystem)
    {
        return Map[starSystem].PrimaryColor;
    }

    public Color GetSecondaryColor(StarSystemView starSystem)
    {
        return Map[starSystem].SecondaryColor;
    }

    public float GetHue(StarSystemView starSystem)
    {
        return Map[starSystem].Hue;
    }

    public float GetSaturation(StarSystemView starSystem)
    {
        return Map[starSystem].Saturation;
    }

    public float GetBrightness(StarSystemView starSystem)
    {
        return Map[starSystem].Brightness;
    }

    public float GetContour(StarSystemView starSystem)
    {
        return Map[starSystem].Contour;
    }

    public float GetContrast(StarSystemView starSystem)
    {
        return Map[starSystem].Contrast;
    }

    public ViewExtensions.StarBackground GetBackground(StarSystemView starSystem)
    {
        return Map[starSystem].Background;
    }
}
