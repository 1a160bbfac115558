/*
 * Clip asset holding an exposed reference to a scene PlayableCallBack, resolved through the
 * graph's resolver when the playable is built.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class CallBackPlayableAsset : PlayableAsset
    {
        [SerializeField]
        ExposedReference<PlayableCallBack> callBackExposedReference;
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<CallBackBehaviour>.Create(graph);

            var callBackBehaviour = playable.GetBehaviour();
            // Resolve gives null when the reference is unbound, which CallBackBehaviour checks.
            callBackBehaviour.callBack = callBackExposedReference.Resolve(graph.GetResolver());

            return playable;
        }
    }
}
