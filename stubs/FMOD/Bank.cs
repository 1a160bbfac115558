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

        public bool isValid()
        {
            return system != null && !system.released && system.banks.Contains(handle);
        }

        public RESULT unload()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            system.banks.Remove(handle);
            return RESULT.OK;
        }
    }
}
