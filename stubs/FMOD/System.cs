// Stand-in for FMOD.Studio.System: loads banks, finds events by path (any "event:/" path once initialized) and keeps global parameters; silent.
using System;

namespace FMOD.Studio
{
    public struct System
    {
        internal StudioSystemState state;

        internal System(StudioSystemState state)
        {
            this.state = state;
        }

        public static RESULT create(out System system)
        {
            system = new System(new StudioSystemState());
            return RESULT.OK;
        }

        public bool isValid()
        {
            return state != null && !state.released;
        }

        public RESULT initialize(int maxchannels, INITFLAGS studioflags, FMOD.INITFLAGS flags, IntPtr extradriverdata)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (state.initialized)
            {
                return RESULT.ERR_INITIALIZED;
            }
            state.initialized = true;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.released = true;
            return RESULT.OK;
        }

        public RESULT update()
        {
            return CheckReady();
        }

        /// <summary>
        /// The buffer's contents are ignored and an empty Bank handle comes back with OK, whereas
        /// FMOD parses the data and fails on a bad bank.
        /// </summary>
        public RESULT loadBankMemory(byte[] buffer, LOAD_BANK_FLAGS flags, out Bank bank)
        {
            bank = new Bank();
            RESULT result = CheckReady();
            if (result != RESULT.OK)
            {
                return result;
            }
            if (buffer == null)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            return RESULT.OK;
        }

        public RESULT getEvent(string path, out EventDescription _event)
        {
            _event = new EventDescription();
            RESULT result = CheckReady();
            if (result != RESULT.OK)
            {
                return result;
            }
            if (path == null || !path.StartsWith("event:/", StringComparison.Ordinal))
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            _event = new EventDescription(state, path);
            return RESULT.OK;
        }

        /// <summary>
        /// Any global parameter name is accepted here, unlike FMOD, which returns
        /// ERR_EVENT_NOTFOUND for an unknown one.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            RESULT result = CheckReady();
            if (result != RESULT.OK)
            {
                return result;
            }
            if (name == null)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            state.parameters[name] = value;
            return RESULT.OK;
        }

        private RESULT CheckReady()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            return state.initialized ? RESULT.OK : RESULT.ERR_STUDIO_UNINITIALIZED;
        }
    }
}
