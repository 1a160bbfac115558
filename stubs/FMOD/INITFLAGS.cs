// Stand-in for FMOD.Studio.INITFLAGS: Studio options given to FMOD.Studio.System.initialize.
using System;

namespace FMOD.Studio
{
    [Flags]
    public enum INITFLAGS : uint
    {
        NORMAL = 0x00000000
    }
}
