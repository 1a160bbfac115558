/*
 * Clip that plays an Animator state by name on a layer when it starts; the animator is injected by
 * CustomAnimationTrack.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class PlayAnimation : PlayableAsset
    {
        public AnimationClip clip; //<-- optional

        public int layer;

        public string animationName;

        [HideInInspector]
        public Animator animator;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playableAnimation = ScriptPlayable<PlayAnimationBehaviour>.Create(graph);

            // An assigned clip takes priority: its name is used as the state name and
            // animationName is ignored.
            if (clip != null)
            {
                playableAnimation.GetBehaviour().animationName = clip.name;
            }
            else
            {
                playableAnimation.GetBehaviour().animationName = animationName;
            }
            playableAnimation.GetBehaviour().layer = layer;
            playableAnimation.GetBehaviour().animator = animator;
            return playableAnimation;
        }
    }

    public class PlayAnimationBehaviour : PlayableBehaviour
    {
        public Animator animator;
        public string animationName ;
        public int layer;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Animator.Play jumps straight to the named state on the given layer, with no
            // cross-fade.
            animator.Play( animationName, layer);
        }
    }
}
