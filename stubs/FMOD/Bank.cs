// Stand-in for FMOD.Studio.Bank: a bank loaded into a Studio system; its bytes are not read, so every event path counts as present.
using System;

namespace FMOD.Studio
{
    public struct Bank
    {
        public IntPtr handle;
        internal StudioSystemState system;

        internal Bank(StudioSystemState system, IntPtr handle)
        {
            this.handle = handle;
            this.system = system;
        }
    }
}
