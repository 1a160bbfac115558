// Stand-in for FMOD.Studio.EventDescription: an event found by path, from which instances are made.
namespace FMOD.Studio
{
    public struct EventDescription
    {
        internal StudioSystemState system;
        internal string path;

        internal EventDescription(StudioSystemState system, string path)
        {
            this.system = system;
            this.path = path;
        }

        /// <summary>
        /// This is internal here, while FMOD exposes isValid publicly on EventDescription.
        /// </summary>
        internal bool isValid()
        {
            return system != null && system.initialized && !system.released && path != null;
        }

        public RESULT getPath(out string path)
        {
            path = isValid() ? this.path : null;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT createInstance(out EventInstance instance)
        {
            instance = new EventInstance();
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            instance = new EventInstance(new EventInstanceState(this));
            return RESULT.OK;
        }
    }
}
