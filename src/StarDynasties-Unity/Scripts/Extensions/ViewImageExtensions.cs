using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

/// <summary>The images that show the engine's views: emblems of flags, and the scene and category of an update.</summary>
internal static class ViewImageExtensions
{
    public static Sprite GetEmblem(this HouseView house)
    {
        return GetEmblem(house.Flag);
    }

    public static Sprite GetEmblem(this FactionView faction, WorldTime atTime = null)
    {
        return GetEmblem(atTime == null ? faction.Flag : faction.GetFlagAtTime(atTime));
    }

    public static Sprite GetEmblem(this LeagueView league, WorldTime atTime = null)
    {
        return GetEmblem(atTime == null ? league.Flag : league.GetFlagAtTime(atTime));
    }

    /// <summary>The scene picture of an update, named after the update.</summary>
    public static Sprite GetSceneSprite(this VisibleUpdate update)
    {
        return MainManager.ResourceManager.GetImage("scene_" + update.Name.ToLowerInvariant());
    }

    /// <summary>The icon of an update's category, the first part of its name (e.g. "Marriage" in "Marriage.ProposalUpdate").</summary>
    public static Sprite GetCategorySprite(this VisibleUpdate update)
    {
        return MainManager.ResourceManager.GetImage("category_" + GetCategory(update).ToLowerInvariant());
    }

    /// <summary>A colour of its own for each category.</summary>
    public static Color GetCategoryColor(this VisibleUpdate update)
    {
        int hash = 0;
        foreach (char c in GetCategory(update))
        {
            hash = (hash * 31 + c) % 360;
        }
        return Color.HSVToRGB(hash / 360f, 0.5f, 0.9f);
    }

    private static string GetCategory(VisibleUpdate update)
    {
        int end = update.Name.IndexOf('.');
        return end < 0 ? update.Name : update.Name.Substring(0, end);
    }

    private static Sprite GetEmblem(HouseFlag flag)
    {
        return flag == null ? null : MainManager.ResourceManager.GetImage(flag.EmblemID);
    }
}
