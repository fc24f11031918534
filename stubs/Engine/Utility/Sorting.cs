// Stand-in for the Star Dynasties engine: in-place quicksort of lists, alone or with a list that follows the keys.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public static partial class Sorting
    {
        public static void QuickSort<T>(this List<T> list) => QuickSort(list, Comparer<T>.Default.Compare);

        public static void QuickSort<T>(this List<T> list, IComparer<T> comparer) => QuickSort(list, comparer.Compare);

        public static void QuickSort<T>(this List<T> list, Comparison<T> comparison) => Sort<T, T>(list, null, comparison, 0, list.Count - 1);

        /// <summary>Sorts the keys ascending and moves each item with its key.</summary>
        public static void QuickSort<TKey, TItem>(List<TKey> keys, List<TItem> items) => Sort(keys, items, Comparer<TKey>.Default.Compare, 0, keys.Count - 1);

        private static void Sort<TKey, TItem>(List<TKey> keys, List<TItem> items, Comparison<TKey> comparison, int low, int high)
        {
            while (low < high)
            {
                var pivot = keys[(low + high) / 2];
                int i = low, j = high;
                while (i <= j)
                {
                    while (comparison(keys[i], pivot) < 0) i++;
                    while (comparison(keys[j], pivot) > 0) j--;
                    if (i <= j)
                    {
                        (keys[i], keys[j]) = (keys[j], keys[i]);
                        if (items != null) (items[i], items[j]) = (items[j], items[i]);
                        i++;
                        j--;
                    }
                }
                if (j - low < high - i)
                {
                    Sort(keys, items, comparison, low, j);
                    low = i;
                }
                else
                {
                    Sort(keys, items, comparison, i, high);
                    high = j;
                }
            }
        }
    }
}
