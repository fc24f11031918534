// Stand-in for the Star Dynasties engine: a Dictionary taken from a pool and given back, cleared, on Dispose.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public partial class PooledDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        [ThreadStatic] private static Stack<PooledDictionary<TKey, TValue>> pool;

        private bool inPool;

        public static PooledDictionary<TKey, TValue> Get()
        {
            pool ??= new Stack<PooledDictionary<TKey, TValue>>();
            var dictionary = pool.Count > 0 ? pool.Pop() : new PooledDictionary<TKey, TValue>();
            dictionary.inPool = false;
            return dictionary;
        }

        public void Dispose()
        {
            if (inPool) return;
            Clear();
            inPool = true;
            pool ??= new Stack<PooledDictionary<TKey, TValue>>();
            pool.Push(this);
        }
    }
}
