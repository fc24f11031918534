// Stand-in for the Star Dynasties engine: objects (mostly event arguments) kept in a pool per type and given back on Dispose.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory
{
    /// <summary>An event handler whose arguments are disposed by the raiser once every handler has run.</summary>
    public delegate void DisposableEventHandler<in TEventArgs>(object sender, TEventArgs e) where TEventArgs : IDisposable;

    public abstract partial class DisposablePooledObject : IDisposable
    {
        private static readonly Dictionary<Type, Stack<DisposablePooledObject>> Pools = new Dictionary<Type, Stack<DisposablePooledObject>>();

        private bool inPool;
        private int capacity;

        /// <summary>Takes a released object of type T from its pool (keeping at most capacity), or creates one.</summary>
        protected static T Get<T>(Func<T> create, int capacity) where T : DisposablePooledObject
        {
            lock (Pools)
            {
                if (!Pools.TryGetValue(typeof(T), out var pool)) Pools[typeof(T)] = pool = new Stack<DisposablePooledObject>(capacity);
                var result = pool.Count > 0 ? (T)pool.Pop() : create();
                result.inPool = false;
                result.capacity = capacity;
                return result;
            }
        }

        /// <summary>Clears the object's references before it goes back to the pool.</summary>
        protected virtual void OnRelease() { }

        public void Dispose()
        {
            if (inPool) return;
            OnRelease();
            inPool = true;
            lock (Pools)
            {
                if (!Pools.TryGetValue(GetType(), out var pool)) Pools[GetType()] = pool = new Stack<DisposablePooledObject>();
                if (pool.Count < capacity) pool.Push(this);
            }
        }
    }
}
