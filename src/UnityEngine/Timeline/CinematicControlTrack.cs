using System;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// Track holding the Skip clip, which marks where a skipped cinematic resumes.
    /// </summary>
    [Serializable]
    [TrackClipType(typeof(Skip))]
    public class CinematicControlTrack : TrackAsset
    {

    }
}
