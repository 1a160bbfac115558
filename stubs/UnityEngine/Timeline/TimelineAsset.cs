// Stand-in for UnityEngine.Timeline.TimelineAsset: an ordered list of tracks; its playable has one input per track mixer.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        private List<TrackAsset> tracks = new List<TrackAsset>();

        public override double duration
        {
            get
            {
                double end = 0.0;
                foreach (TrackAsset track in tracks)
                {
                    if (track.duration > end)
                    {
                        end = track.duration;
                    }
                }
                return end;
            }
        }

        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            return tracks.ToArray();
        }

        public TrackAsset GetOutputTrack(int index)
        {
            return tracks[index];
        }

        public T CreateTrack<T>(string trackName) where T : TrackAsset, new()
        {
            return CreateTrack<T>(null, trackName);
        }

        /// <summary>
        /// The parent argument is ignored, so every track is added at the top level; in Unity a
        /// non-null parent makes the new track its child.
        /// </summary>
        internal T CreateTrack<T>(TrackAsset parent, string trackName) where T : TrackAsset, new()
        {
            T track = ScriptableObject.CreateInstance<T>();
            track.name = trackName ?? typeof(T).Name;
            track.timeline = this;
            tracks.Add(track);
            return track;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            Playable root = Playable.Create(graph, tracks.Count);
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackAsset track = tracks[i];
                if (!track.muted)
                {
                    root.ConnectInput(i, track.CreateTrackMixer(graph, go, track.ClipCount), 0);
                }
            }
            return root;
        }
    }
}
