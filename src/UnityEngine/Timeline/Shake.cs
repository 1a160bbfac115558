/*
 * Clip asset that copies a shake time and strength into a ShakeBehaviour when the graph is built.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class Shake : PlayableAsset
    {
        public float time;
        public float strength;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<ShakeBehaviour>.Create(graph);

            playable.GetBehaviour().time = time;
            playable.GetBehaviour().strength = strength;

            return playable;
        }
    }
}
