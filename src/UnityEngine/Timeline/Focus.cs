/*
 * Camera focus clip. At graph build it resolves a scene Transform and copies zoom, ease and
 * duration into a behaviour, which on play dispatches a FOCUS event with the target's position.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class Focus : PlayableAsset
    {
        [SerializeField]
        ExposedReference<Transform> targetPosition;

        [SerializeField]
        float zoom;

        [SerializeField]
        [Tooltip("leave empty for a default curve")]
        AnimationCurve ease;

        [SerializeField]
        [Tooltip("in Seconds. How long it takes for the focus to transition to the new state")]
        float movementDuration = 1.0f;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<FocusBehaviour>.Create(graph);

            playable.GetBehaviour().targetPosition = targetPosition.Resolve(graph.GetResolver());
            playable.GetBehaviour().zoomValue = zoom;

            // A curve with fewer than two keys is passed as null, the tooltip's default-curve
            // case, so one key and no curve give the same result.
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

            playable.GetBehaviour().duration = movementDuration;

            return playable;
        }
    }

    public class FocusBehaviour : PlayableBehaviour
    {
        public Transform targetPosition;

        public AnimationCurve ease;

        public float zoomValue = 1.0f;

        public float duration = 1.0f;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            SceneFocusEventData eventData;
            eventData = new SceneFocusEventData();
            // The position is read when the clip plays, not when the graph is built, so a moving
            // target is focused where it is at that moment.
            eventData.position = targetPosition.position;
            eventData.magnification = zoomValue;
            eventData.duration = duration;
            eventData.ease = ease;

            GameEventManager.Instance.DispatchEvent(SceneRenderEvent.FOCUS, eventData);
        }
    }
}
