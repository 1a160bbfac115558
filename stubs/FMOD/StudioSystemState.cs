// Stand-in internals for FMOD.Studio.System: the state shared by every copy of a System handle and the objects made from it.
using System;
using System.Collections.Generic;

namespace FMOD.Studio
{
    internal class StudioSystemState
    {
        private static long lastHandle;

        internal readonly IntPtr handle = NewHandle();
        internal bool initialized;
        internal bool released;
        internal readonly List<IntPtr> banks = new List<IntPtr>();
        internal readonly Dictionary<string, IntPtr> eventHandles = new Dictionary<string, IntPtr>();
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal static IntPtr NewHandle()
        {
            lastHandle++;
            return new IntPtr(lastHandle);
        }
    }
}
