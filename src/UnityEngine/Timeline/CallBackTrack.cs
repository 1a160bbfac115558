/*
 * Timeline track type that accepts only CallBackPlayableAsset clips.
 */
using System;

namespace UnityEngine.Timeline
{
    [Serializable]
    [TrackClipType(typeof(CallBackPlayableAsset))]
    [TrackColor(0.008f, 0.698f, 0.655f)]
    public class CallBackTrack : TrackAsset
    {

    }
}
