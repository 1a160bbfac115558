// Stand-in for FMOD.Studio.EventInstance: an event instance; silent, but copies share its state (playing until stopped, parameters, volume) so it reads back.
namespace FMOD.Studio
{
    public struct EventInstance
    {
        internal EventInstanceState state;

        internal EventInstance(EventInstanceState state)
        {
            this.state = state;
        }

        public bool isValid()
        {
            return state != null && state.IsValid();
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? this.state.playbackState : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = isValid() ? state.description : new EventDescription();
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>
        /// Playback goes straight to PLAYING here, whereas FMOD reports STARTING first.
        /// </summary>
        public RESULT start()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.playbackState = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored and playback ends at once, whereas FMOD with ALLOWFADEOUT reports
        /// STOPPING until fades finish.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.playbackState = PLAYBACK_STATE.STOPPED;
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

        /// <summary>
        /// Any name is stored here, whereas FMOD returns ERR_EVENT_NOTFOUND for a parameter the
        /// event lacks.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (name == null)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            state.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.volume = volume;
            return RESULT.OK;
        }
    }
}
