// Stand-in for Unity's UnityEngine.Profiling.Profiler: memory figures of this process (the GC heap in use and the working set).
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => Math.Max(Environment.WorkingSet, GetTotalAllocatedMemoryLong());
        public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
    }
}
