// Stand-in for the Star Dynasties engine: appends of values with their markup (positive, negative, neutral, colour-coded
// by sign, signed, or in a given colour); the front-end's MarkupTranslator turns the tags into colours.
using System.Globalization;
using Telmetra.StarDynasties.Engine.Text.Mokens;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Text
{
    public static partial class LazyTextAppendFormattedExtensions
    {
        public static LazyText AppendPositive(this LazyText text, params object[] parts) => text.AppendTagged(MarkupTags.Positive, parts);

        public static LazyText AppendNegative(this LazyText text, params object[] parts) => text.AppendTagged(MarkupTags.Negative, parts);

        public static LazyText AppendNeutral(this LazyText text, object value) => text.AppendTagged(MarkupTags.Neutral, value);

        /// <summary>The value with the given number of decimals and a suffix (e.g. "%"), as a neutral value.</summary>
        public static LazyText AppendNeutral(this LazyText text, double value, int decimals, string suffix = null) => text.AppendTagged(MarkupTags.Neutral, Format(value, "N" + decimals), suffix);

        /// <summary>The value in the colour of its sign.</summary>
        public static LazyText AppendColorCoded(this LazyText text, double value, string suffix = null) => text.AppendTagged(MarkupTags.ColorCoded, Format(value, null), suffix);

        /// <summary>The value in the colour of its sign, with a plus sign when it is positive.</summary>
        public static LazyText AppendColorCodedSigned(this LazyText text, double value, string format = null, string suffix = null) => text.AppendTagged(MarkupTags.Signed, Format(value, format), suffix);

        public static LazyText AppendInColor(this LazyText text, RGBColor color, params object[] parts) => text.Append("<color=#" + color.ToHex() + ">").Append(parts).Append("</color>");

        private static string Format(double value, string format) => value.ToString(format ?? "#,0.##", CultureInfo.InvariantCulture);
    }

    public static partial class StringTextExtensions
    {
        public static LazyText ToLazyText(this string text) => LazyText.Get(text);

        public static LazyText Get(this string text) => LazyText.Get(text);

        /// <summary>The number in the colour of its sign (markup for the front-end).</summary>
        public static string InColorNumber(this int value) => MarkupTags.Open(MarkupTags.ColorCoded) + value + MarkupTags.Close(MarkupTags.ColorCoded);
    }
}
