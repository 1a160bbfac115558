// Stand-in for FMOD.INITFLAGS: Core options for FMOD.Studio.System.initialize (file named FMOD.INITFLAGS.cs beside FMOD.Studio's INITFLAGS.cs).
using System;

namespace FMOD
{
    [Flags]
    public enum INITFLAGS : uint
    {
        NORMAL = 0x00000000
    }
}
