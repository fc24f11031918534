// Stand-in for the Star Dynasties engine: small extensions of the framework's types.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public static partial class FrameworkExtensions
    {
        /// <summary>The item with the greatest key (the first of equals); default when there is none.</summary>
        public static T MaxObject<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
        {
            var comparer = Comparer<TKey>.Default;
            T best = default;
            TKey bestKey = default;
            bool any = false;
            foreach (var item in source)
            {
                var k = key(item);
                if (!any || comparer.Compare(k, bestKey) > 0) (best, bestKey, any) = (item, k, true);
            }
            return best;
        }

        /// <summary>The text with its first letter in upper case.</summary>
        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

        public static string UpperFirst(this string text) => string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);

        /// <summary>Fisher-Yates shuffle with the given random source.</summary>
        public static void Shuffle<T>(this IList<T> list, Random random)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
