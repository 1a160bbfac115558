// Stand-in internals for FMOD.Studio.System: the state shared by every copy of a System handle and the objects made from it.
using System.Collections.Generic;

namespace FMOD.Studio
{
    internal class StudioSystemState
    {
        internal bool initialized;
        internal bool released;
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
    }
}
