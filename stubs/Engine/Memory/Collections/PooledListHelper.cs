// Stand-in for the Star Dynasties engine: copies a sequence into a pooled list.
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public static partial class PooledListHelper
    {
        public static PooledList<T> ToPooledList<T>(this IEnumerable<T> source)
        {
            var list = PooledList<T>.Get();
            if (source != null) list.AddRange(source);
            return list;
        }
    }
}
