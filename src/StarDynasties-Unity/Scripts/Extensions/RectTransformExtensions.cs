using UnityEngine;

/// <summary>The RectTransform of a UI object, under the names its callers use.</summary>
internal static class RectTransformExtensions
{
    public static RectTransform AsRectTransform(this Transform transform) => (RectTransform)transform;

    public static RectTransform AsRect(this Transform transform) => (RectTransform)transform;

    public static RectTransform AsRT(this Transform transform) => (RectTransform)transform;

    public static RectTransform Rect(this GameObject gameObject) => (RectTransform)gameObject.transform;
}
