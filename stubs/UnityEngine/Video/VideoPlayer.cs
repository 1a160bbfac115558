// Stand-in for UnityEngine.Video.VideoPlayer: keeps its frame counters and play state; shows nothing.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public long frame { get; set; }

        public ulong frameCount { get; internal set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        // Host side (the engine's video decoding): the video reaches its last frame and raises loopPointReached.
        internal void HostReachLoopPoint()
        {
            frame = (long)frameCount;
            isPlaying = false;
            EventHandler handler = loopPointReached;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
