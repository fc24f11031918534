// Stand-in for the Star Dynasties engine: marks a class whose instances come from a pool (DisposablePooledObject).
using System;

namespace Memory.PoolGeneration
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PooledTypeAttribute : Attribute { }
}
