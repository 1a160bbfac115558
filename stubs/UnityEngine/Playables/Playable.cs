// Stand-in for UnityEngine.Playables.Playable: a generic playable (mixer, track or timeline root) in a graph.
namespace UnityEngine.Playables
{
    public struct Playable : IPlayable
    {
        private PlayableHandle handle;

        internal Playable(PlayableHandle handle)
        {
            this.handle = handle;
        }

        internal static Playable Null
        {
            get { return default(Playable); }
        }

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return new Playable(graph.CreateNode(null, inputCount));
        }

        public PlayableHandle GetHandle()
        {
            return handle;
        }
    }
}
