// Stand-in for UnityEngine.Playables.PlayableHandle: a reference to one playable of a graph.
namespace UnityEngine.Playables
{
    public struct PlayableHandle
    {
        internal PlayableNode node;

        internal PlayableHandle(PlayableNode node)
        {
            this.node = node;
        }
    }
}
