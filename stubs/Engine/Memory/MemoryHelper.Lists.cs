// Stand-in for the Star Dynasties engine: list helpers (empty lists, distinct merges, disposing contents).
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory.Collections;

namespace Telmetra.StarDynasties.Engine.Memory
{
    public static partial class MemoryHelper
    {
        /// <summary>A new empty list (callers may fill it).</summary>
        public static List<T> EmptyList<T>() => new List<T>();

        /// <summary>A pooled list of the items of both lists, each once, in order of first appearance.</summary>
        public static PooledList<T> GetDistinct<T>(IList<T> first, IList<T> second)
        {
            var result = PooledList<T>.Get(first.Count + second.Count);
            var seen = new HashSet<T>();
            foreach (var item in first) if (seen.Add(item)) result.Add(item);
            foreach (var item in second) if (seen.Add(item)) result.Add(item);
            return result;
        }

        /// <summary>Disposes every item, then clears the list.</summary>
        public static void DisposeContentsAndClear<T>(this List<T> list) where T : IDisposable
        {
            foreach (var item in list) item?.Dispose();
            list.Clear();
        }
    }
}
