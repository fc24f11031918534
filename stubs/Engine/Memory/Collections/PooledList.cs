// Stand-in for the Star Dynasties engine: a List<T> taken from a pool and given back, cleared, on Dispose.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory.ViewMemories;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public partial class PooledList<T> : List<T>, IDisposable
    {
        private bool inPool;

        public static PooledList<T> Get(int capacity = 0)
        {
            var list = ObjectMemory<PooledList<T>>.Take(() => new PooledList<T>());
            list.inPool = false;
            if (list.Capacity < capacity) list.Capacity = capacity;
            return list;
        }

        public void Dispose()
        {
            if (inPool) return;
            Clear();
            inPool = true;
            ObjectMemory<PooledList<T>>.Give(this);
        }
    }
}
