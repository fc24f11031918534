// Stand-in for Unity (UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage, Text): what a UI object draws,
// as property holders (no renderer); Text shows its text to the player and estimates its size.
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
    }

    public partial class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new(0f, 0f, 1f, 1f);
    }

    public partial class Text : MaskableGraphic, IShownText, ILayoutSize
    {
        string shown = "";

        public virtual string text { get => shown; set => shown = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        public float preferredWidth => TextSize.Measure(text, fontSize, 0f).x;
        public float preferredHeight => TextSize.Measure(text, fontSize, horizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0f).y;

        string IShownText.ShownText => TextSize.Plain(text);
    }

    /// <summary>The size of a text without a renderer: an average glyph is half the font size wide, a line 1.2 high.</summary>
    internal static class TextSize
    {
        static readonly Regex Tag = new("<[^<>]+>");

        internal static string Plain(string text) => text == null ? "" : Tag.Replace(text, "");

        /// <summary>Width of the widest line and height of all lines, wrapping words at maxWidth if it is above 0.</summary>
        internal static Vector2 Measure(string text, float fontSize, float maxWidth, float characterSpacing = 0f, float wordSpacing = 0f)
        {
            // This is a guess, not Unity's font metrics: at size 20 with no spacing a glyph is 10
            // wide, so "ab cd" measures 50 by 24.
            float glyph = fontSize * (0.5f + characterSpacing / 100f), space = glyph + fontSize * wordSpacing / 100f;
            float widest = 0f;
            var lines = 0;
            foreach (var paragraph in Plain(text).Replace("\r", "").Split('\n'))
            {
                float line = 0f;
                lines++;
                foreach (var word in paragraph.Split(' '))
                {
                    var w = word.Length * glyph;
                    if (line > 0f && maxWidth > 0f && line + space + w > maxWidth) { widest = Math.Max(widest, line); line = 0f; lines++; }
                    line += (line > 0f ? space : 0f) + w;
                }
                widest = Math.Max(widest, line);
            }
            return string.IsNullOrEmpty(text) ? Vector2.zero : new Vector2(widest, lines * fontSize * 1.2f);
        }
    }
}
