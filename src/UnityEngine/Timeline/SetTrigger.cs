/*
 * Clip that fires a named Animator trigger when it starts playing, using the animator that
 * CustomAnimationTrack stored on the asset.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    //Set Trigger Start
    [Serializable]
    public class SetTrigger : PlayableAsset
    {
        public string triggerName;

        [HideInInspector]
        public Animator animator;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playableSetTrigger = ScriptPlayable<SetTriggerBehaviour>.Create(graph);

            playableSetTrigger.GetBehaviour().triggerName = triggerName;
            playableSetTrigger.GetBehaviour().animator = animator;
            return playableSetTrigger;
        }
    }

    public class SetTriggerBehaviour : PlayableBehaviour
    {
        public Animator animator;

        public string triggerName ;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // A trigger stays set until the Animator uses it in a transition, so with no matching
            // transition it stays pending.
            animator.SetTrigger(triggerName);
        }
    }
    //Set Trigger End
}
