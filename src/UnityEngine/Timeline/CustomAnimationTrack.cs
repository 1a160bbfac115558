/*
 * Animation track bound to an Animator. While building its mixer, it writes that Animator into
 * each SetTrigger, SetBool and PlayAnimation clip asset, so their CreatePlayable can pass it on to
 * the behaviours.
 */
using UnityEngine.Playables;
namespace UnityEngine.Timeline
{
    [System.Serializable]
    [TrackClipType(typeof(SetTrigger))]
    [TrackClipType(typeof(SetBool))]
    [TrackClipType(typeof(PlayAnimation))]
    [TrackBindingType(typeof(Animator))]
    [TrackColor(0.639f, 0.287f, 0.639f)]
    public class CustomAnimationTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            PlayableDirector director = go.GetComponent<PlayableDirector>();
            // Null when the track is unbound or bound to something other than an Animator; the
            // clips then keep whatever animator they already held.
            Animator trackBinding = director.GetGenericBinding(this) as Animator;
            foreach (var clip in GetClips())
            {
                var customClip = clip.asset as SetTrigger;
                if (customClip != null && trackBinding != null)
                {
                    // The animator is stored on the clip asset itself, not on a per-graph copy.
                    customClip.animator = trackBinding;
                }

                var customClipBool = clip.asset as SetBool;
                if (customClipBool != null && trackBinding != null)
                {
                    customClipBool.animator = trackBinding;
                }

                var customClipPlayAnimation = clip.asset as PlayAnimation;
                if (customClipPlayAnimation != null && trackBinding != null)
                {
                    customClipPlayAnimation.animator = trackBinding;
                }
            }
            var playable = base.CreateTrackMixer(graph, go, inputCount);
            return playable;
        }
    }
}
