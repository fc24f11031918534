using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>Turns the engine's colours, interface geometry and map positions into Unity's, and back.</summary>
internal static class ViewExtensions
{
    /// <summary>The backdrops a star system's close-up can have.</summary>
    public enum StarBackground
    {
        Dark,
        Nebula,
        Cluster
    }

    /// <summary>Where the star system lies on the map (the map's plane is z = 0).</summary>
    public static Vector3 GetPosition(this StarSystemView starSystem)
    {
        return new Vector3(starSystem.X, starSystem.Y, 0f);
    }

    public static Color GetPrimaryColor(this HouseFlag flag, float alpha = 1f)
    {
        return new Color(flag.PrimaryColor.R, flag.PrimaryColor.G, flag.PrimaryColor.B, alpha);
    }

    public static Color ToColor(this RGBColor color)
    {
        return new Color(color.R, color.G, color.B, color.A);
    }

    /// <summary>A rect measured from the parent's top left corner, as UIFactory.SetPositionInFixedParent takes it.</summary>
    public static Rect ToRect(this UIRect rect)
    {
        return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
    }

    public static UIRect ToUIRect(this Rect rect)
    {
        return new UIRect(rect.x, rect.y, rect.width, rect.height);
    }

    public static UISize ToUISize(this Vector2 size)
    {
        return new UISize(size.x, size.y);
    }

    public static Vector2 ToVector2(this UISize size)
    {
        return new Vector2(size.Width, size.Height);
    }

    public static Vector2 ToVector2(this UIPoint point)
    {
        return new Vector2(point.X, point.Y);
    }
}
