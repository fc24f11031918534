// Stand-in for the Star Dynasties engine: the per-thread store of released objects of one type that the pooled
// collections and text buffers are taken from and given back to (cleared by their owner first).
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory.ViewMemories
{
    internal static class ObjectMemory<T> where T : class
    {
        [ThreadStatic] private static Stack<T> released;

        public static T Take(Func<T> create) => released != null && released.Count > 0 ? released.Pop() : create();

        public static void Give(T item) => (released ??= new Stack<T>()).Push(item);
    }
}
