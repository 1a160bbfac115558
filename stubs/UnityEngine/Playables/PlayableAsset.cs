// Stand-in for UnityEngine.Playables.PlayableAsset: an asset that makes the playables of a graph.
using System;

namespace UnityEngine.Playables
{
    [Serializable]
    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration
        {
            get { return double.PositiveInfinity; }
        }
    }
}
