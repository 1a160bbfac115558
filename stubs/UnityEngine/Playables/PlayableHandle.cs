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

        public override bool Equals(object obj)
        {
            return obj is PlayableHandle && ((PlayableHandle)obj).node == node;
        }

        public override int GetHashCode()
        {
            return node == null ? 0 : node.GetHashCode();
        }

        public static bool operator ==(PlayableHandle x, PlayableHandle y)
        {
            return x.node == y.node;
        }

        public static bool operator !=(PlayableHandle x, PlayableHandle y)
        {
            return x.node != y.node;
        }
    }
}
