using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// Clip that zooms the camera in place to a magnification over a duration.
    /// </summary>
    [Serializable]
    public class Zoom : PlayableAsset
    {
        [SerializeField]
        float zoom = 1.0f;

        [SerializeField]
        [Tooltip("leave empty for a default curve")]
        AnimationCurve ease;

        [SerializeField]
        [Tooltip("in Seconds. How long it takes for the zoom to transition to the new state")]
        float zoomDuration = 1.0f;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<ZoomBehaviour>.Create(graph);

            playable.GetBehaviour().zoomValue = zoom;
            playable.GetBehaviour().duration = zoomDuration;

            // As in Focus, a curve with fewer than two keys is passed as null so the listener uses
            // its default curve.
            if (ease != null && ease.length > 1)
            {
                playable.GetBehaviour().ease = ease;
            }
            else
            {
                playable.GetBehaviour().ease = null;
            }

            return playable;
        }
    }
}
