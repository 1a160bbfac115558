// Stand-in for the engine's native playable record behind a PlayableHandle: behaviour, speed, time and inputs.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    internal class PlayableNode
    {
        internal PlayableGraphData graph;
        internal object behaviour;
        internal double speed = 1.0;
        internal readonly List<PlayableNode> inputs = new List<PlayableNode>();
        internal bool destroyed;
    }
}
