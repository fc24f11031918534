/*
 * Checks that MarkupTranslator.Map turns the game's own text tags into colour spans: plain colour
 * tags, values coloured by their sign, help text shown or cut out, and topic links. Map runs a
 * string through the translator, and Open builds the expected opening tag from the same hex text
 * the engine writes, so each test compares exact strings.
 */
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using UnityEngine;
using Xunit;

namespace StarDynasties.Tests.Text
{
    public class MarkupTranslatorTests
    {
        /// <summary>
        /// The string is read from the result inside the using blocks, before both builders are
        /// disposed.
        /// </summary>
        private static string Map(string text, bool showHelpText = true)
        {
            using (var source = TextBuilder.Get().Append(text))
            using (var result = MarkupTranslator.Map(source, showHelpText))
                return result.ToString();
        }

        /// <summary>
        /// The opening colour tag as the translator writes it, with the hex text from
        /// ToHexTextBuilder. Every span closes with &lt;/color&gt;.
        /// </summary>
        private static string Open(Color color) => "<" + color.ToHexTextBuilder() + ">";

        private static string Open(RGBColor color) => Open(color.ToColor());

        [Fact]
        public void ColourTagsBecomeColourSpans()
        {
            // Each short tag maps to one colour, and info and lore share the info colour.
            var tags = new (string Tag, Color Color)[]
            {
                ("h", ColorLibrary.TextHighlighted.ToColor()), ("v", ColorLibrary.NeutralValue.ToColor()), ("pv", ColorLibrary.Positive.ToColor()),
                ("nv", ColorLibrary.Negative.ToColor()), ("tt", ColorLibrary.TextTooltipped.ToColor()), ("info", UIFactory._TextInfoColor),
                ("lore", UIFactory._TextInfoColor), ("low", UIFactory._TextFixedColor),
            };
            foreach (var (tag, color) in tags)
                Assert.Equal("a " + Open(color) + "b</color> c", Map("a <" + tag + ">b</" + tag + "> c"));
        }

        [Fact]
        public void ColourCodedValuesTakeTheColourOfTheirSign()
        {
            // cv chooses the colour from the value's sign alone and keeps the text as written: 12
            // is positive, -3 negative and 0 neutral.
            Assert.Equal(Open(ColorLibrary.Positive) + "12</color>", Map("<cv>12</cv>"));
            Assert.Equal(Open(ColorLibrary.Negative) + "-3</color>", Map("<cv>-3</cv>"));
            Assert.Equal(Open(ColorLibrary.NeutralValue) + "0</color>", Map("<cv>0</cv>"));
        }

        [Fact]
        public void SignedValuesGetAPlusUnlessNegativeZeroOrAlreadySigned()
        {
            // av puts a + before a positive value, so 5% becomes +5%. A value already signed, such
            // as +7, keeps its one sign, and negative and zero values stay as written.
            Assert.Equal("x " + Open(ColorLibrary.Positive) + "+5%</color>", Map("x <av>5%</av>"));
            Assert.Equal(Open(ColorLibrary.Positive) + "+0.5</color>", Map("<av>0.5</av>"));
            Assert.Equal(Open(ColorLibrary.Positive) + "+7</color>", Map("<av>+7</av>"));
            Assert.Equal(Open(ColorLibrary.Negative) + "-2</color>", Map("<av>-2</av>"));
            Assert.Equal(Open(ColorLibrary.NeutralValue) + "0</color>", Map("<av>0</av>"));
            // Inverse: a rise is bad news.
            Assert.Equal(Open(ColorLibrary.Negative) + "+4</color>", Map("<iav>4</iav>"));
            Assert.Equal(Open(ColorLibrary.Positive) + "-4</color>", Map("<iav>-4</iav>"));
        }

        [Fact]
        public void HelpTextIsColouredWhenShownAndCutOutOtherwise()
        {
            const string text = "Tax<helptext> (see <v>Tax</v>)</helptext>.";
            // Shown help text becomes a lore-coloured span, and the tags inside it are translated
            // too, giving nested spans.
            Assert.Equal("Tax" + Open(UIFactory._TextLoreColor) + " (see " + Open(ColorLibrary.NeutralValue) + "Tax</color>)</color>.", Map(text));
            Assert.Equal("Tax.", Map(text, showHelpText: false));
            // Every help text section is removed, not only the first.
            Assert.Equal("ab", Map("a<helptext>1</helptext>b<helptext>2</helptext>", showHelpText: false));
        }

        [Fact]
        public void TopicLinksKeepTheirTargetAndShowInTheTooltipColour()
        {
            var tooltipped = Open(ColorLibrary.TextTooltipped);
            // The link tag is kept as written, and the colour span goes inside it around the link
            // text.
            Assert.Equal("See <link=\"tax\">" + tooltipped + "Tax</color></link> and <link=\"ap\">" + tooltipped + "AP</color></link>",
                Map("See <link=\"tax\">Tax</link> and <link=\"ap\">AP</link>"));
        }

        [Fact]
        public void EngineTextsCarryTagsTheTranslatorResolves()
        {
            // LazyText's helpers write tags that Map must turn into the same spans as hand-written
            // ones: 15 with suffix % becomes +15% in the positive colour.
            var text = LazyText.Get("Tax: ").AppendColorCodedSigned(15, suffix: "%").Append(", mood: ").AppendNegative("Worried");
            Assert.Equal("Tax: " + Open(ColorLibrary.Positive) + "+15%</color>, mood: " + Open(ColorLibrary.Negative) + "Worried</color>", Map(text.ToString()));
        }
    }
}
