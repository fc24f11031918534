/*
 * Rewrites the game's own markup tags in a TextBuilder into color tags for display. Modify runs
 * its passes in a fixed order: fixed tag swaps, then helptext spans are recolored or cut, then the
 * cv, av and iav value tags are colored by the sign of the number they wrap, and last, link tags
 * get a color span inserted inside them. Each pass edits the builder in place and loops until its
 * tag no longer occurs, so later passes see the output of earlier ones. Map does the same on a new
 * builder.
 */
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;

internal static class MarkupTranslator
{
    /// <summary>
    /// Each tag and its replacement are built once in static initializers, so the colors taken from
    /// UIFactory and ColorLibrary are those in effect when the class is first used. Each start
    /// replacement is "&lt;", then the color as written by AppendColor, then "&gt;"; each end
    /// replacement is "&lt;/color&gt;".
    /// </summary>
    private static TextBuilder StartInfoTag = TextBuilder.Get().Append("<info>");
    private static TextBuilder StartInfoTagReplacement = TextBuilder.Get().Append("<").AppendColor(UIFactory._TextInfoColor).Append(">");
    private static TextBuilder EndInfoTag = TextBuilder.Get().Append("</info>");
    private static TextBuilder EndInfoTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartLoreTag = TextBuilder.Get().Append("<lore>");
    private static TextBuilder StartLoreTagReplacement = TextBuilder.Get().Append("<").AppendColor(UIFactory._TextInfoColor).Append(">");
    private static TextBuilder EndLoreTag = TextBuilder.Get().Append("</lore>");
    private static TextBuilder EndLoreTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartLowTag = TextBuilder.Get().Append("<low>");
    private static TextBuilder StartLowTagReplacement = TextBuilder.Get().Append("<").AppendColor(UIFactory._TextFixedColor).Append(">");
    private static TextBuilder EndLowTag = TextBuilder.Get().Append("</low>");
    private static TextBuilder EndLowTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartHighlightTag = TextBuilder.Get().Append("<h>");
    private static TextBuilder StartHighlightTagReplacement = TextBuilder.Get().Append("<").AppendColor(ColorLibrary.TextHighlighted.ToColor()).Append(">");
    private static TextBuilder EndHighlightTag = TextBuilder.Get().Append("</h>");
    private static TextBuilder EndHighlightTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartNeutralTag = TextBuilder.Get().Append("<v>");
    private static TextBuilder StartNeutralTagReplacement = TextBuilder.Get().Append("<").AppendColor(ColorLibrary.NeutralValue.ToColor()).Append(">");
    private static TextBuilder EndNeutralTag = TextBuilder.Get().Append("</v>");
    private static TextBuilder EndNeutralTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartPositiveTag = TextBuilder.Get().Append("<pv>");
    private static TextBuilder StartPositiveTagReplacement = TextBuilder.Get().Append("<").AppendColor(ColorLibrary.Positive.ToColor()).Append(">");
    private static TextBuilder EndPositiveTag = TextBuilder.Get().Append("</pv>");
    private static TextBuilder EndPositiveTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartNegativeTag = TextBuilder.Get().Append("<nv>");
    private static TextBuilder StartNegativeTagReplacement = TextBuilder.Get().Append("<").AppendColor(ColorLibrary.Negative.ToColor()).Append(">");
    private static TextBuilder EndNegativeTag = TextBuilder.Get().Append("</nv>");
    private static TextBuilder EndNegativeTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartLinkHighlightTag = TextBuilder.Get().Append("<tt>");
    private static TextBuilder StartLinkHighlightTagReplacement = TextBuilder.Get().Append("<").AppendColor(ColorLibrary.TextTooltipped.ToColor()).Append(">");
    private static TextBuilder EndLinkHighlightTag = TextBuilder.Get().Append("</tt>");
    private static TextBuilder EndLinkHighlightTagReplacement = TextBuilder.Get().Append("</color>");
    private static TextBuilder StartHelptextTag = TextBuilder.Get().Append("<helptext>");
    private static TextBuilder StartHelptextTagReplacement = TextBuilder.Get().Append("<").AppendColor(UIFactory._TextLoreColor).Append(">");
    private static TextBuilder EndHelptextTag = TextBuilder.Get().Append("</helptext>");
    private static TextBuilder EndHelptextTagReplacement = TextBuilder.Get().Append("</color>");
    /// <summary>
    /// These value tags have no fixed replacement: the color is chosen for each occurrence from the
    /// sign of the wrapped value, and the closing tag becomes EndNeutralTagReplacement.
    /// </summary>
    private static TextBuilder StartCvTag = TextBuilder.Get().Append("<cv>");
    private static TextBuilder EndCvTag = TextBuilder.Get().Append("</cv>");
    private static TextBuilder StartAvTag = TextBuilder.Get().Append("<av>");
    private static TextBuilder EndAvTag = TextBuilder.Get().Append("</av>");
    private static TextBuilder StartInverseAvTag = TextBuilder.Get().Append("<iav>");
    private static TextBuilder EndInverseAvTag = TextBuilder.Get().Append("</iav>");
    /// <summary>
    /// Only the opening prefix of a link is matched, because the link target between the quotes
    /// varies. The two extensions below are inserted inside the link rather than replacing any of
    /// it.
    /// </summary>
    private static TextBuilder StartLinkTag = TextBuilder.Get().Append("<link=\"");
    private static TextBuilder StartLinkTagExtension = TextBuilder.Get().Append("<").AppendColor(ColorLibrary.TextTooltipped.ToColor()).Append(">");
    private static TextBuilder EndLinkTag = TextBuilder.Get().Append("</link>");
    private static TextBuilder EndLinkTagExtension = TextBuilder.Get().Append("</color>");
    
	   /// <summary>
	   /// Appends srcText into a fresh builder from TextBuilder.Get and runs Modify on that, so the
	   /// edits land in the returned builder and not in srcText.
	   /// </summary>
	   public static TextBuilder Map(TextBuilder srcText, bool showHelpText = true)
    {
        TextBuilder result = TextBuilder.Get().Append(srcText);
        Modify(result, showHelpText);

        return result;
    }

    /// <summary>
    /// Helptext is handled before the value tags, so when showHelpText is false any cv, av or iav
    /// tags inside a helptext span are deleted with it instead of being colored.
    /// </summary>
    public static void Modify(TextBuilder text, bool showHelpText = true)
    {
        TagSubstitution(text);
        SubstituteOrTrimHelptext(text, showHelpText);
        HandleCvTag(text);
        HandleAvTag(text);
        HandleInverseAvTag(text);
        HandleTopicLinks(text);
    }

    /// <summary>
    /// Each call swaps one custom tag throughout the text. Start and end tags are replaced
    /// independently, so an unmatched tag is still converted.
    /// </summary>
    private static void TagSubstitution(TextBuilder text)
    {
        text.Replace(StartInfoTag, StartInfoTagReplacement);
        text.Replace(EndInfoTag, EndInfoTagReplacement);
        text.Replace(StartLoreTag, StartLoreTagReplacement);
        text.Replace(EndLoreTag, EndLoreTagReplacement);
        text.Replace(StartLowTag, StartLowTagReplacement);
        text.Replace(EndLowTag, EndLowTagReplacement);
        text.Replace(StartHighlightTag, StartHighlightTagReplacement);
        text.Replace(EndHighlightTag, EndHighlightTagReplacement);
        text.Replace(StartNeutralTag, StartNeutralTagReplacement);
        text.Replace(EndNeutralTag, EndNeutralTagReplacement);
        text.Replace(StartPositiveTag, StartPositiveTagReplacement);
        text.Replace(EndPositiveTag, EndPositiveTagReplacement);
        text.Replace(StartNegativeTag, StartNegativeTagReplacement);
        text.Replace(EndNegativeTag, EndNegativeTagReplacement);
        text.Replace(StartLinkHighlightTag, StartLinkHighlightTagReplacement);
        text.Replace(EndLinkHighlightTag, EndLinkHighlightTagReplacement);
    }

    /// <summary>
    /// With showHelpText true, helptext is recolored like the fixed tags. With false, each span
    /// from its opening tag through its closing tag is deleted, contents included.
    /// </summary>
    private static void SubstituteOrTrimHelptext(TextBuilder text, bool showHelpText)
    {
        if(showHelpText)
        {
            text.Replace(StartHelptextTag, StartHelptextTagReplacement);
            text.Replace(EndHelptextTag, EndHelptextTagReplacement);
        }
        else
        {
            int startIndex, endIndex;
            while (text.IndicesOf(StartHelptextTag, EndHelptextTag, out startIndex, out endIndex))
            {
                // The length here treats endIndex as the position of the closing tag: for
                // "a<helptext>xy</helptext>b", start is 1 and end is 13, so 13 - 1 + 11 = 23
                // characters go, leaving "ab".
                text.Remove(startIndex, endIndex - startIndex + EndHelptextTag.Length);
            }
        }
    }

    /// <summary>
    /// Walks links from left to right. It inserts the tooltip color just after the `"&gt;` that
    /// closes each opening tag and "&lt;/color&gt;" just before its "&lt;/link&gt;", so the colored
    /// span sits inside the link.
    /// </summary>
    private static void HandleTopicLinks(TextBuilder text)
    {
        int startIndex = 0;
        while (true)
        {
            startIndex = text.IndexOf(StartLinkTag, startIndex);
            if (startIndex == -1)
                break;

            // The search for the closing `">` starts after the prefix, so the quote that opens the
            // link target is skipped.
            int insertionIndex = text.IndexOf("\">", startIndex + StartLinkTag.Length) + "\">".Length;
            text.Insert(insertionIndex, StartLinkTagExtension);

            // The search starts from the insertion point, so it begins past the color text that
            // was just inserted.
            int insertionIndex2 = text.IndexOf(EndLinkTag, insertionIndex);
            text.Insert(insertionIndex2, EndLinkTagExtension);

            // The "</color>" inserted at insertionIndex2 pushed "</link>" forward by its length,
            // so this sum points just past "</link>" and the same link is not matched again.
            startIndex = insertionIndex2 + EndLinkTag.Length + EndLinkTagExtension.Length;
        }
    }

    /// <summary>
    /// Gives a positive value the Positive color, a negative one the Negative color and anything
    /// else NeutralValue. Only the tags change; the value text is kept. The loop ends because each
    /// pass removes one tag pair.
    /// </summary>
    private static void HandleCvTag(TextBuilder text)
    {
        int startIndex, endIndex;
        while (text.IndicesOf(StartCvTag, EndCvTag, out startIndex, out endIndex))
        {
            int startIndexOfValue = startIndex + StartCvTag.Length;

            int sign = SignOfValueAt(text, startIndexOfValue, endIndex - startIndexOfValue);
            Color color;
            if (sign == 1)
                color = ColorLibrary.Positive.ToColor();
            else if (sign == -1)
                color = ColorLibrary.Negative.ToColor();
            else
                color = ColorLibrary.NeutralValue.ToColor();

            // The end tag is rewritten before the start tag because edits at endIndex leave
            // startIndex valid, whereas changing the start tag first would shift endIndex.
            text.Remove(endIndex, EndCvTag.Length);
            text.Insert(endIndex, EndNeutralTagReplacement);

            text.Remove(startIndex, StartCvTag.Length);
            // All three inserts go in at the same index, in reverse order, so the text reads "<",
            // the hex color, ">", then the value.
            text.Insert(startIndex, ">");
            text.Insert(startIndex, color.ToHexTextBuilder());
            text.Insert(startIndex, "<");
        }
    }

    /// <summary>
    /// Works like HandleCvTag but also puts "+" before values that are not negative and lack one.
    /// Example: in "&lt;av&gt;5&lt;/av&gt;" the value is at 4 and the end tag at 5. The end tag
    /// becomes "&lt;/color&gt;", "+" goes in at 4, and the start tag becomes "&lt;", hex, "&gt;",
    /// giving the color tag followed by "+5&lt;/color&gt;".
    /// </summary>
    private static void HandleAvTag(TextBuilder text)
    {
        int startIndex, endIndex;
        while (text.IndicesOf(StartAvTag, EndAvTag, out startIndex, out endIndex))
        {
            int startIndexOfValue = startIndex + StartAvTag.Length;
            int indexFirstNumericChar;
            int sign = SignOfValueAt(text, startIndexOfValue, endIndex - startIndexOfValue, out indexFirstNumericChar);

            // Only a '+' ahead of every other non-space character counts, so a value already
            // written as "+5" does not get a second sign.
            bool hasPlusSign = HasPlusSign(text, startIndexOfValue, endIndex - startIndexOfValue);
            Color color;
            bool shouldAddPlusSign = false;
            if (sign == 1)
            {
                color = ColorLibrary.Positive.ToColor();
                shouldAddPlusSign = !hasPlusSign;
            }
            else if (sign == -1)
            {
                color = ColorLibrary.Negative.ToColor();
            }
            else
            {
                color = ColorLibrary.NeutralValue.ToColor();
                shouldAddPlusSign = !hasPlusSign;
            }

            text.Remove(endIndex, EndAvTag.Length);
            text.Insert(endIndex, EndNeutralTagReplacement);

            // For a zero value SignOfValueAt leaves indexFirstNumericChar at -1, so this guard
            // skips the insert even though shouldAddPlusSign is set. The "+" goes in before the
            // start tag is rewritten because indexFirstNumericChar was measured with the original
            // start tag in place.
            if (shouldAddPlusSign && indexFirstNumericChar != -1)
            {
                text.Insert(indexFirstNumericChar, "+");
            }

            text.Remove(startIndex, StartAvTag.Length);
            text.Insert(startIndex, ">");
            text.Insert(startIndex, color.ToHexTextBuilder());
            text.Insert(startIndex, "<");
        }
    }

    /// <summary>
    /// Mirrors HandleAvTag with the colors swapped: a positive value gets the Negative color and a
    /// negative value the Positive color. The "+" rule is unchanged.
    /// </summary>
    private static void HandleInverseAvTag(TextBuilder text)
    {
        int startIndex, endIndex;
        while (text.IndicesOf(StartInverseAvTag, EndInverseAvTag, out startIndex, out endIndex))
        {
            int startIndexOfValue = startIndex + StartInverseAvTag.Length;
            int indexFirstNumericChar;
            int sign = SignOfValueAt(text, startIndexOfValue, endIndex - startIndexOfValue, out indexFirstNumericChar);

            bool hasPlusSign = HasPlusSign(text, startIndexOfValue, endIndex - startIndexOfValue);
            Color color;
            bool shouldAddPlusSign = false;
            if (sign == 1)
            {
                color = ColorLibrary.Negative.ToColor();
                shouldAddPlusSign = !hasPlusSign;
            }
            else if (sign == -1)
            {
                color = ColorLibrary.Positive.ToColor();
            }
            else
            {
                color = ColorLibrary.NeutralValue.ToColor();
                shouldAddPlusSign = !hasPlusSign;
            }

            text.Remove(endIndex, EndInverseAvTag.Length);
            text.Insert(endIndex, EndNeutralTagReplacement);

            if (shouldAddPlusSign && indexFirstNumericChar != -1)
            {
                text.Insert(indexFirstNumericChar, "+");
            }

            text.Remove(startIndex, StartInverseAvTag.Length);
            text.Insert(startIndex, ">");
            text.Insert(startIndex, color.ToHexTextBuilder());
            text.Insert(startIndex, "<");
        }
    }

    /// <summary>
    /// Overload for callers that need only the sign.
    /// </summary>
    private static int SignOfValueAt(TextBuilder text, int startIndex, int length)
    {
        int indexFirstNumericChar;
        return SignOfValueAt(text, startIndex, length, out indexFirstNumericChar);
    }

    /// <summary>
    /// Returns 1, -1 or 0, decided by the first digit in the range. It reports that digit's index
    /// for nonzero results and -1 otherwise. A '-' directly before that digit makes the value
    /// negative: "5" gives 1, "-5" gives -1, and "abc" gives 0 with index -1.
    /// </summary>
    private static int SignOfValueAt(TextBuilder text, int startIndex, int length, out int indexFirstNumericChar)
    {
        indexFirstNumericChar = -1;
        int result = 0;
        for (int i = startIndex; i < startIndex + length; i++)
        {
            if (char.IsDigit(text[i]))
            {
                // if it seems that the number preceded by this digit is negative, we know this value is negative
                if (i != 0 && text[i - 1] == '-')
                {
                    result = -1;
                    indexFirstNumericChar = i;
                    break;
                }

                // if it's a 0 we need to look ahead to see if a nonzero digit follows. For now we don't include the delimiter character between
                // numbers (e.g. '0' and ',' in 1,000,000) in the value, so we can't just search for the first nonzero yet.
                if (text[i] == '0')
                {
                    // The look-ahead covers the rest of the range, so "0.5" is positive with the
                    // index on the leading '0', while "0,000" finds no nonzero digit and stays 0.
                    for (int j = i + 1; j < startIndex + length; j++)
                    {
                        if (char.IsDigit(text[j]) && text[j] != '0')
                        {
                            result = 1;
                            indexFirstNumericChar = i;
                            break;
                        }
                    }

                    // Whatever the look-ahead finds, scanning stops at the first digit, so a value
                    // that is all zeros keeps index -1.
                    break;
                }

                result = 1;
                indexFirstNumericChar = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Skips leading spaces and reports whether the first other character is '+'. " +3" gives true;
    /// "3+", "-3" and an empty or all-space range give false.
    /// </summary>
    private static bool HasPlusSign(TextBuilder text, int startIndex, int length)
    {
        for (int i = startIndex; i < startIndex + length; i++)
        {
            if (text[i] == '+')
            {
                return true;
            }
            else if (text[i] != ' ')
            {
                // character is not +, but it's something other than a space, so stop looking
                break;
            }
        }

        return false;
    }
}
