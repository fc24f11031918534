// Stand-in for the Star Dynasties engine: helpers that fill lists without making new ones.
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory
{
    public static partial class MemoryHelper
    {
        /// <summary>Clears the destination and copies the source into it.</summary>
        public static void AddFromList<TBase, T>(this List<TBase> destination, IEnumerable<T> source) where T : TBase
        {
            destination.Clear();
            if (source == null) return;
            foreach (var item in source) destination.Add(item);
        }
    }
}
