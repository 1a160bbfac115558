// Stand-in for UnityEngine.Profiling.Profiler: memory figures come from the .NET garbage collector.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong()
        {
            return System.GC.GetTotalMemory(false);
        }
    }
}
