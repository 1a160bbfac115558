/*
 * Timeline track that groups the six camera clip types: zoom, focus, shake, flash, rotation and
 * rotation reset.
 */
using System;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    [TrackClipType(typeof(Zoom))]
    [TrackClipType(typeof(Focus))]
    [TrackClipType(typeof(Shake))]
    [TrackClipType(typeof(Flash))]
    [TrackClipType(typeof(Rotation))]
    [TrackClipType(typeof(ResetRotation))]
    [TrackColor(0.75f, 0.01f, 0.06f)]
    public class CameraTrack : TrackAsset { }
}
