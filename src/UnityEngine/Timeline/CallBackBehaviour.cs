/*
 * Playable behaviour that fires the linked PlayableCallBack when its clip starts playing, and does
 * nothing if none was resolved.
 */
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class CallBackBehaviour : PlayableBehaviour
    {
        public PlayableCallBack callBack;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            if (callBack != null)
            {
                callBack.OnCallback();
            }
        }
    }
}
