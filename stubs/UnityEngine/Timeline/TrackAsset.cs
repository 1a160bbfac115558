// Stand-in for UnityEngine.Timeline.TrackAsset: a track holding clips; its mixer takes one playable per clip.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public abstract class TrackAsset : PlayableAsset
    {
        private const double DefaultClipDuration = 5.0;

        private List<TimelineClip> clips = new List<TimelineClip>();

        internal TimelineAsset timeline;

        /// <summary>
        /// This property is internal here, while Unity's TrackAsset.muted is public.
        /// </summary>
        internal bool muted { get; set; }

        public override double duration
        {
            get
            {
                double end = 0.0;
                foreach (TimelineClip clip in clips)
                {
                    if (clip.end > end)
                    {
                        end = clip.end;
                    }
                }
                return end;
            }
        }

        public IEnumerable<TimelineClip> GetClips()
        {
            return clips.ToArray();
        }

        public TimelineClip CreateClip<T>() where T : PlayableAsset
        {
            T clipAsset = ScriptableObject.CreateInstance<T>();
            double clipDuration = clipAsset.duration;
            var clip = new TimelineClip(this)
            {
                asset = clipAsset,
                start = duration,
                duration = double.IsInfinity(clipDuration) || clipDuration <= 0.0 ? DefaultClipDuration : clipDuration,
                displayName = typeof(T).Name
            };
            clips.Add(clip);
            return clip;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return Playable.Null;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            Playable mixer = Playable.Create(graph, inputCount);
            int index = 0;
            foreach (TimelineClip clip in clips)
            {
                var clipAsset = clip.asset as PlayableAsset;
                if (clipAsset != null)
                {
                    mixer.ConnectInput(index, clipAsset.CreatePlayable(graph, go), 0);
                }
                index++;
            }
            return mixer;
        }

        internal int ClipCount
        {
            get { return clips.Count; }
        }
    }
}
