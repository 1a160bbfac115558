// Stand-in for UnityEngine.Timeline.TimelineClip: a clip on a track, with its asset, start and duration.
namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        internal TimelineClip(TrackAsset track)
        {
            parentTrack = track;
        }

        public Object asset { get; set; }

        public double start { get; set; }

        internal double duration { get; set; }

        internal double end
        {
            get { return start + duration; }
        }

        internal string displayName { get; set; }

        public TrackAsset parentTrack { get; private set; }
    }
}
