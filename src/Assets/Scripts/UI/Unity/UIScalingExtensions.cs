/*
 * Lets screen-space vectors be converted to and from UI-scaled space by calling Scale or Unscale
 * on them directly. Every overload forwards to the scale manager held by MainManager.
 */
using Telmetra.StarDynasties.Engine.Exceptions;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Options;

/// <summary>
/// Extensions used to handle custom scaling.
/// </summary>
static class UIScalingExtensions
{
    public static Vector2 Scale(this Vector2 screenPos)
    {
        return MainManager.UIScaleManager.Scale(screenPos);
    }

    /// <summary>
    /// The Vector3 passes through Unity's implicit conversion to Vector2, so z is dropped before
    /// scaling.
    /// </summary>
    public static Vector2 Scale(this Vector3 screenPos)
    {
        return MainManager.UIScaleManager.Scale(screenPos);
    }

    public static Vector2 Unscale(this Vector2 scaledScreenPos)
    {
        return MainManager.UIScaleManager.Unscale(scaledScreenPos);
    }

    public static Vector2 Unscale(this Vector3 scaledScreenPos)
    {
        return MainManager.UIScaleManager.Unscale(scaledScreenPos);
    }
}
