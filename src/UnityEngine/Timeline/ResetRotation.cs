using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// Clip that rotates the camera back to an absolute angle.
    /// </summary>
    public class ResetRotation : PlayableAsset
    {
        [Tooltip("in Degrees.")]
        public float angleToResetTo = 0.0f;

        [Tooltip("leave empty for a default curve")]
        public AnimationCurve ease;

        [Tooltip("in Seconds. How long it takes for the camera to rotate.")]
        public float rotationDuration = 1.0f;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<ResetRotationBehaviour>.Create(graph);

            playable.GetBehaviour().angle = angleToResetTo;
            playable.GetBehaviour().duration = rotationDuration;

            if (ease != null)
            {
                if (ease.length > 1)
                {
                    playable.GetBehaviour().ease = ease;
                }
                else
                {
                    playable.GetBehaviour().ease = null;
                }
            }
            else
            {
                playable.GetBehaviour().ease = null;
            }

            return playable;
        }
    }

    public class ResetRotationBehaviour : PlayableBehaviour
    {
        public float angle ;

        public AnimationCurve ease;

        public float duration = 1.0f;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            SceneRotationEventData data = new SceneRotationEventData();

            // Converts the target to a relative turn from the camera's current z angle, e.g. a
            // target of 0 with the camera at 90 gives -90. The camera turns between rotations, so
            // a difference near a full turn still takes the short way.
            data.degrees = angle - Camera.main.transform.localEulerAngles.z;
            data.duration = duration;
            data.ease = ease;

            GameEventManager.Instance.DispatchEvent(SceneRenderEvent.ROTATE, data);
        }
    }
}
