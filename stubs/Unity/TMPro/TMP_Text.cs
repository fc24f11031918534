// Stand-in for TextMesh Pro (TMPro.TMP_Text, TextMeshProUGUI, TMP_FontAsset, alignment and overflow options,
// TMP_TextInfo's links, TMP_TextUtilities.FindIntersectingLink): a text graphic without a renderer; it shows its
// text (rich-text tags removed) to the player and estimates its preferred size and bounds from character counts,
// font size, spacing and margins, and from the same estimate where each character, so each link, is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Options are numbered from 0 here. In TextMesh Pro each option combines horizontal and
    /// vertical flag values, so stored or cast numbers do not carry over.
    /// </summary>
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, MidlineLeft, MidlineJustified, BottomLeft, Bottom, BottomRight }

    public enum TextOverflowModes { Overflow, Ellipsis, Truncate }

    public partial class TMP_FontAsset : UnityEngine.Object { }

    public partial class TMP_Text : MaskableGraphic, IShownText, ILayoutSize, IShownWords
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
        /// <summary>
        /// This is kept but never read, so text is laid out and measured in full. TextMesh Pro
        /// would cut it off or end it with an ellipsis.
        /// </summary>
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

        /// <summary>The font size drawn in the rectangle, and the drawn text's size: auto-sizing shrinks the font until it fits.</summary>
        float DrawnSize(Rect r, out Vector2 drawn)
        {
            var size = PreferredSize;
            drawn = Measure(text, r.width, size);
            while (enableAutoSizing && size > fontSizeMin && (drawn.y > r.height - margin.y - margin.w || drawn.x > r.width - margin.x - margin.z))
                drawn = Measure(text, r.width, size = Math.Max(fontSizeMin, size - 1f));
            return size;
        }

        /// <summary>The box of the drawn text in local space.</summary>
        public Bounds bounds
        {
            get
            {
                var r = rectTransform.rect;
                DrawnSize(r, out var drawn);
                return new Bounds(r.center, new Vector3(drawn.x, drawn.y, 0f));
            }
        }

        /// <summary>Where the shown text's characters are drawn, in local space: the plain text (tags removed), and for each
        /// character its line and its left and right edges; lines wrap as TextSize measures them and are aligned in the
        /// rectangle less the margins.</summary>
        internal sealed class Layout
        {
            internal string plain;
            internal int[] line;
            internal float[] left, right;
            /// <summary>The top of the first line and the height of each (lines go down).</summary>
            internal float top, lineHeight;
        }

        internal Layout Lay()
        {
            var r = rectTransform.rect;
            var size = DrawnSize(r, out _);
            var width = r.width <= 0f ? 0f : Math.Max(0.001f, r.width - margin.x - margin.z);
            float glyph = size * (0.5f + characterSpacing / 100f), space = glyph + size * wordSpacing / 100f;
            var plain = TextSize.Plain(text);
            var lay = new Layout { plain = plain, line = new int[plain.Length], left = new float[plain.Length], right = new float[plain.Length], lineHeight = size * 1.2f };
            var widths = new List<float>();
            int i = 0, l = 0;
            var x = 0f;
            void Place(float w) { (lay.line[i], lay.left[i], lay.right[i]) = (l, x, x + w); x += w; i++; }
            var paragraphs = plain.Split('\n');
            for (var p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0) { Place(0f); widths.Add(x); l++; x = 0f; }
                var words = paragraphs[p].Split(' ');
                for (var w = 0; w < words.Length; w++)
                {
                    var wordWidth = words[w].Count(c => c != '\r') * glyph;
                    if (x > 0f && width > 0f && x + space + wordWidth > width) { widths.Add(x); l++; x = 0f; }
                    if (w > 0) Place(x > 0f ? space : 0f);
                    foreach (var c in words[w]) Place(c == '\r' ? 0f : glyph);
                }
            }
            widths.Add(x);
            float areaLeft = r.xMin + margin.x, areaRight = r.xMax - margin.z, areaTop = r.yMax - margin.y, areaBottom = r.yMin + margin.w;
            var height = widths.Count * lay.lineHeight;
            lay.top = alignment switch
            {
                TextAlignmentOptions.TopLeft or TextAlignmentOptions.Top or TextAlignmentOptions.TopRight => areaTop,
                TextAlignmentOptions.BottomLeft or TextAlignmentOptions.Bottom or TextAlignmentOptions.BottomRight => areaBottom + height,
                _ => (areaTop + areaBottom + height) / 2f,
            };
            for (var c = 0; c < plain.Length; c++)
            {
                var lineWidth = widths[lay.line[c]];
                var offset = alignment switch
                {
                    TextAlignmentOptions.Top or TextAlignmentOptions.Center or TextAlignmentOptions.Bottom => (areaLeft + areaRight - lineWidth) / 2f,
                    TextAlignmentOptions.TopRight or TextAlignmentOptions.Right or TextAlignmentOptions.BottomRight => areaRight - lineWidth,
                    _ => areaLeft,
                };
                lay.left[c] += offset;
                lay.right[c] += offset;
            }
            return lay;
        }

        static readonly Regex Tag = new("<[^<>]+>"), LinkTag = new("^<link(?:=\"?([^\">]*)\"?)?>$");

        /// <summary>TextMesh Pro rebuilds its text info here; this one reads it from the text each time, so it has nothing to do.</summary>
        public void ForceMeshUpdate() { }

        /// <summary>The links of the shown text (as TextMesh Pro parses link tags): each with its id and the characters of its text.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                var open = new Stack<(string id, int first)>();
                var removed = 0;
                // Link tags are read even when richText is off. TextMesh Pro then shows tags as
                // plain text and finds no links.
                foreach (Match tag in Tag.Matches(text))
                {
                    var at = tag.Index - removed;
                    removed += tag.Length;
                    if (LinkTag.Match(tag.Value) is { Success: true } link) open.Push((link.Groups[1].Value, at));
                    else if (tag.Value == "</link>" && open.Count > 0)
                    {
                        var (id, first) = open.Pop();
                        links.Add(new TMP_LinkInfo { id = id, linkTextfirstCharacterIndex = first, linkTextLength = at - first });
                    }
                }
                return new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
            }
        }

        /// <summary>The local rectangles in which the characters from first (count of them) are drawn, one a line.</summary>
        internal static IEnumerable<Rect> Spans(Layout lay, int first, int count)
        {
            for (var c = first; c < first + count && c < lay.plain.Length;)
            {
                var end = c;
                while (end + 1 < first + count && end + 1 < lay.plain.Length && lay.line[end + 1] == lay.line[c]) end++;
                var top = lay.top - lay.line[c] * lay.lineHeight;
                yield return Rect.MinMaxRect(lay.left[c], top - lay.lineHeight, lay.right[end], top);
                c = end + 1;
            }
        }

        /// <summary>The player points at words of the text: the world point in the middle of where they are first drawn (after
        /// the words given as after, when given; all the text when words is null), or null if the text does not show them.</summary>
        Vector3? IShownWords.PointOf(string words, string after)
        {
            var lay = Lay();
            var flat = new StringBuilder();
            var at = new List<int>();
            for (var c = 0; c < lay.plain.Length; c++)
            {
                var ch = lay.plain[c];
                if (char.IsWhiteSpace(ch))
                {
                    if (flat.Length == 0 || flat[^1] == ' ') continue;
                    ch = ' ';
                }
                flat.Append(ch);
                at.Add(c);
            }
            var shown = flat.ToString().TrimEnd();
            if (shown.Length == 0) return null;
            var from = 0;
            if (after != null)
            {
                var context = Regex.Match(shown, Words(after));
                if (!context.Success) return null;
                from = context.Index + context.Length;
            }
            var found = words == null ? Match.Empty : new Regex(Words(words)).Match(shown, from);
            if (words != null && !found.Success) return null;
            var (first, last) = words == null ? (0, shown.Length - 1) : (found.Index, found.Index + found.Length - 1);
            var span = Spans(lay, at[first], at[last] - at[first] + 1).First();
            return rectTransform.TransformPoint(new Vector3(span.center.x, span.center.y, 0f));
        }

        /// <summary>A pattern for the words as whole words.</summary>
        static string Words(string words) => @"(?<!\w)" + Regex.Escape(words) + @"(?!\w)";
    }

    /// <summary>What TextMesh Pro knows of a text once drawn; here its links.</summary>
    public partial class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();
        public int linkCount;
    }

    /// <summary>A link of a text: its id and the characters of its text.</summary>
    public partial struct TMP_LinkInfo
    {
        /// <summary>
        /// These can be read only from inside. In TextMesh Pro they are public fields, and
        /// GetLinkText gives the link's text.
        /// </summary>
        internal string id;
        internal int linkTextfirstCharacterIndex, linkTextLength;

        public string GetLinkID() => id;
    }

    public static partial class TMP_TextUtilities
    {
        /// <summary>The index (in the text's link info) of the link drawn under the screen position, or -1. The camera is
        /// null for an overlay canvas, whose world is the screen (the client's canvases are all overlays).</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            // The camera is ignored and the position is taken as a world point. TextMesh Pro
            // projects a screen point through a given camera.
            var local = (Vector2)text.rectTransform.InverseTransformPoint(position);
            var links = text.textInfo.linkInfo;
            var lay = text.Lay();
            for (var i = 0; i < links.Length; i++)
                if (TMP_Text.Spans(lay, links[i].linkTextfirstCharacterIndex, links[i].linkTextLength).Any(span => span.Contains(local))) return i;
            return -1;
        }
    }

    public partial class TextMeshProUGUI : TMP_Text { }
}
