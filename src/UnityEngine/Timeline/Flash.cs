/*
 * Clip with no settings whose behaviour dispatches a scene FLASH event when the clip starts
 * playing.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class Flash : PlayableAsset
    {
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            // Nothing is configured on the behaviour, since the event carries no data.
            var playable = ScriptPlayable<FlashBehaviour>.Create(graph);

            return playable;
        }
    }

    public class FlashBehaviour : PlayableBehaviour
    {
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            GameEventManager.Instance.DispatchEvent(SceneRenderEvent.FLASH);
        }
    }
}
