// Stand-in for TextMesh Pro (TMPro.TMP_Text, TextMeshProUGUI, TMP_FontAsset, alignment and overflow options):
// a text graphic without a renderer; it shows its text (rich-text tags removed) to the player and estimates
// its preferred size and bounds from character counts, font size, spacing and margins.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, MidlineLeft, MidlineJustified, BottomLeft, Bottom, BottomRight }

    public enum TextOverflowModes { Overflow, Ellipsis, Truncate }

    public partial class TMP_FontAsset : UnityEngine.Object { }

    public partial class TMP_Text : MaskableGraphic, IShownText, ILayoutSize
    {
        string shown = "";

        public virtual string text { get => shown; set => shown = value ?? ""; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public float characterSpacing { get; set; }
        public float wordSpacing { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public TextOverflowModes overflowMode { get; set; }
        public bool richText { get; set; } = true;
        /// <summary>Left, top, right, bottom.</summary>
        public Vector4 margin { get; set; }

        public void SetText(string sourceText) => text = sourceText;

        string IShownText.ShownText => text;

        float Width => rectTransform.rect.width;

        /// <summary>The text's size when wrapped at a width (0: unwrapped) at a font size, margins not included.</summary>
        Vector2 Measure(string s, float width, float size)
        {
            var inside = width <= 0f ? 0f : Math.Max(0.001f, width - margin.x - margin.z);
            return TextSize.Measure(s, size, inside, characterSpacing, wordSpacing);
        }

        float PreferredSize => enableAutoSizing ? fontSizeMax : fontSize;

        public float preferredWidth => Measure(text, 0f, PreferredSize).x;
        public float preferredHeight => Measure(text, Width, PreferredSize).y;

        public Vector2 GetPreferredValues() => new(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(float width, float height) => Measure(text, width, PreferredSize);
        public Vector2 GetPreferredValues(string text, float width, float height) => Measure(text, width, PreferredSize);

        /// <summary>The box of the drawn text in local space; auto-sizing shrinks the font until it fits.</summary>
        public Bounds bounds
        {
            get
            {
                var r = rectTransform.rect;
                var size = PreferredSize;
                var drawn = Measure(text, r.width, size);
                while (enableAutoSizing && size > fontSizeMin && (drawn.y > r.height - margin.y - margin.w || drawn.x > r.width - margin.x - margin.z))
                    drawn = Measure(text, r.width, size = Math.Max(fontSizeMin, size - 1f));
                return new Bounds(r.center, new Vector3(drawn.x, drawn.y, 0f));
            }
        }
    }

    public partial class TextMeshProUGUI : TMP_Text { }
}
