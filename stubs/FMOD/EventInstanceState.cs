// Stand-in internals for FMOD.Studio.EventInstance: the state shared by every copy of an instance handle (event, playback state, parameters, volume).
using System.Collections.Generic;

namespace FMOD.Studio
{
    internal class EventInstanceState
    {
        internal EventDescription description;
        internal PLAYBACK_STATE playbackState = PLAYBACK_STATE.STOPPED;
        internal float volume = 1f;
        internal bool released;
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal EventInstanceState(EventDescription description)
        {
            this.description = description;
        }

        internal bool IsValid()
        {
            return description.isValid() && !(released && playbackState == PLAYBACK_STATE.STOPPED);
        }
    }
}
