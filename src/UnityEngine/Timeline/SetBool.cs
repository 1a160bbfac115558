/*
 * Clip that sets a named Animator bool when it starts playing. The animator comes from
 * CustomAnimationTrack, and the value is not reset when the clip ends.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    //Set Bool Start
    [Serializable]
    public class SetBool : PlayableAsset
    {
        public bool boolValue;

        public string boolName ;

        [HideInInspector]
        public Animator animator;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playableSetBool = ScriptPlayable<SetBoolBehaviour>.Create(graph);

            // Name, value and animator are copied at graph build, so the animator must already be
            // on the asset by then.
            playableSetBool.GetBehaviour().boolValue = boolValue;
            playableSetBool.GetBehaviour().boolName = boolName;
            playableSetBool.GetBehaviour().animator = animator;
            return playableSetBool;
        }
    }

    public class SetBoolBehaviour : PlayableBehaviour
    {
        public Animator animator;
        public string boolName;
        public bool boolValue;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            animator.SetBool(boolName,boolValue);
        }
    }
    //Set Bool End
}
