/*
 * Builds Unity UI objects and configures each in one call: empty objects with a RectTransform,
 * parented with their local values kept and put on the parent's layer, then layout groups, layout
 * elements, fitters, backgrounds and borders. The palette, sprites, materials and font are read
 * once, when the class is first used, and held in static fields. The position helpers all go
 * through SetPosition, which pins anchors and pivot to one point of the parent, and SetSize, where
 * a negative width or height keeps the current one.
 */
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the interface: UI objects with a RectTransform under a parent, their layout components, their place and
/// size against the parent, and the standard colours, sprites and materials.
/// </summary>
internal static class UIFactory
{
    /// <summary>
    /// The one StandardSprites object, the only way to reach the private thick tooltip border from
    /// outside.
    /// </summary>
    public static readonly StandardSprites Instance = new StandardSprites();

    // Standard colours: the game's palette
    public static readonly Color _TextNormalColor = ColorLibrary.TextNormal.ToColor();
    /// <summary>
    /// Color is a struct, so each of these is a copy of the ColorLibrary value taken when UIFactory
    /// is first initialised.
    /// </summary>
    public static readonly Color _TextFixedColor = ColorLibrary.TextDarker.ToColor();
    public static readonly Color _TextInfoColor = ColorLibrary.Cyan.ToColor();
    public static readonly Color _TextLinkColor = ColorLibrary.TextTooltipped.ToColor();
    public static readonly Color _TextLoreColor = new Color(0.78f, 0.7f, 0.55f);
    public static readonly Color _TextBackgroundColor = new Color(0f, 0f, 0f, 0.35f);
    public static readonly Color _ZeroValue = ColorLibrary.TextDarker.ToColor();
    public static readonly Color _GeneralIconColor = ColorLibrary.UIHighlighted.ToColor();
    public static readonly Color _BorderColor = ColorLibrary.UIHighlighted.ToColor();
    public static readonly Color _ButtonColorNormal = ColorLibrary.Header.ToColor();
    public static readonly Color _ButtonColorHighlighted = ColorLibrary.UIHighlightedDarker.ToColor();
    public static readonly Color _ButtonColorPressed = ColorLibrary.UIHighlighted.ToColor();
    public static readonly Color _ButtonColorDisabled = ColorLibrary.Disabled.ToColor();
    public static readonly Color _ChoiceColorNormal = new Color(0f, 0f, 0f, 0.5f);
    /// <summary>
    /// Highlighted and pressed choices share an orange hue; pressed is the fainter of the two, at
    /// quarter opacity against half.
    /// </summary>
    public static readonly Color _ChoiceColorHighlighted = new Color(1f, 0.5f, 0f, 0.5f);
    public static readonly Color _ChoiceColorPressed = new Color(1f, 0.5f, 0f, 0.25f);
    public static readonly Color _ChoiceColorDisabled = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Private: reached only through AddGeneralBackground and AddTooltipBackground below.
    /// </summary>
    private static readonly Color GeneralBackgroundColor = ColorLibrary.Background.ToColor();
    private static readonly Color TooltipBackgroundColor = ColorLibrary.TextBox.ToColor();

    public const float _TitleHeight = 32f;
    public const float _TooltipDelayTime = 0.5f;
    public static readonly Vector2 _OffsetFromMousePosition = new Vector2(16f, -16f);

    // Art
    public static readonly Sprite _BorderSprite = Resources.Load<Sprite>("UI/Border");
    /// <summary>
    /// Resources.Load runs in the static initialiser; a missing asset leaves the field null rather
    /// than failing there.
    /// </summary>
    public static readonly Sprite _TooltipBorderSpriteThin = Resources.Load<Sprite>("UI/TooltipBorderThin");
    private static readonly Sprite _TooltipBorderSprite = Resources.Load<Sprite>("UI/TooltipBorder");
    public static readonly Sprite _ButtonSprite = Resources.Load<Sprite>("UI/Button");
    public static readonly Material _DarkBlur = Resources.Load<Material>("Materials/DarkBlur");
    public static readonly Material _NormalBlur = Resources.Load<Material>("Materials/NormalBlur");
    public static readonly Font _StandardFont = Resources.Load<Font>("Fonts/Standard");

    /// <summary>The tooltip borders, as the panels ask for them.</summary>
    public sealed class StandardSprites
    {
        public Sprite TooltipBorderSprite => _TooltipBorderSprite;
        public Sprite TooltipBorderSpriteThin => _TooltipBorderSpriteThin;
    }

    public static string InHighlightColor(string text)
    {
        // For example, Gold becomes <color=# followed by the colour's ToHex text, then
        // >Gold</color>. This is Unity rich text, so it shows coloured only where rich-text tags
        // are read.
        return "<color=#" + ColorLibrary.TextHighlighted.ToHex() + ">" + text + "</color>";
    }

    // Creating objects
    public static GameObject CreateEmpty(this GameObject parent)
    {
        return CreateEmpty("GameObject", parent);
    }

    public static GameObject CreateEmpty(string name = "GameObject", GameObject parent = null)
    {
        // A null name falls back to "GameObject". The RectTransform is given at creation, so the
        // object is a UI object from the start.
        var gameObject = new GameObject(name ?? "GameObject", typeof(RectTransform));
        if (parent != null)
        {
            // false keeps the local position, rotation and scale as they are instead of preserving
            // the world position, so the child lands relative to its new parent.
            gameObject.transform.SetParent(parent.transform, false);
            // The child takes the parent's layer, so culling masks and layer-filtered raycasts
            // treat it like its parent. Without a parent, the default layer stays.
            gameObject.layer = parent.layer;
        }
        return gameObject;
    }

    public static T CreateWithComponent<T>() where T : Component
    {
        // Named after the component type: CreateWithComponent<Image>() makes an object called
        // "Image".
        return CreateWithComponent<T>(typeof(T).Name, null);
    }

    public static T CreateWithComponent<T>(this GameObject parent) where T : Component
    {
        return CreateWithComponent<T>(typeof(T).Name, parent);
    }

    public static T CreateWithComponent<T>(string name, GameObject parent) where T : Component
    {
        return CreateEmpty(name, parent).AddComponent<T>();
    }

    // Layout components
    public static T AddLayoutGroup<T>(this GameObject gameObject, RectOffset padding = null, TextAnchor childAlignment = TextAnchor.UpperLeft,
        bool childForceExpandWidth = true, bool childForceExpandHeight = true, bool childControlWidth = true, bool childControlHeight = true,
        float spacing = 0f, bool? controlChildSize = null, bool? childForceExpand = null,
        // other names callers give the same settings
        bool? forceExpandWidth = null, bool? forceExpandHeight = null, bool? expandChildWidth = null, bool? expandChildHeight = null) where T : HorizontalOrVerticalLayoutGroup
    {
        T layoutGroup = gameObject.GetAddComponent<T>();
        layoutGroup.padding = padding ?? new RectOffset();
        layoutGroup.childAlignment = childAlignment;
        // Precedence for each axis: the shared childForceExpand beats forceExpandWidth, which
        // beats childForceExpandWidth. For example, childForceExpand: false with forceExpandWidth:
        // true gives false.
        layoutGroup.childForceExpandWidth = childForceExpand ?? forceExpandWidth ?? childForceExpandWidth;
        layoutGroup.childForceExpandHeight = childForceExpand ?? forceExpandHeight ?? childForceExpandHeight;
        // Control follows the same order: controlChildSize, then expandChildWidth/Height, then
        // childControlWidth/Height. The expandChild names feed control, not force-expand.
        layoutGroup.childControlWidth = controlChildSize ?? expandChildWidth ?? childControlWidth;
        layoutGroup.childControlHeight = controlChildSize ?? expandChildHeight ?? childControlHeight;
        layoutGroup.spacing = spacing;
        return layoutGroup;
    }

    public static LayoutElement AddLayoutElement(this GameObject gameObject)
    {
        // Passing -1f for minWidth picks the float overload, leaving every other size at its -1f
        // default.
        return AddLayoutElement(gameObject, -1f);
    }

    public static LayoutElement AddLayoutElement(this GameObject gameObject, float minWidth = -1f, float minHeight = -1f, float preferredWidth = -1f,
        float preferredHeight = -1f, float flexibleWidth = -1f, float flexibleHeight = -1f)
    {
        LayoutElement layoutElement = gameObject.GetAddComponent<LayoutElement>();
        layoutElement.SetConcise(minWidth, minHeight, preferredWidth, preferredHeight, flexibleWidth, flexibleHeight);
        return layoutElement;
    }

    public static LayoutElement AddLayoutElement(this GameObject gameObject, bool ignoreLayout = false, bool flexibleWidth = false)
    {
        // A true flexibleWidth becomes 1 and a false one -1f; every other size stays -1f.
        LayoutElement layoutElement = AddLayoutElement(gameObject, flexibleWidth: flexibleWidth ? 1f : -1f);
        // ignoreLayout takes the object out of its parent's layout group, which then neither
        // places nor sizes it.
        layoutElement.ignoreLayout = ignoreLayout;
        return layoutElement;
    }

    public static AspectRatioFitter AddAspectLayoutElement(this GameObject gameObject, float aspectRatio)
    {
        AspectRatioFitter fitter = gameObject.GetAddComponent<AspectRatioFitter>();
        // With WidthControlsHeight, the height follows the width as width / aspectRatio; for
        // example, ratio 2 and width 200 give height 100.
        fitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
        fitter.aspectRatio = aspectRatio;
        return fitter;
    }

    public static ContentSizeFitter AddContentSizeFitter(this GameObject gameObject,
        ContentSizeFitter.FitMode horizontalFit = ContentSizeFitter.FitMode.PreferredSize,
        ContentSizeFitter.FitMode verticalFit = ContentSizeFitter.FitMode.PreferredSize)
    {
        ContentSizeFitter fitter = gameObject.GetAddComponent<ContentSizeFitter>();
        fitter.SetConcise(horizontalFit, verticalFit);
        return fitter;
    }

    /// <summary>Lets clicks pass through a decoration to what is below it.</summary>
    public static CanvasGroup AddCanvasGroup(this GameObject gameObject)
    {
        CanvasGroup canvasGroup = gameObject.GetAddComponent<CanvasGroup>();
        // interactable false also turns off selectables on children, and blocksRaycasts false lets
        // pointer events fall through the whole subtree.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        return canvasGroup;
    }

    // Backgrounds and borders
    public static GameObject AddBorder(this GameObject gameObject, bool thin = false, Color? color = null)
    {
        // The border is a child named "Border" rather than a component on the object, and as a
        // child it is drawn after, and so over, its parent's own graphics.
        Image border = CreateWithComponent<Image>("Border", gameObject);
        // thin picks the thin tooltip border sprite, otherwise the standard one. Sliced keeps the
        // corners unstretched as the border fills any size.
        border.SetConcise(color ?? _BorderColor, thin ? _TooltipBorderSpriteThin : _BorderSprite, null, Image.Type.Sliced);
        // Keeps the border from catching clicks meant for the object under it.
        border.raycastTarget = false;
        // Keeps a layout group on the parent from treating the border as one more child to place.
        AddLayoutElement(border.gameObject, ignoreLayout: true);
        // The defaults stretch it over the whole parent with no offset.
        SetCustomStretch(border.gameObject);
        return border.gameObject;
    }

    public static void AddGeneralBackground(this GameObject gameObject)
    {
        // General backgrounds use the normal blur material and tooltips the dark one, each with
        // its own palette colour.
        gameObject.GetAddComponent<Image>().SetConcise(GeneralBackgroundColor, null, _NormalBlur);
    }

    public static void AddTooltipBackground(this GameObject gameObject)
    {
        gameObject.GetAddComponent<Image>().SetConcise(TooltipBackgroundColor, null, _DarkBlur);
    }

    public static void AddTextBackground(this GameObject gameObject, Color? color = null)
    {
        gameObject.GetAddComponent<Image>().color = color ?? _TextBackgroundColor;
    }

    // Places and sizes against the parent. Positions are the anchored position from the named point of the parent
    // (y grows upwards); a width or height below zero keeps the current one.
    public static void SetPositionInFixedParent(this GameObject gameObject, Rect rect)
    {
        // rect is measured from the parent's top left corner, y growing downwards
        SetPosition(gameObject, new Vector2(0f, 1f), rect.x, -rect.y, rect.width, rect.height);
    }

    /// <summary>
    /// Example: x 10 and y -20 put the object's top left corner 10 right of and 20 below the
    /// parent's top left, since y grows upwards.
    /// </summary>
    public static void SetPositionFromTopLeft(this GameObject gameObject, float x, float y, float width = -1f, float height = -1f)
    {
        SetPosition(gameObject, new Vector2(0f, 1f), x, y, width, height);
    }

    public static void SetPositionFromTopMiddle(this GameObject gameObject, float x, float y)
    {
        SetPosition(gameObject, new Vector2(0.5f, 1f), x, y, -1f, -1f);
    }

    public static void SetPositionFromTopRight(this GameObject gameObject, float x, float y, float width = -1f, float height = -1f)
    {
        SetPosition(gameObject, new Vector2(1f, 1f), x, y, width, height);
    }

    public static void SetPositionFromBottomLeft(this GameObject gameObject, float x, float y)
    {
        SetPosition(gameObject, new Vector2(0f, 0f), x, y, -1f, -1f);
    }

    public static void SetPositionFromBottomMiddle(this GameObject gameObject, float x, float y)
    {
        SetPosition(gameObject, new Vector2(0.5f, 0f), x, y, -1f, -1f);
    }

    public static void SetPositionFromBottomRight(this GameObject gameObject, float x, float y)
    {
        SetPosition(gameObject, new Vector2(1f, 0f), x, y, -1f, -1f);
    }

    public static void SetAtMidpoint(this GameObject gameObject, float x, float y)
    {
        SetPosition(gameObject, new Vector2(0.5f, 0.5f), x, y, -1f, -1f);
    }

    private static void SetPosition(GameObject gameObject, Vector2 point, float x, float y, float width, float height)
    {
        RectTransform rectTransform = GetRectTransform(gameObject);
        // Anchors and pivot all sit on one point, so anchoredPosition is the distance from that
        // point of the parent to the same point of the object, and sizeDelta is the object's full
        // size.
        rectTransform.anchorMin = point;
        rectTransform.anchorMax = point;
        rectTransform.pivot = point;
        rectTransform.anchoredPosition = new Vector2(x, y);
        SetSize(gameObject, width, height);
    }

    /// <summary>Stretches between anchors given as fractions of the parent, with no offset.</summary>
    public static void SetCustomStretch(this GameObject gameObject, float anchorMinX = 0f, float anchorMinY = 0f, float anchorMaxX = 1f, float anchorMaxY = 1f)
    {
        RectTransform rectTransform = GetRectTransform(gameObject);
        rectTransform.anchorMin = new Vector2(anchorMinX, anchorMinY);
        rectTransform.anchorMax = new Vector2(anchorMaxX, anchorMaxY);
        // Zero offsets put the edges exactly on the anchors, so the size follows the parent.
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }

    /// <summary>Stretches to keep rect's share of refRect (both measured from the top left, y downwards) as the parent resizes.</summary>
    public static void SetCustomStretch(this GameObject gameObject, Rect refRect, Rect rect)
    {
        // Example: refRect (0, 0, 200, 100) and rect (50, 25, 100, 50) give x anchors of 0.25 to
        // 0.75, and y anchors of 1 - 75/100 = 0.25 to 1 - 25/100 = 0.75. y is flipped because the
        // anchors grow upwards.
        SetCustomStretch(gameObject,
            (rect.xMin - refRect.xMin) / refRect.width, 1f - (rect.yMax - refRect.yMin) / refRect.height,
            (rect.xMax - refRect.xMin) / refRect.width, 1f - (rect.yMin - refRect.yMin) / refRect.height);
    }

    public static void SetSize(this GameObject gameObject, Vector2 size)
    {
        SetSize(gameObject, size.x, size.y);
    }

    /// <summary>Sets sizeDelta; a width or height below zero keeps the current one.</summary>
    public static void SetSize(this GameObject gameObject, float width, float height = -1f)
    {
        RectTransform rectTransform = GetRectTransform(gameObject);
        Vector2 size = rectTransform.sizeDelta;
        // sizeDelta is the size only when the anchors meet at one point. Between stretched anchors
        // it is how much the rect exceeds the anchor span: with a centred pivot and zero position,
        // -20 gives 10 of inset on each side.
        rectTransform.sizeDelta = new Vector2(width < 0f ? size.x : width, height < 0f ? size.y : height);
    }

    /// <summary>Sets the size of the rect itself, whatever the anchors.</summary>
    public static void SetSizeNew(this GameObject gameObject, float width, float height)
    {
        RectTransform rectTransform = GetRectTransform(gameObject);
        // SetSizeWithCurrentAnchors works out the sizeDelta the current anchors need, so the rect
        // ends up width by height even when stretched.
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

    private static RectTransform GetRectTransform(GameObject gameObject)
    {
        return gameObject.GetAddComponent<RectTransform>();
    }
}
