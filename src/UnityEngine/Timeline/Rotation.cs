/*
 * Camera rotation clip that copies an angle, a duration and an optional ease into a behaviour,
 * which dispatches a ROTATE event on play.
 */
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class Rotation : PlayableAsset
    {
        [Tooltip("leave empty for a default curve")]
        public AnimationCurve ease;

        [Tooltip("in Degrees.")]
        public float angle = 90f;

        [Tooltip("in Seconds. How long it takes for the camera to rotate.")]
        public float rotationDuration = 1.0f;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<RotationBehaviour>.Create(graph);

            playable.GetBehaviour().angle = angle;
            playable.GetBehaviour().duration = rotationDuration;

            // A curve with fewer than two keys is passed as null, the default-curve case from the
            // tooltip.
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

    public class RotationBehaviour : PlayableBehaviour
    {
        public float angle ;

        public AnimationCurve ease;

        public float duration = 1.0f;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            SceneRotationEventData data = new SceneRotationEventData();

            // A default asset turns 90 degrees over 1 second.
            data.degrees = angle;
            data.duration = duration;
            data.ease = ease;

            GameEventManager.Instance.DispatchEvent(SceneRenderEvent.ROTATE, data);
        }
    }
}
