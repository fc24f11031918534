// Stand-in for Unity (UnityEngine.Profiling): memory figures from the .NET garbage collector, and named samplers (nothing records them).
using System;

namespace UnityEngine.Profiling
{
    public static partial class Profiler
    {
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalAllocatedBytes();
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().TotalCommittedBytes;
        /// <summary>
        /// Unlike Unity, which counts native memory too, this is only the GC's committed bytes less
        /// managed bytes in use, floored at zero.
        /// </summary>
        public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0L, GetTotalReservedMemoryLong() - GetMonoUsedSizeLong());
    }

    public partial class Sampler
    {
        public string name { get; protected set; }
    }

    public sealed partial class CustomSampler : Sampler
    {
        public static CustomSampler Create(string name) => new() { name = name };

        public void Begin() { }
        public void End() { }
    }
}
