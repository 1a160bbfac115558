/*
 * When a timeline clip starts playing, this packs its zoom magnification, duration and ease curve
 * into a SceneFocusEventData and dispatches it as a ZOOM scene-render event through the shared
 * GameEventManager.
 */
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class ZoomBehaviour : PlayableBehaviour
    {
        public float zoomValue = 1.0f;

        public AnimationCurve ease;

        public float duration = 1.0f;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            SceneFocusEventData eventData = new SceneFocusEventData();
            eventData.magnification = zoomValue;
            eventData.duration = duration;
            eventData.ease = ease;

            GameEventManager.Instance.DispatchEvent(SceneRenderEvent.ZOOM, eventData);
        }
    }
}
