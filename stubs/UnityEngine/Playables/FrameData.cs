// Stand-in for UnityEngine.Playables.FrameData: the frame information handed to a behaviour's callbacks.
namespace UnityEngine.Playables
{
    public struct FrameData
    {
        internal ulong frame;
        internal float delta;
        internal float frameWeight;
        internal float frameEffectiveWeight;
        internal float frameEffectiveSpeed;

        public ulong frameId
        {
            get { return frame; }
        }

        public float deltaTime
        {
            get { return delta; }
        }

        public float weight
        {
            get { return frameWeight; }
        }

        public float effectiveWeight
        {
            get { return frameEffectiveWeight; }
        }

        public float effectiveSpeed
        {
            get { return frameEffectiveSpeed; }
        }
    }
}
