// Stand-in for FMOD.Studio.LOAD_BANK_FLAGS: options for loading a bank.
using System;

namespace FMOD.Studio
{
    [Flags]
    public enum LOAD_BANK_FLAGS : uint
    {
        NORMAL = 0x00000000
    }
}
