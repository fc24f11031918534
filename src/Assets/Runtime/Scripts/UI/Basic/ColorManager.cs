/*
 * Holds shared UI colors as static read-only fields, set once in the static constructor. Most are
 * converted from ColorLibrary entries, and a few are parsed from hex strings by FromHex. FromHex
 * depends on HexDigitLookupTable, so the constructor builds the table before any field that calls
 * it.
 */
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;

    internal static class ColorManager
    {
        public static readonly Color Background;
        public static readonly Color Text;
        public static readonly Color TextSecondary;
        public static readonly Color TitleText;
        public static readonly Color Highlight;
        public static readonly Color HighlightSecondary;
        public static readonly Color HighlightPositive;
        public static readonly Color HighlightNegative;
        public static readonly Color HighlightImportant;
        public static readonly Color Disabled;

        public static readonly Color WindowPanel;
        public static readonly Color WindowGoldEdge;

        public static readonly Color RankArchon;
        public static readonly Color RankLeader;
        public static readonly Color RankRuler;
        public static readonly Color RankNoble;

        /// <summary>
        /// Indexed by character code below 128. It holds the digit value 0–15 for hex characters in
        /// either case and -1 for every other character.
        /// </summary>
        private static int[] HexDigitLookupTable;

        static ColorManager()
        {
            // This must come before the FromHex calls below. With a null array, every lookup would
            // throw, the catch would return -1 for every character, and each parsed color would
            // come out as opaque black.
            HexDigitLookupTable = new int[128];
            for (int i = 0; i < HexDigitLookupTable.Length; i++)
            {
                HexDigitLookupTable[i] = -1;
            }
            HexDigitLookupTable['0'] = 0;
            HexDigitLookupTable['1'] = 1;
            HexDigitLookupTable['2'] = 2;
            HexDigitLookupTable['3'] = 3;
            HexDigitLookupTable['4'] = 4;
            HexDigitLookupTable['5'] = 5;
            HexDigitLookupTable['6'] = 6;
            HexDigitLookupTable['7'] = 7;
            HexDigitLookupTable['8'] = 8;
            HexDigitLookupTable['9'] = 9;
            HexDigitLookupTable['A'] = 10;
            HexDigitLookupTable['B'] = 11;
            HexDigitLookupTable['C'] = 12;
            HexDigitLookupTable['D'] = 13;
            HexDigitLookupTable['E'] = 14;
            HexDigitLookupTable['F'] = 15;
            HexDigitLookupTable['a'] = 10;
            HexDigitLookupTable['b'] = 11;
            HexDigitLookupTable['c'] = 12;
            HexDigitLookupTable['d'] = 13;
            HexDigitLookupTable['e'] = 14;
            HexDigitLookupTable['f'] = 15;

            Background = ColorLibrary.Background.ToColor();
            Text = ColorLibrary.TextNormal.ToColor();
            TextSecondary = ColorLibrary.TextDarker.ToColor();
            TitleText = FromHex("#020E11");
            Highlight = ColorLibrary.UIHighlighted.ToColor();
            HighlightSecondary = ColorLibrary.UIHighlightedDarker.ToColor();
            HighlightPositive = ColorLibrary.Cyan.ToColor();
            HighlightNegative = ColorLibrary.Negative.ToColor();
            HighlightImportant = ColorLibrary.NeutralValue.ToColor();
            Disabled = ColorLibrary.Disabled.ToColor();

            WindowPanel = FromHex("#05242AE6");
            WindowGoldEdge = FromHex("#D06D00");

            RankArchon = ColorLibrary.RankArchon.ToColor();
            RankLeader = ColorLibrary.RankLeader.ToColor();
            RankRuler = ColorLibrary.RankRuler.ToColor();
            RankNoble = ColorLibrary.RankNoble.ToColor();
        }

        /// <summary>
        /// Reads hex digits in order as RRGGBB or RRGGBBAA and skips any other character, such as
        /// '#'. Alpha stays 255 when only six digits are found. For example, "#1A2B3C" gives red
        /// 1·16+10 = 26, green 43, blue 60 and alpha 255, each then divided by 255.
        /// </summary>
        private static Color FromHex(string colInHex)
        {
            int red = 0;
            int green = 0;
            int blue = 0;
            int alpha = 255;

            int digitsFound = 0;

            for (int i = 0; i < colInHex.Length; i++)
            {
                int digit = FromHex(colInHex[i]);
                if (digit != -1)
                {
                    // The digit count chooses the channel and nibble: even counts set a channel's
                    // high nibble and odd counts add its low one. A short string such as "ABC"
                    // yields red 171, green 192 and blue 0.
                    switch (digitsFound)
                    {
                        case 0:
                            red = (digit * 16);
                            break;
                        case 1:
                            red += digit;
                            break;
                        case 2:
                            green = (digit * 16);
                            break;
                        case 3:
                            green += digit;
                            break;
                        case 4:
                            blue = (digit * 16);
                            break;
                        case 5:
                            blue += digit;
                            break;
                        case 6:
                            alpha = (digit * 16);
                            break;
                        case 7:
                            alpha += digit;
                            break;
                        default:
                            break;
                    }

                    digitsFound++;

                    // Stops after the eighth digit, so any further characters are ignored.
                    if (digitsFound > 7)
                    {
                        break;
                    }
                }
            }

            return new Color(red / 255f, green / 255f, blue / 255f, alpha / 255f);
        }

        private static int FromHex(char hexDigit)
        {
            try
            {
                // Codes of 128 or more fall outside the table. The resulting index exception is
                // caught and treated like a non-hex character.
                return HexDigitLookupTable[(int)hexDigit];
            }
            catch
            {
                return -1;
            }
        }
    }
