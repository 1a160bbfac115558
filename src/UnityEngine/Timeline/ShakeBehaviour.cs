using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class ShakeBehaviour : PlayableBehaviour
    {
        public float time;

        public float strength;

        /// <summary>
        /// Fires once per clip start with the values the Shake clip copied in.
        /// </summary>
        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            SceneShakeEventData eventData = new SceneShakeEventData();
            eventData.strength = strength;
            eventData.time = time;

            GameEventManager.Instance.DispatchEvent(SceneRenderEvent.SHAKE, eventData);
        }
    }
}
