// Stand-in for UnityEngine.Playables.PlayableBehaviour: the script of a ScriptPlayable, with the engine's callbacks as virtual no-ops.
using System;

namespace UnityEngine.Playables
{
    [Serializable]
    public abstract class PlayableBehaviour
    {
        internal virtual void OnPlayableCreate(Playable playable)
        {
        }

        internal virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }
    }
}
