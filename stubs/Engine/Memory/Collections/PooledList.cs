// Stand-in for the Star Dynasties engine: a List<T> taken from a pool and given back, cleared, on Dispose.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public partial class PooledList<T> : List<T>, IDisposable
    {
        [ThreadStatic] private static Stack<PooledList<T>> pool;

        private bool inPool;

        public static PooledList<T> Get(int capacity = 0)
        {
            pool ??= new Stack<PooledList<T>>();
            var list = pool.Count > 0 ? pool.Pop() : new PooledList<T>();
            list.inPool = false;
            if (list.Capacity < capacity) list.Capacity = capacity;
            return list;
        }

        public void Dispose()
        {
            if (inPool) return;
            Clear();
            inPool = true;
            pool ??= new Stack<PooledList<T>>();
            pool.Push(this);
        }
    }
}
