// Stand-in for the engine's native playable graph record behind a PlayableGraph: its name, resolver and playables.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    internal class PlayableGraphData
    {
        internal string name;
        internal IExposedPropertyTable resolver;
        internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
        internal bool playing;
        internal bool destroyed;
    }
}
