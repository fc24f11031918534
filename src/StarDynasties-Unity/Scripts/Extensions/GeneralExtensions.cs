/*
 * Extension methods for Unity objects and UI components: walking and searching the GameObject
 * hierarchy, rectangle and polygon geometry, colour arithmetic and hex formatting, one-call setup
 * of UI components, and tooltip text for engine views. The methods are stateless and share no
 * data. A few build on each other: GetPathToRoot walks GetParent, GetComponentInTree searches with
 * FindChildInHierarchy, and ToHexTextBuilder goes through AppendColor to AppendHexTo. The
 * LayoutElement SetConcise overload without ignoreLayout forwards to the full one, and both
 * TooltipText methods colour their description with ToHex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Text;

public static class GeneralExtensions
{
    /// <summary>
    /// ReferenceEquals bypasses Unity's overloaded equality, so a destroyed object whose C#
    /// reference still exists gives false here, while `== null` would give true; only a real null
    /// reference gives true.
    /// </summary>
    public static bool IsNull(this UnityEngine.Object obj)
    {
        return object.ReferenceEquals(obj, null);
    }
    /// <summary>
    /// Returns null when the object is null or is a hierarchy root. The null check uses Unity's
    /// overloaded `!=`, so a destroyed object also counts as null.
    /// </summary>
    public static GameObject GetParent(this GameObject gameObject)
    {
        if (gameObject != null)
        {
            Transform myTransform = gameObject.transform;
            if (myTransform != null)
            {
                Transform parentTransform = myTransform.parent;
                if (parentTransform != null)
                {
                    return parentTransform.gameObject;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Joins the object's name with each ancestor's name up to the root, using "-&gt;"; for
    /// example, Label under Panel under Canvas gives "Label-&gt;Panel-&gt;Canvas". A null
    /// gameObject throws when its name is read.
    /// </summary>
    public static string GetPathToRoot(this GameObject gameObject)
    {
        string rootPath = gameObject.name;
        for (GameObject parentObject = gameObject.GetParent(); parentObject != null; parentObject = parentObject.GetParent())
        {
            rootPath += "->" + parentObject.name;
        }
        return rootPath;
    }
    /// <summary>
    /// All four edge tests are inclusive, so a rect contains itself and any rect that shares an
    /// edge with it from inside.
    /// </summary>
    public static bool Contains(this Rect rect, Rect otherRect)
    {
        return (rect.xMin <= otherRect.xMin)
            && (rect.xMax >= otherRect.xMax)
            && (rect.yMin <= otherRect.yMin)
            && (rect.yMax >= otherRect.yMax);
    }
    /// <summary>
    /// Returns the smallest rect that covers both; for example, (0,0)-(2,2) and (1,1)-(3,4) give
    /// (0,0)-(3,4).
    /// </summary>
    public static Rect Union(this Rect rect, Rect otherRect)
    {
        return Rect.MinMaxRect(
            Math.Min(rect.xMin, otherRect.xMin),
            Math.Min(rect.yMin, otherRect.yMin),
            Math.Max(rect.xMax, otherRect.xMax),
            Math.Max(rect.yMax, otherRect.yMax));
    }
    /// <summary>
    /// Each side moves out by margin, so width and height each grow by twice the margin; for
    /// example, (x 10, y 10, w 20, h 20) with margin 5 gives (5, 5, 30, 30). A negative margin
    /// shrinks the rect.
    /// </summary>
    public static Rect AddMargin(this Rect rect, float margin)
    {
        return new Rect(rect.x - margin, rect.y - margin, rect.width + margin * 2, rect.height + margin * 2);
    }
    public static bool Overlaps(this Rect rect, Rect otherRect, float otherMargin)
    {
        return rect.Overlaps(Rect.MinMaxRect(
            otherRect.xMin - otherMargin,
            otherRect.yMin - otherMargin,
            otherRect.xMax + otherMargin * 2,
            otherRect.yMax + otherMargin * 2));
    }
    /// <summary>
    /// Gives six uppercase hex digits in RRGGBB order with alpha dropped; for example, (255,128,0)
    /// gives "FF8000".
    /// </summary>
    public static string ToHex(this Color32 color)
    {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
    /// <summary>
    /// The Color goes through Unity's implicit conversion to Color32 first, then is formatted like
    /// the Color32 overload, still without alpha and without a leading "#".
    /// </summary>
    public static string ToHex(this Color color)
    {
        Color32 color32 = color;
        return color32.r.ToString("X2") + color32.g.ToString("X2") + color32.b.ToString("X2");
    }
    /// <summary>
    /// Starts from TextBuilder.Get() and appends "#RRGGBBAA" through AppendColor.
    /// </summary>
    public static TextBuilder ToHexTextBuilder(this Color color)
    {
        return TextBuilder.Get().AppendColor(color);
    }
    /// <summary>
    /// Writes "#" followed by RRGGBBAA, alpha included. Each channel is scaled by 255 and truncated
    /// by the int cast, so 0.5 becomes 127 ("7F") and 1 becomes "FF". Channels must lie in [0,1] so
    /// each value stays in 0..255 for AppendHexTo. The same builder is returned for chaining.
    /// </summary>
    public static TextBuilder AppendColor(this TextBuilder text, Color color)
    {
        text.Append("#");
        AppendHexTo(text, (int)(color.r * 255));
        AppendHexTo(text, (int)(color.g * 255));
        AppendHexTo(text, (int)(color.b * 255));
        AppendHexTo(text, (int)(color.a * 255));
        return text;
    }
    /// <summary>
    /// Writes value as two uppercase hex characters, high nibble first, without a lookup table or a
    /// branch.
    /// </summary>
    private static void AppendHexTo(TextBuilder text, int value)
    {
        int d = value >> 4;
        // For d from 10 to 15, (d-10)>>31 is 0 and 55+d gives 'A'..'F'. For d from 0 to 9 the
        // arithmetic shift gives -1, which & -7 turns into -7, so 48+d gives '0'..'9'. For
        // example, d=12 gives 'C' and d=3 gives '3'.
        text.Append((char)(55 + d + (((d - 10) >> 31) & -7)));
        // Masks out the low nibble; for example, 0x7F gives high nibble 7 above and low nibble 15
        // ('F') here.
        d = value & 15;
        text.Append((char)(55 + d + (((d - 10) >> 31) & -7)));
    }
    /// <summary>
    /// Copies all four channels, alpha included, into the engine's RGBColor.
    /// </summary>
    public static RGBColor ToColor(this Color color)
    {
        return new RGBColor(color.r, color.g, color.b, color.a);
    }
    /// <summary>
    /// A null parent detaches the object to the scene root with Unity's default of keeping its
    /// world pose. Otherwise worldPositionStays is false, so the local position, rotation and scale
    /// are kept relative to the new parent.
    /// </summary>
    public static void SetParent(this GameObject gameObject, GameObject parent)
    {
        if (parent == null)
        {
            gameObject.transform.SetParent(null);
        }
        else
        {
            gameObject.transform.SetParent(parent.transform, false);
        }
    }
    /// <summary>
    /// GameObject.Destroy is deferred to the end of the frame, so enumerating the transform while
    /// destroying does not skip children; the children remain present until then.
    /// </summary>
    public static void DestroyAllChildren(this GameObject gameObject)
    {
        foreach (Transform t in gameObject.transform)
        {
            GameObject.Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Searches all descendants by name with FindChildInHierarchy and reads T from the first match.
    /// It gives default(T) when no descendant has that name.
    /// </summary>
    public static T GetComponentInTree<T>(this GameObject gameObject, string childName)
    {
        Transform toFind = FindChildInHierarchy(gameObject.transform, childName);
        if (toFind == null)
        {
            return default(T);
        }
        return toFind.GetComponent<T>();
    }

    /// <summary>
    /// Reuses an existing T, so repeated calls never add a second one; a new T is added only when
    /// none is found.
    /// </summary>
    public static T GetAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }
    /// <summary>
    /// All entries share one EventTrigger on the object, created on first use. Each call appends a
    /// new entry even for the same triggerType, so registering the same method twice makes it run
    /// twice per event.
    /// </summary>
    public static void AddEventTrigger(this GameObject gameObject, EventTriggerType triggerType, UnityAction<BaseEventData> method)
    {
        EventTrigger trigger = gameObject.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = triggerType;
        entry.callback.AddListener(method);
        trigger.triggers.Add(entry);
    }
    /// <summary>
    /// Searches depth-first: it checks the parent's direct children with Transform.Find, then
    /// recurses into each child in order and returns the first match. The parent itself is never
    /// matched, and null means no match anywhere below.
    /// </summary>
    public static Transform FindChildInHierarchy(this Transform parent, string name)
    {
        Transform findTransform = parent.Find(name);
        if (findTransform != null)
        {
            return findTransform;
        }
        else
        {
            foreach (Transform t in parent)
            {
                findTransform = FindChildInHierarchy(t, name);
                if (findTransform != null)
                {
                    return findTransform;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Unity's implicit Vector2-to-Vector3 conversion sets z to 0. A new array of the same length
    /// is returned and the input is unchanged.
    /// </summary>
    public static Vector3[] ToVector3(this Vector2[] vector2Arr)
    {
        Vector3[] vecOut = new Vector3[vector2Arr.Length];
        for (int i = 0; i < vector2Arr.Length; ++i)
        {
            vecOut[i] = vector2Arr[i];
        }
        return vecOut;
    }
    /// <summary>
    /// The implicit conversion drops z and keeps x and y.
    /// </summary>
    public static Vector2[] ToVector2(this Vector3[] vector3Arr)
    {
        Vector2[] vecOut = new Vector2[vector3Arr.Length];
        for (int i = 0; i < vector3Arr.Length; ++i)
        {
            vecOut[i] = vector3Arr[i];
        }
        return vecOut;
    }
    /// <summary>
    /// Color is a struct, so this returns a modified copy with only alpha replaced.
    /// </summary>
    public static Color SetAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }
    /// <summary>
    /// Adds val to each of the r, g and b channels and clamps each to [0,1], leaving alpha alone.
    /// For example, (0.9, 0.5, 0.1) plus 0.2 gives (1, 0.7, 0.3). A negative val darkens the colour
    /// down to a floor of 0.
    /// </summary>
    public static Color Add(this Color color, float val)
    {
        return new Color(
            Math.Max(0, Math.Min(1, color.r + val)),
            Math.Max(0, Math.Min(1, color.g + val)),
            Math.Max(0, Math.Min(1, color.b + val)),
            color.a);
    }
    /// <summary>
    /// amount is clamped to [0,1], then each RGB channel c becomes c*amount+amount with alpha kept.
    /// With the default 0.5, a channel of 0.5 becomes 0.75 and a channel of 0 becomes 0.5.
    /// </summary>
    public static Color Brighten(this Color color, float amount = 0.5f)
    {
        amount = Math.Max(0, Math.Min(1, amount));
        return new Color(
            color.r * amount + amount,
            color.g * amount + amount,
            color.b * amount + amount,
            color.a);
    }
    /// <summary>
    /// amount is clamped to [0,1] and scales r, g and b while alpha is kept. The default 0.5 halves
    /// each channel, 0 gives black and 1 leaves the colour unchanged.
    /// </summary>
    public static Color Darken(this Color color, float amount = 0.5f)
    {
        amount = Math.Max(0, Math.Min(1, amount));
        return new Color(
            color.r * amount,
            color.g * amount,
            color.b * amount,
            color.a);
    }
    /// <summary>
    /// Computes the signed polygon area with the shoelace formula, positive for counterclockwise
    /// vertices in y-up coordinates. The square (0,0),(1,0),(1,1),(0,1) gives 1, and the same
    /// points in reverse order give -1. Fewer than three points give 0.
    /// </summary>
    public static float Area(this List<Vector2> points)
    {
        int pointcount = points.Count;
        float area = 0.0f;
        // j starts at the last index, so the first step pairs the last point with the first to
        // close the polygon; after that, j trails i by one.
        for (int i = 0, j = pointcount - 1; i < pointcount; j = i++)
        {
            area += (points[j].x * points[i].y) - (points[i].x * points[j].y);
        }
        return (area *= 0.5f);
    }
    /// <summary>
    /// Sets the layer on obj and then on every descendant, depth-first; a null obj does nothing.
    /// </summary>
    public static void SetLayerRecursively(this GameObject obj, int newLayer)
    {
        if (null != obj)
        {
            obj.layer = newLayer;

            foreach (Transform child in obj.transform)
            {
                if (null != child)
                {
                    SetLayerRecursively(child.gameObject, newLayer);
                }
            }
        }
    }

    /// <summary>
    /// Determine the centre point of a series of co-ordinates (Vector3)
    /// </summary>
    /// <param name="pointList">
    /// A <see cref="IList<Vector3>"/>
    /// </param>
    /// <returns>
    /// A <see cref="Vector3"/>
    /// </returns>
    public static Vector3 Centre(this IList<Vector3> pointList)
    {
        // Sums the points and divides by the count, giving their mean. An empty list returns
        // Vector3.zero without dividing. For example, (0,0,0), (2,0,0) and (1,3,0) give (1,1,0).
        Vector3 centre = Vector3.zero;
        if (pointList.Count > 0)
        {
            for (int index = 0; index < pointList.Count; index++)
            {
                centre += pointList[index];
            }
            centre /= pointList.Count;
        }
        return centre;
    }
    /// <summary>
    /// Sets the anchor to the given setting, but keeps the pivot
    /// where it is.
    /// </summary>
    /// <param name="rectTransform">
    /// A <see cref="RectTransform"/>
    /// </param>
    /// <param name="horizontal">
    /// A <see cref="HorizontalAnchor"/>
    /// </param>
    /// <param name="vertical">
    /// A <see cref="VerticalAnchor"/>
    /// </param>
    public static void AnchorPreset(this RectTransform rectTransform, HorizontalAnchor horizontal, VerticalAnchor vertical)
    {
        // Stretch-Stretch requires special case
        if (horizontal == HorizontalAnchor.Stretch && vertical == VerticalAnchor.Stretch)
        {
            // Zeroing the size and offset before both axes are set to anchors 0..1 makes the rect
            // exactly fill its parent.
            rectTransform.sizeDelta = Vector3.zero;
            rectTransform.anchoredPosition = Vector3.zero;
        }
        // Each switch rewrites only its own axis and reads the other axis back from the current
        // anchors, so the horizontal result survives the vertical switch. Stretch spans the axis
        // from 0 to 1, and the other cases put both anchors on one point.
        switch (horizontal)
        {
            case HorizontalAnchor.Left:
                rectTransform.anchorMin = new Vector2(0, rectTransform.anchorMin.y);
                rectTransform.anchorMax = new Vector2(0, rectTransform.anchorMax.y);
                break;
            case HorizontalAnchor.Center:
                rectTransform.anchorMin = new Vector2(0.5f, rectTransform.anchorMin.y);
                rectTransform.anchorMax = new Vector2(0.5f, rectTransform.anchorMax.y);
                break;
            case HorizontalAnchor.Right:
                rectTransform.anchorMin = new Vector2(1, rectTransform.anchorMin.y);
                rectTransform.anchorMax = new Vector2(1, rectTransform.anchorMax.y);
                break;
            case HorizontalAnchor.Stretch:
                rectTransform.anchorMin = new Vector2(0, rectTransform.anchorMin.y);
                rectTransform.anchorMax = new Vector2(1, rectTransform.anchorMax.y);
                break;
        }
        switch (vertical)
        {
            case VerticalAnchor.Top:
                rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 1);
                rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 1);
                break;
            case VerticalAnchor.Middle:
                rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 0.5f);
                rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 0.5f);
                break;
            case VerticalAnchor.Bottom:
                rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 0);
                rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 0);
                break;
            case VerticalAnchor.Stretch:
                rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, 0);
                rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, 1);
                break;
        }
    }
    /// <summary>
    /// Sets the pivot point to the passed setting
    /// </summary>
    /// <param name="rectTransform">
    /// A <see cref="RectTransform"/>
    /// </param>
    /// <param name="horizontal">
    /// A <see cref="HorizontalAnchor"/>
    /// </param>
    /// <param name="vertical">
    /// A <see cref="VerticalAnchor"/>
    /// </param>
    public static void PivotPreset(this RectTransform rectTransform, HorizontalAnchor horizontal, VerticalAnchor vertical, bool updateSize = true)
    {
        // Stretch has no pivot of its own, so it maps to the centre (0.5) on its axis. Each switch
        // keeps the pivot's other axis.
        switch (horizontal)
        {
            case HorizontalAnchor.Left:
                rectTransform.pivot = new Vector2(0, rectTransform.pivot.y);
                break;
            case HorizontalAnchor.Center:
            case HorizontalAnchor.Stretch:
                rectTransform.pivot = new Vector2(0.5f, rectTransform.pivot.y);
                break;
            case HorizontalAnchor.Right:
                rectTransform.pivot = new Vector2(1, rectTransform.pivot.y);
                break;
        }
        switch (vertical)
        {
            case VerticalAnchor.Top:
                rectTransform.pivot = new Vector2(rectTransform.pivot.x, 1);
                break;
            case VerticalAnchor.Middle:
            case VerticalAnchor.Stretch:
                rectTransform.pivot = new Vector2(rectTransform.pivot.x, 0.5f);
                break;
            case VerticalAnchor.Bottom:
                rectTransform.pivot = new Vector2(rectTransform.pivot.x, 0);
                break;
        }
        // After the pivot change, the size is re-applied against the current anchors.
        // Non-stretched axes pass their current sizeDelta, and stretched axes pass 0.
        if (updateSize)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, horizontal == HorizontalAnchor.Stretch ? 0 : rectTransform.sizeDelta.x);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, vertical == VerticalAnchor.Stretch ? 0 : rectTransform.sizeDelta.y);
        }
    }
    /// <summary>
    /// Concisely sets all image properties
    /// </summary>
    /// <param name="image"></param>
    /// <param name="color"></param>
    /// <param name="sprite"></param>
    /// <param name="material"></param>
    /// <param name="imageType"></param>
    public static Image SetConcise(this Image image, Color color, Sprite sprite = null, Material material = null, Image.Type type = Image.Type.Simple)
    {
        // All four properties are overwritten, so leaving sprite or material at their null
        // defaults clears any previous value.
        image.color = color;
        image.sprite = sprite;
        image.material = material;
        image.type = type;
        return image;
    }
    /// <summary>
    /// Concisely sets image properties using an ImageRef
    /// </summary>
    /// <param name="image"></param>
    /// <param name="imageRef"></param>
    public static void SetConcise(this Image image, IImage imageRef)
    {
        // The sprite is looked up by imageRef.ID through MainManager.ResourceManager. The material
        // is cleared and the type is forced to Simple whatever they were before.
        image.color = imageRef.Color.ToColor();
        image.sprite = MainManager.ResourceManager.GetImage(imageRef.ID);
        image.material = null;
        image.type = Image.Type.Simple;
    }

    /// <summary>
    /// Concisely sets image properties using an ImageRef, with the ability to override the ImageRef color.
    /// </summary>
    /// <param name="image"></param>
    /// <param name="imageRef"></param>
    /// <param name="overrideColor"></param>
    public static void SetConcise(this Image image, IImage imageRef, Color overrideColor)
    {
        // Same as the IImage overload, except imageRef's own colour is ignored in favour of
        // overrideColor.
        image.color = overrideColor;
        image.sprite = MainManager.ResourceManager.GetImage(imageRef.ID);
        image.material = null;
        image.type = Image.Type.Simple;
    }
    /// <summary>
    /// Concisely sets all properties for a rich text control
    /// </summary>
    /// <param name="textScript"></param>
    /// <param name="text"></param>
    /// <param name="font"></param>
    /// <param name="fontSize"></param>
    /// <param name="alignment"></param>
    public static void SetConcise(this UnityEngine.UI.Text textScript, string text, Font font, int fontSize = 12, TextAnchor alignment = TextAnchor.UpperLeft, HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap, VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate)
    {
        // All six settings are overwritten, so any parameter left at its default replaces the
        // control's previous value.
        textScript.text = text;
        textScript.font = font;
        textScript.fontSize = fontSize;
        textScript.alignment = alignment;
        textScript.horizontalOverflow = horizontalOverflow;
        textScript.verticalOverflow = verticalOverflow;
    }
    public static void SetConcise(
        this LayoutElement layoutElement,
        float minWidth = 0,
        float minHeight = 0,
        float preferredWidth = 0,
        float preferredHeight = 0,
        float flexibleWidth = 0,
        float flexibleHeight = 0
        )
    {
        // Forwards with ignoreLayout set to false. Sizes that are not passed become 0 and
        // overwrite earlier values.
        SetConcise(layoutElement, false, minWidth, minHeight, preferredWidth, preferredHeight, flexibleWidth, flexibleHeight);
    }
    public static void SetConcise(
        this LayoutElement layoutElement,
        bool ignoreLayout,
        float minWidth = 0,
        float minHeight = 0,
        float preferredWidth = 0,
        float preferredHeight = 0,
        float flexibleWidth = 0,
        float flexibleHeight = 0
        )
    {
        // Every field is assigned, with no way to leave one unchanged.
        layoutElement.ignoreLayout = ignoreLayout;
        layoutElement.minWidth = minWidth;
        layoutElement.minHeight = minHeight;
        layoutElement.preferredWidth = preferredWidth;
        layoutElement.preferredHeight = preferredHeight;
        layoutElement.flexibleWidth = flexibleWidth;
        layoutElement.flexibleHeight = flexibleHeight;
    }
    public static void SetConcise(
        this VerticalLayoutGroup layoutGroup,
        RectOffset padding = null,
        TextAnchor childAlignment = TextAnchor.UpperLeft,
        bool childForceExpandWidth = true,
        bool childForceExpandHeight = true,
        bool childControlWidth = true,
        bool childControlHeight = true,
        float spacing = 0
        )
    {
        // A null padding is replaced by a new RectOffset with zero on all sides, so the group's
        // earlier padding is not kept.
        layoutGroup.padding = padding == null ? new RectOffset() : padding;
        layoutGroup.childAlignment = childAlignment;
        layoutGroup.childForceExpandWidth = childForceExpandWidth;
        layoutGroup.childForceExpandHeight = childForceExpandHeight;
        layoutGroup.childControlWidth = childControlWidth;
        layoutGroup.childControlHeight = childControlHeight;
        layoutGroup.spacing = spacing;
    }
    public static void SetConcise(
        this HorizontalLayoutGroup layoutGroup,
        RectOffset padding = null,
        TextAnchor childAlignment = TextAnchor.UpperLeft,
        bool childForceExpandWidth = true,
        bool childForceExpandHeight = true,
        bool childControlWidth = true,
        bool childControlHeight = true,
        float spacing = 0
        )
    {
        // As in the vertical overload, a null padding becomes an all-zero RectOffset.
        layoutGroup.padding = padding == null ? new RectOffset() : padding;
        layoutGroup.childAlignment = childAlignment;
        layoutGroup.childForceExpandWidth = childForceExpandWidth;
        layoutGroup.childForceExpandHeight = childForceExpandHeight;
        layoutGroup.childControlWidth = childControlWidth;
        layoutGroup.childControlHeight = childControlHeight;
        layoutGroup.spacing = spacing;
    }
    public static void SetConcise(
        this GridLayoutGroup layoutGroup,
        Vector2 cellSize = default(Vector2),
        Vector2 spacing = default(Vector2),
        GridLayoutGroup.Corner startCorner = GridLayoutGroup.Corner.UpperLeft,
        GridLayoutGroup.Axis startAxis = GridLayoutGroup.Axis.Horizontal,
        TextAnchor childAlignment = TextAnchor.UpperLeft,
        GridLayoutGroup.Constraint constraint = GridLayoutGroup.Constraint.Flexible,
        int constraintCount = 2
        )
    {
        // By default cellSize and spacing are zero vectors. constraintCount only affects the
        // layout when constraint is a fixed column or row count.
        layoutGroup.cellSize = cellSize;
        layoutGroup.spacing = spacing;
        layoutGroup.startCorner = startCorner;
        layoutGroup.startAxis = startAxis;
        layoutGroup.childAlignment = childAlignment;
        layoutGroup.constraint = constraint;
        layoutGroup.constraintCount = constraintCount;
    }
    public static void SetConcise(
        this ContentSizeFitter contentSizeFitter,
        ContentSizeFitter.FitMode horizontalFit = ContentSizeFitter.FitMode.Unconstrained,
        ContentSizeFitter.FitMode verticalFit = ContentSizeFitter.FitMode.Unconstrained
        )
    {
        contentSizeFitter.horizontalFit = horizontalFit;
        contentSizeFitter.verticalFit = verticalFit;
    }
    /// <summary>
    /// Builds the tooltip from the title followed by up to three sections, each after a blank line:
    /// the description in a fixed colour, the action's Tooltip, and a help-topic link. A section is
    /// skipped when its source is null or empty.
    /// </summary>
    public static LazyText TooltipText(this CharacterActionView action)
    {
        LazyText tooltip = action.Title;
        LazyText description = action.Description;
        if (description != null && !description.IsEmpty)
        {
            // UIFactory._TextFixedColor.ToHex() gives RRGGBB without alpha, so the tag reads
            // "<color=#RRGGBB>".
            tooltip.Append(Environment.NewLine + Environment.NewLine + "<color=#" + UIFactory._TextFixedColor.ToHex() + ">", description, "</color>");
        }
        // The Tooltip is added only when its ToString() result is non-empty.
        if (action.Tooltip != null && action.Tooltip.ToString().Length > 0)
        {
            tooltip.Append("\n\n");
            tooltip.Append(action.Tooltip);
        }
        if (action.HelpTopic != null)
        {
            // The link target is the raw HelpTopic, and the visible title comes from the
            // Parameters key "Link.<topic>.Title"; for example, a topic "Trade" reads
            // "Link.Trade.Title".
            tooltip.Append("\n\n", "<helptext>See Topic: <link=\"", action.HelpTopic, "\">", Parameters.GetString("Link." + action.HelpTopic + ".Title"), "</link> (Click to Read)</helptext>");
        }
        return tooltip;
    }
    /// <summary>
    /// Adds the description the same way as the action overload, but has no tooltip or help-topic
    /// sections.
    /// </summary>
    public static LazyText TooltipText(this DecisionView.ChoiceView choice)
    {
        LazyText tooltip = choice.Title;
        LazyText description = choice.Description;
        if (description != null && !description.IsEmpty)
        {
            tooltip.Append(Environment.NewLine + Environment.NewLine + "<color=#" + UIFactory._TextFixedColor.ToHex() + ">", description, "</color>");
        }
        return tooltip;
    }
}
