// Stand-in for the Star Dynasties engine: a Dictionary taken from a pool and given back, cleared, on Dispose.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory.ViewMemories;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public partial class PooledDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        private bool inPool;

        public static PooledDictionary<TKey, TValue> Get()
        {
            var dictionary = ObjectMemory<PooledDictionary<TKey, TValue>>.Take(() => new PooledDictionary<TKey, TValue>());
            dictionary.inPool = false;
            return dictionary;
        }

        public void Dispose()
        {
            if (inPool) return;
            Clear();
            inPool = true;
            ObjectMemory<PooledDictionary<TKey, TValue>>.Give(this);
        }
    }
}
