// Stand-in for UnityEngine.Playables.PlayableExtensions: speed, time and inputs of any playable.
namespace UnityEngine.Playables
{
    public static class PlayableExtensions
    {
        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            if (node != null)
            {
                node.speed = value;
            }
        }

        public static double GetSpeed<U>(this U playable) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            return node == null ? 0.0 : node.speed;
        }

        public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            if (node == null || inputIndex < 0 || inputIndex >= node.inputs.Count || node.inputs[inputIndex] == null)
            {
                return Playable.Null;
            }
            return new Playable(new PlayableHandle(node.inputs[inputIndex]));
        }

        internal static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            if (node == null)
            {
                return;
            }
            while (node.inputs.Count < value)
            {
                node.inputs.Add(null);
            }
            if (node.inputs.Count > value)
            {
                node.inputs.RemoveRange(value, node.inputs.Count - value);
            }
        }

        /// <summary>
        /// sourceOutputIndex is ignored, and an inputIndex past the end grows the input list
        /// instead of failing, whereas Unity's graph links a chosen output port of the source.
        /// </summary>
        internal static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex)
            where U : struct, IPlayable
            where V : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            if (node == null || inputIndex < 0)
            {
                return;
            }
            if (inputIndex >= node.inputs.Count)
            {
                playable.SetInputCount(inputIndex + 1);
            }
            node.inputs[inputIndex] = sourcePlayable.GetHandle().node;
        }
    }
}
