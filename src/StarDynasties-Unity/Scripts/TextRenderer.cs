/*
 * Shows a LazyText or plain string in the game's markup as TextMeshPro rich text, with link
 * underlines, tooltips and codex navigation on click. InitializeTextRenderer sets style and link
 * mode, then SetText or SetTextExt stores a source and calls Render. Render translates the markup,
 * adds underline tags, closes cut-off links, pushes the result to TextMeshPro, sizes the container
 * and attaches the click handler and tooltip. Update re-renders when a TextValueProvider's string
 * changes. Tooltip text is built only when the tooltip asks for it: the codex topic of the hovered
 * link, else the backing tooltip.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>What the links of a text do: nothing, show their tooltip, or also open what they point at when clicked.</summary>
public enum TextLinkMode
{
    /// <summary>
    /// Render adds no underlines and GetTooltipText does no link lookup in this mode.
    /// </summary>
    Inactive,
    Active,
    /// <summary>
    /// Links are underlined and give topic tooltips, but no click handler is added, since Render
    /// adds one only in Active mode.
    /// </summary>
    TooltipOnly
}

/// <summary>
/// The front-end's text: a TextMeshProUGUI inside a container object (which carries the layout element and the
/// optional background), showing a LazyText with the game's markup, with its links and tooltips.
/// </summary>
internal class TextRenderer : TextMeshProUGUI
{
    public class FontConfig
    {
        public int FontSize;
        public int MinimumPixelHeight;
    }

    /// <summary>
    /// Built once from every TextType value, so SetTextType and Render find an entry for any
    /// defined type.
    /// </summary>
    public static readonly Dictionary<TextType, FontConfig> FontConfigMap = CreateFontConfigMap();

    /// <summary>
    /// Null unless made by CreateWithinContainer; ContainerObject then falls back to this object.
    /// </summary>
    private GameObject Container;
    private GameManager GameManager;
    private TooltipController TooltipController;
    private PointerClickHandler LinkClickHandler;
    private LazyText Source;
    private string RawText;
    private LazyText BackingTooltip;
    private Color? UnderlineColor;
    private TextLinkMode LinkMode;
    private bool FitToContent;
    private LazyText Provider;
    /// <summary>
    /// The provider's string last seen; Update re-renders only when it differs.
    /// </summary>
    private string ProvidedText;

    public GameObject ContainerObject => Container != null ? Container : gameObject;
    public LayoutElement ContainerLayoutElement => ContainerObject.GetAddComponent<LayoutElement>();
    public TextType TextType { get; private set; }
    public EntityDragHandler DragHandler { get; private set; }
    /// <summary>Links cut off by truncation keep their closing tag.</summary>
    public bool FixTruncatedLinks { get; set; }
    /// <summary>
    /// A new text from Source, else RawText, else the empty string.
    /// </summary>
    public LazyText CloneText => Source == null ? LazyText.Get(RawText ?? string.Empty) : LazyText.Get(Source);

    /// <summary>A text evaluated again every frame; the renderer shows its latest value.</summary>
    public LazyText TextValueProvider
    {
        get { return Provider; }
        // Clearing the last value makes the next Update render the new provider even if its string
        // matches the old one.
        set { Provider = value; ProvidedText = null; }
    }

    public static TextRenderer CreateWithinContainer(GameObject parent, Color? backgroundColor = null)
    {
        GameObject container = UIFactory.CreateEmpty("Text Container", parent);
        container.AddComponent<LayoutElement>();
        if (backgroundColor.HasValue)
        {
            UIFactory.AddTextBackground(container, backgroundColor);
        }
        TextRenderer textRenderer = UIFactory.CreateWithComponent<TextRenderer>("Text", container);
        UIFactory.SetCustomStretch(textRenderer.gameObject);
        textRenderer.Container = container;
        return textRenderer;
    }

    /// <summary>
    /// Where both names of a parameter are given, the later alias wins because it is tried first
    /// with ??; colour falls back to textColor, then the normal text colour.
    /// </summary>
    public void InitializeTextRenderer(GameManager gameManager = null, TextType textType = default(TextType),
        TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft, LazyText text = null, TextLinkMode textLinkMode = TextLinkMode.Inactive,
        Color? textColor = null, LazyText tooltip = null, bool fitToContent = false, Color? underlineColor = null,
        // other names callers give the same parameters
        TextType? type = null, TextAlignmentOptions? textAlignmentOptions = null, LazyText string_ = null, TextLinkMode? linkMode = null, Color? color = null)
    {
        GameManager = gameManager;
        SetTextType(type ?? textType);
        this.alignment = textAlignmentOptions ?? alignment;
        LinkMode = linkMode ?? textLinkMode;
        this.color = color ?? textColor ?? UIFactory._TextNormalColor;
        FitToContent = fitToContent;
        UnderlineColor = underlineColor;
        // The drag handler is made once and reused by later calls; it is set up only in Active
        // mode with a GameManager.
        if (GameManager != null && LinkMode == TextLinkMode.Active)
        {
            if (DragHandler == null)
            {
                DragHandler = gameObject.AddComponent<EntityDragHandler>();
            }
            DragHandler.InitializeEntityDragHandler(GameManager);
        }
        // A null tooltip keeps any tooltip set before.
        if (tooltip != null)
        {
            BackingTooltip = tooltip;
        }
        // Without new text, the current source is still rendered again so the new type, colour and
        // link mode apply to it.
        if ((string_ ?? text) != null)
        {
            SetText(string_ ?? text);
        }
        else
        {
            Render();
        }
    }

    public void SetTextType(TextType textType)
    {
        TextType = textType;
        fontSize = FontConfigMap[textType].FontSize;
    }

    public void DisableAutoSizing()
    {
        enableAutoSizing = false;
        fontSize = FontConfigMap[TextType].FontSize;
    }

    public void SetText(LazyText text, TextLinkMode? linkMode = null)
    {
        // A null mode keeps the current one.
        LinkMode = linkMode ?? LinkMode;
        Source = text;
        RawText = null;
        Render();
    }

    public void SetText(LazyText text, Color textColor)
    {
        color = textColor;
        SetText(text);
    }

    public void SetTextExt(string value)
    {
        Source = null;
        RawText = value;
        Render();
    }

    public void SetBackingTooltipText(LazyText tooltip)
    {
        BackingTooltip = tooltip;
        UpdateTooltip();
    }

    public void SetTooltip(LazyText tooltip)
    {
        SetBackingTooltipText(tooltip);
    }

    public void HideTooltip()
    {
        if (TooltipController != null)
        {
            TooltipController.Hide();
        }
    }

    private void Update()
    {
        if (Provider != null)
        {
            // Evaluates the provider every frame; SetText then evaluates it again inside Render.
            string provided = Provider.ToString();
            if (provided != ProvidedText)
            {
                ProvidedText = provided;
                SetText(Provider);
            }
        }
    }

    /// <summary>Turns the game's markup into rich text and shows it.</summary>
    private void Render()
    {
        // Source wins over RawText; SetText and SetTextExt each clear the other.
        string source = Source != null ? Source.ToString() : RawText ?? string.Empty;
        string rendered;
        using (TextBuilder builder = TextBuilder.Get())
        {
            builder.Append(source);
            // Help tooltips are kept when there is no GameManager.
            MarkupTranslator.Modify(builder, GameManager == null || GameManager.ShowHelpTooltips);
            rendered = builder.ToString();
        }
        if (UnderlineColor.HasValue && LinkMode != TextLinkMode.Inactive)
        {
            // Closing tags are changed first, so each link ends up as "<link=a><u
            // color=#…>text</u></link>"; the search restarts after each opening tag because
            // insertions lengthen the string.
            rendered = rendered.Replace("</link>", "</u></link>");
            for (int start = rendered.IndexOf("<link=", StringComparison.Ordinal); start >= 0; start = rendered.IndexOf("<link=", start + 1, StringComparison.Ordinal))
            {
                int end = rendered.IndexOf('>', start) + 1;
                rendered = rendered.Insert(end, "<u color=#" + UnderlineColor.Value.ToHex() + ">");
            }
        }
        // An opening tag after the last closing one means truncation cut a link, e.g. "<link=a>Lo"
        // becomes "<link=a>Lo</link>".
        if (FixTruncatedLinks && rendered.LastIndexOf("<link=", StringComparison.Ordinal) > rendered.LastIndexOf("</link>", StringComparison.Ordinal))
        {
            rendered += "</link>";
        }
        text = rendered;
        // Fills textInfo now, so the link count and preferred size below reflect the new text.
        ForceMeshUpdate();
        if (FitToContent)
        {
            // The height never drops below the type's minimum, e.g. 19 pixels for a 14-point font.
            ContainerLayoutElement.preferredHeight = Math.Max(GetPreferredValues(rectTransform.rect.width, 0f).y, FontConfigMap[TextType].MinimumPixelHeight);
        }
        // Only a text with a link takes clicks; any other leaves them to what it lies on.
        if (LinkMode == TextLinkMode.Active && GameManager != null && LinkClickHandler == null && textInfo.linkCount > 0)
        {
            // Added once and never removed; if later text has no links, OnPointerClicked simply
            // finds none.
            LinkClickHandler = gameObject.AddComponent<PointerClickHandler>();
            LinkClickHandler.PointerClicked += OnPointerClicked;
        }
        UpdateTooltip();
    }

    /// <summary>The target of the link drawn under the screen point (TextMeshPro's link lookup), or null.</summary>
    private string LinkAt(Vector3 screenPoint)
    {
        int index = TMP_TextUtilities.FindIntersectingLink(this, screenPoint, null);
        return index < 0 ? null : textInfo.linkInfo[index].GetLinkID();
    }

    private LazyText GetTooltipText()
    {
        // Looks up the link under the mouse at the moment the tooltip is built, so one tooltip
        // serves every link of the text.
        string link = LinkMode == TextLinkMode.Inactive ? null : LinkAt(Input.mousePosition);
        string topicText = link == null ? null : CodexWindowController.GetTopicTooltipText(link, LinkMode == TextLinkMode.Active);
        // A link's topic text takes precedence over the backing tooltip.
        return topicText != null ? LazyText.Get(topicText) : BackingTooltip;
    }

    private void UpdateTooltip()
    {
        if (GameManager == null)
        {
            return;
        }
        // With nothing to show, an existing tooltip is cleared rather than left stale.
        if (BackingTooltip == null && (LinkMode == TextLinkMode.Inactive || textInfo.linkCount == 0))
        {
            if (TooltipController != null)
            {
                TooltipController.ClearTooltip(gameObject);
            }
            return;
        }
        if (TooltipController == null)
        {
            TooltipController = gameObject.AddComponent<TooltipController>();
            TooltipController.InitializeTooltipController(GameManager);
        }
        // Passes the method, not a text, so the hovered link is looked up when the tooltip opens.
        TooltipController.SetTooltipText(gameObject, GetTooltipText);
    }

    private void OnPointerClicked(object sender, PointerEventData eventData)
    {
        string link = LinkAt(eventData.position);
        // Only links that name a codex topic navigate; others are ignored.
        if (link != null && CodexWindowController.GetTopicTooltipText(link) != null)
        {
            HideTooltip();
            GameManager.Codex.NavigateTo(link);
        }
    }

    private static Dictionary<TextType, FontConfig> CreateFontConfigMap()
    {
        var map = new Dictionary<TextType, FontConfig>();
        foreach (TextType textType in Enum.GetValues(typeof(TextType)))
        {
            int size = FontSizeFor(textType.ToString());
            // The minimum height is 1.3 times the point size rounded up, e.g. 14 gives 19 and 24
            // gives 32.
            map[textType] = new FontConfig { FontSize = size, MinimumPixelHeight = (int)Math.Ceiling(size * 1.3f) };
        }
        return map;
    }

    /// <summary>The point size a text type's name implies.</summary>
    private static int FontSizeFor(string name)
    {
        // Checks run in order and the first match wins: "SmallHeader" gets 12, not 18, and
        // "HeaderBig" gets 24.
        if (name.Contains("Tiny")) return 10;
        if (name.Contains("Small") || name.Contains("Help")) return 12;
        if (name.Contains("Big") || name.Contains("Display") || name.Contains("MenuHeader") || name.Contains("Primary")) return 24;
        if (name.Contains("Title") || name.Contains("Head") || name == "H1" || name == "H2") return 18;
        return 14;
    }
}
